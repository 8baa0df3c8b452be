/*
 * Installs license files into the running program. Each candidate file is read, checked with
 * LicenseManager.VerifyLicense, passed to Program.Connector.AddLicenseFile and then summarized
 * through GetLicensingInfo, giving one text result per license. AddNewLicenseFile drives this from
 * a multi-select file dialog. AddNewLicense works from XML text, a path or both, and may first
 * write the text to a file named by GetNameForLicense or to a temporary file. Install and info
 * failures become translated messages through TR, but exceptions from file reading, file writing
 * and VerifyLicense are not caught here.
 */
using Alnotor.Licensing.LM;
using MultiLang;
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Alnotor;

namespace LicenseManagerProgram
{
	class FileManager
	{
		public static String[] AddNewLicenseFile()
		{
            // Stays null when the dialog is not confirmed, so callers get null rather than an
            // empty array on cancel.
            String[] retMessages = null;
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.Filter = TR.Translate("AU4VZA-55", "License files (*.xml)|*.xml");
			dialog.Multiselect = true;
			dialog.Title = TR.Translate("AU4VaA-56", "Installing the license file");

			if (dialog.ShowDialog() == DialogResult.OK)
			{
                String[] files = dialog.FileNames;
				// After the error box, execution continues and a zero-length array is returned.
				if (files.Length == 0)
				{
					MessageBox.Show(TR.Translate("AU4VaQ-57", "Error! License file not selected."), "", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
                // Each slot holds the outcome for the file at the same position in FileNames.
                retMessages = new String[files.Length];
                int index = -1;
                foreach (String fileName in files)
                {
                    index++;
				    string fileContent = "";
				    using (StreamReader sr = new StreamReader(fileName, UTF8Encoding.UTF8))
				    {
					    fileContent = sr.ReadToEnd();
				    }
				    // The checks run in order: empty content, verification, installation, info
				    // read. The first failure fills this file's slot and moves to the next file,
				    // so one bad file does not stop the rest.
				    if (String.IsNullOrEmpty(fileContent))
				    {
					    retMessages[index] = String.Format(TR.Translate("AU4Vbw-58", "License file {0} empty"), Path.GetFileName(fileName));
                        continue;
				    }
				    else if (!Alnotor.Licensing.LicenseManager.VerifyLicense(fileName))
				    {
					    retMessages[index] = String.Format(TR.Translate("AU4Vcw-59", "License file {0} is not a ZalvaVik license file, or it was manually edited."), Path.GetFileName(fileName));
                        continue;
				    }
				    try
				    {
					    Program.Connector.AddLicenseFile(fileName, fileContent, true);
				    }
				    catch (Exception ex)
				    {
					    retMessages[index] = String.Format(TR.Translate("AU4VdQ-60", "Failed to install license file {0}. {1}"), Path.GetFileName(fileName), ex);
                        continue;
				    }
				    try
				    {
					    // Info is read again from the selected path after installation has
					    // succeeded, so a failure here changes only the reported text, not whether
					    // the license was installed.
					    Alnotor.Licensing.LicensingInfo li = Alnotor.Licensing.LicenseManager.GetLicensingInfo(fileName);
					    retMessages[index] = li.ToString();
				    }
				    catch (Exception ex)
				    {
					    retMessages[index] = String.Format(TR.Translate("AU4Veg-61", "Failed to download license file {0}. {1}"), Path.GetFileName(fileName), ex.Message);
				    }
                }
			}
			return retMessages;
		}

		/// <summary>
		/// Добавление лицензии из xml данных
		/// </summary>
		/// <param name="content">Содержимое лицензионного файла</param>
		/// <param name="fpath">Путь к файлу, в котором будет размещена лицензия после добавления в систему</param>
		/// <returns>Сообщение с результатом выполнения</returns>
		public static string AddNewLicense(string content, string fpath, string deviceCode = "")
		{
			// productName is taken from PresetId only when its trimmed value starts with MS-ADD-;
			// any XML parsing failure is swallowed and leaves it empty, so a product name is
			// looked up further down instead.
			string productName = "";
			if (!String.IsNullOrEmpty(content))
			{
				try
				{
					XmlDocument xml = new XmlDocument();
					xml.LoadXml(content);
					Alnotor.Licensing.LicensingInfo li = Alnotor.Licensing.LicenseManager.GetLicensingInfo(xml);
					if (li != null && !String.IsNullOrEmpty(li.PresetId) && li.PresetId.Trim().StartsWith("MS-ADD-"))
					{
						productName = li.PresetId;
					}
				}
				catch { }
			}
			string retMessage = "";
			// With no target path, the content is written to a new file, overwriting any existing
			// one: a temporary file when deviceCode is empty, otherwise the relative name from
			// GetNameForLicense, which lands in the current working directory.
			if (String.IsNullOrEmpty(fpath))
			{
				if (String.IsNullOrEmpty(deviceCode))
				{
					fpath = Path.GetTempFileName();
				}
				else
				{
					if (String.IsNullOrEmpty(productName)) productName = License.GetNameOfProduct(true);
					fpath = GetNameForLicense(deviceCode, productName);
				}
				using (StreamWriter sw = new StreamWriter(fpath, false, UTF8Encoding.UTF8))
				{
					sw.Write(content);
				}
			}

			// Callers may pass only a path and let the content be loaded here; if both are empty,
			// an empty file is written above and read back empty.
			if (String.IsNullOrEmpty(content))
			{
				using (StreamReader sr = new StreamReader(fpath, UTF8Encoding.UTF8))
				{
					content = sr.ReadToEnd();
				}
			}

			// Verification runs on the file at fpath, not on the in-memory text, so that file must
			// exist by this point.
			if (!Alnotor.Licensing.LicenseManager.VerifyLicense(fpath))
			{
				retMessage = String.Format(TR.Translate("AU4Vcw-59", "License file {0} is not a ZalvaVik license file, or it was manually edited."), Path.GetFileName(fpath));
				return retMessage;
			}
			try
			{
				Program.Connector.AddLicenseFile(fpath, content, true);
			}
			catch (Exception ex)
			{
				retMessage = String.Format(TR.Translate("AU4VdQ-60", "Failed to install license file {0}. {1}"), Path.GetFileName(fpath), ex);
				return retMessage;
			}
			try
			{
				Alnotor.Licensing.LicensingInfo li = Alnotor.Licensing.LicenseManager.GetLicensingInfo(fpath);
				retMessage = li.ToString();
			}
			catch (Exception ex)
			{
				retMessage = String.Format(TR.Translate("AU4Veg-61", "Failed to download license file {0}. {1}"), Path.GetFileName(fpath), ex.Message);
			}
			return retMessage;
		}

		/// <summary>
		/// Builds license_, then the product name, a dash, the terminal id cut to its first 40
		/// characters, and _(dd.MM.yyyy HH-mm).xml with the current local time. For product P and
		/// id ABC the name starts license_P-ABC_(. The result then goes through CleanForFileName,
		/// and every space, including the one between date and time, becomes an underscore.
		/// </summary>
		public static string GetNameForLicense(string terminalId, string productName)
		{
			string file = "license_";
			file += productName + "-";
			if (terminalId.Length > 40)
			{
				file += terminalId.Substring(0, 40);
			}
			else
			{
				file += terminalId;
			}
			file += "_(" + DateTime.Now.ToString("dd.MM.yyyy HH-mm") + ").xml";
			return file.CleanForFileName().Replace(" ", "_");
		}
	}
}
