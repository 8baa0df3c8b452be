using System.Text;

namespace System
{
    public static class FileNameStringExtensions
    {
        const string INVALID_FILE_NAME_CHARS = "<>:\"/\\|?*";

        /// <summary>
        /// Заменяет символы, недопустимые в имени файла Windows (и управляющие), на '_'.
        /// </summary>
        public static string CleanForFileName(this string name)
        {
            if (string.IsNullOrEmpty(name))
                return name;
            StringBuilder sb = new StringBuilder(name.Length);
            foreach (char c in name)
                sb.Append(c < ' ' || INVALID_FILE_NAME_CHARS.IndexOf(c) >= 0 ? '_' : c);
            return sb.ToString();
        }
    }
}
