using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows;
using Alnotor.Common;
using Alnotor.Infrastructure.CertManager;
using Alnotor.Requirements.CommandLine;
using Alnotor.Requirements.GUI;
using Alnotor.Requirements.GUI.Model;
using Alnotor.Requirements.Problems;
using Microsoft.Win32;

namespace Alnotor.Requirements {
    /// <summary>
    /// Запуск программы проверки требований (Alnotor.Requirements.exe): ключи командной строки выбирают режим
    /// </summary>
    public static class Startup {
        const string PLATFORM_REGISTRY_KEY = @"SOFTWARE\Alnotor Soft\ZalvaVik";

        /// <summary>
        /// Returns the exit code: 0 when the run found no error, 1 otherwise (and for bad arguments).
        /// </summary>
        public static int Main(string[] args) {
            CommandLineParameters param = CommandLineParser.Parse(args);
            if (param.Help) {
                foreach (var error in param.Errors) {
                    Console.WriteLine(error);
                }
                Console.WriteLine(CommandLineParser.GetHelp());
                return param.Errors.Count > 0 ? 1 : 0;
            }

            try {
                switch (param.StartupType) {
                    case StartupType.GUI:
                        return ShowProblemsWindow(param.Topmost);
                    case StartupType.Console:
                        return RunConsole(param);
                    case StartupType.Certificate:
                        return RunCertificate(param);
                    case StartupType.FolderRights:
                        SetFolderRights(param.Params["folder"], param.Params["sddl"]);
                        return 0;
                    case StartupType.RegistryRights:
                        SetRegistryRights();
                        return 0;
                    case StartupType.RegistryOneCAndFix:
                        return Report(Run(new List<ProblemWrapper> { new ProblemWrapper(MultiLang.TR.Translate("ARwIKw-107", "Main"), MultiLang.TR.Translate("ARwILA-108", "Permissions for 1С connector"), new OneCConnectorProblem()) }, true), param.Silent);
                    case StartupType.SetFirewallRule:
                        string port;
                        if (!param.Params.TryGetValue("port", out port)) {
                            Console.WriteLine(MultiLang.TR.Translate("ARv_ag-28", "Invalid number of parameters!"));
                            return 1;
                        }
                        FirewallManager.AllowPort(param.Params["setfirewallrule"], port);
                        return 0;
                    case StartupType.RemoveFirewallRule:
                        FirewallManager.RemoveRule(param.Params["removefirewallrule"]);
                        return 0;
                    default:
                        Console.WriteLine(CommandLineParser.GetHelp());
                        return 1;
                }
            } catch (Exception ex) {
                Log.Write(ex);
                Console.WriteLine(ex.Message);
                return 1;
            }
        }

        /// <summary>
        /// Проверяет (fix=false) или исправляет все проблемы главного сервера и баз (с appId - только этой базы)
        /// </summary>
        public static List<ProblemWrapper> RunProblems(string appId, bool fix) {
            return Run(ProblemsFactory.GetAllProblemsWrapper(appId, null, false), fix);
        }

        static List<ProblemWrapper> Run(List<ProblemWrapper> problems, bool fix) {
            foreach (var problem in problems) {
                if (fix) {
                    problem.Fix(false);
                } else {
                    problem.Check(false);
                }
            }
            return problems;
        }

        /// <summary>
        /// /r (all checks, app= narrows them to one base), /validate_common_folders (the platform folders),
        /// /fixfolder folder= (one folder), /temp path= (the base described by an XML file). Every check is fixed where it can be.
        /// </summary>
        static int RunConsole(CommandLineParameters param) {
            List<ProblemWrapper> problems;
            string value;
            if (param.IsFromTemp) {
                problems = ProblemsFactory.GetAppProblemsFromXmlApp(File.ReadAllText(param.Params["path"]), true);
            } else if (param.FixFolder) {
                problems = ProblemsFactory.Get1CFolderProblems(param.Params["folder"]);
            } else if (param.ValidateProgramDataBasicFolders) {
                problems = ProblemsFactory.GetProgramDataBasicFolderProblems();
            } else {
                return Report(RunProblems(param.Params.TryGetValue("app", out value) ? value : "", true), param.Silent);
            }
            return Report(Run(problems, true), param.Silent);
        }

        /// <summary>
        /// Печатает результаты (кроме режима /s) и возвращает код завершения
        /// </summary>
        static int Report(List<ProblemWrapper> problems, bool silent) {
            bool error = false;
            foreach (var problem in problems) {
                var result = problem.CheckResult;
                if (result.ResultVerdict == CheckResult.DiagnosticsVerdict.Error || result.ResultVerdict == CheckResult.DiagnosticsVerdict.WarningOrError) {
                    error = true;
                }
                if (silent) {
                    continue;
                }
                Console.WriteLine("[{0}] {1}: {2}", result.ResultVerdict, problem.Group, problem.Name);
                foreach (var text in result.Errors.Concat(result.Warnings).Distinct()) {
                    Console.WriteLine("    " + text);
                }
            }
            return error ? 1 : 0;
        }

        /// <summary>
        /// /c app= port=: с /s сертификат для порта создаётся и привязывается без окна, иначе открывается окно сертификата
        /// </summary>
        static int RunCertificate(CommandLineParameters param) {
            Guid app = new Guid(param.Params["app"]);
            int port = int.Parse(param.Params["port"]);
            if (param.Silent) {
                CertMainModule.GenerateCertificateIfNotExist(app, port, true);
                Console.WriteLine(CertMainModule.ToSslConfigItem(app, port, true).HashString);
                return 0;
            }
            return ShowCertificateWindow(app, port);
        }

        // Отдельный метод: без WPF (Mono) метод с окном не загружается, а создание без окна работает
        static int ShowCertificateWindow(Guid app, int port) {
            return CertMainModule.ShowCertModule(app, port, null) ? 0 : 1;
        }

        /// <summary>
        /// /set_folder_rights folder= sddl=: права папки задаются дескриптором безопасности в форме SDDL
        /// </summary>
        static void SetFolderRights(string folder, string sddl) {
            var dir = new DirectoryInfo(folder);
            var security = dir.GetAccessControl();
            security.SetSecurityDescriptorSddlForm(sddl);
            dir.SetAccessControl(security);
        }

        /// <summary>
        /// /set_registry_rights: пользователь NetworkService получает полный доступ к разделу платформы в реестре
        /// </summary>
        static void SetRegistryRights() {
            using (var key = Registry.LocalMachine.CreateSubKey(PLATFORM_REGISTRY_KEY)) {
                var security = key.GetAccessControl();
                security.AddAccessRule(new RegistryAccessRule(new SecurityIdentifier(WellKnownSidType.NetworkServiceSid, null), RegistryRights.FullControl,
                    InheritanceFlags.ContainerInherit, PropagationFlags.None, AccessControlType.Allow));
                key.SetAccessControl(security);
            }
        }

        static int ShowProblemsWindow(bool topmost) {
            var app = new Application();
            var window = new Window {
                Title = "Alnotor.Requirements",
                Topmost = topmost,
                Content = new ProblemsControl { DataContext = new ProblemsViewModel() }
            };
            return app.Run(window);
        }
    }
}
