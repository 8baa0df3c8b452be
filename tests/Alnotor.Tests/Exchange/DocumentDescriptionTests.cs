using System;
using Alnotor.Warehouse;
using Xunit;

namespace Alnotor.Tests.Exchange
{
    /// <summary>A document's header as flat XML attributes through the project's serializer, and back.</summary>
    public class DocumentDescriptionTests
    {
        [Fact]
        public void DocumentHeaderTravelsAsFlatXml()
        {
            var doc = new Document
            {
                Id = "d7", Name = "Receipt 7", Barcode = "2000000000077", DocumentTypeName = "Receipt", UserName = "anna",
                CreateDate = new DateTime(2026, 3, 4, 5, 6, 7), Finished = true, WarehouseId = "2", Priority = 3, DistributeByBarcode = true
            };
            var sc = new StorageConnector();
            string xml = sc.ToXml(new DocumentDescription(doc));
            Assert.Contains("name=\"Receipt 7\"", xml);
            Assert.DoesNotContain("<Name>", xml);

            var back = (DocumentDescription)sc.FromXml(xml);
            Assert.Equal(new object[] { "d7", "Receipt 7", "2000000000077", "Receipt", "anna", new DateTime(2026, 3, 4, 5, 6, 7), true, false, "2", 3, true },
                new object[] { back.Id, back.Name, back.Barcode, back.DocumentTypeName, back.UserName, back.CreateDate, back.Finished, back.InProcess,
                    back.WarehouseId, back.Priority, back.DistributeByBarcode });
        }
    }
}
