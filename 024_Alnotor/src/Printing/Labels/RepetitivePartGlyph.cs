/*
 * Describes one band of a receipt layout: whether it prints once or repeats for each item of
 * SourcePath, and under which VariableName each item is exposed. The glyph itself is never
 * rendered, so Render and OverwriteGraphics throw. Its child panels are rebuilt by Restore, which
 * matches ChildNames against a list of panels by component name.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Alnotor.Printing.Labels
{
	public class RepetitivePartGlyph : Glyph
	{
		public RepetitivePartGlyph()
		{
		}

		public RepetitivePartGlyph(bool isOnePart)
		{
			this.isOnePart = isOnePart;
		}

		/// <summary>
		/// Bands created through the parameterless constructor print once unless changed.
		/// </summary>
		private bool isOnePart = true;
		private List<TransformationPanelInfo> childs = new List<TransformationPanelInfo>();
		private string variableName = "строка";
		private string sourcePath = "";
		public bool IsOnePart
		{
			get { return isOnePart; }
			set
			{
				isOnePart = value;
			}
		}

		public string[] ChildNames { get; set; }

		public List<TransformationPanelInfo> Childs => childs;

		public string VariableName
		{
			get
			{
				return variableName;
			}
			set
			{
				if (variableName == value) return;
				variableName = value;
			}
		}

		public string SourcePath
		{
			get
			{
				return sourcePath;
			}
			set
			{
				if (sourcePath == value) return;
				sourcePath = value;
			}
		}


		public override bool OverwriteGraphics
		{
			get { throw new NotSupportedException(); }
		}

		/// <summary>
		/// ChildNames is shared by reference, and Childs is not copied, so the clone has no
		/// children until Restore runs on it.
		/// </summary>
		public override Glyph Clone()
		{
			return new RepetitivePartGlyph {
				BindingFormat = this.BindingFormat,
				BindingName = this.BindingName,
				ChildNames = this.ChildNames,
				ComponentName = this.ComponentName,
				Font = this.Font,
				IsOnePart = this.IsOnePart,
				Location = this.Location,
				Size = this.Size,
				SourcePath = this.SourcePath,
				VariableName = this.VariableName
			};
		}

        public override void Render(Graphics g, SizeF dpiFactor)
        {
            throw new NotSupportedException();
        }

		private HashSet<T> CreateHashSet<T>(IEnumerable<T> values)
		{
			HashSet<T> set = new HashSet<T>();

			foreach (T val in values)
			{
				set.Add(val);
			}

			return set;
		}

		/// <summary>
		/// восстановить детей
		/// </summary>
		public void Restore(TransformationPanelInfo[] panels)
		{
			// ChildNames must be set beforehand. Matching panels are appended without clearing the
			// list, so a second call adds each match again.
			var set = CreateHashSet(ChildNames);
			foreach (TransformationPanelInfo p in panels)
			{
				if (set.Contains(p.ComponentName))
				{
					this.Childs.Add(p);
				}
			}
		}

		public override void SetBindingName(DataBinding dataBinding)
		{

		}

		public override void Bind(System.Collections.Generic.Dictionary<string, object> data)
		{
		}

		public override void Bind(Glyph glyph)
		{
		}
	}
}
