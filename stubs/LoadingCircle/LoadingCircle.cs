// Stand-in for MRG.Controls.UI.LoadingCircle, a third-party "busy" spinner: spokes drawn round a centre,
// the highlighted spoke moving on while Active.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace MRG.Controls.UI
{
    public class LoadingCircle : Control
    {
        public enum StylePresets { MacOSX, Firefox, IE7, Custom }

        readonly Timer _timer = new Timer();
        int _progress;
        bool _active;

        public LoadingCircle()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor, true);
            Color = Color.DarkGray;
            NumberSpoke = 12;
            SpokeThickness = 2;
            InnerCircleRadius = 5;
            OuterCircleRadius = 11;
            RotationSpeed = 80;
            _timer.Tick += (s, e) => { _progress = (_progress + 1) % Math.Max(1, NumberSpoke); Invalidate(); };
        }

        public Color Color { get; set; }
        public int NumberSpoke { get; set; }
        public int SpokeThickness { get; set; }
        public int InnerCircleRadius { get; set; }
        public int OuterCircleRadius { get; set; }

        public int RotationSpeed
        {
            get { return _timer.Interval; }
            set { _timer.Interval = Math.Max(1, value); }
        }

        public bool Active
        {
            get { return _active; }
            set { _active = value; _timer.Enabled = value; Invalidate(); }
        }

        public StylePresets StylePreset
        {
            get { return StylePresets.Custom; }
            set
            {
                switch (value)
                {
                    case StylePresets.MacOSX: NumberSpoke = 12; SpokeThickness = 2; InnerCircleRadius = 5; OuterCircleRadius = 11; break;
                    case StylePresets.Firefox: NumberSpoke = 9; SpokeThickness = 4; InnerCircleRadius = 6; OuterCircleRadius = 7; break;
                    case StylePresets.IE7: NumberSpoke = 24; SpokeThickness = 4; InnerCircleRadius = 8; OuterCircleRadius = 9; break;
                }
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (NumberSpoke <= 0)
                return;
            e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
            PointF centre = new PointF(Width / 2f, Height / 2f);
            for (int i = 0; i < NumberSpoke; i++)
            {
                double angle = 2 * Math.PI * i / NumberSpoke;
                int age = (_progress - i + NumberSpoke) % NumberSpoke;
                int alpha = _active ? 255 - age * 200 / NumberSpoke : 60;
                using (Pen pen = new Pen(Color.FromArgb(alpha, Color), SpokeThickness))
                {
                    pen.StartCap = pen.EndCap = LineCap.Round;
                    e.Graphics.DrawLine(pen,
                        centre.X + (float)(InnerCircleRadius * Math.Cos(angle)), centre.Y + (float)(InnerCircleRadius * Math.Sin(angle)),
                        centre.X + (float)(OuterCircleRadius * Math.Cos(angle)), centre.Y + (float)(OuterCircleRadius * Math.Sin(angle)));
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _timer.Dispose();
            base.Dispose(disposing);
        }
    }
}
