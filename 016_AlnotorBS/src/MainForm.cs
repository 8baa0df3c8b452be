/*
 * Shows the decoders of a Symbol barcode reader, lets the user edit one in a dialog, and saves the
 * edits as XML settings. On load it finds the application folder, starts the log, and loads
 * barcodesettings.xml into settings. It then creates the reader, pushes those settings onto it
 * through reflection, starts an asynchronous read and fills the list. A confirmed edit rewrites
 * that decoder's BarcodeEncoding entry and sets notSaved, which enables Save and makes closing ask
 * first. Reading is flushed while the edit dialog is open and restarted afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Symbol.Barcode;
using Alnotor.Warehouse;
using Alnotor.Warehouse.Compact;
using Alnotor.DataCollection;

namespace Alnotor.BS
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Created in InitReader and disposed and nulled in OnClosed; FillList does nothing while
        /// it is null.
        /// </summary>
        Reader reader = null;
        /// <summary>
        /// One buffer is passed to every Read call; results are taken from GetNextReaderData, so
        /// each restart passes this same object again.
        /// </summary>
        ReaderData readerData = null;
        /// <summary>
        /// Not null after LoadSettings, which falls back to an empty BarcodeSettings.
        /// </summary>
        BarcodeSettings settings = null;
        string mainPath = "";
		
        /// <summary>
        /// Set only after an edit that changed something and cleared only by a successful
        /// SaveSettings; it drives the Save button and the prompt on close.
        /// </summary>
        bool notSaved;

        public MainForm()
        {
            InitializeComponent();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            //определяем путь к приложению.
            string path = string.Empty;
            // An empty Location leaves mainPath empty, so the log and settings paths become
            // relative.
            string codebase = Assembly.GetExecutingAssembly().Location;
            if (codebase != "")
            {
                path = Path.GetDirectoryName(codebase);
            }

            mainPath = path;

            //запускаем лог
            Log.Initialize(Path.Combine(mainPath, "barcodesettings.log"));

            //загружаем настройки установок
            LoadSettings();

            // Must follow LoadSettings, because ApplySettings inside InitReader reads settings;
            // FillList must follow InitReader, since it returns early without a reader.
            InitReader();
            FillList();
        }

        private void menuItem2_Click(object sender, EventArgs e)
        {
            Close();
        }


        private void menuItem1_Click(object sender, EventArgs e)
        {
            SaveSettings();
            CheckInterface();
        }

        private void InitReader()
        {
            // Actions are enabled before ApplySettings so SetParameters can reach the device, and
            // ReadNotify is subscribed before Read so the first scan raises the handler.
            reader = new Symbol.Barcode.Reader();
            readerData = new ReaderData(ReaderDataTypes.Text, ReaderDataLengths.MaximumLabel);
            reader.Actions.Enable();
            ApplySettings();
            reader.ReadNotify += new EventHandler(reader_ReadNotify);
            reader.Actions.Read(readerData);
        }

        /// <summary>
        /// Событие чтения штрихкода со сработавшего лазера в сканере
        /// Для сканера на базе MC30
        /// </summary>
        private void reader_ReadNotify(Object sender, EventArgs e)
        {
            // A successful text read goes to HandleData, which restarts reading; any other result
            // except CANCELED restarts reading here. A canceled read is not restarted, so the code
            // that cancels must restart it, as Edit does in its finally block.
            ReaderData tmpReaderData = reader.GetNextReaderData();

            //Если нормально результат считан и тип штрихкода - текст (а не байты) вызываем метод обработчика
            if (tmpReaderData.Result == Symbol.Results.SUCCESS && tmpReaderData.IsText == true)
            {
                HandleData(tmpReaderData);
            }
            else if (tmpReaderData.Result != Symbol.Results.CANCELED)
            {
                reader.Actions.Read(readerData);
            }
        }

        /// <summary>
        /// Обработчик считанного штрихкода
        /// </summary>
        /// <param name="TheReaderData">Переменная типа ReaderData хранящая в себе декодированный штрихкод</param>
        private void HandleData(ReaderData TheReaderData)
        {
            // Shows the scanned text and its symbology type in a modal box; the next read is armed
            // only after the box is dismissed.
            string captData = "";
            captData = TheReaderData.Text + " - " + TheReaderData.Type.ToString();
            MessageBox.Show(captData);
            reader.Actions.Read(readerData);
        }

        /// <summary>
        /// Returns without adding anything if the reader was not created.
        /// </summary>
        private void FillList()
        {
            if (reader == null)
                return;

            //добавляем кодировку Upci-Ean
            Decoder upcean = new Decoder();
            // UPCEAN is taken from the reader itself rather than from Decoders; ApplySettings
            // finds it later by also searching the reader's own properties.
            upcean.Id = "UPCEAN";
            upcean.Name = reader.UPCEAN.Text;
            upcean.API = reader.UPCEAN;

            this.decodersList.Items.Add(upcean);

            //в цикле перебираем все свойства из сканера на кодировки
            //кодировки отфильтровываем по такому-то интерфейсу
            Type type = reader.Decoders.GetType();
            // Every public property of Decoders is checked, and only those typed as
            // DecoderParamsAPI or a subtype are listed.
            PropertyInfo[] properties = type.GetProperties();

            foreach (PropertyInfo pi in properties)
            {
                if (typeof(DecoderParamsAPI).IsAssignableFrom(pi.PropertyType))
                {
                    // A getter that throws skips only that decoder, so the rest of the list is
                    // still built; null or unsupported decoders are skipped too.
                    try
                    {
                        DecoderParamsAPI dec = pi.GetValue(reader.Decoders, null) as DecoderParamsAPI;
                        if (dec == null || !dec.IsSupported)
                            continue;
                        Decoder item = new Decoder();
                        item.Id = pi.Name;
                        item.Name = dec.Text;
                        item.API = dec;
                        this.decodersList.Items.Add(item);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            if (this.decodersList.Items.Count > 0)
            {
                // Setting the index raises SelectedIndexChanged, which calls CheckInterface and
                // enables the Edit button.
                decodersList.SelectedIndex = 0;
                decodersList.Focus();
            }
            CheckInterface();
        }

        private void editButton_Click(object sender, EventArgs e)
        {
            // The Return key in the list takes the same path.
            bool wasModified = Edit();
            if (wasModified)
            {
                notSaved = true;
                CheckInterface();
            }
        }

        /// <summary>
        /// Save follows notSaved both ways, but the Edit button is only ever enabled here, never
        /// disabled again.
        /// </summary>
        private void CheckInterface()
        {
            if (notSaved)
                saveButton.Enabled = true;
            else
                saveButton.Enabled = false;

            if (decodersList.SelectedItem != null)
                this.editButton.Enabled = true;
        }

        //редактируем выбранную кодировку, если получилось - модифицируем BarcodeSettings
        private bool Edit()
        {
            // Returns true only when the dialog ends with OK and reports Modified; the entry is
            // then rebuilt from the decoder's API properties.
            try
            {
                Decoder decoder = decodersList.SelectedItem as Decoder;
                if (decoder == null)
                    return false;
                EditDecoderForm editForm = new EditDecoderForm(decoder);
                // Flushing stops the pending read so scans do not pop message boxes over the
                // dialog; the finally block restarts reading on every path, including early
                // returns and exceptions.
                reader.Actions.Flush();
                DialogResult result = editForm.ShowDialog();
                if (result != DialogResult.OK)
                    return false;
                if (!editForm.Modified)
                    return false;

                ModifyBarcodeSettings(decoder);
                return true;
            }
            finally
            {
                reader.Actions.Read(readerData);
            }
        }

        private void ModifyBarcodeSettings(Decoder decoder)
        {
            // The match on Name is case-sensitive and only the first match is removed; the rebuilt
            // entry is appended at the end of Encodings.
            BarcodeEncoding toRemove = null;
            foreach (BarcodeEncoding be in settings.Encodings)
            {
                if (be.Name == decoder.Id)
                {
                    toRemove = be;
                    break;
                }
            }
            if (toRemove != null)
                settings.Encodings.Remove(toRemove);

            BarcodeEncoding be_new = new BarcodeEncoding();
            be_new.Name = decoder.Id;
            // Only a DecoderAPI copies its Enabled state; any other API object is saved as
            // enabled.
            if (decoder.API is DecoderAPI)
                be_new.Enabled = (decoder.API as DecoderParamsAPI).Enabled;
            else
                be_new.Enabled = true;
            //добавили кодировку. теперь добавляем все параметры кодировки
            Type type = decoder.API.GetType();
            PropertyInfo[] properties = type.GetProperties();
            foreach (PropertyInfo pi in properties)
            {
                // Only properties that are both readable and writable are stored, and Enabled is
                // left out because it lives in be_new.Enabled.
                if (!pi.CanRead || !pi.CanWrite || pi.Name == "Enabled")
                    continue;
                be_new.SetField(pi.Name, pi.GetValue(decoder.API, null));
            }
            settings.Encodings.Add(be_new);
            try
            {
                // Pushes the current parameters to the device; a failure here is ignored and the
                // settings entry is kept.
                reader.Actions.SetParameters();
            }
            catch
            {
            }
        }

        private void LoadSettings()
        {
            // A missing file, a read or parse error, or a result that is not BarcodeSettings all
            // end with an empty BarcodeSettings. The local reader here hides the field of the same
            // name.
            string fileName = Path.Combine(mainPath, "barcodesettings.xml");
            if (File.Exists(fileName))
            {
                try
                {
                    using (StreamReader reader = new StreamReader(fileName))
                    {
                        string xml = reader.ReadToEnd();
                        settings = Serializer.Deserialize(xml) as BarcodeSettings;
                    }
                }
                catch (Exception)
                {
                }
            }
            if (settings == null)
                settings = new BarcodeSettings();
        }

        private bool SaveSettings()
        {
            // Returns true without writing when there is nothing to save.
            if (settings == null || !notSaved)
                return true;
            try
            {
                Serializer.Serialize(settings, Path.Combine(mainPath, "barcodesettings.xml"));
                notSaved = false;
                return true;
            }
            catch (Exception ex)
            {
                // On failure notSaved stays true and false is returned, so OnClosing can cancel
                // the close.
                MessageBox.Show("Ошибка сохранения. " + ex.Message);
                return false;
            }
        }

        Alnotor.DataCollection.Xml.XmlSerializer serializer;
        public Alnotor.DataCollection.Xml.XmlSerializer Serializer
        {
            get
            {
                // Created on first use and reused; the assembly of BarcodeSettings is registered
                // so the serializer can resolve those types.
                if (serializer == null)
                {
                    serializer = new Alnotor.DataCollection.Xml.XmlSerializer();
                    serializer.TypeProvider.AddAssembly(typeof(BarcodeSettings).Assembly);
                    return serializer;
                }
                return serializer;
            }
        }

        private void ApplySettings()
        {
            // For each entry, the name is looked up case-insensitively, first on reader.Decoders
            // and then on the reader itself. Each failure is logged and only that entry is
            // skipped.
            if (settings == null || settings.Encodings.Count == 0)
                return;
            foreach (BarcodeEncoding be in settings.Encodings)
            {
                if (string.IsNullOrEmpty(be.Name))
                {
                    Log.Write("У кодировки не задано имя.");
                    continue;
                }
                bool useReader = false;
                //пытаемся найти такое свойство в класса скнера
                PropertyInfo pi = GetProperty(reader.Decoders, be.Name);
                if (pi == null)
                {
                    pi = GetProperty(reader, be.Name);
                    if (pi == null)
                    {
                        Log.Write(string.Format("Не найдена кодировка {0}.", be.Name));
                        continue;
                    }
                    useReader = true;
                }
                //пытаемся получит его значение
                object val = null;
                try
                {
                    if (useReader)
                        val = pi.GetValue(reader, null);
                    else
                        val = pi.GetValue(reader.Decoders, null);
                }
                catch (Exception ex)
                {
                    Log.Write(string.Format("Не удалось получить объект кодировки {0}.", be.Name), ex);
                    continue;
                }
                if (val == null)
                {
                    Log.Write(string.Format("Не удалось получить объект кодировки {0}.", be.Name));
                    continue;
                }

                //для некоторых кодировок имеется свойство Enabled
                if (val is DecoderParamsAPI)
                {
                    PropertyInfo enabledProperty = GetProperty(val, "Enabled");
                    if (enabledProperty == null)
                        Log.Write(string.Format("Не найдено свойство Enabled в кодировке {0}.", be.Name));
                    else
                    {
                        try
                        {
                            enabledProperty.SetValue(val, be.Enabled, null);
                        }
                        catch (Exception ex)
                        {
                            Log.Write(string.Format("Не удалось проставить свойство {0} в кодировке {1}.", "Enabled", be.Name), ex);
                        }
                    }
                    if (!be.Enabled)
                        continue;
                }

                //т.к. кодировка прочитана, перебираем поля в ней и модифицируем их
                foreach (FieldValue fv in be.Fields)
                {
                    PropertyInfo prop = GetProperty(val, fv.FieldName);
                    if (prop == null)
                        Log.Write(string.Format("Не найдено свойство {0} в кодировке {1}.", fv.FieldName, be.Name));
                    else
                    {
                        try
                        {
                            // The stored value is converted to the property's own type before
                            // being set; a failed conversion or set is logged and the next field
                            // is tried.
                            prop.SetValue(val, Convertion.Convert(fv.Value, prop.PropertyType), null);
                        }
                        catch (Exception ex)
                        {
                            Log.Write(string.Format("Не удалось проставить свойство {0} значением {1} в кодировке {2}.", prop.Name, fv.Value.ToString(), be.Name), ex);
                        }
                    }
                }
            }
            try
            {
                // Called once after all entries, so every change reaches the device together.
                reader.Actions.SetParameters();
            }
            catch (Exception ex)
            {
                Log.Write("Не удалось применить SetParameters для кодировок штрихкодов.", ex);
            }
        }

        /// <summary>
        /// The third argument of string.Compare makes the match case-insensitive, e.g. "upcean"
        /// finds UPCEAN. The first matching public property of the runtime type wins, and null
        /// means none matched; obj must not be null.
        /// </summary>
        private PropertyInfo GetProperty(object obj, string name)
        {
            Type type = obj.GetType();
            PropertyInfo[] properties = type.GetProperties();
            foreach (PropertyInfo pi in properties)
            {
                if (string.Compare(pi.Name, name, true) == 0)
                    return pi;
            }
            return null;
        }

        protected override void OnClosed(EventArgs e)
        {
            // Pending reads are flushed and actions disabled before the reader is disposed;
            // readerData is disposed after the reader.
            if (reader != null)
            {
                reader.Actions.Flush();
                reader.Actions.Disable();
                reader.Dispose();
                reader = null;
            }

            if (readerData != null)
            {
                readerData.Dispose();
                readerData = null;
            }
            base.OnClosed(e);
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // The prompt appears only with unsaved edits; No closes and discards them, and a
            // failed save after Yes cancels the close.
            if (notSaved)
            {
                DialogResult result = MessageBox.Show("Не все настройки были сохранены. Сохранить изменения?", this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                if (result == DialogResult.Yes)
                {
                    bool bSave = SaveSettings();
                    if (!bSave)
                    {
                        e.Cancel = true;
                        return;
                    }
                }
            }
            base.OnClosing(e);
        }

        private void decodersList_SelectedIndexChanged(object sender, EventArgs e)
        {
            CheckInterface();
        }
        
        private void decodersList_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                bool wasModified = Edit();
                if (wasModified)
                {
                    notSaved = true;
                    CheckInterface();
                }
            }
        }

        private void saveButton_Click(object sender, EventArgs e)
        {
            SaveSettings();
            CheckInterface();
        }

        private void MainForm_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Escape:
                    // With KeyPreview on, Escape closes from any control, and Close still passes
                    // through the unsaved-changes prompt in OnClosing.
                    Close();
                    break;
                default:
                    break;
            }
        }
    }
}
