using System;
using System.Collections.Generic;

namespace Alnotor.Parsing
{
	/// <summary>
	/// Reads the tokens of a parsing session.
	/// </summary>
	public class TokensReader
	{
		internal TokensReader(List<Token> tokens)
		{
			Tokens = tokens;
		}

		internal List<Token> Tokens { get; private set; }
		internal int Index { get; set; }

		/// <summary>The token at the reading place, null at the end.</summary>
		public Token CurrentToken
		{
			get { return Index < Tokens.Count ? Tokens[Index] : null; }
		}
	}

	/// <summary>
	/// The place reached in the source text.
	/// </summary>
	public class CodeReader
	{
		private readonly ParsingSession session;

		internal CodeReader(ParsingSession session)
		{
			this.session = session;
		}

		public CodePosition CurrentCodePosition
		{
			get { return session.PositionOf(session.TokensReader.Index); }
		}
	}

	/// <summary>
	/// State of one Parse call: the tokens, the reading place and the problems found.
	/// </summary>
	public class ParsingSession
	{
		internal ParsingSession(string text, List<Token> tokens)
		{
			Text = text;
			TokensReader = new TokensReader(tokens);
			CodeReader = new CodeReader(this);
			Problems = new List<ParsingProblem>();
		}

		public string Text { get; private set; }
		public TokensReader TokensReader { get; private set; }
		public CodeReader CodeReader { get; private set; }
		public List<ParsingProblem> Problems { get; private set; }

		internal CodePosition PositionOf(int tokenIndex)
		{
			List<Token> tokens = TokensReader.Tokens;
			if (tokenIndex < tokens.Count)
				return tokens[tokenIndex].Position;
			if (tokens.Count == 0)
				return new CodePosition(Text, 0);
			Token last = tokens[tokens.Count - 1];
			return new CodePosition(Text, last.Position.Offset + last.Text.Length);
		}
	}

	/// <summary>
	/// Result of parsing: the tree of matched rules.
	/// </summary>
	public class Code
	{
		internal Code(CodeItem body)
		{
			Body = body;
		}

		public CodeItem Body { get; private set; }
	}

	/// <summary>
	/// One matched rule, token class or literal, with the items matched inside it.
	/// </summary>
	public class CodeItem
	{
		private readonly string text;
		private readonly int start, end;

		internal CodeItem(string name, string literal, string text, int start, int end, List<CodeItem> items)
		{
			Name = name;
			Literal = literal;
			this.text = text;
			this.start = start;
			this.end = end;
			Items = items ?? new List<CodeItem>();
		}

		/// <summary>Rule or token class name; null for literals and other single tokens.</summary>
		public string Name { get; private set; }

		/// <summary>The grammar literal this item matched, if it is a literal.</summary>
		public string Literal { get; private set; }

		public List<CodeItem> Items { get; private set; }

		/// <summary>The first grammar literal matched within this item (as written in the grammar).</summary>
		public string MatchingLiteral
		{
			get
			{
				if (Literal != null)
					return Literal;
				foreach (CodeItem item in Items)
				{
					string literal = item.MatchingLiteral;
					if (literal != null)
						return literal;
				}
				return null;
			}
		}

		/// <summary>The source text this item matched.</summary>
		public string GetCode()
		{
			return text.Substring(start, end - start);
		}

		/// <summary>First item of the name inside this one (depth first, not entering a found item).</summary>
		public CodeItem FindFirstShallow(string name)
		{
			foreach (CodeItem item in Items)
			{
				if (item.Name == name)
					return item;
				CodeItem found = item.FindFirstShallow(name);
				if (found != null)
					return found;
			}
			return null;
		}

		/// <summary>First item of the name anywhere inside this one.</summary>
		public CodeItem FindFirstDeep(string name)
		{
			return FindFirstShallow(name);
		}

		/// <summary>All items of the name inside this one, not looking inside the items found.</summary>
		public List<CodeItem> FindAllShallow(string name)
		{
			var result = new List<CodeItem>();
			FindAll(name, result);
			return result;
		}

		private void FindAll(string name, List<CodeItem> result)
		{
			foreach (CodeItem item in Items)
			{
				if (item.Name == name)
					result.Add(item);
				else
					item.FindAll(name, result);
			}
		}

		public override string ToString()
		{
			return (Name ?? Literal) + ": " + GetCode();
		}
	}

	/// <summary>
	/// Parses text with a lexer and a grammar.
	/// </summary>
	public class Parser
	{
		private readonly Lexer lexer;
		private readonly Grammar grammar;

		public Parser(Lexer lexer, Grammar grammar)
		{
			this.lexer = lexer;
			this.grammar = grammar;
		}

		/// <summary>
		/// Matches the whole text to the grammar's start rule; throws ParsingException when it does not match
		/// or a rule reported an error.
		/// </summary>
		public Code Parse(string text)
		{
			var session = new ParsingSession(text, lexer.Tokenize(text));
			var run = new Run(grammar, session);

			List<CodeItem> items;
			bool matched = run.Match(new RuleExpression { Kind = RuleExpression.Kinds.Reference, Text = grammar.StartRule }, out items);
			if (!matched || session.TokensReader.Index < session.TokensReader.Tokens.Count)
			{
				var problems = new List<ParsingProblem>(run.FurthestProblems);
				problems.Add(new ParsingProblem(ParsingProblemType.ResultIncomplete, session.PositionOf(run.FurthestIndex),
					run.FurthestIndex < session.TokensReader.Tokens.Count
						? string.Format("Unexpected '{0}'", session.TokensReader.Tokens[run.FurthestIndex])
						: "Unexpected end of text"));
				throw new ParsingException(problems.ToArray());
			}

			List<ParsingProblem> errors = session.Problems.FindAll(p => p.Type != ParsingProblemType.Warning);
			if (errors.Count > 0)
				throw new ParsingException(errors.ToArray());

			return new Code(items[0]);
		}

		private class Run
		{
			private readonly Grammar grammar;
			private readonly ParsingSession session;
			private readonly TokensReader reader;

			public int FurthestIndex;
			public List<ParsingProblem> FurthestProblems = new List<ParsingProblem>();

			public Run(Grammar grammar, ParsingSession session)
			{
				this.grammar = grammar;
				this.session = session;
				this.reader = session.TokensReader;
			}

			/// <summary>
			/// Matches at the reading place; on failure the reading place and the problems are put back.
			/// </summary>
			public bool Match(RuleExpression expression, out List<CodeItem> items)
			{
				int index = reader.Index;
				int problems = session.Problems.Count;
				items = new List<CodeItem>();
				if (MatchCore(expression, items))
					return true;

				if (reader.Index >= FurthestIndex)
				{
					if (reader.Index > FurthestIndex)
						FurthestProblems.Clear();
					FurthestIndex = reader.Index;
					for (int i = problems; i < session.Problems.Count; i++)
						FurthestProblems.Add(session.Problems[i]);
				}
				session.Problems.RemoveRange(problems, session.Problems.Count - problems);
				reader.Index = index;
				items.Clear();
				return false;
			}

			private bool MatchCore(RuleExpression expression, List<CodeItem> items)
			{
				List<CodeItem> inner;
				switch (expression.Kind)
				{
					case RuleExpression.Kinds.Literal:
						{
							Token token = reader.CurrentToken;
							if (token == null || !string.Equals(token.Text, expression.Text,
								grammar.IgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal))
								return false;
							items.Add(TokenItem(null, expression.Text));
							return true;
						}

					case RuleExpression.Kinds.Reference:
						{
							GrammarRule rule = grammar.FindRule(expression.Text);
							if (rule == null)
							{
								Token token = reader.CurrentToken;
								if (token == null || token.Lexeme.Name != expression.Text)
									return false;
								items.Add(TokenItem(expression.Text, null));
								return true;
							}

							int start = reader.Index;
							if (!Match(rule.Expression, out inner))
							{
								rule.OnFailed(new GrammarRuleFailedEventArgs(session, session.PositionOf(start)));
								return false;
							}
							var item = new CodeItem(rule.Name, null, session.Text, Offset(start), End(start), inner);
							items.Add(item);
							rule.OnSuccessed(new GrammarRuleSuccessedEventArgs(session, item));
							return true;
						}

					case RuleExpression.Kinds.Sequence:
						foreach (RuleExpression part in expression.Items)
						{
							if (!Match(part, out inner))
								return false;
							items.AddRange(inner);
						}
						return true;

					case RuleExpression.Kinds.Choice:
						foreach (RuleExpression alternative in expression.Items)
						{
							if (Match(alternative, out inner))
							{
								items.AddRange(inner);
								return true;
							}
						}
						return false;

					case RuleExpression.Kinds.Repeat:
						{
							int count = 0;
							while (count < expression.Max)
							{
								int before = reader.Index;
								if (!Match(expression.Items[0], out inner))
									break;
								items.AddRange(inner);
								count++;
								if (reader.Index == before)
									break;
							}
							return count >= expression.Min;
						}

					case RuleExpression.Kinds.Not:
						{
							if (reader.CurrentToken == null || Match(expression.Items[0], out inner))
								return false;
							items.Add(TokenItem(null, null));
							return true;
						}
				}
				return false;
			}

			private CodeItem TokenItem(string name, string literal)
			{
				int index = reader.Index++;
				return new CodeItem(name, literal, session.Text, Offset(index), End(index), null);
			}

			private int Offset(int tokenIndex)
			{
				return session.PositionOf(tokenIndex).Offset;
			}

			/// <summary>End offset of the tokens read since <paramref name="start"/>.</summary>
			private int End(int start)
			{
				if (reader.Index == start)
					return Offset(start);
				Token last = reader.Tokens[reader.Index - 1];
				return last.Position.Offset + last.Text.Length;
			}
		}
	}
}
