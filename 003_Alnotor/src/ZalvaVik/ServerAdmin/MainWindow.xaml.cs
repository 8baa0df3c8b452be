/*
 * Drives the server administration window. It exposes the local server tree, the shared main
 * server settings and the status of the selected application's data and print services as bindable
 * properties, raising PropertyChanged by name whenever LocalServerManager reports a change or a
 * button handler acts. Windows-service start, stop and restart, and tree rebuilds, run on one
 * background thread kept in _pendingThread; a new one is refused while the previous is alive, and
 * NoPendingOperation tells the UI whether one is running. Window_Loaded sets the data context,
 * adds both editors and starts an endless thread-pool loop that refreshes status every five
 * seconds and rebuilds the tree when the app list or the selected app's mode changes. Worker
 * threads send UI work and error reporting back through Dispatcher.Invoke, and failures end up in
 * CurrentError through StdCatch.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Alnotor.Common;
using Alnotor.Infrastructure;
using Alnotor.ZalvaVik.ServerAdmin.ServerTree;
using Alnotor.Requirements;
using System.Collections.ObjectModel;

namespace Alnotor.ZalvaVik.ServerAdmin
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window, INotifyPropertyChanged
	{
		/// <summary>
		/// Milliseconds between passes of the polling loop in Window_Loaded. It is also the pause
		/// after that loop rebuilds the tree because the app count changed.
		/// </summary>
		public const int DEFAULT_UPDATE_STATUS_TIMEOUT = 5000;

		private LocalServerManager _serverManager;
		/// <summary>
		/// The single background thread for a long operation. Callers test it with Join(0), so no
		/// second operation starts while this one is still alive.
		/// </summary>
		private Thread _pendingThread;

		private MainServerEditor _mainServerEditor;
		private AppInstanceEditor _appInstanceEditor;

		/// <summary>
		/// True while a start, stop or restart worker runs. While it is set, a status change from
		/// the server manager does not clear CurrentError, so the progress text stays visible.
		/// </summary>
		private bool processing = false;

		/// <summary>
		/// Backing field of MainServerParametersUpdated. A binding that writes into the main server
		/// settings sets it; Apply and Undo clear it.
		/// </summary>
		private bool _mainServerParametersUpdated = false;

		/// <summary>
		/// App count seen by the previous polling pass. The value -1 means nothing has been counted
		/// yet, so the first count recorded never triggers a rebuild.
		/// </summary>
		private int _prevAppsCount = -1;

		public MainWindow()
		{
			// The status event is hooked before the XAML is built, so every later service status
			// change reaches the handler below.
			_serverManager = new LocalServerManager(true);
			_serverManager.WinServerStatusChanged += _serverManager_WinServerStatusChanged;
			InitializeComponent();
		}

		/// <summary>
		/// Re-raises every property that depends on service status, so bindings read them again.
		/// The getters compute their values on each read and keep no cache, so notification is all
		/// that is needed.
		/// </summary>
		private void _serverManager_WinServerStatusChanged(EventArgs ea)
		{
			OnPropertyChanged("WinServiceStatus");
			OnPropertyChanged("WinServiceStarted");
			OnPropertyChanged("MainServerServiceStarted");
			OnPropertyChanged("MainServerServiceStartReady");

			OnPropertyChanged("DSIsAllowStart");
			OnPropertyChanged("DSIsAllowStop");
			OnDSStatusPropertyChanged();

			OnPropertyChanged("PSIsAllowStart");
			OnPropertyChanged("PSIsAllowStop");
			OnPSStatusPropertyChanged();

			// The status text is cleared only when no worker is reporting progress in it.
			if (!processing)
				CurrentError = string.Empty;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged(string propertyName)
		{
			// The handler is copied to a local first, so an unsubscribe between the null check and
			// the call cannot leave it null.
			var handler = PropertyChanged;

			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}

		public bool MainServerParametersUpdated
		{
			get
			{
				return _mainServerParametersUpdated;
			}
			set
			{
				_mainServerParametersUpdated = value;
				OnPropertyChanged("MainServerParametersUpdated");
				OnPropertyChanged("ServerSettings"); // Перерисовать лейбл Apply просто потому что можно
			}
		}

		/// <summary>
		/// When Return is pressed, pushes the TextBox's current text into its bound source at once,
		/// without waiting for the binding's own update trigger. Nothing happens if the TextBox has
		/// no binding on Text.
		/// </summary>
		private void TextBox_KeyEnterUpdate(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				TextBox tBox = (TextBox) sender;
				DependencyProperty prop = TextBox.TextProperty;
				BindingExpression binding = BindingOperations.GetBindingExpression(tBox, prop);
				if (binding != null) { binding.UpdateSource(); }
			}
		}

		/// <summary>
		/// SourceUpdated handler for the main server fields. It marks the settings as edited, which
		/// also re-raises ServerSettings through the property setter.
		/// </summary>
		public void OnMainServerSourceUpdated(object sender, DataTransferEventArgs args)
		{
			MainServerParametersUpdated = true;
		}

		/// <summary>
		/// SourceUpdated handler for the app fields. The flag it sets is ignored when no app node
		/// is selected.
		/// </summary>
		public void OnChildServerSourceUpdated(object sender, DataTransferEventArgs args)
		{
			SelectedAppSettingsChanged = true;
		}
		/// <summary>
		/// Возвращает текущие настройки главного сервера. 
		/// </summary>
		/// <value>Текущие настройки главного сервера.</value>
		public MainServerSettings ServerSettings
		{
			// Always the shared MainServerSettings.Current instance, so the editor binds to the
			// same object that Apply saves and Undo reverts.
			get { return MainServerSettings.Current; }
		}

		/// <summary>
		/// Holds at most one root node. UpdateServerTree replaces it in place and never adds a
		/// second one.
		/// </summary>
		private ObservableCollection<MainTreeNode> _localServer = new ObservableCollection<MainTreeNode>();
		public ObservableCollection<MainTreeNode> LocalServer
		{
			get { return _localServer; }
		}

		private string _currentError = string.Empty;
		/// <summary>
		/// Получает или задает последнюю ошибку, произошедшую в приложении (выводится в статусе).
		/// </summary>
		/// <value>Последняя ошибка, произошедшая в приложении.</value>
		public string CurrentError
		{
			get { return _currentError; }
			set
			{
				_currentError = value;
				OnPropertyChanged("CurrentError");
			}
		}

		public bool SelectedAppHasDataServer
		{
			// False with no app node selected; otherwise the LocalServerMode cached in the
			// selected instance's settings.
			get { return SelectedAppTreeNode == null ? false : SelectedAppTreeNode.Instance.CacheSettings.LocalServerMode; }
		}

		public bool SelectedAppHasPrintServer
		{
			// HasServerSettings is checked first, so ServerSettings is read only when the settings
			// exist; the print service must also be enabled.
			get { return SelectedAppTreeNode == null ? false : (SelectedAppTreeNode.Instance.CacheSettings.HasServerSettings && SelectedAppTreeNode.Instance.CacheSettings.ServerSettings.PrintService.Enabled); }
		}

		public bool SelectedAppPrintServerStarted
		{
			// Returns exactly SelectedAppHasPrintServer.
			get { return SelectedAppHasPrintServer; }
		}

		/// <summary>
		/// Получает или задает признак, изменились ли параметры сервера.
		/// </summary>
		/// <value>Признак, изменились ли параметры сервера.</value>
		public bool SelectedAppSettingsChanged
		{
			// The edited flag lives on the node itself, so each app keeps its own flag across
			// selection changes. The setter does nothing when no app is selected, and it also
			// raises SelectedAppTreeNode so bindings on the node refresh.
			get { return SelectedAppTreeNode == null ? false : SelectedAppTreeNode.SettingsChanged; }
			set
			{
				if (SelectedAppTreeNode == null)
					return;
				SelectedAppTreeNode.SettingsChanged = value;
				OnPropertyChanged("SelectedAppSettingsChanged");
				OnPropertyChanged("SelectedAppTreeNode");
			}
		}

		/// <summary>
		/// Возвращает выбранный узел сервера.
		/// </summary>
		/// <returns>Выбранный узел сервера.</returns>
		public ServerAppTreeNode SelectedAppTreeNode
		{
			// Null when nothing is selected or when a node of another type, such as the main
			// server root, is selected, because the as-cast fails.
			get { return (TreeViewServers.SelectedItem as ServerAppTreeNode); }
		}

		private bool _noPendingOperation = true;
		public bool NoPendingOperation
		{
			get { return _noPendingOperation; }
			set
			{
				// Worker threads set this property. Off the UI thread, the write and the
				// notification run synchronously through Dispatcher.Invoke, so PropertyChanged is
				// always raised on the UI thread.
				if (!Dispatcher.CheckAccess())
				{
					this.Dispatcher.Invoke(() =>
					{
						_noPendingOperation = value;
						OnPropertyChanged("NoPendingOperation");
					});
					return;
				}
				_noPendingOperation = value;
				OnPropertyChanged("NoPendingOperation");
			}
		}

		public string WinServiceStatus
		{
			get
			{
				try
				{
					// Reading the status can throw. The exception message then goes to
					// CurrentError and a translated placeholder is shown in its place.
					return _serverManager.WinServiceStatusDescription;
				}
				catch (Exception e)
				{
					CurrentError = e.Message;
					return MultiLang.TR.Translate("ARw5aA-10", "error identifying status");
				}
			}
		}

		public bool MainServerSelected
		{
			get { return TreeViewServers.SelectedItem is MainServerTreeNode; }
		}

		public bool ChildServerSelected
		{
			get { return TreeViewServers.SelectedItem is ServerAppTreeNode; }
		}

		public bool MainServerServiceStarted
		{
			get
			{
				try
				{
					// Any failure while querying the service reads as false instead of throwing
					// into the binding engine.
					return _serverManager.MainServiceStarted;
				}
				catch
				{
					return false;
				}
			}
		}

		public bool WinServiceStarted
		{
			get
			{
				try
				{
					// True only for the Started status; every other status, and a failed query,
					// gives false.
					return _serverManager.WinServiceStatus == LocalServerStatus.Started;
				}
				catch
				{
					return false;
				}
			}
		}

		public bool MainServerServiceStartReady
		{
			get
			{
				try
				{
					// Ready to start means the Windows service status is exactly Stoped. Any other
					// state, including a failed query, gives false.
					return _serverManager.WinServiceStatus == LocalServerStatus.Stoped;
				}
				catch
				{
					return false;
				}
			}
		}

		public bool DSIsAllowStart
		{
			get
			{
				ServerAppTreeNode node = this.SelectedAppTreeNode;
				// Each DS and PS getter gives a neutral value with no app node selected: false, or
				// a fixed Russian placeholder text for the descriptions. Otherwise it reads the
				// node's DataServerStatus or PrintServerStatus.
				return node == null ? false : node.DataServerStatus.IsAllowStart;
			}
		}

		public bool DSIsAllowStop
		{
			get
			{
				ServerAppTreeNode node = this.SelectedAppTreeNode;
				return node == null ? false : node.DataServerStatus.IsAllowStop;
			}
		}

		public string DSStatusDescription
		{
			get
			{
				ServerAppTreeNode node = this.SelectedAppTreeNode;
				return node == null ? "Определение статуса" : node.DataServerStatus.StatusDescription;
			}
		}

		public bool DSIsGreenStatus
		{
			get
			{
				ServerAppTreeNode node = this.SelectedAppTreeNode;
				return node == null ? false : node.DataServerStatus.IsGreenStatus;
			}
		}

		public bool DSIsRedStatus
		{
			get
			{
				ServerAppTreeNode node = this.SelectedAppTreeNode;
				return node == null ? false : node.DataServerStatus.IsRedStatus;
			}
		}

		public bool PSIsAllowStart
		{
			get
			{
				ServerAppTreeNode node = this.SelectedAppTreeNode;
				// Same pattern as the DS getters above, reading PrintServerStatus instead.
				return node == null ? false : node.PrintServerStatus.IsAllowStart;
			}
		}

		public bool PSIsAllowStop
		{
			get
			{
				ServerAppTreeNode node = this.SelectedAppTreeNode;
				return node == null ? false : node.PrintServerStatus.IsAllowStop;
			}
		}

		public string PSStatusDescription
		{
			get
			{
				ServerAppTreeNode node = this.SelectedAppTreeNode;
				return node == null ? "Определение статуса" : node.PrintServerStatus.StatusDescription;
			}
		}

		public bool PSIsGreenStatus
		{
			get
			{
				ServerAppTreeNode node = this.SelectedAppTreeNode;
				return node == null ? false : node.PrintServerStatus.IsGreenStatus;
			}
		}

		public bool PSIsRedStatus
		{
			get
			{
				ServerAppTreeNode node = this.SelectedAppTreeNode;
				return node == null ? false : node.PrintServerStatus.IsRedStatus;
			}
		}

		/// <summary>
		/// Logs the exception with a prefix and shows the prefix plus the message as the status.
		/// For example, a prefix "Save: " and a message "Access denied" give "Save: Access denied".
		/// From a worker thread, the call blocks until the UI thread has done both steps.
		/// </summary>
		private void StdCatch(string preambleStr, Exception ex)
		{
			if (!Dispatcher.CheckAccess())
			{
				this.Dispatcher.Invoke(() =>
				{
					Log.Write(preambleStr, ex);
					CurrentError = preambleStr + ex.Message;
				});
				return;
			}

			Log.Write(preambleStr, ex);
			CurrentError = preambleStr + ex.Message;
		}

		/// <summary>
		/// Same as the overload above, without a prefix: logs the exception and shows only its
		/// message.
		/// </summary>
		private void StdCatch(Exception ex)
		{
			if (!Dispatcher.CheckAccess())
			{
				this.Dispatcher.Invoke(() =>
				{
					Log.Write(ex);
					CurrentError = ex.Message;
				});
				return;
			}

			Log.Write(ex);
			CurrentError = ex.Message;
		}

		/// <summary>
		/// Must run on the UI thread, because it changes the bound collection and the TreeView.
		/// Replacing index 0 instead of clearing the collection keeps exactly one root node. The
		/// new root is then selected if its container exists.
		/// </summary>
		private void UpdateServerTree(MainServerTreeNode newTree)
		{
			try
			{
				if (_localServer == null)
					_localServer = new ObservableCollection<MainTreeNode>();

				if (_localServer.Count == 0)
					_localServer.Add(newTree);
				else
					_localServer[0] = newTree;

				OnPropertyChanged("LocalServer");

				// ContainerFromItem returns null when no container has been generated for the new
				// root yet; in that case nothing is selected.
				TreeViewItem item = TreeViewServers.ItemContainerGenerator.ContainerFromItem(newTree) as TreeViewItem;
				if (item != null)
					item.IsSelected = true;
			}
			catch (Exception ex)
			{
				StdCatch(ex);
			}
		}

		internal List<ServerAppTreeNode> GetServerAppTreeNodes()
		{
			// Builds one new node for each AppInstance the manager returns, in the manager's
			// order.
			List<ServerAppTreeNode> ets = new List<ServerAppTreeNode>();

			var apps = _serverManager.GetServerApps();
			foreach (AppInstance instance in apps)
				ets.Add(new ServerAppTreeNode(instance));
			return ets;
		}

		/// <summary>
		/// Queries the manager and builds the whole new root, with one child per app, on the
		/// calling thread; only the swap into the bound collection goes to the UI thread. The
		/// finally block resets NoPendingOperation even when the query throws, and errors are
		/// reported through StdCatch.
		/// </summary>
		private void UpdateServerTreeInternal()
		{
			try
			{
				MainServerTreeNode newTree = new MainServerTreeNode();
				newTree.DisplayString = MultiLang.TR.Translate("ARw56g-20", "ZalvaVik server");
				AppInstanceCollection apps = _serverManager.GetServerApps();

				newTree.Servers.Clear();
				foreach (AppInstance instance in apps)
					newTree.Servers.Add(new ServerAppTreeNode(instance));

				if (!Dispatcher.CheckAccess())
				{
					this.Dispatcher.Invoke(() =>
					{
						UpdateServerTree(newTree);
					});
				}
				else
				{
					UpdateServerTree(newTree);
				}
			}
			catch (Exception ex)
			{
				StdCatch(ex);
			}
			finally
			{
				NoPendingOperation = true;
			}
		}

		/// <summary>
		/// With inThread true, the call first moves to the UI thread, so _pendingThread is only
		/// read and assigned there. It then starts a background rebuild, unless another operation
		/// is alive, in which case the request is dropped. With false, the rebuild runs
		/// synchronously on the caller. The start and stop workers use false because they are
		/// themselves _pendingThread, and a threaded request would be dropped by the alive check.
		/// </summary>
		private void UpdateServerTree(bool inThread = true)
		{
			if (inThread)
			{
				if (!Dispatcher.CheckAccess())
				{
					this.Dispatcher.Invoke(() => UpdateServerTree(true));
					return;
				}
				// Join(0) returns at once: false means the previous thread is still running, so
				// this request is ignored.
				if (_pendingThread != null && !_pendingThread.Join(0))
					return;
				NoPendingOperation = false;
				_pendingThread = new Thread(() => UpdateServerTreeInternal());
				_pendingThread.IsBackground = true;
				_pendingThread.Start();
			}
			else
			{
				UpdateServerTreeInternal();
			}
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// Binds the XAML to the window's own properties. Both editors are added, and receive
			// the window, before the first tree build.
			DataContext = this;

			_mainServerEditor = new MainServerEditor(this);
			SelectedEditorPanel.Children.Add(_mainServerEditor);

			_appInstanceEditor = new AppInstanceEditor(this);
			SelectedEditorPanel.Children.Add(_appInstanceEditor);

			UpdateServerTree();

			// Endless polling work item. Each pass reads the selected node, refreshes the main
			// service status and, when an app node is selected, compares the app list with what
			// the node holds. It rebuilds the tree if the count changed, the selected app
			// disappeared or its mode changed; otherwise it refreshes the node's service status.
			// All exceptions are swallowed and the loop goes on after the pause.
			ThreadPool.QueueUserWorkItem((obj) =>
			{
				while (true)
				{
					try
					{
						ServerAppTreeNode selectedNode = null;
						// SelectedItem may only be read on the UI thread, so it is copied into a
						// captured local through a synchronous Invoke.
						TreeViewServers.Dispatcher.Invoke(new ThreadStart(() =>
						{
							if (TreeViewServers.SelectedItem is ServerAppTreeNode)
								selectedNode = TreeViewServers.SelectedItem as ServerAppTreeNode;
						}));

						// The main service status is refreshed on every pass, whether or not an
						// app node is selected.
						_serverManager.UpdateMainServiceStatus();

						if (selectedNode != null && selectedNode.Instance != null)
						{
							AppInstanceCollection apps = _serverManager.GetServerApps();
							AppInstance instance = null;
							if (apps != null)
							{
								// Example: the previous pass saw 3 apps and this one sees 4, so
								// the tree is rebuilt. The continue skips the sleep at the bottom,
								// so the pass still pauses only once. The count is tracked only on
								// passes where an app node is selected.
								var prev = _prevAppsCount;
								_prevAppsCount = apps.Count;
								if (prev != -1 && prev != apps.Count) { UpdateServerTree(); Thread.Sleep(DEFAULT_UPDATE_STATUS_TIMEOUT); continue; }
								instance = apps.FindById(selectedNode.Instance.Id);
							}
							// The selected app is not in the fresh list, or the list was null, so
							// the whole tree is rebuilt.
							if (instance == null)
							{
								UpdateServerTree();
							}
							else
							{
								// The mode is read from the node's cached settings before
								// UpdateInstance swaps the instance, then compared with the fresh
								// instance's settings. A different mode rebuilds the tree.
								var prevMode = selectedNode.Instance.CacheSettings.Mode;
								selectedNode.UpdateInstance(instance);
								if (instance.GetSettings().Mode != prevMode) UpdateServerTree();
								else
								{
									selectedNode.UpdateInstance(instance);
									selectedNode.ForceServersStatusUpdate();
								}
							}
						}
					}
					catch
					{
					}
					Thread.Sleep(DEFAULT_UPDATE_STATUS_TIMEOUT);
				}
			});
		}

		/// <summary>
		/// Raises the selection flags on every change. For an app node, it also hooks the node's
		/// change event and loads the node's impersonation passwords into the app editor.
		/// </summary>
		private void TreeViewServers_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			OnPropertyChanged("MainServerSelected");
			OnPropertyChanged("ChildServerSelected");

			if ((sender as TreeView).SelectedItem is ServerAppTreeNode)
			{
				ServerAppTreeNode treeNode = (sender as TreeView).SelectedItem as ServerAppTreeNode;
				// Removing the handler before adding it keeps at most one subscription per node,
				// however often the node is selected.
				treeNode.PropertyChanged -= node_PropertyChanged;
				treeNode.PropertyChanged += node_PropertyChanged;
				OnPropertyChanged("SelectedAppTreeNode");
				OnPropertyChanged("SelectedAppHasDataServer");
				OnPropertyChanged("SelectedAppHasPrintServer");

				// The editor's password fields are filled explicitly from the node's data and
				// print configs on each selection.
				_appInstanceEditor.InitDataServicePassword(SelectedAppTreeNode.DataConfig.ImpersonatePassword);
				_appInstanceEditor.InitPrintServicePassword(SelectedAppTreeNode.PrintConfig.ImpersonatePassword);
			}
		}

		private void node_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// A change on a hooked node re-raises SelectedAppTreeNode, so every binding that goes
			// through the selected node re-reads it.
			OnPropertyChanged("SelectedAppTreeNode");
		}

		#region Button handlers

		/// <summary>
		/// Старт службы.
		/// </summary>
		/// <param name="sender">Объект, являющийся источником события.</param> 
		/// <param name="e">Данные о событии.</param>
		public void ButtonStartWinService_Click(object sender, RoutedEventArgs e)
		{
			// The handler returns as soon as the worker starts. The finally block clears the wait
			// cursor at that point, and the worker clears it again on the UI thread when it
			// finishes.
			try
			{
				Mouse.OverrideCursor = Cursors.Wait;

				// Refused while another operation is alive; the return still passes through the
				// finally block, which resets the cursor.
				if (_pendingThread != null && !_pendingThread.Join(0))
					return;

				// The busy flag is set before the worker is created, so the UI shows the busy
				// state at once.
				NoPendingOperation = false;
				_pendingThread = new Thread(() =>
				{
					bool error = false;
					try
					{
						// Keeps status-change events from wiping out the progress text while the
						// service starts.
						processing = true;
						if (!Dispatcher.CheckAccess())
						{
							this.Dispatcher.Invoke(() =>
							{
								CurrentError = MultiLang.TR.Translate("ARw5_Q-23", "Starting service...");
							});
						}
						else
						{
							CurrentError = MultiLang.TR.Translate("ARw6AA-24", "Starting service...");
						}
						_serverManager.StartWinService();

						// Rebuilds the tree synchronously on this worker, because a threaded
						// request from _pendingThread itself would be refused.
						UpdateServerTree(false);
					}
					catch (Exception ex)
					{
						error = true;
						StdCatch(ex);
					}
					finally
					{
						// Runs on the UI thread whether or not the start failed: it re-raises the
						// service properties, then replaces the progress text with the outcome.
						// The processing flag is cleared last, so until then a status event cannot
						// erase the outcome text.
						this.Dispatcher.Invoke(() =>
						{
							Mouse.OverrideCursor = null;
							OnPropertyChanged("MainServerServiceStartReady");
							OnPropertyChanged("WinServiceStarted");
							OnPropertyChanged("MainServerServiceStarted");
							OnPropertyChanged("WinServiceStatus");

							if (error)
								CurrentError = MultiLang.TR.Translate("ARw6Bw-25", "Error starting service...");
							else
								CurrentError = MultiLang.TR.Translate("ARw6CQ-26", "Service started...");
						});
						NoPendingOperation = true;
						processing = false;
					}
				});
				_pendingThread.IsBackground = true;
				_pendingThread.Start();
			}
			catch (Exception ex)
			{
				StdCatch(ex);
			}
			finally
			{
				Mouse.OverrideCursor = null;
			}
		}

		/// <summary>
		/// Стоп службы.
		/// </summary>
		/// <param name="sender">Объект, являющийся источником события.</param> 
		/// <param name="e">Данные о событии.</param>
		public void ButtonStopWinService_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// Same flow as the start handler, calling StopWinService instead.
				Mouse.OverrideCursor = Cursors.Wait;

				if (_pendingThread != null && !_pendingThread.Join(0))
					return;

				NoPendingOperation = false;
				_pendingThread = new Thread(() =>
				{
					bool error = false;
					try
					{
						processing = true;
						if (!Dispatcher.CheckAccess())
						{
							this.Dispatcher.Invoke(() =>
							{
								CurrentError = MultiLang.TR.Translate("ARw6DA-27", "Stopping service...");
							});
						}
						else
						{
							CurrentError = MultiLang.TR.Translate("ARw6DA-27", "Stopping service...");
						}
						// Stops the service, then rebuilds the tree on this same worker, as in the
						// start handler.
						_serverManager.StopWinService();

						UpdateServerTree(false);
					}
					catch (Exception ex)
					{
						error = true;
						StdCatch(ex);
					}
					finally
					{
						// Re-raises the service properties and shows the stop outcome on the UI
						// thread before the flags are cleared.
						this.Dispatcher.Invoke(() =>
						{
							Mouse.OverrideCursor = null;
							OnPropertyChanged("MainServerServiceStartReady");
							OnPropertyChanged("WinServiceStarted");
							OnPropertyChanged("MainServerServiceStarted");
							OnPropertyChanged("WinServiceStatus");

							if (error)
								CurrentError = MultiLang.TR.Translate("ARw6FA-28", "Error stopping service...");
							else
								CurrentError = MultiLang.TR.Translate("ARw6Fg-29", "Service stopped...");
						});
						NoPendingOperation = true;
						processing = false;
					}
				});
				_pendingThread.IsBackground = true;
				_pendingThread.Start();
			}
			catch (Exception ex)
			{
				StdCatch(ex);
			}
			finally
			{
				Mouse.OverrideCursor = null;
			}
		}

		/// <summary>
		/// Перезапуск службы.
		/// </summary>
		/// <param name="sender">Объект, являющийся источником события.</param> 
		/// <param name="e">Данные о событии.</param>
		public void ButtonRestartWinService_Click(object sender, RoutedEventArgs e)
		{
			// Stops, then starts the service on one worker, without rebuilding the tree. There is
			// no catch block here, so an exception while creating or starting the thread goes on
			// to the dispatcher handler in App.
			try
			{
				Mouse.OverrideCursor = Cursors.Wait;
				NoPendingOperation = false;

				if (_pendingThread != null && !_pendingThread.Join(0))
					return;

				_pendingThread = new Thread(() =>
				{
					bool error = false;
					try
					{
						processing = true;
						if (!Dispatcher.CheckAccess())
						{
							this.Dispatcher.Invoke(() =>
							{
								CurrentError = MultiLang.TR.Translate("ARw6Fw-30", "Restarting service...");
							});
						}
						else
						{
							CurrentError = MultiLang.TR.Translate("ARw6Fw-30", "Restarting service...");
						}
						// Stop and start run back to back; if the stop throws, the start is
						// skipped and the finally block reports an error.
						_serverManager.StopWinService();
						_serverManager.StartWinService();
					}
					catch (Exception ex)
					{
						error = true;
						StdCatch(ex);
					}
					finally
					{
						this.Dispatcher.Invoke(() =>
						{
							Mouse.OverrideCursor = null;
							OnPropertyChanged("MainServerServiceStartReady");
							OnPropertyChanged("WinServiceStarted");
							OnPropertyChanged("MainServerServiceStarted");
							OnPropertyChanged("WinServiceStatus");

							if (error)
								CurrentError = MultiLang.TR.Translate("ARw6Hw-31", "Error restarting service...");
							else
								CurrentError = MultiLang.TR.Translate("ARw6KQ-32", "Service restarted...");
						});
						NoPendingOperation = true;
						processing = false;
					}
				});
				_pendingThread.IsBackground = true;
				_pendingThread.Start();
			}
			finally
			{
				Mouse.OverrideCursor = null;
			}
		}

		/// <summary>
		/// Saves the settings, opens the firewall for the configured port, runs the requirement
		/// fixes with no app id, clears the edited flag and refreshes the references. If the
		/// Windows service is running, it offers a restart, which runs synchronously on the UI
		/// thread under a wait cursor.
		/// </summary>
		public void ButtonApplyMainServerSettings_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				Mouse.OverrideCursor = Cursors.Wait;

				MainServerSettings.Current.Save();

				FirewallHelper.AllowForMainServer(MainServerSettings.Current.Port.ToString());

				FixProblems(null);

				MainServerParametersUpdated = false;
				// Обновить ссылки
				_serverManager.UpteWebServiceReference();

				// If the service is not running there is nothing to restart; the finally block
				// still resets the cursor.
				if (_serverManager.WinServiceStatus != LocalServerStatus.Started)
					return;

				// The wait cursor is dropped so the question box shows the normal pointer, and it
				// is set again only if the user agrees.
				Mouse.OverrideCursor = null;
				if (MessageBox.Show(MultiLang.TR.Translate("ARw6Kg-33", "Changes will take effect only after service restart. Restart service?"), MultiLang.TR.Translate("ARw6Lg-34", "Changing service parameters."), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
					return;

				Mouse.OverrideCursor = Cursors.Wait;
				_serverManager.StopWinService();
				_serverManager.StartWinService();
			}
			catch (Exception ex)
			{
				StdCatch(ex);
			}
			finally
			{
				Mouse.OverrideCursor = null;
			}
		}

		public void ButtonUndoMainServerSettings_Click(object sender, RoutedEventArgs e)
		{
			if (MessageBox.Show(MultiLang.TR.Translate("ARw6MA-35", "Are you sure you want to discard your changes?"), Title, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
				return;

			MainServerSettings.Current.Undo();
			// The field is set directly, without the property's notifications; the empty-name
			// notification below refreshes every binding anyway.
			_mainServerParametersUpdated = false;
			OnPropertyChanged(""); // Нужно указать пустую строку как имя свойства для обновления всех тегов. Однако это приводит к потере фокуса.
		}

		/// <summary>
		/// Runs the requirement checks with fixing turned on. Any exception is swallowed, so the
		/// Apply handlers go on with their remaining steps.
		/// </summary>
		private void FixProblems(string appId)
		{
			try
			{
				Requirements.Startup.RunProblems(appId, true);
			}
			catch { }
		}

		/// <summary>
		/// Применить настройки приложения.
		/// </summary>
		/// <param name="sender">Объект, являющийся источником события.</param> 
		/// <param name="e">Данные о событии.</param>
		public void ButtonApplyAppSettings_Click(object sender, RoutedEventArgs e)
		{
			// The previous override cursor is saved and put back in finally, instead of being
			// reset to null.
			Cursor oldCursor = Mouse.OverrideCursor;
			try
			{
				if (SelectedAppTreeNode == null)
					return;

				// The confirmation is asked only when the app has a data or print service, since
				// only those are restarted.
				if (SelectedAppHasDataServer || SelectedAppHasPrintServer)
				{
					if (MessageBox.Show(string.Format(MultiLang.TR.Translate("ARw6Ow-36", "Database '{0}' will be restarted after saving settings. Continue?"), SelectedAppTreeNode.Instance.Name),
						MultiLang.TR.Translate("ARw6PQ-37", "Saving settings"), MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
						return;
				}

				Mouse.OverrideCursor = Cursors.Wait;

				// Each service is stopped only while the main service runs, and each stop waits up
				// to 30 seconds for start to become allowed again.
				if (SelectedAppHasDataServer && MainServerServiceStarted)
					StopDataService(30);
				if (SelectedAppHasPrintServer && MainServerServiceStarted)
					StopPrintService(30);

				// The data config's log level is copied to the print config before saving, so both
				// services are saved with the same level.
				SelectedAppTreeNode.PrintConfig.Config.LogLevel = SelectedAppTreeNode.DataConfig.Config.LogLevel;
				SelectedAppTreeNode.SaveSettings();

				// After saving, firewall rules are synced and requirement fixes run for this app's
				// id, and only then are the stopped services started again.
				SettingsToFirewallRuleHelper.SyncRules(SelectedAppTreeNode.Instance, SelectedAppTreeNode.Settings);

				FixProblems(SelectedAppTreeNode.Settings.ServerAppInstanceId);

				if (SelectedAppHasDataServer && MainServerServiceStarted)
					_serverManager.StartDataService(SelectedAppTreeNode.Instance);
				if (SelectedAppHasPrintServer && MainServerServiceStarted)
					_serverManager.StartPrintService(SelectedAppTreeNode.Instance);

				SelectedAppSettingsChanged = false;
			}
			catch(Exception ex)
			{
				StdCatch(ex);
			}
			finally
			{
				Mouse.OverrideCursor = oldCursor;
			}
		}

		internal void ButtonUndoAppSettings_Click(object sender, RoutedEventArgs e)
		{
			if (SelectedAppTreeNode == null)
				return;
			// The edited flag is cleared before the node reverts its settings.
			SelectedAppSettingsChanged = false;
			SelectedAppTreeNode.Undo();
		}

		/// <summary>
		/// Sends the stop, then polls every 1000 ms, forcing a status refresh and checking
		/// PSIsAllowStart; start being allowed again counts as the service having stopped. The
		/// result is true when IsTimeout over timeoutInSeconds returns false. The wait blocks the
		/// calling thread, which is the UI thread for the handlers here.
		/// </summary>
		private bool StopPrintService(int timeoutInSeconds)
		{
			_serverManager.StopPrintService(SelectedAppTreeNode.Instance);
			WaitingPoll poll = new WaitingPoll(new TimeSpan(0, 0, 0, 0, 1000), () =>
			{
				SelectedAppTreeNode.ForceServersStatusUpdate();
				return PSIsAllowStart;
			});
			return !poll.IsTimeout(new TimeSpan(0, 0, timeoutInSeconds));
		}

		/// <summary>
		/// Same as StopPrintService, for the data service and DSIsAllowStart.
		/// </summary>
		private bool StopDataService(int timeoutInSeconds)
		{
			_serverManager.StopDataService(SelectedAppTreeNode.Instance);
			WaitingPoll poll = new WaitingPoll(new TimeSpan(0, 0, 0, 0, 1000), () =>
			{
				SelectedAppTreeNode.ForceServersStatusUpdate();
				return DSIsAllowStart;
			});
			return !poll.IsTimeout(new TimeSpan(0, 0, timeoutInSeconds));
		}

		/// <summary>
		/// The start is sent only after the stop is confirmed within 30 seconds, followed by a
		/// one-second pause. If the wait times out, the data service is not started again.
		/// </summary>
		private void RestartDataService()
		{
			if (StopDataService(30))
			{
				Thread.Sleep(1000);
				_serverManager.StartDataService(SelectedAppTreeNode.Instance);
			}
		}

		/// <summary>
		/// Привязать WEB сервер к папке БД.
		/// </summary>
		/// <param name="sender">Объект, являющийся источником события.</param> 
		/// <param name="e">Данные о событии.</param>
		public void ButtonMoveDataServiceToInstanceFolder_Click(object sender, RoutedEventArgs e)
		{
			// Asks for confirmation, binds the data service to the database folder, and offers a
			// restart only when the app has a data server and the main service is running.
			try
			{
				if (SelectedAppTreeNode == null)
					return;

				if (MessageBox.Show(MultiLang.TR.Translate("ARw6Qw-38", "Move ZalvaVik data server to the database folder?"), MultiLang.TR.Translate("ARw6RA-39", "Moving data server"),
									MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
					return;

				SelectedAppTreeNode.Instance.BindDataServiceToDBFolder();
				if (SelectedAppHasDataServer && MainServerServiceStarted)
					if (MessageBox.Show(MultiLang.TR.Translate("ARw6Rg-40", "Changes will take effect only after server restart. Restart server now?"), MultiLang.TR.Translate("ARw6Rw-41", "Server restart"),
										MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
						RestartDataService();

				// Re-raises the selected node, so fields bound to it show the new binding.
				OnPropertyChanged("SelectedAppTreeNode");
			}
			catch (Exception ex)
			{
				StdCatch(ex);
			}
		}

		/// <summary>
		/// Отвязать WEB сервер от папки БД.
		/// </summary>
		/// <param name="sender">Объект, являющийся источником события.</param> 
		/// <param name="e">Данные о событии.</param>
		public void ButtonUnbindDataServiceDBFolder_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (SelectedAppTreeNode == null)
					return;

				if (MessageBox.Show(MultiLang.TR.Translate("ARw6TA-43", "Stop using data server in the database folder?"), MultiLang.TR.Translate("ARw6TQ-44", "Canceling the use of server in the database folder"),
									MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
					return;

				SelectedAppTreeNode.Instance.UnbindDataServiceFromDBFolder();
				if (SelectedAppHasDataServer && MainServerServiceStarted)
					if (MessageBox.Show(MultiLang.TR.Translate("ARw6Rg-40", "Changes will take effect only after server restart. Restart server now?"), MultiLang.TR.Translate("ARw6Rw-41", "Server restart"),
										MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
						RestartDataService();

				OnPropertyChanged("SelectedAppTreeNode");
			}
			catch (Exception ex)
			{
				StdCatch(ex);
			}
		}

		/// <summary>
		/// Привязать сервис печати к папке БД.
		/// </summary>
		/// <param name="sender">Объект, являющийся источником события.</param> 
		/// <param name="e">Данные о событии.</param>
		public void ButtonMovePrintServiceToInstanceFolder_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (SelectedAppTreeNode == null)
					return;

				if (MessageBox.Show(MultiLang.TR.Translate("ARw6VQ-45", "Move ZalvaVik print server to the database folder?"), MultiLang.TR.Translate("ARw6VQ-46", "Moving print server"),
									MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
					return;

				// Unlike the data-service handlers, the print service is stopped and started back
				// to back, with no wait for the stop to finish.
				SelectedAppTreeNode.Instance.BindPrintServiceToDBFolder();
				if (SelectedAppHasPrintServer && MainServerServiceStarted)
					if (MessageBox.Show(MultiLang.TR.Translate("ARw6Rg-40", "Changes will take effect only after server restart. Restart server now?"), MultiLang.TR.Translate("ARw6Rw-41", "Server restart"),
										MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
					{
						_serverManager.StopPrintService(SelectedAppTreeNode.Instance);
						_serverManager.StartPrintService(SelectedAppTreeNode.Instance);
					}

				OnPropertyChanged("SelectedAppTreeNode");
			}
			catch (Exception ex)
			{
				StdCatch(ex);
			}
		}

		/// <summary>
		/// Отвязать WEB сервис печати от папки БД.
		/// </summary>
		/// <param name="sender">Объект, являющийся источником события.</param> 
		/// <param name="e">Данные о событии.</param>
		public void ButtonUnbindPrintServiceDBFolder_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (SelectedAppTreeNode == null)
					return;

				if (MessageBox.Show(MultiLang.TR.Translate("ARw6XA-47", "Stop using print server in the database folder?"), MultiLang.TR.Translate("ARw6TQ-44", "Canceling the use of server in the database folder"),
									MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
					return;

				// Same flow as the bind handler above, unbinding instead; the restart again stops
				// and starts at once, without waiting.
				SelectedAppTreeNode.Instance.UnbindPrintServiceFromDBFolder();
				if (SelectedAppHasPrintServer && MainServerServiceStarted)
					if (MessageBox.Show(MultiLang.TR.Translate("ARw6Xw-48", "Changes will take effect only after service restart. Restart service now?"), MultiLang.TR.Translate("ARw6YA-49", "Service restart"),
										MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
					{
						_serverManager.StopPrintService(SelectedAppTreeNode.Instance);
						_serverManager.StartPrintService(SelectedAppTreeNode.Instance);
					}

				OnPropertyChanged("SelectedAppTreeNode");
			}
			catch (Exception ex)
			{
				StdCatch(ex);
			}
		}

		/// <summary>
		/// Запустить сервер данных.
		/// </summary>
		/// <param name="sender">Объект, являющийся источником события.</param> 
		/// <param name="e">Данные о событии.</param>
		public void ButtonStartDataService_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				ServerAppTreeNode node = SelectedAppTreeNode;
				if (node == null)
					return;

				// Sends the start request, then sets the status to Unknown so the display does not
				// keep showing the state from before the request, until a later status refresh
				// replaces it.
				_serverManager.StartDataService(node.Instance);
				node.DataServerStatus.Code = WebServerStatus.StatusCode.Unknown;
				OnPropertyChanged("DSIsAllowStart");
				OnDSStatusPropertyChanged();
			}
			catch (Exception ex)
			{
				StdCatch(ex);
			}
		}

		/// <summary>
		/// Остановить сервер данных.
		/// </summary>
		/// <param name="sender">Объект, являющийся источником события.</param> 
		/// <param name="e">Данные о событии.</param>
		public void ButtonStopDataService_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				ServerAppTreeNode node = SelectedAppTreeNode;
				if (node == null)
					return;

				// Same as the start handler: the stop is sent, and the status is set to Unknown
				// until it is refreshed.
				_serverManager.StopDataService(node.Instance);
				node.DataServerStatus.Code = WebServerStatus.StatusCode.Unknown;
				OnPropertyChanged("DSIsAllowStop");
				OnDSStatusPropertyChanged();
			}
			catch (Exception ex)
			{
				StdCatch(ex);
			}
		}

		/// <summary>
		/// Groups the three display properties that follow DataServerStatus, so one call refreshes
		/// them together.
		/// </summary>
		private void OnDSStatusPropertyChanged()
		{
			OnPropertyChanged("DSStatusDescription");
			OnPropertyChanged("DSIsGreenStatus");
			OnPropertyChanged("DSIsRedStatus");
		}

		/// <summary>
		/// Запустить службу печати.
		/// </summary>
		/// <param name="sender">Объект, являющийся источником события.</param> 
		/// <param name="e">Данные о событии.</param>
		public void ButtonStartPrintService_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				ServerAppTreeNode node = SelectedAppTreeNode;
				if (node == null)
					return;

				// Print counterpart of the data start handler, setting PrintServerStatus to
				// Unknown.
				_serverManager.StartPrintService(node.Instance);
				node.PrintServerStatus.Code = WebServerStatus.StatusCode.Unknown;
				OnPropertyChanged("PSIsAllowStart");
				OnPSStatusPropertyChanged();
			}
			catch (Exception ex)
			{
				StdCatch(ex);
			}
		}

		/// <summary>
		/// Остановить службу печати.
		/// </summary>
		/// <param name="sender">Объект, являющийся источником события.</param> 
		/// <param name="e">Данные о событии.</param>
		public void ButtonStopPrintService_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				ServerAppTreeNode node = SelectedAppTreeNode;
				if (node == null)
					return;

				_serverManager.StopPrintService(node.Instance);
				node.PrintServerStatus.Code = WebServerStatus.StatusCode.Unknown;
				OnPropertyChanged("PSIsAllowStop");
				OnPSStatusPropertyChanged();
			}
			catch (Exception ex)
			{
				StdCatch(ex);
			}
		}

		/// <summary>
		/// Groups the three display properties that follow PrintServerStatus.
		/// </summary>
		private void OnPSStatusPropertyChanged()
		{
			OnPropertyChanged("PSStatusDescription");
			OnPropertyChanged("PSIsGreenStatus");
			OnPropertyChanged("PSIsRedStatus");
		}
		#endregion

		/// <summary>
		/// Has no body, so a PreviewMouseDown event routed here is left unhandled and continues to
		/// its other handlers.
		/// </summary>
		private void TreeViewServers_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			
		}
	}
}
