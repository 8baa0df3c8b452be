namespace Alnotor.PocketSetup
{
    partial class MainFormAdb
    {
        private System.Windows.Forms.LinkLabel linkLabel3;
        private System.Windows.Forms.LinkLabel linkLabel7;
        private System.Windows.Forms.Button loadPresetButton;

        /// <summary>
        /// Builds the form's controls: the wait, no-ActiveSync, Android and main panels.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.waitPanel = new System.Windows.Forms.Panel();
            this.loadingCircle1 = new MRG.Controls.UI.LoadingCircle();
            this.mainPanel = new System.Windows.Forms.Panel();
            this.installPanel = new System.Windows.Forms.Panel();
            this.infoPanel = new System.Windows.Forms.Panel();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.presetsBox = new System.Windows.Forms.ComboBox();
            this.groupBox8 = new System.Windows.Forms.GroupBox();
            this.copyToBufferButton = new System.Windows.Forms.Button();
            this.deviceCodeTextBox = new System.Windows.Forms.TextBox();
            this.getDeviceCodeButton = new System.Windows.Forms.Button();
            this.waitLabel = new System.Windows.Forms.Label();
            this.groupBox9 = new System.Windows.Forms.GroupBox();
            this.configPropsPanel = new System.Windows.Forms.Panel();
            this.label13 = new System.Windows.Forms.Label();
            this.configSelectPanel = new System.Windows.Forms.Panel();
            this.chooseConfigComboBox = new System.Windows.Forms.ComboBox();
            this.configDescrLabel = new System.Windows.Forms.Label();
            this.configDateLabel = new System.Windows.Forms.Label();
            this.configAuthorLabel = new System.Windows.Forms.Label();
            this.label21 = new System.Windows.Forms.Label();
            this.groupBox10 = new System.Windows.Forms.GroupBox();
            this.setupButton = new System.Windows.Forms.Button();
            this.exitButton = new System.Windows.Forms.Button();
            this.tsdPictureBox = new System.Windows.Forms.PictureBox();
            this.simplePropsPanel = new System.Windows.Forms.Panel();
            this.groupBox7 = new System.Windows.Forms.GroupBox();
            this.modPathButton = new System.Windows.Forms.RadioButton();
            this.defaultPathButton = new System.Windows.Forms.RadioButton();
            this.whdocsBox = new System.Windows.Forms.ComboBox();
            this.advOpsButton = new System.Windows.Forms.Button();
            this.serverConfigBox = new System.Windows.Forms.GroupBox();
            this.webServiceUrlTextBox = new System.Windows.Forms.ComboBox();
            this.checkConnectionButton = new System.Windows.Forms.Button();
            this.nomenuBox = new System.Windows.Forms.CheckBox();
            this.kioskBox = new System.Windows.Forms.CheckBox();
            this.advPropsPanel = new System.Windows.Forms.Panel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.advServerPropsPanel = new System.Windows.Forms.Panel();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.delayConnectionBox = new System.Windows.Forms.NumericUpDown();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.syncOnlineBox = new System.Windows.Forms.NumericUpDown();
            this.label11 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.label9 = new System.Windows.Forms.Label();
            this.checkConnectionBox = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.syncTimeBox = new System.Windows.Forms.CheckBox();
            this.label17 = new System.Windows.Forms.Label();
            this.label18 = new System.Windows.Forms.Label();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.networkNameBox = new System.Windows.Forms.TextBox();
            this.label19 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.domainTextBox = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.userTextBox = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.pswdTextBox = new System.Windows.Forms.TextBox();
            this.proxyTextBox = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.butGroup = new System.Windows.Forms.GroupBox();
            this.changeUserBox = new System.Windows.Forms.ComboBox();
            this.label20 = new System.Windows.Forms.Label();
            this.enterComboBox = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.blockWindowBox = new System.Windows.Forms.ComboBox();
            this.label7 = new System.Windows.Forms.Label();
            this.escComboBox = new System.Windows.Forms.ComboBox();
            this.label15 = new System.Windows.Forms.Label();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.soundsBox = new System.Windows.Forms.CheckBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.vibrateDeviceBox = new System.Windows.Forms.NumericUpDown();
            this.label16 = new System.Windows.Forms.Label();
            this.vibrateBox = new System.Windows.Forms.CheckBox();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.processLogBox = new System.Windows.Forms.CheckBox();
            this.label14 = new System.Windows.Forms.Label();
            this.versionBox = new System.Windows.Forms.ComboBox();
            this.blockBox = new System.Windows.Forms.CheckBox();
            this.autorunBox = new System.Windows.Forms.CheckBox();
            this.loadConfigCircle = new MRG.Controls.UI.LoadingCircle();
            this.notFoundDeviceLabel = new System.Windows.Forms.Label();
            this.noactiveSyncPanel = new System.Windows.Forms.Panel();
            this.activeSyncLinkLabel = new System.Windows.Forms.LinkLabel();
            this.label22 = new System.Windows.Forms.Label();
            this.deviceManager64LinkLabel = new System.Windows.Forms.LinkLabel();
            this.deviceManager32LinkLabel = new System.Windows.Forms.LinkLabel();
            this.label23 = new System.Windows.Forms.Label();
            this.addinsButton = new System.Windows.Forms.Button();
            this.gzipBox = new System.Windows.Forms.CheckBox();
            this.msServerIpBox = new System.Windows.Forms.ComboBox();
            this.msIpLabel = new System.Windows.Forms.Label();
            this.androidPanel = new System.Windows.Forms.Panel();
            this.label24 = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label27 = new System.Windows.Forms.Label();
            this.label28 = new System.Windows.Forms.Label();
            this.label25 = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.pictureBox5 = new System.Windows.Forms.PictureBox();
            this.pictureBox4 = new System.Windows.Forms.PictureBox();
            this.linkLabel4 = new System.Windows.Forms.LinkLabel();
            this.linkLabel6 = new System.Windows.Forms.LinkLabel();
            this.linkLabel5 = new System.Windows.Forms.LinkLabel();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.pictureBox3 = new System.Windows.Forms.PictureBox();
            this.pictureBox7 = new System.Windows.Forms.PictureBox();
            this.pictureBox6 = new System.Windows.Forms.PictureBox();
            this.linkLabel1 = new System.Windows.Forms.LinkLabel();
            this.linkLabel2 = new System.Windows.Forms.LinkLabel();
            this.label6 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label31 = new System.Windows.Forms.Label();
            this.checkBoxAutoRun = new System.Windows.Forms.CheckBox();
            this.checkBoxKiosk = new System.Windows.Forms.CheckBox();
            this.label32 = new System.Windows.Forms.Label();
            this.panelNoAdb = new System.Windows.Forms.Panel();
            this.linkLabelGotoHelpADB = new System.Windows.Forms.LinkLabel();
            this.buttonInstallAdb = new System.Windows.Forms.Button();
            this.loadingCircleAdbInstall = new MRG.Controls.UI.LoadingCircle();
            this.linkLabel3 = new System.Windows.Forms.LinkLabel();
            this.linkLabel7 = new System.Windows.Forms.LinkLabel();
            this.loadPresetButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // mainPanel
            this.mainPanel.Name = "mainPanel";
            this.mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Controls.Add(this.mainPanel);
            // waitPanel
            this.waitPanel.Name = "waitPanel";
            this.waitPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Controls.Add(this.waitPanel);
            // noactiveSyncPanel
            this.noactiveSyncPanel.Name = "noactiveSyncPanel";
            this.noactiveSyncPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Controls.Add(this.noactiveSyncPanel);
            // androidPanel
            this.androidPanel.Name = "androidPanel";
            this.androidPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Controls.Add(this.androidPanel);
            // loadingCircle1
            this.loadingCircle1.Name = "loadingCircle1";
            this.loadingCircle1.Location = new System.Drawing.Point(270, 180);
            this.loadingCircle1.Size = new System.Drawing.Size(100, 100);
            this.waitPanel.Controls.Add(this.loadingCircle1);
            // waitLabel
            this.waitLabel.Name = "waitLabel";
            this.waitLabel.Location = new System.Drawing.Point(20, 300);
            this.waitLabel.Size = new System.Drawing.Size(600, 40);
            this.waitLabel.Text = "Connect the mobile device (ActiveSync / Windows Mobile Device Center)...";
            this.waitPanel.Controls.Add(this.waitLabel);
            // label22
            this.label22.Name = "label22";
            this.label22.Location = new System.Drawing.Point(20, 20);
            this.label22.Size = new System.Drawing.Size(600, 20);
            this.label22.Text = "ActiveSync (Windows Mobile Device Center) is not installed.";
            this.noactiveSyncPanel.Controls.Add(this.label22);
            // activeSyncLinkLabel
            this.activeSyncLinkLabel.Name = "activeSyncLinkLabel";
            this.activeSyncLinkLabel.Location = new System.Drawing.Point(20, 44);
            this.activeSyncLinkLabel.Size = new System.Drawing.Size(200, 20);
            this.activeSyncLinkLabel.Text = "ActiveSync";
            this.noactiveSyncPanel.Controls.Add(this.activeSyncLinkLabel);
            // label23
            this.label23.Name = "label23";
            this.label23.Location = new System.Drawing.Point(20, 80);
            this.label23.Size = new System.Drawing.Size(600, 20);
            this.label23.Text = "Windows Mobile Device Center:";
            this.noactiveSyncPanel.Controls.Add(this.label23);
            // deviceManager32LinkLabel
            this.deviceManager32LinkLabel.Name = "deviceManager32LinkLabel";
            this.deviceManager32LinkLabel.Location = new System.Drawing.Point(20, 104);
            this.deviceManager32LinkLabel.Size = new System.Drawing.Size(100, 20);
            this.deviceManager32LinkLabel.Text = "32-bit";
            this.noactiveSyncPanel.Controls.Add(this.deviceManager32LinkLabel);
            // deviceManager64LinkLabel
            this.deviceManager64LinkLabel.Name = "deviceManager64LinkLabel";
            this.deviceManager64LinkLabel.Location = new System.Drawing.Point(130, 104);
            this.deviceManager64LinkLabel.Size = new System.Drawing.Size(100, 20);
            this.deviceManager64LinkLabel.Text = "64-bit";
            this.noactiveSyncPanel.Controls.Add(this.deviceManager64LinkLabel);
            // label24
            this.label24.Name = "label24";
            this.label24.Location = new System.Drawing.Point(20, 20);
            this.label24.Size = new System.Drawing.Size(600, 20);
            this.label24.Text = "Android device connected";
            this.androidPanel.Controls.Add(this.label24);
            // label25
            this.label25.Name = "label25";
            this.label25.Location = new System.Drawing.Point(20, 44);
            this.label25.Size = new System.Drawing.Size(600, 20);
            this.androidPanel.Controls.Add(this.label25);
            // label27
            this.label27.Name = "label27";
            this.label27.Location = new System.Drawing.Point(20, 68);
            this.label27.Size = new System.Drawing.Size(600, 20);
            this.androidPanel.Controls.Add(this.label27);
            // label28
            this.label28.Name = "label28";
            this.label28.Location = new System.Drawing.Point(20, 92);
            this.label28.Size = new System.Drawing.Size(600, 20);
            this.androidPanel.Controls.Add(this.label28);
            // label6
            this.label6.Name = "label6";
            this.label6.Location = new System.Drawing.Point(20, 116);
            this.label6.Size = new System.Drawing.Size(600, 20);
            this.androidPanel.Controls.Add(this.label6);
            // label8
            this.label8.Name = "label8";
            this.label8.Location = new System.Drawing.Point(20, 140);
            this.label8.Size = new System.Drawing.Size(600, 20);
            this.androidPanel.Controls.Add(this.label8);
            // label31
            this.label31.Name = "label31";
            this.label31.Location = new System.Drawing.Point(20, 164);
            this.label31.Size = new System.Drawing.Size(600, 20);
            this.androidPanel.Controls.Add(this.label31);
            // panel2
            this.panel2.Name = "panel2";
            this.panel2.Location = new System.Drawing.Point(20, 330);
            this.panel2.Size = new System.Drawing.Size(580, 76);
            this.panel2.AutoSize = true;
            this.androidPanel.Controls.Add(this.panel2);
            // checkBoxAutoRun
            this.checkBoxAutoRun.Name = "checkBoxAutoRun";
            this.checkBoxAutoRun.Location = new System.Drawing.Point(20, 196);
            this.checkBoxAutoRun.Size = new System.Drawing.Size(200, 20);
            this.checkBoxAutoRun.Text = "Start with the device";
            this.androidPanel.Controls.Add(this.checkBoxAutoRun);
            // checkBoxKiosk
            this.checkBoxKiosk.Name = "checkBoxKiosk";
            this.checkBoxKiosk.Location = new System.Drawing.Point(230, 196);
            this.checkBoxKiosk.Size = new System.Drawing.Size(200, 20);
            this.checkBoxKiosk.Text = "Kiosk mode";
            this.androidPanel.Controls.Add(this.checkBoxKiosk);
            // buttonInstallAdb
            this.buttonInstallAdb.Name = "buttonInstallAdb";
            this.buttonInstallAdb.Location = new System.Drawing.Point(20, 226);
            this.buttonInstallAdb.Size = new System.Drawing.Size(90, 24);
            this.buttonInstallAdb.Text = "Install";
            this.androidPanel.Controls.Add(this.buttonInstallAdb);
            // loadingCircleAdbInstall
            this.loadingCircleAdbInstall.Name = "loadingCircleAdbInstall";
            this.loadingCircleAdbInstall.Location = new System.Drawing.Point(120, 220);
            this.loadingCircleAdbInstall.Size = new System.Drawing.Size(100, 100);
            this.androidPanel.Controls.Add(this.loadingCircleAdbInstall);
            // panelNoAdb
            this.panelNoAdb.Name = "panelNoAdb";
            this.panelNoAdb.Location = new System.Drawing.Point(20, 420);
            this.panelNoAdb.Size = new System.Drawing.Size(580, 24);
            this.panelNoAdb.AutoSize = true;
            this.androidPanel.Controls.Add(this.panelNoAdb);
            // pictureBox1
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Location = new System.Drawing.Point(0, 0);
            this.pictureBox1.Size = new System.Drawing.Size(48, 48);
            this.panel2.Controls.Add(this.pictureBox1);
            // pictureBox2
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Location = new System.Drawing.Point(82, 0);
            this.pictureBox2.Size = new System.Drawing.Size(48, 48);
            this.panel2.Controls.Add(this.pictureBox2);
            // pictureBox3
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.Location = new System.Drawing.Point(164, 0);
            this.pictureBox3.Size = new System.Drawing.Size(48, 48);
            this.panel2.Controls.Add(this.pictureBox3);
            // pictureBox4
            this.pictureBox4.Name = "pictureBox4";
            this.pictureBox4.Location = new System.Drawing.Point(246, 0);
            this.pictureBox4.Size = new System.Drawing.Size(48, 48);
            this.panel2.Controls.Add(this.pictureBox4);
            // pictureBox5
            this.pictureBox5.Name = "pictureBox5";
            this.pictureBox5.Location = new System.Drawing.Point(328, 0);
            this.pictureBox5.Size = new System.Drawing.Size(48, 48);
            this.panel2.Controls.Add(this.pictureBox5);
            // pictureBox6
            this.pictureBox6.Name = "pictureBox6";
            this.pictureBox6.Location = new System.Drawing.Point(410, 0);
            this.pictureBox6.Size = new System.Drawing.Size(48, 48);
            this.panel2.Controls.Add(this.pictureBox6);
            // pictureBox7
            this.pictureBox7.Name = "pictureBox7";
            this.pictureBox7.Location = new System.Drawing.Point(492, 0);
            this.pictureBox7.Size = new System.Drawing.Size(48, 48);
            this.panel2.Controls.Add(this.pictureBox7);
            // linkLabel1
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.Location = new System.Drawing.Point(0, 56);
            this.linkLabel1.Size = new System.Drawing.Size(76, 20);
            this.linkLabel1.Text = "Help";
            this.panel2.Controls.Add(this.linkLabel1);
            // linkLabel2
            this.linkLabel2.Name = "linkLabel2";
            this.linkLabel2.Location = new System.Drawing.Point(82, 56);
            this.linkLabel2.Size = new System.Drawing.Size(76, 20);
            this.linkLabel2.Text = "Help";
            this.panel2.Controls.Add(this.linkLabel2);
            // linkLabel3
            this.linkLabel3.Name = "linkLabel3";
            this.linkLabel3.Location = new System.Drawing.Point(164, 56);
            this.linkLabel3.Size = new System.Drawing.Size(76, 20);
            this.linkLabel3.Text = "Support";
            this.panel2.Controls.Add(this.linkLabel3);
            // linkLabel4
            this.linkLabel4.Name = "linkLabel4";
            this.linkLabel4.Location = new System.Drawing.Point(246, 56);
            this.linkLabel4.Size = new System.Drawing.Size(76, 20);
            this.linkLabel4.Text = "Support";
            this.panel2.Controls.Add(this.linkLabel4);
            // linkLabel5
            this.linkLabel5.Name = "linkLabel5";
            this.linkLabel5.Location = new System.Drawing.Point(328, 56);
            this.linkLabel5.Size = new System.Drawing.Size(76, 20);
            this.linkLabel5.Text = "Help";
            this.panel2.Controls.Add(this.linkLabel5);
            // linkLabel6
            this.linkLabel6.Name = "linkLabel6";
            this.linkLabel6.Location = new System.Drawing.Point(410, 56);
            this.linkLabel6.Size = new System.Drawing.Size(76, 20);
            this.linkLabel6.Text = "Help";
            this.panel2.Controls.Add(this.linkLabel6);
            // linkLabel7
            this.linkLabel7.Name = "linkLabel7";
            this.linkLabel7.Location = new System.Drawing.Point(492, 56);
            this.linkLabel7.Size = new System.Drawing.Size(76, 20);
            this.linkLabel7.Text = "Help";
            this.panel2.Controls.Add(this.linkLabel7);
            // label32
            this.label32.Name = "label32";
            this.label32.Location = new System.Drawing.Point(0, 0);
            this.label32.Size = new System.Drawing.Size(300, 20);
            this.label32.Text = "adb does not see the device.";
            this.panelNoAdb.Controls.Add(this.label32);
            // linkLabelGotoHelpADB
            this.linkLabelGotoHelpADB.Name = "linkLabelGotoHelpADB";
            this.linkLabelGotoHelpADB.Location = new System.Drawing.Point(300, 0);
            this.linkLabelGotoHelpADB.Size = new System.Drawing.Size(100, 20);
            this.linkLabelGotoHelpADB.Text = "Help";
            this.panelNoAdb.Controls.Add(this.linkLabelGotoHelpADB);
            // installPanel
            this.installPanel.Name = "installPanel";
            this.installPanel.Location = new System.Drawing.Point(8, 8);
            this.installPanel.Size = new System.Drawing.Size(624, 104);
            this.mainPanel.Controls.Add(this.installPanel);
            // configSelectPanel
            this.configSelectPanel.Name = "configSelectPanel";
            this.configSelectPanel.Location = new System.Drawing.Point(8, 116);
            this.configSelectPanel.Size = new System.Drawing.Size(624, 76);
            this.mainPanel.Controls.Add(this.configSelectPanel);
            // simplePropsPanel
            this.simplePropsPanel.Name = "simplePropsPanel";
            this.simplePropsPanel.Location = new System.Drawing.Point(8, 196);
            this.simplePropsPanel.Size = new System.Drawing.Size(624, 340);
            this.mainPanel.Controls.Add(this.simplePropsPanel);
            // advPropsPanel
            this.advPropsPanel.Name = "advPropsPanel";
            this.advPropsPanel.Location = new System.Drawing.Point(8, 196);
            this.advPropsPanel.Size = new System.Drawing.Size(624, 340);
            this.mainPanel.Controls.Add(this.advPropsPanel);
            // infoPanel
            this.infoPanel.Name = "infoPanel";
            this.infoPanel.Location = new System.Drawing.Point(160, 544);
            this.infoPanel.Size = new System.Drawing.Size(232, 48);
            this.mainPanel.Controls.Add(this.infoPanel);
            // groupBox10
            this.groupBox10.Name = "groupBox10";
            this.groupBox10.Location = new System.Drawing.Point(400, 540);
            this.groupBox10.Size = new System.Drawing.Size(232, 52);
            this.groupBox10.Text = "";
            this.mainPanel.Controls.Add(this.groupBox10);
            // label13
            this.label13.Name = "label13";
            this.label13.Location = new System.Drawing.Point(0, 4);
            this.label13.Size = new System.Drawing.Size(96, 20);
            this.label13.Text = "Device model:";
            this.installPanel.Controls.Add(this.label13);
            // presetsBox
            this.presetsBox.Name = "presetsBox";
            this.presetsBox.Location = new System.Drawing.Point(100, 0);
            this.presetsBox.Size = new System.Drawing.Size(200, 21);
            this.presetsBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.installPanel.Controls.Add(this.presetsBox);
            // loadPresetButton
            this.loadPresetButton.Name = "loadPresetButton";
            this.loadPresetButton.Location = new System.Drawing.Point(306, 0);
            this.loadPresetButton.Size = new System.Drawing.Size(80, 23);
            this.loadPresetButton.Text = "Load";
            this.installPanel.Controls.Add(this.loadPresetButton);
            // notFoundDeviceLabel
            this.notFoundDeviceLabel.Name = "notFoundDeviceLabel";
            this.notFoundDeviceLabel.Location = new System.Drawing.Point(154, 28);
            this.notFoundDeviceLabel.Size = new System.Drawing.Size(232, 40);
            this.notFoundDeviceLabel.Text = "Mobile device model not detected: choose the preset.";
            this.installPanel.Controls.Add(this.notFoundDeviceLabel);
            // tsdPictureBox
            this.tsdPictureBox.Name = "tsdPictureBox";
            this.tsdPictureBox.Location = new System.Drawing.Point(100, 28);
            this.tsdPictureBox.Size = new System.Drawing.Size(48, 48);
            this.installPanel.Controls.Add(this.tsdPictureBox);
            // groupBox8
            this.groupBox8.Name = "groupBox8";
            this.groupBox8.Location = new System.Drawing.Point(400, 0);
            this.groupBox8.Size = new System.Drawing.Size(224, 100);
            this.groupBox8.Text = "Device code";
            this.installPanel.Controls.Add(this.groupBox8);
            // deviceCodeTextBox
            this.deviceCodeTextBox.Name = "deviceCodeTextBox";
            this.deviceCodeTextBox.Location = new System.Drawing.Point(8, 20);
            this.deviceCodeTextBox.Size = new System.Drawing.Size(208, 21);
            this.groupBox8.Controls.Add(this.deviceCodeTextBox);
            // getDeviceCodeButton
            this.getDeviceCodeButton.Name = "getDeviceCodeButton";
            this.getDeviceCodeButton.Location = new System.Drawing.Point(8, 50);
            this.getDeviceCodeButton.Size = new System.Drawing.Size(100, 24);
            this.getDeviceCodeButton.Text = "Get";
            this.groupBox8.Controls.Add(this.getDeviceCodeButton);
            // copyToBufferButton
            this.copyToBufferButton.Name = "copyToBufferButton";
            this.copyToBufferButton.Location = new System.Drawing.Point(116, 50);
            this.copyToBufferButton.Size = new System.Drawing.Size(100, 24);
            this.copyToBufferButton.Text = "Copy";
            this.groupBox8.Controls.Add(this.copyToBufferButton);
            // label21
            this.label21.Name = "label21";
            this.label21.Location = new System.Drawing.Point(0, 4);
            this.label21.Size = new System.Drawing.Size(96, 20);
            this.label21.Text = "Configuration:";
            this.configSelectPanel.Controls.Add(this.label21);
            // chooseConfigComboBox
            this.chooseConfigComboBox.Name = "chooseConfigComboBox";
            this.chooseConfigComboBox.Location = new System.Drawing.Point(100, 0);
            this.chooseConfigComboBox.Size = new System.Drawing.Size(470, 21);
            this.chooseConfigComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.configSelectPanel.Controls.Add(this.chooseConfigComboBox);
            // loadConfigCircle
            this.loadConfigCircle.Name = "loadConfigCircle";
            this.loadConfigCircle.Location = new System.Drawing.Point(580, 0);
            this.loadConfigCircle.Size = new System.Drawing.Size(44, 44);
            this.configSelectPanel.Controls.Add(this.loadConfigCircle);
            // configPropsPanel
            this.configPropsPanel.Name = "configPropsPanel";
            this.configPropsPanel.Location = new System.Drawing.Point(100, 26);
            this.configPropsPanel.Size = new System.Drawing.Size(470, 44);
            this.configPropsPanel.AutoSize = true;
            this.configSelectPanel.Controls.Add(this.configPropsPanel);
            // configAuthorLabel
            this.configAuthorLabel.Name = "configAuthorLabel";
            this.configAuthorLabel.Location = new System.Drawing.Point(0, 0);
            this.configAuthorLabel.Size = new System.Drawing.Size(230, 20);
            this.configPropsPanel.Controls.Add(this.configAuthorLabel);
            // configDateLabel
            this.configDateLabel.Name = "configDateLabel";
            this.configDateLabel.Location = new System.Drawing.Point(236, 0);
            this.configDateLabel.Size = new System.Drawing.Size(230, 20);
            this.configPropsPanel.Controls.Add(this.configDateLabel);
            // configDescrLabel
            this.configDescrLabel.Name = "configDescrLabel";
            this.configDescrLabel.Location = new System.Drawing.Point(0, 24);
            this.configDescrLabel.Size = new System.Drawing.Size(466, 20);
            this.configPropsPanel.Controls.Add(this.configDescrLabel);
            // groupBox7
            this.groupBox7.Name = "groupBox7";
            this.groupBox7.Location = new System.Drawing.Point(0, 0);
            this.groupBox7.Size = new System.Drawing.Size(304, 100);
            this.groupBox7.Text = "Documents folder";
            this.simplePropsPanel.Controls.Add(this.groupBox7);
            // serverConfigBox
            this.serverConfigBox.Name = "serverConfigBox";
            this.serverConfigBox.Location = new System.Drawing.Point(312, 0);
            this.serverConfigBox.Size = new System.Drawing.Size(312, 100);
            this.serverConfigBox.Text = "Server";
            this.simplePropsPanel.Controls.Add(this.serverConfigBox);
            // kioskBox
            this.kioskBox.Name = "kioskBox";
            this.kioskBox.Location = new System.Drawing.Point(0, 108);
            this.kioskBox.Size = new System.Drawing.Size(150, 20);
            this.kioskBox.Text = "Kiosk";
            this.simplePropsPanel.Controls.Add(this.kioskBox);
            // nomenuBox
            this.nomenuBox.Name = "nomenuBox";
            this.nomenuBox.Location = new System.Drawing.Point(156, 108);
            this.nomenuBox.Size = new System.Drawing.Size(150, 20);
            this.nomenuBox.Text = "No menu";
            this.simplePropsPanel.Controls.Add(this.nomenuBox);
            // autorunBox
            this.autorunBox.Name = "autorunBox";
            this.autorunBox.Location = new System.Drawing.Point(0, 132);
            this.autorunBox.Size = new System.Drawing.Size(150, 20);
            this.autorunBox.Text = "Autorun";
            this.simplePropsPanel.Controls.Add(this.autorunBox);
            // blockBox
            this.blockBox.Name = "blockBox";
            this.blockBox.Location = new System.Drawing.Point(156, 132);
            this.blockBox.Size = new System.Drawing.Size(150, 20);
            this.blockBox.Text = "Block";
            this.simplePropsPanel.Controls.Add(this.blockBox);
            // advOpsButton
            this.advOpsButton.Name = "advOpsButton";
            this.advOpsButton.Location = new System.Drawing.Point(8, 560);
            this.advOpsButton.Size = new System.Drawing.Size(140, 24);
            this.advOpsButton.Text = "Advanced settings...";
            this.mainPanel.Controls.Add(this.advOpsButton);
            // addinsButton
            this.addinsButton.Name = "addinsButton";
            this.addinsButton.Location = new System.Drawing.Point(0, 162);
            this.addinsButton.Size = new System.Drawing.Size(100, 24);
            this.addinsButton.Text = "Add-ins...";
            this.simplePropsPanel.Controls.Add(this.addinsButton);
            // defaultPathButton
            this.defaultPathButton.Name = "defaultPathButton";
            this.defaultPathButton.Location = new System.Drawing.Point(8, 20);
            this.defaultPathButton.Size = new System.Drawing.Size(200, 20);
            this.defaultPathButton.Text = "Default";
            this.groupBox7.Controls.Add(this.defaultPathButton);
            // modPathButton
            this.modPathButton.Name = "modPathButton";
            this.modPathButton.Location = new System.Drawing.Point(8, 46);
            this.modPathButton.Size = new System.Drawing.Size(70, 20);
            this.modPathButton.Text = "Other:";
            this.groupBox7.Controls.Add(this.modPathButton);
            // whdocsBox
            this.whdocsBox.Name = "whdocsBox";
            this.whdocsBox.Location = new System.Drawing.Point(80, 45);
            this.whdocsBox.Size = new System.Drawing.Size(216, 21);
            this.whdocsBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.groupBox7.Controls.Add(this.whdocsBox);
            // webServiceUrlTextBox
            this.webServiceUrlTextBox.Name = "webServiceUrlTextBox";
            this.webServiceUrlTextBox.Location = new System.Drawing.Point(8, 20);
            this.webServiceUrlTextBox.Size = new System.Drawing.Size(200, 21);
            this.serverConfigBox.Controls.Add(this.webServiceUrlTextBox);
            // checkConnectionButton
            this.checkConnectionButton.Name = "checkConnectionButton";
            this.checkConnectionButton.Location = new System.Drawing.Point(214, 19);
            this.checkConnectionButton.Size = new System.Drawing.Size(90, 23);
            this.checkConnectionButton.Text = "Check";
            this.serverConfigBox.Controls.Add(this.checkConnectionButton);
            // msIpLabel
            this.msIpLabel.Name = "msIpLabel";
            this.msIpLabel.Location = new System.Drawing.Point(8, 48);
            this.msIpLabel.Size = new System.Drawing.Size(70, 20);
            this.msIpLabel.Text = "Server IP:";
            this.serverConfigBox.Controls.Add(this.msIpLabel);
            // msServerIpBox
            this.msServerIpBox.Name = "msServerIpBox";
            this.msServerIpBox.Location = new System.Drawing.Point(80, 46);
            this.msServerIpBox.Size = new System.Drawing.Size(128, 21);
            this.serverConfigBox.Controls.Add(this.msServerIpBox);
            // gzipBox
            this.gzipBox.Name = "gzipBox";
            this.gzipBox.Location = new System.Drawing.Point(8, 72);
            this.gzipBox.Size = new System.Drawing.Size(200, 20);
            this.gzipBox.Text = "Compression";
            this.serverConfigBox.Controls.Add(this.gzipBox);
            // panel1
            this.panel1.Name = "panel1";
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Size = new System.Drawing.Size(304, 26);
            this.panel1.AutoSize = true;
            this.advPropsPanel.Controls.Add(this.panel1);
            // advServerPropsPanel
            this.advServerPropsPanel.Name = "advServerPropsPanel";
            this.advServerPropsPanel.Location = new System.Drawing.Point(0, 30);
            this.advServerPropsPanel.Size = new System.Drawing.Size(304, 304);
            this.advServerPropsPanel.AutoSize = true;
            this.advPropsPanel.Controls.Add(this.advServerPropsPanel);
            // butGroup
            this.butGroup.Name = "butGroup";
            this.butGroup.Location = new System.Drawing.Point(312, 0);
            this.butGroup.Size = new System.Drawing.Size(312, 128);
            this.butGroup.Text = "Keys";
            this.advPropsPanel.Controls.Add(this.butGroup);
            // groupBox5
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Location = new System.Drawing.Point(312, 132);
            this.groupBox5.Size = new System.Drawing.Size(312, 48);
            this.groupBox5.Text = "Sounds";
            this.advPropsPanel.Controls.Add(this.groupBox5);
            // groupBox2
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Location = new System.Drawing.Point(312, 184);
            this.groupBox2.Size = new System.Drawing.Size(312, 48);
            this.groupBox2.Text = "Vibration";
            this.advPropsPanel.Controls.Add(this.groupBox2);
            // groupBox6
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.Location = new System.Drawing.Point(312, 236);
            this.groupBox6.Size = new System.Drawing.Size(312, 48);
            this.groupBox6.Text = "Log";
            this.advPropsPanel.Controls.Add(this.groupBox6);
            // label14
            this.label14.Name = "label14";
            this.label14.Location = new System.Drawing.Point(0, 4);
            this.label14.Size = new System.Drawing.Size(96, 20);
            this.label14.Text = "OS version:";
            this.panel1.Controls.Add(this.label14);
            // versionBox
            this.versionBox.Name = "versionBox";
            this.versionBox.Location = new System.Drawing.Point(100, 0);
            this.versionBox.Size = new System.Drawing.Size(120, 21);
            this.versionBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.panel1.Controls.Add(this.versionBox);
            // groupBox4
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Location = new System.Drawing.Point(0, 0);
            this.groupBox4.Size = new System.Drawing.Size(304, 72);
            this.groupBox4.Text = "Connection";
            this.advServerPropsPanel.Controls.Add(this.groupBox4);
            // groupBox1
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Location = new System.Drawing.Point(0, 76);
            this.groupBox1.Size = new System.Drawing.Size(304, 72);
            this.groupBox1.Text = "Synchronization";
            this.advServerPropsPanel.Controls.Add(this.groupBox1);
            // groupBox3
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Location = new System.Drawing.Point(0, 152);
            this.groupBox3.Size = new System.Drawing.Size(304, 152);
            this.groupBox3.Text = "Network";
            this.advServerPropsPanel.Controls.Add(this.groupBox3);
            // label9
            this.label9.Name = "label9";
            this.label9.Location = new System.Drawing.Point(8, 22);
            this.label9.Size = new System.Drawing.Size(90, 20);
            this.label9.Text = "Check every";
            this.groupBox4.Controls.Add(this.label9);
            // checkConnectionBox
            this.checkConnectionBox.Name = "checkConnectionBox";
            this.checkConnectionBox.Location = new System.Drawing.Point(100, 20);
            this.checkConnectionBox.Size = new System.Drawing.Size(50, 21);
            this.checkConnectionBox.Text = "7";
            this.groupBox4.Controls.Add(this.checkConnectionBox);
            // label10
            this.label10.Name = "label10";
            this.label10.Location = new System.Drawing.Point(154, 22);
            this.label10.Size = new System.Drawing.Size(30, 20);
            this.label10.Text = "s";
            this.groupBox4.Controls.Add(this.label10);
            // label11
            this.label11.Name = "label11";
            this.label11.Location = new System.Drawing.Point(8, 48);
            this.label11.Size = new System.Drawing.Size(90, 20);
            this.label11.Text = "Delay";
            this.groupBox4.Controls.Add(this.label11);
            // delayConnectionBox
            this.delayConnectionBox.Name = "delayConnectionBox";
            this.delayConnectionBox.Location = new System.Drawing.Point(100, 46);
            this.delayConnectionBox.Size = new System.Drawing.Size(50, 21);
            this.groupBox4.Controls.Add(this.delayConnectionBox);
            // label12
            this.label12.Name = "label12";
            this.label12.Location = new System.Drawing.Point(154, 48);
            this.label12.Size = new System.Drawing.Size(30, 20);
            this.label12.Text = "s";
            this.groupBox4.Controls.Add(this.label12);
            // checkBox1
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Location = new System.Drawing.Point(8, 20);
            this.checkBox1.Size = new System.Drawing.Size(70, 20);
            this.checkBox1.Text = "Online";
            this.groupBox1.Controls.Add(this.checkBox1);
            // syncOnlineBox
            this.syncOnlineBox.Name = "syncOnlineBox";
            this.syncOnlineBox.Location = new System.Drawing.Point(140, 20);
            this.syncOnlineBox.Size = new System.Drawing.Size(50, 21);
            this.groupBox1.Controls.Add(this.syncOnlineBox);
            // label17
            this.label17.Name = "label17";
            this.label17.Location = new System.Drawing.Point(80, 22);
            this.label17.Size = new System.Drawing.Size(60, 20);
            this.label17.Text = "Interval";
            this.groupBox1.Controls.Add(this.label17);
            // syncTimeBox
            this.syncTimeBox.Name = "syncTimeBox";
            this.syncTimeBox.Location = new System.Drawing.Point(8, 46);
            this.syncTimeBox.Size = new System.Drawing.Size(150, 20);
            this.syncTimeBox.Text = "Sync time";
            this.groupBox1.Controls.Add(this.syncTimeBox);
            // label18
            this.label18.Name = "label18";
            this.label18.Location = new System.Drawing.Point(194, 22);
            this.label18.Size = new System.Drawing.Size(40, 20);
            this.label18.Text = "min";
            this.groupBox1.Controls.Add(this.label18);
            // label19
            this.label19.Name = "label19";
            this.label19.Location = new System.Drawing.Point(8, 22);
            this.label19.Size = new System.Drawing.Size(90, 20);
            this.label19.Text = "Network name";
            this.groupBox3.Controls.Add(this.label19);
            // networkNameBox
            this.networkNameBox.Name = "networkNameBox";
            this.networkNameBox.Location = new System.Drawing.Point(100, 20);
            this.networkNameBox.Size = new System.Drawing.Size(196, 21);
            this.groupBox3.Controls.Add(this.networkNameBox);
            // label2
            this.label2.Name = "label2";
            this.label2.Location = new System.Drawing.Point(8, 48);
            this.label2.Size = new System.Drawing.Size(90, 20);
            this.label2.Text = "Domain";
            this.groupBox3.Controls.Add(this.label2);
            // domainTextBox
            this.domainTextBox.Name = "domainTextBox";
            this.domainTextBox.Location = new System.Drawing.Point(100, 46);
            this.domainTextBox.Size = new System.Drawing.Size(196, 21);
            this.groupBox3.Controls.Add(this.domainTextBox);
            // label3
            this.label3.Name = "label3";
            this.label3.Location = new System.Drawing.Point(8, 74);
            this.label3.Size = new System.Drawing.Size(90, 20);
            this.label3.Text = "User";
            this.groupBox3.Controls.Add(this.label3);
            // userTextBox
            this.userTextBox.Name = "userTextBox";
            this.userTextBox.Location = new System.Drawing.Point(100, 72);
            this.userTextBox.Size = new System.Drawing.Size(196, 21);
            this.groupBox3.Controls.Add(this.userTextBox);
            // label4
            this.label4.Name = "label4";
            this.label4.Location = new System.Drawing.Point(8, 100);
            this.label4.Size = new System.Drawing.Size(90, 20);
            this.label4.Text = "Password";
            this.groupBox3.Controls.Add(this.label4);
            // pswdTextBox
            this.pswdTextBox.Name = "pswdTextBox";
            this.pswdTextBox.Location = new System.Drawing.Point(100, 98);
            this.pswdTextBox.Size = new System.Drawing.Size(196, 21);
            this.pswdTextBox.UseSystemPasswordChar = true;
            this.groupBox3.Controls.Add(this.pswdTextBox);
            // label5
            this.label5.Name = "label5";
            this.label5.Location = new System.Drawing.Point(8, 126);
            this.label5.Size = new System.Drawing.Size(90, 20);
            this.label5.Text = "Proxy";
            this.groupBox3.Controls.Add(this.label5);
            // proxyTextBox
            this.proxyTextBox.Name = "proxyTextBox";
            this.proxyTextBox.Location = new System.Drawing.Point(100, 124);
            this.proxyTextBox.Size = new System.Drawing.Size(196, 21);
            this.groupBox3.Controls.Add(this.proxyTextBox);
            // label20
            this.label20.Name = "label20";
            this.label20.Location = new System.Drawing.Point(8, 22);
            this.label20.Size = new System.Drawing.Size(110, 20);
            this.label20.Text = "Change user";
            this.butGroup.Controls.Add(this.label20);
            // changeUserBox
            this.changeUserBox.Name = "changeUserBox";
            this.changeUserBox.Location = new System.Drawing.Point(120, 20);
            this.changeUserBox.Size = new System.Drawing.Size(184, 21);
            this.changeUserBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.butGroup.Controls.Add(this.changeUserBox);
            // label1
            this.label1.Name = "label1";
            this.label1.Location = new System.Drawing.Point(8, 48);
            this.label1.Size = new System.Drawing.Size(110, 20);
            this.label1.Text = "Enter";
            this.butGroup.Controls.Add(this.label1);
            // enterComboBox
            this.enterComboBox.Name = "enterComboBox";
            this.enterComboBox.Location = new System.Drawing.Point(120, 46);
            this.enterComboBox.Size = new System.Drawing.Size(184, 21);
            this.enterComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.butGroup.Controls.Add(this.enterComboBox);
            // label7
            this.label7.Name = "label7";
            this.label7.Location = new System.Drawing.Point(8, 74);
            this.label7.Size = new System.Drawing.Size(110, 20);
            this.label7.Text = "Block window";
            this.butGroup.Controls.Add(this.label7);
            // blockWindowBox
            this.blockWindowBox.Name = "blockWindowBox";
            this.blockWindowBox.Location = new System.Drawing.Point(120, 72);
            this.blockWindowBox.Size = new System.Drawing.Size(184, 21);
            this.blockWindowBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.butGroup.Controls.Add(this.blockWindowBox);
            // label15
            this.label15.Name = "label15";
            this.label15.Location = new System.Drawing.Point(8, 100);
            this.label15.Size = new System.Drawing.Size(110, 20);
            this.label15.Text = "Escape";
            this.butGroup.Controls.Add(this.label15);
            // escComboBox
            this.escComboBox.Name = "escComboBox";
            this.escComboBox.Location = new System.Drawing.Point(120, 98);
            this.escComboBox.Size = new System.Drawing.Size(184, 21);
            this.escComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.butGroup.Controls.Add(this.escComboBox);
            // soundsBox
            this.soundsBox.Name = "soundsBox";
            this.soundsBox.Location = new System.Drawing.Point(8, 20);
            this.soundsBox.Size = new System.Drawing.Size(200, 20);
            this.soundsBox.Text = "Play sounds";
            this.groupBox5.Controls.Add(this.soundsBox);
            // vibrateBox
            this.vibrateBox.Name = "vibrateBox";
            this.vibrateBox.Location = new System.Drawing.Point(8, 20);
            this.vibrateBox.Size = new System.Drawing.Size(100, 20);
            this.vibrateBox.Text = "Vibrate";
            this.groupBox2.Controls.Add(this.vibrateBox);
            // label16
            this.label16.Name = "label16";
            this.label16.Location = new System.Drawing.Point(176, 22);
            this.label16.Size = new System.Drawing.Size(60, 20);
            this.label16.Text = "Times";
            this.groupBox2.Controls.Add(this.label16);
            // vibrateDeviceBox
            this.vibrateDeviceBox.Name = "vibrateDeviceBox";
            this.vibrateDeviceBox.Location = new System.Drawing.Point(112, 19);
            this.vibrateDeviceBox.Size = new System.Drawing.Size(60, 21);
            this.groupBox2.Controls.Add(this.vibrateDeviceBox);
            // processLogBox
            this.processLogBox.Name = "processLogBox";
            this.processLogBox.Location = new System.Drawing.Point(8, 20);
            this.processLogBox.Size = new System.Drawing.Size(200, 20);
            this.processLogBox.Text = "Process log";
            this.groupBox6.Controls.Add(this.processLogBox);
            // setupButton
            this.setupButton.Name = "setupButton";
            this.setupButton.Location = new System.Drawing.Point(16, 18);
            this.setupButton.Size = new System.Drawing.Size(96, 24);
            this.setupButton.Text = "Install";
            this.groupBox10.Controls.Add(this.setupButton);
            // exitButton
            this.exitButton.Name = "exitButton";
            this.exitButton.Location = new System.Drawing.Point(120, 18);
            this.exitButton.Size = new System.Drawing.Size(96, 24);
            this.exitButton.Text = "Exit";
            this.groupBox10.Controls.Add(this.exitButton);
            this.mainPanel.AutoScroll = true;
            this.versionBox.Items.AddRange(new object[] { "", "WM", "WinCE" });
            this.versionBox.SelectedIndex = 0;
            this.defaultPathButton.Checked = true;
            this.timer1.Interval = 2000;
            this.noactiveSyncPanel.Visible = false;
            this.androidPanel.Visible = false;
            this.advPropsPanel.Visible = false;
            this.panelNoAdb.Visible = false;
            this.loadConfigCircle.Visible = false;
            this.loadingCircleAdbInstall.Visible = false;
            this.exitButton.Click += new System.EventHandler(this.ExitButton_Click);
            this.setupButton.Click += new System.EventHandler(this.OkButton_Click);
            this.checkBox1.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
            this.vibrateBox.CheckedChanged += new System.EventHandler(this.vibrateBox_CheckedChanged);
            this.versionBox.SelectedIndexChanged += new System.EventHandler(this.versionBox_SelectedIndexChanged);
            this.loadPresetButton.Click += new System.EventHandler(this.loadPresetButton_Click);
            this.presetsBox.SelectedIndexChanged += new System.EventHandler(this.presetsBox_SelectedIndexChanged);
            this.chooseConfigComboBox.SelectedIndexChanged += new System.EventHandler(this.chooseConfigComboBox_SelectedIndexChanged);
            this.defaultPathButton.CheckedChanged += new System.EventHandler(this.defaultPathButton_CheckedChanged);
            this.getDeviceCodeButton.Click += new System.EventHandler(this.getDeviceCodeButton_Click);
            this.copyToBufferButton.Click += new System.EventHandler(this.copyToBufferButton_Click);
            this.advOpsButton.Click += new System.EventHandler(this.advOpsButton_Click);
            this.whdocsBox.TextChanged += new System.EventHandler(this.whdocsBox_TextChanged);
            this.activeSyncLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.activeSyncLinkLabel_LinkClicked);
            this.deviceManager32LinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.deviceManager32LinkLabel_LinkClicked);
            this.deviceManager64LinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.deviceManager64LinkLabel_LinkClicked);
            this.addinsButton.Click += new System.EventHandler(this.addinsButton_Click);
            this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LinkClicked);
            this.linkLabel3.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LinkClicked);
            this.linkLabel2.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel2_LinkClicked);
            this.linkLabel4.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel4_LinkClicked);
            this.linkLabel5.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel5_LinkClicked);
            this.linkLabel6.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel6_LinkClicked);
            this.linkLabel7.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel7_LinkClicked);
            this.linkLabelGotoHelpADB.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelGotoHelpADB_LinkClicked);
            this.pictureBox2.Click += new System.EventHandler(this.APKpicture_Click);
            this.pictureBox2.MouseHover += new System.EventHandler(this.APKpictureBox_MouseHover);
            this.pictureBox3.Click += new System.EventHandler(this.Marketpicture_Click);
            this.pictureBox3.MouseHover += new System.EventHandler(this.MarketpictureBox_MouseHover);
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            this.buttonInstallAdb.Click += new System.EventHandler(this.adbInstall_Click);
            this.Load += new System.EventHandler(this.MainFormAdb_Load);
            this.ClientSize = new System.Drawing.Size(640, 600);
            this.Name = "MainFormAdb";
            this.Text = "ZalvaVik client installer";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
        }
    }
}
