using System.Windows.Forms;

namespace Alnotor.CompactForms
{
    /// <summary>
    /// Сообщения клиента. AutoClose: сообщения не показываются, выбирается кнопка по умолчанию (запуск без человека)
    /// </summary>
    public static class MessageBox
    {
        public static bool AutoClose { get; set; }

        public static DialogResult Show(string text)
        {
            return Show(text, "", MessageBoxButtons.OK, null, MessageBoxDefaultButton.Button1);
        }

        /// <param name="buttonTexts">надписи кнопок по порядку</param>
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, string[] buttonTexts, MessageBoxDefaultButton defaultButton)
        {
            Log.Write("MessageBox: " + text);
            if (AutoClose)
                return DefaultResult(buttons, defaultButton);
            return System.Windows.Forms.MessageBox.Show(text, caption, buttons, MessageBoxIcon.None, defaultButton);
        }

        private static DialogResult DefaultResult(MessageBoxButtons buttons, MessageBoxDefaultButton defaultButton)
        {
            DialogResult[] results;
            switch (buttons)
            {
                case MessageBoxButtons.OKCancel: results = new[] { DialogResult.OK, DialogResult.Cancel }; break;
                case MessageBoxButtons.AbortRetryIgnore: results = new[] { DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore }; break;
                case MessageBoxButtons.YesNoCancel: results = new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel }; break;
                case MessageBoxButtons.YesNo: results = new[] { DialogResult.Yes, DialogResult.No }; break;
                case MessageBoxButtons.RetryCancel: results = new[] { DialogResult.Retry, DialogResult.Cancel }; break;
                default: results = new[] { DialogResult.OK }; break;
            }
            int index = defaultButton == MessageBoxDefaultButton.Button3 ? 2 : defaultButton == MessageBoxDefaultButton.Button2 ? 1 : 0;
            return results[index < results.Length ? index : 0];
        }
    }
}
