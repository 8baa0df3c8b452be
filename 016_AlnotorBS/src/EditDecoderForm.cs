/*
 * Builds a settings dialog for a Decoder by reflection. On load, Fill walks the public properties
 * of decoder.API and adds a label plus a CheckBox, NumericUpDown, ComboBox or TextBox for each
 * readable and writable bool, int, enum, string, float or double property, stacking them down
 * editPanel through the shared currentHeight offset. Each editor keeps its PropertyInfo in Tag,
 * and every edit event only sets the modified flag. Only when the form closes with DialogResult.OK
 * does SaveToDecoder convert the editor values and write the changed ones back into decoder.API.
 */
using System;
using System.Reflection;
using System.Drawing;
using System.Windows.Forms;
using Symbol.Attributes;
using Alnotor.DataCollection;

namespace Alnotor.BS
{
    public partial class EditDecoderForm : Form
    {
        /// <summary>
        /// Set only by the Decoder constructor; the parameterless constructor leaves it null, and
        /// Fill dereferences it on load.
        /// </summary>
        private Decoder decoder;
        /// <summary>
        /// Raised by every editor change handler, then replaced by SaveToDecoder with whether at
        /// least one property write succeeded.
        /// </summary>
        private bool modified;

        public EditDecoderForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Keeps the reference, so accepted edits land in this same Decoder's API object; the
        /// window title becomes the decoder's name.
        /// </summary>
        public EditDecoderForm(Decoder decoder)
            : this()
        {
            this.decoder = decoder;
            Text = this.decoder.Name;
        }

        /// <summary>
        /// Editors are built after the base load, so Fill sizes them from editPanel's width at that
        /// point.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            WindowState = FormWindowState.Maximized;
            TopMost = true;

            Fill();
        }

        public bool Modified
        {
            get { return modified; }
        }

        /// <summary>
        /// Y offset inside editPanel for the next control; each Create method places its controls
        /// here and advances it past them plus a 2-pixel gap.
        /// </summary>
        private int currentHeight = 2;

        /// <summary>
        /// Properties of any other type, for example long or DateTime, get no editor.
        /// </summary>
        private void Fill()
        {
            Type t = decoder.API.GetType();

            // An Enabled property, when present, goes first, separated from the rest by an 8-pixel
            // gap that is added even when it is absent.
            PropertyInfo pi = t.GetProperty("Enabled");
            if (pi != null)
            {
                CreateCheckBox(pi);
            }
            currentHeight += 8;

            PropertyInfo[] pis = t.GetProperties();
            foreach (PropertyInfo p in pis)
            {
                // Values are both read on load and written on save, so a property needs both
                // accessors.
                if (!p.CanRead || !p.CanWrite)
                    continue;

                // Already placed at the top.
                if (p.Name == "Enabled")
                    continue;

                if (p.PropertyType == typeof(bool))
                {
                    CreateCheckBox(p);
                }
                else
                    if (p.PropertyType == typeof(int))
                    {
                        CreateNumericBox(p);
                    }
                    else
                        if (typeof(Enum).IsAssignableFrom(p.PropertyType))
                        {
                            CreateComboBox(p);
                        }
                        else
                            if (p.PropertyType == typeof(string) || p.PropertyType == typeof(float) || p.PropertyType == typeof(double))
                            {
                                CreateTextBox(p);
                            }
            }
        }

        /// <summary>
        /// The range is 0 to 100, widened to include the current value, unless the property
        /// carries PropertyRange.
        /// </summary>
        private void CreateNumericBox(PropertyInfo pi)
        {
            Label l = new Label();
            l.Text = GetText(pi) + ":";
            l.Location = new Point(2, currentHeight);
            l.Width = editPanel.Width - 4;
            l.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            editPanel.Controls.Add(l);
            currentHeight += l.Height;

            // Read before the range is set, because without an attribute the default range is
            // widened to include it.
            object value = pi.GetValue(decoder.API, null);

            NumericUpDown tb = new NumericUpDown();
            tb.Tag = pi;
            decimal min = 0;
            decimal max = 100;

            PropertyRangeAttribute attr = GetRange(pi);
            if (attr != null)
            {
                min = attr.min;
                max = attr.max;
            }
            else if (value != null)
            {
                // Example: a current value of 250 gives the range 0 to 250; -5 gives -5 to 100.
                min = Math.Min(min, Convertion.ToDecimal(value));
                max = Math.Max(max, Convertion.ToDecimal(value));
            }

            tb.Minimum = min;
            tb.Maximum = max;

            if (value == null)
            {
                tb.Value = min;
            }
            else
            {
                tb.Value = Convertion.ToDecimal(value);
            }
            tb.Increment = 1;
            tb.Location = new Point(2, currentHeight);
            tb.Width = editPanel.Width - 24;
            tb.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            // The handler only marks the form modified; the value is read back in SaveToDecoder.
            tb.ValueChanged += new EventHandler(tb_ValueChanged);
            editPanel.Controls.Add(tb);
            currentHeight += 2 + tb.Height;
        }

        private void tb_ValueChanged(object sender, EventArgs e)
        {
            modified = true;
        }

        /// <summary>
        /// Returns the enum's member names by listing its public static fields; any type not
        /// derived directly from System.Enum throws ArgumentException.
        /// </summary>
        private static string[] GetNames(Type enumType)
        {
            if (enumType.BaseType == System.Type.GetType("System.Enum"))
            {
                FieldInfo[] fields = enumType.GetFields(BindingFlags.Static | BindingFlags.Public);
                string[] names = new string[fields.Length];
                for (int i = 0; i < fields.Length; i++)
                {
                    names[i] = fields[i].Name;
                }
                return names;
            }
            else
            {
                throw new ArgumentException("enumType parameter is not an System.Enum");
            }
        }

        private void CreateComboBox(PropertyInfo pi)
        {
            Label l = new Label();
            l.Text = GetText(pi) + ":";
            l.Location = new Point(2, currentHeight);
            l.Width = editPanel.Width - 4;
            l.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            editPanel.Controls.Add(l);
            currentHeight += l.Height;

            ComboBox cb = new ComboBox();
            cb.Tag = pi;
            // DropDownList allows only the listed names, so SelectedItem is one of them or null.
            cb.DropDownStyle = ComboBoxStyle.DropDownList;
            
            string[] names = GetNames(pi.PropertyType);

            foreach (string name in names)
            {
                cb.Items.Add(name);
            }

            object value = pi.GetValue(decoder.API, null);
            // Selection is matched by the value's name string, the same form the items were added
            // in; SaveToDecoder converts that string back to the enum type.
            if (value != null)
                cb.SelectedItem = value.ToString();
            cb.Location = new Point(2, currentHeight);
            cb.Width = editPanel.Width - 24;
            cb.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            cb.SelectedIndexChanged += new EventHandler(cb_SelectedIndexChanged);
            editPanel.Controls.Add(cb);
            currentHeight += 2 + cb.Height;
        }

        private void cb_SelectedIndexChanged(object sender, EventArgs e)
        {
            modified = true;
        }

        private void CreateTextBox(PropertyInfo pi)
        {
            Label l = new Label();
            l.Text = GetText(pi) + ":";
            l.Location = new Point(2, currentHeight);
            l.Width = editPanel.Width - 4;
            l.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            editPanel.Controls.Add(l);
            currentHeight += l.Height;

            object value = pi.GetValue(decoder.API, null);
            TextBox tb = new TextBox();
            tb.Tag = pi;
            // A null value shows as an empty box.
            tb.Text = value == null ? "" : value.ToString();
            tb.Location = new Point(2, currentHeight);
            tb.Width = editPanel.Width - 24;
            tb.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            tb.TextChanged += new EventHandler(tb_TextChanged);
            // Validating fires when focus leaves the box; cancelling it keeps the user there until
            // the text is acceptable.
            tb.Validating += new System.ComponentModel.CancelEventHandler(tb_Validating);
            editPanel.Controls.Add(tb);
            currentHeight += 2 + tb.Height;
        }

        /// <summary>
        /// Example: typing "abc" into a float property makes the conversion throw, value stays
        /// null, the "invalid value" message shows and focus is held.
        /// </summary>
        private void tb_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (tb == null || tb.Tag == null)
                return;

            PropertyInfo pi = tb.Tag as PropertyInfo;

            object value = null;

            try
            {
                // Any conversion exception is treated the same as a null result.
                value = Convertion.Convert(tb.Text, pi.PropertyType);
            }
            catch
            {
            }

            if (value == null)
            {
                MessageBox.Show("Неверное значение!");
                e.Cancel = true;
                return;
            }

            if (! CheckRange(pi, value))
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// With no PropertyRangeAttribute every value passes. Bounds are inclusive: for a range of
        /// 0 to 10, 10 passes while 10.5 fails and the message shows "0-10". A value that cannot
        /// become a decimal also fails.
        /// </summary>
        private bool CheckRange(PropertyInfo pi, object value)
        {
            PropertyRangeAttribute range = GetRange(pi);
            if (range == null)
                return true;

            try
            {
                decimal v = Convertion.ToDecimal(value);
                if (v >= range.min && v <= range.max)
                    return true;
            }
            catch
            {
            }

            MessageBox.Show(String.Format("Значение не входит в допустимый интервал: {0}-{1}", range.min, range.max));
            return false;
        }

        /// <summary>
        /// Inherited attributes count too; if there are several, the first returned is used.
        /// </summary>
        private PropertyRangeAttribute GetRange(PropertyInfo pi)
        {
            object[] customAttributes = pi.GetCustomAttributes(typeof(PropertyRangeAttribute), true);
            if (customAttributes == null || customAttributes.Length == 0) return null;
            PropertyRangeAttribute pr = customAttributes[0] as PropertyRangeAttribute;
            return pr;
        }

        private void tb_TextChanged(object sender, EventArgs e)
        {
            modified = true;
        }

        private void CreateCheckBox(PropertyInfo pi)
        {
            CheckBox checkBox = new CheckBox();
            // Unboxed directly, so the property's value must be a non-null bool.
            bool chk = (bool)pi.GetValue(decoder.API, null);
            checkBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            checkBox.Checked = chk;
            checkBox.Tag = pi;
            checkBox.Text = GetText(pi);
            checkBox.Location = new Point(2, currentHeight);
            checkBox.Width = editPanel.Width - 4;
            checkBox.CheckStateChanged += new EventHandler(chB_CheckStateChanged);
            editPanel.Controls.Add(checkBox);
            currentHeight += 2 + checkBox.Height;
        }

        private void chB_CheckStateChanged(object sender, EventArgs e)
        {
            modified = true;
        }

        /// <summary>
        /// Uses the display text from PropertyNameAttribute when present, otherwise the bare
        /// property name.
        /// </summary>
        private string GetText(PropertyInfo pi)
        {
            object[] customAttributes = pi.GetCustomAttributes(typeof(PropertyNameAttribute), true);
            if (customAttributes == null || customAttributes.Length == 0) return pi.Name;
            PropertyNameAttribute pr = customAttributes[0] as PropertyNameAttribute;
            if (pr == null)
                return pi.Name;
            return pr.s;
        }

        /// <summary>
        /// Does nothing unless some editor was changed. Labels carry no Tag and are skipped.
        /// Example: a NumericUpDown showing 5 yields decimal 5, converted to int 5; since it equals
        /// the old 5, the property is not written.
        /// </summary>
        private void SaveToDecoder()
        {
            if (!modified)
                return;

            bool changed = false;

            foreach (Control c in editPanel.Controls)
            {
                if (c.Tag == null)
                    continue;

                PropertyInfo pi = c.Tag as PropertyInfo;
                if (pi == null)
                    continue;

                // A ComboBox with nothing selected yields null and leaves its property untouched.
                object value = GetValueFromControl(c);
                if (value == null)
                    continue;

                try
                {
                    // If conversion throws, the raw control value is kept; it then compares
                    // unequal and the SetValue below reports the error.
                    value = Convertion.Convert(value, pi.PropertyType);
                }
                catch
                {
                }

                object oldValue = pi.GetValue(decoder.API, null);
                // Comparing the converted value keeps unchanged properties from being written; a
                // decimal would never equal an int.
                if (!value.Equals(oldValue))
                {
                    try
                    {
                        pi.SetValue(decoder.API, value, null);
                        changed = true;
                    }
                    catch (System.Exception e)
                    {
                        // A failed write is reported by property name and the loop continues with
                        // the remaining editors.
                        MessageBox.Show(String.Format("Ошибка занесения {0}. {1}", pi.Name, e.Message));
                    }
                }
            }

            // Modified stays true only if at least one write succeeded.
            modified = changed;
        }

        /// <summary>
        /// Returns the raw editor value: bool, string, the selected name string or decimal; any
        /// other control gives null.
        /// </summary>
        private object GetValueFromControl(Control c)
        {
            if (c is CheckBox)
                return (c as CheckBox).Checked;

            if (c is TextBox)
                return (c as TextBox).Text;

            if (c is ComboBox)
                return (c as ComboBox).SelectedItem;

            if (c is NumericUpDown)
                return (c as NumericUpDown).Value;

            return null;
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // Setting DialogResult closes a modal form; the actual save happens in OnClosed.
            DialogResult = DialogResult.OK;
        }

        protected override void OnClosed(EventArgs e)
        {
            // Cancel, Escape or any other close discards the edits.
            if (DialogResult == DialogResult.OK)
            {
                // Runs before base.OnClosed raises the Closed event, so its handlers see the
                // updated API object.
                SaveToDecoder();
            }

            base.OnClosed(e);
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        private void EditDecoderForm_KeyDown(object sender, KeyEventArgs e)
        {
            // Reaches the form before the focused editor because KeyPreview is enabled in the
            // designer.
            if (e.KeyCode == Keys.Escape)
            {
                DialogResult = DialogResult.Cancel;
            }
        }
    }
}
