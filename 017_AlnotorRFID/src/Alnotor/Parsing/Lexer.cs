using System;
using System.Collections.Generic;

namespace Alnotor.Parsing
{
	/// <summary>
	/// A kind of token: a literal text or a class of characters.
	/// </summary>
	public abstract class Lexeme
	{
		protected Lexeme(string name)
		{
			Name = name;
		}

		/// <summary>Name by which grammar rules refer to the tokens of this lexeme.</summary>
		public string Name { get; private set; }

		/// <summary>Length of the token at the position, 0 when it does not start there.</summary>
		public abstract int Match(string text, int position);
	}

	/// <summary>
	/// A token of fixed text.
	/// </summary>
	public class Literal : Lexeme
	{
		public Literal(string text)
			: base(text)
		{
			Text = text;
		}

		public string Text { get; private set; }

		public override int Match(string text, int position)
		{
			return string.CompareOrdinal(text, position, Text, 0, Text.Length) == 0 && position + Text.Length <= text.Length
				? Text.Length : 0;
		}
	}

	internal class CharClassLexeme : Lexeme
	{
		private readonly Func<string, int, int> match;

		public CharClassLexeme(string name, Func<string, int, int> match)
			: base(name)
		{
			this.match = match;
		}

		public override int Match(string text, int position)
		{
			return match(text, position);
		}
	}

	/// <summary>
	/// The common character classes: grammar rules name them "ws", "digits", "name" and "symbols".
	/// </summary>
	public static class Lexemes
	{
		/// <summary>A run of white space.</summary>
		public static readonly Lexeme Whitespace = new CharClassLexeme("ws", (s, p) => Run(s, p, char.IsWhiteSpace));

		/// <summary>Decimal digits, or hex digits after "0x".</summary>
		public static readonly Lexeme Digits = new CharClassLexeme("digits", (s, p) =>
		{
			if (p + 2 < s.Length && s[p] == '0' && (s[p + 1] == 'x' || s[p + 1] == 'X') && Uri.IsHexDigit(s[p + 2]))
				return 2 + Run(s, p + 2, Uri.IsHexDigit);
			return Run(s, p, char.IsDigit);
		});

		/// <summary>A letter or '_' followed by letters, digits or '_'.</summary>
		public static readonly Lexeme Name = new CharClassLexeme("name", (s, p) =>
			p < s.Length && (char.IsLetter(s[p]) || s[p] == '_') ? Run(s, p, c => char.IsLetterOrDigit(c) || c == '_') : 0);

		/// <summary>Any other single character.</summary>
		public static readonly Lexeme Symbols = new CharClassLexeme("symbols", (s, p) =>
			p < s.Length && !char.IsWhiteSpace(s[p]) ? 1 : 0);

		private static int Run(string s, int p, Func<char, bool> test)
		{
			int i = p;
			while (i < s.Length && test(s[i]))
				i++;
			return i - p;
		}
	}

	/// <summary>
	/// One token of the source text.
	/// </summary>
	public class Token
	{
		public Token(Lexeme lexeme, string text, CodePosition position)
		{
			Lexeme = lexeme;
			Text = text;
			Position = position;
		}

		public Lexeme Lexeme { get; private set; }
		public string Text { get; private set; }
		public CodePosition Position { get; private set; }

		public override string ToString()
		{
			return Text;
		}
	}

	/// <summary>
	/// Splits text into tokens; at each place the longest match wins, the first lexeme on a tie.
	/// </summary>
	public class Lexer
	{
		private readonly List<Lexeme> lexemes;

		public Lexer(IEnumerable<Lexeme> lexemes)
		{
			this.lexemes = new List<Lexeme>(lexemes);
		}

		/// <summary>Leading and trailing white space is not handed to the grammar.</summary>
		public bool SkipWhitespaces { get; set; }

		public List<Token> Tokenize(string text)
		{
			var tokens = new List<Token>();
			int position = 0;
			while (position < text.Length)
			{
				Lexeme best = null;
				int bestLength = 0;
				foreach (Lexeme lexeme in lexemes)
				{
					int length = lexeme.Match(text, position);
					if (length > bestLength)
					{
						best = lexeme;
						bestLength = length;
					}
				}
				if (best == null)
					throw new ParsingException(new ParsingProblem(ParsingProblemType.Error, new CodePosition(text, position),
						string.Format("Unexpected character '{0}'", text[position])));
				tokens.Add(new Token(best, text.Substring(position, bestLength), new CodePosition(text, position)));
				position += bestLength;
			}
			if (SkipWhitespaces)
			{
				while (tokens.Count > 0 && tokens[0].Lexeme == Lexemes.Whitespace)
					tokens.RemoveAt(0);
				while (tokens.Count > 0 && tokens[tokens.Count - 1].Lexeme == Lexemes.Whitespace)
					tokens.RemoveAt(tokens.Count - 1);
			}
			return tokens;
		}
	}
}
