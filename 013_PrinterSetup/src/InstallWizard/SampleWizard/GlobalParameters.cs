namespace InstallWizard.SampleWizard
{
    /// <summary>
    /// Тексты окна мастера и области ссылок в текстах ("начало,длина").
    /// </summary>
    public static class GlobalParameters
    {
        public const string MAIN_WINDOW_TITLE = "Printer setup";
        public const string MAIN_WINDOW_WELCOME_TITLE = "Select printer type";
        public const string MAIN_WINDOW_WELCOME_DESCR = "Choose the kind of label printer to add to the database.";
        // "Stationary label printers can only be added on the server. Read more"
        public const string linkLabel1_LinkArea = "59,9";
        // "How to connect a mobile printer: Bluetooth"
        public const string linkLabel3_LinkArea = "33,9";
        // "How to connect a mobile printer: Wi-Fi"
        public const string linkLabel4_LinkArea = "33,5";
        // "Which printer type do I have?"
        public const string linkLabelHelp_LinkArea = "0,29";
        public const string finishLabel_LinkArea = "0,0";
        // the last word, "here", of the "My model is not in the list" text
        public const string finishLabel_LinkArea2 = "217,4";
    }

    /// <summary>
    /// Страницы мастера по порядку.
    /// </summary>
    public enum pages
    {
        Welcome,
        SelectPrinter,
        SelectPrinterModel,
        MobilePrinterConnecting
    }

    /// <summary>
    /// Открывает страницу или программу, как App.OpenPage менеджера баз (он собран в своей программе):
    /// exe запускается сам, остальное - через explorer.exe.
    /// </summary>
    public static class RunProcess
    {
        public static System.Diagnostics.Process OpenPage(string url, string args)
        {
            System.Diagnostics.ProcessStartInfo processCmd;
            if (url.EndsWith("exe"))
            {
                processCmd = new System.Diagnostics.ProcessStartInfo(url, args);
            }
            else
            {
                if (!url.StartsWith("http")) url = "\"" + url + "\"";
                processCmd = new System.Diagnostics.ProcessStartInfo("explorer.exe", url);
            }
            return System.Diagnostics.Process.Start(processCmd);
        }
    }
}
