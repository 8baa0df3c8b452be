using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using Alnotor.Infrastructure.Forms.Controls;

namespace Alnotor.Infrastructure.Forms
{
    /// <summary>
    /// Looks up the updates of the platform and of the instances shown, then rebuilds the updates info bar.
    /// </summary>
    public class UpdateChecker
    {
        private readonly Dispatcher _dispatcher;
        private IDictionary<string, InstanceDisplay> _apps;

        /// <summary>
        /// The new info bar (null when nothing is to be shown).
        /// </summary>
        public event Action<UpdatesInfoBarView> RefreshUpdateInfoBarEvent;

        /// <summary>
        /// Created on the window's thread: the info bar is built there.
        /// </summary>
        public UpdateChecker(IDictionary<string, InstanceDisplay> apps)
        {
            _apps = apps;
            _dispatcher = Dispatcher.CurrentDispatcher;
        }

        public void CheckForUpdates()
        {
            var apps = _apps?.Values.ToList() ?? new List<InstanceDisplay>();
            Task.Run(() =>
            {
                foreach (var app in apps)
                {
                    var appDescription = app.Instance?.GetAppDescription();
                    if (app.IsError || appDescription == null || string.IsNullOrEmpty(appDescription.UpdateId))
                        continue;
                    var offered = UpdateRequestor.Instance.GetVersionDescription(appDescription.UpdateId, true);
                    if (offered != null && offered.Version > appDescription.AppVersion
                        && !UpdateRequestor.Instance.IsAppInstanceUpdateDisabled(app.Instance.Id, offered.Version.ToString()))
                        app.NewVersionInfo = offered;
                }
            }).ContinueWith(t => _dispatcher.BeginInvoke(new Action(() =>
                RefreshUpdateInfoBarEvent?.Invoke(UpdatesInfoBarFactory.Create(apps)))));
        }

        public void RefreshUpdateInfoBar(IDictionary<string, InstanceDisplay> apps)
        {
            _apps = apps;
            CheckForUpdates();
        }
    }
}
