// Stand-in for SharpAdbClient's AdbServer, AdbClient, Factories and DeviceData: the adb server and the Android
// devices it sees. No adb server or device can be had here: each device is a folder on this machine (see
// SimulatedDevice.cs), listed in the environment variable ADB_DEVICE (several separated by the path separator);
// with none listed, no device is attached. Shell commands and file transfers act on that folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace SharpAdbClient
{
    /// <summary>Starts the adb server.</summary>
    public interface IAdbServer
    {
        void StartServer(string adbPath, bool restartServerIfNewer);
    }

    /// <summary>
    /// The adb server. Starting it needs the adb program at the given path, as the real server does; here it
    /// then serves the folder devices of ADB_DEVICE in this process.
    /// </summary>
    public class AdbServer : IAdbServer
    {
        private static IAdbServer instance = new AdbServer();
        private bool started;

        public static IAdbServer Instance
        {
            get { return instance; }
            set { instance = value; }
        }

        public void StartServer(string adbPath, bool restartServerIfNewer)
        {
            if (started && !restartServerIfNewer)
                return;
            if (!File.Exists(adbPath))
                throw new FileNotFoundException("The adb program was not found.", adbPath);
            started = true;
        }
    }

    /// <summary>The adb client's calls.</summary>
    public interface IAdbClient
    {
        EndPoint EndPoint { get; }

        List<DeviceData> GetDevices();

        void ExecuteRemoteCommand(string command, DeviceData device, IShellOutputReceiver receiver);
    }

    /// <summary>Talks to the adb server: lists the devices and runs shell commands on them.</summary>
    public class AdbClient : IAdbClient
    {
        /// <summary>The port of the adb server.</summary>
        public const int AdbServerPort = 5037;

        private static IAdbClient instance;
        private readonly EndPoint endPoint;
        private readonly Func<EndPoint, IAdbSocket> adbSocketFactory;

        public AdbClient(EndPoint endPoint, Func<EndPoint, IAdbSocket> adbSocketFactory)
        {
            if (endPoint == null)
                throw new ArgumentNullException("endPoint");
            this.endPoint = endPoint;
            this.adbSocketFactory = adbSocketFactory;
        }

        /// <summary>The client that device commands use.</summary>
        public static IAdbClient Instance
        {
            get
            {
                if (instance == null)
                    instance = new AdbClient(new IPEndPoint(IPAddress.Loopback, AdbServerPort), Factories.AdbSocketFactory);
                return instance;
            }
            set { instance = value; }
        }

        /// <summary>The encoding of adb protocol strings.</summary>
        public static Encoding Encoding
        {
            get { return Encoding.GetEncoding("ISO-8859-1"); }
        }

        public EndPoint EndPoint
        {
            get { return endPoint; }
        }

        /// <summary>The attached devices: the folders of ADB_DEVICE that exist.</summary>
        public List<DeviceData> GetDevices()
        {
            return SimulatedDevice.Attached().Select(d => new DeviceData(d)).ToList();
        }

        /// <summary>Runs a shell command on the device and hands its output lines to the receiver.</summary>
        public void ExecuteRemoteCommand(string command, DeviceData device, IShellOutputReceiver receiver)
        {
            if (device == null)
                throw new ArgumentNullException("device");
            string output = device.Device.Shell(command);
            if (receiver != null)
            {
                using (var reader = new StringReader(output))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                        receiver.AddOutput(line);
                }
                receiver.Flush();
            }
        }
    }

    /// <summary>Factories of the library's sockets.</summary>
    public static class Factories
    {
        private static Func<EndPoint, IAdbSocket> adbSocketFactory = endPoint => new AdbSocket(endPoint);

        public static Func<EndPoint, IAdbSocket> AdbSocketFactory
        {
            get { return adbSocketFactory; }
            set { adbSocketFactory = value; }
        }
    }

    /// <summary>A device attached to the adb server.</summary>
    public class DeviceData
    {
        internal DeviceData(SimulatedDevice device)
        {
            Device = device;
        }

        internal SimulatedDevice Device { get; private set; }
    }
}
