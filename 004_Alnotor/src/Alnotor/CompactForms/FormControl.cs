using System.Windows.Forms;

namespace Alnotor.CompactForms {
    /// <summary>
    /// Форма клиента. Нажатия клавиш сначала получают подписчики GlobalKeyDown/GlobalKeyUp
    /// (сканер, камера...), и только если они их не обработали - сама форма.
    /// </summary>
    public class FormControl : Form {
        public static event KeyEventHandler GlobalKeyDown;
        public static event KeyEventHandler GlobalKeyUp;

        /// <summary>
        /// Экраны без меню
        /// </summary>
        public static bool NoMenuMode { get; set; }

        public FormControl() {
            KeyPreview = true;
        }

        protected override void OnKeyDown(KeyEventArgs e) {
            KeyEventHandler handler = GlobalKeyDown;
            if (handler != null) handler(this, e);
            if (!e.Handled) base.OnKeyDown(e);
        }

        protected override void OnKeyUp(KeyEventArgs e) {
            KeyEventHandler handler = GlobalKeyUp;
            if (handler != null) handler(this, e);
            if (!e.Handled) base.OnKeyUp(e);
        }
    }
}
