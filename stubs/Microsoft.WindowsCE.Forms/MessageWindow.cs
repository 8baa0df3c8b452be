// Stand-in for the .NET Compact Framework's Microsoft.WindowsCE.Forms.MessageWindow: a window that only receives
// messages. Each window gets its own handle; SendMessage delivers a message to the window of that handle.
using System;
using System.Collections.Generic;

namespace Microsoft.WindowsCE.Forms
{
    public struct Message
    {
        public IntPtr HWnd;
        public int Msg;
        public IntPtr WParam;
        public IntPtr LParam;
        public IntPtr Result;

        public static Message Create(IntPtr hWnd, int msg, IntPtr wparam, IntPtr lparam)
        {
            Message m = new Message();
            m.HWnd = hWnd;
            m.Msg = msg;
            m.WParam = wparam;
            m.LParam = lparam;
            return m;
        }
    }

    public class MessageWindow : IDisposable
    {
        private static readonly Dictionary<IntPtr, MessageWindow> windows = new Dictionary<IntPtr, MessageWindow>();
        private static int lastHandle = 0x10000;

        public MessageWindow()
        {
            lock (windows)
            {
                Hwnd = new IntPtr(++lastHandle);
                windows[Hwnd] = this;
            }
        }

        public IntPtr Hwnd { get; private set; }

        protected virtual void WndProc(ref Message m)
        {
        }

        /// <summary>Delivers a message to the window with the message's handle; false when there is none.</summary>
        public static bool SendMessage(ref Message m)
        {
            MessageWindow window;
            lock (windows)
            {
                if (!windows.TryGetValue(m.HWnd, out window)) return false;
            }
            window.WndProc(ref m);
            return true;
        }

        public void Dispose()
        {
            lock (windows)
            {
                windows.Remove(Hwnd);
            }
        }
    }
}
