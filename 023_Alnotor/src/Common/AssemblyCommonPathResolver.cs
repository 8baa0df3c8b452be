namespace Alnotor.Common
{
	/// <summary>
	/// Поиск общих сборок платформы (папка Common установки): то же, что AssemblyAllPathsResolver
	/// </summary>
	public class AssemblyCommonPathResolver : AssemblyAllPathsResolver
	{
	}
}
