using System;
using System.IO;
using System.Linq;

namespace Alnotor
{
    public static class StringExtensions
    {
        static readonly char[] InvalidPathChars = Path.GetInvalidPathChars().Concat(new[] { '<', '>', '"', '|', '?', '*' }).Distinct().ToArray();

        /// <summary>
        /// Символы пути, недопустимые в путях Windows.
        /// </summary>
        public static string EnumerateInvalidCharacters(this string path)
        {
            return new string((path ?? string.Empty).Where(c => InvalidPathChars.Contains(c) || char.IsControl(c)).Distinct().ToArray());
        }

        public static bool ContainsInvalidCharacters(this string path)
        {
            return path.EnumerateInvalidCharacters().Length > 0;
        }

        /// <summary>
        /// Адрес с явной схемой: без схемы подставляется http://.
        /// </summary>
        public static string HttpView(this string address)
        {
            string s = (address ?? string.Empty).Trim();
            if (s.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || s.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                return s;
            return "http://" + s;
        }
    }
}
