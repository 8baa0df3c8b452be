namespace Alnotor.Infrastructure
{
    /// <summary>
    /// Поведение коннектора при истечении времени ожидания
    /// </summary>
    public enum TimeoutBehavaior
    {
        None
    }
}
