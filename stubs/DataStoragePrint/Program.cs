// Stand-in for the data server's PrintLabelTemplate web method (SOAP, /ZalvaVik/DataStorage.asmx), which
// 013's test print calls through the Alnotor.DataStorage client. It finds the printer in the database's
// printers book, loads the label layout with 024 (a bad layout is refused: false), binds the keys and
// values, renders the label to <printer connection>.jpg and, when the printer's model speaks a printer
// language (PrinterModels.xml), writes that language's bytes to the file <printer connection> in place
// of the printer's port. Windows printers are not reached from here.
// Use: DataStoragePrint <port> <database id>   (platform folder from the usual variable; runs until stopped)
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using Alnotor.Printing.Labels;
using Alnotor.Warehouse;
using Alnotor.WindowsPrintingLblLabels;

namespace DataStoragePrint
{
    static class Program
    {
        static string database;
        static readonly CachedDesignPageInfo layouts = new CachedDesignPageInfo();

        static int Main(string[] args)
        {
            int port;
            if (args.Length < 2 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: DataStoragePrint <port> <database id>");
                return 1;
            }
            database = args[1];
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://localhost:" + port + "/");
            listener.Start();
            Console.WriteLine("listening");
            Serve(listener);
            return 0;
        }

        static void Serve(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = listener.GetContext();
                }
                catch (HttpListenerException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                bool result = false;
                try
                {
                    XElement call = XDocument.Load(ctx.Request.InputStream).Descendants().First(e => e.Name.LocalName == "Body").Elements().First();
                    Func<string, XElement> arg = n => call.Elements().First(e => e.Name.LocalName == n);
                    string[] keys = arg("keys").Elements().Select(e => e.Value).ToArray();
                    object[] values = arg("values").Elements().Select(e => (object)e.Value).ToArray();
                    result = Print(arg("printerId").Value, arg("labelTemplate").Value, keys, values, int.Parse(arg("copies").Value));
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e.Message);
                }
                string response = "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
                    "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" +
                    "<PrintLabelTemplateResponse xmlns=\"http://tempuri.org/\"><PrintLabelTemplateResult>" + (result ? "true" : "false") +
                    "</PrintLabelTemplateResult></PrintLabelTemplateResponse></soap:Body></soap:Envelope>";
                byte[] bytes = Encoding.UTF8.GetBytes(response);
                ctx.Response.ContentType = "text/xml; charset=utf-8";
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
        }

        static bool Print(string printerId, string template, string[] keys, object[] values, int copies)
        {
            Printer printer = new StorageConnector(database).GetPrintersBook().Printers.FindById(printerId);
            if (printer == null)
                return false;
            PrinterSetting model;
            using (Stream stream = typeof(PrinterSetting).Assembly.GetManifestResourceStream(PrinterModelsReader.ResourceName))
                model = PrinterModelsReader.Read(stream).FirstOrDefault(m => m.Name == printer.PrinterModel);
            DpiScale dpi = model != null ? model.Dpi : new DpiScale(203, 203);

            DesignPageInfo page = layouts.GetCachedDesignPageInfo(template);
            PrintPageInfo.PrintLblToImage(page, keys, values, (int)dpi.DpiX, (int)dpi.DpiY, printer.ConnectionString);
            Console.WriteLine("printed '" + page.Name + "' on " + printer.PrinterName + " to " + printer.ConnectionString + ".jpg");
            if (model == null)
                return true;

            var settings = new PrintLabelSettings();
            settings.Check(model);
            settings.Check(page);
            using (Bitmap bmp = PrintPageInfo.DrawLblToImage(page, keys, values, (int)dpi.DpiX, (int)dpi.DpiY))
            using (var g = ImgPrintingGraphicsCommon.FromSizeInSourcePoints(page.PrintingPageInfo.GetRealSize(), settings, DpiScale.DesignDefault, model.LanguageType))
            using (var port = File.Create(printer.ConnectionString))
            {
                for (int i = 0; i < copies; i++)
                    g.PrintImage((Bitmap)bmp.Clone(), port, true);
            }
            Console.WriteLine(model.LanguageType + " bytes to " + printer.ConnectionString);
            return true;
        }
    }
}
