using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Alnotor.Infrastructure
{
    /// <summary>
    /// Сведения о базе для клиентов (список баз сервера).
    /// </summary>
    public class AppInstanceInfo
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Comment { get; set; }
        public string AppId { get; set; }
        public string AppName { get; set; }
        public string AppComment { get; set; }
        public AppInstanceMode AppMode { get; set; }
        public string MSServerIp { get; set; }
        public string MSServerAddress { get; set; }
        public bool IsDataServerActive { get; set; }
        public bool IsDataServerEnabled { get; set; }
        public string DataServerUrl { get; set; }
        public int DataServerPort { get; set; }
        public bool DataServerUseHttps { get; set; }
        public bool HasServerAuth { get; set; }
        public bool IsPrintServerActive { get; set; }
        public bool IsPrintServerEnabled { get; set; }
        public string PrintServerUrl { get; set; }
        public int PrintServerPort { get; set; }
        public bool PrintServerUseHttps { get; set; }
        public AppDescription AppDescription { get; set; }

        /// <summary>
        /// Настройки удалённой базы на главном сервере (только у удалённой базы; не сохраняется).
        /// </summary>
        [XmlIgnore]
        public AppInstanceSettings AppSettings { get; set; }

        /// <summary>
        /// Локальная база, по которой построены сведения (не сохраняется).
        /// </summary>
        [XmlIgnore]
        public AppInstance AppInstance { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }

    public class AppInstanceInfoList : List<AppInstanceInfo>
    {
        public AppInstanceInfo FindById(string id)
        {
            return Find(i => string.Equals(i.Id, id, StringComparison.OrdinalIgnoreCase));
        }
    }
}
