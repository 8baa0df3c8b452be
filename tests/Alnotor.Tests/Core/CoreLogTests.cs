using System;
using System.IO;
using Xunit;

namespace Alnotor.Tests.Core
{
    public class CoreLogTests
    {
        [Fact] // Text and an exception with its inner exception go to the log file
        public void Log_writes_text_and_exception_tree()
        {
            string file = Path.Combine(ProgramRunner.TempDir(), "app.log");
            Alnotor.Core.ILog log = new Alnotor.Core.Log(file);
            log.Write("started {0}", 1);
            log.Write("failed", new InvalidOperationException("outer", new ArgumentException("inner")));
            string text = File.ReadAllText(file);
            Assert.Contains("started 1", text);
            Assert.Contains("ERROR", text);
            Assert.Contains("outer", text);
            Assert.Contains("inner", text);
        }
    }
}
