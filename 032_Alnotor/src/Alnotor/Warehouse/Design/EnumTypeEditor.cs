using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Alnotor.Warehouse.Design
{
    /// <summary>
    /// Редактор строкового свойства со значениями перечисления: выпадающий список значений
    /// </summary>
    public class EnumTypeEditor : UITypeEditor
    {
        private readonly Type _enumType;

        public EnumTypeEditor(Type enumType)
        {
            _enumType = enumType;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var service = provider == null ? null : provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            if (service == null)
                return value;

            var list = new ListBox { BorderStyle = BorderStyle.None };
            list.Items.AddRange(Enum.GetNames(_enumType));
            if (value != null)
                list.SelectedItem = value.ToString();
            list.Click += (s, e) => service.CloseDropDown();
            service.DropDownControl(list);

            if (list.SelectedItem == null)
                return value;
            return list.SelectedItem.ToString();
        }
    }
}
