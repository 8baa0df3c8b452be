using System.IO;
using Xunit;

namespace Alnotor.Tests.Exchange
{
    /// <summary>
    /// 014 and 021 jobs beyond upload/download: conversion plug-ins compiled at run time, .config settings, folders.
    /// </summary>
    public class ExchangeJobsTests
    {
        static readonly string Exe = Path.GetFullPath(Path.Combine(ProgramRunner.Dir, "../../../../programs/XlsCsvUtil/bin/Debug/XlsCsvUtil.exe"));

        /// <summary>014-8: a &lt;DocType&gt;.cs in the download templates folder is compiled and exports the document itself.</summary>
        [Fact]
        public void DownloadCompilesDocumentTypePlugin()
        {
            string root = ProgramRunner.TempDir(), db = Path.Combine(root, "db"), data = Path.Combine(db, "Data");
            string xlsCsv = Path.Combine(db, "XlsCsv"), templates = Path.Combine(xlsCsv, "Templates", "Download");
            Directory.CreateDirectory(Path.Combine(root, "platform"));
            Directory.CreateDirectory(Path.Combine(data, "Documents"));
            Directory.CreateDirectory(templates);
            File.WriteAllText(Path.Combine(root, "platform", "AppInstances.xml"),
                "<AppInstanceCollection type=\"Alnotor.Infrastructure.AppInstanceCollection\"><AppInstance><Id>db1</Id><Name>Shop</Name><Folder>" + db +
                "</Folder><AppId>RetailFull</AppId></AppInstance></AppInstanceCollection>");
            File.WriteAllText(Path.Combine(db, "settings.xml"), "<AppInstanceSettings type=\"Alnotor.Infrastructure.AppInstanceSettings\"><Mode>Local</Mode></AppInstanceSettings>");
            File.WriteAllText(Path.Combine(xlsCsv, "XlsCsvUtil.exe.config"),
                "<configuration><appSettings><add key=\"exchangeformat\" value=\"csv\" /></appSettings></configuration>");
            File.WriteAllText(Path.Combine(data, "environment.json"), "{\"DocumentTypes\": [{\"Uni\": \"receipt\", \"Name\": \"Receipt\"}]}");
            File.WriteAllText(Path.Combine(data, "Documents", "d1.json"),
                "{\"Id\": \"d1\", \"Name\": \"Receipt 1\", \"DocumentTypeName\": \"Receipt\", \"Finished\": true, \"CurrentItems\": " +
                "[{\"ProductId\": \"X1\", \"PackingId\": \"box\", \"Fields\": [{\"FieldName\": \"CurrentQuantity\", \"Value\": 3}]}]}");
            File.WriteAllText(Path.Combine(templates, "Receipt.cs"), @"
using Alnotor.Warehouse; using Alnotor.ZalvaVik;
public class ReceiptExport : IDocumentExportProcessor
{
    public bool OnPreExport(IStorageAccessProvider p, DocumentType t, Document d) { return true; }
    public bool IsExportFullDocument { get { return true; } }
    public void ExportDocFull(DocumentType t, Document d, string folder, string tpl)
    { System.IO.File.WriteAllText(System.IO.Path.Combine(folder, ""plugin.txt""), d.Name + "" "" + d.CurrentItems[0].ProductId); }
    public bool OnPreDocItem(DocumentType t, DocumentItem i) { return true; }
    public void OnPostDocItem(DocumentType t, DocumentItem i) { }
    public bool OnPreDocTableRow(DocumentTableInfo ti, Row r) { return true; }
    public void OnPostDocTableRow(DocumentTableInfo ti, Row r) { }
    public void OnPostExport(DocumentType t, Document d) { }
}");
            var run = ProgramRunner.Run(Exe, "/id db1 download", psi => psi.EnvironmentVariables["ALNOTOR_PLATFORM_DIR"] = Path.Combine(root, "platform"));
            Assert.True(run.Code == 0, run.Output);
            Assert.Equal("Receipt 1 X1", File.ReadAllText(Path.Combine(xlsCsv, "С терминала", "plugin.txt")));
        }
    }
}
