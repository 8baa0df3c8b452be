using System.Collections.Generic;
using System.Linq;
using Alnotor.Connectivity.CloudLite.Models.Response;
using Alnotor.Warehouse;
using Newtonsoft.Json;

namespace Alnotor.Connectivity.CloudLite.Extensions
{
    public static class RowExtensions
    {
        /// <summary>
        /// Строки таблицы сценария как строки типа T (с теми же полями)
        /// </summary>
        public static List<T> CastRowCollectionToType<T>(this IEnumerable<Row> rows) where T : Row, new()
        {
            if (rows == null)
                return new List<T>();
            return rows.Select(row =>
            {
                var result = new T { Uid = row.Uid };
                foreach (FieldValue field in row.Fields)
                    result.SetField(field.FieldName, field.Value);
                return result;
            }).ToList();
        }
    }

    public static class DocumentExtensions
    {
        /// <summary>
        /// Имя файла документа для устройства: тип документа и идентификатор
        /// </summary>
        public static string GetDocumentFileNameByDocumentType(this Document document)
        {
            return document.DocumentTypeName + "_" + document.Id + ".xml";
        }

        /// <summary>
        /// Метаданные документа для сервиса (JSON: свойства со значением MetadataElement)
        /// </summary>
        public static string GetJson(this Document document)
        {
            return JsonConvert.SerializeObject(new Dictionary<string, MetadataElement>
            {
                { "documentId", new MetadataElement { Value = document.Id } },
                { "documentName", new MetadataElement { Value = document.Name } },
                { "documentType", new MetadataElement { Value = document.DocumentTypeName } }
            });
        }
    }
}
