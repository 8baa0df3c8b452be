/*
 * Reports whether devices are present through two lazily evaluated TriggeredBoolean flags. The DOS
 * flag is always true. The ZalvaVik flag comes from lookForZalvaVik, which tries an Android device
 * first, then a connectable terminal, then a removable disk, and reports presence only when a
 * connection succeeds.
 */
using Alnotor.Mivanix.PassthroughDriver.Interfaces;
using System;
using System.Devices;
using Alnotor.Warehouse;
using MultiLang;
using System.Management;
using System.Windows.Forms;

namespace Alnotor.Mivanix.PassthroughDriver
{
    /// <summary>
    /// Answers whether devices are attached. The ZalvaVik answer is cached until the USB hub
    /// count changes.
    /// </summary>
    class DevicesManager
    {
        public TriggeredBoolean gotZalvaVikDevice;
        public TriggeredBoolean gotDOSDevice;

        private IDirectDeviceAsseccor parent;

        public DevicesManager(IDirectDeviceAsseccor deviceAccessor)
        {
            Log.Write("DeviceseManager");
            this.parent = deviceAccessor;

            // checkDevicesNumber runs on every read of Value, so each read queries WMI. A change
            // in hub count forces a new lookForZalvaVik.
            gotZalvaVikDevice = new TriggeredBoolean(lookForZalvaVik, false, checkDevicesNumber);
            // Has no reset indicator, so lookForDosDevice runs once and its true answer stays
            // cached.
            gotDOSDevice = new TriggeredBoolean(lookForDosDevice);
        }

        /// <summary>
        /// Static, so the last hub count is shared by every DevicesManager; it starts at 0, so the
        /// first count above 0 reports a change. Example: 3 hubs and then 4 returns true and stores
        /// 4; a second read of 4 returns false.
        /// </summary>
        static int nDevcies;
        bool checkDevicesNumber()
        {
            try
            {
                using (var s = new ManagementObjectSearcher("Select * From Win32_USBHub"))
                using (var results = s.Get())
                {
                    var res = nDevcies != results.Count;
                    nDevcies = results.Count;
                    if (res)
                        Log.Write(TR.Translate("AWXmAQ-53", "USB Devices number changed; looking fo ZalvaVik device"));
                    return res;
                }
            }
            catch (NotImplementedException)
            {
                // No WMI on this system (Mono): the hub count is unknown, the cached answer stands.
                return false;
            }
        }

        bool lookForDosDevice()
        {
            return true;
        }

        /// <summary>
        /// Any exception, including a connection that still fails after its retries, is logged and
        /// yields false instead of propagating.
        /// </summary>
        bool lookForZalvaVik()
        {
            try
            {
                Log.Write(TR.Translate("AWXl_g-52", "getting Zalvavik presence"));
                ITerminal device = null;

                AndroidDevice ad = new AndroidDevice();
                // An Android device without ZalvaVik throws, giving false; the other
                // transports are not tried.
                if (ad.IsAndroidDeviceConnected())
                {
                    device = ad;
                    // The connect and disconnect come before the ZalvaVik check; the Android
                    // branch returns or throws here and never reaches the shared check at the end.
                    device.Connect();
                    if (device.Connected)
                        device.Disconnect();
                    
                    if (ad.DeviceWithZalvaVikConnected())
                        return true;
                    else
                        throw new Exception(TR.Translate("AWXmBA-54", "На подключенном терминале не установлен ZalvaVik"));
                }

                if (Terminal.CanConnect()) //если нету ни МС.Сервера, ни вмдк, то и терминал не подключить
                {
                    // needRetry decides whether connect failures are retried; without it the first
                    // failure throws.
                    var needRetry = DeviceExchanger.CheckWmdc();
                    device =  new Terminal();
                    // n counts failures, and the throw happens when a failure finds n already at
                    // 11, so there are at most 12 attempts and 11 one-second sleeps.
                    int n = 0;
                    while (true)
                    {
                        try
                        {
                            device.Connect();
                            break;
                        }
                        catch
                        {
                            if (!needRetry || n > 10)
                                throw;
                            else
                            {
                                n++;
                                System.Threading.Thread.Sleep(1000);
                            }
                        }
                    }
                }
                else if (RemovableDisk.DiskWithZalvaVikConnected(true))
                {
                    // Reached only when Terminal.CanConnect is false and a disk with ZalvaVik is
                    // reported.
                    device = new RemovableDisk();
                    device.Connect();
                }

                // A device counts as present only if it ended up connected, and it is disconnected
                // before the method returns.
                if (device != null && device.Connected)
                {
                    device.Disconnect();
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                Log.Write(TR.Translate("AWXmBg-55", "Error getting Zalvavik presence"));
                Log.Write(ex);
            }
            Log.Write(TR.Translate("AWXmCA-56", "NO ZalvaVik"));
            return false;
        }

        bool lookForZalvaVik1()
        {
            RemoteDeviceManager dm = null;
            bool result = false;
            try
            {
                dm = RemoteDeviceManager.Dflt;
                result = dm.Devices.FirstConnectedDevice != null;
                dm.Dispose();
                dm = null;
            }
            catch (Exception ex)
            {
                Log.Write(String.Format("{0}: {1}", ex.GetType(), ex.Message));
            }
            finally
            {
                if (dm != null)
                    dm.Dispose();
            }

            if (!result)
            {
                AndroidDevice ad = new AndroidDevice();
                if (ad.IsAndroidDeviceConnected())
                    result = true;
            }

            return result;
        }

    }
}
