using System;

namespace Alnotor.Infrastructure
{
    public static class PlatformComponents
    {
        /// <summary>
        /// Версия платформы, в которой работает процесс сервера.
        /// </summary>
        public static Version GetServerVersionFromServerProcess()
        {
            return typeof(PlatformComponents).Assembly.GetName().Version;
        }
    }
}
