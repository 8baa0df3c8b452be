/*
 * Windows service wrapper: its three settings are assigned before the service runs, OnStart
 * builds, initializes and starts a new ExtensionServer with them, and OnStop disposes it.
 */
using System.ComponentModel;
using System.ServiceProcess;

namespace Alnotor.ExtensionServer
{
	internal class ExtensionServerWinService : ServiceBase
	{
        public string ConnectionUrl { get; set; }

        public int TimeoutPostRequest { get; set; }

        public TaskLifetime TaskLifetime { get; set; }

        public ExtensionServerWinService()
		{
			InitializeComponent();
		}

        ExtensionServer _extensionServer;

		protected override void OnStart(string[] args)
		{
            _extensionServer = new ExtensionServer();
            // The start and stop timeouts keep their defaults of 180000 ms, that is three minutes
            // each.
            _extensionServer.Initialize(ConnectionUrl, TimeoutPostRequest, TaskLifetime);
            _extensionServer.Start();
		}

		protected override void OnStop()
		{
            _extensionServer.Dispose();
		}

        #region Component Designer generated code

        private IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
        #endregion
    }
}
