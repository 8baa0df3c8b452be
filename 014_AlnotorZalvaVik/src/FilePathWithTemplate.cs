using Alnotor.DataCollection;

namespace Alnotor.ZalvaVik
{
    #region FilePathWithTemplate class

    /// <summary>
    /// Класс, хранящий путь к файлу и параметры, с которыми файл открывается пользователем вне ZalvaVik
    /// </summary>
    public class FilePathWithTemplate
    {
        #region Конструкторы

        /// <summary>
        /// Инициализирует новый экземпляр класса FilePathWithTemplate
        /// </summary>
        /// <param name="filePath">Путь к файлу</param>
        /// <param name="template">Шаблон</param>
        public FilePathWithTemplate(string filePath, string template)
        {
            this.FilePath = filePath;
            this.Template = template;
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса FilePathWithTemplate
        /// </summary>
        /// <param name="filePath">Путь к файлу</param>
        public FilePathWithTemplate(string filePath) : this(filePath, null)
        {
        }

        #endregion

        #region Свойства

        /// <summary>
        /// Получает путь к файлу
        /// </summary>
        public string FilePath { get; private set; }

        /// <summary>
        /// Получает шаблон с параметрами для открытия файла
        /// </summary>
        public string Template { get; private set; }

        #endregion
    }

    #endregion
}
