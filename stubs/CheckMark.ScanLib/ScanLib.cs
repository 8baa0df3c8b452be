// Stand-in for the terminal's scanner library CheckMark.ScanLib.dll. Utils.LoadClassFromLib creates the terminal's
// classes "Scanner" and "TerminalInfo" (this machine plays the terminal, so the library file is not read).
// The scanner reads the label given to it with SimulatedScanner.Present(data, type): while it is enabled, a scan is
// pending (Scan/ScanWait) and the label's decoder is enabled with a length in its limits, it reports the label through
// OnScan and ScanWait. The terminal's serial number is this machine's id, its model the machine name; IMEI,
// organisation name, INN and KPP are the terminal's settings, read from the environment (CHECKMARK_IMEI,
// CHECKMARK_ORGNAME, CHECKMARK_INN, CHECKMARK_KPP).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace CheckMark.ScanLib
{
    public enum SCANTYPES
    {
        UPCA, UPCE, EAN8, EAN13, CODE39, CODE93, CODE128, GS1_128, I2OF5, CODABAR, MSI, PDF417, QRCODE, DATAMATRIX, AZTEC, GS1_DATABAR,
    }

    public enum barScanStatus
    {
        Disabled,
        Idle,
        Scanning,
    }

    public class ScanData
    {
        public ScanData(string text, SCANTYPES type)
        {
            Text = text;
            Type = type;
        }

        public string Text { get; private set; }
        public SCANTYPES Type { get; private set; }
    }

    public class ScanEventArgs : EventArgs
    {
        public ScanEventArgs(ScanData data)
        {
            Data = data;
        }

        public ScanData Data { get; private set; }
    }

    public interface iBarScan
    {
        void EnableDecoder(SCANTYPES type);
        void DisableDecoder(SCANTYPES type);
        void DisableAllDecoders();
        void SetMinLength(SCANTYPES type, uint length);
        void SetMaxLength(SCANTYPES type, uint length);
        void Enable();
        void Disable();
        void Scan();
        ScanData ScanWait(int timeout);
        void Stop();
        void Clear();
        barScanStatus Status { get; }
        bool IsEnabled { get; }
        bool IsScanPending { get; }
        event EventHandler<ScanEventArgs> OnScan;
    }

    public abstract class iTerminalInfo
    {
        public virtual string GetIMEI() { return null; }
        public virtual string GetSerialNumber() { return null; }
        public virtual string GetModel() { return null; }
        public virtual string GetOrgName() { return null; }
        public virtual string GetInn() { return null; }
        public virtual string GetKpp() { return null; }
    }

    public static class Utils
    {
        public static object LoadClassFromLib(string dllPath, string className)
        {
            switch (className)
            {
                case "Scanner": return new SimulatedScanner();
                case "TerminalInfo": return new SimulatedTerminalInfo();
            }
            throw new TypeLoadException(className + " is not in " + dllPath);
        }
    }

    internal class SimulatedTerminalInfo : iTerminalInfo
    {
        public override string GetIMEI() { return System.Environment.GetEnvironmentVariable("CHECKMARK_IMEI") ?? ""; }
        public override string GetSerialNumber() { return File.ReadAllText("/etc/machine-id").Trim().ToUpperInvariant(); }
        public override string GetModel() { return System.Environment.MachineName; }
        public override string GetOrgName() { return System.Environment.GetEnvironmentVariable("CHECKMARK_ORGNAME") ?? ""; }
        public override string GetInn() { return System.Environment.GetEnvironmentVariable("CHECKMARK_INN") ?? ""; }
        public override string GetKpp() { return System.Environment.GetEnvironmentVariable("CHECKMARK_KPP") ?? ""; }
    }

    public class SimulatedScanner : iBarScan, IDisposable
    {
        private static SimulatedScanner current;

        private readonly HashSet<SCANTYPES> decoders = new HashSet<SCANTYPES>((SCANTYPES[])Enum.GetValues(typeof(SCANTYPES)));
        private readonly Dictionary<SCANTYPES, uint> minLength = new Dictionary<SCANTYPES, uint>();
        private readonly Dictionary<SCANTYPES, uint> maxLength = new Dictionary<SCANTYPES, uint>();
        private readonly AutoResetEvent scanned = new AutoResetEvent(false);
        private bool enabled;
        private bool pending;
        private ScanData label;
        private ScanData last;

        public SimulatedScanner()
        {
            current = this;
        }

        public event EventHandler<ScanEventArgs> OnScan;

        public void EnableDecoder(SCANTYPES type) { lock (this) decoders.Add(type); }
        public void DisableDecoder(SCANTYPES type) { lock (this) decoders.Remove(type); }
        public void DisableAllDecoders() { lock (this) decoders.Clear(); }
        public void SetMinLength(SCANTYPES type, uint length) { lock (this) minLength[type] = length; }
        public void SetMaxLength(SCANTYPES type, uint length) { lock (this) maxLength[type] = length; }
        public void Enable() { enabled = true; }
        public void Disable() { enabled = false; pending = false; }

        public void Scan()
        {
            if (!enabled) throw new InvalidOperationException("scanner is disabled");
            lock (this) pending = true;
            Decode();
        }

        /// <summary>Scans and waits for the label; null after the timeout (ms).</summary>
        public ScanData ScanWait(int timeout)
        {
            scanned.Reset();
            Scan();
            if (!scanned.WaitOne(timeout)) return null;
            lock (this) return last;
        }

        public void Stop() { lock (this) pending = false; }
        public void Clear() { lock (this) { label = null; last = null; } }

        public barScanStatus Status
        {
            get { return !enabled ? barScanStatus.Disabled : pending ? barScanStatus.Scanning : barScanStatus.Idle; }
        }

        public bool IsEnabled { get { return enabled; } }
        public bool IsScanPending { get { return pending; } }

        /// <summary>Puts a label in front of the scanner.</summary>
        public static void Present(string data, SCANTYPES type)
        {
            SimulatedScanner scanner = current;
            if (scanner == null) throw new InvalidOperationException("no scanner");
            lock (scanner) scanner.label = new ScanData(data, type);
            scanner.Decode();
        }

        private void Decode()
        {
            ScanData data;
            lock (this)
            {
                if (!pending || label == null || !decoders.Contains(label.Type)) return;
                uint min, max;
                if (minLength.TryGetValue(label.Type, out min) && label.Text.Length < min) return;
                if (maxLength.TryGetValue(label.Type, out max) && label.Text.Length > max) return;
                data = last = label;
                label = null;
                pending = false;
            }
            scanned.Set();
            EventHandler<ScanEventArgs> handler = OnScan;
            if (handler != null) handler(this, new ScanEventArgs(data));
        }

        public void Dispose()
        {
            if (current == this) current = null;
        }
    }
}
