/*
 * Gathers a snapshot of the host machine and hands it to the statistics pipeline as a sequence of
 * IData records. The snapshot covers OS details from Environment and WMI, processor names,
 * physical memory, .NET Framework versions from the registry, two timestamps and, optionally,
 * per-drive space. GetData is a lazy iterator, so each query runs only while the consumer
 * enumerates, in the fixed order it lists. Each helper builds one record keyed by a Name field and
 * swallows its own exceptions, so a failing source still yields its record, often without a Value.
 * The static Send methods build the event and pass it to Statistic.Instance.SendEvent.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Alnotor.Infrastructure.Statistics.Event
{
    public class ComputerInfoEvent : IAggregateEvent
    {
        /// <summary>
        /// Decides whether GetData also emits one Drive record per ready drive; the parameterless
        /// constructor leaves it on.
        /// </summary>
        private bool _withDriveInfo = true;
        public ComputerInfoEvent()
        {
        }

        public ComputerInfoEvent(bool withDriveInfo)
        {
            _withDriveInfo = withDriveInfo;
        }

        public bool Important => false;

        /// <summary>
        /// The incoming event is ignored, so combining two computer-info events keeps the one
        /// Aggregate is called on.
        /// </summary>
        public IAggregateEvent Aggregate(IAggregateEvent data)
        {
            return this;
        }

        public IEnumerable<Storage.IData> GetData()
        {
            yield return GetOSEnvironment();
            yield return GetProcessorInfo();
            yield return GetComputerInfo();
            yield return GetTotalMemory();
            yield return GetFrameworkInstalledVersions();
            yield return GetLastStartDate();
            yield return GetCreateDate();

            // Drive records come last and only when enabled. Each dictionary entry becomes its own
            // record in the Drive table, keyed by the drive label string and carrying the
            // free/total text as its Value.
            if (_withDriveInfo)
            {
                Dictionary<string, object> dict = GetDriveInfo();
                foreach (var kvp in dict)
                {
                    var data = new Storage.DictionaryData("Drive", true);
                    data.Id = new Storage.IDField("Name", kvp.Key);
                    data.Add("Value", kvp.Value);
                    yield return data;
                }
            }
        }

        /// <summary>
        /// Adds one entry per drive whose IsReady is true. For example, drive C:\ with 1610612736
        /// bytes free of 4294967296 gets the key "C:\(MB Avaliable/Total)" and the value
        /// "1536.00/4096.00". An exception ends the scan and returns the entries collected so far.
        /// </summary>
        private Dictionary<string, object> GetDriveInfo()
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            try
            {
                System.IO.DriveInfo[] allDrives = System.IO.DriveInfo.GetDrives();
                foreach (System.IO.DriveInfo drive in allDrives)
                {
                    if (drive.IsReady)
                    {
                        dict.Add(
                            drive.Name + "(MB Avaliable/Total)",
                            PerformanceInfoEvent.ConvertBytesToMegabytes(drive.AvailableFreeSpace).ToString("0.00") + "/" +
                            PerformanceInfoEvent.ConvertBytesToMegabytes(drive.TotalSize).ToString("0.00")
                        );
                    }
                }
            }
            catch
            {
            }
            return dict;
        }

        /// <summary>
        /// Stamps the current local time in round-trip ("o") format, so the value changes on every
        /// enumeration.
        /// </summary>
        private Storage.IData GetLastStartDate()
        {
            var data = new Storage.DictionaryData("ComputerInfo", true) { Id = new Storage.IDField("Name", "LastStartDate") };
            data.Add("Value", DateTime.Now.ToString("o"));
            return data;
        }

        /// <summary>
        /// Carries the same kind of timestamp as LastStartDate, but it is the only record here
        /// built with false as the second DictionaryData argument.
        /// </summary>
        private Storage.IData GetCreateDate()
        {
            var data = new Storage.DictionaryData("ComputerInfo", false) { Id = new Storage.IDField("Name", "CreateDate") };
            data.Add("Value", DateTime.Now.ToString("o"));
            return data;
        }

        /// <summary>
        /// Converts TotalPhysicalMemory from WMI Win32_ComputerSystem to whole megabytes:
        /// 8589934592 / 1048576 = 8192 gives "8192 MB". A WMI failure leaves the record without a
        /// Value.
        /// </summary>
        private Storage.IData GetTotalMemory()
        {
            Storage.DictionaryData data = new Storage.DictionaryData("ComputerInfo", true);
            data.Id = new Storage.IDField("Name", "TotalMemory");
            try
            {
                using (System.Management.ManagementObjectSearcher manObj = new System.Management.ManagementObjectSearcher("select * from Win32_ComputerSystem"))
                {
                    using (System.Management.ManagementObjectCollection results = manObj.Get())
                    foreach (System.Management.ManagementObject managObj in results)
                    {
                        string res = "" + Convert.ToString(Math.Round(Convert.ToDouble(managObj.Properties["TotalPhysicalMemory"].Value) / 1048576.0, 0)) + " MB";
                        data.Add("Value", res);
                    }
                }
            }
            catch
            {
            }
            return data;
        }

        /// <summary>
        /// Joins Caption, OSArchitecture and CSDVersion of each Win32_OperatingSystem instance as
        /// "label: value" lines and skips null properties. Value is added after the loop, so any
        /// exception leaves it out, while an empty result still adds an empty string.
        /// </summary>
        private Storage.IData GetComputerInfo()
        {
            Storage.DictionaryData data = new Storage.DictionaryData("ComputerInfo", true);
            data.Id = new Storage.IDField("Name", "OS(WMI)");
            try
            {
                using (System.Management.ManagementObjectSearcher OS = new System.Management.ManagementObjectSearcher("select * from Win32_OperatingSystem"))
                {
                    string res = "";
                    using (System.Management.ManagementObjectCollection results = OS.Get())
                    foreach (System.Management.ManagementObject managObj in results)
                    {
                        if (managObj["Caption"] != null)
                        {
                            res += "Operating System Name: " + managObj["Caption"].ToString() + "\n";
                        }
                        if (managObj["OSArchitecture"] != null)
                        {
                            res += "Operating System Architecture: " + managObj["OSArchitecture"].ToString() + "\n";
                        }
                        if (managObj["CSDVersion"] != null)
                        {
                            res += "Operating System Service Pack: " + managObj["CSDVersion"].ToString() + "\n";
                        }
                    }
                    data.Add("Value", res);
                }
            }
            catch
            {
            }
            return data;
        }
        private Storage.IData GetProcessorInfo()
        {
            Storage.DictionaryData data = new Storage.DictionaryData("ComputerInfo", true);
            data.Id = new Storage.IDField("Name", "CPU");

            try
            {
                using (System.Management.ManagementObjectSearcher procObj = new System.Management.ManagementObjectSearcher("select * from Win32_Processor"))
                {
                    string res = "";
                    // Numbers processors from 1, giving lines such as "CPU1: <name>". A null Name
                    // throws, and the catch then leaves the record without a Value.
                    int count = 1;
                    using (System.Management.ManagementObjectCollection results = procObj.Get())
                    foreach (System.Management.ManagementObject prop in results)
                    {
                        res += "CPU" + (count++) + ": ";
                        res += prop["Name"].ToString();

                        res += "\n";
                    }
                    data.Add("Value", res);
                }
            }
            catch
            {
            }
            return data;
        }

        /// <summary>
        /// Returns true when pointers are 8 bytes, i.e. the current process runs as 64-bit,
        /// whatever the OS bitness.
        /// </summary>
        public static bool Is64Bit()
        {
            if (IntPtr.Size == 8  )
            {
                return true;
            }
            else
            {
                return false;
            }
        }

      

        /// <summary>
        /// Writes four lines from Environment: OS version, runtime version, logical processor count
        /// and process bitness. The StringBuilder itself, not its string, is stored as the Value.
        /// </summary>
        private Storage.IData GetOSEnvironment()
        {
            Storage.DictionaryData data = new Storage.DictionaryData("ComputerInfo", true);
            data.Id = new Storage.IDField("Name", "OS(Environment)");
            System.Text.StringBuilder builder = new StringBuilder(string.Empty);
            try
            {
                builder.AppendFormat("Operation System:  {0}", Environment.OSVersion);
                builder.Append("\n");
                builder.AppendFormat("Framework:  {0}", Environment.Version);
                builder.Append("\n");
                builder.AppendFormat("ProcessorCount {0}", Environment.ProcessorCount);
                builder.Append("\n");
                builder.AppendFormat("Is64BitProcess {0}", Is64Bit());
                data.Add("Value", builder);
            }
            catch
            {
            }
            return data;
        }

        /// <summary>
        /// Walks HKLM\SOFTWARE\Microsoft\NET Framework Setup\NDP and writes one line per framework
        /// entry. Value is added outside the try, so it is always present and holds whatever lines
        /// were appended before any failure.
        /// </summary>
        private Storage.IData GetFrameworkInstalledVersions()
        {
            Storage.DictionaryData data = new Storage.DictionaryData("ComputerInfo", true);
            data.Id = new Storage.IDField("Name", "Frameworks");
            System.Text.StringBuilder builder = new StringBuilder(string.Empty);
            try
            {
                using (var baseKey = Microsoft.Win32.RegistryKey.OpenRemoteBaseKey(Microsoft.Win32.RegistryHive.LocalMachine,""))
                using (var rk = baseKey.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\"))
                {
                    if (rk != null)
                    {
                        foreach (string versionKeyName in rk.GetSubKeyNames())
                        {
                            // Only subkeys whose names start with "v" are treated as version keys;
                            // the rest are skipped.
                            if (versionKeyName.StartsWith("v"))
                            {
                                using (Microsoft.Win32.RegistryKey versionKey = rk.OpenSubKey(versionKeyName))
                                {
                                string name = (string)versionKey.GetValue("Version", "");
                                string sp = versionKey.GetValue("SP", "").ToString();
                                string install = versionKey.GetValue("Install", "").ToString();
                                // A key with its own Version and no Install value is listed bare.
                                // One with Install=1 and an SP value gets a suffix, e.g. SP value
                                // 1 gives "v3.5  <version>  SP1".
                                if (install == "" && name != "")
                                {
                                    builder.AppendLine(versionKeyName + "  " + name);
                                }
                                else if (sp != "" && install == "1")
                                {
                                    builder.AppendLine(versionKeyName + "  " + name + "  SP" + sp);
                                }

                                // A key that carries its own Version is complete; only keys
                                // without one have their subkeys searched.
                                if (name != "")
                                    continue;
                                foreach (string subKeyName in versionKey.GetSubKeyNames())
                                {
                                    using (Microsoft.Win32.RegistryKey subKey = versionKey.OpenSubKey(subKeyName))
                                    {
                                    name = (string)subKey.GetValue("Version", "");
                                    if (name != "")
                                    {
                                        // SP is re-read only when the subkey has a Version, so
                                        // otherwise the SP of the parent or of the previous subkey
                                        // carries over.
                                        sp = subKey.GetValue("SP", "").ToString();
                                    }
                                    install = subKey.GetValue("Install", "").ToString();
                                    // Without Install, the line omits the subkey name. With
                                    // Install=1 it reads key, subkey, version, plus SP when
                                    // present, e.g. subkey Full with SP 0 gives "v4  Full
                                    // <version>  SP0". Any other Install value writes nothing.
                                    if (install == "")
                                    {
                                        builder.AppendLine(versionKeyName + "  " + name);
                                    }
                                    else
                                    {
                                        if (sp != "" && install == "1")
                                        {
                                            builder.AppendLine(versionKeyName + "  " + subKeyName + "  " + name + "  SP" + sp);
                                        }
                                        else if (install == "1")
                                        {
                                            builder.AppendLine(versionKeyName + "  " + subKeyName + "  " + name);
                                        }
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
            data.Add("Value", builder);
            return data;
        }


        /// <summary>
        /// Sends the full snapshot, including drive records.
        /// </summary>
        public static void Send()
        {
            var evnt = new ComputerInfoEvent(true);

            Statistic.Instance.SendEvent(evnt);
        }

        /// <summary>
        /// Sends the same snapshot without the drive records.
        /// </summary>
        public static void SendOnlyComputerInfo()
        {
            var evnt = new ComputerInfoEvent(false);

            Statistic.Instance.SendEvent(evnt);
        }

        /// <inheritdoc />
        public string Name => "ComputerInfoEvent";
    }
}
