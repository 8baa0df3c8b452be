/*
 * Keeps the live set of server-mode database instances and exposes start, stop, status and lookup
 * operations on them. Nodes sit in _instances, and UpdateServers rebuilds that set from
 * AppsManager. It drops instances that vanished and adds or updates the rest on the thread pool,
 * at most MAX_PARALLEL_DB_INITIALIZE at once. An AppsFilesMonitor calls UpdateServers when
 * settings.xml files change; its watchers are paused during a rebuild and re-armed afterwards.
 * Adding, removing and clearing nodes happen under the static baseListLock, and the start/stop
 * methods validate on the caller's thread before working on a background thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Principal;
using System.Threading;
using Alnotor.DataCollection;
using Alnotor.DataCollection.Xml;
using Alnotor.Infrastructure;
using Alnotor.Infrastructure.Statistics.Event;
using Alnotor.ZalvaVik;
using Alnotor.ZalvaVik.ManagerService;
using Alnotor.Infrastructure.Statistics;

namespace Alnotor.ZalvaVik.ManagerService
{
	public abstract class ManagerCoreBase : IDisposable
	{
		public const string RELATIVE_SERVER_PATH = "/ZalvaVik";

		/// <summary>
		/// Cap on TryUpdateAppInstance calls running at once in UpdateServers; the queueing loop
		/// sleeps in 250 ms steps while this many are in flight.
		/// </summary>
		private const int MAX_PARALLEL_DB_INITIALIZE = 4; // Работает медленно (бывает даже падает из-за слишком большого количества памяти)

        protected AppsManager	_manager;
		private AppsFilesMonitor _appsMonitor;
		private MainServerSettings	_serverSettings;

		/// <summary>
		/// Instances finished in the current UpdateServers pass, successful or not; the pass waits
		/// until this reaches the instance count.
		/// </summary>
		private volatile int _updatingDBCounter = 0;
		/// <summary>
		/// Instances queued but not yet finished; changed only through Interlocked and polled by
		/// the throttle loop.
		/// </summary>
		private volatile int _dbInProgressCounter = 0;

		public abstract void Initialize();

		public abstract void Deinitialize();

		/// <summary>
		/// Nodes for all registered instances, looked up by instance id; Dispose sets it to null.
		/// </summary>
		private AppInstanceServerNodeList _instances = new AppInstanceServerNodeList();
		
		/// <summary>
		/// Static, so every ManagerCoreBase object shares it; guards structural changes to
		/// _instances.
		/// </summary>
		private static object baseListLock = new object();

		/// <summary>
		/// AppsManager is created first because the server settings and the folder the monitor
		/// watches both come from it. Monitor events are routed to OnFileChanged.
		/// </summary>
		public ManagerCoreBase()
		{
            _manager = new AppsManager();
            
            _serverSettings = _manager.LoadMainServerSettings();
            _appsMonitor = new AppsFilesMonitor(_manager.GetAppInstancesListPath(), "settings.xml", 3000);
			_appsMonitor.SetOnChanged(OnFileChanged);
		}

		/// <summary>
		/// Runs the same cleanup as Dispose. After an explicit Dispose the fields are already null,
		/// so this does nothing more.
		/// </summary>
		~ManagerCoreBase()
		{
			Dispose();
		}

		/// <summary>
		/// Настройки сервера
		/// </summary>
		public MainServerSettings ServerSettings
		{
			get { return _serverSettings; }
		}

		/// <summary>
		/// Any detected change reloads the whole instance list, not just the changed file.
		/// </summary>
		void OnFileChanged(string fileName, WatcherChangeTypes changeType)
		{
			Log.Write("Обнаружено изменение конфигурационных файлов баз данных.");
			UpdateServers();
		}

		/// <summary>
		/// Disposes and nulls the node list and the monitor, so repeated calls do nothing more;
		/// exceptions are swallowed. Members that use _instances or the monitor cannot work
		/// afterwards.
		/// </summary>
		public virtual void Dispose()
		{ 
			try
			{
                if (_instances != null)
                {
                    _instances.Dispose();
                    _instances = null;
                }

				if (_appsMonitor != null)
				{
					_appsMonitor.Dispose();
					_appsMonitor = null;
				}
			}
			catch
			{
			}
		}

		public static AppInstanceInfo CreateAppInstanceInfo(AppInstance	Instance, AppInstanceSettings InstanceSettings, string serversBaseAddress)
		{
			AppInstanceInfo instInfo = new AppInstanceInfo();

			instInfo.Name = Instance.Name;
			instInfo.Id = Instance.Id;
			instInfo.Comment = Instance.Comment;

			instInfo.AppId = Instance.AppId;
            instInfo.AppName = Instance.AppName;
            instInfo.AppComment = "";

            instInfo.AppMode = InstanceSettings.Mode;

			instInfo.IsDataServerActive = false;
			instInfo.IsDataServerEnabled = false;
			instInfo.DataServerUrl = "";
			instInfo.DataServerPort = 0;

			// If serversBaseAddress does not parse, uri stays null and the uri.Host calls below
			// throw inside their try blocks, so both servers stay disabled.
			Uri uri = null;
			try
			{
				uri = new Uri(serversBaseAddress);
				instInfo.MSServerIp = uri.DnsSafeHost;
			}
			catch
			{

			}

			if (InstanceSettings.HasServerSettings && InstanceSettings.ServerSettings.DataService.Enabled)
			{
				try
				{
				    UriBuilder url = new UriBuilder(InstanceSettings.ServerSettings.DataService.UseHttps ? "https" : "http", uri.Host,
				        (int)InstanceSettings.ServerSettings.DataService.Port, "/ZalvaVik/DataStorage.asmx");

					// Set only after UriBuilder succeeds, so a port it rejects leaves all data
					// server defaults in place.
					instInfo.IsDataServerEnabled = true;
					instInfo.DataServerUrl = url.ToString();
					instInfo.DataServerPort = (int)InstanceSettings.ServerSettings.DataService.Port;

					instInfo.DataServerUseHttps = InstanceSettings.ServerSettings.DataService.UseHttps;
					// HasServerAuth is copied only in this branch and keeps its default when the
					// data service is off.
					instInfo.HasServerAuth = InstanceSettings.HasServerAuth;
				}
				catch
				{
				}
			}

			instInfo.IsPrintServerActive = false;
			instInfo.IsPrintServerEnabled = false;
			instInfo.PrintServerUrl = "";
			instInfo.PrintServerPort = 0;

			if (InstanceSettings.HasServerSettings && InstanceSettings.ServerSettings.PrintService.Enabled)
			{
				try
				{
					UriBuilder url = new UriBuilder(InstanceSettings.ServerSettings.PrintService.UseHttps ? "https" : "http", uri.Host, (int)InstanceSettings.ServerSettings.PrintService.Port, "/ZalvaVik/PrintingService.asmx");

					instInfo.PrintServerUrl = url.ToString();
					instInfo.IsPrintServerEnabled = true;
					instInfo.PrintServerPort = (int)InstanceSettings.ServerSettings.PrintService.Port;
					instInfo.PrintServerUseHttps = InstanceSettings.ServerSettings.PrintService.UseHttps;
				}
				catch
				{
				}
			}

			return instInfo;
		}

		/// <summary>
		/// Returns the node's status as an XML string and does not throw. An unknown id, an
		/// instance not in server mode or a failing status call all yield code -1 with the
		/// exception message.
		/// </summary>
		public virtual string GetDataServerStatus(string id)
		{
			WebServerStatus status = new WebServerStatus();

			try
			{
				AppInstanceServerNode instanceNode = _getInstanceNode(id);
				status = instanceNode.GetDataServerStatus();
			}
			catch (Exception err)
			{
				status.Code = (WebServerStatus.StatusCode)(-1);
				status.ErrDescription = err.Message;
			}

			XmlSerializer xmlSerializer = new XmlSerializer();
			return (string)xmlSerializer.Serialize(status);
		}

		/// <summary>
		/// Same contract as GetDataServerStatus, for the print server.
		/// </summary>
		public virtual string GetPrintServerStatus(string id)
		{
			WebServerStatus status = new WebServerStatus();

			try
			{
				AppInstanceServerNode instanceNode = _getInstanceNode(id);
				status = instanceNode.GetPrintServerStatus();
			}
			catch (Exception err)
			{
				status.Code = (WebServerStatus.StatusCode)(-1);
				status.ErrDescription = err.Message;
			}

			XmlSerializer xmlSerializer = new XmlSerializer();
			return (string)xmlSerializer.Serialize(status);
		}

		public virtual string GetServerAppInstanceInfos(string serverAddress)
		{
			// With HideDBList set, callers always get an empty serialized list, whatever is
			// running.
			if (_serverSettings.HideDBList)
			{
				return AppsManager.SaveObjectToString(new AppInstanceInfoList());
			}

			AppInstanceInfoList resList = _instances.GetServerInstanceInfoList(serverAddress);
			return AppsManager.SaveObjectToString(resList);
		}

		/// <summary>
		/// Возвращает информацию об установленной программе по её идентификатору как объект XML.
		/// </summary>
		public virtual string GetAppInstanceInfoById(string serverAddress, string id)
		{
			// An unknown id gives null rather than an empty XML document.
			AppInstanceInfo inst = _instances.GetInstanceInfoById(serverAddress, id); 
			if (inst == null) 
				return null;
			
			return AppsManager.SaveObjectToString(inst);
		}

		/// <summary>
		/// Возвращает информацию об установленной программе по её идентификатору как объект.
		/// </summary>
		public AppInstanceInfo GetAppInstanceInfo(string serverAddress, string id)
		{
			// Object form of the lookup; Global.Application_Error calls it with the request's
			// scheme, host and port as serverAddress.
			AppInstanceInfo inst = _instances.GetInstanceInfoById(serverAddress, id);
			return inst;
		}

		/// <summary>
		/// Ищет запущенную в серверном режиме базу данных по её идентификатору
		/// </summary>
		/// <param name="id">Идентификатор программы</param>
		AppInstanceServerNode _getInstanceNode(string id)
		{
			// Throws for an unknown id and for instances not in local server mode, so callers can
			// rely on getting a server-mode node.
			AppInstanceServerNode instance = _instances.FindById(id);

			if (instance == null)
				throw new Exception(string.Format("База данных с идентификатором {0} отсуствует или не запущена.", id));

			if (!instance.InstanceSettings.LocalServerMode)
				throw new Exception(string.Format("База данных '{0}' не находится в серверном режиме.", instance.Instance.Name));

			return instance;
		}

		public virtual byte[] GetAppDescriptionFileById(string id)
		{
			// Unlike the server operations, this accepts any registered instance, server mode or
			// not. It throws if the instance or its AppDescription.xml is missing.
			AppInstanceServerNode instance = _instances.FindById(id);

			if (instance == null)
				throw new Exception(string.Format("База данных с идентификатором {0} не найдена.", id));

			string appDescrName = Path.Combine(instance.Instance.Folder, "AppDescription.xml");
			if (!File.Exists(appDescrName))
			{
				throw new Exception(string.Format("Файл описания базы данных с идентификатором {0} не найден.", id));
			}

			return File.ReadAllBytes(appDescrName);
		}

		/// <summary>
		/// Запускает указанный сервер данных
		/// </summary>
		public virtual void StartDataServer(string id)
		{
			// Configuration errors reach the caller as exceptions, but the start itself runs on a
			// background thread. The method therefore returns before the server is up, and start
			// failures are only logged. An already running server is a no-op.
			AppInstanceServerNode instance = _getInstanceNode(id);

			// Если не настроен или не активирован
			if (!instance.InstanceSettings.HasServerSettings || !instance.InstanceSettings.ServerSettings.DataService.Enabled)
			{
				throw new Exception("База не использует сервер данных.");
			}

			// Если уже запущен
			if (instance.IsDataServerStarted)
			{
                return;
			}

			new Thread(delegate(object obj)
				{
					try
					{
						// Fetched and checked again because the list may have been rebuilt, or the
						// server started, between the call and this thread running.
						instance = _getInstanceNode(id);

						// Если не настроен или не активирован
						if (!instance.InstanceSettings.HasServerSettings || !instance.InstanceSettings.ServerSettings.DataService.Enabled)
						{
							throw new Exception("База не использует сервер данных.");
						}

						// Если уже запущен
						if (instance.IsDataServerStarted)
						{
							return;
						}

						// Запускаем сервер данных
						instance.StartDataServer();
					}
					catch (Exception err)
					{
						Log.Write("Ошибка запуска сервера данных. ", err);
					}
				})
				{
					IsBackground = true
				}.Start();
		}

		/// <summary>
		/// Останавливает указанный сервер данных
		/// </summary>
		public virtual void StopDataServer(string id)
		{
			// Mirrors StartDataServer: synchronous checks, then a background stop whose errors are
			// only logged; an already stopped server is a no-op.
			AppInstanceServerNode instance = _getInstanceNode(id);

			// Если не настроен или не активирован
			if (!instance.InstanceSettings.HasServerSettings || !instance.InstanceSettings.ServerSettings.DataService.Enabled)
			{
				throw new Exception("База не использует сервер данных.");
			}

			// Если уже остановлен
			if (!instance.IsDataServerStarted)
			{
               
				return;
			}

			new Thread(delegate(object obj)
				{
					try
					{
						instance = _getInstanceNode(id);

						// Если не настроен или не активирован
						if (!instance.InstanceSettings.HasServerSettings || !instance.InstanceSettings.ServerSettings.DataService.Enabled)
						{
							throw new Exception("База не использует сервер данных.");
						}

						// Если уже остановлен
						if (!instance.IsDataServerStarted)
						{
							return;
						}

						// Останавливаем сервер данных
						instance.StopDataServer();
					}
					catch (Exception err)
					{
						Log.Write("Ошибка остановки сервера данных. ", err);
					}
				})
				{
					IsBackground = true
				}.Start();
		}

		/// <summary>
		/// Запускает указанный сервер печати
		/// </summary>
		public virtual void StartPrintServer(string id)
		{
			// Same pattern as StartDataServer, applied to the print service.
			AppInstanceServerNode instance = _getInstanceNode(id);

			// Если не настроен или не активирован
			if (!instance.InstanceSettings.HasServerSettings || !instance.InstanceSettings.ServerSettings.PrintService.Enabled)
			{
				throw new Exception("База не использует сервер печати.");
			}

			// Если уже запущен
			if (instance.IsPrintServerStarted)
			{
			    return;
			}

			new Thread(delegate(object obj)
				{
					try
					{
						instance = _getInstanceNode(id);

						// Если не настроен или не активирован
						if (!instance.InstanceSettings.HasServerSettings || !instance.InstanceSettings.ServerSettings.PrintService.Enabled)
						{
							throw new Exception("База не использует сервер печати.");
						}

						// Если уже запущен
						if (instance.IsPrintServerStarted)
						{
							return;
						}

						// Запускаем сервер печати
						instance.StartPrintServer();
					}
					catch (Exception err)
					{
						Log.Write("Ошибка запуска сервера печати. ", err);
					}
				})
				{
					IsBackground = true
				}.Start();
		}

		/// <summary>
		/// Останавливает указанный сервер печати
		/// </summary>
		public virtual void StopPrintServer(string id)
		{
			// Same pattern as StopDataServer, applied to the print service.
			AppInstanceServerNode instance = _getInstanceNode(id);

			// Если не настроен или не активирован
			if (!instance.InstanceSettings.HasServerSettings || !instance.InstanceSettings.ServerSettings.PrintService.Enabled)
			{
				throw new Exception("База не использует сервер печати.");
			}

			// Если уже остановлен
			if (!instance.IsPrintServerStarted)
			{
               
				return;
			}

			new Thread(delegate(object obj)
				{
					try
					{
						instance = _getInstanceNode(id);

						// Если не настроен или не активирован
						if (!instance.InstanceSettings.HasServerSettings || !instance.InstanceSettings.ServerSettings.PrintService.Enabled)
						{
							throw new Exception("База не использует сервер печати.");
						}

						// Если уже остановлен
						if (!instance.IsPrintServerStarted)
						{
							return;
						}

						// Останавливаем сервер печати
						instance.StopPrintServer();
					}
					catch (Exception err)
					{
						Log.Write("Ошибка остановки сервера печати. ", err);
					}
				})
				{
					IsBackground = true
				}.Start();
		}

		/// <summary>
		/// One full pass: pause watching, reload instances, drop vanished ones, add or update the
		/// rest in parallel, then drop those that failed. It blocks the calling thread until every
		/// queued item finishes.
		/// </summary>
		protected virtual void UpdateServers()
		{
			AppInstanceCollection appInstances = new AppInstanceCollection();
			AppInstanceCollection notStartedAppInstances = new AppInstanceCollection();
			try
			{
				// Paused so file changes during the reload do not start a nested pass; the finally
				// block re-arms the watchers.
				_appsMonitor.StopAllWatchers();

				appInstances = _manager.GetAppInstances(true);

				RemoveAbsentAppInstances(appInstances);

				if (appInstances.Count > 0)
				{
					Log.Write(string.Format("Поиск серверных баз данных. Всего: {0}.", appInstances.Count));

					// Both counters restart at zero each pass so the waits below compare against
					// this pass's instance count.
					_updatingDBCounter = 0;
					_dbInProgressCounter = 0;

					for (int i = 0; i < appInstances.Count; i++)
					{
						// Raised before queueing so the throttle loop already sees this item. The
						// index is passed as work item state because the for variable i is shared
						// by all iterations and would have moved on by the time a closure ran.
						Interlocked.Increment(ref _dbInProgressCounter);
						ThreadPool.QueueUserWorkItem((obj)=>
						{
							int j = (int)obj;

							try
							{
								if (!TryUpdateAppInstance(appInstances[j]))
								{
									// Workers run concurrently, so additions to the failure list
									// are serialized.
									lock (notStartedAppInstances)
									{
										notStartedAppInstances.Add(appInstances[j]);
									}
								}
							}
							finally
							{
								Interlocked.Decrement(ref _dbInProgressCounter);
								Interlocked.Increment(ref _updatingDBCounter);
								Log.Write(String.Format("Обработано баз данных: {0}/{1}", _updatingDBCounter,
									appInstances.Count));
							}
						}, i);

						// Throttle: with 10 instances, after the fourth is queued the count is 4,
						// so queueing waits until one finishes. At most 4 updates run at once.
						while (true)
						{
							if (_dbInProgressCounter < MAX_PARALLEL_DB_INITIALIZE)
							{
								break;
							}
							Thread.Sleep(250);
						}
					}

					// Waits until every queued item, failed or not, has raised the processed
					// count.
					while (true)
					{
						if (_updatingDBCounter >= appInstances.Count)
						{
							break;
						}
						Thread.Sleep(250);
					}
				}
				
				lock (baseListLock)
				{
					// Failed instances leave both the node list and appInstances, so the
					// statistics count and the re-armed watchers cover only instances that loaded.
					foreach (AppInstance inst in notStartedAppInstances)
					{
						AppInstanceServerNode instNode = _instances.FindById(inst.Id);
						_instances.Remove(instNode);
						appInstances.Remove(inst);
					}
				}

				Alnotor.Infrastructure.Statistics.Event.BaseMaxValueEvent.SendEvent(appInstances.Count, "BaseLoaded", "Counter");

				Log.Write(string.Format("Запущено серверных баз данных: {0}.", _instances.Count));
			}
			catch (Exception err)
			{
				Log.Write("Ошибка обновления установленных баз данных ZalvaVik.", err);
			}
			finally 
			{
				try
				{
					// Runs even after an error. If GetAppInstances failed, appInstances is still
					// the empty collection created at the top, so the watchers are updated with no
					// instances.
					_appsMonitor.UpdateWatchers(appInstances);
				}
				catch (Exception err)
				{
					Log.Write("Ошибка восстановления состояния слежения за базами данных.", err);
				} 
			}
		}

		/// <summary>
		/// Clears every node under the list lock; failures are logged, not thrown.
		/// </summary>
		protected virtual void StopServers()
		{
			try
			{
				lock (baseListLock)
				{
					_instances.Clear();
				}
			}
			catch (Exception err)
			{
				Log.Write("Ошибка остановки серверов.", err);
			}
		}

		/// <summary>
		/// Adds the node under the lock but starts its servers outside it, so a blocking start does
		/// not hold other workers. Returns true even when there is no server to start. If
		/// StartServers throws, the node stays in the list, and UpdateServers later removes it as
		/// not started.
		/// </summary>
		private bool TryAddInstanceNode(AppInstance inst)
		{
			AppInstanceServerNode node = null;

			try
			{
				lock (baseListLock)
				{
					// Тут нельзя стартовать из-за возможной блокировки

                    node = _instances.Add(inst);
					
				}

                if (node.HasServer)
                {
                    Log.Write(String.Format("Запускается база данных '{0}'", inst.Name));
                    node.StartServers();
                }

				return true;
			}
			catch (Exception err)
			{
				Log.Write(String.Format("Ошибка запуска базы данных '{0}'", inst.Name), err);
			}

			return false;
		}

		/// <summary>
		/// Unknown ids are added as new nodes; known nodes receive the fresh AppInstance and report
		/// their own success.
		/// </summary>
		private bool TryUpdateAppInstance(AppInstance inst)
		{
			AppInstanceServerNode inst_node;
			lock (baseListLock)
			{
				inst_node = _instances.FindById(inst.Id);
			}

			if (inst_node == null)
				return TryAddInstanceNode(inst);

			Log.Write(String.Format("Обновляются параметры базы данных '{0}'", inst.Name));
			return inst_node.TryUpdateByNewInstance(inst);
		}

		/// <summary>
		/// Удаляет локальные названия баз данных, которых уже нет в списке currentInstances
		/// </summary>
		/// <param name="currentInstances"></param>
		private void RemoveAbsentAppInstances(AppInstanceCollection currentInstances)
		{
			// The index advances only when a node is kept, because RemoveAt shifts later nodes
			// down. For [A, B, C] with B absent, B is removed at 1, C moves to 1 and is checked
			// next.
			int i = 0;

			lock (baseListLock)
			{
				while (i < _instances.Count)
				{
					AppInstanceServerNode inst_node = _instances.Get(i);

					if (currentInstances.FindById(inst_node.Instance.Id) == null)
					{
						Log.Write(String.Format("База данных '{0}' разрегистрированна или удалена.", inst_node.Instance.Name));

						_instances.RemoveAt(i);
					}
					else
					{
						i++;
					}
				}
			}
		}
    }
}
