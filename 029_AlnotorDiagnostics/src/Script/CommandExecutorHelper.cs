using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace Alnotor.Diagnostics.Script
{
    class CommandExecutorHelper
    {
        const string SCAN_ACTION_COMMAND = "scan";
        const string ENTER_STRING_ACTION_COMMAND = "enterstring";
        const string PRESS_KEY_ACTION_COMMAND = "presskey";
        const string SLEEP_ACTION_COMMAND = "sleep";

        public const int KEYEVENTF_EXTENDEDKEY = 0x0001; 
        public const int KEYEVENTF_KEYUP = 0x0002; 
        public const int KEYEVENTF_UNICODE = 0x0004; 
        public const int KEYEVENTF_SCANCODE = 0x0008; 

        [DllImport("coredll.dll")]
        public static extern void keybd_event(byte bVk, byte bScan, int dwFlags, int dwExtraInfo);
        
        static CommandExecutorHelper _instance;

        int _totalCallCounter = 0;

        public static CommandExecutorHelper Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new CommandExecutorHelper();
                }

                return _instance;
            }
        }

        CommandExecutorHelper()
        { }

        public void Run(string scriptCommand)
        {
            var commandStrs = scriptCommand.Split(';');

            foreach (string cmdStr in commandStrs)
            {
                RunCommand(cmdStr);
            }

            _totalCallCounter++;
            if (_totalCallCounter%5 == 1)
            {
                ExternalInterface.CoreUtils.PrintMemory("Command count: "+_totalCallCounter);
            }
        }

        void RunCommand(string commandStr)
        {
            var p = commandStr.Split(',');
            var commandName = p[0].ToLower();

            switch (commandName)
            {
                case SCAN_ACTION_COMMAND:
                    RunSimpleScan(p);
                    break;
                case ENTER_STRING_ACTION_COMMAND:
                    RunEnterString(p);
                    break;
                case PRESS_KEY_ACTION_COMMAND:
                    RunPressKey(p);
                    break;
                case SLEEP_ACTION_COMMAND:
                    RunSleep(p);
                    break;
                default:
                    break;
            }
        }

        void RunSimpleScan(string[] p)
        {
            if (ExternalInterface.CoreUtils == null)
                return;

            string barcode = "";
            if (p.Length >= 2)
                barcode = p[1];

            if (string.IsNullOrEmpty(barcode))
            {
                barcode = BarcodesToScan.Instance.GetNextBarcode();
            }

            ExternalInterface.CoreUtils.PerformScan(barcode);
        }

        void RunEnterString(string[] p)
        {
            if (p.Length <= 1)
                return;
            
            var text = p[1];

            if (string.IsNullOrEmpty(text))
                return;

            foreach (var c in text)
            {
                SendChar(c);
            }
        }

        void SendChar(char c)
        {
            keybd_event((byte)c, 0, 0, 0);
            keybd_event((byte)c, 0, KEYEVENTF_KEYUP, 0);
        }

        void RunPressKey(string[] p)
        {
            if (p.Length <= 1)
                return;
            
            var ks = p[1];

            if (string.IsNullOrEmpty(ks))
                return;

            var key = int.Parse(ks);
            keybd_event((byte)key, 0, 0, 0);
            keybd_event((byte)key, 0, KEYEVENTF_KEYUP, 0);
        }

        void RunSleep(string[] p)
        {
            if (p.Length <= 1)
                return;

            var ks = p[1];

            if (string.IsNullOrEmpty(ks))
                return;

            var timeout = int.Parse(ks);

            Thread.Sleep(timeout);
        }
    }
}
