/*
 * Static slots shared by the grid editors: ModelsTypeConverter reads Models, and
 * PrinterSettingEditor reads Printer and Form. All three start null and must be assigned before
 * those editors run.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Alnotor.Warehouse;

namespace PrinterSetup.InstallWizard.PropertiesGrid
{
    public static class Helper
    {
        static List<string> models;
        static Printer printer;
        static Form form;

        public static List<string> Models
        {
            get { return models; }
            set { models = value; }
        }

        public static Printer Printer
        {
            get { return printer; }
            set { printer = value; }
        }

        public static Form Form
        {
            get { return form; }
            set { form = value; }
        }
    }
}
