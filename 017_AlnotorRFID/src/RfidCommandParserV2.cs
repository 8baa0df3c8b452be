/*
 * Parses the textual RFID command language (read, write, where, in and lock sections) into
 * RfidReadCommand or RfidWriteCommand objects. A static constructor builds the lexer and grammar
 * once. Parse then walks the parse tree section by section. Bank references become
 * CustomRfidField, dotted names become KnownRfidField via KnownRfidFields, and literal or braced
 * values become plain objects or Binding instances. Lock is applied last because it changes write
 * parameters that the write section has already added.
 */
using System;
using Alnotor.Parsing;
using Alnotor.Parsing.Parsers;
using Alnotor.RFID.ANSI;
using Alnotor.RFID.GS1;
using static Alnotor.RFID.GS1.Epc;
using Alnotor.RFID.ISO;

namespace Alnotor.RFID
{
	internal class RfidCommandParserV2
	{
		private static Parser parser;

		/// <summary>
		/// The lexer and grammar are shared by every Parse call. Grammar hooks add warnings or
		/// errors to the parsing session rather than throwing.
		/// </summary>
		static RfidCommandParserV2()
		{
			var lexer = new Lexer(new Lexeme[] {
				Lexemes.Whitespace,
				new Literal("0x"),
				Lexemes.Digits,
				new Literal("::"), new Literal(":"),

				new Literal("?"),
				new Literal("=="), new Literal("="),
				new Literal("["), new Literal("]"),
				new Literal("!="), new Literal(">="), new Literal("<="),
				new Literal("||"), new Literal("&&"),
				new Literal("+"), new Literal("-"),
				new Literal("."), new Literal(","),
				new Literal("("), new Literal(")"), new Literal("{"), new Literal("}"),
				new Literal("*"),
				new Literal("\""), new Literal("\\\""),
				Lexemes.Name, Lexemes.Symbols });

			lexer.SkipWhitespaces = true;

			var grammar = new Grammar("command", true);
			// Sections may appear in this order only, and 'where' and 'in' each have two slots.
			// Parse collects every where section but only the first in section.
			grammar.GrammarRules.Add("command", "read? ws? in? ws? where? ws? write? ws? where? ws? in? ws? lock? ws?");
			grammar.GrammarRules.Add("read", "'read' (ws read_params)? ws?");
			grammar.GrammarRules.Add("read_params", "read_param (ws? ',' ws? read_param)*");
			grammar.GrammarRules.Add("read_param", "named_custom_field | known_field");
			grammar.GrammarRules.Add("named_custom_field", "variable_name ws? '=' ws? custom_field");
			grammar.GrammarRules.Add("variable_name", "name");
			grammar.GrammarRules.Add("write", "'write' ws write_params ws?");
			grammar.GrammarRules.Add("write_params", "write_param (',' ws? write_param)*");
			grammar.GrammarRules.Add("write_param", "write_field ws? '=' ws? ('(' ws? convertion ws? ')' ws?)? value ws?");
			grammar.GrammarRules.Add("write_field", "bank_ref | known_field");
			// Conditions are joined only by 'and' or '&&', and each becomes a separate where
			// parameter.
			grammar.GrammarRules.Add("where", "'where' ws condition (ws? lop ws? condition)*");
			grammar.GrammarRules.Add("condition", "('(' ws? convertion ws? ')' ws?)? (bank_ref | known_field) ws? '==' ws? value");
			grammar.GrammarRules.Add("custom_field", "('(' ws? convertion ws? ')')? ws? bank_ref");
			grammar.GrammarRules.Add("convertion", "'hex' | 'int' | 'uint' | 'ansi' | 'ascii'");
			grammar.GrammarRules.Add("as", "'as' ws? name");

			// In 'bank(from,*)' the star is matched directly, so no length node exists and the
			// field keeps length 0.
			grammar.GrammarRules.Add("bank_ref", "bank_name ws? '(' ws? from ws? (',' ws? (length | '*'))? ws? ')'");
			// An unrecognised bank name is recorded as an error at the current token.
			grammar.GrammarRules.Add("bank_name", "'tagid' | 'epc' | 'tid' | 'user' | 'reserved'").Failed += (o, e) => e.ParsingSession.Problems.Add(
				new ParsingProblem(ParsingProblemType.Error, e.CodePosition,
					string.Format("Unknown memory bank '{0}'", e.TokensReader.CurrentToken)));

			grammar.GrammarRules.Add("in", "'in' ws? session_name");
			grammar.GrammarRules.Add("session_name", "'S0' | 'S1' | 'S2' | 'S3' | 's0' | 's1' | 's2' | 's3' | expression");

			grammar.GrammarRules.Add("lock_params", "lock_param (',' ws? lock_param)*");
			grammar.GrammarRules.Add("lock_value", "'true' | 'True' | 'false' | 'False' | expression");
			grammar.GrammarRules.Add("lock_param", "lock_field (ws? '=' ws? lock_value)?");
			grammar.GrammarRules.Add("lock_field", "'all' | 'All' | bank_name");
			grammar.GrammarRules.Add("lock", "'lock' ws lock_params ws?");

			// An unknown dotted name is only a warning here; Parse_KnownField later throws for it.
			grammar.GrammarRules.Add("known_field", "(name | digits)+ (ws? '.' ws? (name | digits)+)*").Successed += (o, e) =>
			{
				var name = e.CodeItem.GetCode();
				var field = KnownRfidFields.Get(name);

				if (field == null)
				{
					e.ParsingSession.Problems.Add(
						new ParsingProblem(ParsingProblemType.Warning, e.ParsingSession.CodeReader.CurrentCodePosition,
							string.Format(SR.Unknown_rfid_field, name)));
				}
			};

			grammar.GrammarRules.Add("from", "number | expression");
			grammar.GrammarRules.Add("length", "number | expression");
			grammar.GrammarRules.Add("lop", "'and' | '&&'");
			grammar.GrammarRules.Add("value", "number | string | known_value | expression");
			// A trailing 'b' marks bits; ParseInt shows how the number is scaled.
			grammar.GrammarRules.Add("number", "'0x'? digits 'b'?");
			grammar.GrammarRules.Add("string", "'\"' (!'\"')* '\"'");
			grammar.GrammarRules.Add("expression", "'{' expr '}'");
			grammar.GrammarRules.Add("known_value",
				"'epc' | 'sgtin' | 'sscc' | 'gdti' | 'giai' | 'ansi' | 'eanucc' | 'lib' | 'default96' | 'default224' | 'monza3' | 'monza4d' | 'monza4e' | 'monza4qt' | 'higgs3' | 'higgs4'")
				.Successed += (o, e) =>
				{
					if (Parse_KnownValue_Impl(e.CodeItem) == null)
					{
						e.ParsingSession.Problems.Add(new ParsingProblem(ParsingProblemType.Warning,
							e.ParsingSession.CodeReader.CurrentCodePosition,
							string.Format(SR.Unknown_value, e.CodeItem.GetCode())));
					}
				};

			// Brings in the rules that the braced 'expr' refers to.
			grammar.ReferenceGrammars.Add(ExpressionsParser.Grammar);

			parser = new Parser(lexer, grammar);
		}

		public static RfidCommand Parse(string command)
		{
			// Only a read or write section creates the command; later sections attach to it.
			RfidCommand result = null;

			Code code = parser.Parse(command);

			// read section
			CodeItem codeRead = code.Body.FindFirstShallow("read");
			if (codeRead != null)
			{
				result = new RfidReadCommand();
				Parse_Read(result as RfidReadCommand, codeRead);
			}

			// write section
			CodeItem codeWrite = code.Body.FindFirstShallow("write");
			// When a read section is present, write parameters go into that same command object.
			if (codeWrite != null)
			{
				if (result == null)
				{
					result = new RfidWriteCommand();
				}

				Parse_Write(result as RfidWriteCommand, codeWrite);
			}

			// where section
			foreach (CodeItem codeWhere in code.Body.FindAllShallow("where"))
			{
				Parse_Where(result, codeWhere);
			}

			// inventory session section
			CodeItem codeIn = code.Body.FindFirstShallow("in");
			// Parse_In and Parse_Lock receive null when the command is not of the type they need,
			// and then they do nothing.
			if (codeIn != null)
			{
				Parse_In(result as RfidReadCommand, codeIn);
			}

			// lock section
			CodeItem codeLock = code.Body.FindFirstShallow("lock");
			if (codeLock != null)
			{
				Parse_Lock(result as RfidWriteCommand, codeLock);
			}

			return result;
		}

		#region Read section

		private static void Parse_Read(RfidReadCommand command, CodeItem read)
		{
			var readParams = read.FindFirstDeep("read_params");
			if (readParams != null)
			{
				// All known fields are added before all named custom fields, so ReadParams does
				// not keep the source order when the two kinds are mixed.
				foreach (CodeItem item in readParams.FindAllShallow("known_field"))
				{
					KnownRfidField field = Parse_KnownField(item);
					if (field == null)
					{
						throw new ArgumentException(string.Format(SR.Unknown_rfid_field, item), "command");
					}

					command.ReadParams.Add(new RfidCommandReadParam(field));
				}

				foreach (CodeItem item in readParams.FindAllShallow("named_custom_field"))
				{
					CustomRfidField field = Parse_CustomField(item);
					command.ReadParams.Add(new RfidCommandReadParam(field));
				}
			}
		}

		#endregion

		#region Write section

		private static void Parse_Write(RfidWriteCommand command, CodeItem write)
		{
			var writeParams = write.FindFirstDeep("write_params");
			if (writeParams != null)
			{
				foreach (CodeItem item in writeParams.FindAllShallow("write_param"))
				{
					CodeItem writeField = item.FindFirstShallow("write_field");
					RfidField field = Parse_WriteField(writeField);
					if (field == null)
					{
						throw new ArgumentException(string.Format(SR.Unknown_rfid_field, item), "command");
					}

					var wparam = new RfidCommandWriteParam(field, null);

					// Matched against CustomRfidFieldConvertion member names, ignoring case.
					CodeItem convertion = item.FindFirstDeep("convertion");
					if (convertion != null)
					{
						wparam.Convertion = (CustomRfidFieldConvertion)
							Enum.Parse(typeof(CustomRfidFieldConvertion), convertion.GetCode(), true);
					}

					object value = Parse_Value(item);

					// A braced expression becomes a Binding on path 'Value' and leaves Value null;
					// anything else is stored directly.
					if (value is Binding)
					{
						wparam.Bindings.Add(value as Binding);
					}
					else
					{
						wparam.Value = value;
					}

					command.WriteParams.Add(wparam);
				}
			}
		}

		#endregion

		#region Where section

		private static void Parse_Where(RfidCommand command, CodeItem where)
		{
			var conditions = where.FindAllShallow("condition");

			foreach (CodeItem conditionItem in conditions)
			{
				// Where conditions share the write-field resolution, so a tagid reference here is
				// also moved to the EPC bank.
				var conditionParam = new RfidCommandWhereParam(Parse_WhereField(conditionItem), null);

				object value = Parse_Value(conditionItem);

				if (value is Binding)
				{
					conditionParam.Bindings.Add(value as Binding);
				}
				else
				{
					conditionParam.Value = value;
				}

				command.WhereParams.Add(conditionParam);
			}
		}

		#endregion

		#region Session Section

		private static void Parse_In(RfidReadCommand result, CodeItem inCi)
		{
			if (result == null)
			{
				return;
			}

			CodeItem sessionCi = inCi.FindFirstShallow("session_name");
			string sessionName = sessionCi.GetCode();

			try
			{
				// A braced session expression, or any name not in InventorySession, fails to parse
				// and leaves Session unchanged.
				result.Session = (InventorySession)Enum.Parse(typeof(InventorySession), sessionName, true);
			}
			catch { /* ignored */ }
		}

		#endregion

		#region Lock Section

		private static void Parse_Lock(RfidWriteCommand rfidWriteCommand, CodeItem lockSection)
		{
			if (rfidWriteCommand == null)
			{
				return;
			}


			var lockParams = lockSection.FindFirstDeep("lock_params");
			if (lockParams != null)
			{
				foreach (CodeItem item in lockParams.FindAllShallow("lock_param"))
				{

					bool isAll = false;
					RfidBankId bankId = RfidBankId.None;
					var field = item.FindFirstShallow("lock_field");
					if (field == null)
					{
						throw new Exception();
					}

					// 'all' applies the setting to every write parameter; a bank name applies it
					// only to parameters whose field is in that bank.
					if (field.GetCode().ToLower() == "all")
					{
						isAll = true;
					}
					else
					{
						bankId = Parse_BankId(field);
					}

					var value = item.FindFirstShallow("lock_value");
					// A lock entry without '= value' means locked.
					var val = true;
					Binding binding = null;

					if (value != null)
					{
						var expr = value.FindFirstShallow("expr");
						if (expr != null)
						{
							// A braced value is kept as a Binding on 'Permalocked' for later
							// evaluation instead of setting the flag now.
							binding = new Binding { Path = "Permalocked", Expression = expr.GetCode() };
						}
						else
						{
							val = Alnotor.DataCollection.Convertion.ToBoolean(value.GetCode());
						}
					}

					if (isAll)
					{
						// Only parameters already added by the write section are touched, so lock
						// entries have no effect without write fields.
						foreach (RfidCommandWriteParam wrp in rfidWriteCommand.WriteParams)
						{
							if (binding == null)
							{
								wrp.Permalocked = val;
							}
							else
							{
								wrp.Bindings.Add(binding);
							}
						}

						continue;
					}
					else
					{
						foreach (RfidCommandWriteParam wrp in rfidWriteCommand.WriteParams)
						{
							if (wrp.Field.BankId == bankId)
							{
								if (binding == null)
								{
									wrp.Permalocked = val;
								}
								else
								{
									wrp.Bindings.Add(binding);
								}
							}
						}
					}
				}

				
			}
		}

		#endregion

		#region RfidFields

		private static RfidField Parse_BankOrKnownField(CodeItem fieldCode)
		{
			if (fieldCode.FindFirstShallow("bank_ref") != null)
			{
				CustomRfidField result = Parse_CustomField(fieldCode);

				// A tagid reference becomes EPC starting 32 bits later. For example, tagid(0,12)
				// turns into epc offset 32, length 96, and CustomRfidField recognises offset 32
				// and reads TagId.
				if (result.BankId == RfidBankId.None) // без указания банка должно прочитаться с эпц банка
				{
					result.BankId = RfidBankId.EPC;
					result.OffsetInBits += 4 * 8;
				}

				return result;
			}
			else
			{
				CodeItem knownFieldCode = fieldCode.FindFirstShallow("known_field");
				if (knownFieldCode != null)
				{
					return Parse_KnownField(knownFieldCode);
				}
				else
				{
					throw new ArgumentException(); // must not() happen
				}
			}
		}

		private static RfidField Parse_WriteField(CodeItem fieldCode)
		{
			return Parse_BankOrKnownField(fieldCode);
		}

		private static RfidField Parse_WhereField(CodeItem fieldCode)
		{
			return Parse_BankOrKnownField(fieldCode);
		}

		private static KnownRfidField Parse_KnownField(CodeItem fieldCode)
		{
			string name = fieldCode.GetCode();
			KnownRfidField field = KnownRfidFields.Get(name);
			if (field == null)
			{
				throw new ArgumentException(string.Format(SR.Unknown_rfid_field, name), "command");
			}

			return field;
		}

		private static CustomRfidField Parse_CustomField(CodeItem fieldCode)
		{
			// Only named read fields have a variable name. Write and where bank references come
			// out unnamed and read their value from the bank strings.
			CodeItem variableName = fieldCode.FindFirstDeep("variable_name");
			// Bank references default to Hex conversion, which ToString prints as '(hex)' because
			// only Default is omitted.
			CustomRfidFieldConvertion convertion = CustomRfidFieldConvertion.Hex;
			CodeItem convertionCi = fieldCode.FindFirstDeep("convertion");
			if (convertionCi != null)
			{
				convertion = (CustomRfidFieldConvertion)Enum.Parse(typeof(CustomRfidFieldConvertion), convertionCi.GetCode(), true);
			}

			// none - эквивалентно EPC
			RfidBankId bankId = Parse_BankId(fieldCode);
			string nameAs = null;
			if (variableName != null)
			{
				nameAs = variableName.GetCode();
			}
			// Built with offset and length 0; Parse_BankRef then sets the bank, offset and length,
			// or their bindings.
			var result = new CustomRfidField(nameAs, bankId, 0, 0, convertion);

			Parse_BankRef(fieldCode, result);

			return result;
		}

		private static void Parse_BankRef(CodeItem field, CustomRfidField commandField)
		{
			commandField.BankId = Parse_BankId(field);

			// The length is read only when a from part exists. Braced parts become FromBit or
			// LengthInBits bindings and leave the number at 0.
			CodeItem from = field.FindFirstShallow("from");
			if (from != null)
			{
				CodeItem expressio = from.FindFirstShallow("expr");

				if (expressio != null)
				{
					commandField.Bindings.Add(new Binding
						{ Path = "FromBit", Expression = expressio.GetCode() });
				}
				else
				{
					commandField.OffsetInBits = ParseInt(from.GetCode(), true);
				}

				CodeItem length = field.FindFirstShallow("length");
				if (length != null)
				{
					CodeItem expression = length.FindFirstShallow("expr");

					if (expression != null)
					{
						commandField.Bindings.Add(new Binding
							{ Path = "LengthInBits", Expression = expression.GetCode() });
					}
					else
					{
						commandField.LengthInBits = ParseInt(length.GetCode(), true);
					}
				}
			}
		}

		private static object Parse_Value(CodeItem conditionCode)
		{
			// Checked in this order: expression, known value, quoted string, number. A hex number
			// is turned into its decimal text before ParseUint, so 0x10 gives 16.
			CodeItem valueCode = conditionCode.FindFirstDeep("value");
			CodeItem expressionCode = valueCode.FindFirstShallow("expr");
			if (expressionCode != null)
			{
				return new Binding { Path = "Value", Expression = expressionCode.GetCode() };
			}

			CodeItem knownValue = valueCode.FindFirstShallow("known_value");
			if (knownValue != null)
			{
				return Parse_KnownValue(knownValue);
			}

			// Строка в двойных ковычках
			CodeItem stringValue = valueCode.FindFirstShallow("string");
			if (stringValue != null)
			{
				string str = stringValue.GetCode();
				// Drops the surrounding quotes; no escape sequences are processed.
				return str.Substring(1, str.Length - 2);
			}

			// Unsigned - не может быть отрицательным
			CodeItem intValue = valueCode.FindFirstShallow("digits");
			if (intValue != null)
			{
				string digits = intValue.GetCode();
				if (valueCode.GetCode().StartsWith("0x"))
				{
					digits = Convert.ToUInt64(digits, 16).ToString();
				}
				return RfidCommandParserV1.ParseUint(digits);
			}

			throw new InvalidProgramException();
		}

		private static object Parse_KnownValue(CodeItem known)
		{
			var result = Parse_KnownValue_Impl(known);
			if (result != null)
			{
				return result;
			}
			throw new ArgumentException();
		}

		/// <summary>
		/// Returns a Type for identifier schemes or a chip model instance. Null marks an unknown
		/// name, which the grammar hook reports as a warning and Parse_KnownValue turns into an
		/// exception.
		/// </summary>
		private static object Parse_KnownValue_Impl(CodeItem known)
		{
			string value = known.GetCode();

			if (value == "epc")
				return typeof(Epc);
			if (value == "sgtin")
				return typeof(Sgtin);
			if (value == "sscc")
				return typeof(Sscc);
			if (value == "giai")
				return typeof(Giai);
			if (value == "gdti")
				return typeof(Gdti);
			if (value == "ansi")
				return typeof(AnsiUii);
			if (value == "eanucc")
				return typeof(EANUCC);
			if (value == "lib")
				return typeof(LibraryUii);
			if (value == "default96")
				return RfidChipModels.Default96bit;
			if (value == "default224")
				return RfidChipModels.Default224bit;
			if (value == "monza3")
				return RfidChipModels.Monza3;
			if (value == "monza4d")
				return RfidChipModels.Monza4D;
			if (value == "monza4e")
				return RfidChipModels.Monza4E;
			if (value == "monza4qt")
				return RfidChipModels.Monza4QT;
			if (value == "higgs3")
				return RfidChipModels.Higgs3;
			if (value == "higgs4")
				return RfidChipModels.Higgs4;
			return null;
		}

		private static RfidBankId Parse_BankId(CodeItem field)
		{
			// Bank references hold the bank under bank_ref, while lock fields carry bank_name
			// directly.
			var codeBankRef = field.FindFirstShallow("bank_ref");
			if (codeBankRef == null)
			{
				codeBankRef = field.FindFirstShallow("bank_name");
			}

			if (codeBankRef.MatchingLiteral == "tagid")
				return RfidBankId.None;
			if (codeBankRef.MatchingLiteral == "epc")
				return RfidBankId.EPC;
			if (codeBankRef.MatchingLiteral == "tid")
				return RfidBankId.TID;
			if (codeBankRef.MatchingLiteral == "user")
				return RfidBankId.USER;
			if (codeBankRef.MatchingLiteral == "reserved")
				return RfidBankId.RESERVED;
			throw new ArgumentException();
		}

		/// <summary>
		/// With bIsBits true, a plain number counts bytes and a 'b' suffix counts bits: '4' gives
		/// 32, '4b' gives 4, '0x10' gives 128 and '0x10b' gives 16. With false, plain numbers stay
		/// as they are and a 'b' suffix is multiplied by 8. '*' yields -1, the undefined value.
		/// </summary>
		private static int ParseInt(string str, bool bIsBits)
		{
			int multiplier = 1;
			int multiplier2 = 1;

			if (bIsBits)
				multiplier2 = 8;
			else
				multiplier = 8;

			if (str == "*")
				return -1;

			if (str.EndsWith("b") && str.StartsWith("0x"))
				return Int32.Parse(str.Substring(2, str.Length - 3), System.Globalization.NumberStyles.HexNumber) * multiplier;
			if (str.StartsWith("0x"))
				return Int32.Parse(str.Substring(2), System.Globalization.NumberStyles.HexNumber) * multiplier2;
			if (str.EndsWith("b"))
				return Int32.Parse(str.Substring(0, str.Length - 1)) * multiplier;

			return Int32.Parse(str) * multiplier2;

		}

		#endregion
	}
}
