/*
 * Shows a fixed dialog where the user picks an exchange file format, a text encoding, the terminal
 * upload and download folders and a set of import and export flags, and exposes each choice as a
 * property. Most properties read and write their control directly, so values set before ShowDialog
 * appear in the controls, and values read afterwards reflect the user's edits. The format works
 * differently: CurrentFormat's setter checks the matching radio button, and OnClosed writes the
 * checked button back into the stored format. The constructor fills the incorrect-row combo box
 * from a map of translated labels to enum values, and IncorrectRowBehavior uses that map in both
 * directions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using NPOI.XSSF.UserModel;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System.Drawing;
using System.Text;
using Alnotor.DataCollection;

namespace Alnotor.ZalvaVik
{
    #region ExchangeParamsForm class

    /// <summary>
    /// Окно параметров обмена
    /// </summary>
    public class ExchangeParamsForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton radioButton1;
        private System.Windows.Forms.RadioButton radioButton2;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.RadioButton radioButton3;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox toTerminalTextBox;
        /// <summary>
        /// Holds the folder path for data received from the terminal; FromTerminalPath reads and
        /// writes it.
        /// </summary>
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button selectToTerminalButton;
        private System.Windows.Forms.Button selectFromTerminalButton;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox checkLineTextBox;
        private System.Windows.Forms.CheckBox notDeleteDocsCheckBox;
        private System.Windows.Forms.CheckBox notReadFirstStringcheckBox;
        private System.Windows.Forms.CheckBox overwriteProductsCheckBox;
        private System.Windows.Forms.CheckBox overwriteCellsCheckBox;
        /// <summary>
        /// radioButton0 through radioButton3 stand for Xlsx, Xls, CsvComma and Csv in that order,
        /// as CurrentFormat and OnClosed map them.
        /// </summary>
        private System.Windows.Forms.RadioButton radioButton0;
        private System.Windows.Forms.CheckBox overwriteUsersCheckBox;
        private ComboBox encodingComboBox;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.CheckBox isGoodBadCheckBox;
        private System.Windows.Forms.CheckBox createNamesLookupBox;
        /// <summary>
        /// Maps each translated label shown in IncorrectRowBehaviorComboBox to its enum value; the
        /// combo items are these same strings, so the selected text is always a valid key.
        /// </summary>
        private Dictionary<string, IncorrectRowBehaviorEnum> incorrectRowBehaviorRuMap;
        private System.Windows.Forms.ComboBox IncorrectRowBehaviorComboBox;
        private System.Windows.Forms.Label label5;
        /// <summary>
        /// Обязательная переменная конструктора.
        /// </summary>
        private System.ComponentModel.Container components;
        private System.Windows.Forms.CheckBox overwriteOutputFilesCheckBox;
        /// <summary>
        /// Stored format; CurrentFormat sets it, and OnClosed overwrites it from the radio buttons.
        /// </summary>
        private ExchangeFormat currentFormat;

        /// <summary>
        /// Builds the label-to-behavior map and adds its keys as combo items. If two translations
        /// came out as the same text, the collection initializer would throw ArgumentException for
        /// the duplicate key. No item is selected here, so until the setter runs or the user picks
        /// one, SelectedItem stays null.
        /// </summary>
        private void LoadIncorrectRowBehaviorRuMap()
        {
            incorrectRowBehaviorRuMap = new Dictionary<string, IncorrectRowBehaviorEnum>()
            {
                { MultiLang.TR.Translate("AUz_5w-129","Halt with error"), IncorrectRowBehaviorEnum.error },
                { MultiLang.TR.Translate("AUz_6A-130","Continue with writing to log"), IncorrectRowBehaviorEnum.warn },
                { MultiLang.TR.Translate("AUz_6g-131","Continue without writing to log"), IncorrectRowBehaviorEnum.silent }
            };
            
            var items = IncorrectRowBehaviorComboBox.Items;
            foreach (var option in incorrectRowBehaviorRuMap.Keys)
            {
                items.Add(option);
            }
        }

        /// <summary>
        /// Конструктор формы
        /// </summary>
        public ExchangeParamsForm()
        {
            //
            // Требуется для поддержки конструктора форм Windows.Forms
            //
            InitializeComponent();

            // Must follow InitializeComponent, because it adds items to a combo box created there.
            LoadIncorrectRowBehaviorRuMap();
        }

        /// <summary>
        /// Текущий формат обмена
        /// </summary>
        public ExchangeFormat CurrentFormat
        {
            get
            {
                return currentFormat;
            }

            set
            {
                currentFormat = value;

                // Any format other than Xlsx, Xls or CsvComma falls into the last branch and
                // checks radioButton3, which OnClosed later reads back as Csv.
                if (currentFormat == ExchangeFormat.Xlsx)
                {
                    radioButton0.Checked = true;
                }
                else if (currentFormat == ExchangeFormat.Xls)
                {
                    radioButton1.Checked = true;
                }
                else if (currentFormat == ExchangeFormat.CsvComma)
                {
                    radioButton2.Checked = true;
                }
                else
                {
                    radioButton3.Checked = true;
                }

                // The check line applies only to the text formats: Csv or CsvComma enables the
                // box, and the Excel formats disable it.
                if (currentFormat == ExchangeFormat.Csv || currentFormat == ExchangeFormat.CsvComma)
                {
                    this.checkLineTextBox.Enabled = true;
                }
                else
                {
                    this.checkLineTextBox.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Директория для отправки данных в терминал
        /// </summary>
        public string ToTerminalPath
        {
            get
            {
                return toTerminalTextBox.Text;
            }

            set
            {
                toTerminalTextBox.Text = value;
            }
        }

        /// <summary>
        /// Директория для получения данных из терминала
        /// </summary>
        public string FromTerminalPath
        {
            get
            {
                return textBox1.Text;
            }

            set
            {
                textBox1.Text = value;
            }
        }
        /// <summary>
        /// Строка файла с данными, по которой осуществляется проверка
        /// формата. Если пусто, то используется первая непустая строка.
        /// </summary>
        public string CheckLine
        {
            get
            {
                return checkLineTextBox.Text;
            }

            set
            {
                checkLineTextBox.Text = value;
            }
        }

        /// <summary>
        /// Не удалять обработанные документы
        /// </summary>
        public bool NotDeleteCompletedDocuments
        {
            get
            {
                return this.notDeleteDocsCheckBox.Checked;
            }

            set
            {
                this.notDeleteDocsCheckBox.Checked = value;
            }
        }

        /// <summary>
        /// Настройка заголовков таблиц в Excel: не писать первую строку с названием полей
        /// </summary>
        public bool NotReadFirstString
        {
            get
            {
                return this.notReadFirstStringcheckBox.Checked;
            }

            set
            {
                this.notReadFirstStringcheckBox.Checked = value;
            }
        }
        /// <summary>
        /// Перезаписывать ли существующие в системе продукты
        /// </summary>
        public bool OverwriteExistingProducts
        {
            get
            {
                return this.overwriteProductsCheckBox.Checked;
            }

            set
            {
                this.overwriteProductsCheckBox.Checked = value;
            }
        }

        /// <summary>
        /// Создавать ли имена для заголовков таблиц в выгружаемом файле
        /// </summary>
        public bool CreateNamesLookup
        {
            get
            {
                return createNamesLookupBox.Checked;
            }
            set
            {
                createNamesLookupBox.Checked = value;
            }
        }

        /// <summary>
        /// Перезаписывать ли ячейки на существующих страницах
        /// </summary>
        public bool OverwriteExistingCells
        {
            get
            {
                return overwriteCellsCheckBox.Checked;
            }

            set
            {
                overwriteCellsCheckBox.Checked = value;
            }
        }
        /// <summary>
        /// Перезаписывать ли сотрудников существующих на рабочих центрах
        /// </summary>
        public bool OverwriteExistingUsers
        {
            get
            {
                return overwriteUsersCheckBox.Checked;
            }

            set
            {
                overwriteUsersCheckBox.Checked = value;
            }
        }

        /// <summary>
        /// Оценка качества для обменов видов данных Остатки в магазине, Остатки в терминале,
        /// Если да, то сведения о качестве (хорошие/плохие) выводятся в отдельном столбце
        /// Иначе сведения о качестве суммируются
        /// </summary>
        public bool IsGoodBad
        {
            get
            {
                return this.isGoodBadCheckBox.Checked;
            }

            set
            {
                this.isGoodBadCheckBox.Checked = value;
            }
        }

        /// <summary>
        /// Перезаписывать ли файлы с данными полученными из терминала
        /// </summary>
        public bool OverwriteOutputFiles
        {
            get
            {
                return overwriteOutputFilesCheckBox.Checked;
            }

            set
            {
                overwriteOutputFilesCheckBox.Checked = value;
            }
        }

        public IncorrectRowBehaviorEnum IncorrectRowBehavior
        {
            get
            {
                // Looks up the selected combo text in the map; an item must be selected, because a
                // null SelectedItem makes ToString throw.
                return incorrectRowBehaviorRuMap[IncorrectRowBehaviorComboBox.SelectedItem.ToString()];
            }

            set
            {
                // Finds the one label mapped to the value; Single throws InvalidOperationException
                // if no label, or more than one, maps to it, for example for an enum value other
                // than error, warn or silent.
                IncorrectRowBehaviorComboBox.SelectedItem = incorrectRowBehaviorRuMap.Where(kvp => kvp.Value == value).Select(kvp => kvp.Key).Single();
            }
        }

        /// <summary>
        /// Кодировка
        /// </summary>
        public Encoding Encoding
        {
            get
            {
                // Encoding.GetEncoding resolves the selected item text as an encoding name, so an
                // item must be selected and its text must be a name GetEncoding recognizes.
                return Encoding.GetEncoding(encodingComboBox.SelectedItem.ToString());
            }

            set
            {
                // Selects by the encoding's HeaderName, so the value can be shown only if that
                // name equals one of the item strings loaded from resources.
                encodingComboBox.SelectedItem = value.HeaderName;
            }
        }

        /// <summary>
        /// Обрабатывает событие закрытия окна.
        /// </summary>
        /// <param name="e">Аргумент события.</param>
        protected override void OnClosed(EventArgs e)
        {
            // Copies the checked radio button back into currentFormat, so CurrentFormat returns
            // the user's choice after the dialog closes. This runs however the form is closed,
            // with OK or Cancel alike. For example, if the user switched from radioButton0 to
            // radioButton2, CurrentFormat becomes CsvComma.
            if (radioButton0.Checked)
            {
                currentFormat = ExchangeFormat.Xlsx;
            }
            else if (radioButton1.Checked)
            {
                currentFormat = ExchangeFormat.Xls;
            }
            else if (radioButton2.Checked)
            {
                currentFormat = ExchangeFormat.CsvComma;
            }
            else
            {
                currentFormat = ExchangeFormat.Csv;
            }

            base.OnClosed(e);
        }

        /// <summary>
        /// Освободить все используемые ресурсы.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer's component container only on an explicit Dispose call.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором форм Windows

        /// <summary>
        /// Обязательный метод для поддержки конструктора - не изменяйте
        /// содержимое данного метода при помощи редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExchangeParamsForm));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.encodingComboBox = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.radioButton0 = new System.Windows.Forms.RadioButton();
            this.checkLineTextBox = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.radioButton3 = new System.Windows.Forms.RadioButton();
            this.radioButton2 = new System.Windows.Forms.RadioButton();
            this.radioButton1 = new System.Windows.Forms.RadioButton();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.selectFromTerminalButton = new System.Windows.Forms.Button();
            this.selectToTerminalButton = new System.Windows.Forms.Button();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.toTerminalTextBox = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.notDeleteDocsCheckBox = new System.Windows.Forms.CheckBox();
            this.notReadFirstStringcheckBox = new System.Windows.Forms.CheckBox();
            this.overwriteProductsCheckBox = new System.Windows.Forms.CheckBox();
            this.overwriteCellsCheckBox = new System.Windows.Forms.CheckBox();
            this.overwriteUsersCheckBox = new System.Windows.Forms.CheckBox();
            this.isGoodBadCheckBox = new System.Windows.Forms.CheckBox();
            this.createNamesLookupBox = new System.Windows.Forms.CheckBox();
            this.IncorrectRowBehaviorComboBox = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.overwriteOutputFilesCheckBox = new System.Windows.Forms.CheckBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.encodingComboBox);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.radioButton0);
            this.groupBox1.Controls.Add(this.checkLineTextBox);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.radioButton3);
            this.groupBox1.Controls.Add(this.radioButton2);
            this.groupBox1.Controls.Add(this.radioButton1);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // encodingComboBox
            // 
            this.encodingComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.encodingComboBox, "encodingComboBox");
            this.encodingComboBox.FormattingEnabled = true;
            this.encodingComboBox.Items.AddRange(new object[] {
            resources.GetString("encodingComboBox.Items"),
            resources.GetString("encodingComboBox.Items1")});
            this.encodingComboBox.Name = "encodingComboBox";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // radioButton0
            // 
            this.radioButton0.Checked = true;
            resources.ApplyResources(this.radioButton0, "radioButton0");
            this.radioButton0.Name = "radioButton0";
            this.radioButton0.TabStop = true;
            this.radioButton0.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
            // 
            // checkLineTextBox
            // 
            resources.ApplyResources(this.checkLineTextBox, "checkLineTextBox");
            this.checkLineTextBox.Name = "checkLineTextBox";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // radioButton3
            // 
            resources.ApplyResources(this.radioButton3, "radioButton3");
            this.radioButton3.Name = "radioButton3";
            this.radioButton3.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
            // 
            // radioButton2
            // 
            resources.ApplyResources(this.radioButton2, "radioButton2");
            this.radioButton2.Name = "radioButton2";
            this.radioButton2.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
            // 
            // radioButton1
            // 
            resources.ApplyResources(this.radioButton1, "radioButton1");
            this.radioButton1.Name = "radioButton1";
            this.radioButton1.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button1.Name = "button1";
            // 
            // button2
            // 
            resources.ApplyResources(this.button2, "button2");
            this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button2.Name = "button2";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.selectFromTerminalButton);
            this.groupBox2.Controls.Add(this.selectToTerminalButton);
            this.groupBox2.Controls.Add(this.textBox1);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Controls.Add(this.toTerminalTextBox);
            this.groupBox2.Controls.Add(this.label1);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // selectFromTerminalButton
            // 
            resources.ApplyResources(this.selectFromTerminalButton, "selectFromTerminalButton");
            this.selectFromTerminalButton.Name = "selectFromTerminalButton";
            this.selectFromTerminalButton.Click += new System.EventHandler(this.selectFromTerminalButton_Click);
            // 
            // selectToTerminalButton
            // 
            resources.ApplyResources(this.selectToTerminalButton, "selectToTerminalButton");
            this.selectToTerminalButton.Name = "selectToTerminalButton";
            this.selectToTerminalButton.Click += new System.EventHandler(this.selectToTerminalButton_Click);
            // 
            // textBox1
            // 
            resources.ApplyResources(this.textBox1, "textBox1");
            this.textBox1.Name = "textBox1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // toTerminalTextBox
            // 
            resources.ApplyResources(this.toTerminalTextBox, "toTerminalTextBox");
            this.toTerminalTextBox.Name = "toTerminalTextBox";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // notDeleteDocsCheckBox
            // 
            resources.ApplyResources(this.notDeleteDocsCheckBox, "notDeleteDocsCheckBox");
            this.notDeleteDocsCheckBox.Name = "notDeleteDocsCheckBox";
            this.notDeleteDocsCheckBox.UseVisualStyleBackColor = true;
            // 
            // notReadFirstStringcheckBox
            // 
            resources.ApplyResources(this.notReadFirstStringcheckBox, "notReadFirstStringcheckBox");
            this.notReadFirstStringcheckBox.Name = "notReadFirstStringcheckBox";
            this.notReadFirstStringcheckBox.UseVisualStyleBackColor = true;
            // 
            // overwriteProductsCheckBox
            // 
            resources.ApplyResources(this.overwriteProductsCheckBox, "overwriteProductsCheckBox");
            this.overwriteProductsCheckBox.Name = "overwriteProductsCheckBox";
            this.overwriteProductsCheckBox.UseVisualStyleBackColor = true;
            // 
            // overwriteCellsCheckBox
            // 
            resources.ApplyResources(this.overwriteCellsCheckBox, "overwriteCellsCheckBox");
            this.overwriteCellsCheckBox.Name = "overwriteCellsCheckBox";
            this.overwriteCellsCheckBox.UseVisualStyleBackColor = true;
            // 
            // overwriteUsersCheckBox
            // 
            resources.ApplyResources(this.overwriteUsersCheckBox, "overwriteUsersCheckBox");
            this.overwriteUsersCheckBox.Name = "overwriteUsersCheckBox";
            this.overwriteUsersCheckBox.UseVisualStyleBackColor = true;
            // 
            // isGoodBadCheckBox
            // 
            resources.ApplyResources(this.isGoodBadCheckBox, "isGoodBadCheckBox");
            this.isGoodBadCheckBox.Name = "isGoodBadCheckBox";
            this.isGoodBadCheckBox.UseVisualStyleBackColor = true;
            // 
            // createNamesLookupBox
            // 
            resources.ApplyResources(this.createNamesLookupBox, "createNamesLookupBox");
            this.createNamesLookupBox.Name = "createNamesLookupBox";
            this.createNamesLookupBox.UseVisualStyleBackColor = true;
            // 
            // IncorrectRowBehaviorComboBox
            //
            this.IncorrectRowBehaviorComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.IncorrectRowBehaviorComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.IncorrectRowBehaviorComboBox, "IncorrectRowBehaviorComboBox");
            this.IncorrectRowBehaviorComboBox.Name = "IncorrectRowBehaviorComboBox";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // overwriteOutputFilesCheckBox
            // 
            resources.ApplyResources(this.overwriteOutputFilesCheckBox, "overwriteOutputFilesCheckBox");
            this.overwriteOutputFilesCheckBox.Name = "overwriteOutputFilesCheckBox";
            this.overwriteOutputFilesCheckBox.UseVisualStyleBackColor = true;
            // 
            // ExchangeParamsForm
            // 
            resources.ApplyResources(this, "$this");
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.overwriteOutputFilesCheckBox);
            this.Controls.Add(this.IncorrectRowBehaviorComboBox);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.createNamesLookupBox);
            this.Controls.Add(this.isGoodBadCheckBox);
            this.Controls.Add(this.overwriteUsersCheckBox);
            this.Controls.Add(this.overwriteCellsCheckBox);
            this.Controls.Add(this.overwriteProductsCheckBox);
            this.Controls.Add(this.notReadFirstStringcheckBox);
            this.Controls.Add(this.notDeleteDocsCheckBox);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "ExchangeParamsForm";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        private void selectToTerminalButton_Click(object sender, System.EventArgs e)
        {
            using (System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog())
            {
                // Opens the folder picker at the current upload path and replaces the path only
                // when the user confirms with OK; Cancel leaves the text box unchanged.
                dlg.SelectedPath = this.ToTerminalPath;
                dlg.Description = MultiLang.TR.Translate("AUz_7g-132", "Select a folder for file uploading to the mobile device:");
                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    this.ToTerminalPath = dlg.SelectedPath;
                }
            }
        }

        private void selectFromTerminalButton_Click(object sender, System.EventArgs e)
        {
            using (System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog())
            {
                // Same as the upload picker, but for the download folder shown in textBox1.
                dlg.SelectedPath = this.FromTerminalPath;
                dlg.Description = MultiLang.TR.Translate("AUz_8Q-133", "Select a folder for file downloading from the mobile device:");
                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    this.FromTerminalPath = dlg.SelectedPath;
                }
            }
        }

        /// <summary>
        /// Shared CheckedChanged handler for all four format radio buttons. It decides only from
        /// the current checked states, so when a switch raises events for both the old and the new
        /// button, the last call leaves the check line box disabled for Xlsx or Xls and enabled for
        /// CsvComma or Csv.
        /// </summary>
        private void radioButton1_CheckedChanged(object sender, System.EventArgs e)
        {
            if (radioButton0.Checked || radioButton1.Checked)
            {
                this.checkLineTextBox.Enabled = false;
            }
            else
            {
                this.checkLineTextBox.Enabled = true;
            }
        }
    }

    #endregion    
}
