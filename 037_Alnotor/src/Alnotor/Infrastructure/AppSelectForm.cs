using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Alnotor.Infrastructure
{
    /// <summary>
    /// Выбор базы из списка баз платформы (или из InstancesForShowing, если он задан).
    /// </summary>
    public class AppSelectForm : Form
    {
        readonly ListBox _list = new ListBox();
        readonly Button _ok = new Button();
        readonly Button _cancel = new Button();

        public AppSelectForm()
        {
            Text = MultiLang.TR.Translate("AppSelectForm-1", "Select a database");
            ClientSize = new Size(400, 300);
            StartPosition = FormStartPosition.CenterScreen;
            MinimizeBox = false;
            MaximizeBox = false;

            _list.Dock = DockStyle.Top;
            _list.Height = 250;
            _list.DoubleClick += (s, e) => Accept();
            _list.SelectedIndexChanged += (s, e) => _ok.Enabled = _list.SelectedItem != null;

            _ok.Text = "OK";
            _ok.Enabled = false;
            _ok.SetBounds(220, 262, 80, 28);
            _ok.Click += (s, e) => Accept();

            _cancel.Text = MultiLang.TR.Translate("AppSelectForm-2", "Cancel");
            _cancel.DialogResult = DialogResult.Cancel;
            _cancel.SetBounds(310, 262, 80, 28);

            Controls.Add(_list);
            Controls.Add(_ok);
            Controls.Add(_cancel);
            AcceptButton = _ok;
            CancelButton = _cancel;
        }

        /// <summary>
        /// Базы для выбора; null - все базы платформы.
        /// </summary>
        public IList<AppInstance> InstancesForShowing { get; set; }

        public AppInstance SelectedAppInstance { get; private set; }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            IList<AppInstance> instances = InstancesForShowing ?? new AppsManager().GetAppInstances(true);
            foreach (AppInstance inst in instances)
                _list.Items.Add(inst);
            if (_list.Items.Count > 0)
                _list.SelectedIndex = 0;
        }

        void Accept()
        {
            SelectedAppInstance = _list.SelectedItem as AppInstance;
            if (SelectedAppInstance == null)
                return;
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
