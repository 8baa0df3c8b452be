/*
 * Turns a string property into a drop-down of the names in Helper.Models. Because the values are
 * exclusive, the grid offers only that list and no free text entry.
 */
using System.ComponentModel;

namespace PrinterSetup.InstallWizard.PropertiesGrid
{
    internal class ModelsTypeConverter : StringConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {           
            return new StandardValuesCollection(Helper.Models);
        }
    }
}
