using System.IO;

namespace Alnotor.ZalvaVik
{
    public static class DirectoryHelper
    {
        /// <summary>
        /// Файлы папки по маске; нет папки - пустой список
        /// </summary>
        public static string[] GetDirectoryFiles(string folder, string mask, SearchOption searchOption)
        {
            if (!Directory.Exists(folder))
                return new string[0];
            return Directory.GetFiles(folder, mask, searchOption);
        }
    }
}
