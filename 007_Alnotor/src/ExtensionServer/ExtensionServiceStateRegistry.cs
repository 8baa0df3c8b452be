/*
 * Records in HKLM whether the extension service was running, so a later run can ask whether it was
 * active last time. SaveLastStateRun writes a DWORD ServiceState of 1 and creates the key if
 * needed. SaveLastStateStopped deletes that value, and IsLastStateRun reads it back. On a 64-bit
 * OS each operation uses the path under Wow6432Node, otherwise the plain SOFTWARE path. Every
 * operation goes through Invoke, which logs entry, exit and failure through SessionLogger and
 * turns any exception into the default result, so a failed read reports false.
 */
using System;
using System.Linq;
using Microsoft.Win32;

namespace Alnotor.ExtensionServer
{
    /// <summary>
    /// Работа с состоянием сервера при перезапуске синхронизации
    /// </summary>
    public class ExtensionServiceStateRegistry
    {
        private const int _valueTrue = 1;

        private const string KEY_TO_64 = @"SOFTWARE\Wow6432Node";

        private const string KEY_TO_EXTENSION = @"SOFTWARE\Alnotor Soft\ZalvaVik\ExtensionService";

        private const string KEY_TO_EXTENSION_64 = @"SOFTWARE\Wow6432Node\Alnotor Soft\ZalvaVik\ExtensionService";

        private const string SERVICE_STATE = "ServiceState";

        /// <summary>
        /// Must be set before any public call, because Invoke writes to it before running the
        /// operation.
        /// </summary>
        public ILogger SessionLogger { get; set; }

        /// <summary>
        /// Сохранение текущего состояния сервера в реестр
        /// </summary>
        public void SaveLastStateRun()
        {
            Invoke(
                prefix: "SaveLastStateRunning",
                func: () =>
                    {
                        Modify(
                            action: (key, is64) =>
                            {
                                // Modify passes null when the key does not exist yet. The key
                                // created here is unknown to Modify, so this lambda disposes it
                                // itself.
                                var created = key == null;
                                if (key == null)
                                {
                                    key = Invoke(
                                        prefix: "CreateSubKey",
                                        func: () =>
                                        {
                                            RegistryKey regKey = null;
                                            if (is64)
                                                regKey = Registry.LocalMachine.CreateSubKey(KEY_TO_EXTENSION_64, true);
                                            else
                                                regKey = Registry.LocalMachine.CreateSubKey(KEY_TO_EXTENSION, true);
                                            return regKey;
                                        });
                                }
                                // If creation failed, Invoke returned null and this call throws;
                                // the outer Invoke logs that and the method returns without
                                // writing.
                                key.SetValue(SERVICE_STATE, _valueTrue, RegistryValueKind.DWord);
                                if (created)
                                    key.Dispose();
                            });
                        return true;
                    });
        }

        /// <summary>
        /// Сохранение текущего состояния в реестр - остановлен сервис
        /// </summary>
        public void SaveLastStateStopped()
        {
            Invoke(
                prefix: "SaveLastStateStopped",
                func: () =>
                    {
                        Modify(
                            action: (key, is64) =>
                            {
                                // A missing key means nothing is stored, so there is nothing to
                                // delete.
                                if (key != null)
                                {
                                    var names = key.GetValueNames();
                                    // The value is deleted only when present, because DeleteValue
                                    // throws for a missing name.
                                    if (names != null && names.Contains(SERVICE_STATE))
                                        key.DeleteValue(SERVICE_STATE);
                                }
                            });
                        return true;
                    });
        }

        /// <summary>
        /// Была ли активна синхронизация в последнем запуске программы
        /// </summary>
        /// <returns></returns>
        public bool IsLastStateRun()
        {
            return Invoke(
                prefix: "IsLastStateRun",
                func: () =>
                    {
                        RegistryKey openKey = null;
                        if (Environment.Is64BitOperatingSystem)
                            openKey = GetRegistryKey(key: KEY_TO_EXTENSION_64, writable: true);
                        else
                            openKey = GetRegistryKey(key: KEY_TO_EXTENSION, writable: true);

                        // A using block on a null key is allowed and then disposes nothing.
                        using (openKey)
                        {
                            return CheckServiceStateAt(openKey);
                        }
                    });
        }

        /// <summary>
        /// A missing key gives false. A missing value reads as null, which Convert.ToInt32 turns
        /// into 0, so that is also false. A stored 1 gives true.
        /// </summary>
        private static bool CheckServiceStateAt(RegistryKey key)
        {
            if (key == null)
                return false;

            var value = Convert.ToInt32(key.GetValue(SERVICE_STATE));
            if (value == 0)
                return false;

            return true;
        }

        /// <summary>
        /// Opens the writable key for the current OS bitness and hands it, or null, to action
        /// together with the 64-bit flag. It then flushes and releases the key if one was opened.
        /// </summary>
        private void Modify(Action<RegistryKey, bool> action)
        {
            RegistryKey key = null;

            if (Environment.Is64BitOperatingSystem)
            {
                key = GetRegistryKey(key: KEY_TO_EXTENSION_64, writable: true);
                action(key, true);
            }
            else
            {
                key = GetRegistryKey(key: KEY_TO_EXTENSION, writable: true);
                action(key, false);
            }
            if (key != null)
            {
                key.Flush();
                key.Close();
                key.Dispose();
            }
        }

        private bool IsWow64Key()
        {
            return GetRegistryKey(key: KEY_TO_64, writable: false) != null;
        }

        private RegistryKey GetRegistryKey(string key, bool writable = false)
        {
            return Invoke(
                prefix: "GetRegistryKey",
                func: () => Registry.LocalMachine.OpenSubKey(key, writable));
        }

        /// <summary>
        /// Runs func with enter and exit logging. On any exception it logs the message, ignoring
        /// failures of the logging itself, and returns default(T): false for bool and null for
        /// keys. Callers therefore never see the exception.
        /// </summary>
        private T Invoke<T>(string prefix, Func<T> func)
        {
            try
            {
                SessionLogger.Write(prefix + " enter");
                var res = func();
                var outValue = (res == null) ? "null" : res.ToString();

                SessionLogger.Write(prefix + " exit with '" + outValue + "'");
                return res;
            }
            catch (Exception ex)
            {
                if (SessionLogger != null)
                {
                    try
                    {
                        SessionLogger.Write(prefix + " failed: " + ex.Message + "\r\n" + ex);
                    }
                    catch
                    {
                        // ignore exceptions in logging methods.
                    }
                }
            }
            return default(T);
        }
    }
}
