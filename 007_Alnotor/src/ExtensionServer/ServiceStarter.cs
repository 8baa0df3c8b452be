using System;

namespace Alnotor.ExtensionServer
{
    public class ServiceStarter
    {
        /// <summary>
        /// Ключ переключения режима
        /// </summary>
        public const string KEY_COMMAND = "/";

        /// <summary>
        /// Установка в качестве службы
        /// </summary>
        public const string SERVICE_INSTALL = "install";

        /// <summary>
        /// Удаление службы
        /// </summary>
        public const string SERVICE_UNINSTALL = "uninstall";

        /// <summary>
        /// Запуска службы
        /// </summary>
        public const string SERVICE_START = "start";

        /// <summary>
        /// Остановка службы
        /// </summary>
        public const string SERVICE_STOP = "stop";

        /// <summary>
        /// Сохранить состояние в реестре
        /// </summary>
        public const string SERVICE_SAVE_STATE_TO_REGISTRY = "savestatetoregistry";

        /// <summary>
        /// Debug режим запуска - в режиме консольного приложения
        /// </summary>
        public const string MODE_DEBUG = "debug";

        public ServiceStarter(WinServiceInstaller serviceManager)
        {
            manager = serviceManager;
        }

        public WinServiceInstaller manager { get; private set; }

        /// <summary>
        /// Запуск Debug режим запуска - в режиме консольного приложения
        /// </summary>
        public Action RunApp { get; set; }

        /// <summary>
        /// Запуск в режиме службы
        /// </summary>
        public Action RunService { get; set; }

        /// <summary>
        /// Если параметр не распознан
        /// </summary>
        public Action Unknown { get; set; }

        /// <summary>
        /// Если параметр указан некорректно
        /// </summary>
        public Action Uncorrect { get; set; }

        public Action SaveStateToRegistry { get; set; }

        /// <summary>
        /// Выбор режима запуска
        /// </summary>
        /// <param name="args">аргументы коммандной строки</param>
        public void ExecuteCommandArgs(string[] args)
        {
            if (args.Length == 0)
            {
                RunService?.Invoke();
                return;
            }

            for (int i = 0; i < args.Length; i++)
            {
                var arg = args[i].ToLower();
                if (arg == KEY_COMMAND + SERVICE_SAVE_STATE_TO_REGISTRY || arg == SERVICE_SAVE_STATE_TO_REGISTRY)
                {
                    SaveStateToRegistry?.Invoke();
                }
                else if (arg == KEY_COMMAND + SERVICE_START || arg == SERVICE_START)
                {
                    manager?.StartService();
                }
                else if (arg == KEY_COMMAND + SERVICE_STOP || arg == SERVICE_STOP)
                {
                    manager?.StopService();
                }
                else if (arg == KEY_COMMAND + SERVICE_INSTALL || arg == SERVICE_INSTALL)
                {
                    manager?.InstallService();
                }
                else if (arg == KEY_COMMAND + SERVICE_UNINSTALL || arg == SERVICE_UNINSTALL)
                {
                    manager?.UninstallService();
                }
                else
                {
                    if (arg == KEY_COMMAND + MODE_DEBUG || arg == MODE_DEBUG)
                    {
                        if (i == 0)
                        {
                            RunApp?.Invoke();
                            break;
                        }
                        Uncorrect?.Invoke();
                        continue;
                    }
                    Unknown?.Invoke();
                }
            }
        }
    }
}
