using System;
using System.Collections.Generic;

namespace Alnotor.Parsing
{
	public enum ParsingProblemType
	{
		Error,
		Warning,
		/// <summary>The text does not match the grammar to its end.</summary>
		ResultIncomplete
	}

	/// <summary>
	/// Offset of a place in the source text, with its line and column (from 1).
	/// </summary>
	public class CodePosition
	{
		public CodePosition(string text, int offset)
		{
			Offset = offset;
			Line = 1;
			Column = 1;
			for (int i = 0; i < offset && i < text.Length; i++)
			{
				if (text[i] == '\n')
				{
					Line++;
					Column = 1;
				}
				else
					Column++;
			}
		}

		public int Offset { get; private set; }
		public int Line { get; private set; }
		public int Column { get; private set; }

		public override string ToString()
		{
			return string.Format("({0},{1})", Line, Column);
		}
	}

	public class ParsingProblem
	{
		public ParsingProblem(ParsingProblemType type, CodePosition position, string message)
		{
			Type = type;
			Position = position;
			Message = message;
		}

		public ParsingProblemType Type { get; private set; }
		public CodePosition Position { get; private set; }
		public string Message { get; private set; }

		public override string ToString()
		{
			return Position + ": " + Message;
		}
	}

	/// <summary>
	/// The text could not be parsed.
	/// </summary>
	public class ParsingException : Exception
	{
		public ParsingException(params ParsingProblem[] problems)
			: base(string.Join("; ", Array.ConvertAll(problems, p => p.ToString())))
		{
			Problems = new List<ParsingProblem>(problems);
		}

		public IList<ParsingProblem> Problems { get; private set; }
	}
}
