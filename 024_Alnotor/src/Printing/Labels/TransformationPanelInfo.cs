/*
 * Holds a placed glyph's bounds, rotation angle, name and saved glyph data, and builds a rotation
 * matrix and its inverse. The RestoreMatrix overloads compute the matrix once and cache it until
 * RestoreMatrixAlways forces a rebuild. Matrix and InvertedMatrix are null until one of them has
 * run. The static helpers turn a size or rectangle into its four corners, and a set of corners
 * into its bounding box.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Alnotor.Printing.Labels
{
	public class TransformationPanelInfo
	{
		#region private fields

		private Rectangle bounds;
	    private float rotationAngle;
        [NonSerialized]
		private Matrix matrix;
		private Matrix inverted;

		private GlyphInfo glyphInfo;
		private string componentName;

		#endregion

		public TransformationPanelInfo()
		{
		}

		#region Location

		public Rectangle Bounds
		{
			get { return bounds; }
			set { bounds = value; }
		}

		public void SetLocation(int x, int y)
		{
			bounds.Location = new Point(x,y);
		}

		public float RotationAngle
		{
			get
			{				
				return rotationAngle;
			}
			set
			{				
				rotationAngle = value;
			}
		}


		public Matrix Matrix
		{
			get
			{
				return matrix;
			}
		}

		public Matrix InvertedMatrix
		{
			get
			{
				return inverted;
			}
		}

		#endregion

		#region Component

		public GlyphInfo GlyphInfo
		{
			get { return glyphInfo; }
			set { glyphInfo = value; }
		}

		public string ComponentName
		{
			get { return componentName; }
			set { componentName = value; }
		}

		public Glyph Component
		{
			get { return GlyphInfo.Glyph; }
		}

		#endregion

		/// <summary>
		/// The copy gets the same bounds, angle and name and a cloned GlyphInfo, but no matrices.
		/// RestoreMatrix must run on it before Matrix is read, and GlyphInfo must not be null here.
		/// </summary>
		public TransformationPanelInfo Clone()
		{
			return new TransformationPanelInfo()
			{
				Bounds = this.bounds,
				RotationAngle = this.RotationAngle,
				ComponentName = this.ComponentName,
				GlyphInfo = this.GlyphInfo.Clone()
			};
		}

		#region Положение и размеры

		public Point Location
		{
			get
			{
				return bounds.Location;
			}
			set
			{
				bounds.Location = value;
			}
		}

		public Size Size
		{
			get
			{
				return bounds.Size;
			}
			set
			{
				bounds.Size = value;
			}
		}

		public int Width
		{
			get
			{
				return bounds.Width;
			}
			set
			{
				bounds.Width = value;
			}
		}

		public int Top
		{
			get
			{
				return bounds.Top;
			}
		}

		#endregion

		#region Геометрия

		/// <summary>
		/// At least one point is required, because the first point seeds the bounds.
		/// </summary>
		public static RectangleF CalcRectangle(PointF[] pnts)
		{
			PointF pnt = pnts[0];
			float minX = pnt.X;
			float maxX = minX;
			float minY = pnt.Y;
			float maxY = minY;

			for (int i = 1; i < pnts.Length; i++)
			{
				PointF p = pnts[i];
				if (p.X < minX) minX = p.X;
				if (p.X > maxX) maxX = p.X;
				if (p.Y < minY) minY = p.Y;
				if (p.Y > maxY) maxY = p.Y;
			}
			return new RectangleF(minX, minY, maxX - minX, maxY - minY);
		}

		public static PointF[] CreatePoints(SizeF componentSize)
		{

			return new PointF[] 
					{
						new PointF(0,0),
						new PointF(componentSize.Width,0),
						new PointF(componentSize.Width,componentSize.Height),
						new PointF(0,componentSize.Height),
						};
		}

		public static PointF[] CreatePoints(RectangleF rect)
		{

			return new PointF[] 
					{
						rect.Location,
						new PointF(rect.Location.X+rect.Width,rect.Location.Y),
						new PointF(rect.Location.X+rect.Width,rect.Location.Y+rect.Height),
						new PointF(rect.Location.X,rect.Location.Y+rect.Height),
						};
		}

		/// <summary>
		/// Set once a matrix is built. After that, both RestoreMatrix overloads return at once,
		/// whatever size is passed.
		/// </summary>
		bool callRestore = false;

		/// <summary>
		/// Rotates about the centre, then shifts so the rotated bounding box starts at (0,0).
		/// Example: at 90°, the corners of a 100×50 box map to x 25..75 and y −25..75, so the shift
		/// is (−25, 25) and the result fits a 50×100 box at the origin.
		/// </summary>
		public void RestoreMatrix(SizeF componentSize)
		{
		
			if (callRestore) return;
			Matrix mat = new Matrix();
			PointF center = new PointF(componentSize.Width / 2, componentSize.Height / 2);
			mat.RotateAt(RotationAngle, center, MatrixOrder.Append);

			PointF[] pnts = CreatePoints(componentSize);
			mat.TransformPoints(pnts);
			RectangleF rect = CalcRectangle(pnts);
			float dx = rect.Location.X;
			float dy = rect.Location.Y;

			// Append applies the shift after the rotation.
			mat.Translate(-dx,-dy, MatrixOrder.Append);

			matrix = mat;
			inverted = matrix.Clone();
			inverted.Invert();
			callRestore = true;
			
		}

		public void RestoreMatrixAlways(RectangleF componentSize)
		{
			callRestore = false;
			RestoreMatrix(componentSize);

		}

		/// <summary>
		/// Rotates about the origin instead, then shifts so the rotated box's top-left lands on the
		/// rectangle's own top-left.
		/// </summary>
		public void RestoreMatrix(RectangleF componentSize)
		{
			if (callRestore) return;
			Matrix mat = new Matrix();
			PointF center = new PointF(0f, 0f);			
			mat.RotateAt(RotationAngle, center, MatrixOrder.Append);

			PointF[] pnts = CreatePoints(componentSize);
			mat.TransformPoints(pnts);
			RectangleF rect = CalcRectangle(pnts);
			float dx = rect.Location.X - componentSize.X;
			float dy = rect.Location.Y - componentSize.Y;

			mat.Translate(-dx, -dy, MatrixOrder.Append);

			matrix = mat;
			inverted = matrix.Clone();
			inverted.Invert();
			callRestore = true;

		}
		#endregion

		/// <summary>
		/// The stored ComponentName is filled in only when the restored glyph has no name of its
		/// own.
		/// </summary>
		public Glyph Restore()
		{
			Glyph res = glyphInfo.Restore();
			if (res != null && string.IsNullOrEmpty(res.ComponentName))
				res.ComponentName = ComponentName;
			return res;
		}

	}
}
