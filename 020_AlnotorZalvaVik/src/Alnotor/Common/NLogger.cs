namespace Alnotor.Common
{
    /// <summary>
    /// Файлы журнала, в которые пишут компоненты, ведущие журнал через NLog-провайдер.
    /// </summary>
    public static class NLogger
    {
        public static string FilePath { get; private set; }
        public static string SecondFilePath { get; private set; }
        public static bool Debug { get; private set; }

        public static void SetLogProvider(string filePath, string secondFilePath, bool debug)
        {
            FilePath = filePath;
            SecondFilePath = secondFilePath;
            Debug = debug;
        }
    }
}
