/*
 * Reports form errors to the user. ProcessFormException first writes the description and exception
 * to the application log, then shows both in a modal error box through ShowErrorMessage, whose
 * title comes from the translation helper with an English fallback.
 */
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
            }
            catch
            {
            }
            // This runs even when logging threw, because the first catch is empty.
            try
            {
                // Description and message are joined without a separator. Failures while logging
                // or showing the dialog are swallowed.
                ShowErrorMessage(sourceErrorDescription + ex.Message);
            }
            catch
            {
            }
        }

    }
}
