using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;

namespace Alnotor.Parsing
{
	/// <summary>
	/// Named rules written as expressions: 'literal', rule or token class names (ws, name, digits, symbols),
	/// (groups), a | b, postfix ? * +, and !x (one token that does not match x).
	/// Alternatives are tried in order; repetitions take as much as they can.
	/// </summary>
	public class Grammar
	{
		public Grammar(string startRule, bool ignoreCase)
		{
			StartRule = startRule;
			IgnoreCase = ignoreCase;
			GrammarRules = new GrammarRuleCollection();
			ReferenceGrammars = new List<Grammar>();
		}

		public string StartRule { get; private set; }

		/// <summary>Literals match tokens regardless of case.</summary>
		public bool IgnoreCase { get; private set; }

		public GrammarRuleCollection GrammarRules { get; private set; }

		/// <summary>Grammars whose rules this grammar may name.</summary>
		public List<Grammar> ReferenceGrammars { get; private set; }

		internal GrammarRule FindRule(string name)
		{
			GrammarRule rule = GrammarRules[name];
			if (rule != null)
				return rule;
			foreach (Grammar grammar in ReferenceGrammars)
			{
				rule = grammar.FindRule(name);
				if (rule != null)
					return rule;
			}
			return null;
		}
	}

	public class GrammarRuleCollection : KeyedCollection<string, GrammarRule>
	{
		public GrammarRule Add(string name, string ruleText)
		{
			var rule = new GrammarRule(name, ruleText);
			Add(rule);
			return rule;
		}

		public new GrammarRule this[string name]
		{
			get { return Contains(name) ? base[name] : null; }
		}

		protected override string GetKeyForItem(GrammarRule item)
		{
			return item.Name;
		}
	}

	public class GrammarRuleFailedEventArgs : EventArgs
	{
		internal GrammarRuleFailedEventArgs(ParsingSession session, CodePosition position)
		{
			ParsingSession = session;
			CodePosition = position;
		}

		public ParsingSession ParsingSession { get; private set; }

		/// <summary>Where the rule was tried.</summary>
		public CodePosition CodePosition { get; private set; }

		public TokensReader TokensReader
		{
			get { return ParsingSession.TokensReader; }
		}
	}

	public class GrammarRuleSuccessedEventArgs : EventArgs
	{
		internal GrammarRuleSuccessedEventArgs(ParsingSession session, CodeItem item)
		{
			ParsingSession = session;
			CodeItem = item;
		}

		public ParsingSession ParsingSession { get; private set; }
		public CodeItem CodeItem { get; private set; }
	}

	public class GrammarRule
	{
		internal GrammarRule(string name, string ruleText)
		{
			Name = name;
			RuleText = ruleText;
			Expression = RuleExpression.Parse(ruleText);
		}

		public string Name { get; private set; }
		public string RuleText { get; private set; }
		internal RuleExpression Expression { get; private set; }

		public event EventHandler<GrammarRuleFailedEventArgs> Failed;
		public event EventHandler<GrammarRuleSuccessedEventArgs> Successed;

		internal void OnFailed(GrammarRuleFailedEventArgs e)
		{
			if (Failed != null)
				Failed(this, e);
		}

		internal void OnSuccessed(GrammarRuleSuccessedEventArgs e)
		{
			if (Successed != null)
				Successed(this, e);
		}

		public override string ToString()
		{
			return Name + ": " + RuleText;
		}
	}

	/// <summary>
	/// A parsed rule expression.
	/// </summary>
	internal class RuleExpression
	{
		public enum Kinds { Literal, Reference, Sequence, Choice, Repeat, Not }

		public Kinds Kind;
		public string Text;
		public List<RuleExpression> Items = new List<RuleExpression>();
		public int Min, Max;

		public static RuleExpression Parse(string text)
		{
			int position = 0;
			RuleExpression result = ParseChoice(text, ref position);
			SkipSpaces(text, ref position);
			if (position < text.Length)
				throw new ArgumentException(string.Format("Unexpected '{0}' in rule \"{1}\"", text[position], text));
			return result;
		}

		private static RuleExpression ParseChoice(string text, ref int position)
		{
			var choice = new RuleExpression { Kind = Kinds.Choice };
			choice.Items.Add(ParseSequence(text, ref position));
			SkipSpaces(text, ref position);
			while (position < text.Length && text[position] == '|')
			{
				position++;
				choice.Items.Add(ParseSequence(text, ref position));
				SkipSpaces(text, ref position);
			}
			return choice.Items.Count == 1 ? choice.Items[0] : choice;
		}

		private static RuleExpression ParseSequence(string text, ref int position)
		{
			var sequence = new RuleExpression { Kind = Kinds.Sequence };
			while (true)
			{
				SkipSpaces(text, ref position);
				if (position >= text.Length || text[position] == '|' || text[position] == ')')
					break;
				sequence.Items.Add(ParsePostfix(text, ref position));
			}
			return sequence.Items.Count == 1 ? sequence.Items[0] : sequence;
		}

		private static RuleExpression ParsePostfix(string text, ref int position)
		{
			RuleExpression item = ParsePrimary(text, ref position);
			while (position < text.Length && (text[position] == '?' || text[position] == '*' || text[position] == '+'))
			{
				char c = text[position++];
				item = new RuleExpression
				{
					Kind = Kinds.Repeat,
					Items = { item },
					Min = c == '+' ? 1 : 0,
					Max = c == '?' ? 1 : int.MaxValue
				};
			}
			return item;
		}

		private static RuleExpression ParsePrimary(string text, ref int position)
		{
			SkipSpaces(text, ref position);
			char c = text[position];
			if (c == '\'')
			{
				int end = text.IndexOf('\'', position + 1);
				if (end < 0)
					throw new ArgumentException("Unclosed literal in rule \"" + text + "\"");
				var literal = new RuleExpression { Kind = Kinds.Literal, Text = text.Substring(position + 1, end - position - 1) };
				position = end + 1;
				return literal;
			}
			if (c == '(')
			{
				position++;
				RuleExpression inner = ParseChoice(text, ref position);
				SkipSpaces(text, ref position);
				if (position >= text.Length || text[position] != ')')
					throw new ArgumentException("Unclosed group in rule \"" + text + "\"");
				position++;
				return inner;
			}
			if (c == '!')
			{
				position++;
				return new RuleExpression { Kind = Kinds.Not, Items = { ParsePrimary(text, ref position) } };
			}
			var name = new StringBuilder();
			while (position < text.Length && (char.IsLetterOrDigit(text[position]) || text[position] == '_'))
				name.Append(text[position++]);
			if (name.Length == 0)
				throw new ArgumentException(string.Format("Unexpected '{0}' in rule \"{1}\"", c, text));
			return new RuleExpression { Kind = Kinds.Reference, Text = name.ToString() };
		}

		private static void SkipSpaces(string text, ref int position)
		{
			while (position < text.Length && char.IsWhiteSpace(text[position]))
				position++;
		}
	}
}
