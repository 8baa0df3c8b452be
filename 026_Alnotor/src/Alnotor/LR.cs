using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;

namespace Alnotor
{
    /// <summary>
    /// Локализация строк: перевод текста по загруженному языковому файлу.
    /// Пока перевод не загружен, возвращается исходный текст.
    /// Файл языка: строки вида "исходный текст\tперевод".
    /// </summary>
    public static class LR
    {
        private static readonly Dictionary<string, string> translations = new Dictionary<string, string>();
        private static readonly object lockObj = new object();
        private static string languageFolder;
        private static bool loaded;

        /// <summary>
        /// Загружен ли перевод
        /// </summary>
        public static bool Loaded
        {
            get { return loaded; }
        }

        /// <summary>
        /// Загрузить языковой файл
        /// </summary>
        public static void Initialize(string filePath, bool ignoreMissing)
        {
            lock (lockObj)
            {
                translations.Clear();
                loaded = false;
                languageFolder = Path.GetDirectoryName(filePath);
                if (!File.Exists(filePath))
                {
                    if (!ignoreMissing)
                        throw new FileNotFoundException(filePath);
                    return;
                }
                foreach (string line in File.ReadAllLines(filePath, Encoding.UTF8))
                {
                    int tab = line.IndexOf('\t');
                    if (tab > 0)
                        translations[line.Substring(0, tab)] = line.Substring(tab + 1).Replace("\\n", "\n");
                }
                loaded = true;
            }
        }

        /// <summary>
        /// Загрузить язык из папки базы, если там есть языковой файл
        /// </summary>
        public static void LoadLanguageIfNeeded(string folder)
        {
            if (string.IsNullOrEmpty(folder))
                return;
            string lang = System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            string filePath = Path.Combine(folder, string.Format("lang.{0}.txt", lang));
            if (File.Exists(filePath))
                Initialize(filePath, true);
        }

        /// <summary>
        /// Перевод текста
        /// </summary>
        public static string Get(string text)
        {
            if (text == null)
                return null;
            lock (lockObj)
            {
                string result;
                return translations.TryGetValue(text, out result) ? result : text;
            }
        }

        /// <summary>
        /// Перевод текста для записи в лог
        /// </summary>
        public static string GetLog(string text)
        {
            return Get(text);
        }

        /// <summary>
        /// Картинка из папки языка
        /// </summary>
        public static Bitmap GetImage(string name)
        {
            string filePath = Path.Combine(languageFolder ?? AppDomain.CurrentDomain.BaseDirectory, name);
            return File.Exists(filePath) ? new Bitmap(filePath) : null;
        }
    }
}
