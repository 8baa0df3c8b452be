/*
 * Enums for the options detail level and the product version chosen in the wizard.
 */
namespace Alnotor.ZalvaVik.Desktop
{
    public enum OptionsLevel
    {
        Default, Advanced
    }

    public enum VersionProductWizard
    {
        NotSelected = 99999999, v0 = 0, v1,
    }
}
