using System;
using System.Windows;

namespace Alnotor.Infrastructure
{
    public class ConfigFormUtils
    {
        public static void ShowErrorMessage(string message)
        {
            MessageBox.Show(message,
                MultiLang.TR.Translate("AVPGjQ-19", "Error"),
                MessageBoxButton.OK,
                MessageBoxImage.Error);
        }

        public static void ProcessFormException(string sourceErrorDescription, Exception ex)
        {
            try
            {
                Alnotor.Log.Write(sourceErrorDescription, ex);
                // Description and message are joined without a separator. If logging throws, no
                // dialog appears, and every failure is swallowed.
                ShowErrorMessage(sourceErrorDescription + ex.Message);
            }
            catch
            {
            }
        }

    }
}
