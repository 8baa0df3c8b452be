// Stand-in for SharpAdbClient's AdbSocket, IAdbSocket, ITcpSocket and SyncCommand: a connection to the adb
// server speaking its framing (hex-length strings, sync requests). The stand-in's own services reach the device
// folders directly (SimulatedDevice.cs), so they never open it; the socket connects on its first read or write.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace SharpAdbClient
{
    /// <summary>Sync protocol requests.</summary>
    public enum SyncCommand
    {
        LIST,
        RECV,
        SEND,
        STAT,
        DENT,
        FAIL,
        DATA,
        OKAY,
        DONE
    }

    /// <summary>A TCP connection.</summary>
    public interface ITcpSocket : IDisposable
    {
        void Connect(EndPoint endPoint);

        Stream GetStream();
    }

    /// <summary>A connection to the adb server.</summary>
    public interface IAdbSocket : IDisposable
    {
        void SendSyncRequest(SyncCommand command, string path);

        void SendSyncRequest(SyncCommand command, int length);

        bool Write(byte[] data);

        int Read(byte[] data);

        string ReadString();

        string ReadSyncString();

        void SendAdbRequest(string request);
    }

    /// <summary>A connection to the adb server.</summary>
    public class AdbSocket : IAdbSocket
    {
        private readonly ITcpSocket socket;
        private readonly EndPoint endPoint;
        private Stream stream;

        public AdbSocket(EndPoint endPoint)
            : this(new TcpSocket())
        {
            this.endPoint = endPoint;
        }

        public AdbSocket(ITcpSocket socket)
        {
            this.socket = socket;
        }

        private Stream Stream
        {
            get
            {
                if (stream == null)
                {
                    if (endPoint != null)
                        socket.Connect(endPoint);
                    stream = socket.GetStream();
                }
                return stream;
            }
        }

        /// <summary>Sends a sync request with a path: the request id, the path's length, the path.</summary>
        public virtual void SendSyncRequest(SyncCommand command, string path)
        {
            if (path == null)
                throw new ArgumentNullException("path");
            byte[] data = AdbClient.Encoding.GetBytes(path);
            SendSyncRequest(command, data.Length);
            Write(data);
        }

        /// <summary>Sends a sync request: the 4-letter id and a little-endian 32-bit length.</summary>
        public virtual void SendSyncRequest(SyncCommand command, int length)
        {
            byte[] data = new byte[8];
            Encoding.ASCII.GetBytes(command.ToString(), 0, 4, data, 0);
            data[4] = (byte)length;
            data[5] = (byte)(length >> 8);
            data[6] = (byte)(length >> 16);
            data[7] = (byte)(length >> 24);
            Write(data);
        }

        /// <summary>Writes the bytes; false when the connection fails.</summary>
        public virtual bool Write(byte[] data)
        {
            try
            {
                Stream.Write(data, 0, data.Length);
                Stream.Flush();
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        /// <summary>Reads until the buffer is full or the connection ends; the number of bytes read.</summary>
        public virtual int Read(byte[] data)
        {
            int total = 0;
            while (total < data.Length)
            {
                int count = Stream.Read(data, total, data.Length - total);
                if (count == 0)
                    break;
                total += count;
            }
            return total;
        }

        /// <summary>Reads a string prefixed by its length in 4 hex digits; null at the end of the connection.</summary>
        public virtual string ReadString()
        {
            byte[] reply = new byte[4];
            if (Read(reply) == 0)
                return null;
            int length = int.Parse(AdbClient.Encoding.GetString(reply), System.Globalization.NumberStyles.HexNumber);
            reply = new byte[length];
            Read(reply);
            return AdbClient.Encoding.GetString(reply);
        }

        /// <summary>Reads a string prefixed by its little-endian 32-bit length.</summary>
        public virtual string ReadSyncString()
        {
            byte[] reply = new byte[4];
            Read(reply);
            int length = reply[0] | reply[1] << 8 | reply[2] << 16 | reply[3] << 24;
            reply = new byte[length];
            Read(reply);
            return AdbClient.Encoding.GetString(reply);
        }

        /// <summary>Sends a request prefixed by its length in 4 hex digits.</summary>
        public virtual void SendAdbRequest(string request)
        {
            byte[] data = AdbClient.Encoding.GetBytes(request.Length.ToString("X4") + request);
            if (!Write(data))
                throw new IOException("Failed sending the request '" + request + "' to ADB");
        }

        public void Dispose()
        {
            if (stream != null)
                stream.Dispose();
            socket.Dispose();
        }

        private class TcpSocket : ITcpSocket
        {
            private readonly TcpClient client = new TcpClient();

            public void Connect(EndPoint endPoint)
            {
                IPEndPoint ip = (IPEndPoint)endPoint;
                client.Connect(ip.Address, ip.Port);
            }

            public Stream GetStream()
            {
                return client.GetStream();
            }

            public void Dispose()
            {
                client.Close();
            }
        }
    }
}
