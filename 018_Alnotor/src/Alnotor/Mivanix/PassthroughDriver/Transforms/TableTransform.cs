/*
 * Serializable settings for one table transform: the data table number, the mapped entity, a
 * document type chosen by name, and the field list.
 */
using System;
using System.Xml.Serialization;
using Alnotor.Warehouse;

namespace Alnotor.Mivanix.PassthroughDriver.Transforms
{
    public partial class TableTransform
    {
        public string DataTableNumber { get; set; }
        public MappedEntity MapsTo { get; set; }
        public string DocumentTypeName;
        public DocumentType DocumentType 
        { 
            // An empty name means the environment's first document type; otherwise the type is
            // looked up by name.
            get {
                if (string.IsNullOrEmpty(DocumentTypeName))
                    return Alnotor.Warehouse.Environment.Instance.DocumentTypes[0];
                return Alnotor.Warehouse.Environment.Instance.DocumentTypes.FindByName(DocumentTypeName);
            } 
        }
        public FieldsList fields;
    }
}
