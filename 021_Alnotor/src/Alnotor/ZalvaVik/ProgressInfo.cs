#region using

using System;

#endregion using

namespace Alnotor.ZalvaVik
{
    /// <summary>
    /// Состояние прогрессбара
    /// </summary>
    public class ProgressInfo : EventArgs
    {
        private int progress;
        private string message;
        private bool iserror;

        /// <summary>
        /// Инициализация класса
        /// </summary>
        /// <param name="progress"></param>
        /// <param name="message"></param>
        /// <param name="iserror"></param>
        public ProgressInfo(int progress, string message, bool iserror)
        {
            this.progress = progress;
            this.message = message;
            this.iserror = iserror;
        }

        /// <summary>
        /// Текущий статус выполнения
        /// </summary>
        public int Progress
        {
            get { return progress; }
        }

        /// <summary>
        /// Сообщение для вывода на форму 
        /// </summary>
        public string Message
        {
            get { return message; }
        }

        /// <summary>
        /// Признак ошибки
        /// </summary>
        public bool IsError
        {
            get { return iserror; }
        }
    }
}
