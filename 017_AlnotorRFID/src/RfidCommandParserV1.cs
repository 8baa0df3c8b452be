/*
 * Turns text commands of the form read ... [where ...] or write ... [where ...] into
 * RfidReadCommand or RfidWriteCommand objects. The static constructor builds the lexer and grammar
 * once into the shared parser, and Parse then walks the tree it produces. Each bank reference
 * becomes a CustomRfidField with a bank, a bit offset and a length. Brace expressions become
 * Binding entries instead of values, and literals become a uint, a string or mbba.any.
 * RfidCommand.Parse falls back to this class when RfidCommandParserV2 throws ParsingException.
 */
using System;
using System.Globalization;

using Alnotor.Parsing;
using Alnotor.Parsing.Parsers;

using Alnotor.Core;

namespace Alnotor.RFID
{
	internal class RfidCommandParserV1
	{
		static RfidCommandParserV1()
		{
			var lexer = new Lexer(new Lexeme[] { 
				Lexemes.Whitespace,
				new Literal("0x"),
				Lexemes.Digits,
				new Literal("=="), new Literal("="), new Literal("."), new Literal(","), new Literal("("), new Literal(")"), 
				new Literal("{"), new Literal("}"),
				new Literal("*"),
				new Literal("\""),
				Lexemes.Name, Lexemes.Symbols
			});
			lexer.SkipWhitespaces = true;

			// The root rule is 'command', which accepts either a read or a write.
			var grammar = new Grammar("command", true);
			grammar.GrammarRules.Add("command", @"read | write");

			// Example of accepted input: read (ascii) user(0, 64) as name, epc where tid(0, 32) ==
			// 0xE2801105.
			grammar.GrammarRules.Add("read", @"'read' (ws fields_read)? (ws where)? ws?");
			grammar.GrammarRules.Add("fields_read", @"field_read (ws? ',' ws? field_read)*");
			// A read field has an optional conversion in parentheses, a bank reference and an
			// optional 'as' alias.
			grammar.GrammarRules.Add("field_read", @"('(' ws? convertion ws? ')' ws?)? bank_ref (ws? as)?");

			grammar.GrammarRules.Add("convertion", @"'hex' | 'int' | 'uint' | 'ansi' | 'ascii'");
			grammar.GrammarRules.Add("as", @"'as' ws? name");

			// The parentheses after a bank name are optional. When they are present, the start bit
			// is required and the length, a number, an expression or '*', is optional.
			grammar.GrammarRules.Add("bank_ref", @"bank_name (ws? '(' ws? from ws? (',' ws? (length | '*'))? ws? ')')?");
			// An unknown bank name is recorded as a ResultIncomplete problem in the parsing
			// session, naming the offending token.
			grammar.GrammarRules.Add("bank_name", @"'tagid' | 'epc' | 'tid' | 'user' | 'reserved'").Failed +=
				delegate(object o, GrammarRuleFailedEventArgs e)
				{
					e.ParsingSession.Problems.Add(new ParsingProblem(ParsingProblemType.ResultIncomplete, e.CodePosition,
						string.Format("Unknown field name '{0}'", e.TokensReader.CurrentToken)));
				};

			grammar.GrammarRules.Add("from", @"number | expression");
			grammar.GrammarRules.Add("length", @"number | expression");

			grammar.GrammarRules.Add("where", @"'where' ws condition (ws? lop ws? condition)*");
			grammar.GrammarRules.Add("condition", @"('(' ws? convertion ws? ')' ws?)? bank_ref ws? '==' ws? value");

			grammar.GrammarRules.Add("write", @"'write' ws fields_write (ws where)? ws?");
			grammar.GrammarRules.Add("fields_write", @"field_write (',' ws? field_write)*");
			// In a write, the conversion comes after '=' and before the value, whereas read fields
			// and where conditions put it before the bank reference.
			grammar.GrammarRules.Add("field_write", @"bank_ref ws? '=' ws? ('(' ws? convertion ws? ')' ws?)? value");

			grammar.GrammarRules.Add("value", @"number | string | expression");
			grammar.GrammarRules.Add("number", @"'0x'? digits");
			grammar.GrammarRules.Add("string", @"'""' (name | digits | symbols)* '""'");
			// Text between braces is parsed by the referenced ExpressionsParser grammar, and the
			// code looks for it as an 'expr' node.
			grammar.GrammarRules.Add("expression", @"'{' expr '}'");
			grammar.ReferenceGrammars.Add(ExpressionsParser.Grammar);

			parser = new Parser(lexer, grammar);
		}

		private static Parser parser;

		/// <summary>
		/// Only the top-level 'read' or 'write' node is examined. A tree with neither ends in
		/// InvalidProgramException.
		/// </summary>
		public static RfidCommand Parse(string command)
		{
			Code code = parser.Parse(command);

			CodeItem read = code.Body.FindFirstShallow("read");
			if (read != null) return Parse_Read(read);

			CodeItem write = code.Body.FindFirstShallow("write");
			if (write != null) return Parse_Write(write);

			throw new InvalidProgramException();
		}

		/// <summary>
		/// A read with no field list yields a command with empty ReadParams, but its where clause
		/// is still parsed.
		/// </summary>
		private static RfidCommand Parse_Read(CodeItem read)
		{
			RfidReadCommand command = new RfidReadCommand();

			CodeItem fields_read = read.FindFirstDeep("fields_read");
			if (fields_read != null)
			{
				foreach (CodeItem @field in fields_read.FindAllShallow("field_read"))
				{
					// The default name counts every field added so far, aliased ones included, so
					// 'read epc as a, tid' names the second field F1.
					string fieldName = "F" + command.ReadParams.Count.ToString();
					var convertion = CustomRfidFieldConvertion.Hex;

					var @as = @field.FindFirstDeep("as");
					if (@as != null)
						fieldName = @as.FindFirstDeep("name").GetCode();

					var fldConvertion = @field.FindFirstDeep("convertion");
					if (fldConvertion != null)
						convertion = (CustomRfidFieldConvertion)Enum.Parse(typeof(CustomRfidFieldConvertion), fldConvertion.GetCode(), true);

					var commandField = new CustomRfidField(fieldName);
					commandField.Convertion = convertion;

					Parse_BankRef(@field, commandField);
					command.ReadParams.Add(new RfidCommandReadParam(commandField));
				}
			}

			CodeItem where = read.FindFirstShallow("where");
			if (where != null) Parse_Where(command, where);

			return command;
		}

		/// <summary>
		/// Each written field gets a null name. A brace value is attached to the field's Bindings
		/// rather than to the write parameter, whose Value then stays null.
		/// </summary>
		private static RfidCommand Parse_Write(CodeItem write)
		{
			RfidWriteCommand command = new RfidWriteCommand();

			CodeItem fields_write = write.FindFirstDeep("fields_write");
			if (fields_write != null)
			{
				foreach (CodeItem @field in fields_write.FindAllShallow("field_write"))
				{
					CustomRfidField commandField = new CustomRfidField(null);
					Parse_BankRef(@field, commandField);

					var convertion = @field.FindFirstDeep("convertion");
					if (convertion != null)
						commandField.Convertion = (CustomRfidFieldConvertion)Enum.Parse(typeof(CustomRfidFieldConvertion), convertion.GetCode(), true);

					RfidCommandWriteParam cond = new RfidCommandWriteParam(commandField, null);
					var value = Parse_Value(@field);
					if (value is Binding)
						commandField.Bindings.Add(value as Binding);
					else
						cond.Value = value;
					command.WriteParams.Add(cond);
				}
			}

			CodeItem where = write.FindFirstShallow("where");
			if (where != null) Parse_Where(command, where);

			return command;
		}

		/// <summary>
		/// Without parentheses, both offset and length take mbba.any.Offset, the same value an
		/// explicit '*' produces.
		/// </summary>
		private static void Parse_BankRef(CodeItem field, CustomRfidField commandField)
		{
			commandField.BankId = Parse_BankId(field);

			CodeItem from = field.FindFirstShallow("from");
			if (from == null)
			{
				commandField.OffsetInBits = mbba.any.Offset;
				commandField.LengthInBits = mbba.any.Offset;
			}
			else
			{
				// An expression start bit is stored as a Binding on path FromBit, so OffsetInBits
				// is not assigned here.
				CodeItem expression = from.FindFirstShallow("expr");
				if (expression != null)
				{
					commandField.Bindings.Add(new Binding()
					{
						Path = "FromBit",
						Expression = expression.GetCode()
					});
				}
				else
				    commandField.OffsetInBits = ParseMbba(from.GetCode()).Offset;

				CodeItem length = field.FindFirstShallow("length");
				if (length == null)
					commandField.LengthInBits = mbba.any.Offset;
				else
				{
					// A '*' length is not a 'length' node, so it takes the null branch just like
					// an omitted length.
					CodeItem lengthExpression = length.FindFirstShallow("expr");
					if (lengthExpression != null)
					{
						commandField.Bindings.Add(new Binding()
						{
							Path = "LengthInBits",
							Expression = lengthExpression.GetCode()
						});
					}
					else
					    commandField.LengthInBits = ParseMbba(length.GetCode()).Offset;
				}
			}
		}

		/// <summary>
		/// The logical operators between conditions are not read. Every condition is appended to
		/// WhereParams in source order, with a brace value going to the condition's own Bindings.
		/// </summary>
		private static void Parse_Where(RfidCommand command, CodeItem where)
		{
			foreach (CodeItem condition in where.FindAllShallow("condition"))
			{
				CustomRfidField commandField = new CustomRfidField(null);
				Parse_BankRef(condition, commandField);

				var cond = new RfidCommandWhereParam(commandField, null);

				var convertion = condition.FindFirstDeep("convertion");
				if (convertion != null)
					commandField.Convertion = (CustomRfidFieldConvertion)Enum.Parse(typeof(CustomRfidFieldConvertion), convertion.GetCode(), true);

				var conditionValue = Parse_Value(condition);
				if (conditionValue is Binding)
					cond.Bindings.Add(conditionValue as Binding);
				else
					cond.Value = conditionValue;
				command.WhereParams.Add(cond);
			}
		}

		/// <summary>
		/// Checks an expression first, then a quoted string, then digits. Anything else throws
		/// InvalidProgramException.
		/// </summary>
		private static object Parse_Value(CodeItem conditionCode)
		{
			CodeItem value = conditionCode.FindFirstDeep("value");

			CodeItem expression = value.FindFirstShallow("expr");
			if (expression != null)
			{
				return new Binding()
				{
					Path = "Value",
					Expression = expression.GetCode()
				};
			}

			CodeItem str = value.FindFirstShallow("string");
			if (str != null)
			{
				string s = str.GetCode();
				// Strips the surrounding quotes, so the text "AB" (length 4) becomes Substring(1,
				// 2), which is AB.
				return s.Substring(1, s.Length - 2);
			}

			CodeItem number = value.FindFirstShallow("digits");
			if (number != null)
			{
				// The whole value text is parsed rather than the digits node alone, so the '0x'
				// prefix is kept and 0x1F yields 31.
				return ParseUint(value.GetCode());
			}

			throw new InvalidProgramException();
		}

		private static RfidBankId Parse_BankId(CodeItem field)
		{
			CodeItem bankName = field.FindFirstShallow("bank_name");

			// 'tagid' maps to RfidBankId.None. The grammar only admits the five names, so the
			// final throw covers any other literal.
			if (bankName.MatchingLiteral == "tagid")
				return RfidBankId.None;
			else if (bankName.MatchingLiteral == "epc")
				return RfidBankId.EPC;
			else if (bankName.MatchingLiteral == "tid")
				return RfidBankId.TID;
			else if (bankName.MatchingLiteral == "user")
				return RfidBankId.USER;
			else if (bankName.MatchingLiteral == "reserved")
				return RfidBankId.RESERVED;
			else
				throw new ArgumentException();
		}

		/// <summary>
		/// '*' returns mbba.any itself. Any other number is wrapped in a new mbba.
		/// </summary>
		internal static mbba ParseMbba(string str)
		{
			object obj = ParseUint(str);
			if (obj is mbba)
				return (mbba)obj;

			return new mbba(Convert.ToUInt32(obj));
		}

		/// <summary>
		/// Returns mbba.any for '*', parses hexadecimal after '0x' (0xFF gives 255) and decimal
		/// otherwise. UInt32.Parse throws on text that is not a number or does not fit, for example
		/// 4294967296.
		/// </summary>
		internal static object ParseUint(string str)
		{
			if (str == "*")
				return mbba.any;

			if (str.StartsWith("0x"))
				return UInt32.Parse(str.Substring(2), NumberStyles.HexNumber);

			return UInt32.Parse(str);
		}
	}
}
