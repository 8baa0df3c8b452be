using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Alnotor.Printing.Labels
{
    /// <summary>
    /// Reads PrinterModels.xml: every Model element becomes a PrinterSetting. A child with elements
    /// inside (BthInfo) becomes a dictionary, a repeated one a list of dictionaries; any other child
    /// is its text.
    /// </summary>
    public static class PrinterModelsReader
    {
        public const string ResourceName = "Alnotor.Warehouse.Compact.PrintingLblLabels.PrinterModels.xml";

        public static List<PrinterSetting> Read(Stream stream)
        {
            var result = new List<PrinterSetting>();
            foreach (var model in XDocument.Load(stream).Root.Elements("Model"))
            {
                var dict = new Dictionary<string, object>();
                foreach (var element in model.Elements())
                {
                    string key = element.Name.LocalName;
                    if (!element.HasElements)
                    {
                        dict[key] = element.Value.Trim();
                        continue;
                    }
                    var values = element.Elements().ToDictionary(e => e.Name.LocalName, e => (object)e.Value.Trim());
                    object existing;
                    if (!dict.TryGetValue(key, out existing))
                    {
                        dict[key] = values;
                    }
                    else
                    {
                        var list = existing as List<Dictionary<string, object>>;
                        if (list == null)
                        {
                            list = new List<Dictionary<string, object>> { (Dictionary<string, object>)existing };
                            dict[key] = list;
                        }
                        list.Add(values);
                    }
                }
                result.Add(new PrinterSetting(dict));
            }
            return result;
        }
    }
}
