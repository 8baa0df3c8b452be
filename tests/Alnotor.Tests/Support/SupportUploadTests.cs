using System;
using System.IO;
using System.Linq;
using Alnotor.Tests.Misc;
using Alnotor.Warehouse.SupportHelpers;
using Xunit;

namespace Alnotor.Tests.Support
{
    /// <summary>QServerHelper sends a ticket's files in parts to the support server stand-in and commits or cancels.</summary>
    public class SupportUploadTests
    {
        static string Upload(StubServer server, string file)
        {
            Environment.SetEnvironmentVariable("ALNOTOR_SUPPORT_UPLOAD_URL", "http://127.0.0.1:" + server.Port + "/api/Support/Upload/");
            try { return QServerHelper.SendFilesToQServer(new[] { file }); }
            finally { Environment.SetEnvironmentVariable("ALNOTOR_SUPPORT_UPLOAD_URL", null); }
        }

        static string MakeFile(int size)
        {
            var bytes = new byte[size];
            new Random(size).NextBytes(bytes);
            string file = Path.Combine(ProgramRunner.TempDir(), "ticket.zip");
            File.WriteAllBytes(file, bytes);
            return file;
        }

        [Fact]
        public void UploadInPartsIsCommittedUnderTheTicketNumber()
        {
            string folder = ProgramRunner.TempDir();
            string file = MakeFile(6 * 1024 * 1024 + 100);
            using (var server = new StubServer("SupportServer", "\"" + folder + "\""))
            {
                string ticket = Upload(server, file);

                Assert.False(string.IsNullOrEmpty(ticket));
                Assert.True(File.Exists(Path.Combine(folder, ticket, "committed")));
                Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(Path.Combine(folder, ticket, "ticket.zip")));
            }
        }

        [Fact]
        public void UploadIsCancelledWhenBrokenOrWhenAPartIsRefused()
        {
            string folder = ProgramRunner.TempDir();
            using (var server = new StubServer("SupportServer", "\"" + folder + "\" 1000"))
            {
                Assert.Equal("", Upload(server, MakeFile(3000)));

                EventHandler breakIt = (s, e) => QServerHelper.BreakUpload();
                QServerHelper.UploadFileStarted += breakIt;
                try { Assert.Equal("", Upload(server, MakeFile(500))); }
                finally { QServerHelper.UploadFileStarted -= breakIt; }
            }
            var uploads = Directory.GetDirectories(folder);
            Assert.Equal(2, uploads.Length);
            Assert.All(uploads, d => Assert.Equal(new[] { "cancelled" }, Directory.GetFileSystemEntries(d).Select(Path.GetFileName).ToArray()));

            // a commit that fails gives no ticket
            EventHandler noServer = (s, e) => Environment.SetEnvironmentVariable("ALNOTOR_SUPPORT_UPLOAD_URL", "http://127.0.0.1:1/api/Support/Upload/");
            QServerHelper.UploadFileComplete += noServer;
            using (var server = new StubServer("SupportServer", "\"" + folder + "\""))
                try { Assert.Equal("", Upload(server, MakeFile(500))); }
                finally { QServerHelper.UploadFileComplete -= noServer; }
        }
    }
}
