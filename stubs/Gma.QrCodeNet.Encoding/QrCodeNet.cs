// Stand-in for the Gma.QrCodeNet.Encoding assembly, which NuGet does not serve: the members that 019's
// databases manager calls (encoder, matrix, WPF brush renderer, the QrCodeImgControl of its main window).
// The QR symbol itself is encoded by the served QRCoder package.
using System;
using System.Collections;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using QRCoder;

namespace Gma.QrCodeNet.Encoding
{
    public enum ErrorCorrectionLevel { L, M, Q, H }

    /// <summary>The symbol's modules, true = dark, without a quiet zone.</summary>
    public class BitMatrix
    {
        private readonly bool[,] modules;
        public BitMatrix(bool[,] modules) { this.modules = modules; }
        public int Width { get { return modules.GetLength(0); } }
        public bool this[int x, int y] { get { return modules[x, y]; } }
    }

    public class QrCode
    {
        public QrCode(BitMatrix matrix) { Matrix = matrix; }
        public BitMatrix Matrix { get; private set; }
    }

    public class QrEncoder
    {
        private readonly ErrorCorrectionLevel level;
        public QrEncoder(ErrorCorrectionLevel level) { this.level = level; }

        public bool TryEncode(string content, out QrCode qrCode)
        {
            qrCode = null;
            if (content == null)
                return false;
            using (var generator = new QRCodeGenerator())
            {
                QRCodeData data = generator.CreateQrCode(content, (QRCodeGenerator.ECCLevel)(int)level);
                const int quiet = 4; // QRCoder adds a four-module quiet zone on each side
                int size = data.ModuleMatrix.Count - 2 * quiet;
                var modules = new bool[size, size];
                for (int y = 0; y < size; y++)
                {
                    BitArray row = data.ModuleMatrix[y + quiet];
                    for (int x = 0; x < size; x++)
                        modules[x, y] = row[x + quiet];
                }
                qrCode = new QrCode(new BitMatrix(modules));
                return true;
            }
        }
    }
}

namespace Gma.QrCodeNet.Encoding.Windows.Render
{
    public enum QuietZoneModules { Zero = 0, Two = 2, Four = 4 }
    public enum ImageFormatEnum { PNG, BMP }

    public class FixedModuleSize
    {
        public FixedModuleSize(int moduleSize, QuietZoneModules quietZone) { ModuleSize = moduleSize; QuietZone = (int)quietZone; }
        public int ModuleSize { get; private set; }
        public int QuietZone { get; private set; }
    }

    public class DrawingBrushRenderer
    {
        private readonly FixedModuleSize size;
        private readonly Brush dark, light;

        public DrawingBrushRenderer(FixedModuleSize size, Brush darkBrush, Brush lightBrush)
        {
            this.size = size; dark = darkBrush; light = lightBrush;
        }

        public DrawingBrush DrawBrush(BitMatrix matrix)
        {
            int side = (matrix.Width + 2 * size.QuietZone) * size.ModuleSize;
            var group = new DrawingGroup();
            group.Children.Add(new GeometryDrawing(light, null, new RectangleGeometry(new Rect(0, 0, side, side))));
            var geometry = new GeometryGroup();
            for (int y = 0; y < matrix.Width; y++)
                for (int x = 0; x < matrix.Width; x++)
                    if (matrix[x, y])
                        geometry.Children.Add(new RectangleGeometry(new Rect((x + size.QuietZone) * size.ModuleSize, (y + size.QuietZone) * size.ModuleSize, size.ModuleSize, size.ModuleSize)));
            group.Children.Add(new GeometryDrawing(dark, null, geometry));
            return new DrawingBrush(group);
        }

        public void WriteToStream(BitMatrix matrix, ImageFormatEnum format, Stream stream, Point dpi)
        {
            int side = (matrix.Width + 2 * size.QuietZone) * size.ModuleSize;
            var visual = new DrawingVisual();
            using (DrawingContext context = visual.RenderOpen())
                context.DrawRectangle(DrawBrush(matrix), null, new Rect(0, 0, side, side));
            var bitmap = new RenderTargetBitmap(side, side, dpi.X, dpi.Y, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            BitmapEncoder encoder = format == ImageFormatEnum.PNG ? (BitmapEncoder)new PngBitmapEncoder() : new BmpBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            encoder.Save(stream);
        }
    }
}

namespace Gma.QrCodeNet.Encoding.Windows.WPF
{
    using Gma.QrCodeNet.Encoding.Windows.Render;

    /// <summary>An image of the QR code of its Text.</summary>
    public class QrCodeImgControl : Image
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text", typeof(string), typeof(QrCodeImgControl), new PropertyMetadata(null, OnTextChanged));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (QrCodeImgControl)d;
            QrCode code;
            if (!new QrEncoder(ErrorCorrectionLevel.M).TryEncode((string)e.NewValue ?? string.Empty, out code))
                return;
            var brush = new DrawingBrushRenderer(new FixedModuleSize(2, QuietZoneModules.Two), Brushes.Black, Brushes.White).DrawBrush(code.Matrix);
            control.Source = new DrawingImage(brush.Drawing);
        }
    }
}
