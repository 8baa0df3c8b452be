/*
 * Shows the terminal identifier in a read-only box so that it can be copied for licensing. On load
 * the form asks the synchronizer to fetch the id in the background. The result comes back through
 * the WorkCompleted event and is marshalled to the UI thread with Invoke. It is then written to
 * the text box, or replaced by an error text when the result is an exception. The handler is
 * attached in the constructor and removed both on close and on dispose.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Alnotor.ZalvaVik
{
	/// <summary>
	/// Summary description for TerminalIdForm.
	/// </summary>
	public class TerminalIdForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button closeButton;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox textBox;
		private System.Windows.Forms.Button copyButton;
		private System.Windows.Forms.Label label2;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		Synchronizer synchronizer;
		public TerminalIdForm(Synchronizer synchronizer) 
		{
			this.synchronizer = synchronizer;
			this.synchronizer.WorkCompleted += new Alnotor.ZalvaVik.WorkCompletedEventHandler(synchronizer_WorkCompleted);

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if ( components != null )
					components.Dispose();
			}

			this.synchronizer.WorkCompleted -= new Alnotor.ZalvaVik.WorkCompletedEventHandler(synchronizer_WorkCompleted);
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TerminalIdForm));
			this.closeButton = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.textBox = new System.Windows.Forms.TextBox();
			this.copyButton = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// closeButton
			// 
			this.closeButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right))));
			this.closeButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.closeButton.Location = new System.Drawing.Point(276, 128);
			this.closeButton.Name = "closeButton";
			this.closeButton.Size = new System.Drawing.Size(75, 23);
			this.closeButton.TabIndex = 0;
            this.closeButton.Text = LR.Get("Закрыть");
			this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
			// 
			// label1
			// 
			this.label1.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.label1.Location = new System.Drawing.Point(8, 8);
            this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(344, 72);
			this.label1.TabIndex = 1;
            this.label1.Text = LR.Get("Идентификатор терминала - это код, уникальный для каждого терминала. Для получения лицензии на использование программы для данного терминала вам необходимо отправить показанный ниже идентификатор терминала в письме к организации, у которой вы приобрели данное оборудование.");
			// 
			// textBox
			// 
			this.textBox.Location = new System.Drawing.Point(8, 100);
			this.textBox.Name = "textBox";
			this.textBox.ReadOnly = true;
			this.textBox.Size = new System.Drawing.Size(344, 20);
			this.textBox.TabIndex = 2;
			// 
			// copyButton
			// 
			this.copyButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right))));
			this.copyButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.copyButton.Location = new System.Drawing.Point(148, 128);
			this.copyButton.Name = "copyButton";
			this.copyButton.Size = new System.Drawing.Size(128, 23);
			this.copyButton.TabIndex = 3;
            this.copyButton.Text = LR.Get("Копировать в буфер");
			this.copyButton.Click += new System.EventHandler(this.copyButton_Click);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 80);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(152, 16);
			this.label2.TabIndex = 4;
            this.label2.Text = LR.Get("Идентификатор терминала:");
			// 
			// TerminalIdForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.ClientSize = new System.Drawing.Size(362, 164);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.copyButton);
			this.Controls.Add(this.textBox);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.closeButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "TerminalIdForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = LR.Get("Получение идентификатора терминала");
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		public string Description
		{
			get { return label1.Text; }
			set { label1.Text = value; }
		}


		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);
			GetTerminalId();
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed (e);
			// Removing a handler that is no longer attached has no effect, so unsubscribing here
			// and again in Dispose does not fail.
			synchronizer.WorkCompleted -= new Alnotor.ZalvaVik.WorkCompletedEventHandler(synchronizer_WorkCompleted);
		}




		private void GetTerminalId()
		{
			synchronizer.BeginGetTerminalId();
		}

		private void copyButton_Click(object sender, System.EventArgs e)
		{
			// Clipboard access can fail while another program holds the clipboard. Up to five
			// failed attempts are retried, each after a random pause of 20 to 299 ms. After the
			// fifth failure the copy is abandoned without a message.
			int tries = 0;
			while (tries < 5)
			{
				try 
				{
				    Clipboard.SetDataObject(textBox.Text);
				}
				catch 
				{
					tries++;
					System.Threading.Thread.Sleep(new Random().Next(20, 300));
					continue; // Try again
				}
                break;
			}
		}

		private void closeButton_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void OnWorkCompleted(object sender, WorkCompleteInfo e)
		{
			if (e.Result is Exception)
			{
				textBox.Text = LR.Get("ОШИБКА!");
				return;
			}
			// A result that is not a string shows as an empty box, because the as-cast yields
			// null.
			textBox.Text = (e.Result as string);
		}

		void synchronizer_WorkCompleted(object sender, WorkCompleteInfo e)
		{
			// The event may be raised on a worker thread, so the text box update is run on the
			// form's own thread.
			this.Invoke(new Alnotor.ZalvaVik.WorkCompletedEventHandler(OnWorkCompleted), new object[] { sender, e });
		}

	}

}
