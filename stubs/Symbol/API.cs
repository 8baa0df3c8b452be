// Stand-in for the handheld's scanner SDK Symbol.dll: the base of the SDK's settings objects.
namespace Symbol
{
    public enum Results
    {
        SUCCESS = 0,
        CANCELED = 1,
        E_NOTREADY = 2,
    }

    /// <summary>A settings object of the device; Text is its display name.</summary>
    public abstract class API
    {
        public abstract string Text { get; }
    }
}
