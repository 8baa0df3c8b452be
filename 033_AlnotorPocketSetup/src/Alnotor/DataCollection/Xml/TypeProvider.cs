using System;
using System.Collections.Generic;
using System.Reflection;

namespace Alnotor.DataCollection.Xml
{
    /// <summary>
    /// Поиск типов по имени для XmlSerializer: сначала добавленные типы и сборки, затем
    /// SerializationContext (зарегистрированные сборки и пространства имён), затем все загруженные сборки.
    /// </summary>
    public class TypeProvider
    {
        readonly List<Type> _types = new List<Type>();
        readonly List<Assembly> _assemblies = new List<Assembly>();

        public void Add(Type type)
        {
            if (!_types.Contains(type))
                _types.Add(type);
        }

        public void AddAssembly(Assembly assembly)
        {
            if (!_assemblies.Contains(assembly))
                _assemblies.Add(assembly);
        }

        public Type Find(string name)
        {
            foreach (Type t in _types)
            {
                if (t.FullName == name || t.Name == name)
                    return t;
            }
            List<Assembly> assemblies = new List<Assembly>(_assemblies);
            assemblies.AddRange(SerializationContext.RegisteredAssemblies);
            assemblies.Add(typeof(TypeProvider).Assembly);
            assemblies.AddRange(AppDomain.CurrentDomain.GetAssemblies());

            Type type = Type.GetType(name, false);
            if (type != null)
                return type;
            foreach (Assembly a in assemblies)
            {
                type = a.GetType(name, false);
                if (type != null)
                    return type;
            }
            if (name.IndexOf('.') < 0)
            {
                foreach (string ns in SerializationContext.TryOutNamespaces)
                {
                    foreach (Assembly a in assemblies)
                    {
                        type = a.GetType(ns + "." + name, false);
                        if (type != null)
                            return type;
                    }
                }
            }
            return null;
        }
    }
}
