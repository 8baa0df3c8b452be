using System;
using System.IO;

namespace Alnotor.Infrastructure.Statistics.Storage
{
    /// <summary>
    /// Класс потоков, который по закрытии удаляет выбранный файл
    /// </summary>
    class FileDeleteFileStream : FileStream
    {
        private string fileName;
        public FileDeleteFileStream(String path, FileMode mode) : base(path, mode)
        {
            this.fileName = path;
            Mode = mode;
        }

        /// <summary>
        /// Описывающий режим доступа к файлу
        /// </summary>
        public FileMode Mode { get; private set; }

        /// <summary>
        /// Попытаться удалить файл
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            try
            {
                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }
            }
            catch { }
        }
    }
}
