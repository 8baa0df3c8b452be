using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alnotor.Warehouse;
using Alnotor.ZalvaVik.API.V1;
using Alnotor.ZalvaVik.API.V1.Saver;
using Alnotor.ZalvaVik.API.V1.Saver.Providers;
using Xunit;
using Environment = Alnotor.Warehouse.Environment;

namespace Alnotor.Tests.DataServer
{
    /// <summary>The data server's API below the controllers: the API's save providers over a database folder.</summary>
    public class DataServerStorageTests
    {
        static string NewDatabase()
        {
            string dir = ProgramRunner.TempDir();
            File.WriteAllText(Path.Combine(dir, "environment.json"),
                "{\"Tables\":[{\"Name\":\"Clients\",\"Uni\":\"clients\",\"IsSQLTable\":true}]," +
                "\"DocumentTypes\":[{\"Uni\":\"order\",\"Name\":\"Order\"}],\"Warehouses\":[{\"Id\":\"w1\",\"Name\":\"Main\"}]}");
            StorageManager.Open(dir);
            return dir;
        }

        static Row NewRow(string uid, string field, object value)
        {
            var row = new Row { Uid = uid };
            row.SetField(field, value);
            return row;
        }

        [Fact] // A document and its lines are saved to the folder, reloaded, deleted
        public void Documents_are_saved_merged_and_deleted()
        {
            string dir = NewDatabase();
            var scheduler = new ObjectSaveScheduler<Document, DocumentItemCollection>(new DocumentSaverSchedulerProvider());
            var doc = new Document { Id = "d1", Name = "Order 1", DocumentTypeName = "Order" };
            doc.DeclaredItems.Add(new DocumentItem { Uid = "i1" });
            scheduler.BeginUpdate(doc);
            var line = new DocumentItem { Uid = "i1" };
            line.SetField("qty", 5);
            scheduler.Update(doc, new DocumentItemCollection { line, new DocumentItem { Uid = "i2" } });
            scheduler.EndUpdate(doc);

            StorageManager.Open(dir);
            var stored = DocumentStorage.Documents.FindById("d1");
            Assert.Equal("Order 1", stored.Name);
            Assert.Equal(new[] { "i1", "i2" }, stored.DeclaredItems.Select(x => x.Uid).OrderBy(x => x));
            Assert.Equal(5L, stored.DeclaredItems.First(x => x.Uid == "i1").GetField("qty"));
            Assert.Single(DocumentStorage.GetAllDocumentsWithFinishedCheck("Order"));

            StorageManager.Instance.DocumentStorage.RemoveDocument(stored, "d1");
            StorageManager.Open(dir);
            Assert.Empty(DocumentStorage.Documents);
        }

        [Fact] // Block holds the document's write lock until Unblock
        public void Block_holds_the_write_lock_until_unblock()
        {
            NewDatabase();
            var saver = new ObjectSaveScheduler<Document, DocumentItemCollection>(new DocumentSaverSchedulerProvider());
            var blocker = new ObjectSaveScheduler<Document, DocumentItemCollection>(new DocumentBlockSchedulerProvider(saver));
            var doc = new Document { Id = "d1" };
            blocker.BeginUpdate(doc, false, 1000);
            Assert.Throws<TimeoutException>(() => BaseRuntimeContext.Current.DocumentWriteLocker.WriteLock("d1", 50));
            blocker.EndUpdate(doc);
            BaseRuntimeContext.Current.DocumentWriteLocker.WriteLock("d1", 50);
        }

        [Fact] // Products by batch session and by column schema, then removed
        public void Products_are_uploaded_by_session_and_by_schema()
        {
            string dir = NewDatabase();
            var scheduler = new ObjectSaveScheduler<Type, ProductCollection>(new ProductsSchedullerSaverProvider());
            scheduler.BeginUpdate(typeof(ProductsBook), false);
            scheduler.Update(typeof(ProductsBook), new ProductCollection { new Product { Id = "p1", Name = "Pen" } });
            scheduler.EndUpdate(typeof(ProductsBook), false);

            var upload = new ProductUploadManager(new ProductUploadProvider());
            Assert.True(upload.BeginUploadProducts(new List<string> { "Product.Id", "Product.Name", "Packing.Id", "Packing.Name", "Packing.UnitsQuantity" }, false, false));
            Assert.True(upload.AddProductToUpload(new List<object> { "p2", "Paper", "box", "Box", "10" }));
            Assert.True(upload.EndUploadProducts());

            StorageManager.Open(dir);
            Assert.Equal("Pen", ProductsBook.Products.FindById("p1").Name);
            var paper = ProductsBook.Products.FindById("p2");
            Assert.Equal("box", paper.BasePackingId);
            Assert.Equal(10m, paper.Packings.FindById("box").UnitsQuantity);

            new ProductsSchedullerSaverProvider().Remove(typeof(ProductsBook), new ProductCollection { paper });
            StorageManager.Open(dir);
            Assert.Null(ProductsBook.Products.FindById("p2"));
        }

        [Fact] // Rows of a reference table: upload, change of some fields, delete; unknown table refused
        public void Table_rows_are_uploaded_changed_and_removed()
        {
            string dir = NewDatabase();
            var provider = new TableSaverSchedulerProvider();
            var scheduler = new ObjectSaveScheduler<string, IEnumerable<Row>>(provider);
            scheduler.BeginUpdate("clients", false);
            scheduler.Update("clients", new[] { NewRow("r1", "code", "C1"), NewRow("r2", "code", "C2") });
            scheduler.EndUpdate("clients", false);
            scheduler.BeginUpdate("clients", false);
            scheduler.Update("clients", new[] { NewRow("r1", "name", "First") });
            scheduler.Commit("clients"); // as the Docs controller does: a commit, then the end, still ends the session
            scheduler.EndUpdate("clients", false);
            provider.Remove("clients", new[] { "r2" });

            StorageManager.Open(dir);
            var rows = new TableSaverSchedulerProvider().GetRowsQueryable("clients").ToList();
            Assert.Equal("r1", Assert.Single(rows).Uid);
            Assert.Equal("C1", rows[0].GetField("code"));
            Assert.Equal("First", rows[0].GetField("name"));
            Assert.Throws<Exception>(() => provider.GetRowsQueryable("nosuch"));
        }

        [Fact] // Cells of a warehouse by upload session, then removed by id
        public void Cells_are_uploaded_to_a_warehouse_and_removed()
        {
            string dir = NewDatabase();
            var scheduler = new ObjectSaveScheduler<string, CellCollection>(new CellSchedullerSaverProvider());
            scheduler.BeginUpdate("w1", false);
            scheduler.Update("w1", new CellCollection { new Cell { Id = "c1", Barcode = "C-1" }, new Cell { Id = "c2" } });
            scheduler.EndUpdate("w1", false);
            new CellSchedullerSaverProvider().Remove("w1", new CellCollection { new Cell { Id = "c2" } });

            StorageManager.Open(dir);
            Assert.Equal("C-1", Assert.Single(BaseRuntimeContext.Current.CellManager.GetCells("w1")).Barcode);
        }

        [Fact] // Table definitions, users and messages persist in the folder
        public void Definitions_users_and_messages_persist()
        {
            string dir = NewDatabase();
            Environment.Instance.Tables.Add(new DocumentTableInfo { Name = "Goods", Uni = "goods" });
            Environment.UpdateEnvironmentVersion(true, true);
            var user = new User { Id = "u1", Name = "bob", GroupName = "Viewers" };
            user.SetAuthorizationHash("pw", "123");
            Authorization.Users.Add(user);
            Authorization.Persist();
            MessageCenter.AddNewMessage(new MessageInfo { Text = "Hello" });

            StorageManager.Open(dir);
            Assert.NotNull(Environment.Instance.Tables.FindByUni("goods"));
            Assert.True(Authorization.Users.FindByName("bob").CheckPassword("pw"));
            Assert.False(Authorization.Users.FindByName("bob").CheckPassword("wrong"));
            Assert.Equal("Hello", Assert.Single(MessageCenter.ActiveMessages).Text);
        }
    }
}
