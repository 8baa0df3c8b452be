using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace InstallWizard.Controls
{
    public enum WizardPageStyle
    {
        Standard,
        Welcome,
        Finish
    }

    /// <summary>
    /// Страница мастера: заголовок и описание сверху, содержимое ниже.
    /// </summary>
    public class WizardPage : Panel
    {
        public const int HeaderHeight = 64;

        string title = string.Empty;
        string description = string.Empty;

        public WizardPage()
        {
            Dock = DockStyle.Fill;
            BackColor = SystemColors.Window;
        }

        public string Title
        {
            get { return title; }
            set { title = value; Invalidate(); }
        }

        public string Description
        {
            get { return description; }
            set { description = value; Invalidate(); }
        }

        public WizardPageStyle Style { get; set; }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            using (Font bold = new Font(Font, FontStyle.Bold))
            {
                e.Graphics.DrawString(title, bold, SystemBrushes.WindowText, new RectangleF(12, 8, Width - 24, 20));
                e.Graphics.DrawString(description, Font, SystemBrushes.WindowText, new RectangleF(24, 28, Width - 36, HeaderHeight - 30));
            }
            e.Graphics.DrawLine(SystemPens.ControlDark, 0, HeaderHeight - 1, Width, HeaderHeight - 1);
        }
    }

    /// <summary>
    /// Мастер: страницы по очереди и кнопки Назад/Далее/Отмена (на последней странице - Готово).
    /// </summary>
    public class Wizard : UserControl
    {
        public delegate void BeforeSwitchPagesEventHandler(object sender, BeforeSwitchPagesEventArgs e);
        public delegate void AfterSwitchPagesEventHandler(object sender, AfterSwitchPagesEventArgs e);

        public class BeforeSwitchPagesEventArgs : EventArgs
        {
            public BeforeSwitchPagesEventArgs(int oldIndex, int newIndex)
            {
                OldIndex = oldIndex;
                NewIndex = newIndex;
            }

            public int OldIndex { get; private set; }
            public int NewIndex { get; set; }
            public bool Cancel { get; set; }
        }

        public class AfterSwitchPagesEventArgs : EventArgs
        {
            public AfterSwitchPagesEventArgs(int oldIndex, int newIndex)
            {
                OldIndex = oldIndex;
                NewIndex = newIndex;
            }

            public int OldIndex { get; private set; }
            public int NewIndex { get; private set; }
        }

        public event BeforeSwitchPagesEventHandler BeforeSwitchPages;
        public event AfterSwitchPagesEventHandler AfterSwitchPages;
        public event EventHandler Finish;
        public event EventHandler Help;

        public Button buttonBack;
        public Button buttonNext;
        public Button buttonCancel;
        public Button buttonHelp;
        public Button UpdateListButton;
        readonly Panel buttons;
        readonly List<WizardPage> pages = new List<WizardPage>();
        int selectedIndex = -1;

        public Wizard()
        {
            Dock = DockStyle.Fill;
            buttons = new Panel { Dock = DockStyle.Bottom, Height = 44 };
            buttonHelp = new Button { Text = "&Help", Location = new Point(8, 10), Size = new Size(75, 23), Visible = false };
            UpdateListButton = new Button { Text = "&Update list", Location = new Point(90, 10), Size = new Size(100, 23), Visible = false };
            buttonBack = new Button { Text = "< &Back", Size = new Size(75, 23), Anchor = AnchorStyles.Top | AnchorStyles.Right };
            buttonNext = new Button { Text = "&Next >", Size = new Size(75, 23), Anchor = AnchorStyles.Top | AnchorStyles.Right };
            buttonCancel = new Button { Text = "Cancel", Size = new Size(75, 23), Anchor = AnchorStyles.Top | AnchorStyles.Right };
            buttons.Controls.AddRange(new Control[] { buttonHelp, UpdateListButton, buttonBack, buttonNext, buttonCancel });
            buttons.Layout += (s, e) =>
            {
                buttonCancel.Location = new Point(buttons.Width - 85, 10);
                buttonNext.Location = new Point(buttons.Width - 170, 10);
                buttonBack.Location = new Point(buttons.Width - 248, 10);
            };
            Controls.Add(buttons);
            buttonBack.Click += (s, e) => { ActiveControl = buttonBack; SwitchTo(selectedIndex - 1); };
            buttonNext.Click += (s, e) => { ActiveControl = buttonNext; SwitchTo(selectedIndex + 1); };
            buttonCancel.Click += ButtonCancel_Click;
            buttonHelp.Click += (s, e) => { if (Help != null) Help(this, EventArgs.Empty); };
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public List<WizardPage> Pages
        {
            get { return pages; }
        }

        public int SelectedIndex
        {
            get { return selectedIndex; }
        }

        public bool NextEnabled
        {
            get { return buttonNext.Enabled; }
            set { buttonNext.Enabled = value; }
        }

        public bool BackEnabled
        {
            get { return buttonBack.Enabled; }
            set { buttonBack.Enabled = value; }
        }

        public bool HelpVisible
        {
            get { return buttonHelp.Visible; }
            set { buttonHelp.Visible = value; }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (selectedIndex < 0 && pages.Count > 0)
                Show(0);
        }

        void Show(int index)
        {
            selectedIndex = index;
            for (int i = 0; i < pages.Count; i++)
                pages[i].Visible = i == index;
            pages[index].BringToFront();
            buttonBack.Enabled = index > 0;
            buttonCancel.Text = pages[index].Style == WizardPageStyle.Finish ? "&Finish" : "Cancel";
        }

        void SwitchTo(int newIndex)
        {
            if (newIndex < 0 || newIndex >= pages.Count)
                return;
            int oldIndex = selectedIndex;
            var before = new BeforeSwitchPagesEventArgs(oldIndex, newIndex);
            if (BeforeSwitchPages != null)
                BeforeSwitchPages(this, before);
            if (before.Cancel || before.NewIndex < 0 || before.NewIndex >= pages.Count)
                return;
            Show(before.NewIndex);
            if (AfterSwitchPages != null)
                AfterSwitchPages(this, new AfterSwitchPagesEventArgs(oldIndex, before.NewIndex));
        }

        void ButtonCancel_Click(object sender, EventArgs e)
        {
            if (selectedIndex >= 0 && pages[selectedIndex].Style == WizardPageStyle.Finish && Finish != null)
                Finish(this, EventArgs.Empty);
            Form form = FindForm();
            if (form != null)
                form.Close();
        }
    }
}
