/*
 * Pair of horizontal and vertical DPI values; DesignDefault is 100 by 100 and PrintDefault is 203
 * by 203.
 */
namespace Alnotor.Printing.Labels
{
    public class DpiScale
    {
        public DpiScale(float x, float y)
        {
            DpiX = x;
            DpiY = y;
        }
        public float DpiX { get; internal set; }
        public float DpiY { get; internal set; }

        public static readonly DpiScale DesignDefault = new DpiScale(100, 100);
        public static readonly DpiScale PrintDefault = new DpiScale(203, 203);
    }
}
