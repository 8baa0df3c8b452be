/*
 * Holds a flat copy of a warehouse document's scalar fields and converts it to and from XML
 * attributes. An instance is built either from a Document, copying its values, or from an XML
 * reader through the schema/formatter constructor. WriteObjectData writes the same thirteen
 * attribute names the reading constructor reads, so the two lists must change together. The class
 * attributes bind it as a table entity, and Id is marked as the primary key.
 */
using System;
using System.Xml.Serialization;
using Alnotor.DataCollection.Xml;
using System.Runtime.InteropServices;
using Alnotor.DataCollection;

namespace Alnotor.Warehouse
{
	/// <summary>
	/// Зачищенное описание документа. Просто синоним Document, но без навигационных свойств
	/// </summary>
    [Alnotor.DataCollection.EntityTypeAttribute(Alnotor.DataCollection.EntityTypeCode.Table)]
    [Alnotor.DataCollection.EntityBind("Alnotor.Warehouse.DocumentDescription")]
    [Guid("240bce8e-7811-4c3d-994e-ea84638fec48")]
    public class DocumentDescription : IXmlSelfSerializable
    {
        string id;
        public DocumentDescription()
        {
        }

        /// <summary>
        /// Copies each scalar value from the document. Description and NotOpenedYet are not copied
        /// and keep their defaults, null and false.
        /// </summary>
        public DocumentDescription(Document doc)
        {
            id = doc.Id;
            barcode = doc.Barcode;
            name = doc.Name;
            userName = doc.UserName;
            createDate = doc.CreateDate;
            documentTypeName = doc.DocumentTypeName;
            modified = doc.Modified;
            inProcess = doc.InProcess;
            finished = doc.Finished;
            warehouseId = doc.WarehouseId;
            priority = doc.Priority;
            distributeByBarcode = doc.DistributeByBarcode;
            
			priority = doc.Priority;
        }

		#region Поля микроподсистемы

		[PrimaryAttribute]
		public string Id
		{
			get { return id; }
			set
			{
				// Every setter compares before assigning, but nothing else happens on a change, so
				// each one behaves like a plain assignment.
				if (id != value)
				{
					id = value;
				}
			}
		}
		string name;
		public string Name
		{
			get { return name; }
			set
			{
				if (name != value)
				{
					name = value;
				}
			}
		}
		string userName;
		public string UserName
		{
			get { return userName; }
			set
			{
				if (userName != value)
				{
					userName = value;
				}
			}
		}
		DateTime createDate;
		public DateTime CreateDate
		{
			get { return createDate; }
			set
			{
				if (createDate != value)
				{
					createDate = value;
				}
			}
		}
		string documentTypeName;
		public string DocumentTypeName
		{
			get { return documentTypeName; }
			set
			{
				if (documentTypeName != value)
				{
					documentTypeName = value;
				}
			}
		}
		bool modified;
		public bool Modified
		{
			get { return modified; }
			set
			{
				if (modified != value)
				{
					modified = value;
				}
			}
		}
		bool inProcess;
		public bool InProcess
		{
			get { return inProcess; }
			set
			{
				if (inProcess != value)
				{
					inProcess = value;
				}
			}
		}
		bool finished;
		public bool Finished
		{
			get { return finished; }
			set
			{
				if (finished != value)
				{
					finished = value;
				}
			}

		}
		string warehouseId;
		public string WarehouseId
		{
			get { return warehouseId; }
			set
			{
				if (warehouseId != value)
				{
					warehouseId = value;
				}
			}
		}
		string barcode;
		public string Barcode
		{
			get { return barcode; }
			set
			{
				if (barcode != value)
				{
					barcode = value;
				}
			}
		}
		Int32 priority;
		public int Priority
		{
			get { return priority; }
			set
			{
				if (priority != value)
				{
					priority = value;
				}
			}
		}
		/// <summary>
		/// Unlike the others, Description has a setter with no comparison. It is filled only from
		/// XML or by callers, never by the Document constructor.
		/// </summary>
		string description;
		public string Description
		{
			get { return description; } set { description = value; }
		}
		bool distributeByBarcode;
		public bool DistributeByBarcode
		{
			get { return distributeByBarcode; }
			set
			{
				if (distributeByBarcode != value)
				{
					distributeByBarcode = value;
				}
			}
		}
		#endregion Поля микроподсистемы

        /// <summary>
        /// Reads every attribute with the flag false. Text values are taken as returned. Dates,
        /// flags and priority go through Convert, which turns a null into DateTime.MinValue, false
        /// and 0, and throws FormatException on malformed text; dates are parsed with the current
        /// culture. NotOpenedYet is not read here.
        /// </summary>
        public DocumentDescription(XmlSerializationSchema schema, XmlSerializationFormatter formater)
        {
            barcode = formater.ReadAttribute(schema,"barcode",false);
            createDate = Convert.ToDateTime(formater.ReadAttribute(schema,"createDate",false));
            description = formater.ReadAttribute(schema,"description",false);
            distributeByBarcode = Convert.ToBoolean(formater.ReadAttribute(schema,"distributeByBarcode",false));
            documentTypeName = formater.ReadAttribute(schema,"documentTypeName",false);
            finished = Convert.ToBoolean(formater.ReadAttribute(schema,"finished",false));
            id = formater.ReadAttribute(schema,"id",false);
            inProcess = Convert.ToBoolean(formater.ReadAttribute(schema,"inProcess",false));
            modified = Convert.ToBoolean(formater.ReadAttribute(schema,"modified",false));
            name = formater.ReadAttribute(schema,"name",false);
            priority = Convert.ToInt32(formater.ReadAttribute(schema,"priority",false));
            userName = formater.ReadAttribute(schema,"userName",false);
            warehouseId = formater.ReadAttribute(schema,"warehouseId",false);

        }

        /// <summary>
        /// Writes the same names the reading constructor reads, in the same order; how each value
        /// is formatted is left to the formatter. NotOpenedYet is not part of this list.
        /// </summary>
        public void WriteObjectData(XmlSerializationSchema schema, XmlSerializationFormatter formater)
        {
            formater.WriteAttribute(schema, "barcode", barcode, false);
            formater.WriteAttribute(schema, "createDate", createDate, false);
            formater.WriteAttribute(schema, "description", description, false);
            formater.WriteAttribute(schema, "distributeByBarcode", distributeByBarcode, false);
            formater.WriteAttribute(schema, "documentTypeName", documentTypeName, false);
            formater.WriteAttribute(schema, "finished", finished, false);
            formater.WriteAttribute(schema, "id", id, false);
            formater.WriteAttribute(schema, "inProcess", inProcess, false);
            formater.WriteAttribute(schema, "modified", modified, false);
            formater.WriteAttribute(schema, "name", name, false);
            formater.WriteAttribute(schema, "priority", priority, false);
            formater.WriteAttribute(schema, "userName", userName, false);
            formater.WriteAttribute(schema, "warehouseId", warehouseId, false);
        }

		/// <summary>
		/// NotOpenedYet carries the CustomMember serialization attribute and is kept out of the
		/// thirteen attributes handled by the two methods above.
		/// </summary>
		bool notOpenedYet;
		[XmlSerializable(XmlSerializationType.CustomMember)]
		public bool NotOpenedYet
		{
			get { return notOpenedYet; }
			set { notOpenedYet = value; }
		}

    }
}
