using System;

namespace Alnotor.ZalvaVik
{
    /// <summary>
    /// Параметры, получаемые в событии прогресса.
    /// </summary>
    public class ProgressInfo : EventArgs
    {
        private int progress;
        private string message;
        private bool iserror;
        /// <summary>
        /// Конструктор системных параметров
        /// </summary>
        /// <param name="progress">Процент выполнения работ</param>
        /// <param name="message">Подробное описание</param>
        /// <param name="iserror">Фатальная ошибка</param>
        public ProgressInfo(int progress, string message, bool iserror)
        {
            this.progress = progress;
            this.message = message;
            this.iserror = iserror;
        }
        /// <summary>
        /// Процент выполнения работ
        /// </summary>
        public int Progress
        {
            get { return this.progress; }
        }
        /// <summary>
        /// Подробное описание
        /// </summary>
        public string Message
        {
            get { return this.message; }
        }
        /// <summary>
        /// Фатальная ошибка
        /// </summary>
        public bool IsError
        {
            get { return this.iserror; }
        }
    }
}
