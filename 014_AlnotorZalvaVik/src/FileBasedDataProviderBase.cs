using System;
using System.Collections.Generic;
using System.IO;


namespace Alnotor.ZalvaVik
{
    #region FileBasedDataProviderBase class

    /// <summary>
    /// Обработчик файловых данных
    /// </summary>
    public class FileBasedDataProviderBase : IDataProvider, IDisposable
    {
        private ExchangeDirection direction;
        private bool inited;
        private string id;
        private string filename;

        ~FileBasedDataProviderBase()
        {
            Dispose(false);
        }

        #region IDataProvider Members

        /// <summary>
        /// Инициализация провайдера данных
        /// </summary>
        /// <param name="initializationString">строка инициализации</param>
        /// <param name="direction">направление обмена</param>
        /// <param name="firstRow">Первая строка с которой обрабатывается файл</param>
        /// <param name="firstLastColumn">Интервал столбцов [firstColumn;lastColumn] </param>
        /// <returns>true - успешно, false иначе</returns>
        public virtual bool InitExchange(string initializationString, ExchangeDirection direction, int firstRow=0, FirstLastColumn firstLastColumn=null)
        {
            filename = initializationString;
            this.direction = direction;

            return Reset(true);
        }

        private bool Reset(bool close = true)
        {
            this.inited = false;

            string filename = this.filename;

            if (close)
            {
                this.CloseExchange();
            }

            if (!string.IsNullOrEmpty(filename))
            {
                this.filename = filename;

                this.inited = true;
            }

            return this.inited;
        }

        /// <summary>
        /// Сбросить провайдер данных
        /// </summary>
        /// <returns>true - успешно, false иначе</returns>
        public virtual bool ResetExchange()
        {
            return this.Reset(true);
        }

        /// <summary>
        /// Завершение обмена
        /// </summary>
        public virtual void CloseExchange()
        {
            this.inited = false;

            this.filename = null;
        }

        /// <summary>
        /// Получить данные из провайдера
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns>данные</returns>
        public virtual object RetrieveData(params object[] parameters)
        {
            return null;
        }

        /// <summary>
        /// Отправить данные в провайдер
        /// </summary>
        /// <param name="value">значение</param>
        /// <param name="parameters"></param>
        /// <returns>true - успешно, false иначе</returns>
        public virtual bool SendData(object value, params object[] parameters)
        {
            return false;
        }

        /// <summary>
        /// Направление обмена
        /// </summary>
        public ExchangeDirection Direction
        {
            get
            {
                return this.direction;
            }

            protected set
            {
                this.direction = value;
            }
        }

        /// <summary>
        /// Id обработчика данных
        /// </summary>
        public string Id
        {
            get
            {
                return this.id;
            }

            protected set
            {
                this.id = value;
            }
        }

        /// <summary>
        /// Инициализирован ли провайдер
        /// </summary>
        public bool IsInited
        {
            get
            {
                return this.inited;
            }

            protected set
            {
                this.inited = value;
            }
        }

        /// <summary>
        /// Имя файла
        /// </summary>
        public string Filename
        {
            get
            {
                return this.filename;
            }

            protected set
            {
                this.filename = value;
            }
        }

        public virtual int LastDataPosition
        {
            get
            {
                return -1;
            }
        }


        /// <summary>
        /// Получить все файлы с нужным расширением
        /// </summary>
        public string[] GetFiles(string path)
        {
            try
            {
                List<string> filesWithCorrectExt = new List<string>();
                string[] allFiles = System.IO.Directory.GetFiles(path);
                
                foreach (var file in allFiles)
                {
                    if (file.EndsWith(this.id))
                    {
                        filesWithCorrectExt.Add(file);
                    }
                }
                return filesWithCorrectExt.ToArray();
            }
            catch (Exception ex)
            {
                Log.Write("FileBasedDataProviderBase::GetFiles failed", ex);
            }
            return null;
        }

        #endregion

        #region IDisposable members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposing)
        {
            CloseExchange();
        }

        #endregion
        ///
        /// Можно использовать для вывода колонок xls и csv файлов:
        ///"[Отладка->] Импорт заказов-позиций", "[Отладка->] Заказы-покупателя из программы терминала"
        ///
        public virtual FirstLastColumn GetFirstAndLastColumn()
        {
            return null;
        }
    }
    #endregion
}
