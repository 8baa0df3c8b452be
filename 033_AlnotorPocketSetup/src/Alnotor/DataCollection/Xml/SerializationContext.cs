using System.Collections.Generic;
using System.Reflection;

namespace Alnotor.DataCollection.Xml
{
    /// <summary>
    /// Общие настройки XmlSerializer: где искать типы по короткому имени.
    /// </summary>
    public static class SerializationContext
    {
        static readonly List<Assembly> _registeredAssemblies = new List<Assembly>();
        static readonly List<string> _tryOutNamespaces = new List<string>();

        public static List<Assembly> RegisteredAssemblies
        {
            get { return _registeredAssemblies; }
        }

        public static List<string> TryOutNamespaces
        {
            get { return _tryOutNamespaces; }
        }

        public static XmlSerializationReader DefaultReader { get; set; }
    }
}
