#region using

using System;

#endregion using

namespace Alnotor.ZalvaVik
{
    /// <summary>
    /// Класс представляет описание выполнения сихнронизации
    /// </summary>
    public class WorkCompleteInfo : EventArgs
    {
        private string description;
        private object result;

        /// <summary>
        /// Объект инкапсулирующий данные о завершении выполнения процесса синхронизации
        /// </summary>
        /// <param name="description">описание окончания синхронизации</param>
        public WorkCompleteInfo(string description)
            : this(null, description)
        {
        }

        /// <summary>
        /// Объект инкапсулирующий данные о завершении выполнения процесса синхронизациии
        /// </summary>
        /// <param name="result">результат выполнения операции</param>
        /// <param name="description">описание окончания синхронизации</param>
        public WorkCompleteInfo(object result, string description)
        {
            this.result = result;
            this.description = description;
        }

        /// <summary>
        /// Описание окончания синхронизации
        /// </summary>
        public string Description
        {
            get { return description; }
        }

        /// <summary>
        /// Результат выполнения операции
        /// </summary>
        public object Result
        {
            get { return result; }
        }
    }
}
