/*
 * Hosts the WebView2 control that shows the authorization page. The constructor starts InitWebView
 * without waiting for it; InitWebView creates a WebView2 environment on the given user data folder
 * and then navigates to the link, opening the default browser on failure. Once loaded, the control
 * hooks its parent window's Closed event to clear the profile's browsing data.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Alnotor.LK.Authorization
{
    public partial class LKAuthorizationForm : UserControl
    {
        public LKAuthorizationForm(string link, string userDataPath)
        {
            InitializeComponent();
            // Window.GetWindow needs the control to be placed in a window, which holds once Loaded
            // fires.
            Loaded += (s, e) =>
            {
                var parentWindow = Window.GetWindow(this);
                parentWindow.Closed += (s1, e1) =>
                {
                   ClearBrowserCache();
                };
            };
            InitWebView(link, userDataPath);
        }

        private async void InitWebView(string link, string userDataPath)
        {
            try
            {
                var environment = await Microsoft.Web.WebView2.Core.CoreWebView2Environment.CreateAsync(
                    null,
                    userDataPath,
                    null
                );
                await webView.EnsureCoreWebView2Async(environment);
                webView.Source = new Uri(link);
            }
            catch (Exception)
            {
                // Errors from the fallback are swallowed.
                try
                {
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(link) { UseShellExecute = true });
                }
                catch (Exception)
                {
                }
            }
        }

        private async void ClearBrowserCache()
        {
            // Each step is null-checked, so before the core is initialized nothing is cleared.
            var clearTask = webView?.CoreWebView2?.Profile?.ClearBrowsingDataAsync();
            if (clearTask != null)
            {
                await clearTask;
            }
        }
    }
}
