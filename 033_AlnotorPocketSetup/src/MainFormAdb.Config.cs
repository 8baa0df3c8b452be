/*
 * Prepares a mobile device for the application from the desktop side and builds renamed installer
 * cabs. CreateNewCab works only on local files: it unpacks a base cab into a temporary folder,
 * rewrites the variant name inside it, repacks it under the new name and copies the matching ini.
 * The XML configuration path runs from SetupCommonConfigXml or SetupCommonAddins into
 * SetupAddinConfigXml, which copies files through CopyConfigFiles and writes device registry
 * values; GetRemoteAppPath supplies the text that replaces the {%INSTALL ROOT%} placeholder.
 * LoadConfigXml follows the same path but also sets the alternativeFramework field. FillSizeTable
 * builds a table keyed by file size in the shape CheckExtractedFiles reads, and the other helpers
 * create device folders, clear the stored install path, reboot the device and toggle the
 * server-path controls.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Text;
using System.Security.Cryptography;
using System.Threading;
using System.Reflection;
using System.Management;
using System.Runtime.InteropServices;
using System.Net.Sockets;
using System.Devices;
using Special.Configuration;
using Microsoft.Deployment.Compression.Cab;
using SharpAdbClient;

namespace Alnotor.PocketSetup
{
    public partial class MainFormAdb : System.Windows.Forms.Form
    {
        /// <summary>
        /// Builds the installer for one variant. It copies the base cab to the variant name,
        /// unpacks the base into a fresh temp folder and replaces strFrom with strTo in _setup.xml
        /// and in the .000 file. It then repacks the result into the copy. Spaces become
        /// underscores only in file names; the data inside the cab gets strTo unchanged. For
        /// example, strFrom "Other" and strTo "My Variant" read Alnotor20Other.x86.cab and write
        /// Alnotor20My_Variant.x86.cab and install20.My_Variant.ini. Any failure is logged and
        /// returns false, and files already written stay in place.
        /// </summary>
        private bool CreateNewCab(string strFrom, string strTo)
        {
            // Every failure below, including the ones rethrown from the .000 step, ends in the
            // outer catch, which logs the error and returns false.
            try
            {
                string to = strTo.Replace(" ", "_");

                // Despite the names, cabOutputFile is the base cab that is read and cabOutputDir
                // is the variant cab that is written.
                string cabOutputFile = Path.Combine(Application.StartupPath, "Alnotor20" + strFrom + ".x86.cab");
                string cabOutputDir = Path.Combine(Application.StartupPath, "Alnotor20" + to + ".x86.cab");

                // The copy overwrites any existing variant cab, so the target file exists before
                // PackFiles writes to it. A missing base cab throws here, before anything is
                // unpacked.
                File.Copy(cabOutputFile, cabOutputDir, true);

                Microsoft.Deployment.Compression.Cab.CabInfo cab = new Microsoft.Deployment.Compression.Cab.CabInfo(cabOutputFile);
                // A GUID-named folder gives each run an empty directory, so no files from an
                // earlier run can end up in the new cab.
                string tmpPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
                cab.Unpack(tmpPath);

                string strSetupXml = Path.Combine(tmpPath, "_setup.xml");
                // If the unpacked folder has no _setup.xml, the cab is treated as unusable. The
                // later sort also relies on at least this one file being present.
                if (!File.Exists(strSetupXml))
                {
                    throw new Exception(MultiLang.TR.Translate("AQn1fA-90","Unpacking failed!"));
                }
                string setupXmlText = "";

                // Encoding.ASCII turns any non-ASCII character into '?' on both read and write, so
                // a strTo with such characters is written with '?' in their place.
                using (StreamReader file = new StreamReader(strSetupXml, Encoding.ASCII))
                {
                    setupXmlText = file.ReadToEnd();
                }

                if (String.IsNullOrEmpty(setupXmlText))
                {
                    throw new Exception(MultiLang.TR.Translate("AQn1fg-91","_setup.xml download failed!"));
                }

                // Only occurrences that follow a backslash, i.e. whole path segments, are
                // replaced. For example, with strFrom "Other" and strTo "My Variant", "\Program
                // Files\Other" becomes "\Program Files\My Variant", while "OtherApp" without a
                // preceding backslash is left alone.
                setupXmlText = setupXmlText.Replace(@"\" + strFrom, @"\" + strTo);

                using (StreamWriter swTo = new StreamWriter(strSetupXml, false, Encoding.ASCII))
                {
                    swTo.Write(setupXmlText);
                }

                try
                {
                    // Only the first *.000 file found is edited; any further ones are packed
                    // unchanged.
                    string[] files000 = Directory.GetFiles(tmpPath, "*.000");
                    if (files000.Length < 1)
                    {
                        throw new Exception(MultiLang.TR.Translate("AQn1jA-92","File *.000 not found"));
                    }

                    File000 fl = new File000(files000[0]);

                    // Обход ссылок не изменяет ссылок из-за их негибкого устройства.
                    // -- просто посмотрим на пути в ссылках.

                    foreach (CabCELink link in fl.Links)
                    {
                        string tstLinkTarget = link.ToString();
                    }

                    // любые строки в реестре (cereg.dll) могут относиться к упакованным исполняемым файлам
                    foreach (CabCEString sz in fl.Strings)
                    {
                        // Empty strings are skipped; every other string is replaced and written
                        // back, even when it does not contain strFrom.
                        string strIn = sz.Data;
                        if (string.IsNullOrEmpty(strIn)) continue;

                        // проверяем входит ли наше ключевое слово
                        string strOut = strIn.Replace(strFrom, strTo);
                        // The replacement is a plain substring match anywhere in the text, unlike
                        // the backslash-anchored replacement in _setup.xml.
                        sz.Data = strOut;
                    }

                    // параметры реестра - словарь
                    foreach (CabCERegKey rk in fl.Keys)
                    {
                        // A new dictionary is built because the entries of rk.Data are being
                        // enumerated and cannot be renamed in place. If two value names become
                        // equal after the replacement, Add throws and the whole build fails.
                        Dictionary<string, object> regkeys = new Dictionary<string, object>();
                        foreach (KeyValuePair<string, object> entry in (Dictionary<string, object>)rk.Data)
                        {
                            string strIn = entry.Key;
                            string regvalstr = null;
                            if (entry.Value is string)
                            {
                                regvalstr = (string)entry.Value;
                            }

                            // проверяем входит ли наше ключевое слово
                            string strOut = strIn.Replace(strFrom, strTo);
                            
                            // Only non-empty string values are rewritten; empty strings and
                            // non-string values such as numbers or binary data are copied
                            // unchanged under the possibly renamed name.
                            if (!string.IsNullOrEmpty(regvalstr))
                            {
                                string regvalstrOut = regvalstr.Replace(strFrom, strTo);
                                regkeys.Add(strOut, regvalstrOut);
                            }
                            else
                            {
                                regkeys.Add(strOut, entry.Value);
                            }
                            rk.Data = regkeys;
                        }
                    }

                    // Сохраняем назад
                    if (!fl.Save(files000[0]))
                    {
                        // The file path is appended directly after the message text, with no
                        // separator.
                        throw new Exception(MultiLang.TR.Translate("AQn1pQ-93", "Failed to write the file") + files000[0]);
                    }
                }
                catch (Exception e)
                {
                    // Any error in the .000 step is wrapped with the .000 message, and the
                    // original error is kept as the inner exception for the log.
                    throw new Exception(MultiLang.TR.Translate("AQn1pg-94", "Error modifying .000 file"), e);
                }

                // sort
                List<string> files = new List<string>();
                // Only top-level files are collected, so subfolders of the unpacked cab are not
                // repacked.
                string[] allFiles = Directory.GetFiles(tmpPath);
                foreach (string file in allFiles) files.Add(Path.GetFileName(file));

                files.Sort(CompareFilesByExtension);

                // move the first file to last
                files.Insert(0, files[files.Count - 1]);
                // After the sort, the last name is moved to the front. For example, [a, b, c]
                // becomes [c, a, b, c] after Insert and [c, a, b] after RemoveAt. The list always
                // has at least _setup.xml, so the index is valid.
                files.RemoveAt(files.Count - 1);

                // _setup.xml is then forced to the end of the list, wherever the sort and the move
                // put it.
                files.Remove("_setup.xml");
                files.Add("_setup.xml");

                cab = new CabInfo(cabOutputDir);
                // The same list is passed both as source names and as the names stored in the cab,
                // so each file keeps its unpacked name, and no compression is used.
                cab.PackFiles(tmpPath, files, files, Microsoft.Deployment.Compression.CompressionLevel.None, null);
                // The temporary folder is removed only on this success path.
                Directory.Delete(tmpPath, true);

                string cabOutputIni = Path.Combine(Application.StartupPath, "install20." + to + ".ini");
                string cabOutputInf = Path.Combine(Application.StartupPath, "install20." + strFrom + ".ini");
                File.Copy(cabOutputInf, cabOutputIni, true);
                string iniText = "";
                using (StreamReader file = new StreamReader(cabOutputIni, Encoding.ASCII))
                {
                    iniText = file.ReadToEnd();
                }
                // Only the literal name Alnotor20Other.x86.cab is rewritten, whatever strFrom is.
                iniText = iniText.Replace("Alnotor20Other.x86.cab", "Alnotor20" + to + ".x86.cab");
                using (StreamWriter swTo = new StreamWriter(cabOutputIni, false, Encoding.ASCII))
                {
                    swTo.Write(iniText);
                }

                return true;
            }
            catch (Exception ex)
            {
                // strTo is appended directly after the message text.
                Log.Write(MultiLang.TR.Translate("AQn12A-95","Failed to create an installer for") + strTo, ex);
                return false;
            }
        }

        /// <summary>
        /// Applies every *.xml file in the Addins folder under the startup folder, one after
        /// another. An error in one file is ignored and the next file is still processed. A missing
        /// Addins folder makes GetFiles throw, and that error is swallowed too, so nothing is
        /// applied.
        /// </summary>
        private void SetupCommonAddins(RemoteDevice rapi, string remoteAppPath, string localDbPath, string remoteDbPath, ProcessForm pform)
        {
            try
            {
                string addinsPath = Path.Combine(Application.StartupPath, "Addins");
                string[] configFiles = Directory.GetFiles(addinsPath, "*.xml");
                foreach (string xmlPath in configFiles)
                {
                    try
                    {
                        SetupAddinConfigXml(xmlPath, rapi, remoteAppPath, localDbPath, remoteDbPath, pform);
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Creates each level of an absolute device folder path that does not yet exist and returns
        /// the normalised path. For example, " \Storage\ Data \" splits into "", "Storage", " Data
        /// ", ""; empty parts are skipped and the rest are trimmed, so "\Storage" and then
        /// "\Storage\Data" are checked and created. The method returns "\Storage\Data". A path of
        /// just "\" passes the checks and returns "".
        /// </summary>
        private string CreateTerminalPath(string path, RemoteDevice rapi)
        {
            string tpath = path.Trim();
            if (!tpath.StartsWith(@"\"))
            {
                throw new Exception(
                    String.Format(MultiLang.TR.Translate("AQn16w-96","Wrong data storage path: {0}"),tpath));
            }

            // пытаемся проинициализировать путь по умолчанию
            string[] pp = tpath.Split('\\');
            // A path starting with a backslash always splits into at least two parts with an empty
            // first part, so these two checks only repeat the StartsWith test.
            if (pp.Length < 2)
            {
                throw new Exception(
                    String.Format(MultiLang.TR.Translate("AQn16w-96", "Wrong data storage path: {0}"), tpath));
            }

            if (pp[0] != "")
            {
                throw new Exception(
                    String.Format(MultiLang.TR.Translate("AQn16w-96", "Wrong data storage path: {0}"), tpath));
            }

            string cumulative = "";
            for (int i = 1; i < pp.Length; ++i)
            {
                if (pp[i].Trim() == "")
                {
                    continue;
                }
                cumulative += @"\" + pp[i].Trim();
                // Если уже существует - пропускаем
                if (!rapi.DeviceFileExists(cumulative))
                {
                    // Пытаемся создать каталог в том случае, если его не существует
                    try
                    {
                        // Failure to create any level stops the walk; the folder name that failed
                        // is reported, and the original error is kept as the inner exception.
                        rapi.CreateDirectory(cumulative);
                    }
                    catch (Exception e)
                    {
                        throw new Exception(
                            String.Format(MultiLang.TR.Translate("AQn18A-97","Failed to create folder {0} on the mobile device"), cumulative), e );
                    }
                }
            }

            return cumulative;
        }

        /// <summary>
        /// Same folder-by-folder creation as CreateTerminalPath, but checks for and creates folders
        /// through an ITerminal instead of a RemoteDevice. Inputs, skipped empty parts and the
        /// returned path behave identically.
        /// </summary>
        private string CreateTerminalPath2(string path, Alnotor.Warehouse.ITerminal terminal)
        {
            string tpath = path.Trim();
            if (!tpath.StartsWith(@"\"))
            {
                throw new Exception(
                    String.Format(MultiLang.TR.Translate("AQn16w-96", "Wrong data storage path: {0}"), tpath));
            }

            // пытаемся проинициализировать путь по умолчанию
            string[] pp = tpath.Split('\\');
            if (pp.Length < 2)
            {
                throw new Exception(
                    String.Format(MultiLang.TR.Translate("AQn16w-96", "Wrong data storage path: {0}"), tpath));
            }

            if (pp[0] != "")
            {
                throw new Exception(
                    String.Format(MultiLang.TR.Translate("AQn16w-96", "Wrong data storage path: {0}"), tpath));
            }

            string cumulative = "";
            for (int i = 1; i < pp.Length; ++i)
            {
                if (pp[i].Trim() == "")
                {
                    continue;
                }
                cumulative += @"\" + pp[i].Trim();
                // Если уже существует - пропускаем
                if (!terminal.DeviceFileExists(cumulative))
                {
                    // Пытаемся создать каталог в том случае, если его не существует
                    try
                    {
                        terminal.CreateDeviceDirectory(cumulative);
                    }
                    catch (Exception e)
                    {
                        throw new Exception(
                            String.Format(MultiLang.TR.Translate("AQn18A-97", "Failed to create folder {0} on the mobile device"), cumulative), e);
                    }
                }
            }

            return cumulative;
        }

        /// <summary>
        /// Reads the application's install folder from the device registry under SOFTWARE\Apps.
        /// ProgDir is tried first and InstallDir is the fallback. A missing key or any registry
        /// error gives "".
        /// </summary>
        private string GetRemoteAppPath(RemoteDevice rapi)
        {
            try
            {
                using (RemoteDevice.DeviceRegistryKey apk = rapi.DeviceRegistryLocalMachine.OpenSubKey(@"SOFTWARE\Apps\Alnotor ZalvaVik"))
                {
                if (apk == null)
                {
                    return "";
                }
                string s = "";
                try
                {
                    // Reading ProgDir is wrapped on its own so that a failure still falls through
                    // to InstallDir. A value that is not a string becomes null through "as".
                    s = apk.GetValue("ProgDir", "") as string;
                }
                catch { }
                if (string.IsNullOrEmpty(s))
                {
                    // If InstallDir is also absent, the "" default is returned; if it holds a
                    // non-string value, null is returned, which is why callers test for both null
                    // and empty.
                    s = apk.GetValue("InstallDir", "") as string;//Старый Clever2. Только для совместимости
                }
                return s;
                }
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Removes both the ProgDir and InstallDir values from the same key GetRemoteAppPath reads.
        /// Each delete is attempted independently, so a missing ProgDir does not stop InstallDir
        /// from being removed, and every error is ignored.
        /// </summary>
        private void EmptyRemoteAppPath(RemoteDevice rapi)
        {
            try
            {
                RemoteDevice.DeviceRegistryKey apk = rapi.DeviceRegistryLocalMachine.OpenSubKey(@"SOFTWARE\Apps\Alnotor ZalvaVik");
                if (apk == null)
                {
                    return;
                }
                try
                {
                    apk.DeleteValue("ProgDir");
                }
                catch
                {
                }
                try
                {
                    apk.DeleteValue("InstallDir");
                }
                catch { }//Старый Clever2. Только для совместимости
            }
            catch
            {
            }
        }

        /// <summary>
        /// Recursively walks a device folder and maps each file's size (as ulong) to its bare file
        /// name. When several files share a size, the one visited last overwrites the earlier
        /// entries. The ulong key type matters because CheckExtractedFiles looks entries up with a
        /// ulong cast, and boxed values of other numeric types would not match.
        /// </summary>
        void FillSizeTable(RemoteDevice rapi, IDictionary table, string folder)
        {
            string[] files = rapi.GetFiles(folder,"*.*");
            foreach (string fn in files)
            {
                string fullfn = Path.Combine(folder, fn);

                FileAttributes fa = rapi.GetFileAttributes(fullfn);
                if ((fa & FileAttributes.Directory) == FileAttributes.Directory)
                {
                    FillSizeTable(rapi,table,fullfn);
                }
                else
                {
                	ulong fs = rapi.GetFileSize(fullfn);
                	table[fs] = fn;
                }
            }
        }

        /// <summary>
        /// Сравнивает файлы из распакованного cab с оригиналом.
        /// Формирует словарик "хорошие файлы", берет имя из оригинала
        /// Формирует массив "плохие файлы"
        /// </summary>
        /// <param name="sizes"></param>
        /// <param name="badFiles"></param>
        /// <param name="cabOutputDir"></param>
        void CheckExtractedFiles(IDictionary sizes, ArrayList badFiles, ArrayList goodFiles, string cabOutputDir)
        {
        	// функция должна фильтровать и рекурсивно перебирать
        	//  файлы в папке... вызывается с корневым cabOutputDir
        	//  дальше вызывается сама для дочерних директорий
            foreach (string subDir in Directory.GetDirectories(cabOutputDir))
            {
                // Subfolders are handled first, so their files are added to the lists before the
                // files of the current folder.
                CheckExtractedFiles(sizes, badFiles, goodFiles, subDir);
            }
            string[] files = Directory.GetFiles(cabOutputDir,"*.*");
            foreach(string fullfn in files)
            {
            	FileInfo fn = new FileInfo(fullfn);
            	
                if ((fn.Attributes & FileAttributes.Directory) == FileAttributes.Directory)
                {
                	// Внимание! Обработка директории отличается от файла
                    CheckExtractedFiles(sizes, badFiles, goodFiles, fn.FullName);
                    continue;
                }

                // Нужно проверить на то - распакован 000 файл или нет?
                byte[] dataToCompare = new byte[4];
                // Only the first four bytes are read. A file shorter than that leaves the rest of
                // the buffer as zeros, so it can never match "MSCE".
                using (FileStream fsSource = new FileStream(fullfn, FileMode.Open))
                {
                    fsSource.Read(dataToCompare, 0, 4);
                    fsSource.Close();
                }
                string mzzz = Encoding.ASCII.GetString(dataToCompare);
                // Files whose first four bytes read "MSCE" are skipped and counted in neither
                // list.
                if (mzzz == "MSCE") continue;


                // ищем по размеру в словарике...
                if (!sizes.Contains((ulong)fn.Length))
                {
                    // если нет - записываем в массив плохих...
                    badFiles.Add(String.Format(MultiLang.TR.Translate("AQoI9g-153","{0} ({1} bytes)"),
                        fn.Name, fn.Length));
                }
                else
                {
                    // A file matches purely by length, and the reported name comes from the size
                    // table. For example, an extracted file of 2048 bytes is listed as "app.exe
                    // (2048 bytes)" if the table maps 2048 to app.exe, whatever its own name is.
                    string ofl_fn = sizes[(ulong)fn.Length] as string;
                    goodFiles.Add(String.Format(MultiLang.TR.Translate("AQoI9g-153","{0} ({1} bytes)"),
                        ofl_fn, fn.Length));
                }
            }
        }

        /// <summary>
        /// Asks the device to restart by invoking ITReboot from ItsUtils.dll in the Windows folder
        /// on the device. When the call fails, the user is told to reboot manually, except in one
        /// COMException case.
        /// </summary>
        private void Reboot()
        {
            try
            {
                using (RemoteDeviceManager rdm = new RemoteDeviceManager())
                {
                    IntPtr result;
                    rdm.Invoke(@"\Windows\ItsUtils.dll", "ITReboot", new byte[0], out result);
                }
            }
            catch (Exception e)
            {
                // GetBaseException returns the innermost exception, so a COMException wrapped by
                // the invoke layer is still recognised.
                Type excType = e.GetBaseException().GetType();
                if (excType == typeof(COMException))
                {
                    ExternalException reboot_exception = (ExternalException)e.GetBaseException();
                    // Only a COMException carrying this exact ErrorCode is passed over silently;
                    // any other code, and any other exception type, shows the manual-reboot
                    // message.
                    if (reboot_exception.ErrorCode != -2147014843)
                    {
                        MessageBox.Show(MultiLang.TR.Translate("AQn0sg-79","Failed to automatically reboot the mobile device. Do it manually."),
                            this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else
                {
                    MessageBox.Show(MultiLang.TR.Translate("AQn0sg-79", "Failed to automatically reboot the mobile device. Do it manually."),
                        this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Has the IAsyncResult signature of an AsyncCallback; when called, it re-enables the setup
        /// button.
        /// </summary>
        void OnRebootFinished(IAsyncResult result)
        {
            setupButton.Enabled = true;
        }

        /// <summary>
        /// Копирует ItsUtils.dll на мобильное устройство
        /// </summary>
        /// <param name="dev">Соединение с устройством</param>
        /// <returns>Путь к файлу на мобильном устройстве</returns>
        private string CopyItsUtils(RemoteDevice dev)
        {
            // The dll goes into \Windows if a copy already exists there; otherwise it goes to the
            // device root.
            string dll = @"\Windows\ItsUtils.dll";
            try
            {
                if (!dev.DeviceFileExists(dll)) dll = @"\ItsUtils.dll";

                // CodeBase is a file URI, and Uri.LocalPath turns it into a normal file-system
                // path so the folder next to the executable can be found.
                string exePath = this.GetType().Assembly.CodeBase;
                Uri uri = new Uri(exePath);
                exePath = uri.LocalPath;

                string dir = Path.GetDirectoryName(exePath);
                string srcFile = Path.Combine(dir, "itsutils.dl_");

                // The local copy next to the executable is used if it exists; otherwise it is
                // extracted once from the embedded resource and kept there for later calls.
                if (!File.Exists(srcFile))
                {
                    Stream stream = this.GetType().Assembly.GetManifestResourceStream("Alnotor.PocketSetup.DeviceFiles.itsutils.dl_");
                    byte[] data = new byte[stream.Length];
                    stream.Read(data, 0, (int)stream.Length);
                    stream.Close();
                    using (FileStream fs = new FileStream(srcFile, FileMode.Create))
                    {
                        fs.Write(data, 0, data.Length);
                        fs.Close();
                    }

                    Thread.Sleep(500);
                }

                // Any existing file at the device path is overwritten.
                dev.CopyFileToDevice(srcFile, dll, true);
            }
            catch (Exception e)
            {
                Log.Write(MultiLang.TR.Translate("AQn2PQ-98","CopyItsUtils failed"), e);
            }

            // The chosen device path is returned even when copying failed (the error is only
            // logged), so the return value does not show whether the copy succeeded.
            return dll;
        }

        /// <summary>
        /// Загружает параметры из xml-конфигурации.
        /// </summary>
        /// <param name="configPath">Путь к конфигурации</param>
        private string GetConfigAttr(string configPath, string attrName)
        {
            // A missing file, a missing root element named config, a missing attribute or any load
            // error all give "". Callers therefore cannot tell an absent attribute from an empty
            // one.
            if (!File.Exists(configPath)) return "";

            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(configPath);

                XmlElement baseNode = doc["config"];
                if (baseNode == null) return "";

                XmlAttribute attr = baseNode.Attributes[attrName];
                if (attr == null) return "";

                return attr.Value;
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// Reads a config attribute as a boolean. Boolean.Parse accepts "true" or "false" in any
        /// case, with surrounding whitespace, so " TRUE " gives true. Values like "1" or "yes", as
        /// well as an absent or empty attribute, give defaultValue.
        /// </summary>
        private bool GetConfigBoolAttr(string configPath, string attrName, bool defaultValue)
        {
            string str = GetConfigAttr(configPath, attrName);
            if (String.IsNullOrEmpty(str)) return defaultValue;

            try
            {
                return Boolean.Parse(str);
            }
            catch
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Загружает параметры из xml-конфигурации.
        /// </summary>
        /// <param name="configPath">Путь к конфигурации</param>
        private bool NeedReboot(string configPath)
        {
            // Returns the boolean value of the reboot attribute on the config root element. A
            // missing file, root or attribute, an unparsable value or a load error all give false.
            if (!File.Exists(configPath)) return false;

            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(configPath);

                XmlElement baseNode = doc["config"];
                if (baseNode == null) return false;

                XmlAttribute attr = baseNode.Attributes["reboot"];
                if (attr == null) return false;

                return Boolean.Parse(attr.Value);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Applies one XML config file to the device: it sets the alternativeFramework field,
        /// copies the files listed under files, and writes registry values listed under registry. A
        /// missing file or root element leaves everything unchanged, including
        /// alternativeFramework.
        /// </summary>
        private void LoadConfigXml(string configPath, RemoteDevice rapi, string remoteAppPath, string localDbPath, string remoteDbPath, ProcessForm form)
        {
            if (!File.Exists(configPath)) return;

            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(configPath);

                XmlElement baseNode = doc["config"];
                if (baseNode == null) return;

                XmlAttribute attr;

                // An absent or empty alternativeframework attribute resets the field to false. A
                // value Boolean.Parse rejects jumps to the outer catch, so files and registry are
                // skipped for this file.
                attr = baseNode.Attributes["alternativeframework"];
                if (attr == null || attr.Value == null || attr.Value == "")
                {
                    alternativeFramework = false;
                }
                else
                {
                    alternativeFramework = Boolean.Parse(attr.Value);
                }

                try
                {
                    // Errors while copying files are logged and shown but do not stop the registry
                    // step that follows.
                    XmlElement filesNode = baseNode["files"];
                    if (filesNode != null)
                    {
                        CopyConfigFiles(filesNode, rapi, remoteAppPath, localDbPath, remoteDbPath, form);
                    }
                }
                catch (Exception e)
                {
                    Log.Write(MultiLang.TR.Translate("AQn2UA-99","Error copying additional files"), e);
                    MessageBox.Show(
                        String.Format(MultiLang.TR.Translate("AQn2UQ-100","Error copying additional files: {0}"),e.Message), this.Text);
                }

                XmlElement regNode = baseNode["registry"];
                if (regNode == null) return;
                
                // The device install path is read once and reused for every placeholder in this
                // file.
                string netRuntimeNew = GetRemoteAppPath(rapi);

                foreach (XmlElement keyNode in regNode.ChildNodes)
                {
                    bool important = true;
                    try
                    {
                        XmlAttribute keyAttr = keyNode.Attributes["key"];
                        if (keyAttr == null) continue;

                        string fullKey = keyAttr.Value;
                        // The key is split at the first backslash into hive and subkey.
                        // "HKEY_LOCAL_MACHINE\Software\X\Y" gives hive "HKEY_LOCAL_MACHINE" and
                        // key "Software\X\Y"; a value with no backslash is taken as a hive with
                        // key "".
                        int sepIndex = fullKey.IndexOf('\\');
                        string hive, key;
                        if (sepIndex == -1)
                        {
                            hive = fullKey;
                            key = "";
                        }
                        else
                        {
                            hive = fullKey.Substring(0, sepIndex);
                            key = fullKey.Substring(sepIndex + 1);
                        }

                        XmlAttribute importantAttr = keyNode.Attributes["important"];
                        // Only important="false" (in any case) marks the key as optional; any
                        // other value, or no attribute, keeps it important.
                        if (importantAttr != null && importantAttr.Value != null && importantAttr.Value.ToLower() == "false") important = false;

                        RemoteDevice.DeviceRegistryKey hiveKey = null;
                        if (hive == "HKEY_CLASSES_ROOT")
                        {
                            hiveKey = rapi.DeviceRegistryClassesRoot;
                        }
                        else if (hive == "HKEY_CURRENT_USER")
                        {
                            hiveKey = rapi.DeviceRegistryCurrentUser;
                        }
                        else if (hive == "HKEY_LOCAL_MACHINE")
                        {
                            hiveKey = rapi.DeviceRegistryLocalMachine;
                        }
                        else if (hive == "HKEY_USERS")
                        {
                            hiveKey = rapi.DeviceRegistryUsers;
                        }
                        else
                        {
                            throw new ApplicationException(String.Format(MultiLang.TR.Translate("AQnrOA-42","Unknown registry hive: '{0}'."), hive));
                        }

                        RemoteDevice.DeviceRegistryKey subKey = null;
                        try
                        {
                            // Errors from CreateSubKey are swallowed here so that they are
                            // reported with the full key name by the check below.
                            subKey = hiveKey.CreateSubKey(key);
                        }
                        catch { }
                        if (subKey == null)
                        {
                            throw new ApplicationException(String.Format(MultiLang.TR.Translate("AQn2eg-101","Failed to create a registry key: '{0}'."), fullKey)); 
                        }

                        try
                        {
                        // Every child element of a key element describes one value. The first
                        // value that fails aborts the remaining values of that key, but later keys
                        // are still processed.
                        foreach (XmlElement valueNode in keyNode.ChildNodes)
                        {
                            XmlAttribute nameAttr = valueNode.Attributes["name"];
                            XmlAttribute valueAttr = valueNode.Attributes["value"];
                            if (nameAttr == null)
                            {
                                throw new ApplicationException(MultiLang.TR.Translate("AQn2gw-102","No 'name’ attribute.")); 
                            }
                            
                            if (valueAttr == null)
                            {
                                throw new ApplicationException(MultiLang.TR.Translate("AQn2hA-103","No 'value’ attribute.")); 
                            }
                            
                            string name = nameAttr.Value;
                            string value = valueAttr.Value;

                            Type t = null;
                            XmlAttribute typeAttr = valueNode.Attributes["type"];
                            object v = null;
                            // The comparison ignores case, so "HexString" also selects the
                            // byte-array conversion.
                            if (typeAttr != null && String.Compare(typeAttr.Value, "hexstring", true) == 0)
                            {
                                v = ConvertHexString(value);
                            }
                            else
                            {
                                if (typeAttr != null)
                                {
                                    // With ignoreCase and no throwing, a name such as
                                    // "System.Int32" or "system.int32" resolves. An unknown name
                                    // gives null and falls back to string. Types outside the core
                                    // library need an assembly-qualified name to resolve.
                                    t = Type.GetType(typeAttr.Value, false, true);
                                }

                                if (t == null)
                                {
                                    t = typeof(string);
                                }

                                // The text is converted to the chosen type; for example, type
                                // "System.Int32" with value "5" gives the int 5, while value "abc"
                                // throws FormatException, which is handled by the per-key catch.
                                v = Convert.ChangeType(value, t);
                            }
                            
                            Encoding encode = Encoding.GetEncoding("UTF-16");
                            
                            if (v is string)
                            {
                                string resultString = v as string;
                                // When the device has no recorded install path, the {%INSTALL
                                // ROOT%} placeholder is written literally.
                                if (netRuntimeNew != null && netRuntimeNew != string.Empty)
                                {
                                    resultString = resultString.Replace("{%INSTALL ROOT%}", netRuntimeNew);
                                }
                                if (resultString.IndexOf("`") > -1)
                                {
                                    // A backquote turns the value into a string array. For
                                    // example, "a`b`c" becomes {"a","b","c"}, and "a``b" becomes
                                    // {"a","","b"}.
                                    string[] resultStrings = resultString.Split('`');
                                    subKey.SetValue(name, resultStrings);
                                }
                                else
                                {
                                    subKey.SetValue(name, resultString);
                                }

                            }
                            else if (v is int)
                            {
                                subKey.SetValue(name, (int)v);
                            }
                            else
                            {
                                // Other converted values, including byte arrays from hexstring,
                                // are passed as object, and their stored registry type depends on
                                // RemoteDevice.SetValue.
                                subKey.SetValue(name, v);
                            }
                        }

                        }
                        finally
                        {
                            // The subkey is disposed even when a value fails partway through the
                            // key.
                            subKey.Dispose();
                        }
                    }
                    catch (Exception e)
                    {
                        Log.Write(MultiLang.TR.Translate("AQn2iw-104","Error writing data to mobile device registry"), e);
                        // The error is always logged; the dialog appears only for keys not marked
                        // important="false".
                        if (important)
                        {
                            MessageBox.Show(
                                String.Format(MultiLang.TR.Translate("AQn2jA-105","Error writing data to mobile device registry: {0}"),e.Message), this.Text);
                        }
                    }
                }

            }
            catch (Exception e)
            {
                // Reached for XML load errors, an invalid alternativeframework value, or failures
                // outside the per-key handling; nothing is logged on this path, only shown.
                MessageBox.Show(String.Format(MultiLang.TR.Translate("AQn2jQ-106","Error processing an additional configuration file: {0}"), e.Message), this.Text);
            }

        }

        /// <summary>
        /// Reads the shared config file in the startup folder for resource flags, then applies the
        /// server-path visibility.
        /// </summary>
        private void LoadCommonConfigXml()
        {
            try
            {
                string configPath = Path.Combine(Application.StartupPath, "ZalvaVik.exe.xml");
                if (File.Exists(configPath))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(configPath);

                    XmlAttribute installAttr = doc.DocumentElement.Attributes["installResources"];
                    // installResources is set to true whenever the file exists, whatever the
                    // attribute says.
                    installResources = true; //Всегда обновляем ресурсы!
                    // commonInstallResources is only ever set to true here, never cleared, so an
                    // earlier true value survives a file that lacks the attribute.
                    if (installAttr != null && string.Compare(installAttr.Value, "true", true) == 0)
                    {
                        commonInstallResources = true;
                    }
                }
                // Runs even when the config file is missing, using commonShowServerPath as set
                // elsewhere, since this method does not change it.
                ShowHideServerPath(commonShowServerPath);
            }
            catch (Exception e)
            {
                // The log is used only when it reports being initialized; otherwise the error is
                // dropped silently.
                if (Log.IsInitialized)
                {
                    Log.Write("LoadCommonConfigXml", e);
                }
            }
        }

        /// <summary>
        /// Applies the shared config from the startup folder first and then the one under
        /// localDbPath\Client Installer. Values written by the second file overwrite the same
        /// values written by the first. Either file may be missing, because SetupAddinConfigXml
        /// returns quietly for a missing path.
        /// </summary>
        private void SetupCommonConfigXml(RemoteDevice rapi, string remoteAppPath, string localDbPath, string remoteDbPath, ProcessForm form)
        {
            string xmlPath = Path.Combine(Application.StartupPath, "ZalvaVik.exe.xml");
            SetupAddinConfigXml(xmlPath, rapi, remoteAppPath, localDbPath, remoteDbPath, form);
            xmlPath = Path.Combine(localDbPath, @"Client Installer\ZalvaVik.exe.xml");
            SetupAddinConfigXml(xmlPath, rapi, remoteAppPath, localDbPath, remoteDbPath, form);
        }

        /// <summary>
        /// Convert a hexstring representing binary data to a byte array
        /// E.g. "32ff2034" -> byte[] { 0x32, 0xff, 0x20, 0x34 }
        /// </summary>
        private byte[] ConvertHexString(string hexString)
        {
            // Characters are paired in the order they appear and every non-alphanumeric character
            // is ignored. So "32 ff-20:34" gives {0x32, 0xff, 0x20, 0x34}, and "abc" gives {0xab}
            // with the odd trailing 'c' dropped.
            List<byte> res = new List<byte>();
            string byteString = "";
            foreach (char c in hexString)
            {

                // Use only legal hex characters to build hex number
                if (Char.IsDigit(c) || Char.IsLetter(c))
                {
                    // Letters beyond a-f are still collected, so a pair like "g1" makes Byte.Parse
                    // throw FormatException, which ends up in the caller's per-key catch.
                    byteString += c;

                    // Convert when 2 characters are read to prevent inclusion of whitespace in the data
                    if (byteString.Length == 2)
                    {
                        res.Add(Byte.Parse(byteString, System.Globalization.NumberStyles.HexNumber));
                        byteString = "";
                    }
                }
            }
            return res.ToArray();
        }

        /// <summary>
        /// Applies one config file like LoadConfigXml (file copying, then registry values with the
        /// same hive, type, placeholder and backquote rules) but leaves alternativeFramework
        /// untouched. Each message names the file it came from. Every error is caught inside, so
        /// callers never see an exception.
        /// </summary>
        private void SetupAddinConfigXml(string configPath, RemoteDevice rapi, string remoteAppPath, string localDbPath, string remoteDbPath, ProcessForm form)
        {
            try
            {
                // The existence check is inside the try, so a missing file simply returns;
                // SetupCommonConfigXml depends on this for its optional second file.
                if (!File.Exists(configPath)) return;

                XmlDocument doc = new XmlDocument();
                doc.Load(configPath);

                XmlElement baseNode = doc["config"];
                if (baseNode == null) return;
            
                try
                {
                    XmlElement filesNode = baseNode["files"];
                    if (filesNode != null)
                    {
                        CopyConfigFiles(filesNode, rapi, remoteAppPath, localDbPath, remoteDbPath, form);
                    }
                }
                catch (Exception e)
                {
                    Log.Write(String.Format(MultiLang.TR.Translate("AQn2qQ-108", "Error copying additional files from {0}"), configPath), e);
                    MessageBox.Show(
                        String.Format(MultiLang.TR.Translate("AQn2qw-109", "Error copying additional files from {0}: {1}"), configPath, e.Message), this.Text);
                }

                XmlElement regNode = baseNode["registry"];
                if (regNode == null) return;
                
                // The device install path is read once per file and used for every {%INSTALL
                // ROOT%} placeholder in it.
                string netRuntimeNew = GetRemoteAppPath(rapi);

                foreach (XmlElement keyNode in regNode.ChildNodes)
                {
                    bool important = true;
                    try
                    {
                        XmlAttribute keyAttr = keyNode.Attributes["key"];
                        if (keyAttr == null) continue;

                        string fullKey = keyAttr.Value;
                        int sepIndex = fullKey.IndexOf('\\');
                        string hive, key;
                        if (sepIndex == -1)
                        {
                            hive = fullKey;
                            key = "";
                        }
                        else
                        {
                            hive = fullKey.Substring(0, sepIndex);
                            key = fullKey.Substring(sepIndex + 1);
                        }
                        
                        XmlAttribute importantAttr = keyNode.Attributes["important"];
                        if (importantAttr != null && importantAttr.Value != null && importantAttr.Value.ToLower() == "false") important = false;

                        RemoteDevice.DeviceRegistryKey hiveKey = null;
                        if (hive == "HKEY_CLASSES_ROOT")
                        {
                            hiveKey = rapi.DeviceRegistryClassesRoot;
                        }
                        else if (hive == "HKEY_CURRENT_USER")
                        {
                            hiveKey = rapi.DeviceRegistryCurrentUser;
                        }
                        else if (hive == "HKEY_LOCAL_MACHINE")
                        {
                            hiveKey = rapi.DeviceRegistryLocalMachine;
                        }
                        else if (hive == "HKEY_USERS")
                        {
                            hiveKey = rapi.DeviceRegistryUsers;
                        }
                        else
                        {
                            throw new ApplicationException(String.Format(MultiLang.TR.Translate("AQnrOA-42","Unknown registry hive: '{0}'."), hive));
                        }

                        // Unlike LoadConfigXml, an exception from CreateSubKey is not caught here;
                        // it reaches the per-key catch with its own message instead of the "Failed
                        // to create a registry key" one.
                        RemoteDevice.DeviceRegistryKey subKey = hiveKey.CreateSubKey(key);
                        if (subKey == null)
                        {
                            throw new ApplicationException(String.Format(MultiLang.TR.Translate("AQn2eg-101", "Failed to create a registry key: '{0}'."), fullKey));
                        }

                        try
                        {
                        foreach (XmlElement valueNode in keyNode.ChildNodes)
                        {
                            XmlAttribute nameAttr = valueNode.Attributes["name"];
                            XmlAttribute valueAttr = valueNode.Attributes["value"];
                            if (nameAttr == null) throw new ApplicationException(MultiLang.TR.Translate("AQn2gw-102", "No 'name’ attribute.")); ;
                            if (valueAttr == null) throw new ApplicationException(MultiLang.TR.Translate("AQn2hA-103", "No 'value’ attribute.")); ;
                            
                            string name = nameAttr.Value;
                            string value = valueAttr.Value;

                            Type t = null;
                            XmlAttribute typeAttr = valueNode.Attributes["type"];
                            object v = null;
                            if (typeAttr != null && String.Compare(typeAttr.Value, "hexstring", true) == 0)
                            {
                                v = ConvertHexString(value);
                            }
                            else
                            {
                                if (typeAttr != null)
                                {
                                    t = Type.GetType(typeAttr.Value, false, true);
                                }

                                if (t == null)
                                {
                                    t = typeof(string);
                                }

                                v = Convert.ChangeType(value, t);
                            }
                            
                            Encoding encode = Encoding.GetEncoding("UTF-16");
                            
                            if (v is string)
                            {
                                string resultString = v as string;
                                if (netRuntimeNew != null && netRuntimeNew != string.Empty)
                                {
                                    resultString = resultString.Replace("{%INSTALL ROOT%}", netRuntimeNew);
                                }
                                if (resultString.IndexOf("`") > -1)
                                {
                                    string[] resultStrings = resultString.Split('`');
                                    subKey.SetValue(name, resultStrings);
                                }
                                else
                                {
                                    subKey.SetValue(name, resultString);
                                }
                            }
                            else if (v is int)
                            {
                                subKey.SetValue(name, (int)v);
                            }
                            else
                            {
                                subKey.SetValue(name, v);
                            }
                        }

                        }
                        finally
                        {
                            subKey.Dispose();
                        }
                    }
                    catch (Exception e)
                    {
                        // The same formatted text, including the file path and error message, goes
                        // to the log and, for important keys, to the dialog.
                        Log.Write(String.Format(MultiLang.TR.Translate("AQn3JQ-110", "Error writing data to mobile device registry from {0}: {1}"), configPath, e.Message), e);
                        if (important)
                        {
                            MessageBox.Show(String.Format(MultiLang.TR.Translate("AQn3JQ-110", "Error writing data to mobile device registry from {0}: {1}"), configPath, e.Message), this.Text);
                        }
                    }
                }

            }
            catch (Exception e)
            {
                // Covers XML load errors and other failures outside the per-key handling; only a
                // dialog is shown, and nothing is logged.
                MessageBox.Show(String.Format(MultiLang.TR.Translate("AQn3LA-111", "Error processing additional configuration file {0}: {1}"), configPath, e.Message), this.Text);
            }

        }

        /// <summary>
        /// Sets the Visible state of both the advanced server properties panel and the server
        /// config box to the value of show.
        /// </summary>
        private void ShowHideServerPath(bool show)
        {
            if (!show)
            {
                this.advServerPropsPanel.Visible = false;
                this.serverConfigBox.Visible = false;
            }
            else
            {
                this.advServerPropsPanel.Visible = true;
                this.serverConfigBox.Visible = true;
            }
        }
    }
}
