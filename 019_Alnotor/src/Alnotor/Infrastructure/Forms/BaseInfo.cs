/*
 * Holds display strings about the application (name, version, mode) and turns instance settings
 * into a translated mode label.
 */
using System;
using System.Windows;

namespace Alnotor.Infrastructure.Forms
{
    public class BaseInfo
    {
        public String Name
        {
            get;
            set;
        }
        public String AppName
        {
            get;
            set;
        }

        public String AppVersion
        {
            get;
            set;
        }

        public String AppMode
        {
            get;
            set;
        }

        /// <summary>
        /// The flags are checked in order. ServerMode false wins over the others. With ServerMode
        /// set, LocalServerMode is tested before RemoteServerMode, and if neither is set the result
        /// is an empty string. A null instSettings throws NullReferenceException.
        /// </summary>
        static public String GetAppMode(AppInstanceSettings instSettings)
        {
            if (!instSettings.ServerMode)
            {
                return MultiLang.TR.Translate("AVPGUw-16", "Without a server");
            }
            else if (instSettings.LocalServerMode)
            {
                return MultiLang.TR.Translate("AVPGVA-17", "Local server");
            }
            else if (instSettings.RemoteServerMode)
            {
                return MultiLang.TR.Translate("AVPGVQ-18", "Remote connection");
            }
            else
            {
                return "";
            }
        }
    }
}
