/*
 * Shows a read-only window describing the machine and the installed app instances, and lets the
 * user copy that description as text or as a screenshot. The window is its own DataContext, so
 * XAML bindings read properties that are built on first read and then cached. BasesInfo collects
 * and sorts one row per instance. Info builds the whole report once through GenerateText, which
 * queries WMI for OS, CPU and memory, PlatformComponents for component versions, and
 * VersionNetFWFromRegistry for the .NET list. Clicking Info copies the text, Ctrl+C copies an
 * image of the window, and the window closes as soon as it loses activation.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Alnotor.Infrastructure.Forms
{
    /// <summary>
    /// Interaction logic for ShowSmartsInfoWindow.xaml
    /// </summary>
    public partial class ShowSmartsInfoWindow : Window
    {
        /// <summary>
        /// Shared by BasesInfo and AppTemplates, so both queries go through the same manager
        /// created with the window.
        /// </summary>
        AppsManager mgr = new AppsManager();
        private MainWindow mw;
        /// <summary>
        /// DataContext is set to the window itself so XAML bindings resolve against the public
        /// properties below; the MainWindow reference is only stored.
        /// </summary>
        public ShowSmartsInfoWindow(MainWindow mw)
        {
            this.mw = mw;
            InitializeComponent();
            DataContext = this;
        }
        /// <summary>
        /// Null until the first read, then holds the sorted rows that GenerateText, GetWidthStr and
        /// AddListBaseInfo all reuse.
        /// </summary>
        private List<BaseInfo> basesInfo;
        public List<BaseInfo> BasesInfo
        {
            get
            {
                // Built only once, so instances added while the window is open do not appear.
                if (basesInfo == null)
                {
                    basesInfo = new List<BaseInfo>();
                    foreach (var ins in mgr.GetAppInstances(true))
                    {
                        // The try is per instance: if reading one instance's description or cache
                        // settings throws, that instance is logged and skipped and the rest are
                        // still listed.
                        try
                        {
                            var bi = new BaseInfo()
                            {
                                Name = ins.Name,
                                AppName = ins.AppName,
                                AppVersion = ins.GetAppDescription().AppVersion.ToString(),
                                AppMode = BaseInfo.GetAppMode(ins.CacheSettings)
                            };
                            basesInfo.Add(bi);
                        }
                        catch (Exception exception)
                        {
                            Log.Write("BasesInfo get", exception);
                        }
                    }

                    // Case-insensitive under the current culture, so "alpha" sorts before "Beta",
                    // whereas an ordinal comparison would put "Beta" first.
                    basesInfo = basesInfo.OrderBy(bi => bi.Name, StringComparer.CurrentCultureIgnoreCase).ToList();
                }
                return basesInfo;
            }
        }
        List<AppDescriptionTemplateReference> appTemplates;

        public List<AppDescriptionTemplateReference> AppTemplates
        {
            get
            {
                if (appTemplates == null)
                {
                    // Fetched on the first read and cached afterwards, in the same way as
                    // BasesInfo.
                    appTemplates = mgr.GetAppTemplateList();
                }
                return appTemplates;
            }
        }
        /// <summary>
        /// Returns the Name of the first processor WMI reports, so with several sockets only the
        /// first is shown; if the query throws or returns nothing, the translated "unknown" text is
        /// used.
        /// </summary>
        static string CpuInfo()
        {
            try
            {
                using (var searcher = new ManagementObjectSearcher("select * from Win32_Processor"))
                {
                    foreach (var obj in searcher.Get()) return obj["Name"] as string;
                }
                
            }
            catch (Exception)
            {
            }
            return MultiLang.TR.Translate("AVPJNQ-110", "unknown");
        }
        /// <summary>
        /// Takes TotalPhysicalMemory of the first Win32_ComputerSystem instance and divides by
        /// 1073741824 with one decimal: 17179869184 bytes gives "16.0 GB" and 9126805504 gives "8.5
        /// GB".
        /// </summary>
        static string MemInfo()
        {
            try
            {
                using (var searcher = new ManagementClass("Win32_ComputerSystem"))
                using (var instances = searcher.GetInstances())
                foreach (var obj in instances)
                {
                    decimal bytes = (decimal)Convert.ToUInt64((obj["TotalPhysicalMemory"]));
                    // The int product 1073741824 is promoted to decimal for the division, so the
                    // fractional gigabytes are kept.
                    decimal mem = bytes/(1024*1024*1024);
                    return String.Format("{0} GB", mem.ToString("F1"));
                }
            }
            catch (Exception)
            {
            }
            return MultiLang.TR.Translate("AVPJNQ-110", "unknown");
        }
        /// <summary>
        /// Appends Caption, then the translated service-pack label with CSDVersion, then a space
        /// and Version, skipping any that are null; all returned objects are concatenated, and an
        /// empty result gives an empty string, since only an exception leads to "unknown".
        /// </summary>
        private string OSVersionInfo()
        {
            try
            {
                using (var searcher = new ManagementObjectSearcher("select * from Win32_OperatingSystem"))
                {
                    string info = String.Empty;
                    foreach (ManagementObject mo in searcher.Get())
                    {
                        var caption = mo["Caption"]; if (caption != null) info += caption; 
                        var csdVersion = mo["CSDVersion"]; if (csdVersion != null) info += MultiLang.TR.Translate("AVPJoQ-129", "Service Pack:") + csdVersion;
                        var ver = mo["Version"]; if (ver != null) info += " " + ver;
                    }
                    return info;
                    
                }
            }
            catch
            {
            }
            return MultiLang.TR.Translate("AVPJNQ-110", "unknown");
        }
        /// <summary>
        /// Builds the multi-line report: four machine lines, a blank line, four component versions,
        /// a blank line, the instance heading and table, a blank line, then the .NET list. Reading
        /// BasesInfo here starts the instance scan if it has not run yet.
        /// </summary>
        public string GenerateText()
        {
            var sb = new StringBuilder();

            sb.AppendFormat(MultiLang.TR.Translate("AVPJmA-128", "OS version: {0}"), OSVersionInfo()).AppendLine();
            // Decided by IntPtr.Size, the pointer size of the running process: 8 bytes gives x64
            // and anything else gives x86.
            sb.AppendFormat(MultiLang.TR.Translate("AVPJlA-127", "OS bit version: {0}"), IntPtr.Size == 8 ? "x64" : "x86").AppendLine();
            sb.AppendFormat(MultiLang.TR.Translate("AVPJjQ-126", "Processor: {0}"), CpuInfo()).AppendLine();
            sb.AppendFormat(MultiLang.TR.Translate("AVPJig-125", "Memory: {0}"), MemInfo()).AppendLine();
            sb.AppendLine();
            // Unlike the WMI helpers, these four calls have no try/catch here, so an exception
            // from PlatformComponents leaves GenerateText.
            sb.AppendFormat(MultiLang.TR.Translate("AVPJhw-124", "MSI platform version: {0}"), PlatformComponents.GetMsiPlatformVersion(false)).AppendLine();
            sb.AppendFormat(MultiLang.TR.Translate("AVPJhg-123", "Infrastructure version: {0}"), PlatformComponents.GetInfrastuctureComponentVersion()).AppendLine();
            sb.AppendFormat(MultiLang.TR.Translate("AVPJhQ-122", "COM version: {0}"), PlatformComponents.GetConnectorComponentVersion()).AppendLine();
            sb.AppendFormat(MultiLang.TR.Translate("AVPJgw-121", "1C COM version: {0}"), PlatformComponents.GetOneCComponentVersion(true)).AppendLine();
            sb.AppendLine();
            sb.AppendLine(MultiLang.TR.Translate("AVPJfw-120", "List of installed ZalvaVik databases"));

            // Guard needed because GetWidthStr uses Max, which throws on an empty sequence; with
            // no instances only the heading line is written.
            if (BasesInfo.Count != 0)
            {
                AddListBaseInfo(sb);
            }
            sb.AppendLine();

           
            sb.AppendLine(MultiLang.TR.Translate("AVPJfQ-119", "List of installed .NET frameworks."));
            sb.AppendLine(NetFWInfo);

            return sb.ToString();
        }
        /// <summary>
        /// Null until Info is first read; the setter replaces the cached report, and setting it to
        /// null makes the next read rebuild it.
        /// </summary>
        private string info;
        public string Info
        {
            get
            {
                if (info == null)
                {
                    info = GenerateText();
                }
                return info;
            }
            set { info = value; }
        }
        /// <summary>
        /// This is the only one of the four version properties that catches exceptions, falling
        /// back to the translated "not identified" text.
        /// </summary>
        public string CurrentVersion
        {
            get
            {
                try
                {
                   return PlatformComponents.GetMsiPlatformVersion(false).ToString();
                }
                catch
                {
                    return MultiLang.TR.Translate("AVPJeg-118", "not identified");

                }
            }
        }
        public string InfrastuctureComponentVersion
        {
            get { return PlatformComponents.GetInfrastuctureComponentVersion().ToString(); }
        }

        public string ConnectorComponentVersion
        {
            get { return PlatformComponents.GetConnectorComponentVersion().ToString(); }
        }

        public string OneCComponentVersion
        {
            get { return PlatformComponents.GetOneCComponentVersion(true).ToString(); }
        }
        /// <summary>
        /// Queries the registry on every access and is not cached; GenerateText reads it once per
        /// report.
        /// </summary>
        public string NetFWInfo
        {
            get { return VersionNetFWFromRegistry.GetVersionFromRegistry(); }
        }
        /// <summary>
        /// Renders the window into a 96-dpi Pbgra32 bitmap sized to its visual bounds, truncated to
        /// whole pixels (400.7 wide becomes 400). It encodes the image as BMP in memory, reloads it
        /// as a System.Drawing.Bitmap and puts it on the Windows Forms clipboard.
        /// </summary>
        void copyToClipboard()
        {
            Rect sourceSize = VisualTreeHelper.GetDescendantBounds(this);
            RenderTargetBitmap src = new RenderTargetBitmap(
                (int) sourceSize.Width, (int) sourceSize.Height,
                96d, //dpi x
                96d, //dpi y
                PixelFormats.Pbgra32
            );
            DrawingVisual drawingVisual = new DrawingVisual();

            // The window is painted through a VisualBrush into a rectangle of the bounds' size at
            // (0,0), and that drawing is what gets rendered into the bitmap.
            using (DrawingContext drawingContext = drawingVisual.RenderOpen())
            {
                VisualBrush w3 = new VisualBrush(this);
                drawingContext.DrawRectangle(w3, null, new Rect(new System.Windows.Point(), sourceSize.Size));
            }
            src.Render(drawingVisual);

            // The clipboard can be held by another process; any failure during encoding or
            // SetImage shows a message and is logged instead of propagating to the key handler.
            try
            {
                System.Drawing.Bitmap bmp;
                using (var ms = new MemoryStream())
                {
                    var encoder = new BmpBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(src));
                    encoder.Save(ms);
                    bmp = new System.Drawing.Bitmap(ms);
                    using (bmp)
                    {
                        System.Windows.Forms.Clipboard.SetImage(bmp);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(MultiLang.TR.Translate("AmiS4w-282", "Clipboard is busy, copy failed "));
                Log.Write(ex);
            }

        }

        /// <summary>
        /// Computes one width per column (name, application, version, mode) as the longest value in
        /// that column plus one separating space. For example, names "Shop" and "Warehouse" give 9
        /// + 1 = 10, so "Shop" is padded to 10 characters.
        /// </summary>
        private List<int> GetWidthStr()
        {
            var widths = new List<int>();

            widths.Add(BasesInfo.Max(str => str.Name.Length));
            widths.Add(BasesInfo.Max(str => str.AppName.Length));
            widths.Add(BasesInfo.Max(str => str.AppVersion.Length));
            widths.Add(BasesInfo.Max(str => str.AppMode.Length));
           
            for (int i = 0; i < widths.Count; i++)
            {
                widths[i] += 1;
            }
            return widths;

        }
        /// <summary>
        /// Writes one table row; the widths must be in the same column order that GetWidthStr
        /// produces.
        /// </summary>
        private void AddBaseInfo(StringBuilder sb, BaseInfo bi, List<int> widths)
        {
            sb.Append(bi.Name.PadRight(widths[0]));
            sb.Append(bi.AppName.PadRight(widths[1]));
            sb.Append(bi.AppVersion.PadRight(widths[2]));
            sb.Append(bi.AppMode.PadRight(widths[3])).AppendLine();
        }
        /// <summary>
        /// Writes a header row of translated labels, then one row per instance. It loops over the
        /// basesInfo field directly, which is filled because GetWidthStr has already read the
        /// property, so this call order matters.
        /// </summary>
        private void AddListBaseInfo(StringBuilder sb)
        {
            var widths = GetWidthStr();
            var prbi = new BaseInfo()
            {
                Name = MultiLang.TR.Translate("AVPJdw-117", "Name"),
                AppName = MultiLang.TR.Translate("AVPJdQ-116", "Application"),
                AppVersion = MultiLang.TR.Translate("AVPJdA-115", "Version"),
                AppMode = MultiLang.TR.Translate("AVPJdA-114", "Mode"),
            };
            AddBaseInfo(sb, prbi, widths);
            foreach (var bi in basesInfo)
            {
                AddBaseInfo(sb, bi, widths);
            }
        }

        void copy_ToText()
        {
            var t = new StringBuilder();
            t.AppendFormat(MultiLang.TR.Translate("AVPJcA-113", "Current ZalvaVik version: {0}"), CurrentVersion).AppendLine();
            t.AppendLine(MultiLang.TR.Translate("AVPJbw-112", "List of installed ZalvaVik products"));
            t.AppendLine(MultiLang.TR.Translate("AVPJaw-111", "List of installed .Net frameworks."));
            t.Append(MultiLang.TR.Translate("AVPJaw-111", "List of installed .Net frameworks."));
            t.Append(NetFWInfo);
        }
        /// <summary>
        /// Ctrl+C copies a screenshot of the window, not the text report. Only the Control bit is
        /// tested, so Ctrl+Shift+C also matches.
        /// </summary>
        void myTestKey(Object sender, KeyEventArgs e)
        {
            if ((e.Key == Key.C) && ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control))
            {
                this.copyToClipboard();
                return;
            }
        }

        /// <summary>
        /// Reading Info builds the report on first use, so the first click may take as long as the
        /// WMI and registry queries.
        /// </summary>
        private void Info_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Clipboard.SetText(Info);
            }
            catch (Exception ex)
            {
                MessageBox.Show(MultiLang.TR.Translate("AmiS4w-282", "Clipboard is busy, copy failed "));
                Log.Write(ex);
            }
        }

        /// <summary>
        /// Set in OnClosing so that Window_Deactivated does not call Close again on a window that
        /// is already closing.
        /// </summary>
        bool closing = false;

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            closing = true;
            base.OnClosing(e);
        }
        /// <summary>
        /// Makes the window act like a popup: as soon as it loses activation it closes itself.
        /// </summary>
        private void Window_Deactivated(object sender, EventArgs e)
        {
            if (!closing)
            {
                Close();
            }

        }
    }
}
