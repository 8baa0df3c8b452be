using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Alnotor.Warehouse.Plugins;

namespace Alnotor.Warehouse
{
    /// <summary>
    /// Модули сервера: классы IPlugin из сборок папки Plugins базы
    /// </summary>
    public class PluginManager
    {
        private List<IPlugin> _plugins;

        public IEnumerable<IPlugin> AllPlugins
        {
            get
            {
                if (_plugins == null)
                    _plugins = Load();
                return _plugins;
            }
        }

        private static List<IPlugin> Load()
        {
            var result = new List<IPlugin>();
            string folder = StorageManager.GetPath("Plugins");
            LoadConnectors(result);
            if (!Directory.Exists(folder))
                return result;
            foreach (var file in Directory.GetFiles(folder, "*.dll"))
            {
                try
                {
                    var assembly = Assembly.LoadFrom(file);
                    foreach (var type in assembly.GetTypes().Where(t => typeof(IPlugin).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null))
                        result.Add((IPlugin)Activator.CreateInstance(type));
                }
                catch (Exception ex)
                {
                    Log.Write("Ошибка загрузки модуля " + file, ex);
                }
            }
            return result;
        }

        /// <summary>
        /// Коннектор базы в файле connectors.json: тип (полное имя, можно с именем сборки из папки Plugins) и значения свойств
        /// </summary>
        public class ConnectorSettings
        {
            public string Type { get; set; }

            public Dictionary<string, string> Properties { get; set; } = new Dictionary<string, string>();
        }

        public IEnumerable<IConnectivityBase> Connectors
        {
            get { return AllPlugins.OfType<IConnectivityBase>(); }
        }

        private static Type FindType(string name)
        {
            var type = Type.GetType(name);
            if (type != null)
                return type;
            string folder = StorageManager.GetPath("Plugins");
            if (Directory.Exists(folder))
                foreach (var file in Directory.GetFiles(folder, "*.dll"))
                    Assembly.LoadFrom(file);
            return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name.Split(',')[0].Trim())).FirstOrDefault(t => t != null);
        }

        /// <summary>
        /// Создаёт коннекторы, настроенные для базы, и задаёт их свойства
        /// </summary>
        private static void LoadConnectors(List<IPlugin> result)
        {
            var settings = StorageManager.ReadFile<List<ConnectorSettings>>("connectors.json");
            if (settings == null)
                return;
            foreach (var item in settings)
            {
                try
                {
                    var type = FindType(item.Type);
                    if (type == null)
                        throw new TypeLoadException(item.Type);
                    var connector = (IPlugin)Activator.CreateInstance(type);
                    foreach (var pair in item.Properties)
                    {
                        var property = type.GetProperty(pair.Key);
                        var converter = System.ComponentModel.TypeDescriptor.GetConverter(property.PropertyType);
                        property.SetValue(connector, converter.ConvertFromInvariantString(pair.Value));
                    }
                    result.Add(connector);
                }
                catch (Exception ex)
                {
                    Log.Write("Ошибка создания коннектора " + item.Type, ex);
                }
            }
        }

        /// <summary>
        /// Включает коннекторы базы (Initialize) и подписывает их на события сервера
        /// </summary>
        public void Start()
        {
            Environment.OnEnvironmentUpdated -= Environment_OnEnvironmentUpdated;
            Environment.OnEnvironmentUpdated += Environment_OnEnvironmentUpdated;
            foreach (var connector in Connectors.Where(c => c.Enabled && !c.Initialized))
            {
                try
                {
                    connector.Initialize();
                }
                catch (Exception ex)
                {
                    Log.Write("Ошибка запуска коннектора " + connector.Id, ex);
                }
            }
        }

        private void Environment_OnEnvironmentUpdated(object sender, EventArgs e)
        {
            FireEvent(EventType.EnvironmentUpdated, (DeviceInfo)null);
        }

        private IEnumerable<KeyValuePair<object, MethodInfo>> GetHandlers(EventType eventType, string documentTypeName)
        {
            foreach (var connector in Connectors.Where(c => c.Enabled && c.Initialized && c is IEventsProcessor))
            {
                foreach (var method in connector.GetType().GetMethods())
                {
                    var attribute = method.GetCustomAttribute<EventProcessorAttribute>();
                    if (attribute == null || attribute.EventType != eventType)
                        continue;
                    var documentAttribute = attribute as DocumentEventProcessorAttribute;
                    if ((documentAttribute != null) != (documentTypeName != null))
                        continue;
                    if (documentAttribute != null && documentAttribute.DocumentType != "*" && documentAttribute.DocumentType != documentTypeName)
                        continue;
                    yield return new KeyValuePair<object, MethodInfo>(connector, method);
                }
            }
        }

        private static void Call(KeyValuePair<object, MethodInfo> handler, object[] args)
        {
            try
            {
                handler.Value.Invoke(handler.Key, args);
            }
            catch (Exception ex)
            {
                Log.Write("Ошибка обработчика события " + handler.Value.Name, ex.InnerException ?? ex);
            }
        }

        /// <summary>
        /// Вызывает обработчики события ([EventProcessor]) включённых коннекторов
        /// </summary>
        public void FireEvent(EventType eventType, params object[] args)
        {
            foreach (var handler in GetHandlers(eventType, null).ToList())
                Call(handler, args);
        }

        /// <summary>
        /// Вызывает обработчики события документа ([DocumentEventProcessor]) для типа документа или "*":
        /// аргументы - устройство, имя типа документа, документ
        /// </summary>
        public void FireDocumentEvent(EventType eventType, DeviceInfo deviceInfo, Document document)
        {
            foreach (var handler in GetHandlers(eventType, document.DocumentTypeName ?? "").ToList())
                Call(handler, new object[] { deviceInfo, document.DocumentTypeName, document });
        }

        /// <summary>
        /// Обмен таблицы с устройством: коннекторы-обменщики решают, нужна ли таблица, и добавляют свои файлы.
        /// null - таблицу не ведёт ни один коннектор.
        /// </summary>
        public bool? NeedExchangeTables(DocumentTableInfo tableInfo, DeviceInfo deviceInfo, string clientVersion,
            List<string> forExchange, List<string> forExchangeSQL, bool isCheck)
        {
            bool? result = null;
            foreach (var exchanger in Connectors.Where(c => c.Enabled && c.Initialized).OfType<IConnectorExchanger>())
            {
                if (exchanger.NeedExchangeTables(tableInfo, deviceInfo, clientVersion, ref forExchange, ref forExchangeSQL, isCheck))
                    result = true;
                else if (result == null)
                    result = false;
            }
            return result;
        }
    }
}
