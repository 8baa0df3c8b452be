/*
 * Entry point. It reads the service URL, POST timeout and task lifetime from app settings. It then
 * wires a ServiceStarter to run as a Windows service, run as a console app, or record the
 * service's running state in the registry, and dispatches on the command-line arguments. The same
 * settings feed both the service and console modes. Exceptions thrown during dispatch are logged
 * instead of ending the process.
 */
using Alnotor.ExtensionServer.Security;
using System;
using System.ServiceProcess;

namespace Alnotor.ExtensionServer
{
    class Program
    {
        static void Main(string[] args)
        {
            Log.Initialize("Alnotor.ExtensionServer.log");

            try
            {
                AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

                var connectionUrl = System.Configuration.ConfigurationManager.AppSettings.Get("serviceUrl");
                // A missing setting gives 0.
                var timeoutPostRequest_ms = Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings.Get("timeoutPostRequest_ms"));

                TaskLifetime taskLife;
                // A missing or unrecognised value falls back to OnRequest.
                if (!Enum.TryParse(System.Configuration.ConfigurationManager.AppSettings.Get("taskLifetime"), out taskLife))
                    taskLife = TaskLifetime.OnRequest;

                // The name is what the service is found by, and installation registers the service
                // under that name and display name, running as the given account.
                var manager = new WinServiceInstaller("ZalvavikServiceEx",
                                                      "ZalvaVik extension service",
                                                      typeof(ExtensionServerWinService),
                                                      @"NT AUTHORITY\System");

                var starter = new ServiceStarter(manager)
                {
                    RunService = () =>
                    {
                        ServiceBase[] ServicesToRun;
                        ServicesToRun = new ServiceBase[]
                        {
                    new ExtensionServerWinService(){ConnectionUrl = connectionUrl, TimeoutPostRequest = timeoutPostRequest_ms, TaskLifetime = taskLife }
                        };

                        // ServiceBase.Run blocks until the service stops, so the
                        // unhandled-exception handler stays attached for the service's whole
                        // lifetime.
                        ServiceBase.Run(ServicesToRun);
                    },
                    RunApp = () =>
                    {
                        // The using block closes and releases the server once ENTER is pressed.
                        using (var service = new ExtensionServer())
                        {
                            service.Initialize(connectionUrl, timeoutPostRequest_ms, taskLife);
                            service.Start();
                            Console.WriteLine("Press ENTER key to exit...");
                            Console.ReadLine();
                        }
                    },
                    SaveStateToRegistry = () =>
                    {
                        var registryService = new ExtensionServiceStateRegistry { SessionLogger = new Logger() };
                        var winServiceManager = new WinServiceManager("ZalvavikServiceEx", "ZalvaVik extension service");
                        // If the service cannot be found or queried, CheckRunning returns false
                        // and the stopped state is saved.
                        if (winServiceManager.CheckRunning())
                        {
                            registryService.SaveLastStateRun();
                        }
                        else
                        {
                            registryService.SaveLastStateStopped();
                        }
                    },
                    Unknown = () => Log.Write("Unknown args")
                };

                starter.ExecuteCommandArgs(args);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
            finally
            {
                // The handler is removed only after the chosen mode has returned.
                AppDomain.CurrentDomain.UnhandledException -= CurrentDomain_UnhandledException;
            }
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject may not be an Exception; in that case only its type name identifies
            // it.
            Log.Write("Unhandled exception (" + e.ExceptionObject.GetType().FullName + "): ", e.ExceptionObject as Exception);
            if (e.IsTerminating)
                Log.Write("Service process would be terminated.");
        }
    }
}
