/*
 * Collects a snapshot of the host machine for the statistics pipeline. GetData is an iterator that
 * yields one DictionaryData record per fact, in a fixed order: OS from Environment, CPU and OS
 * details from WMI, physical memory, installed .NET Framework versions from the registry, two
 * timestamps, then one Drive record per ready drive. Each record is keyed by an IDField on Name
 * and carries its content under Value. The WMI, registry and drive collectors swallow every
 * exception, so a failed query yields a record with no value or with partial text rather than
 * ending the enumeration. Send hands a new instance to the Statistic singleton.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Management;
using System.Runtime.InteropServices;
using System.Text;
using System.Web.Compilation;
using Alnotor.Infrastructure.Statistics;
using Alnotor.Infrastructure.Statistics.Event;
using Alnotor.Infrastructure.Statistics.Storage;
using Microsoft.Win32;

namespace Alnotor.ZalvaVik.ManagerService.Statistic
{
    public class ComputerInfoEvent : IAggregateEvent
    {
        public bool Important
        {
            get { return false; }
        }

        public string Name
        {
            get { return "ComputerInfoEvent"; }
        }

        /// <summary>
        /// Nothing is collected until the sequence is enumerated. Each collector runs only when its
        /// record is requested, so a consumer that stops early skips the later queries.
        /// </summary>
        public IEnumerable<IData> GetData()
        {
            yield return GetOSEnvironment();
            yield return GetProcessorInfo();
            yield return GetComputerInfo();
            yield return GetTotalMemory();
            yield return GetFrameworkInstalledVersions();
            yield return GetLastStartDate();
            yield return GetCreateDate();

            // Drive records are built only after the seven fixed records have been yielded. Each
            // drive key, such as C:\ followed by the size suffix, becomes the Id of its record.
            var driveInfo = GetDriveInfo();
            foreach (var driveValue in driveInfo)
            {
                DictionaryData dataDrive = new DictionaryData("Drive", true);
                dataDrive.Id = new IDField("Name", driveValue.Key);
                dataDrive.Add("Value", driveValue.Value);
                yield return dataDrive;
            }

        }

        private Dictionary<string, object> GetDriveInfo()
        {
            var drives = new Dictionary<string, object>();
            try
            {
                // An exception on any drive leaves the loop, so the dictionary holds only the
                // drives added before it. Drives that are not ready are skipped because their
                // sizes cannot be read.
                foreach (var driveInfo in DriveInfo.GetDrives())
                {
                    if (driveInfo.IsReady)
                    {
                        // The value reads free over total in megabytes with two decimals, e.g.
                        // 10485760000 free and 52428800000 total bytes give 10000.00/50000.00.
                        // ToString uses the current culture, so the decimal separator follows the
                        // machine's locale.
                        drives.Add(driveInfo.Name + "(MB Avaliable/Total)",
                            PerformanceInfoEvent.ConvertBytesToMegabytes(driveInfo.AvailableFreeSpace).ToString("0.00")
                            + "/"
                            + PerformanceInfoEvent.ConvertBytesToMegabytes(driveInfo.TotalSize).ToString("0.00"));
                    }
                }
            }
            catch
            {
            }
            return drives;
        }

        private IData GetLastStartDate()
        {
            var dataEvent = new DictionaryData("ComputerInfo", true) { Id = new IDField("Name", "LastStartDate") };
            // The "o" format is the round-trip ISO 8601 form. DateTime.Now is local, so the text
            // includes the UTC offset. Both date records are stamped at enumeration time, not when
            // the event is created.
            dataEvent.Add("Value", DateTime.Now.ToString("o"));
            return dataEvent;
        }
        private IData GetCreateDate()
        {
            // Holds the same kind of value as LastStartDate; the two differ in Id and in the
            // constructor flag, which is false here.
            var dataEvent = new DictionaryData("ComputerInfo", false) { Id = new IDField("Name", "CreateDate") };
            dataEvent.Add("Value", DateTime.Now.ToString("o"));
            return dataEvent;
        }
        private IData GetTotalMemory()
        {
            var dataEvent = new DictionaryData("ComputerInfo", true);
            dataEvent.Id = new IDField("Name", "TotalMemory");
            try
            {
                using (var ramData = new ManagementObjectSearcher("select * from Win32_ComputerSystem"))
                {
                    // The using also disposes the result collection, and its body is the foreach
                    // that follows.
                    using (ManagementObjectCollection results = ramData.Get())
                    foreach (ManagementObject moram in results)
                    {
                        double ram = Convert.ToDouble(moram.Properties["TotalPhysicalMemory"].Value);
                        // 1048576 is 1024 * 1024, so 8589934592 bytes become 8192 MB, rounded to
                        // whole megabytes.
                        string ramMB = Convert.ToString(Math.Round(ram / 1048576, 0)) + " MB";
                        dataEvent.Add("Value", ramMB);
                    }
                }
            }
            catch
            {
            }
            return dataEvent;
        }

        private IData GetComputerInfo()
        {
            var dataEvent = new DictionaryData("ComputerInfo", true);
            dataEvent.Id = new IDField("Name", "OS(WMI)");
            try
            {
                using (var searcher = new ManagementObjectSearcher("select * from Win32_OperatingSystem"))
                {
                    // servicePack gathers one line per reported field for each OS instance,
                    // leaving out fields that are null. If the query returns nothing, an empty
                    // string is still added as the value.
                    string servicePack = "";

                    using (ManagementObjectCollection results = searcher.Get())
                    foreach (ManagementObject managementObject in results)
                    {
                        if (managementObject["Caption"] != null)
                        {
                            servicePack += "Operating System Name: " + managementObject["Caption"] + "\n";
                        }

                        if (managementObject["OSArchitecture"] != null)
                        {
                            servicePack += "Operating System Architecture: " + managementObject["OSArchitecture"] + "\n";
                        }

                        if (managementObject["CSDVersion"] != null)
                        {
                            servicePack += "Operating System Service Pack: " + managementObject["CSDVersion"] + "\n";
                        }
                    }
                    dataEvent.Add("Value", servicePack);
                }
            }
            catch
            {
            }
            return dataEvent;
        }

        private IData GetProcessorInfo()
        {
            var dataEvent = new DictionaryData("ComputerInfo", true) { Id = new IDField("Name", "CPU") };
            try
            {
                using (var searcher = new ManagementObjectSearcher("select * from Win32_Processor"))
                {
                    string servicePack = "";

                    // cpuId numbers processors from 1 in the order they are returned, so two
                    // processors give "CPU1: name\nCPU2: name\n". A null Name throws, the catch
                    // returns the record with no value, and the CPU lines built so far are lost.
                    int cpuId = 1;
                    using (ManagementObjectCollection results = searcher.Get())
                    foreach (ManagementObject managementObject in results)
                    {
                        servicePack = servicePack + "CPU" + cpuId++ + ": ";
                        servicePack += managementObject["Name"].ToString();
                        servicePack += "\n";
                    }

                    dataEvent.Add("Value", servicePack);
                }
            }
            catch
            {
            }
            return dataEvent;
        }

        public static bool Is64Bit()
        {
            // IntPtr.Size reflects the current process, so a 32-bit process on a 64-bit OS reports
            // false.
            if (IntPtr.Size == 8)
                return true;
            else return false;
        }

        private IData GetOSEnvironment()
        {
            var data = new DictionaryData("ComputerInfo", true) { Id = new IDField("Name", "OS(Environment)") };
            StringBuilder sb = new StringBuilder(string.Empty);
            sb.AppendFormat("Operation System:  {0}", Environment.OSVersion);
            sb.Append("\n");
            sb.AppendFormat("Framework:  {0}", Environment.Version);
            sb.Append("\n");
            sb.AppendFormat("ProcessorCount {0}", Environment.ProcessorCount);
            sb.Append("\n");
            sb.AppendFormat("Is64BitProcess {0}", Is64Bit());
            // The StringBuilder itself is stored as the value, not a string built from it. Unlike
            // the WMI and registry collectors this one has no try block, so an exception here ends
            // the enumeration of GetData.
            data.Add("Value", sb);
            return data;
        }

        private IData GetFrameworkInstalledVersions()
        {
            var dictionary = new DictionaryData("ComputerInfo", true);
            dictionary.Id = new IDField("Name", "Frameworks");
            StringBuilder sb = new StringBuilder(string.Empty);
            try
            {
                // An empty machine name opens HKEY_LOCAL_MACHINE on the local machine. If the NDP
                // key is missing, OpenSubKey returns null, and the resulting
                // NullReferenceException is caught, leaving an empty value.
                using (RegistryKey baseKey = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, ""))
                using (RegistryKey key = baseKey.OpenSubKey("SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\"))
                {
                    foreach (var keyName in key.GetSubKeyNames())
                    {
                        if (keyName.StartsWith("v"))
                        {
                            using (RegistryKey currentKey = key.OpenSubKey(keyName))
                            {
                            // GetValue returns the default "" when a value is missing, and
                            // ToString turns a DWORD Install of 1 into "1". A Version that is not
                            // a string fails the cast and ends the scan, keeping the lines
                            // gathered so far.
                            string name = (string)currentKey.GetValue("Version", "");
                            string sp = currentKey.GetValue("SP", "").ToString();
                            string install = currentKey.GetValue("Install", "").ToString();
                            // With Version 3.5.30729 and no Install value the line is "v3.5
                            // 3.5.30729". With Install 1 and SP 1 it is "v3.5  3.5.30729  SP1".
                            // With Install 1 and no SP, nothing is written at this level.
                            if (install == "" && name != "")
                            {
                                sb.AppendLine(keyName + "  " + name);
                            }
                            else if (sp != "" && install == "1")
                            {
                                sb.AppendLine(keyName + "  " + name + "  SP" + sp);
                            }

                            // A version key without its own Version value has its subkeys scanned
                            // instead, and the subkey lines written with Install 1 also name the
                            // subkey.
                            if (name == "")
                            {
                                foreach (string subKeyName in currentKey.GetSubKeyNames())
                                {
                                    using (RegistryKey subKey = currentKey.OpenSubKey(subKeyName))
                                    {
                                    // sp is refreshed only when the subkey has a Version.
                                    // Otherwise it keeps the value from the parent key or from the
                                    // previous subkey.
                                    name = (string)subKey.GetValue("Version", "");
                                    if (name != "")
                                        sp = subKey.GetValue("SP", "").ToString();
                                    install = subKey.GetValue("Install", "").ToString();
                                    // With no Install value, the line gives keyName and version
                                    // without the subkey name. Install 1 adds the subkey name,
                                    // plus the service pack when sp is set. Any other Install
                                    // value writes nothing.
                                    if (install == "")
                                        sb.AppendLine(keyName + "  " + name);
                                    else if (sp != "" && install == "1")
                                    {
                                        sb.AppendLine(keyName + "  " + subKeyName + "  " + name + "  SP" + sp);
                                    }
                                    else if (install == "1")
                                    {
                                        sb.AppendLine(keyName + "  " + subKeyName + "  " + name);
                                    }
                                    }
                                }
                            }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            // After a caught exception, the value still holds every line appended before it.
            dictionary.Add("Value", sb);
            return dictionary;
        }

        /// <summary>
        /// Each call creates a new instance, and its data is gathered only when the statistics code
        /// enumerates GetData.
        /// </summary>
        public static void Send()
        {
            Alnotor.Infrastructure.Statistics.Statistic.Instance.SendEvent(new ComputerInfoEvent());
        }

        /// <summary>
        /// Merging with another event returns this instance unchanged, and the argument is
        /// discarded.
        /// </summary>
        public IAggregateEvent Aggregate(IAggregateEvent data)
        {
            return this;
        }
    }
}
