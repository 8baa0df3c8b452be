using System.Drawing;
using System.Windows.Forms;

namespace Alnotor.CompactForms
{
    /// <summary>
    /// Надпись, знающая высоту своего текста при текущей ширине
    /// </summary>
    public class Label : System.Windows.Forms.Label
    {
        /// <summary>
        /// Высота текста с переносами по ширине надписи
        /// </summary>
        public int RealHeight
        {
            get
            {
                return TextRenderer.MeasureText(Text, Font, new Size(Width, int.MaxValue), TextFormatFlags.WordBreak).Height;
            }
        }
    }
}
