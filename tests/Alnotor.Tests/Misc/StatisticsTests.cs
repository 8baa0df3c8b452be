using System;
using System.IO;
using System.Linq;
using Alnotor.Infrastructure.Statistics;
using Alnotor.Infrastructure.Statistics.Event;
using Alnotor.Infrastructure.Statistics.Processor;
using Alnotor.Infrastructure.Statistics.Processor.Regulator;
using Alnotor.Infrastructure.Statistics.Sender;
using Alnotor.Infrastructure.Statistics.StatisticConfigurations;
using Alnotor.Infrastructure.Statistics.Storage;
using Alnotor.Infrastructure.Statistics.Storage.DB;
using Alnotor.Infrastructure.Statistics.Storage.SQLite;
using Xunit;

namespace Alnotor.Tests.Misc
{
    /// <summary>009: statistics configured as 020 does, events aggregated on the timer into SQLite, upload, AppMetrica, in-memory store.</summary>
    public class StatisticsTests : IDisposable
    {
        class FastRegulator : IProcessorEventRegulator
        {
            public int GetTimerInterval() => 200;
            public bool CanProcessData() => true;
            public int GetMaxCapacity() => 1000;
            public int GetMaxEventPerIteration() => 1000;
        }

        readonly string _dir = ProgramRunner.TempDir();

        public void Dispose() => Statistic.Instance.Dispose();

        static object Field(IDBConnection db, string table, string name, string field) =>
            db.GetByField(db.GetTable(table), "Name", name).Single().Fields.Single(f => f.Key == field).Value;

        (SQLiteFile File, PocoStatisticConfiguration Config) Configure(IStatisticSender sender = null)
        {
            var cfg = new PocoStatisticConfiguration(TargetStatisticType.All) { AutoStart = true };
            cfg.EventProcessor = new TimerEventProcessor(new SimpleEventCollector(10000), new FastRegulator());
            var file = new SQLiteFile(Path.Combine(_dir, "stats", "Main.stat"), "pwd");
            cfg.Storage = new DBStatisticStorage(file);
            cfg.Sender = sender;
            return (file, cfg);
        }

        [Fact]
        public void EventsAreAggregatedOnTheTimerAndStoredInSQLite()
        {
            var (file, cfg) = Configure();
            int recreated = 0;
            file.OnAfterRecreate += (s, e) => recreated++;
            Statistic.Instance.Init(cfg);
            Assert.True(Statistic.Instance.IsInitialized);

            BaseMaxValueEvent.SendEvent(5, "BaseLoaded", "Counter");
            BaseMaxValueEvent.SendEvent(3, "BaseLoaded", "Counter");
            Statistic.Instance.SendEvent(new ComputerInfoEvent(false));
            var db = new SQLiteFile(Path.Combine(_dir, "stats", "Main.stat"), "pwd");
            Assert.True(ProgramRunner.WaitFor(() => { return File.Exists(Path.Combine(_dir, "stats", "Main.stat")) && db.GetByField(db.GetTable("ComputerInfo"), "Name", "CreateDate").Any(); }));
            db.Close();
            Assert.Equal(1, recreated);
            Assert.Equal(5, Field(db, "Counter", "BaseLoaded", "MaxValue"));
            db.Close();

            // next tick: the stored record is aggregated with the new event; CreateDate is kept, LastStartDate replaced
            var created = Field(db, "ComputerInfo", "CreateDate", "Value");
            var started = Field(db, "ComputerInfo", "LastStartDate", "Value");
            db.Close();
            System.Threading.Thread.Sleep(20);
            BaseMaxValueEvent.SendEvent(2, "BaseLoaded", "Counter");
            Statistic.Instance.SendEvent(new ComputerInfoEvent(false));
            Assert.True(ProgramRunner.WaitFor(() => { var v = Field(db, "Counter", "BaseLoaded", "Value"); db.Close(); return 2.Equals(v); }));
            Assert.True(ProgramRunner.WaitFor(() => { var v = Field(db, "ComputerInfo", "LastStartDate", "Value"); db.Close(); return !started.Equals(v); }));
            Assert.Equal(5, Field(db, "Counter", "BaseLoaded", "MaxValue"));
            Assert.Equal(created, Field(db, "ComputerInfo", "CreateDate", "Value"));
            Assert.True(Convert.ToInt32(Field(db, "StatInfo", "Processed", "Value")) > 0);
            db.Close();
        }

        [Fact]
        public void TheStoreIsUploadedGzippedToTheStatisticsServer()
        {
            string uploads = Path.Combine(_dir, "uploads");
            using (var server = new StubServer("StatisticsServer", "\"" + uploads + "\""))
            {
                var sender = new PeriodicSender("http://127.0.0.1:" + server.Port + "/statistics", TimeSpan.FromDays(7));
                var (file, cfg) = Configure(sender);
                Statistic.Instance.Init(cfg);
                cfg.Storage.Open(true);
                cfg.Storage.StoreLocalVar("Probe", "42", true);
                cfg.Storage.Close();

                Assert.True(Statistic.Instance.RequestSend());
                string upload = Path.Combine(uploads, "upload-1.stat");
                Assert.True(ProgramRunner.WaitFor(() => File.Exists(upload)));
                var copy = new SQLiteFile(upload, null);
                Assert.True(ProgramRunner.WaitFor(() => { try { return copy.GetByField(copy.GetTable("LocalVars"), "Name", "Probe").Any(); } catch { return false; } finally { copy.Close(); } }));

                // the period starts with the store; once it has passed, the timer uploads by itself and starts a new one
                DateTime started = sender.GetLastSendDate(cfg.Storage);
                Assert.Equal(started.ToString(), cfg.Storage.GetLoacalVar(PeriodicSender.LAST_DATE_VAR));
                Assert.True(sender.GetNextPeriod(started) > TimeSpan.FromDays(6));
                sender.StoreLastSendDate(cfg.Storage, DateTime.Now.AddDays(-8));
                Assert.True(ProgramRunner.WaitFor(() => File.Exists(Path.Combine(uploads, "upload-2.stat"))));
                // the timer stores the new date once the server has answered
                Assert.True(ProgramRunner.WaitFor(() => sender.GetNextPeriod(sender.GetLastSendDate(cfg.Storage)) > TimeSpan.FromDays(6)));
                Assert.False(new PeriodicSender("http://127.0.0.1:1/statistics", TimeSpan.FromDays(7)).Send(cfg.Storage));
            }
        }

        [Fact]
        public void AppMetricaProcessorReportsOnlyItsEvents()
        {
            var cfg = new MultiProcStatisticConfiguration(TargetStatisticType.All);
            cfg.AdditionalProcessors = new IEventProcessor[] { new YandexMetricaEventProcessor("key", "1.2.3", true) };
            Statistic.Instance.Init(cfg);
            var data = new YandexMetricaData("Started");
            data.Add("Mode", "Server");
            Statistic.Instance.SendEvent(new YandexMetricaEvent(data, true));
            Statistic.Instance.SendEvent(new SimpleEvent(new DictionaryData("Ignored")));

            string folder = Directory.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Alnotor"))
                ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Alnotor", "Statistic", "YandexMetrica")
                : Path.Combine(Path.GetTempPath(), "YandexMetricaTemp");
            var lines = File.ReadAllLines(Path.Combine(folder, "reports.log"));
            Assert.Contains(lines, x => x.StartsWith("event\t1.2.3\tStarted\t") && x.Contains("\"Mode\":\"Server\""));
            Assert.DoesNotContain(lines, x => x.Contains("Ignored"));
        }

        [Fact]
        public void InMemoryStoreAggregatesAndKeepsLocalVars()
        {
            var mem = new InMemoryStatisticStorage();
            var storage = new DBStatisticStorage(mem);
            storage.Store(new[] { DictionaryAggregateData.CreateIntMaxCounter("Counter", "Users", 4, 4) });
            storage.Store(new[] { DictionaryAggregateData.CreateIntMaxCounter("Counter", "Users", 6, 6) });
            Assert.Equal(6, Field(mem, "Counter", "Users", "MaxValue"));

            storage.StoreLocalVar("LastSendTime", "a", false);
            storage.StoreLocalVar("LastSendTime", "b", false);
            Assert.Equal("a", storage.GetLoacalVar("LastSendTime"));
            storage.StoreLocalVar("LastSendTime", "c", true);
            Assert.Equal("c", storage.GetLoacalVar("LastSendTime"));
            Assert.Null(storage.GetLoacalVar("Missing"));
        }
    }
}
