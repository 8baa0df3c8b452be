/*
 * Parses a packed-object table row's format text into per-AI length and character rules, and uses
 * those rules to split and check data strings. PackedObjectIDTableRowConstarint.Parse splits the
 * format on '/' into one segment per AI. Each segment becomes a ConstraintNodeList of
 * ConstraintNode tokens, stored under its AI. ConstraintNodeList.Match walks its nodes in order,
 * and each node cuts its piece off the front of the shared remaining string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Alnotor.Barcoding;

namespace Alnotor.RFID.ISO
{
	public class PackedObjectIDTableRowConstarint
	{
		/// <summary>
		/// Kept in insertion order, so the int overload of GetConstraint indexes stored entries,
		/// not positions in the original AI list.
		/// </summary>
		private List<HoldNode> _nodes = new List<HoldNode>();

		public bool IsExists
		{
			get
			{
				return ConstraintCount>0;
			}
			
		}

		public int ConstraintCount
		{
			get
			{
				return _nodes.Count;
			}
		}
		
		
		/// <summary>
		/// Matching is by prefix, not equality: if "3100" is stored, SetContraint("31", x) replaces
		/// its list instead of adding a new entry.
		/// </summary>
		public void SetContraint(string aiPrefix,ConstraintNodeList constraintList)
		{
			for (int k = 0; k < _nodes.Count; k++)
			{
				if (_nodes[k].Ai.StartsWith(aiPrefix))
				{
					_nodes[k].List = constraintList;
					return;
				}
			}
			_nodes.Add(new HoldNode(){Ai=aiPrefix,List = constraintList});
		}

		/// <summary>
		/// Returns the first stored entry whose AI starts with aiPrefix, or null if none does.
		/// </summary>
		public ConstraintNodeList GetConstraint(string aiPrefix)
		{
			foreach (HoldNode holdNode in _nodes)
			{
				if (holdNode.Ai.StartsWith(aiPrefix))
					return holdNode.List;
			}
			return null;
		}


		public ConstraintNodeList GetConstraint(int aiIndex)
		{
			if (aiIndex<0 || aiIndex>=_nodes.Count)
				return null;
			
			return _nodes[aiIndex].List;
		}		
		private class HoldNode
		{
			public string Ai{get;set;}
			public ConstraintNodeList List { get; set; }
		}

		public enum ConstraintCharset
		{
			Numeric,
			AlphaNumeric
		}
		public class ConstraintNode
		{

			private const string ALPHANUMERIC_STR = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
			private const string NUMERIC_STR = "0123456789";

			private static  Regex _minmaxExpr;
			static ConstraintNode()
			{
				// "1*20an" gives MinLen 1, MaxLen 20, AlphaNumeric; "6n" has no min part, so Parse
				// sets MinLen to MaxLen (6), Numeric.
				_minmaxExpr = new Regex(@"^((?<mincount>\d+)\*)?\s*(?<maxcount>\d+)\s*(?<charset>(an)|(n))");
			}		

			public ConstraintNode()
			{
				Exists = false;
				MinLen = 0;
				MaxLen = 0;
				Charset = ConstraintCharset.Numeric;
			}


			private bool _exists;
			private int _minLen;
			private int _maxLen;
			private ConstraintCharset _charset;
			
			public bool Exists 
			{
				get
				{
					return _exists;
				}
				set
				{
					_exists = value;
				}
			}

			public int MinLen
			{
				get
				{
					return _minLen;
				}
				set
				{
					_minLen = value;
				}
			}

			public int MaxLen
			{
				get
				{
					return _maxLen;
				}
				set
				{
					_maxLen = value;
				}
			}

			public ConstraintCharset Charset
			{
				get
				{
					return _charset;
				}
				set
				{
					_charset = value;
				}
			}
			
			private bool _checkChar(char c)
			{
				switch (Charset)
				{
					case ConstraintCharset.Numeric:
						return NUMERIC_STR.IndexOf(c) >= 0;
					case ConstraintCharset.AlphaNumeric:
						return ALPHANUMERIC_STR.IndexOf(c) >= 0;
				}
				// Reached only for an enum value outside the two declared members.
				throw new Exception("Unsuported charset");
			}
			
			public string CheckAndCut(ref string s)
			{
				// A node that is not Exists returns the whole remaining string as its piece but
				// leaves s untouched, so the next node still sees the same text.
				if (!Exists) return s;
				if (s.Length < MinLen)
					throw new Exception(string.Format(LR.Get("Invalid string length '{0} ' of data to encode."),s));
				// Takes at most MaxLen characters. With s="12345ABC", MinLen 1, MaxLen 5, Numeric,
				// the result is "12345" and s becomes "ABC". Only uppercase letters pass the
				// AlphaNumeric check.
				int len = Math.Min(MaxLen, s.Length);
				for (int i = 0; i < len; i++)
				{
					if (!_checkChar(s[i]))
						throw new Exception(string.Format(LR.Get("Invalid '{0} ' character in the encoding data."),s[i]));
				}

				string result = s.Substring(0, len);
				s = s.Substring(len);
				return result;

			}

			public static ConstraintNode Parse(string s)
			{
				ConstraintNode result  = new ConstraintNode();
				Match m = _minmaxExpr.Match(s);
				// Text not matching the pattern yields a node with Exists false rather than an
				// error.
				if (!m.Success)
				{
					return result;
				}

				result.Exists = true;
				if (m.Groups["charset"].Value == "an")
					result.Charset = ConstraintCharset.AlphaNumeric;
				else
					result.Charset = ConstraintCharset.Numeric;
				result.MaxLen = int.Parse(m.Groups["maxcount"].Value);
				if (m.Groups["mincount"].Success)
				{
					result.MinLen = int.Parse(m.Groups["mincount"].Value);
				}
				else
				{
					result.MinLen = result.MaxLen;
				}
				return result;
			}
			
		}

		public class ConstraintNodeList
		{
			private List<ConstraintNode> _list = new List<ConstraintNode>();
			public int Count
			{
				get 
				{
					return _list.Count;
				}
			}

			
			public void Add(ConstraintNode node)
			{	
				_list.Add(node);
			}
			
			/// <summary>
			/// Characters left after the last node are not included in the result.
			/// </summary>
			public List<string> Match(string s)
			{
				List<string> result = new List<string>();
				foreach (ConstraintNode constraintNode in _list)
				{
					string left = constraintNode.CheckAndCut(ref s);
					result.Add(left);
				}
				return result; 
			}
			
			
			
			public ConstraintNode this[int idx]
			{
				get
				{
					return _list[idx];
				}
				set
				{
					_list[idx] = value;
				}
			}
			
			
			public static ConstraintNodeList Parse(string s)
			{
				ConstraintNodeList result = new ConstraintNodeList();
				// Parentheses act as separators, so "6n(1*10an)" gives the tokens "6n" and
				// "1*10an". Empty tokens from repeated spaces are skipped.
				string[] itemList = s.Replace('(', ' ').Replace(')', ' ').Trim().Split(' ');
				foreach (string s1 in itemList)
				{
					if (string.IsNullOrEmpty(s1)) continue;
					ConstraintNode node = ConstraintNode.Parse(s1);
					result.Add(node);
				}
				return result;
			}
		}


		public static PackedObjectIDTableRowConstarint Parse(List<string> aiList, string formatString)
		{
			PackedObjectIDTableRowConstarint result = new PackedObjectIDTableRowConstarint();
			// A null or empty format gives a row with no constraints (IsExists false).
			if (string.IsNullOrEmpty(formatString)) return result;
			formatString = formatString.Trim();
			string[] nodes = formatString.Split('/');
			// The format must have exactly one '/'-separated segment per AI. Segment i belongs to
			// aiList[i].
			if (nodes.Length!=aiList.Count)
				throw new Exception(LR.Get("Internal error. The ID Packed object table is set incorrectly."));
			for (int i = 0; i < nodes.Length; i++)
			{
				string node = nodes[i];
				// An empty segment leaves that AI without a constraint, so GetConstraint(string)
				// returns null for it.
				if (!string.IsNullOrEmpty(node))
				{
					var nodelist = ConstraintNodeList.Parse(node);
					result.SetContraint(aiList[i],nodelist);
				}
			}
			return result;
		}
	}


	/// <summary>
	/// Holds only a public letter string and public static byte arrays.
	/// </summary>
	public class PackedObjectsKTable
	{

		public const string BASE_30_CHARS1 = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";

		public static byte[] bitsForNumBase10 =
			{
				0, 4, 7, 10, 14, 17, 20, 24, 27, 30, 34, 37, 40, 44, 47, 50, 54, 57, 60, 64, 67, 70, 74, 77, 80, 84, 87,
				90, 94, 97, 100, 103, 107, 110, 113, 117, 120, 123, 127, 130, 133, 137, 140, 143, 147, 150, 153, 157, 160
			};

		public static byte[] bitsForNumBase13 =
			{
				0, 4, 8, 12, 15, 19, 23, 26, 30, 34, 38, 41, 45, 49, 52, 56, 60, 63, 67, 71, 75, 78, 82, 86, 89, 93, 97,
				100, 104, 108, 112, 115, 119, 123, 126, 130, 134, 137, 141, 145, 149, 152, 156, 160
			};

		public static byte[] bitsForNumBase30 =
			{ 0, 5, 10, 15, 20, 25, 30, 35, 40, 45, 50, 54, 59, 64, 69, 74, 79, 84, 89, 94, 99, 104, 108, 113, 118, 123, 128, 133, 138, 143, 148, 153, 158 };

		public static byte[] bitsForNumBase40 =
			{ 0, 6, 11, 16, 22, 27, 32, 38, 43, 48, 54, 59, 64, 70, 75, 80, 86, 91, 96, 102, 107, 112, 118, 123, 128, 134, 139, 144, 150, 155, 160 };

		public static byte[] bitsForNumBase74 =
			{ 0, 7, 13, 19, 25, 32, 38, 44, 50, 56, 63, 69, 75, 81, 87, 94, 100, 106, 112, 118, 125, 131, 137, 143, 150, 156 };

		public static byte[] bitsForNumBase84 =
			{ 0, 7, 13, 20, 26, 32, 39, 45, 52, 58, 64, 71, 77, 84, 90, 96, 103, 109, 116, 122, 128, 135, 141, 148, 154, 160 };

	}


}
