/*
 * Builds a CPCL job as text in one buffer. Init clears the buffer and writes a header with DpiX,
 * DpiY and MaxHeight. Each Paint appends an EG line carrying width in bytes, height, x, y and the
 * bytes as uppercase hex. Finish appends FORM and PRINT, then returns the text.
 */
using System.Text;

namespace Alnotor.Printing.Labels
{
	public class PrintAsImageCpCl : PrintAsImageBase
	{
		private StringBuilder sb = new StringBuilder();

		public PrintAsImageCpCl(DesignPageInfo designPageInfo, int dpiX, int dpiY, int maxHeight)
			: base(designPageInfo, dpiX, dpiY, maxHeight)
		{
		}

		public override string Finish()
		{
			sb.Append("FORM\r\n");
			sb.Append("PRINT\r\n");

			return sb.ToString();
		}

		public override void Init()
		{
			sb.Length = 0;
			sb.Append(string.Format("! 0 {0} {1} {2} 1\r\n", DpiX, DpiY, MaxHeight));
		}

		// Перевести массив байт в CPCL-команду.
		private string StrFromBitmapArray(byte[] data)
		{
			StringBuilder sb = new StringBuilder(data.Length * 2);
			foreach (byte b in data)
				sb.Append(b.ToString("X2"));

			return sb.ToString();
		}

		// Печатает массив байт на CPCL принтере.
		public override void Paint(int x, int y, byte[] data, int width, int height)
		{
			sb.Append(string.Format("EG {0} {1} {2} {3} {4}\r\n", width, height, x, y, StrFromBitmapArray(data)));
		}
	}
}
