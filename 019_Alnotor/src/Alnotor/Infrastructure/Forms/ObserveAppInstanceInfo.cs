/*
 * Pairs an application instance's info with a flag saying whether the server found it. It turns
 * that pair into a display label and a connection string for the form.
 */
using System;
using System.IO.Compression;
using System.ServiceProcess;
using System.Windows.Forms;
using Alnotor.LK;
using Alnotor.Win;
using Gma.QrCodeNet.Encoding;
using Gma.QrCodeNet.Encoding.Windows.Render;
using Microsoft.Win32;

namespace Alnotor.Infrastructure.Forms
{
    public class ObserveAppInstanceInfo
    {
        public ObserveAppInstanceInfo()
        {
            IsFound = false;
            Info = null;
        }
        public AppInstanceInfo Info { get; set; }
        public bool IsFound { get; set; }
        public string DisplayString
        {
            get
            {
                // Three cases: found with info shows the plain name, info without a match gets the
                // translated "not found" suffix, and no info at all gives only the "Not found"
                // text.
                if (IsFound && Info != null)
                    return Info.Name;
                if (Info != null)
                    return (Info.Name + MultiLang.TR.Translate("AVPJDw-108", "(not found on the server)"));
                return MultiLang.TR.Translate("AVPJEg-109", "Not found");
            }
        }
        public string ConnectionString
        {
            get
            {
                if (Info == null) return "";
                // Joins server address and id with a slash, e.g. address "srv:8080" and id "shop1"
                // give "srv:8080/shop1"; with no info it is empty.
                return String.Format("{0}/{1}", Info.MSServerAddress, Info.Id);
            }
        }
    }
}
