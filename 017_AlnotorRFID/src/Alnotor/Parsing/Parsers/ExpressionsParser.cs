namespace Alnotor.Parsing.Parsers
{
	/// <summary>
	/// Grammar of an expression written in braces: its rule "expr" takes the tokens up to the closing brace;
	/// the host evaluates the text.
	/// </summary>
	public static class ExpressionsParser
	{
		private static readonly Grammar grammar = CreateGrammar();

		public static Grammar Grammar
		{
			get { return grammar; }
		}

		private static Grammar CreateGrammar()
		{
			var result = new Grammar("expr", true);
			result.GrammarRules.Add("expr", "(!'}')*");
			return result;
		}
	}
}
