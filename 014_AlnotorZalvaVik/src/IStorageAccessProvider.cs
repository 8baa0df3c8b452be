using System;
using System.Collections.Generic;
using Alnotor.Warehouse;

namespace Alnotor.ZalvaVik
{
    /// <summary>
    /// Доступ конвертеров к хранилищу базы: справочники, таблицы, ячейки, пользователи, документы
    /// </summary>
    public interface IStorageAccessProvider
    {
        Alnotor.Warehouse.Environment GetEnvironment();
        DocumentTypeCollection GetDocumentTypes();
        DocumentTableInfoCollection GetTableInfos();
        ProductCollection GetProducts();
        WarehouseCollection GetWarehouses();

        event EventHandler<TableExchangeEventArgs> UploadingTableBegining;
        event EventHandler<TableExchangeEventArgs> UploadingTableRowAdding;
        event EventHandler<TableExchangeEventArgs> UploadingTableRowAdded;
        event EventHandler<TableExchangeEventArgs> UploadingTableEnding;

        /// <summary>
        /// Ширина полей фиксированной длины (имя поля - длина)
        /// </summary>
        Dictionary<string, int> FieldSize { set; }

        void BeginUploadTableArr(string[] schema, string tableName, bool overwriteExisting);
        void AddRowToUploadTableArr(object[] values);
        void EndUploadTableArr();

        void BeginUploadCellsArr(string[] schema, bool overwriteExisting);
        void AddCellToUploadArr(object[] values);
        void EndUploadCellsArr();

        void BeginUploadProducts(bool clearSearchIndex, bool overwriteExisting, bool createNameLookup);
        void InitProductSchema(string[] schema, bool overwriteExisting);
        void BeginUploadProductsArr(string[] schema, bool clearSearchIndex, bool overwriteExisting, bool createNameLookup, bool checkSchema);
        void AddProductToUploadArr(object[] values);
        void EndUploadProductsArr();
        void ResetUploadProductsArr();

        void SetUsers(UserCollection users, bool overwriteAllExisting);
        void SetPallets(PalletCollection pallets);
        void UploadDocument(Document doc);
    }
}
