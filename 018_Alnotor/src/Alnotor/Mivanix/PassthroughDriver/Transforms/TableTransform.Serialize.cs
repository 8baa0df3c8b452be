/*
 * Reads and writes a TableTransform as XML with XmlSerializer, and builds the list of upload
 * column names. That list comes from a semicolon-separated Номенклатура.csv when one can be read,
 * and otherwise from the fields list. Load reports failure as null; both Load and Save log errors
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Serialization;
using System.Xml;

namespace Alnotor.Mivanix.PassthroughDriver.Transforms
{
    public partial class TableTransform
    {
        /// <summary>
        /// A missing or unreadable file falls back to the default template.
        /// </summary>
        public List<string> GetUploadTemplate(string folder)
        {
            var template = GetTemplate(Path.Combine(folder, "Номенклатура.csv"));
            if (template == null)
                template = GetDefaultTemplate();
            return template;
        }
        private List<string> GetTemplate(string v)
        {
            try
            {
                // The whole file is trimmed and split on ";" with empty entries kept, e.g.
                // "A;;B\n" gives "A", "", "B".
                return File.ReadAllText(v).Trim().Split(new string[]{";"}, StringSplitOptions.None).ToList();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// One entry per index from 0 to the highest column number. For example, column numbers 0
        /// and 2 give three entries, and null fields become "{null}".
        /// </summary>
        public List<string> GetDefaultTemplate()
        {
            List<string> ret = new List<string>();
            if (fields == null)
                return ret;
            for (int i = 0; i <= getMaxColumn(); i++)
            {
                if (fields[i] != null)
                    ret.Add(fields[i].FieldName);
                else
                    ret.Add("{null}");
            }
            return ret;
        }

        private int getMaxColumn()
        {
            // An empty field list gives -1, so the loop in GetDefaultTemplate adds nothing.
            return fields.Select(fld => fld.ColumnNumber).DefaultIfEmpty(-1).Max();
        }

        public static TableTransform Load(string filename)
        {
            try
            {
                XmlSerializer deser = new XmlSerializer(typeof (TableTransform));
                using (XmlReader r = XmlReader.Create(filename))
                {
                    return (TableTransform) deser.Deserialize(r);
                }
            }
            catch (Exception ex)
            {
                Log.Write(string.Format(MultiLang.TR.Translate("AV4Ysg-173","Ошибка десериализации из файла {0}"), filename));
                Log.Write(ex);
                return null;
            }
        }
        public void Save(string filename)
        {
            try
            {
                XmlSerializer ser = new XmlSerializer(typeof (TableTransform));
                using (XmlWriter w = XmlWriter.Create(filename))
                {
                    ser.Serialize(w, this);
                }
            }
            catch (Exception ex)
            {
                Log.Write(string.Format(MultiLang.TR.Translate("AV4YtA-174","Ошибка сериализации в файл {0}"), filename));
                Log.Write(ex);
            }
        }
    }
}
