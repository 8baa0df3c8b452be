using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;

namespace Alnotor.Warehouse
{
    /// <summary>
    /// Тип документа
    /// </summary>
    public class DocumentType
    {
        public string Uni { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Другое имя типа (в именах файлов обмена)
        /// </summary>
        public string Alias { get; set; } = "";

        /// <summary>
        /// Дополнительные колонки строк документа
        /// </summary>
        public FieldInfoCollection Columns { get; set; } = new FieldInfoCollection();

        public bool BarcodeDocumentSelection { get; set; }

        public bool CheckServerBarcodes { get; set; }

        public bool ShowDocumentsFromServerInList { get; set; }

        /// <summary>
        /// Виртуальный тип: документы этого типа не хранятся
        /// </summary>
        public bool Virtual { get; set; }

        public DocumentTableInfoCollection Tables { get; set; } = new DocumentTableInfoCollection();

        public FieldInfoCollection Fields { get; set; } = new FieldInfoCollection();

        public OperationCollection Actions { get; set; } = new OperationCollection();

        public string ItemFormat { get; set; }

        public int DefaultMainButtonHeight { get; set; }
    }

    public class DocumentTypeCollection : Collection<DocumentType>
    {
        public DocumentType FindByName(string name)
        {
            return this.FirstOrDefault(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Все типы с данным идентификатором
        /// </summary>
        public DocumentTypeCollection FindByUni(string uni)
        {
            var result = new DocumentTypeCollection();
            foreach (var type in this.Where(t => string.Equals(t.Uni, uni, StringComparison.OrdinalIgnoreCase)))
                result.Add(type);
            return result;
        }
    }

    /// <summary>
    /// Описание поля
    /// </summary>
    public class FieldInfo
    {
        public string Uni { get; set; }

        public string FieldName { get; set; }

        /// <summary>
        /// Тип .NET значения поля, null - без преобразования
        /// </summary>
        [IgnoreDataMember]
        public Type FieldNativeType { get; set; }

        public string Comment { get; set; }

        public string ValueTemplate { get; set; }

        /// <summary>
        /// Имя типа значения поля (Int32, Double, Decimal, String...)
        /// </summary>
        public string FieldType { get; set; }

        /// <summary>
        /// Шаблон значения вычисляется один раз при загрузке строки
        /// </summary>
        public bool OneTimeTemplateExecution { get; set; }

        /// <summary>
        /// Поле - ключ строк таблицы
        /// </summary>
        public bool IsSQLKeyIndex { get; set; }
    }

    /// <summary>
    /// Возвращаемое операцией поле
    /// </summary>
    public class ReturnFieldInfo : FieldInfo
    {
        /// <summary>
        /// Возвращать поле, даже если значение пусто
        /// </summary>
        public bool ReturnNull { get; set; }
    }

    public class FieldInfoCollection : Collection<FieldInfo>
    {
        public FieldInfo FindByFieldName(string fieldName)
        {
            return this.FirstOrDefault(f => string.Equals(f.FieldName, fieldName, StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>
    /// Операция (обработчик), которую может вызвать клиент
    /// </summary>
    public class Operation
    {
        public string Uni { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Выполняется на сервере
        /// </summary>
        public bool ServerHosted { get; set; }

        /// <summary>
        /// Доступна через API
        /// </summary>
        public bool Shared { get; set; }

        public FieldInfoCollection Parameters { get; set; } = new FieldInfoCollection();

        public FieldInfoCollection Returns { get; set; } = new FieldInfoCollection();

        /// <summary>
        /// Действия операции на клиенте
        /// </summary>
        [IgnoreDataMember]
        public Compact.ActionCollection Actions { get; set; } = new Compact.ActionCollection();

        /// <summary>
        /// Операция, из которой запущена эта (null - запущена сама)
        /// </summary>
        [IgnoreDataMember]
        public object ParentActivity { get; set; }
    }

    public class OperationCollection : Collection<Operation>
    {
        public Operation FindByName(string name)
        {
            return this.FirstOrDefault(o => string.Equals(o.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public Operation FindByUni(string uni)
        {
            return this.FirstOrDefault(o => string.Equals(o.Uni, uni, StringComparison.OrdinalIgnoreCase));
        }
    }
}
