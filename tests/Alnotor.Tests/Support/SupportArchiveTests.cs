using System.IO;
using System.Linq;
using Alnotor.Infrastructure;
using Alnotor.Warehouse.SupportHelpers;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace Alnotor.Tests.Support
{
    /// <summary>MSSupportHelper packs a database's files into a zip, leaving out its backups.</summary>
    public class SupportArchiveTests
    {
        [Fact]
        public void DatabaseFilesArePackedWithoutBackups()
        {
            string folder = Path.Combine(ProgramRunner.TempDir(), "Base");
            var instance = new AppInstance { Name = "Base", AppId = "Warehouse", Folder = folder };
            instance.SaveSettings(new AppInstanceSettings());
            Directory.CreateDirectory(Path.Combine(folder, "Documents"));
            File.WriteAllText(Path.Combine(folder, "Documents", "doc1.xml"), "<Document/>");
            Directory.CreateDirectory(Path.Combine(folder, "Backup"));
            File.WriteAllText(Path.Combine(folder, "Backup", "old.xml"), "<Old/>");
            string zip = Path.Combine(ProgramRunner.TempDir(), "base.zip");

            Assert.True(MSSupportHelper.CompressMSAppBaseFiles(instance, zip));

            using (var zf = new ZipFile(zip))
            {
                var names = zf.Cast<ZipEntry>().Select(e => e.Name.Replace('\\', '/')).ToList();
                Assert.Contains(names, n => n.EndsWith("Documents/doc1.xml"));
                Assert.DoesNotContain(names, n => n.Contains("Backup"));
            }
        }
    }
}
