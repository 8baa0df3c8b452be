using System;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using System.Web;

using Alnotor.Infrastructure;
using Alnotor.Security;

using Alnotor.DataCollection.Xml;

namespace Alnotor.ZalvaVik.ManagerService
{
	public class ManagerCore : ManagerCoreBase
	{
		private bool _initialized = false;
		private Thread _initializationThread;

		#region Одиночка

		private static ManagerCore _instance = null;
		private static object _lockInstance = new object();

		private object _lockInitialization = new object();

		private ManagerCore()
		{

		}

		~ManagerCore()
		{
			Dispose();
		}

		public static ManagerCore Instance
		{
			get
			{
				lock (_lockInstance)
				{
					if (_instance == null)
						_instance = new ManagerCore();
					return _instance;
				}
			}
		}

		#endregion

		public override void Initialize()
		{
			lock (_lockInitialization)
			{
				if (_initialized)
				{
					return;
				}

				// Нельзя на старте ждать запуска всего
				// Поэтому запускаем в отдельном потоке.
				_initializationThread = new Thread(() =>
				{
					InitStatistic();
					UpdateServers();
				});
				_initializationThread.IsBackground = true;
				_initializationThread.Start();
				_initialized = true;

				// Остановка серверов при выгрузке домена приложения
				AppDomain.CurrentDomain.DomainUnload += CurrentDomain_DomainUnload;
			}
		}

		private void CurrentDomain_DomainUnload(object sender, EventArgs e)
	    {
            Deinitialize();
	    }

		public override void Deinitialize()
		{
			lock (_lockInitialization)
			{
				if (!_initialized)
				{
					return;
				}
				StopServers();
				DisposeStatistic();
				_initialized = false;
			}
		}

		/// <summary>
		/// Инициализация для сбора статистики
		/// </summary>
		private void InitStatistic()
		{
			var pocoCfg = new Infrastructure.Statistics.PocoStatisticConfiguration(Infrastructure.Statistics.TargetStatisticType.All);
			pocoCfg.AutoStart = true;

			// обработка событий по таймеру
			var tmProc = new Alnotor.Infrastructure.Statistics.Processor.TimerEventProcessor(
				new Infrastructure.Statistics.Event.SimpleEventCollector(10000), // время обработки событий, ТОЛЬКО целое кратно 1000
				null
				);
			pocoCfg.EventProcessor = tmProc;

			// Добавим событие, которое при обработке событий - одним из первых вызовется, 
			// т.о. удастся выполнить действия перед тем, как начнется сохранение и передача событий
			Infrastructure.Statistics.Event.PerformanceInfoEvent.StartTime = DateTime.Now;
			tmProc.OnBeforeProcess += (s, e) =>
			{
				Infrastructure.Statistics.Event.PerformanceInfoEvent.Send();
			};

			var platfStatFile = "Main.stat";
			var EventStorage = new Infrastructure.Statistics.Storage.SQLite.SQLiteFile(
				System.IO.Path.Combine(Alnotor.Infrastructure.FolderInfo.GetPlatformStatsDir(), platfStatFile),
				"SQLITE_PASSWORD_PLACEHOLDER"
				);
			var DBStorage = new Infrastructure.Statistics.Storage.DB.DBStatisticStorage(EventStorage);
			EventStorage.OnAfterRecreate += Filesql_OnAfterRecreate;
			tmProc.OnAfterStart += Filesql_OnAfterRecreate;
			pocoCfg.Storage = DBStorage;

			Infrastructure.Statistics.Statistic.Instance.Init(pocoCfg);
		}

		/// <summary>
		/// Event sender
		/// </summary>
		private void Filesql_OnAfterRecreate(object sender, EventArgs e)
		{
			// Отсылка event'а с информацией о компьютере
			Infrastructure.Statistics.Event.ComputerInfoEvent.Send();
		}

        /// <summary>
        /// Деинициализация статистики
        /// </summary>
        private void DisposeStatistic()
		{
            Infrastructure.Statistics.Statistic.Instance.Dispose();
		}
	}
}
