using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text;
using Alnotor.Warehouse;

namespace Alnotor.ZalvaVik
{
    public class CsvDataProvider : FileBasedDataProviderBase
    {
        // FileStream. Переменная, хранящая соединение с файлом.
        private FileStream fileStream = null;
        private StreamReader reader = null;
        private StreamWriter writer = null;

        /// <summary>
        /// Инициализация значений: id и кодировки.
        /// </summary>
        public CsvDataProvider() : base()
        {
            this.Id = "csv";
            this.Encoding = Encoding.UTF8;
        }

        /// <summary>
        /// Применявшаяся кодировка
        /// </summary>
        public Encoding Encoding { get; set; }

        /// <summary>
        /// Поиск файла и его открытие.
        /// </summary>
        /// <param name="initializationString">Имя рабочего файла</param>
        /// <param name="direction">направление обмена данными</param>
        /// <param name="firstRow">опорная строка</param>
        /// <param name="firstLastColumn">опорные колонки</param>
        /// <returns>найден ли файл</returns>
        public override bool InitExchange(string initializationString, ExchangeDirection direction, int firstRow = 0, FirstLastColumn firstLastColumn = null)
        {
            base.InitExchange(initializationString, direction);
            if (this.IsInited)
            {
                if (direction != ExchangeDirection.Both)
                {
                    FileMode fileMode = (direction == ExchangeDirection.From ? FileMode.Open : FileMode.Append);
                    try
                    {
                        if (direction == ExchangeDirection.From)
                            fileStream = new FileStream(Filename, fileMode, FileAccess.Read, FileShare.Read);
                        else
                            fileStream = new FileStream(Filename, fileMode, FileAccess.Write, FileShare.None);

                    }
                    catch (Exception)
                    {
                        IsInited = false;
                        throw;
                    }
                }
                else IsInited = false;
            }
            return this.IsInited;
        }

        /// <summary>
        /// Закрыть файл и освободить ресурсы.
        /// </summary>
        public override void CloseExchange()
        {
            base.CloseExchange();
            if (reader != null)
            {
                reader.Dispose();
                reader = null;
            }
            if (writer != null)
            {
                int sepLength = writer.NewLine.Length;
                writer.Flush();
                Stream csvStream = writer.BaseStream;
                csvStream.Flush();
                if (csvStream.Length > sepLength)
                    csvStream.SetLength(csvStream.Length - sepLength);
                writer.Dispose();
                writer = null;
            }
            if (fileStream != null)
            {
                fileStream.Dispose();
                fileStream = null;
            }
        }

        /// <summary>
        /// Чтение строки
        /// </summary>
        /// <param name="parameters">null</param>
        /// <returns>Если не получилось, то будет возвращено null.</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public override Object RetrieveData(params Object[] parameters)
        {
            try
            {
                if (reader == null)
                    reader = new StreamReader(fileStream, this.Encoding);
                String read = null;
                if ((read = reader.ReadLine()) != null) return read;
            }
            catch (Exception e)
            {
                Log.Write("CsvDataProvider::RetrieveData failed", e);
            }
            return null;
        }

        /// <summary>
        /// Записать строку в файл
        /// </summary>
        /// <param name="value">Записываемые данные</param>
        /// <param name="parameters">null</param>
        /// <returns>true - записано</returns>
        public override bool SendData(Object value, params Object[] parameters)
        {
            bool result = false;

            if (writer == null)
            {
                writer = new StreamWriter(fileStream, this.Encoding);
                // Appending to existing rows: CloseExchange trims the last separator, so one goes before the first new row.
                if (fileStream.Length > 0)
                    writer.Write(writer.NewLine);
            }

            string strValue = value as string;
            if (!string.IsNullOrEmpty(strValue))
            {
                writer.WriteLine(strValue);
                result = true;
            }
            return result;
        }
    }
}
