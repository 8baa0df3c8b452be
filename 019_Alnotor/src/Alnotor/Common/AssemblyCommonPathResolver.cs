namespace Alnotor.Common
{
    /// <summary>
    /// Поиск сборок в общей папке платформы: то же, что AssemblyAllPathsResolver.
    /// </summary>
    public class AssemblyCommonPathResolver : AssemblyAllPathsResolver
    {
    }
}
