using System;
using System.ComponentModel;
using System.Windows.Forms;
using Alnotor.Connectivity.TableSlicerConnector;

namespace Alnotor.TableSlicerSettings
{
    /// <summary>
    /// Shows the table slicer connector's settings in a PropertyGrid, as the host's configuration editor would.
    /// Usage: Alnotor.TableSlicerSettings.exe [Property=value ...] [/print]
    /// Each Property=value is entered through the grid's property (its type converter); /print writes the
    /// settings and closes instead of showing the window.
    /// </summary>
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            var connector = new TableSlicerConnector();
            var form = new Form { Text = "TableSlicerConnector", Width = 500, Height = 400 };
            var grid = new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = connector };
            form.Controls.Add(grid);
            form.CreateControl();
            bool print = false;
            foreach (string arg in args)
            {
                if (arg == "/print")
                {
                    print = true;
                    continue;
                }
                int i = arg.IndexOf('=');
                PropertyDescriptor property = TypeDescriptor.GetProperties(grid.SelectedObject)[arg.Substring(0, i)];
                try
                {
                    property.SetValue(connector, property.Converter.ConvertFromString(arg.Substring(i + 1)));
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(property.Name + ": " + (ex.InnerException ?? ex).Message);
                    return 1;
                }
            }
            grid.Refresh();
            if (!print)
            {
                Application.Run(form);
            }
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(connector))
            {
                if (!property.IsBrowsable)
                    continue;
                Console.WriteLine(property.Name + "=" + property.Converter.ConvertToString(property.GetValue(connector))
                    + " (" + property.Converter.GetType().Name + ", " + (property.GetEditor(typeof(System.Drawing.Design.UITypeEditor)) ?? "").GetType().Name + ")");
            }
            return 0;
        }
    }
}
