/*
 * Holds per-job label print settings and fills in gaps from a printer's settings and from the
 * designed page. Check(PrinterSetting) keeps the job's own language, DPI, speed, contrast and
 * offsets when they are set. It copies the bitmap, template, buffer, feeding, inversion, shift,
 * image-file and delay options from the printer outright, overwriting any job values.
 * Check(DesignPageInfo) derives the label size in millimetres from the page, swaps the dimensions
 * for 90 and 270 degree angles, and caps the width at MaxWidthMM.
 */
using System.Drawing;

namespace Alnotor.Printing.Labels
{
    public class PrintLabelSettings
    {
        private bool isReceiptLbl;

        public PrintLabelSettings()
        {
            this.GapLength = 1;
            this.Count = 1;
            this.IsContinuousLabel = false;
            this.IsHexBitmapPrint = false;
            this.UseTemplate = true;
            this.UseSpeedAndContinuousLabel = true;
            this.IsLastReceiptImage = true;
            this.UseImageFile = false;
        }

        public PrinterLanguageType? LanguageType { get; set; }

        public DpiScale Dpi { get; set; }

        public double? Speed { get; set; }

        public int? Contrast { get; set; }

        public int GapLength { get; set; }

        public bool IsBlackMark { get; set; }

        public Size? SizeLabel { get; set; }

        public bool InvertLabel { get; set; }
    
        public int? Angle { get; set; }

        public int Count { get; set; }

        public bool IsContinuousLabel { get; set; }

        public int? LabelTop { get; set; }

        public int? LabelLeft { get; set; }

        public bool? PageAutoResize { get; set; }

        public bool IsHexBitmapPrint { get; set; }
        public bool ZipBitmap { get; set; }

        public bool UseTemplate { get; set; }

        public bool UseSpeedAndContinuousLabel { get; set; }

        public int? MaxWidthMM { get; set; }
        public bool IsColumnFormat { get; set; }

        public bool IsReceiptLbl { get => isReceiptLbl; set => isReceiptLbl = value; }
        public bool IsLastReceiptImage { get; set; }

        public int? BufferSize { get; set; }
        
        public int ContinuousModeFeeding { get; set; }

        public int TopShiftBufferInDots { get; set; }

        public bool UseImageFile { get; set; }

        public int SendDelay { get; set; }
        public int AfterPrintDelay { get; set; }

        /// <summary>
        /// MaxWidthMM set here is the limit Check(DesignPageInfo) applies, so it only affects that
        /// method if this one runs first.
        /// </summary>
        public void Check(PrinterSetting ps) 
        {
            if (!LanguageType.HasValue) LanguageType = ps.LanguageType;
            if (Dpi == null) Dpi = ps.Dpi;

            this.IsHexBitmapPrint = ps.IsHexBitmapPrint;
            this.ZipBitmap = ps.ZipBitmap;
            this.UseTemplate = ps.UseTemplate;
            this.UseSpeedAndContinuousLabel = ps.UseSpeedAndContinuousLabel;
            this.BufferSize = ps.BufferSize;
            this.ContinuousModeFeeding = ps.ContinuousModeFeeding;
            this.InvertLabel = ps.InvertLabel;
            this.TopShiftBufferInDots = ps.TopShiftBufferInDots;
            this.UseImageFile = ps.UseImageFile;
            this.SendDelay = ps.SendDelay;
            this.AfterPrintDelay = ps.AfterPrintDelay;

            if (!Speed.HasValue) Speed = ps.Speed;
            if (!Contrast.HasValue) Contrast = ps.Contrast;
            if (!LabelTop.HasValue) LabelTop = ps.LabelTop;
            if (!LabelLeft.HasValue) LabelLeft = ps.LabelLeft;
            // A printer limit replaces the job's limit only when the printer has one. An existing
            // label wider than the limit is narrowed with its height kept, so 80 x 40 with a 72
            // limit becomes 72 x 40.
            if (ps.MaxWidthMM.HasValue)
            {
                MaxWidthMM = ps.MaxWidthMM;

                if (SizeLabel.HasValue && SizeLabel.Value.Width > MaxWidthMM)
                {
                    SizeLabel = new Size((int)MaxWidthMM, SizeLabel.Value.Height);
                }
            }
            IsColumnFormat = ps.IsColumnFormat;
        }

        /// <summary>
        /// Page units are treated as hundredths of an inch and rounded up to whole millimetres, so
        /// 400 gives 101.6, which becomes 102 mm. For 90 and 270 degrees the page width is used,
        /// because it becomes the label height after rotation.
        /// </summary>
        public int GetHeightInMM(DesignPageInfo designPageInfo) 
        {
            var sizeInPoints = designPageInfo.PrintingPageInfo.GetRealSize();

            int height;

            var angle = Angle.HasValue ? Angle.Value : 0;

            if (angle == 90 || angle == 270)
            {
                height = (int)System.Math.Ceiling(sizeInPoints.Width * 25.4f / 100);
            }
            else
            {
                height = (int)System.Math.Ceiling(sizeInPoints.Height * 25.4f / 100);
            }

            return height;
        }

        public void Check(DesignPageInfo designPageInfo) 
        {
            // Derives the size from the page. For example, a page of 300 x 200 gives 77 x 51 mm.
            // At 90 degrees it becomes 51 x 77, and the 51 is the value compared with MaxWidthMM
            // because it becomes the width.
            if (!SizeLabel.HasValue)
            {
                var sizeInPoints = designPageInfo.PrintingPageInfo.GetRealSize();

                int width = (int)System.Math.Ceiling(sizeInPoints.Width * 25.4f / 100);
                int height = (int)System.Math.Ceiling(sizeInPoints.Height * 25.4f / 100);

                SizeLabel = new Size(width, height);
                                
                var angle = Angle.HasValue ? Angle.Value : 0;
                if (angle == 90  || angle == 270)
                {                    
                    if (MaxWidthMM.HasValue)
                    {
                        if (MaxWidthMM.Value < height) height = MaxWidthMM.Value;
                    }
                    SizeLabel = new Size(height, width);
                }
                else
                {                    
                    if (MaxWidthMM.HasValue)
                    {
                        if (MaxWidthMM.Value < width) width = MaxWidthMM.Value;
                    }
                    SizeLabel = new Size(width, height);
                }
            }
            else if (SizeLabel.Value.Height == 0)
            {
                SizeLabel = new Size(SizeLabel.Value.Width, GetHeightInMM(designPageInfo));
            }

            // This final cap applies on every path, including a SizeLabel that was set before this
            // call.
            if (MaxWidthMM.HasValue)
            {
                if (MaxWidthMM.Value < SizeLabel.Value.Width) 
                    SizeLabel = new Size(MaxWidthMM.Value, SizeLabel.Value.Height);
            }

            // The receipt flag is only ever set to true here; a page that is not a receipt leaves
            // an earlier true value in place.
            if (designPageInfo.IsReceiptLbl) isReceiptLbl = true;
        }
    }

    
}
