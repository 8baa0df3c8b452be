/*
 * Adapter that exposes a Printer to a PropertyGrid. Each browsable property reads and writes
 * through to the wrapped printer, and the attributes supply translated category, name and
 * description texts plus the editors and converters. Each ml_ attribute translates its text when
 * it is constructed, so the UI culture in effect at that moment decides the language shown.
 */
using MultiLang;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Drawing.Printing;
using Alnotor.Infrastructure;
using Alnotor.Warehouse;
using Alnotor.Warehouse.Design;

namespace PrinterSetup.InstallWizard.PropertiesGrid
{
    internal class Properties : IGenericPrinterPathEditorObjectInstance
    {
        private List<string> models;
        private Printer printer;

        /// <summary>
        /// The models list is only returned by the Models property; the PrinterModel drop-down
        /// reads Helper.Models instead.
        /// </summary>
        public Properties(List<string> models, Printer printer)
        {
            this.models = models;
            this.printer = printer;
        }

        /// <summary>
        /// ReadOnly blocks editing in the grid, but code can still change the ID through the
        /// setter.
        /// </summary>
        [Browsable(true),
        ml_Category("BC4LjA-221", "Main"),
        ml_DisplayName("BC4LjA-220", "Identificator"),
        ml_Description("BC4LjQ-222", "Unique ID"),
        ReadOnly(true)]
        public string Id
        {
            get
            {
                return printer.Id;
            }
            set
            {
                printer.Id = value;
            }
        }

        /// <summary>
        /// The default value is translated too. The grid compares the name against that translated
        /// text when deciding whether to show the value as changed.
        /// </summary>
        [Browsable(true),
        ml_Category("BC4LiQ-216", "General"),
        ml_DisplayName("BC4Liw-218", "Printer name"),
        ml_Description("BC4LjA-219", "This name will be displayed on the mobile device and in the search and connect printers window."),
        ml_DefaultValue("BC4LiQ-215", "Printer")]
        public string Name
        {
            get
            {
                return printer.PrinterName;
            }
            set
            {
                printer.PrinterName = value;
            }
        }

        /// <summary>
        /// The editor is named by an assembly-qualified type name string, so it is resolved by name
        /// at runtime.
        /// </summary>
        [NotifyParentProperty(true),
        Browsable(true),
        ml_Category("BC4LiQ-216", "General"),
        ml_DisplayName("BC4LiQ-215", "Printer"),
        ml_Description("BC4Lig-217", "The name of the printer installed on this computer (for the current user)."),
        Editor(
            "Alnotor.Warehouse.Design.GenericPathEditor, Alnotor.ZalvaVik.Design",
            typeof(UITypeEditor))]
        public string ConnString
        {
            get
            {
                return printer.ConnectionString;
            }
            set
            {
                printer.ConnectionString = value;
            }
        }

        /// <summary>
        /// The choices come from ModelsTypeConverter, which reads Helper.Models, not this object's
        /// models list.
        /// </summary>
        [Browsable(true),
        ml_Category("BC4Lhg-211", "Other"),
        ml_DisplayName("BC4Lhw-213", "Printer model"),
        ml_Description("BC4LiA-214", "Model name (label folder name) if you want to print RAW labels using the printer language."),
        TypeConverterAttribute(typeof(ModelsTypeConverter))]
        public string PrinterModel
        {
            get
            {
                return printer.PrinterModel;
            }
            set
            {
                printer.PrinterModel = value;
            }
        }

        [Browsable(false)]
        public List<string> Models
        {
            get { return models; }
        }

        [Browsable(false)]
        public Printer Printer
        {
            get { return printer; }
        }

        /// <summary>
        /// The editor returns new DEVMODE bytes, and the converter shows placeholder text instead
        /// of the bytes.
        /// </summary>
        [Browsable(true),
        ml_Category("BC4Lhg-211", "Other"),
        ml_DisplayName("BC4LhQ-210", "Printer settings"),
        ml_Description("BC4Lhw-212", "Printer settings"),
        Editor(typeof(PrinterSettingEditor), typeof(UITypeEditor)),
        TypeConverterAttribute(typeof(PrinterSettingTypeConverter))]
        public byte[] PrinterParams
        {
            get
            {
                return printer.DevModeData;
            }
            set
            {
                printer.DevModeData = value;
            }
        }

        /// <summary>
        /// Returns the same wrapped printer object as the Printer property.
        /// </summary>
        public Printer GetEditPrinter()
        {
            return printer;
        }
    }
}
