using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Alnotor.XmlExtension
{
    /// <summary>
    /// XML в словари: элемент - словарь своих атрибутов и дочерних элементов; повторяющиеся дочерние
    /// элементы - список; элемент без атрибутов и детей - его текст.
    /// </summary>
    public static class XmlToDynamic
    {
        public static Dictionary<string, object> ParseXML(string xml)
        {
            XElement root = XDocument.Parse(xml).Root;
            return new Dictionary<string, object> { { root.Name.LocalName, Parse(root) } };
        }

        static object Parse(XElement node)
        {
            if (!node.HasAttributes && !node.HasElements)
                return node.Value;
            Dictionary<string, object> result = new Dictionary<string, object>();
            foreach (XAttribute attr in node.Attributes())
                result[attr.Name.LocalName] = attr.Value;
            foreach (IGrouping<string, XElement> group in node.Elements().GroupBy(e => e.Name.LocalName))
            {
                if (group.Count() > 1)
                    result[group.Key] = group.Select(Parse).ToList();
                else
                    result[group.Key] = Parse(group.First());
            }
            return result;
        }
    }
}
