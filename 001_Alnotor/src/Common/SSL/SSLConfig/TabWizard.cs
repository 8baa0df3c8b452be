using System;
using System.Drawing;
using System.Windows.Forms;

namespace Alnotor.Common.SSL.SSLConfig
{
  /// <summary>
  /// A dialog whose steps are the pages of tabControl, with Back, Next, Finish and Cancel
  /// buttons under them. Finish calls OnFinishPressed, which by default closes the dialog with OK.
  /// </summary>
  public class TabWizard : Form
  {
    protected TabControl tabControl;
    protected ErrorProvider errorProvider;
    protected Button backButton;
    protected Button nextButton;
    protected Button finishButton;
    protected Button cancelButton;

    public TabWizard()
    {
      tabControl = new TabControl();
      errorProvider = new ErrorProvider();
      backButton = new Button();
      nextButton = new Button();
      finishButton = new Button();
      cancelButton = new Button();

      tabControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      tabControl.SelectedIndexChanged += (s, e) => UpdateButtons();
      errorProvider.ContainerControl = this;

      Button[] buttons = new Button[] { backButton, nextButton, finishButton, cancelButton };
      string[] texts = new string[] { "< Back", "Next >", "Finish", "Cancel" };
      for (int i = 0; i < buttons.Length; i++)
      {
        buttons[i].Text = texts[i];
        buttons[i].Size = new Size(75, 23);
        buttons[i].Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        buttons[i].Location = new Point(ClientSize.Width - 4 * 81 + i * 81, ClientSize.Height - 33);
        Controls.Add(buttons[i]);
      }
      backButton.Click += (s, e) => ActivatePage(tabControl.SelectedIndex - 1);
      nextButton.Click += (s, e) => ActivatePage(tabControl.SelectedIndex + 1);
      finishButton.Click += (s, e) => OnFinishPressed();
      cancelButton.DialogResult = DialogResult.Cancel;
      CancelButton = cancelButton;
      AcceptButton = finishButton;

      Controls.Add(tabControl);
      FormBorderStyle = FormBorderStyle.FixedDialog;
      MaximizeBox = false;
      MinimizeBox = false;
      ShowInTaskbar = false;
    }

    public void ActivatePage(TabPage page)
    {
      tabControl.SelectedTab = page;
      UpdateButtons();
    }

    private void ActivatePage(int index)
    {
      if (index >= 0 && index < tabControl.TabPages.Count)
        ActivatePage(tabControl.TabPages[index]);
    }

    private void UpdateButtons()
    {
      backButton.Enabled = tabControl.SelectedIndex > 0;
      nextButton.Enabled = tabControl.SelectedIndex < tabControl.TabPages.Count - 1;
    }

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
      UpdateButtons();
    }

    protected virtual void OnFinishPressed()
    {
      DialogResult = DialogResult.OK;
      Close();
    }
  }
}
