using System;

namespace Alnotor.ZalvaVik
{
    /// <summary>
    /// Параметры события завершения работ
    /// </summary>
    public class WorkCompleteInfo : EventArgs
    {
        private string description;
        private object result;
        public WorkCompleteInfo(string description)
            : this(null, description)
        {
        }
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="result">Результат выполнения работы</param>
        /// <param name="description">Описание результата выполнения работы</param>
        public WorkCompleteInfo(object result, string description)
        {
            this.result = result;
            this.description = description;
        }
        /// <summary>
        /// Описание результата выполнения работы
        /// </summary>
        public string Description
        {
            get { return this.description; }
        }
        /// <summary>
        /// Результат выполнения работы
        /// </summary>
        public object Result
        {
            get { return this.result; }
        }
    }
}
