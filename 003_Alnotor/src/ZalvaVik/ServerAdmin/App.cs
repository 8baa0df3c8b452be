/*
 * Loads the main server settings at startup, then hooks the dispatcher's and the app domain's
 * unhandled-exception events so that each error is logged when logging is enabled and shown in a
 * message box.
 */
using Alnotor.Infrastructure;
using System.Windows;
using System.Windows.Threading;
using System;
using Alnotor.Common;

namespace Alnotor.ZalvaVik.ServerAdmin
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App
	{
		#region Event Handlers

		protected override void OnStartup(StartupEventArgs e)
		{
			MainServerSettings.Current.Load();

			DispatcherUnhandledException += AppDispatcherUnhandledException;
			AppDomain.CurrentDomain.UnhandledException += CurrentDomainUnhandledException;
			base.OnStartup(e);
		}

		private void AppDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
		{
			if (Log.IsEnabled)
				Log.Write("Error:", e.Exception.ToString());

			// Handled is not set on the event args, so once the box is closed the exception goes
			// on as unhandled.
			MessageBox.Show(e.Exception.ToString());
		}

		private void CurrentDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			if (Log.IsEnabled && e.ExceptionObject is Exception)
				Log.Write("Error:", ((Exception) e.ExceptionObject).ToString());

			MessageBox.Show(e.ExceptionObject.ToString());
		}

		#endregion
	}
}
