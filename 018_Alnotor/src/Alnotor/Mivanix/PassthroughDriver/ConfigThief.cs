/*
 * Handles property writes, function calls and property reads on the driver side, and moves table
 * data between the caller and a SerialDataConverter through DataBrocker. On upload, FormNumber,
 * ReportFieldIndex and ReportField writes fill a TableBuffer. BeginAdd starts an STA importer
 * thread, each SetRecord hands the current row to DataBrocker, and EndAdd sends a null row and
 * then blocks on endUploadMRE until that thread finishes. On download, BeginReport exports device
 * documents on a background thread while the calling thread drains DataBrocker into
 * outputTableBuffer. GetRecord and ReportField reads then walk that buffer by record and field
 * index.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Threading;
using Alnotor.Mivanix.PassthroughDriver.Interfaces;
using Alnotor.Warehouse;
using Alnotor.Mivanix.PassthroughDriver.Converter;
using Alnotor.Mivanix.PassthroughDriver.Transforms;
using System.Collections;
using MultiLang;
using System.Linq;

namespace Alnotor.Mivanix.PassthroughDriver
{
    public class ConfigThief
    {
        /// <summary>
        /// Every FormNumber write stores a fresh buffer here under its table number, replacing any
        /// earlier buffer with the same number.
        /// </summary>
        Dictionary<int, TableBuffer> inputTables = new Dictionary<int, TableBuffer>();
        Dictionary<int, TableTransform> transforms = new Dictionary<int, TableTransform>();
        /// <summary>
        /// The buffer that ReportFieldIndex, ReportField, BeginAdd, SetRecord and EndAdd act on; it
        /// is null until the first FormNumber write, so those steps fail or are skipped before it.
        /// </summary>
        private TableBuffer lastTable;
        private TableTransform currentTableTransform;
        private int currentTable;
        /// <summary>
        /// Created on the first upload and reset on later ones; the importer thread sets it in its
        /// finally block, and WaitConversionEnd waits on it.
        /// </summary>
        ManualResetEvent endUploadMRE = null;
        Progress progressForm = null;
        /// <summary>
        /// Rows read back from the device during BeginReport; PropertyRetrieved serves counts and
        /// values from it, and null means no report has run yet.
        /// </summary>
        TableBuffer outputTableBuffer;
        /// <summary>
        /// lastFieldIndex and lastRecordIndex address the cell a ReportField read returns:
        /// GetRecord advances the record and sets the field to 0, and a ReportFieldIndex write sets
        /// the field.
        /// </summary>
        int lastFieldIndex;
        int lastRecordIndex;
        int lastTableIndex;

        internal void ProcedureCalled(string methodName, ref Array parameters)
        {
        }

        private void LoadDdefaultTableTransform()
        {
            currentTableTransform = new TableTransform()
            {
                DataTableNumber = "0",
                MapsTo = MappedEntity.Products,
                DocumentTypeName = "СборШК"
            };
        }

        /// <summary>
        /// Called from EndAdd; when no upload thread was ever started the event is null and the
        /// method returns without waiting.
        /// </summary>
        private void WaitConversionEnd()
        {
            if (endUploadMRE != null)
                endUploadMRE.WaitOne();
            if (progressForm != null)
                progressForm.Close();
            Log.Write(TR.Translate("AWXfEQ-29", "Upload ended"));
        }

        private void StartTransferToDevice()
        {
            SerialDataConverter converter = SerialDataConverter.Create(Settings.Load().AppId);
            // The transform is loaded from the converter's serialization file; when none loads,
            // the default one is saved there so later runs find it. PrepareDocumentForTransfer
            // repeats the same steps.
            currentTableTransform = TableTransform.Load(converter.getSerializationFilename());
            if (currentTableTransform == null)
            {
                LoadDdefaultTableTransform();
                currentTableTransform.Save(converter.getSerializationFilename());
            }

            Log.Write(TR.Translate("AWXfFQ-30", "starting transfer"));
            // The progress form is created and shown on the calling thread and then hidden;
            // SetRecord and EndAdd reach it through progressForm.
            progressForm = new Progress();
            progressForm.Show();
            progressForm.Visible = false;
            // Reusing one event means WaitConversionEnd returns only once this upload's thread
            // sets it again.
            if (endUploadMRE == null)
                endUploadMRE = new ManualResetEvent(false);
            else
                endUploadMRE.Reset();
            var sender = new Thread(() =>
            {
                try
                {
                    Log.Write(TR.Translate("AWXfGA-31", "new Thread started"));
                    // The import that runs depends on MapsTo; a value that matches neither branch
                    // runs no import, yet still logs success and signals the event.
                    if (currentTableTransform.MapsTo == MappedEntity.Products)
                    {
                        converter.ImportProductsAndUpload("external_data", true, currentTableTransform.GetUploadTemplate(converter.UploadTemplatesFolder));
                        converter.EndUploadProducts(); // the upload it began is completed into the products book
                    }
                    if (currentTableTransform.MapsTo == MappedEntity.Documents || currentTableTransform.MapsTo == MappedEntity.CurrentItems || currentTableTransform.MapsTo == MappedEntity.DeclaredItems)
                        converter.ImportDocument("external_data", currentTableTransform.DocumentType);
                    Log.Write(TR.Translate("AWXfIA-32", "Conversion ended successfully"));
                }
                catch (Exception e)
                {
                    Log.Write(TR.Translate("AWXfJA-33", "Error in thread"));
                    Log.Write(e);
                    // Marks the broker aborted so that EndAdd, after its wait, sees Aborted and
                    // reports the failure to its caller.
                    DataBrocker.Abort();
                }
                finally
                {
                    // Runs on success and on failure alike, so WaitConversionEnd never blocks past
                    // the end of this thread.
                    endUploadMRE.Set();
                }
            });
            // STA apartment; as a background thread it does not keep the process alive.
            sender.SetApartmentState(System.Threading.ApartmentState.STA);
            sender.IsBackground = true;
            sender.Name = "importer";
            sender.Start();
        }

        private void TransferDocumentsFromDevice()
        {
            SerialDataConverter converter = null;
            DocumentCollection docs = null;

            // Any failure while loading the transform or reading documents arrives wrapped in one
            // exception, which FunctionCalled logs and turns into a false result.
            PrepareDocumentForTransfer(out converter, out docs);

            Log.Write(String.Format(TR.Translate("AWXfLA-34", "{0} docs readed"), docs.Count));
            //Пишем
            new Thread(() =>
            {
                // Runs on a separate thread while the calling thread reads DataBrocker below; a
                // null line marks the end, so after a failed export both the catch and the line
                // after the loop send null.
                foreach (Document doc in docs)
                {
                    try
                    {
                        Log.Write(String.Format(TR.Translate("AWXluw-49", "exporting {0} records"), doc.CurrentItems.Count));
                        converter.ExportDocument(doc);
                    }
                    catch (Exception ex)
                    {
                        // An export failure is reported through the emulator's ResultCode 1 and
                        // its ResultDescription, and the remaining documents are skipped.
                        object st = 1;
                        DeviceEmulator.Instance.SetProperty("ResultCode", ref st);
                        st = TR.Translate("AWXltw-48", "Ошибка загрузки документов");
                        DeviceEmulator.Instance.SetProperty("ResultDescription", ref st);
                        DataBrocker.SetDataLine(null);  //it means ok

                        Log.Write(ex);
                        break;
                    }
                }
                DataBrocker.SetDataLine(null);  //it means ok
            })
            {
                Name = "documentImporter",
                IsBackground = true
            }.Start();

            // A new buffer each time, so a report holds only the rows from the latest BeginReport.
            outputTableBuffer = new TableBuffer();
            IList resultFromDoc;
            // Each non-null line becomes one row whose columns are set in index order; the loop
            // stops at the first null line.
            while ((resultFromDoc = DataBrocker.GetDataLine()) != null)
            {
                outputTableBuffer.AddRow();
                for (int i = 0; i < resultFromDoc.Count; i++)
                    outputTableBuffer.SetNextColumnValue(i, resultFromDoc[i]);
            }
            //Готово
        }

        private void PrepareDocumentForTransfer(out SerialDataConverter converter, out DocumentCollection docs)
        {
            try
            {
                converter = SerialDataConverter.Create(Settings.Load().AppId);
                currentTableTransform = TableTransform.Load(converter.getSerializationFilename());
                if (currentTableTransform == null)
                {
                    LoadDdefaultTableTransform();
                    currentTableTransform.Save(converter.getSerializationFilename());
                }

                // Routes whatever the converter hands to DataReciever into DataBrocker, which
                // TransferDocumentsFromDevice reads back line by line.
                converter.DataReciever = DataBrocker.SetDataLine;
                docs = SerialDataConverter.synchronizer.Connector.GetDocuments(null, false, true);
            }
            catch (Exception ex)
            {
                throw new Exception(TR.Translate("AWXlsw-47", "Ошибка чтения документов с терминала"), ex);
            }
        }

        /// <summary>
        /// Both helpers skip the call when the form is null, as it is before the first upload or
        /// after SetRecord has closed it on stop.
        /// </summary>
        private void SwitchCancelOff()
        {
            if (progressForm != null)
                progressForm.CancelOff();
        }

        private void ShowProgress(string text)
        {
            if (progressForm != null)
                progressForm.showInfo(text);
        }

        /// <summary>
        /// Errors are logged and never thrown, and the result is true for every property name,
        /// including names not handled here.
        /// </summary>
        internal bool PropertyWritten(string propName, ref object varPropVal)
        {
            try
            {
                switch (propName)
                {
                    case "FormNumber":
                        lastTable = new TableBuffer();
                        // Int32.MaxValue marks a value that is neither int nor string, so a
                        // genuine Int32.MaxValue is also rejected. For example "3" parses to 3,
                        // stores the new buffer as table 3 and makes it current. A non-numeric
                        // string makes Int32.Parse throw, and by then lastTable has already been
                        // replaced.
                        int tableNumber = Int32.MaxValue;
                        if (varPropVal is int)
                            tableNumber = (int)varPropVal;

                        if (varPropVal is string)
                            tableNumber = Int32.Parse((string)varPropVal);
                            
                        if (tableNumber == Int32.MaxValue)
                            throw new InvalidOperationException(String.Format(TR.Translate("AWXlrQ-46", "can not cast {0} to int"), varPropVal));

                        inputTables[tableNumber] = lastTable;
                        currentTable = tableNumber;
                        lastTableIndex = tableNumber;
                        break;
                    case "ReportFieldIndex":
                        int fieldIndex = Int32.MaxValue;
                        if (varPropVal is int)
                            fieldIndex = (int)varPropVal;
                        if (varPropVal is string)
                            fieldIndex = Int32.Parse((string)varPropVal);
                        if (fieldIndex == Int32.MaxValue)
                            throw new InvalidOperationException(String.Format(TR.Translate("AWXlrQ-46", "can not cast {0} to int"), varPropVal));
                        // The null-conditional skips the column step when no FormNumber was
                        // written, but lastFieldIndex is still set, and that is how report reads
                        // pick their column.
                        lastTable?.SetNextColumn(fieldIndex);
                        lastFieldIndex = fieldIndex;
                        break;
                    case "ReportField":
                        // Without a prior FormNumber this throws on the null buffer, and the error
                        // is only logged.
                        lastTable.SetColumnValue(varPropVal);
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.Write(String.Format(TR.Translate("AWXlqg-45", "error setting proprty {0}={1}"), propName, varPropVal));
                Log.Write(ex);
            }
            return true;
        }

        /// <summary>
        /// Returns false on failure, with errorMessage set to the exception type and message. It
        /// also returns false when the user stops the upload from the progress form.
        /// </summary>
        internal bool FunctionCalled(string methodName, ref Array parameters, ref object ret, ref string errorMessage)
        {
            try
            {
                switch (methodName)
                {
                    case "BeginAdd":
                        // Needs a FormNumber write first; with a null buffer this fails before the
                        // importer thread is started.
                        lastTable.Clear();
                        DataBrocker.Reset(); // before the importer starts reading
                        StartTransferToDevice();
                        break;
                    case "EndAdd":
                        // Once the table is finished, a null line follows the last row, and the
                        // call blocks until the importer thread signals.
                        lastTable.TableDone();
                        SwitchCancelOff();
                        ShowProgress(TR.Translate("AWXlpg-44", "Обработка принятых данных..."));
                        DataBrocker.SetDataLine(null);
                        WaitConversionEnd();
                        if (DataBrocker.Aborted) // the importer failed; its reason is in the log
                            throw new InvalidOperationException("В состоянии прерывания");
                        break;
                    case "SetRecord":
                        // Any failure in passing or finishing the row sets StopIt, so the check
                        // below closes the form and returns false, just as a user stop would.
                        try
                        {
                            DataBrocker.SetDataLine(lastTable.LastRow);
                            ShowProgress(String.Join(",", lastTable?.LastRow));
                            lastTable.RowDone();
                        }
                        catch { progressForm.StopIt = true; }
                        if (progressForm != null)
                        {
                            if (progressForm.StopIt)
                            {
                                progressForm.Close();
                                progressForm = null;
                                return false;
                            }
                        }
                        break;
                    case "BeginReport":
                        DataBrocker.Reset(); // a failed upload leaves the broker aborted
                        TransferDocumentsFromDevice();
                        // Starts at -1 so that the first GetRecord moves it to record 0. Example:
                        // BeginReport, GetRecord, ReportFieldIndex = 2, then reading ReportField
                        // returns outputTableBuffer[0, 2].
                        lastRecordIndex = -1;
                        break;
                    case "GetRecord":
                        lastRecordIndex++;
                        lastFieldIndex = 0;
                        break;
                }
            }
            catch (Exception ex)
            {
                errorMessage = String.Format("{0}: {1}", ex.GetType(), ex.Message);
                Log.Write(String.Format(TR.Translate("AWXlpA-43", "error calling function {0}"), methodName));
                Log.Write(ex);
                DataBrocker.Abort();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns false when it answered the property and true for any other name, leaving
        /// pvarPropVal unchanged in that case.
        /// </summary>
        internal bool PropertyRetrieved(string propName, ref object pvarPropVal)
        {
            switch (propName)
            {
                case "ReportRecordCount":   //количество записей
                    pvarPropVal = outputTableBuffer?.RowCount ?? 0;
                    return false;
                case "ReportFieldCount":    //количество колонок
                    // The field count is the column count of the last row, and 0 when no report
                    // has run.
                    pvarPropVal = outputTableBuffer?.LastRow.Count ?? 0;
                    return false;
                case "ReportField":         //значение колонки текущей записи
                    pvarPropVal = outputTableBuffer != null ? outputTableBuffer[lastRecordIndex, lastFieldIndex] : String.Empty;
                    return false;
                default:
                    return true;
            }
        }
    }
}
