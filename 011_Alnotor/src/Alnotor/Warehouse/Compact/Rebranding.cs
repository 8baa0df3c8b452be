using System.Drawing;
using System.IO;
using Alnotor.Infrastructure;

namespace Alnotor.Warehouse.Compact
{
    /// <summary>
    /// Логотип заставки, заменённый владельцем: файлы logotype-splash.* в папке базы или папке платформы
    /// </summary>
    public static class Rebranding
    {
        private static readonly string[] extensions = { ".png", ".jpg", ".bmp", ".gif" };

        /// <summary>
        /// Заставка показывает заменённый логотип
        /// </summary>
        public static bool HasLogoSplashApplied { get; set; }

        /// <summary>
        /// Логотип заставки базы по умолчанию
        /// </summary>
        public static Image GetBaseLogotypeSplash(string appId)
        {
            return TryGetImageFile("logotype-splash", MainApp.GetAppDirectoryDefault());
        }

        /// <summary>
        /// Логотип заставки платформы
        /// </summary>
        public static Image GetLogotypeSplash()
        {
            return TryGetImageFile("logotype-splash", FolderInfo.GetPlatformInfrastructureDir());
        }

        /// <summary>
        /// Картинка name.(png|jpg|bmp|gif) из папки; null, если её нет
        /// </summary>
        public static Image TryGetImageFile(string name, string folder)
        {
            if (string.IsNullOrEmpty(folder))
                return null;
            foreach (string ext in extensions)
            {
                string path = Path.Combine(folder, name + ext);
                if (File.Exists(path))
                {
                    using (Image image = Image.FromFile(path))
                        return new Bitmap(image);
                }
            }
            return null;
        }
    }
}
