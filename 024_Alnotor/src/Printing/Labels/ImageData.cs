/*
 * Holds raw bitmap bytes together with their row stride and height; GetImageData fills all three
 * from one ConverterBitMapToByteArray.GetBitmapArray call, whose out values become StrideWidth and
 * HeightImage.
 */
using System;
using System.Drawing;

namespace Alnotor.Printing.Labels {
	public class ImageData {
		public ImageData(byte[] data, int strideWidth, int heightImage) {
			this.Data = data;
			this.StrideWidth = strideWidth;
			this.HeightImage = heightImage;
		}

		public byte[] Data {
			get;
			set;
		}

		public Int32 StrideWidth {
			get;
			set;
		}

		public Int32 HeightImage {
			get;
			set;
		}

		public static ImageData GetImageData(Bitmap bmp) {
			int stride, height;
			return new ImageData(ConverterBitMapToByteArray.GetBitmapArray(bmp, out stride, out height, true), stride, height);
		}
	}
}
