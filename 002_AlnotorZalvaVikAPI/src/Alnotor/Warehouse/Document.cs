using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Newtonsoft.Json;

namespace Alnotor.Warehouse
{
    /// <summary>
    /// Документ: шапка, объявленные и текущие строки, таблицы
    /// </summary>
    public class Document : Expandable
    {
        private bool _updating;

        public string Id { get; set; }

        public string Name { get; set; }

        public string DeviceId { get; set; }

        public string DocumentTypeName { get; set; }

        public DateTime CreateDate { get; set; }

        public bool ServerHosted { get; set; }

        public string Barcode { get; set; }

        public string WarehouseId { get; set; }

        public DocumentTableCollection Tables { get; set; } = new DocumentTableCollection();

        /// <summary>
        /// Строки, заданные при выгрузке документа
        /// </summary>
        public DocumentItemCollection DeclaredItems { get; set; } = new DocumentItemCollection();

        /// <summary>
        /// Строки, набранные на устройстве
        /// </summary>
        public DocumentItemCollection CurrentItems { get; set; } = new DocumentItemCollection();

        /// <summary>
        /// Объявленные и текущие строки вместе
        /// </summary>
        [JsonIgnore]
        public DocumentItemCollection CombinedItems
        {
            get
            {
                var items = new DocumentItemCollection();
                foreach (var item in DeclaredItems.Concat(CurrentItems))
                    items.Add(item);
                return items;
            }
        }

        /// <summary>
        /// Устройство, которому назначен документ
        /// </summary>
        public string Appointment { get; set; }

        /// <summary>
        /// Документ назначен устройству сервером
        /// </summary>
        public bool AutoAppointed { get; set; }

        /// <summary>
        /// Документ в работе на устройстве
        /// </summary>
        public bool InProcess { get; set; }

        public bool Finished { get; set; }

        /// <summary>
        /// Пользователь, последним изменивший документ
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// Имя пользователя, последним изменившего документ
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// Документ изменён после выгрузки
        /// </summary>
        public bool Modified { get; set; }

        /// <summary>
        /// Приоритет документа в списке устройства
        /// </summary>
        public int Priority { get; set; }

        /// <summary>
        /// Строки распределяются по штрихкоду
        /// </summary>
        public bool DistributeByBarcode { get; set; }

        /// <summary>
        /// История состояний документа
        /// </summary>
        public DocumentStateCollection States { get; set; } = new DocumentStateCollection();

        /// <summary>
        /// Тип документа из конфигурации
        /// </summary>
        [JsonIgnore]
        public DocumentType DocumentType
        {
            get { return Environment.Instance.DocumentTypes.FindByName(DocumentTypeName); }
        }

        /// <summary>
        /// Ставит (снимает) состояние "в работе" от имени пользователя
        /// </summary>
        public void SetStateInProcess(string userId, bool inProcess)
        {
            InProcess = inProcess;
            States.Add(new DocumentState { UserId = userId, InProcess = inProcess, Date = DateTime.Now });
        }

        /// <summary>
        /// Дополнительные поля документа
        /// </summary>
        public Row ExtendedFields { get; set; }

        /// <summary>
        /// Документ находится в процессе изменения через API
        /// </summary>
        [JsonIgnore]
        public bool IsUpdating
        {
            get { return _updating; }
        }

        public void SetUpdatingState(bool updating)
        {
            _updating = updating;
        }

        /// <summary>
        /// Удаляет строку из набранных на устройстве
        /// </summary>
        public void DeleteItem(DocumentItem item)
        {
            var found = CurrentItems.FirstOrDefault(x => x == item || (item != null && x.Uid == item.Uid));
            if (found != null)
                CurrentItems.Remove(found);
        }
    }

    public class DocumentCollection : Collection<Document>
    {
        public DocumentCollection()
        {
        }

        public DocumentCollection(IList<Document> list) : base(list)
        {
        }

        public Document FindById(string id)
        {
            return this.FirstOrDefault(d => d.Id == id);
        }
    }

    /// <summary>
    /// Состояние документа, заданное пользователем
    /// </summary>
    public class DocumentState
    {
        public string UserId { get; set; }

        public bool InProcess { get; set; }

        public DateTime Date { get; set; }
    }

    public class DocumentStateCollection : List<DocumentState>
    {
    }

    /// <summary>
    /// Строка документа
    /// </summary>
    public class DocumentItem : Expandable
    {
        public string Uid { get; set; } = Guid.NewGuid().ToString();

        /// <summary>
        /// Вложенные строки
        /// </summary>
        public DocumentItemCollection Lines { get; set; } = new DocumentItemCollection();

        public string ProductId { get; set; }

        public string PackingId { get; set; }

        /// <summary>
        /// Товар строки из справочника товаров
        /// </summary>
        [JsonIgnore]
        public Product Product
        {
            get { return string.IsNullOrEmpty(ProductId) ? null : ProductsBook.Products.FindById(ProductId); }
        }

        public bool IsWithoutProduct()
        {
            return string.IsNullOrEmpty(ProductId);
        }

        /// <summary>
        /// Заполняет упаковку строки базовой упаковкой товара; overwrite - и когда упаковка уже задана
        /// </summary>
        public void FillByVirtualProductPackingFields(bool overwrite)
        {
            Product product = Product;
            if (product != null && (overwrite || string.IsNullOrEmpty(PackingId)))
                PackingId = product.BasePackingId;
        }
    }

    public class DocumentItemCollection : Collection<DocumentItem>
    {
        public DocumentItem AddNew()
        {
            var item = new DocumentItem();
            Add(item);
            return item;
        }
    }

    /// <summary>
    /// Описание таблицы (справочника или таблицы документа)
    /// </summary>
    public class DocumentTableInfo
    {
        public string Name { get; set; }

        public string Uni { get; set; }

        /// <summary>
        /// Таблица хранится в базе (справочник сервера)
        /// </summary>
        public bool IsSQLTable { get; set; }

        /// <summary>
        /// Таблица только для устройства, на сервер не выгружается
        /// </summary>
        public bool OnlyLocal { get; set; }

        /// <summary>
        /// Таблица сервера, на устройства не выгружается
        /// </summary>
        public bool ServerTable { get; set; }

        /// <summary>
        /// Таблица ведётся учётной системой
        /// </summary>
        public bool ErpSide { get; set; }

        /// <summary>
        /// Таблица нужна устройствам
        /// </summary>
        public bool DeviceSide { get; set; }

        public FieldInfoCollection Fields { get; set; } = new FieldInfoCollection();
    }

    public class DocumentTableInfoCollection : Collection<DocumentTableInfo>
    {
        public DocumentTableInfo FindByName(string name)
        {
            return this.FirstOrDefault(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public DocumentTableInfo FindByUni(string uni)
        {
            return this.FirstOrDefault(t => string.Equals(t.Uni, uni, StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>
    /// Таблица с данными
    /// </summary>
    public class DocumentTable
    {
        private RowCollection _rows = new RowCollection();

        public string Name { get; set; }

        public DocumentTableInfo Info { get; set; }

        public RowCollection Rows
        {
            get { return _rows; }
            set
            {
                _rows = value ?? new RowCollection();
                foreach (Row row in _rows)
                    row.ParentTable = this;
            }
        }
    }

    public class DocumentTableCollection : Collection<DocumentTable>
    {
        public DocumentTable FindByName(string name)
        {
            return this.FirstOrDefault(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>
    /// Строка таблицы
    /// </summary>
    public class Row : Expandable
    {
        public string Uid { get; set; } = Guid.NewGuid().ToString();

        /// <summary>
        /// Номер строки в таблице
        /// </summary>
        [JsonIgnore]
        public int Index { get; set; }

        [JsonIgnore]
        public DocumentTable ParentTable { get; set; }
    }

    public class RowCollection : Collection<Row>
    {
        [JsonIgnore]
        public DocumentTableInfo TableInfo { get; private set; }

        public void SetDocumentTableInfo(DocumentTableInfo info)
        {
            TableInfo = info;
        }

        public Row FindByUid(string uid)
        {
            return this.FirstOrDefault(r => r.Uid == uid);
        }
    }
}
