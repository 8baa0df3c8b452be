/*
 * Adapts a label design page to a new paper size by moving and resizing its panels according to
 * where each one sat relative to the old page centre. The static entry points Resize and
 * CheckPageAutoResize build a ResizerPanels over a clone of the page, SetNewLocation sorts the
 * panel wrappers, classifies each by quadrant and shifts, stretches or centres it, and the resized
 * clone is cached on the original page. CloneTransformHostPanel wraps a TransformationPanelInfo
 * with its own cached location and size; its Size setter writes through to the panel and glyph,
 * while Recalc re-reads both from the panel bounds. Intersection helpers compare current wrappers
 * with a snapshot of old positions and trim panels to remove new overlaps. SerializableInfo pairs
 * a name with bytes, and ShapeGlyph gives shape glyphs a lazily built pen and brush.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Alnotor.Printing.Labels
{
    public class ResizerPanels
    {
        /// <summary>
        /// Common signature of ShifLeft, ShifRight, ShifUp and ShifDown, so ReducePanel can keep
        /// them in a list keyed by strip area and call the chosen one.
        /// </summary>
        public delegate void ShifPanel(CloneTransformHostPanel panel, ref Rectangle intersectRect);

        /// <summary>
        /// Matched on the exact runtime type through GetType, so a subclass of these glyph types is
        /// treated as sizable; panels of these types are only moved, never stretched.
        /// </summary>
        static HashSet<Type> notSizableTypes = new HashSet<Type>()
        {
            typeof(DevXImageGlyph),
            typeof(DevXBarCodeGlyph),
            typeof(ZintBarcodeGlyph)
        };

        /// <summary>
        /// Target size passed to the constructor; every clamp and overflow check is made against
        /// it.
        /// </summary>
        Size newPageSize;
        /// <summary>
        /// Taken from the passed page's PaperWidth and PaperHeight; the quadrant split and the
        /// shift and rate values are all derived from it.
        /// </summary>
        Size oldPageSize;
        DesignPageInfo page;
        /// <summary>
        /// Snapshot of the panel positions at construction. Because a wrapper caches Location and
        /// Size and changes them only through its own setters or Recalc, these wrappers keep the
        /// old rectangles while newer wrappers on the same panels are moved, which is what the
        /// overlap checks compare against.
        /// </summary>
        List<CloneTransformHostPanel> oldPanels = new List<CloneTransformHostPanel>();

        /// <summary>
        /// Filled by CalcParams before any layout work: the halves are the old centre lines, the
        /// shifts are new minus old size (negative when the page shrinks) and the rates are new
        /// divided by old size.
        /// </summary>
        int _halfWidth;
        int _halfHeight;
        int _shiftRight;
        int _shiftDown;
        double _rateX;
        double _rateY;

        private bool IsNotSizableObject(Glyph component)
        {
            var type = component.GetType();
            if (notSizableTypes.Contains(type))
                return true;
            return false;
        }

        private bool IsNotSizableObject(CloneTransformHostPanel panel)
        {
            return IsNotSizableObject(panel.Panel.GlyphInfo.Glyph);
        }

        /// <summary>
        /// Wraps every non-null entry of the cloned page's Panels in a fresh
        /// CloneTransformHostPanel, so each wrapper starts from the panel's current Bounds.
        /// </summary>
        List<CloneTransformHostPanel> GetCurrentPannels()
        {
            List<CloneTransformHostPanel> list = new List<CloneTransformHostPanel>();
            foreach (var pan in page.Panels)
            {
                if (pan != null)
                {
                    var panel = new CloneTransformHostPanel(pan);
                    list.Add(panel);
                }
            }
            return list;
        }

        /// <summary>
        /// Works on page.Clone() and keeps that clone in the page field, while the old size is read
        /// from the passed page's paper size; both the layout and the returned result use the
        /// clone.
        /// </summary>
        public ResizerPanels(DesignPageInfo page, Size newSize)
        {
            this.page = page.Clone();
            newPageSize = newSize;
            var info = page.PrintingPageInfo.PaperSize;
            oldPageSize = new Size(info.PaperWidth, info.PaperHeight);
            oldPanels = GetCurrentPannels();
        }

        /// <summary>
        /// Orders panels row by row using the key X + Y * width, so with width 400 a panel at
        /// (300,5) gets key 2300 and comes before one at (10,20) with key 8010. OrderBy is stable,
        /// so equal keys keep their input order. The result holds new wrappers on the same panels,
        /// re-read from their Bounds.
        /// </summary>
        List<CloneTransformHostPanel> SortPannels(List<CloneTransformHostPanel> panels, int width)
        {
            List<KeyValuePair<int, CloneTransformHostPanel>> list = new List<KeyValuePair<int, CloneTransformHostPanel>>();
            foreach (var panel in panels)
            {
                var pointLoc = panel.Location;
                int key = (pointLoc.X) + (pointLoc.Y * width);
                list.Add(new KeyValuePair<int, CloneTransformHostPanel>(key, panel));
            }
            var sortList = list.OrderBy(k => k.Key)
                .Select(kv => new CloneTransformHostPanel(kv.Value.Panel))
                .ToList();
            return sortList;
        }

        /// <summary>
        /// Pushes a panel back onto the new page without resizing it, checking bottom, right, top
        /// and left in that order and calling Recalc after each move so the next check sees the
        /// real bounds. With page height 300 and a panel from 250 to 330 it moves up by 30 to top
        /// 220. If the panel is larger than the page, the later top and left clamps win and it
        /// overflows at the right or bottom.
        /// </summary>
        void ChecksNotSizableObject(CloneTransformHostPanel panel)
        {
            var rect = panel.Rect;
            if (rect.Bottom > newPageSize.Height)
            {
                 var h = panel.Rect.Bottom - newPageSize.Height;
                 panel.Panel.SetLocation(rect.Left, rect.Top - h);
                panel.Recalc();
                rect = panel.Rect;

            }
            if (rect.Right > newPageSize.Width)
            {
                int w = rect.Right - newPageSize.Width;
                panel.Panel.SetLocation(rect.Left - w, rect.Top);
                panel.Recalc();
                rect = panel.Rect;
            }

            if (rect.Top < 0)
            {
                panel.Panel.SetLocation(rect.Left, 0);
                panel.Recalc();
                rect = panel.Rect;
            }

            if (rect.Left < 0)
            {
                panel.Panel.SetLocation(0, rect.Top);
                panel.Recalc();
                rect = panel.Rect;
            }
            
                     
        }

        /// <summary>
        /// Example: old 400x300 and new 600x200 give halves 200 and 150, shiftRight 200, shiftDown
        /// -100, rateX 1.5 and rateY about 0.667. The halves use integer division, so an odd width
        /// 401 gives 200.
        /// </summary>
        void CalcParams()
        {
            _halfWidth = oldPageSize.Width / 2;
            _halfHeight = oldPageSize.Height / 2;
            _shiftRight = newPageSize.Width - oldPageSize.Width;
            _shiftDown = newPageSize.Height - oldPageSize.Height;
            _rateX = (double)newPageSize.Width / oldPageSize.Width;
            _rateY = (double)newPageSize.Height / oldPageSize.Height;
        }

        /// <summary>
        /// Adds the whole horizontal shift so the panel's right edge follows the page's right edge.
        /// If that makes the width negative, for example width 100 with shift -150, it falls back
        /// to proportional scaling, here 100 * rateX truncated to int.
        /// </summary>
        int GetWhithPanel(CloneTransformHostPanel panel)
        {
            var width = panel.Width + _shiftRight;
            if (width < 0)
                return (int)(panel.Width * _rateX);
            return width;
        }

        /// <summary>
        /// Same rule as the width: add the whole vertical shift, and fall back to Height * rateY
        /// when the sum would go below zero.
        /// </summary>
        int GetHeightPanel(CloneTransformHostPanel panel)
        {
            var height = (panel.Height + _shiftDown);
            if (height < 0)
                return  (int)(panel.Height * _rateY);
            return height;
        }

        /// <summary>
        /// Moves the panel by half of each shift so it stays in the same place relative to the page
        /// centre. With shiftRight 200, X 150 becomes 250. Integer division truncates toward zero,
        /// so a shift of -101 moves by -50. Negative results are clamped to 0, and
        /// ChecksNotSizableObject then pulls the panel back inside the new page.
        /// </summary>
        void SetCenterLocation(CloneTransformHostPanel panel)
        {
            int left = panel.Location.X + _shiftRight / 2;
            int top = panel.Location.Y + _shiftDown / 2;
            if (left < 0)
                left = 0;
            if (top < 0)
                top = 0;
            panel.SetLocation(left, top);
            ChecksNotSizableObject(panel);
        }

        /// <summary>
        /// Horizontal-only version of SetCenterLocation, for panels that straddle the vertical
        /// centre line but not the horizontal one.
        /// </summary>
        void SetCenterLocationX(CloneTransformHostPanel panel)
        {
            int left = panel.Location.X + _shiftRight / 2;
            if (left < 0)
                left = 0;
            panel.SetLocation(left, panel.Location.Y);
            ChecksNotSizableObject(panel);
        }

        /// <summary>
        /// Vertical-only version, for panels that straddle the horizontal centre line but not the
        /// vertical one.
        /// </summary>
        void SetCenterLocationY(CloneTransformHostPanel panel)
        {
            int top = panel.Location.Y + _shiftDown / 2;
            if (top < 0)
                top = 0;
            panel.SetLocation(panel.Location.X, top);
            ChecksNotSizableObject(panel);
        }

        /// <summary>
        /// Lays out every panel from its old rectangle compared with the old centre lines. A panel
        /// wholly in the right half moves by the full width shift and one wholly in the bottom half
        /// by the full height shift. A panel crossing a centre line is stretched along that axis,
        /// or centred along it when its glyph type is not sizable. Each result goes into the
        /// resizable or the non-sizable list.
        /// </summary>
        void SetNewLocation()
        {
            CalcParams();
            var resizablePanels = new List<CloneTransformHostPanel>();
            var notSizablePanels = new List<CloneTransformHostPanel>();
            // The old page width is the row stride of the sort key, which matches the old
            // coordinates the panels still have.
            var sortPanels = SortPannels(oldPanels, oldPageSize.Width);
            foreach (var p in sortPanels)
            {
                // Captured before any change, so every branch below decides from the old position
                // even after SetLocation or Recalc updates p.
                var rect = p.Rect;
                var pan = p.Panel;
                var c = pan.Component;
                // Wholly in the top half. A panel also wholly in the left half keeps its place,
                // since its distance to the top-left corner is unchanged.
                if (rect.Bottom <= _halfHeight)
                {
                    if (rect.Right <= _halfWidth)
                        notSizablePanels.Add(new CloneTransformHostPanel(pan));
                    else if (rect.Left >= _halfWidth)
                    {
                        p.SetLocation(rect.Left + _shiftRight, rect.Top);
                        notSizablePanels.Add(new CloneTransformHostPanel(pan));
                    }
                    else
                    {
                        if (IsNotSizableObject(c))
                        {
                            SetCenterLocationX(p);
                            notSizablePanels.Add(new CloneTransformHostPanel(pan));
                        }
                        else
                        {
                            p.Width = GetWhithPanel(p);
                            resizablePanels.Add(new CloneTransformHostPanel(pan));
                        }
                        
                    }
                   
                   
                }
                else if(rect.Top >= _halfHeight)
                {
                    // Wholly in the bottom half: the top follows the bottom page edge. If the new
                    // top would be negative, for example top 180 with shiftDown -200 giving -20,
                    // the height is reduced by 20 instead and the top is set to 0.
                    var top = rect.Top + _shiftDown;
                    if (top >= 0)
                        p.SetLocation(rect.Left, top);
                    else
                    {
                        // top is negative here, so adding it lowers the height; Recalc then
                        // reloads the wrapper from the panel's new bounds.
                        pan.Size += new Size(0, top);
                        top = 0;
                        p.Recalc();
                    }

                    // Every sub-branch sets the top computed above again, so the vertical
                    // adjustment applies whichever horizontal case follows.
                    if (rect.Right <= _halfWidth)
                    {
                        p.SetLocation(rect.Left, top);
                        notSizablePanels.Add(new CloneTransformHostPanel(pan));
                    }
                    else if (rect.Left >= _halfWidth)
                    {
                        p.SetLocation(rect.Left + _shiftRight, top);
                        notSizablePanels.Add(new CloneTransformHostPanel(pan));
                    }
                    else
                    {
                        p.SetLocation(rect.Left, top);
                        if (IsNotSizableObject(c))
                        {
                            SetCenterLocationX(p);
                            notSizablePanels.Add(new CloneTransformHostPanel(pan));
                        }
                        else
                        {
                            p.Width = GetWhithPanel(p);
                            resizablePanels.Add(new CloneTransformHostPanel(pan));
                        }
                    }
                }
                else if(rect.Left >= _halfWidth)
                {
                  
                    p.SetLocation(rect.Left + _shiftRight, rect.Top);
                    if (IsNotSizableObject(c))
                    {
                        SetCenterLocationY(p);
                        notSizablePanels.Add(new CloneTransformHostPanel(pan));
                    }
                    else
                    {
                        p.Height = GetHeightPanel(p);
                        resizablePanels.Add(new CloneTransformHostPanel(pan));
                    }
                    
                }
                else if(rect.Right <= _halfWidth)
                {
                    if (IsNotSizableObject(c))
                    {
                        SetCenterLocationY(p);
                        notSizablePanels.Add(new CloneTransformHostPanel(pan));
                    }
                    else
                    {
                        p.Height = GetHeightPanel(p);
                        resizablePanels.Add(new CloneTransformHostPanel(pan));
                    }
                    
                }
                else //пересечение крестом осей
                {
                    if (IsNotSizableObject(p))
                    {
                        SetCenterLocation(p);
                        notSizablePanels.Add(new CloneTransformHostPanel(pan));
                    }
                    else
                    {
                        p.Size = new Size(GetWhithPanel(p), GetHeightPanel(p));
                        resizablePanels.Add(new CloneTransformHostPanel(pan));
                    }
                    
                }

            }
            CheckNotSizablePannels(resizablePanels, notSizablePanels);
        }

        /// <summary>
        /// Overload that uses the obstacle wrapper's current rectangle.
        /// </summary>
        void ReducePanel(CloneTransformHostPanel notSizablePanel, CloneTransformHostPanel panel)
        {
            ReducePanel(notSizablePanel.Rect, panel);
        }

        /// <summary>
        /// Scores the cost of trimming panel against the obstacle. Each put value is the area of
        /// the panel strip lying on one side of the overlap, and the largest strip (element 3 after
        /// sorting) is the part that would be kept. The result is the fraction cut away: a 100x50
        /// panel at (0,0) overlapped from X 60 has a left strip of 60*50 = 3000 and returns (5000 -
        /// 3000) / 5000 = 0.4.
        /// </summary>
        double  GetReduceSquare(CloneTransformHostPanel notSizablePanel, CloneTransformHostPanel panel)
        {
            Rectangle globalRect = Rectangle.Intersect(panel.Rect, notSizablePanel.Rect);
            var panelRect = panel.Rect;

            int square = globalRect.Width * panelRect.Height;
            int square2 = globalRect.Height * panelRect.Width;

            // Both products equal the panel area only when the overlap has the panel's full width
            // and height, that is, when the panel lies entirely inside the obstacle; then the
            // whole area is returned rather than a fraction.
            if (square == square2)
            {
                if (square == panelRect.Width * panelRect.Height)
                    return square2;
            }

            int putLeft = 0;
            int putRight = 0;
            int putUp = 0;
            int putDown = 0;

            // если смещаем панель вправо
            if (panelRect.Left < globalRect.Left)
            {
                putLeft = (globalRect.Left - panelRect.Left) * panelRect.Height;
            }

            // если смещаем панель влево
            if (panelRect.Right > globalRect.Right)
            {
                putRight = (panelRect.Right - globalRect.Right) * panelRect.Height;
            }

            // если смещаем панель вниз
            if (panelRect.Top < globalRect.Top)
            {
                putUp = (globalRect.Top - panelRect.Top) * panelRect.Width;
            }

            // если смещаем панель вверх
            if (panelRect.Bottom > globalRect.Bottom)
            {
                putDown = (panelRect.Bottom - globalRect.Bottom) * panelRect.Width;
            }

            int myIdealSquare = panel.Square;
            List<int> listSquares = new List<int>();
            listSquares.Add(putLeft);
            listSquares.Add(putRight);
            listSquares.Add(putUp);
            listSquares.Add(putDown);
            listSquares.Sort();
            var min = listSquares[3];
            
            return (double)(myIdealSquare-min) / (double)myIdealSquare;
        }


        /// <summary>
        /// Removes an overlap by shrinking panel to its largest strip outside the intersection.
        /// Callers invoke it only when the rectangles intersect. A panel lying entirely inside the
        /// obstacle is left unchanged. In the 100x50 example the left strip wins, and ShifLeft sets
        /// the width to 60 - 1 = 59.
        /// </summary>
        void ReducePanel(Rectangle notSizablePanelRect, CloneTransformHostPanel panel)
        {
            Rectangle globalRect = Rectangle.Intersect(panel.Rect, notSizablePanelRect);
            var panelRect = panel.Rect;

            int square = globalRect.Width * panelRect.Height;
            int square2 = globalRect.Height * panelRect.Width;

            if (square == square2)
            {
                if (square == panelRect.Width * panelRect.Height)
                   return;
            }

            int putLeft = 0;
            int putRight = 0;
            int putUp = 0;
            int putDown = 0;

            // если смещаем панель вправо
            if(panelRect.Left < globalRect.Left)
            {
                putLeft = (globalRect.Left - panelRect.Left) * panelRect.Height;             
            }

            // если смещаем панель влево
            if (panelRect.Right > globalRect.Right)
            {
                putRight = (panelRect.Right - globalRect.Right) * panelRect.Height;
            }

            // если смещаем панель вниз
            if (panelRect.Top < globalRect.Top)
            {
                putUp = (globalRect.Top - panelRect.Top) * panelRect.Width;
            }

            // если смещаем панель вверх
            if (panelRect.Bottom > globalRect.Bottom)
            {
                putDown = (panelRect.Bottom - globalRect.Bottom) * panelRect.Width;
            }

            List<KeyValuePair<int, ShifPanel>> list = new List<KeyValuePair<int, ShifPanel>>() {
                new KeyValuePair<int, ShifPanel>(
                putLeft, new ShifPanel(ShifLeft)),
                new KeyValuePair<int, ShifPanel>(putRight, new ShifPanel(ShifRight)),
                new KeyValuePair<int, ShifPanel>(putUp, new ShifPanel(ShifUp)),
                new KeyValuePair<int, ShifPanel>(putDown, new ShifPanel(ShifDown))           
            };
            // OrderByDescending is stable, so on equal areas the earlier entry wins, in the order
            // left, right, up, down.
            var maper = list.OrderByDescending(k => k.Key).ToList();
            var act = maper[0].Value;

            act(panel, ref globalRect);
         }

        /// <summary>
        /// Used when two panels already overlapped in the old layout: it trims the resizable panel
        /// so the overlap grows no wider or taller than the old one. If the panel lies to the left
        /// of the obstacle, the right edge is set to the obstacle's left plus the old overlap
        /// width. With obstacle X 300 and an old overlap of 20, a panel at X 100 gets width 320 -
        /// 100 = 220. If the panel lies to the right, it keeps its right edge and its left edge
        /// moves to the obstacle's right minus the old overlap.
        /// </summary>
        void CheckOldIntersectPannels(CloneTransformHostPanel resizablePanel, CloneTransformHostPanel notSizablePanel, ref Rectangle oldIntersectRect)
        {
            var resPan = resizablePanel;// резсайзабельная панель
            var p = resizablePanel.Panel;
            var c = p.Component;
            var resizablePanelRect = resizablePanel.Rect;

            Rectangle nowIntersectRect = Rectangle.Intersect(resizablePanel.Rect, notSizablePanel.Rect); // пересечение резсайзабельной с нерезсайзабельной

            if (nowIntersectRect.Width > oldIntersectRect.Width)
            {
                var dif = nowIntersectRect.Width - oldIntersectRect.Width; // на какое растояние отличаются эти пересечения
                if (resizablePanel.Rect.Right == nowIntersectRect.Right || resizablePanel.Rect.Left < nowIntersectRect.Left) // если надо двигать панель влево
                {
                    var left = notSizablePanel.Location.X + oldIntersectRect.Width;
                    var width = left - p.Location.X;
                    resPan.Width = width;
                }
                else if (resizablePanel.Rect.Left == nowIntersectRect.Left || resizablePanel.Rect.Right > nowIntersectRect.Right)
                {
                    var left = notSizablePanel.Location.X + notSizablePanel.Size.Width - oldIntersectRect.Width;
                    var width = p.Location.X + p.Width - left;
                    resPan.Width = width;
                    p.SetLocation(left, p.Location.Y);
                }
            }
            // Same rule vertically: a panel above the obstacle gets its bottom limited, and a
            // panel whose top coincides with the overlap top has its top moved down to the
            // obstacle's bottom minus the old overlap height, with its height cut by the same
            // amount.
            if (nowIntersectRect.Height > oldIntersectRect.Height)
            {
                var dif = nowIntersectRect.Height - oldIntersectRect.Height;
                if (resizablePanel.Rect.Top < nowIntersectRect.Top)
                {
                    var top = notSizablePanel.Rect.Top + oldIntersectRect.Height;
                    resPan.Height = top - resizablePanel.Location.Y;
                }
                else if (resizablePanel.Rect.Top == nowIntersectRect.Top)
                {
                    var top = notSizablePanel.Rect.Bottom - oldIntersectRect.Height;
                    var dif2 = top - p.Top;
                    resPan.Height -= dif2;
                    p.SetLocation(p.Location.X, top);
                }
            }
            
            // The changes above went through resPan's setters and p.SetLocation, so this reloads
            // the wrapper from the panel's bounds.
            resizablePanel.Recalc();
        }

        /// <summary>
        /// Checks one resizable panel against a list. Old wrappers are found by reference equality
        /// on Panel. Pairs that already overlapped before keep at most their old overlap, and new
        /// overlaps are removed with ReducePanel. Afterwards any part past the new page's right or
        /// bottom edge is cut off.
        /// </summary>
        void CheckIntersectPannels(CloneTransformHostPanel resizablePanel,  List<CloneTransformHostPanel> panels)
        {
            // Определяем старое пересечение по координатам
            var panel = oldPanels.Where(p => p.Panel == resizablePanel.Panel).FirstOrDefault();
            //Проверяем не пересекается ли резсайзабельная панель с другими
            foreach (var p in panels)
            {
                if (resizablePanel.Intersect(p))// если пересекаются панели
                {
                    //Определяем старое пересечение по координатам
                    var staticOldIntersectPanel = oldPanels.Where(pl => p.Panel == pl.Panel).FirstOrDefault();
                    if (panel.Intersect(staticOldIntersectPanel)) // если на старых координатах они пересекаются
                    {
                        //Определяем старое пересечение по координатам
                        var oldIntersectRect = Rectangle.Intersect(panel.Rect, staticOldIntersectPanel.Rect);
                        CheckOldIntersectPannels(resizablePanel, p, ref oldIntersectRect);
                    }
                    else
                    {
                        ReducePanel(p, resizablePanel);
                    }

                }
                
            }
            if (resizablePanel.Rect.Right > newPageSize.Width)
            {
                var name = resizablePanel.Panel.GlyphInfo.Glyph;
                var right = resizablePanel.Rect.Right - newPageSize.Width;
                resizablePanel.Width -= resizablePanel.Rect.Right - newPageSize.Width;
                resizablePanel.Recalc();
            }
            if (resizablePanel.Rect.Bottom > newPageSize.Height)
            {
                var name = resizablePanel.Panel.GlyphInfo.Glyph;
                var bottom = resizablePanel.Rect.Bottom - newPageSize.Height;
                resizablePanel.Height -= resizablePanel.Rect.Bottom - newPageSize.Height;
                resizablePanel.Recalc();
            }
            resizablePanel.Recalc();
        }

        /// <summary>
        /// Resolves overlaps between panels of one list, skipping the panel itself by reference and
        /// ignoring pairs that already overlapped in the old layout. Two non-sizable panels are
        /// left overlapping. When only one is non-sizable, the other is trimmed. When both are
        /// sizable, GetReduceSquare compares the fraction each would lose and the one losing less
        /// is trimmed. Only sizable panels are then cut back to the page.
        /// </summary>
        void CheckIntersectSamePannels(CloneTransformHostPanel panel, List<CloneTransformHostPanel> panels)
        {
            // Определяем старое пересечение по координатам
            var oldPannel = oldPanels.Where(p => p.Panel == panel.Panel).FirstOrDefault(); // старое положение резсайзабельной
            bool notSize = IsNotSizableObject(panel); // является ли резсайзабельная панель нерезисайзабельной
            foreach (var p in panels)
            {
                if (panel != p)
                {
                    if (panel.Intersect(p))// если пересекаются панели
                    {
                        var staticOldPannel = oldPanels.Where(pl => p.Panel == pl.Panel).FirstOrDefault();// старое положение текущей панели
                        if (oldPannel.Intersect(staticOldPannel) == false) // если до изменения координат панели не пересекались, то теперь их надо уменьшит.
                        {
                            bool nowNotSize = IsNotSizableObject(p); // текущая панель нерезсайзабельная
                            if (notSize && nowNotSize) { }
                            else if (notSize && !nowNotSize)
                                ReducePanel(panel, p);
                            else if (!notSize && nowNotSize)
                                ReducePanel(p, panel);
                            else
                            {
                                var intersectRect = Rectangle.Intersect(panel.Rect, p.Rect);
                                var reduceSquare = GetReduceSquare(p, panel);//где минимальная занимаемость, туда и сдвигать
                                var reduceSquare2 = GetReduceSquare(panel, p);
                                // reduceSquare is what panel loses when cut against p, so a
                                // smaller value means panel is trimmed and p is kept whole.
                                if (reduceSquare < reduceSquare2)
                                    ReducePanel(p, panel);
                                else
                                    ReducePanel(panel, p);
                            }
                        }

                    }
                }
                
            }
           
            if(notSize == false)
            {
                if (panel.Rect.Right > newPageSize.Width)
                {
                    var name = panel.Panel;
                    panel.Width -= panel.Rect.Right - newPageSize.Width;
                }

                if (panel.Rect.Bottom > newPageSize.Height)
                {
                    var name = panel.Panel;
                    panel.Height -= panel.Rect.Bottom - newPageSize.Height;
                    panel.Recalc();
                }
            }
            
        }

        /// <summary>
        /// Replaces the caller's list variable with fresh wrappers re-read from each panel's
        /// bounds; the list object passed in is not modified.
        /// </summary>
        void RecalcPanels(ref List<CloneTransformHostPanel> panels)
        {
            List<CloneTransformHostPanel> list = new List<CloneTransformHostPanel>();
            foreach (var panel in panels)
            {
                list.Add(new CloneTransformHostPanel(panel.Panel));
            }
            panels = list;
        }

        void CheckNotSizablePannels(List<CloneTransformHostPanel> resizablePanels, List<CloneTransformHostPanel> notSizablePanels)
        {
        }

        /// <summary>
        /// Keeps the strip to the right of the overlap. Rectangle.Right is X + Width, so for a
        /// panel spanning 0 to 100 and an overlap ending at 40, the panel moves to 41 with width 59
        /// and keeps its right edge at 100. The one-unit gap matters because IntersectsWith does
        /// not count touching edges, so the panels then stop overlapping.
        /// </summary>
        void ShifRight(CloneTransformHostPanel panel, ref Rectangle intersectRect)
        {
            var width = panel.Rect.Right - intersectRect.Right;
            var left = intersectRect.Right + 1;
            var p = panel.Panel;
            panel.Width = width - 1;
            p.SetLocation(left, panel.Panel.Location.Y);
            panel.Recalc();
        }

        /// <summary>
        /// Keeps the strip to the left of the overlap: the left edge stays and the width shrinks to
        /// the gap before the overlap minus one.
        /// </summary>
        void ShifLeft(CloneTransformHostPanel panel, ref Rectangle intersectRect)
        {
            var width = intersectRect.Left - panel.Rect.Left;
            var p = panel.Panel;
            panel.Width = width - 1;
            panel.Recalc();
        }

        /// <summary>
        /// Keeps the strip above the overlap: only the height changes, ending one unit before the
        /// overlap's top.
        /// </summary>
        void ShifUp(CloneTransformHostPanel panel, ref Rectangle intersectRect)
        {
            var height = intersectRect.Top - panel.Rect.Top;
           
            var p = panel.Panel;
            panel.Height = height-1;
            panel.Recalc();
        }

        /// <summary>
        /// Keeps the strip below the overlap: the top moves to one past the overlap's bottom and
        /// the height shrinks by the same amount, so the bottom edge stays.
        /// </summary>
        void ShifDown(CloneTransformHostPanel panel, ref Rectangle intersectRect)
        {
            var height = panel.Rect.Bottom - intersectRect.Bottom;
            var top = intersectRect.Bottom + 1;
            var p = panel.Panel;
            panel.Height = height-1;
            p.SetLocation(p.Bounds.Location.X, top);
            panel.Recalc();
        }

        /// <summary>
        /// Returns the page itself when its paper size already matches, taking Landscape into
        /// account. Otherwise it reuses the cached result if that was built for the same size, or
        /// lays out a clone and stores it with the new size in page.ForResizePageInfo. Only one
        /// cached size is held, so asking for a different size replaces the cache on the passed
        /// page.
        /// </summary>
        public static DesignPageInfo Resize(DesignPageInfo page, Size newSize)
        {
            if (page.PrintingPageInfo.PaperSize.CompareSize(newSize, page.PrintingPageInfo.Landscape))
                return page;
            if (page.ForResizePageInfo != null && page.ForResizePageInfo.Size == newSize)
                return page.ForResizePageInfo.DesignPageInfo;

            ResizerPanels resizer = new ResizerPanels(page, newSize);
            resizer.SetNewLocation();
            var pageInfo = resizer.page;
            var paperSizeInfo = pageInfo.PrintingPageInfo.PaperSize;
            // The new real size is set on the resized clone only; the passed page's
            // PrintingPageInfo is not touched here.
            pageInfo.PrintingPageInfo.SetRealSize(newSize);
            page.ForResizePageInfo = new ForResizePageInfo(newSize, pageInfo);
            return pageInfo;
        }

        /// <summary>
        /// Treats SizeLabel as millimetres, subtracts the left and top offsets (a missing or
        /// negative offset counts as 0) and converts to hundredths of an inch by * 100 / 25.4,
        /// truncating. Example: 58 mm wide with a left offset of 2 gives 56 * 100 / 25.4 = 220.47,
        /// so 220. Callers must ensure SizeLabel has a value.
        /// </summary>
        static Size GetRealSize(PrintLabelSettings printLabelSettings)
        {
            var labelLeft = printLabelSettings.LabelLeft.HasValue ? printLabelSettings.LabelLeft.Value : 0;
            labelLeft = (labelLeft < 0) ? 0 : labelLeft;

            var labelTop = printLabelSettings.LabelTop.HasValue ? printLabelSettings.LabelTop.Value : 0;
            labelTop = (labelTop < 0) ? 0 : labelTop;

            var sizeLabel = printLabelSettings.SizeLabel.Value;
            sizeLabel = new Size(sizeLabel.Width - labelLeft, sizeLabel.Height - labelTop);

            var width = (int) (sizeLabel.Width * 100 / 25.4f);
            var height = (int) (sizeLabel.Height * 100 / 25.4f);
            return new Size(width, height);
        }

        /// <summary>
        /// Fills a zero label dimension from the page's real size converted back to millimetres and
        /// rounded up, so 220 becomes 220 * 25.4 / 100 = 55.88 and then 56. It writes the result
        /// into printLabelSettings, so the caller's settings change.
        /// </summary>
        static void CorrectSizeLabel(DesignPageInfo res, PrintLabelSettings printLabelSettings)
        {        
            if (!printLabelSettings.SizeLabel.HasValue)
                return;
            var sizeLabel = printLabelSettings.SizeLabel.Value;

            if (sizeLabel.Width == 0 || sizeLabel.Height == 0)
            {
                var realSizeLabel = res.PrintingPageInfo.GetRealSize();
                var width = sizeLabel.Width == 0 ? (int)Math.Ceiling(realSizeLabel.Width * 25.4f / 100) : sizeLabel.Width;
                var height = sizeLabel.Height == 0 ? (int)Math.Ceiling(realSizeLabel.Height * 25.4f / 100) : sizeLabel.Height;
                printLabelSettings.SizeLabel = new Size(width, height);
            }
        }

        /// <summary>
        /// A null PageAutoResize counts as enabled; only an explicit false or a missing SizeLabel
        /// returns res unchanged. Check runs first and may change the settings before they are
        /// read.
        /// </summary>
        public static DesignPageInfo CheckPageAutoResize(DesignPageInfo res, PrintLabelSettings printLabelSettings)
        {
            printLabelSettings.Check(res);
            if ((printLabelSettings.PageAutoResize.HasValue && !printLabelSettings.PageAutoResize.Value) || !printLabelSettings.SizeLabel.HasValue)
                return res;

            CorrectSizeLabel(res, printLabelSettings);
            var realSize = GetRealSize(printLabelSettings);
            // A zero height, which happens when the label height equals its top offset, or a
            // receipt label keeps the page's own real height, so only the width is resized.
            if (realSize.Height == 0 || res.IsReceiptLbl)
            {
                realSize.Height = res.PrintingPageInfo.GetRealSize().Height;
            }
            return Resize(res, realSize);
        }
        
    }

    /// <summary>
    /// Holds a panel together with a cached Location and Size. Rect, Intersect and Square use the
    /// cached values, which change only through this wrapper's setters, SetLocation or Recalc, not
    /// when the panel is moved directly.
    /// </summary>
    public class CloneTransformHostPanel
    {
        private Size size;

        /// <summary>
        /// Assigning Size here runs its setter, which writes the same size back to the panel and
        /// may update the glyph size.
        /// </summary>
        public CloneTransformHostPanel(TransformationPanelInfo panel)
        {
            this.Panel = panel;
            this.Location = panel.Bounds.Location;
            this.Size = panel.Bounds.Size;
        }

        public TransformationPanelInfo Panel { get; set; }

        public Point Location { get; set; }

        /// <summary>
        /// Вспомогательный метод для определения текущего размера панельки.
        /// </summary>
        private Size GetComponentSize(Size size, int rotate)
        {
            // For quarter turns of 90 and 270 degrees width and height swap; every other angle,
            // including 0, 180, 360 or negative ones, returns the size unchanged.
            switch (rotate)
            {
                case 0:
                case 180:
                    return size;
                case 90:
                case 270:
                    return new Size(size.Height, size.Width);
                default:
                    return size;
            }
        }

        /// <summary>
        /// Setting it writes to Panel.Size and, when the glyph differs and the rounded rotation is
        /// a multiple of 90, resizes the glyph too, swapping sides at 90 and 270. A 100x40 panel at
        /// 90 degrees gives the glyph 40x100; at 45 degrees the glyph keeps its size.
        /// </summary>
        public Size Size
        {
            set
            {
                size = value;
                Panel.Size = size;
                var glyph = Panel.GlyphInfo.Glyph;
                if (glyph.Size != size)
                {
                    var location = Panel.Location;
                    var angle = (int)Math.Round(Panel.RotationAngle);
                    if (angle % 90 == 0)
                        glyph.Size = GetComponentSize(size, angle);
                }
            }
            get
            {
                return size;
            }
        }

        public Rectangle Rect
        {
            get
            {
                return new Rectangle(Location, Size);
            }
        }

        /// <summary>
        /// Uses Rectangle.IntersectsWith on the cached rectangles, so panels that only touch along
        /// an edge do not count as intersecting.
        /// </summary>
        internal bool Intersect (CloneTransformHostPanel panel)
        {
            return this.Rect.IntersectsWith(panel.Rect);
          
        }

        /// <summary>
        /// Reassigning Size also runs its write-through setter, so the panel and glyph get the same
        /// size again.
        /// </summary>
        internal void Recalc()
        {
            Location = Panel.Bounds.Location;
            Size = Panel.Bounds.Size;
        }

        internal int Square
        {
            get
            {
                return Size.Width * Size.Height;
            }
        }

        /// <summary>
        /// Width and Height build a whole new Size and go through the Size setter, so each change
        /// also reaches the panel and the glyph.
        /// </summary>
        public int Width
        {
            get
            {
                return Size.Width;
            }
            set
            {
                Size = new Size(value, Height);
            }
        }

        public int Height
        {
            get
            {
                return Size.Height;
            }
            set
            {
                Size = new Size(Width, value);
            }
        }

        /// <summary>
        /// The cached Location is read back from Panel.Bounds after the move rather than taken from
        /// x and y.
        /// </summary>
        public void SetLocation(int x, int y)
        {
            Panel.SetLocation(x, y);
            this.Location = Panel.Bounds.Location;
        }        
    }

    /// <summary>
    /// Pairs a name with a byte array; the constructor and the Data setter store the array
    /// reference as given.
    /// </summary>
    public class SerializableInfo
    {
        public SerializableInfo()
        {
        }

        public SerializableInfo(string name, byte[] data)
        {
            this.name = name;
            this.data = data;
        }

        byte[] data;

        public byte[] Data
        {
            get { return data; }
            set { data = value; }
        }

        string name;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }
    }

    /// <summary>
    /// Shape glyph base whose Pen and Brush are built on demand: they stay null until
    /// CheckBrushAndPen runs, and the BorderColor, BorderWidth and BrushColor setters drop them
    /// when the value changes so the next check rebuilds them.
    /// </summary>
    public abstract class ShapeGlyph : Glyph
    {
        private Rectangle clientRectangle;
        private Pen pen;
        private Brush brush;
        /// <summary>
        /// Defaults are a 1.2-wide black border and a transparent brush color, which means no fill.
        /// </summary>
        private Color borderColor = Color.Black;
        private float borderWidth = 1.2f;
        private Color brushColor = Color.Transparent;
        private HatchStyle hatchStyle = HatchStyle.None;

        public ShapeGlyph()
        {
        }

        /// <summary>
        /// A brush is created only for a non-transparent BrushColor, so Brush stays null for a
        /// transparent fill and drawing code must allow for that.
        /// </summary>
        protected void CheckBrushAndPen()
        {
            if (pen == null)
                pen = new Pen(borderColor, borderWidth);
            if (brush == null && brushColor != Color.Transparent)
                brush = new SolidBrush(brushColor);
        }

        public Rectangle ClientRectangle
        {
            get;
        }

        public Pen Pen
        {
            get
            {
                return pen;
            }
        }

        public Brush Brush
        {
            get
            {
                return brush;
            }
        }

       
        public Color BorderColor
        {
            get
            {
                return borderColor;
            }
            set
            {
                if (borderColor != value)
                {
                    borderColor = value;
                    pen = null;
                }
            }
        }

        
        public float BorderWidth
        {
            get
            {
                return borderWidth;
            }
            set
            {
                if (borderWidth != value)
                {
                    borderWidth = value;
                    pen = null;
                }
            }
        }

  
        public Color BrushColor
        {
            get
            {
                return brushColor;
            }
            set
            {
                if (brushColor != value)
                {
                    brushColor = value;
                    brush = null;
                }
            }
        }

       
        public HatchStyle HatchStyle
        {
            get
            {
                return hatchStyle;
            }
            set
            {
                if (hatchStyle != value)
                {
                    hatchStyle = value;
                }
            }
        }

        /// <summary>
        /// Copies the values through the target's setters, so the target drops its own pen or brush
        /// wherever a value differs.
        /// </summary>
        protected void FillProps(ShapeGlyph glyph)
        {
            glyph.BorderColor = BorderColor;
            glyph.BorderWidth = BorderWidth;
            glyph.BrushColor = BrushColor;
            glyph.HatchStyle = HatchStyle;
        }

        public override bool OverwriteGraphics
        {
            get
            {
                return false;
            }
        }
    }

   
}
