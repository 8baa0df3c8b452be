namespace Alnotor.Core
{
  /// <summary>
  /// Приложение: имя и журнал
  /// </summary>
  public interface IApplicationBase
  {
    string AppName { get; }

    ILog Log { get; }
  }
}
