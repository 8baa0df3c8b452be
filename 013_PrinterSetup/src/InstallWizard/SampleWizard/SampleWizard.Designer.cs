using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace InstallWizard.SampleWizard
{
	public class SampleWizard : Form
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		protected virtual void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SampleWizard));
			this.columnHeader8 = new System.Windows.Forms.ColumnHeader();
			this.panel1 = new System.Windows.Forms.Panel();
			this.wizardSample = new InstallWizard.Controls.Wizard();
			this.pageWelcome = new InstallWizard.Controls.WizardPage();
			this.groupBoxPtinterType = new System.Windows.Forms.Panel();
			this.linkLabelHelp = new System.Windows.Forms.LinkLabel();
			this.radioStationaryLabelPrinter = new System.Windows.Forms.RadioButton();
			this.label10 = new System.Windows.Forms.Label();
			this.radioMobileLabelPrinter = new System.Windows.Forms.RadioButton();
			this.label11 = new System.Windows.Forms.Label();
			this.warningPanel = new System.Windows.Forms.Panel();
			this.linkLabel2 = new System.Windows.Forms.LinkLabel();
			this.linkLabel1 = new System.Windows.Forms.LinkLabel();
			this.label1 = new System.Windows.Forms.Label();
			this.pageFinish = new InstallWizard.Controls.WizardPage();
			this.panelMobPrinter = new System.Windows.Forms.Panel();
			this.printButton = new System.Windows.Forms.Button();
			this.propertyGrid1 = new PrinterSetup.InstallWizard.MyGrid();
			this.finishLabel = new System.Windows.Forms.LinkLabel();
			this.linkLabel4 = new System.Windows.Forms.LinkLabel();
			this.linkLabel3 = new System.Windows.Forms.LinkLabel();
			this.pageSelectPrinterModel = new InstallWizard.Controls.WizardPage();
			this.labelsListBox = new System.Windows.Forms.ListBox();
			this.printerModelsListBox = new System.Windows.Forms.ListBox();
			this.pageSelectPrinter = new InstallWizard.Controls.WizardPage();
			this.printersList = new System.Windows.Forms.ListBox();
			this.wizardSample.SuspendLayout();
			this.pageWelcome.SuspendLayout();
			this.groupBoxPtinterType.SuspendLayout();
			this.warningPanel.SuspendLayout();
			this.pageFinish.SuspendLayout();
			this.panelMobPrinter.SuspendLayout();
			this.pageSelectPrinterModel.SuspendLayout();
			this.pageSelectPrinter.SuspendLayout();
			this.SuspendLayout();
			// 
			// columnHeader8
			// 
			resources.ApplyResources(this.columnHeader8, "columnHeader8");
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// wizardSample
			// 
			this.wizardSample.Controls.Add(this.pageWelcome);
			this.wizardSample.Controls.Add(this.pageFinish);
			this.wizardSample.Controls.Add(this.pageSelectPrinterModel);
			this.wizardSample.Controls.Add(this.pageSelectPrinter);
			resources.ApplyResources(this.wizardSample, "wizardSample");
			this.wizardSample.HelpVisible = true;
			this.wizardSample.Name = "wizardSample";
			this.wizardSample.Pages.AddRange(new InstallWizard.Controls.WizardPage[] {
            this.pageWelcome,
            this.pageSelectPrinter,
            this.pageSelectPrinterModel,
            this.pageFinish});
			this.wizardSample.BeforeSwitchPages += new InstallWizard.Controls.Wizard.BeforeSwitchPagesEventHandler(this.wizardSample_BeforeSwitchPages);
			this.wizardSample.AfterSwitchPages += new InstallWizard.Controls.Wizard.AfterSwitchPagesEventHandler(this.wizardSample_AfterSwitchPages);
			this.wizardSample.Finish += new System.EventHandler(this.wizardSample_Finish);
			this.wizardSample.Help += new System.EventHandler(this.wizardSample_Help);
			// 
			// pageWelcome
			// 
			this.pageWelcome.Controls.Add(this.groupBoxPtinterType);
			resources.ApplyResources(this.pageWelcome, "pageWelcome");
			this.pageWelcome.Name = "pageWelcome";
			this.pageWelcome.Tag = "pageWelcome";
			this.pageWelcome.Title = "Select printer type";
			this.pageWelcome.Click += new System.EventHandler(this.pageWelcome_Click);
			// 
			// groupBoxPtinterType
			// 
			this.groupBoxPtinterType.Controls.Add(this.warningPanel);
			this.groupBoxPtinterType.Controls.Add(this.linkLabelHelp);
			this.groupBoxPtinterType.Controls.Add(this.radioStationaryLabelPrinter);
			this.groupBoxPtinterType.Controls.Add(this.label10);
			this.groupBoxPtinterType.Controls.Add(this.radioMobileLabelPrinter);
			this.groupBoxPtinterType.Controls.Add(this.label11);
			resources.ApplyResources(this.groupBoxPtinterType, "groupBoxPtinterType");
			this.groupBoxPtinterType.Name = "groupBoxPtinterType";
			// 
			// linkLabelHelp
			// 
			resources.ApplyResources(this.linkLabelHelp, "linkLabelHelp");
			this.linkLabelHelp.Name = "linkLabelHelp";
			this.linkLabelHelp.TabStop = true;
			this.linkLabelHelp.UseCompatibleTextRendering = true;
			this.linkLabelHelp.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelHelp_LinkClicked);
			// 
			// radioStationaryLabelPrinter
			// 
			resources.ApplyResources(this.radioStationaryLabelPrinter, "radioStationaryLabelPrinter");
			this.radioStationaryLabelPrinter.Name = "radioStationaryLabelPrinter";
			this.radioStationaryLabelPrinter.Tag = "StationaryLabelPrinter";
			this.radioStationaryLabelPrinter.UseVisualStyleBackColor = true;
			this.radioStationaryLabelPrinter.CheckedChanged += new System.EventHandler(this.RadioPrinterType_CheckedChanged);
			// 
			// label10
			// 
			resources.ApplyResources(this.label10, "label10");
			this.label10.ForeColor = System.Drawing.Color.Gray;
			this.label10.Name = "label10";
			// 
			// radioMobileLabelPrinter
			// 
			resources.ApplyResources(this.radioMobileLabelPrinter, "radioMobileLabelPrinter");
			this.radioMobileLabelPrinter.Name = "radioMobileLabelPrinter";
			this.radioMobileLabelPrinter.Tag = "MobileLabelPrinter";
			this.radioMobileLabelPrinter.UseVisualStyleBackColor = true;
			this.radioMobileLabelPrinter.CheckedChanged += new System.EventHandler(this.RadioPrinterType_CheckedChanged);
			// 
			// label11
			// 
			resources.ApplyResources(this.label11, "label11");
			this.label11.ForeColor = System.Drawing.Color.Gray;
			this.label11.Name = "label11";
			// 
			// warningPanel
			// 
			this.warningPanel.BackColor = System.Drawing.Color.LightPink;
			this.warningPanel.Controls.Add(this.linkLabel2);
			this.warningPanel.Controls.Add(this.linkLabel1);
			this.warningPanel.Controls.Add(this.label1);
			resources.ApplyResources(this.warningPanel, "warningPanel");
			this.warningPanel.Name = "warningPanel";
			// 
			// linkLabel2
			// 
			resources.ApplyResources(this.linkLabel2, "linkLabel2");
			this.linkLabel2.Name = "linkLabel2";
			this.linkLabel2.TabStop = true;
			this.linkLabel2.UseCompatibleTextRendering = true;
			// 
			// linkLabel1
			// 
			resources.ApplyResources(this.linkLabel1, "linkLabel1");
			this.linkLabel1.Name = "linkLabel1";
			this.linkLabel1.TabStop = true;
			this.linkLabel1.UseCompatibleTextRendering = true;
			this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.ForeColor = System.Drawing.Color.DarkRed;
			this.label1.Name = "label1";
			// 
			// pageFinish
			// 
			this.pageFinish.Controls.Add(this.panelMobPrinter);
			resources.ApplyResources(this.pageFinish, "pageFinish");
			this.pageFinish.Name = "pageFinish";
			this.pageFinish.Style = InstallWizard.Controls.WizardPageStyle.Finish;
			// 
			// panelMobPrinter
			// 
			this.panelMobPrinter.Controls.Add(this.printButton);
			this.panelMobPrinter.Controls.Add(this.propertyGrid1);
			this.panelMobPrinter.Controls.Add(this.finishLabel);
			this.panelMobPrinter.Controls.Add(this.linkLabel4);
			this.panelMobPrinter.Controls.Add(this.linkLabel3);
			resources.ApplyResources(this.panelMobPrinter, "panelMobPrinter");
			this.panelMobPrinter.Name = "panelMobPrinter";
			// 
			// printButton
			// 
			resources.ApplyResources(this.printButton, "printButton");
			this.printButton.FlatAppearance.BorderColor = System.Drawing.SystemColors.ControlDark;
			this.printButton.Name = "printButton";
			this.printButton.UseVisualStyleBackColor = true;
			this.printButton.Click += new System.EventHandler(this.PrintButton_Click);
			// 
			// propertyGrid1
			// 
			resources.ApplyResources(this.propertyGrid1, "propertyGrid1");
			this.propertyGrid1.Name = "propertyGrid1";
			this.propertyGrid1.ToolbarVisible = false;
			// 
			// finishLabel
			// 
			resources.ApplyResources(this.finishLabel, "finishLabel");
			this.finishLabel.Name = "finishLabel";
			this.finishLabel.UseCompatibleTextRendering = true;
			this.finishLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.FinishLabel_LinkClicked);
			// 
			// linkLabel4
			// 
			resources.ApplyResources(this.linkLabel4, "linkLabel4");
			this.linkLabel4.Name = "linkLabel4";
			this.linkLabel4.TabStop = true;
			this.linkLabel4.UseCompatibleTextRendering = true;
			this.linkLabel4.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LinkLabel4_LinkClicked);
			// 
			// linkLabel3
			// 
			resources.ApplyResources(this.linkLabel3, "linkLabel3");
			this.linkLabel3.Name = "linkLabel3";
			this.linkLabel3.UseCompatibleTextRendering = true;
			this.linkLabel3.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LinkLabel3_LinkClicked);
			// 
			// pageSelectPrinterModel
			// 
			this.pageSelectPrinterModel.Controls.Add(this.labelsListBox);
			this.pageSelectPrinterModel.Controls.Add(this.printerModelsListBox);
			resources.ApplyResources(this.pageSelectPrinterModel, "pageSelectPrinterModel");
			this.pageSelectPrinterModel.Name = "pageSelectPrinterModel";
			// 
			// labelsListBox
			// 
			this.labelsListBox.FormattingEnabled = true;
			resources.ApplyResources(this.labelsListBox, "labelsListBox");
			this.labelsListBox.Name = "labelsListBox";
			this.labelsListBox.SelectionMode = System.Windows.Forms.SelectionMode.None;
			// 
			// printerModelsListBox
			// 
			this.printerModelsListBox.FormattingEnabled = true;
			resources.ApplyResources(this.printerModelsListBox, "printerModelsListBox");
			this.printerModelsListBox.Name = "printerModelsListBox";
			// 
			// pageSelectPrinter
			// 
			this.pageSelectPrinter.Controls.Add(this.printersList);
			resources.ApplyResources(this.pageSelectPrinter, "pageSelectPrinter");
			this.pageSelectPrinter.Name = "pageSelectPrinter";
			// 
			// printersList
			// 
			this.printersList.FormattingEnabled = true;
			resources.ApplyResources(this.printersList, "printersList");
			this.printersList.Name = "printersList";
			// 
			// SampleWizard
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.wizardSample);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SampleWizard";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SampleWizard_FormClosing);
			this.Load += new System.EventHandler(this.SampleWizard_Load);
			this.wizardSample.ResumeLayout(false);
			this.pageWelcome.ResumeLayout(false);
			this.groupBoxPtinterType.ResumeLayout(false);
			this.groupBoxPtinterType.PerformLayout();
			this.warningPanel.ResumeLayout(false);
			this.warningPanel.PerformLayout();
			this.pageFinish.ResumeLayout(false);
			this.panelMobPrinter.ResumeLayout(false);
			this.pageSelectPrinterModel.ResumeLayout(false);
			this.pageSelectPrinter.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label11;
		protected System.Windows.Forms.RadioButton radioMobileLabelPrinter;
		protected System.Windows.Forms.RadioButton radioStationaryLabelPrinter;
		private System.Windows.Forms.LinkLabel linkLabelHelp;
		private System.Windows.Forms.Panel groupBoxPtinterType;
		private System.Windows.Forms.ListBox printersList;
		private System.Windows.Forms.ListBox printerModelsListBox;
		private System.Windows.Forms.ColumnHeader columnHeader8;
		private System.Windows.Forms.Panel warningPanel;
		private System.Windows.Forms.Label label1;

		protected bool endDialog;
		private System.Windows.Forms.LinkLabel linkLabel1;
		private System.Windows.Forms.LinkLabel linkLabel2;
		private string _lblsTmplsPath;
		private string _confPath;
		private bool _isServer;
		private System.Windows.Forms.ListBox labelsListBox;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel panelMobPrinter;
		private System.Windows.Forms.LinkLabel linkLabel4;
		private System.Windows.Forms.LinkLabel linkLabel3;
		private System.Windows.Forms.LinkLabel finishLabel;
		private bool _printerIsChanged;
		private Alnotor.Warehouse.StorageConnector _connector;
		protected InstallWizard.Controls.WizardPage pageWelcome;
		protected InstallWizard.Controls.WizardPage pageSelectPrinter;
		protected InstallWizard.Controls.WizardPage pageSelectPrinterModel;
		protected InstallWizard.Controls.WizardPage pageFinish;
		protected InstallWizard.Controls.Wizard wizardSample;
		private PrinterSetup.InstallWizard.MyGrid propertyGrid1;
		int _suffix = 0;
		private System.Windows.Forms.Button printButton;
		
		private string GetPrinterName(Alnotor.Warehouse.PrinterCollection printers, string name = null)
		{
			if (name == null) {
				name = MultiLang.TR.Translate("AkUD1Q-62", "Printer");
				_suffix = 0;
			}

			foreach (Alnotor.Warehouse.Printer c in printers)
			{
				if (c.PrinterName == name)
				{
					var baseName = _suffix == 0 ? name : name.Substring(0, name.Length - (" " + _suffix).Length);
					_suffix++;
					var name2 = baseName + " " + _suffix;
					return GetPrinterName(printers, name2);
				}
			}

			return name;
		}
		
		private void AddPrinter()
		{
			Alnotor.Warehouse.PrintersBook printers = _connector.GetPrintersBook();
			printers.Printers.Add(this.Printer);
			_connector.SetPrintersBook(printers);
		}

		List<string> _models;
		public System.Collections.Generic.List<string> Models
		{
			get { return _models; }
		}
		
		private void PrintButton_Click(object sender, EventArgs e)
		{
			Alnotor.Warehouse.PrintersBook printers = _connector.GetPrintersBook();
			printers.Printers.Add(this.Printer);
			_connector.SetPrintersBook(printers);

			PrintByServer(this.Printer);
			
			// Удаляем печатник, чтобы туда не добавилось никаких лишних записей (лишнего конфига и т.п.) после нажатия кнопки Next.
			printers.Printers.Remove(this.Printer);
			_connector.SetPrintersBook(printers);
		}
		
		private void LinkLabelHelp_LinkClicked(object sender, System.EventArgs e)
		{
			try
			{
				RunProcess.OpenPage(Alnotor.LR.Get("https://www.alnotor.ru/support/category:262/"), "");
			}
			catch
			{
			}
		}

		private void RadioPrinterType_CheckedChanged(object sender, EventArgs e)
		{
			wizardSample.NextEnabled = true;
		}
		
		static SampleWizard()
		{
			// Чтобы, если запускать не консольным параметром а мышью ссылалось создавать объект было надо
			Instance = new SampleWizard(new string[0]);
			Instance.Printer = new Alnotor.Warehouse.Printer();
		}
		
		public static SampleWizard Instance;
		public Alnotor.Warehouse.Printer Printer { get; set; }


		public SampleWizard(string[] args)
		{
			InitializeComponent();

			if (args != null && args.Length == 1)
			{
				PrinterSetup.InstallWizard.Program.ArgumentsAppInstanceId = args[0].ToLower();
			}

			Alnotor.Infrastructure.AppInstanceInfo appInfo = PrinterSetup.InstallWizard.Program.Instance.CreateAppInstanceInfo(true, false);
			_confPath = appInfo.AppInstance.Folder;
			_lblsTmplsPath = appInfo.AppInstance.Folders.LabelTemplatesFolder;
			_isServer = (appInfo.AppMode == Alnotor.Infrastructure.AppInstanceMode.Server);
			_connector = new Alnotor.Warehouse.StorageConnector(appInfo.AppInstance.ConnectionString);
			
			if (_isServer == false) {
				// Для клиента всё не защищено (и не разработано защищать), поэтому скрываем проблемный вариант
				radioStationaryLabelPrinter.Enabled = false;
				// Сдвигаем ссылку Помощь
				Point p = linkLabelHelp.Location; 
				linkLabelHelp.Location = new Point(p.X, p.Y - 100);
				// А вместо опции стационарного принтера показываем предупреждение
				warningPanel.Visible = true;
				warningPanel.BackColor = Color.FromArgb(0xF4, 0xCC, 0xCC);
				label1.ForeColor = Color.FromArgb(0xFF, 0x00, 0x00);
			}
		}

		#region Обработчики

		#region Обработчики Wizard
		private void wizardSample_AfterSwitchPages(object sender, InstallWizard.Controls.Wizard.AfterSwitchPagesEventArgs e)
		{
			_onAfterSwitchPages(sender, e);
		}

		private void wizardSample_BeforeSwitchPages(object sender, InstallWizard.Controls.Wizard.BeforeSwitchPagesEventArgs e)
		{
			_onBeforeSwitchPages(sender, e);
		}

		private void wizardSample_Finish(object sender, EventArgs e)
		{
			if (radioStationaryLabelPrinter.Checked == true) AddPrinter(); 
		}
		#endregion

		#region События на конкретных страницах
		private void UpdateListButton_Click(object sender, EventArgs e)
		{
			GetInstalledPrinters();	
		}

		private void PrintersList_SelectedIndexChanged(object sender, EventArgs e)
		{
			ListBox lst = sender as ListBox;
			if (lst.SelectedItem != null)
			{
				Printer.ConnectionString = lst.SelectedItem.ToString();
				_printerIsChanged = true;
				wizardSample.NextEnabled = true;
			}
		}

		private void PrinterModelsListBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			ListBox lst = sender as ListBox;
			if (lst.SelectedItem != null)
			{
				Printer.PrinterModel = lst.SelectedItem.ToString();
				_printerIsChanged = true;
				labelsListBox.Items.Clear();
				if (Printer.PrinterModel == Alnotor.LR.Get(MultiLang.TR.Translate("AkUDiw-47", "My model is not in the list")))
				{
					SetNoLabelParams();
				}
				else
				{
					List<string> labels = GetLabels(Printer.PrinterModel);
					if (labels == null)
					{
						SetNoLabelParams();
					}
					else
					{
						foreach (string label in labels)
						{
							labelsListBox.Items.Add(label);
						}
						finishLabel.Text = MultiLang.TR.Translate("AkUDtg-56", "You have successfully selected your printer model, which means that printing on it is supported in this database. To print, simply select your printer while working on a mobile device; typically, you can do it in the app settings or right before printing.");
						finishLabel.LinkArea = new LinkArea(0,0);
					}
				}
				wizardSample.NextEnabled = true;
			}
		}

		private void PropertyGrid1_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
		{
			var eventDev = e.ChangedItem.Label == MultiLang.TR.Translate("AkUDug-57", "Printer settings");
			var eventPrinter = e.ChangedItem.Label == MultiLang.TR.Translate("AkUD1Q-62", "Printer");
			this.printButton.Enabled = false;
			this.wizardSample.buttonCancel.Enabled = false;
			if (!eventDev) {
				Printer.DevModeData = null;
			}

			if (eventPrinter)
			{
				Printer.PrinterModel = null;
			}
			
			if (Printer.PrinterModel != null & Printer.DevModeData != null & Printer.PrinterModel != null)
			{
				this.printButton.Enabled = true;
				this.wizardSample.buttonCancel.Enabled = true;
			}
		}

		private void LinkLabel3_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			try
			{
				RunProcess.OpenPage("https://www.alnotor.ru/support/category:850/","");
			}
			catch
			{
			}
		}

		private void LinkLabel4_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			try
			{
				RunProcess.OpenPage("https://www.alnotor.ru/support/category:851/","");
			}
			catch
			{
			}
		}

		private void FinishLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			try
			{
				RunProcess.OpenPage("https://www.alnotor.ru/support/50638/","");
			}
			catch
			{
			}
		}
		#endregion
		#endregion

		private bool printerModelsInited;
		private bool stationaryPrintersInited;
		private bool finishPageInited;


		#region Методы
		#region Обработчики страниц
		protected virtual void _onAfterSwitchPages(object sender, InstallWizard.Controls.Wizard.AfterSwitchPagesEventArgs e)
		{
			InstallWizard.Controls.WizardPage wp = wizardSample.Pages[e.NewIndex] as InstallWizard.Controls.WizardPage;
			if (wp == pageSelectPrinter)
			{
				if (printersList.SelectedItem == null)
				{
					wizardSample.NextEnabled = false;
				}
			}
			else if (wp == pageSelectPrinterModel)
			{
				if (e.NewIndex > e.OldIndex)
				{
					if (printerModelsListBox.SelectedItem == null)
					{
						wizardSample.NextEnabled = false;
					}		
				}
				
			}
			else if (wp == pageFinish)
			{
				endDialog = true;
				wizardSample.NextEnabled = false;
				wizardSample.buttonNext.Visible = false;
				wizardSample.BackEnabled = true;
			}
		}

		protected virtual void _onBeforeSwitchPages(object sender, InstallWizard.Controls.Wizard.BeforeSwitchPagesEventArgs e)
		{
			bool prevPressed = (((InstallWizard.Controls.Wizard)sender).ActiveControl.Text == MultiLang.TR.Translate("AkUDzA-61", "< &Back")) ? true : false;
			this.wizardSample.buttonCancel.Enabled = true;
			switch ((pages)e.OldIndex)
			{
				case pages.Welcome:
					if (radioStationaryLabelPrinter.Checked == false)
					{
						if (printerModelsInited == false)
						{
							PreparePrinterModelPage();
							printerModelsInited = true;
						}
						e.NewIndex++;
						this.wizardSample.UpdateListButton.Visible = false;
					}
					else
					{
						if (stationaryPrintersInited == false)
						{
							this.wizardSample.UpdateListButton.Click -= UpdateListButton_Click;
							this.wizardSample.UpdateListButton.Click += UpdateListButton_Click;
							GetInstalledPrinters();
							printersList.SelectedIndexChanged -= PrintersList_SelectedIndexChanged;
							printersList.SelectedIndexChanged += PrintersList_SelectedIndexChanged;
							stationaryPrintersInited = true;
						}
						this.wizardSample.UpdateListButton.Visible = true;
					}
					this.wizardSample.buttonNext.Visible = true;
					break;
				case pages.SelectPrinter:
					
					if (!prevPressed)
					{
						if (printerModelsInited == false)
						{
							PreparePrinterModelPage();
							printerModelsInited = true;
						}
						this.wizardSample.buttonNext.Visible = true;
						this.wizardSample.UpdateListButton.Visible = false;
					}
					break;
				
				case pages.SelectPrinterModel:
					if (!radioStationaryLabelPrinter.Checked & prevPressed)
					{
						e.NewIndex--;
					}
					this.wizardSample.buttonNext.Visible = true;
					if (!prevPressed)
					{
						this.wizardSample.UpdateListButton.Visible = false;
						PrepareFinishPage();
					}
					else
					{
						this.wizardSample.UpdateListButton.Visible = true;
						
					}
					break;
				case pages.MobilePrinterConnecting:
					this.wizardSample.buttonNext.Visible = true;
					break;
				default:
					break;
			}
		}

		#endregion
		
		#region Методы-обработчики событий страниц
		private void GetInstalledPrinters()
		{
			printersList.Items.Clear();
			// Показываем доступные принтеры
			foreach (string printerName in PrinterSettings.InstalledPrinters)
			{
				printersList.Items.Add(printerName);
			}
			Printer.ConnectionString = string.Empty;
			this.wizardSample.NextEnabled = false;
		}
		
		private bool TryFindGridItem(PropertyGrid grid, string propertyName, out GridItem discover)
		{
			if (grid == null) throw new ArgumentNullException("grid");
			if (string.IsNullOrEmpty(propertyName)) throw new ArgumentException("You need to provide a property name", "propertyName");

			discover = null;
			var start = grid.SelectedGridItem;
			while (start.Parent != null) { start = start.Parent; }
			foreach (GridItem categoy in start.GridItems)
			{
				if (categoy.GridItemType != GridItemType.Category && match(categoy, propertyName))
				{
					discover = categoy;
					return true;
				}

				foreach (GridItem item in categoy.GridItems)
				{
					if (match(item, propertyName))
					{
						discover = item;
						return true;
					}
				}
			}
			return false;
		}

		static bool match(GridItem item, string name)
		{
			return item.PropertyDescriptor.Name.Equals(name, StringComparison.Ordinal)
			    || item.Label.Equals(name, StringComparison.Ordinal);
		}

		/// <summary>
		/// Подготавливает и показывает страницу с итоговой информацией
		/// </summary>
		private void PrepareFinishPage()
		{
			if (radioStationaryLabelPrinter.Checked == true)
			{
				GridItem devModeData = null;
				if ((finishPageInited == false) || _printerIsChanged == true)
				{
					Printer.Id = Guid.NewGuid().ToString();
					Printer.PrinterName = GetPrinterName(_connector.GetPrintersBook().Printers);
					PrinterSetup.InstallWizard.PropertiesGrid.Helper.Models = this._models;
					PrinterSetup.InstallWizard.PropertiesGrid.Helper.Printer = this.Printer;
					PrinterSetup.InstallWizard.PropertiesGrid.Helper.Form = this;
					Printer.DevModeData = null;
					
					PrinterSetup.InstallWizard.PropertiesGrid.Properties pr = new PrinterSetup.InstallWizard.PropertiesGrid.Properties(_models, Printer);

					propertyGrid1.SelectedObject = pr;
					propertyGrid1.PropertyValueChanged += PropertyGrid1_PropertyValueChanged;
					
					finishPageInited = true;
					_printerIsChanged = false;
				}
				propertyGrid1.Visible = true;
				
				pageFinish.Title = MultiLang.TR.Translate("AkUDxw-59", "Checking printer setup");
				
				finishLabel.Visible = false;
				linkLabel3.Visible = false;
				linkLabel4.Visible = false;
				printButton.Visible = true;
				
				
				// Ищем свойство с настройками принтера
				if (TryFindGridItem(propertyGrid1, MultiLang.TR.Translate("AkUDug-57", "Printer settings"), out devModeData))
				{
					devModeData.Select();
					propertyGrid1.Select();
					propertyGrid1.Focus();

					SendKeys.Send("{TAB}");

					if (devModeData.Value == null)
					{
						SendKeys.Send("{TAB}");
						SendKeys.Send("{TAB}");
						SendKeys.Send("{ENTER}");
					}
				}

				if ((devModeData != null) && (devModeData.Value != null) && (Printer.PrinterModel != null))
				{
					wizardSample.buttonCancel.Enabled = true;
				}
				else
				{
					wizardSample.buttonCancel.Enabled = false;
				}
			}
			else
			{
				pageFinish.Title = MultiLang.TR.Translate("AkUDvA-58", "Mobile Printer Connection");
				
				finishLabel.Visible = true;
				linkLabel3.Visible = true;
				linkLabel4.Visible = true;
				pageFinish.Description = "";
				printButton.Visible = false;
				propertyGrid1.Visible = false;
			}
		}
		
		private void PreparePrinterModelPage()
		{
			printerModelsListBox.Items.Clear();
			// Получаем модели
			_models = GetPrinerModels();
			foreach (string strModel in _models)
			{
				printerModelsListBox.Items.Add(strModel);
			}
			printerModelsListBox.SelectedIndexChanged -= PrinterModelsListBox_SelectedIndexChanged;
			printerModelsListBox.SelectedIndexChanged += PrinterModelsListBox_SelectedIndexChanged;
		}
		
		private void SetNoLabelParams()
		{
			var noLabelMessage = Alnotor.LR.Get(MultiLang.TR.Translate("AkUDtQ-55", "Ready-made labels for your printer"));
			var noLabel = Alnotor.LR.Get(MultiLang.TR.Translate("AkUDtA-54", "not in the database."));
			labelsListBox.Items.Add(noLabelMessage);
			labelsListBox.Items.Add(noLabel);
			finishLabel.Text = MultiLang.TR.Translate("AkUDsg-53", "You have selected \"My model is not in the list”, which means that there is no ready made label for your printer in the database. For more information on how to add your own label template in the printer language, see here.");
				
			Tuple<int,int> sLink = GetLinkAreaFromResources(GlobalParameters.finishLabel_LinkArea2);
			finishLabel.LinkArea = new LinkArea(sLink.Item1, sLink.Item2);
		}
		
		private List<string> GetLabels(string printerModel)
		{
			string scanFolder = Path.Combine(_lblsTmplsPath, printerModel);
			if (!Directory.Exists(scanFolder))
			{
				return null;
			}
			string[] files;

			// Get the files in the directory:
			files = Directory.GetFiles(scanFolder);
			if (files == null || files.Length == 0)
			{
				return null;
			}

			List<string> strResultingFiles = new List<string>();
			foreach (string currFile in files)
			{
				if (currFile.ToLower().EndsWith(".raw") || currFile.ToLower().EndsWith(".lbl"))
				{
					// Получим имя
					var strLabelFileTitle = currFile.Replace(scanFolder + Path.DirectorySeparatorChar, "");
					if (!strResultingFiles.Contains(strLabelFileTitle))
					{
						if (!strLabelFileTitle.ToLower().Contains("printer_setup"))
						{
							strResultingFiles.Add(strLabelFileTitle);
						}
					}
				}
			}
			if (strResultingFiles.Count == 0)
			{
				return null;
			}
			// Сортируем
			strResultingFiles.Sort(StringComparer.CurrentCultureIgnoreCase);
			return strResultingFiles;
		}
		
		private List<string> GetPrinerModels()
		{
			List<string> resultModels = new List<string>();
			if (Directory.Exists(this._lblsTmplsPath) == false)
			{
				resultModels.Sort(StringComparer.CurrentCultureIgnoreCase);
				resultModels.Add(Alnotor.LR.Get(MultiLang.TR.Translate("AkUDiw-47", "My model is not in the list")));
				return resultModels;
			}
			string[] directories;

			// Get the folders in a directory:
			directories = Directory.GetDirectories(this._lblsTmplsPath);
			if (directories == null || directories.Length == 0)
			{
				resultModels.Sort(StringComparer.CurrentCultureIgnoreCase);
				resultModels.Add(Alnotor.LR.Get(MultiLang.TR.Translate("AkUDiw-47", "My model is not in the list")));
				return resultModels;
			}

			foreach (string currDiectory in directories)
			{
				DirectoryInfo currFolder = new DirectoryInfo(currDiectory);
				if (resultModels.Contains(currFolder.Name) == false)
				{
					resultModels.Add(currFolder.Name);
				}
			}
			// Сортируем
			resultModels.Sort(StringComparer.CurrentCultureIgnoreCase);
			// Добавляем опцию мой-принтер-не-в-списке
			resultModels.Add(Alnotor.LR.Get(MultiLang.TR.Translate("AkUDiw-47", "My model is not in the list")));
			return resultModels;
		}
		#endregion

			private void SampleWizard_Load(object sender, System.EventArgs e)
			{
			
			this.Text = GlobalParameters.MAIN_WINDOW_TITLE;
			this.pageWelcome.Title = GlobalParameters.MAIN_WINDOW_WELCOME_TITLE;
			this.pageWelcome.Description = GlobalParameters.MAIN_WINDOW_WELCOME_DESCR;
			
			wizardSample.NextEnabled = false;
			
			var ht = GetLinkAreaFromResources(GlobalParameters.linkLabel1_LinkArea);
			linkLabel1.LinkArea = new LinkArea(ht.Item1, ht.Item2);
			
			ht = GetLinkAreaFromResources(GlobalParameters.linkLabel3_LinkArea);
			linkLabel3.LinkArea = new LinkArea(ht.Item1, ht.Item2);
			
			ht = GetLinkAreaFromResources(GlobalParameters.linkLabel4_LinkArea);
			linkLabel4.LinkArea = new LinkArea(ht.Item1, ht.Item2);
			
			ht = GetLinkAreaFromResources(GlobalParameters.linkLabelHelp_LinkArea);
			linkLabelHelp.LinkArea = new LinkArea(ht.Item1, ht.Item2);
			
			ht = GetLinkAreaFromResources(GlobalParameters.finishLabel_LinkArea);
			finishLabel.LinkArea = new LinkArea(ht.Item1, ht.Item2);
			
		}

		private void SampleWizard_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			if (!endDialog)
			{
				if (MessageBox.Show(MultiLang.TR.Translate("AkUDkQ-48", "Do you really want to exit?"), this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
				{
					e.Cancel = true;
					return;
				}
			}
		}
		/// <summary>
		/// Печать через сервер
		/// </summary>
		/// <param name="printer">Принтер</param>
		private void PrintByServer(Alnotor.Warehouse.Printer printer)
		{
			if (_connector == null)
			{
				return;
			}
			try
			{

				Alnotor.DataStorage db = (Alnotor.DataStorage)_connector.GetType().InvokeMember("DataStorage", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.IgnoreCase | System.Reflection.BindingFlags.GetField | System.Reflection.BindingFlags.FlattenHierarchy | System.Reflection.BindingFlags.GetProperty, null, _connector, null);

				if (db == null)
				{
					return;
				}
				string strFileName = Path.Combine(_lblsTmplsPath, "test.lbl");
				string strContent = String.Empty;
				if (File.Exists(strFileName) == false)
				{
					MessageBox.Show(string.Format(MultiLang.TR.Translate("AkUDpg-52", "Error when printing via the server. Test label file not found - '{0}'"), strFileName), MultiLang.TR.Translate("AkUDng-50", "Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}
				try
				{
					using (StreamReader sr = new StreamReader(strFileName))
					{
						strContent = sr.ReadToEnd();
					}
				}
				catch (Exception readEx)
				{
					MessageBox.Show(this, MultiLang.TR.Translate("AkUDmA-49", "Error when printing via the server:") + readEx.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}
				List<string> setSet = new List<string>();

				var prints = setSet.ToArray();
				object[] prints2 = new object[prints.Length];
				for (int i = 0; i < prints2.Length; i++)
				{
					prints2[i] = _connector.ToXml(new Alnotor.Warehouse.RowCollection());
				}
				bool bResult = db.PrintLabelTemplate(printer.Id, strContent, prints, prints2, 1);

				if (bResult == false)
				{
					MessageBox.Show(MultiLang.TR.Translate("AkUDng-51", "Error when printing via the server. For details, see the server_errors.log file in the server folder."), MultiLang.TR.Translate("AkUDng-50", "Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, MultiLang.TR.Translate("AkUDmA-49", "Error when printing via the server:") + ex.Message + " " + ex.StackTrace, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		#endregion

		private void wizardSample_Help(object sender, EventArgs e)
		{
			try
			{
				RunProcess.OpenPage(Alnotor.LR.Get("https://www.alnotor.ru/support/category:262/"), "");
			}
			catch
			{
			}
		}

		public virtual void ProcessEnd(object Sender, EventArgs e)
		{
			this.Invoke(new ThreadStart(delegate()
			{

			}));
		}

		private void linkLabel1_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			
		}

		private void pageWelcome_Click(object sender, EventArgs e)
		{
			
		}
		
		Tuple<int,int> GetLinkAreaFromResources(String s)
		{
			s.Replace(" ","");
			int index = s.IndexOf(",");
			string first = s.Substring(0, index);
			string second = s.Substring(index + 1, s.Length - index-1);
			return new Tuple<int, int>(Int32.Parse(first), Int32.Parse(second));
		}		

		private void linkLabelHelp_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			try
			{
				RunProcess.OpenPage("https://www.alnotor.ru/support/category:262/", "");
			}
			catch
			{
			}
		}
	}
}
