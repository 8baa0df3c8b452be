/*
 * Reports terminal identity data (IMEI, serial number, model, org name, Inn, Kpp) by forwarding
 * each call to an iTerminalInfo object that is loaded by class name "TerminalInfo" from
 * \Windows\Scanner\ScannerProxy.dll when this object is constructed.
 */
using System;
using System.IO;
using System.Reflection;

namespace CheckMark.ScanLibEx
{
    public class TerminalInfo : CheckMark.ScanLib.iTerminalInfo
    {
        /// <summary>
        /// Stays null if loading throws (the constructor swallows every exception) or if the loaded
        /// object is not an iTerminalInfo; every Get method then throws NullReferenceException.
        /// </summary>
        CheckMark.ScanLib.iTerminalInfo _ti = null;

        private static string GetCurrentDirectory()
        {
            // Directory of the first module of the executing assembly.
            return System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
        }

        public TerminalInfo()
        {
            try
            {
                _init();
            }
            catch (Exception)
            {
            }
        }

        void _init()
        {
            _ti = CheckMark.ScanLib.Utils.LoadClassFromLib("\\Windows\\Scanner\\ScannerProxy.dll", "TerminalInfo") as CheckMark.ScanLib.iTerminalInfo;
        }

        public override string GetIMEI()
        {
            return _ti.GetIMEI();
        }

        public override string GetSerialNumber()
        {
            return _ti.GetSerialNumber();
        }

        public override string GetModel()
        {
            return _ti.GetModel();
        }

        public override string GetOrgName()
        {
            return _ti.GetOrgName();
        }

        public override string GetInn()
        {
            return _ti.GetInn();
        }

        public override string GetKpp()
        {
            return _ti.GetKpp();
        }
    }
}
