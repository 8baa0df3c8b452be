/*
 * Builds a fixed registry of data identifiers, each pairing a numeric relative OID with an
 * identifier string, a description and an optional format string, and uses the format to check
 * candidate values. Instances come only from the static field initializers at the end of the
 * class, since the constructor is private. The constructor registers each instance in two static
 * dictionaries, one keyed by OID and one by identifier string, and, when the format is usable,
 * compiles it into an anchored regular expression. Callers reach entries through GetByOID,
 * GetByIdString, All or the ID_ properties. IsValid tests a string against that expression, adding
 * the identifier prefix when the value lacks it. Registration happens during type initialization,
 * so the dictionaries must exist before the first entry is built, and an exception from any table
 * entry makes the whole type unusable.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;



namespace Alnotor.Barcoding
{

	/// <summary>
	/// Callers cannot change an instance: every property has a private setter assigned once in the
	/// constructor, and the regex field is written only there.
	/// </summary>
	public class DataIdentifier
	{
		/// <summary>
		/// Stores the four values, registers the instance in both lookups, and then turns the
		/// format into a regex. The format is a '+'-separated list of segments such as "an3" or
		/// "n9...13". Registration comes before parsing, so an entry whose format is skipped is
		/// still findable, with a null regex. Any exception thrown here is raised from a static
		/// field initializer and so surfaces as a failure to initialize the whole class.
		/// </summary>
		private DataIdentifier(int relativeOID, string idString, string descr, string format)
		{
			RelativeOID = relativeOID;
			IDString = idString;
			Description = descr;
			Format = format;

			// Dictionary.Add throws on a key that is already present. If two table entries shared
			// an OID, the second constructor call would throw during type initialization, and
			// every later use of the class would fail.
			all_byOid.Add(relativeOID, this);
			// The same uniqueness rule applies to identifier strings. The default string comparer
			// is ordinal and case-sensitive, so "j" and "J" would be different keys.
			all_byIdString.Add(idString, this);

			// Null or empty formats, and formats containing the text "undefined" (for example
			// "an3+an...<undefined>"), leave regex null. IsValid then accepts any non-null string.
			// Without this early return, "<undefined>" would reach int.Parse below and throw.
			if (string.IsNullOrEmpty(format) || format.IndexOf("undefined") != -1)
				return;

			// Builds one fragment per segment, in segment order, with nothing between fragments.
			// The compiled expression therefore expects the segments back to back. For example,
			// "an2+n8+an2" yields three fragments that must match consecutive runs of 2, 8 and 2
			// characters.
			StringBuilder pattern = new StringBuilder();
			// The whole format is trimmed before splitting, and each part is trimmed again below.
			// "an3 + an10" therefore gives the parts "an3" and "an10". An empty part, as from
			// "an3++n8", matches none of the prefixes and throws ArgumentException.
			foreach (string rawPart in format.Trim().Split('+'))
			{
				string part = rawPart.Trim();
				string lengthSpec;

				// "an" must be tested before "a", because "an3" also starts with "a". Swapped,
				// "an3" would become a letters-only segment with length text "n3", which the Trim
				// below still parses as 3, so the change in meaning would go unnoticed.
				if (part.StartsWith("an"))
				{
					// An alphanumeric segment matches any single word character. .NET \w covers
					// letters (including non-ASCII letters), decimal digits and underscore, so the
					// \d alternative adds nothing \w does not already accept. The group brackets
					// both alternatives so the quantifier appended below applies to the whole
					// group.
					pattern.Append("(\\d|\\w)");
					lengthSpec = part.Substring(2);
				}
				else if (part.StartsWith("n"))
				{
					// A numeric segment uses \d. Without RegexOptions.ECMAScript, .NET \d matches
					// any Unicode decimal digit, not only ASCII 0-9.
					pattern.Append("\\d");
					lengthSpec = part.Substring(1);
				}
				else if (part.StartsWith("a"))
				{
					// An alphabetic segment accepts only ASCII letters in either case. Any part
					// that starts with none of "an", "n" or "a" falls through to the
					// ArgumentException carrying the whole format.
					pattern.Append("[A-Za-z]");
					lengthSpec = part.Substring(1);
				}
				else
					throw new ArgumentException(format, "format");

				// Both bounds start at 0. After a "..." range, an absent bound keeps that 0, which
				// the quantifier step reads as "no lower limit" or "no upper limit".
				int minLength = 0;
				int maxLength = 0;
				try
				{
					// Three dots mark a range. Without them the digits give a fixed length that
					// serves as both bounds.
					int dots = lengthSpec.IndexOf("...");
					if (-1 == dots)
					{
						// Trim('a','n') strips stray type letters from both ends before parsing.
						// An "an10" part, already cut to "10", gives 10. A bare "an" leaves empty
						// text, and int.Parse("") throws FormatException, which the catch below
						// turns into ArgumentException.
						minLength = maxLength = int.Parse(lengthSpec.Trim('a', 'n'));
					}
					else
					{
						// Text before the dots is the minimum. For "an...35" the length text is
						// "...35", dots is 0, minText is empty and the minimum stays 0.
						string minText = lengthSpec.Substring(0, dots).Trim('a', 'n');
						minLength = 0 == minText.Length ? 0 : int.Parse(minText);
						// Text after the dots is the maximum. Trimming matters when the type
						// letter is repeated: "n7...n31" leaves length text "7...n31", whose tail
						// "n31" trims to "31", giving {7,31}. A range with nothing after the dots
						// leaves the maximum at 0.
						string maxText = lengthSpec.Substring(dots + 3).Trim('a', 'n');
						maxLength = 0 == maxText.Length ? 0 : int.Parse(maxText);
					}
				}
				catch
				{
					// Any parse failure is rethrown as ArgumentException with the offending length
					// text as its message. This covers empty text, stray characters such as '<',
					// and numbers too large for int, where int.Parse throws OverflowException. The
					// original exception is not kept as the inner exception.
					throw new ArgumentException(lengthSpec, "format");
				}

				// Appends a regex quantifier to the fragment just written. Traces: "an3" gives
				// {3}, "n9...13" gives {9,13}, "an...35" gives {0,35}, and "an1..." gives {1,}.
				pattern.Append('{');
				// Equal bounds print a single count, whether they came from a fixed length or from
				// a range like "an5...5". A bare "an..." yields 0 and 0, so it produces {0}: that
				// segment must be empty rather than unbounded.
				if (minLength == maxLength)
				{
					pattern.Append(minLength);
				}
				else
				{
					pattern.Append(minLength).Append(',');
					// A zero maximum is left out, so the range has no upper limit. When the
					// maximum is nonzero it must be at least the minimum: a quantifier such as
					// {5,3} makes the Regex constructor below throw.
					if (maxLength > 0)
						pattern.Append(maxLength);
				}
				pattern.Append('}');
			}

			// The anchors force the whole string to fit the segment sequence, not just a
			// substring. No RegexOptions are passed, so letter matching is case-sensitive. Trace
			// for "an3+n8": the pattern is ^(\d|\w){3}\d{8}$, which accepts exactly 11 characters:
			// three word characters, then eight digits.
			regex = new Regex("^" + pattern + "$");
		}

		/// <summary>
		/// Exposes the values of the OID dictionary directly rather than a copy, one per table
		/// entry. Dictionary does not promise an enumeration order, so callers should not assume
		/// the sequence follows OID order or table order.
		/// </summary>
		public static IEnumerable<DataIdentifier> All { get { return all_byOid.Values; } }
		/// <summary>
		/// Returns null for an unknown OID rather than throwing. OIDs in the table skip values (for
		/// example 5 to 7, 45, 46 and 202 to 309), so a null result is expected for those gaps.
		/// </summary>
		public static DataIdentifier GetByOID(int relativeOid)  { DataIdentifier di;  if (all_byOid.TryGetValue(relativeOid, out di))                    return di;  else return null; }
		/// <summary>
		/// Exact, case-sensitive match on the identifier string: "25B" finds an entry but "25b"
		/// returns null. A null argument makes Dictionary.TryGetValue throw ArgumentNullException
		/// instead of returning null.
		/// </summary>
		public static DataIdentifier GetByIdString(string idString)  {  DataIdentifier di;  if (all_byIdString.TryGetValue(idString, out  di))          return di;  else return null; }


		/// <summary>
		/// All four values are fixed when the entry is built. Format keeps the raw text from the
		/// table, including spaces around '+' and trailing blanks, and is null for entries that
		/// have no format.
		/// </summary>
		public int RelativeOID { get; private set; }
		public string IDString { get; private set; }
		public string Description { get; private set; }
		public string Format { get; private set; }

		/// <summary>
		/// Checks a value against this identifier's format and accepts it either with or without
		/// the identifier prefix. The outcomes in order: null is rejected; a missing format accepts
		/// anything; a skipped format (null regex) accepts anything; otherwise the regex decides.
		/// </summary>
		public bool IsValid(string str)
		{
			// Null is rejected for every entry, even those with no format, while an empty string
			// passes for entries without a format.
			if (null == str)
				return false;

			// Entries with a null or empty format never built a regex, so every non-null string is
			// valid for them.
			if (string.IsNullOrEmpty(Format))
				return true;

			// A value that already begins with the identifier string is matched as it is; any
			// other value is matched with the identifier prepended. For 14D (format an3+n8),
			// "14D12345678" and "12345678" both lead to the string "14D12345678", which matches.
			// "1234567" becomes "14D1234567", which has only seven digits and fails. The
			// null-regex test covers formats skipped as "undefined".
			if (str.StartsWith(IDString))
				return null == regex || regex.IsMatch(str);
			else
				return null == regex || regex.IsMatch(IDString + str);
		}

		/// <summary>
		/// Appends the raw format in parentheses when one exists, so 11P prints as "11P (an3 +
		/// an10)" and 25S prints just "25S". Only null is tested, so an empty format would print
		/// the identifier followed by " ()".
		/// </summary>
		public override string ToString()
		{
			if (null != Format)
				return IDString + " (" + Format + ")";
			else
				return IDString;
		}

		/// <summary>
		/// Stays null when the format is null, empty or contains "undefined". IsValid treats a null
		/// regex as "accept any non-null value".
		/// </summary>
		private Regex regex;
		/// <summary>
		/// C# runs static field initializers in textual order. This dictionary and the next must
		/// therefore stay above the table of entries: if they were moved below it, the first
		/// constructor call would find them still null and type initialization would fail with a
		/// NullReferenceException.
		/// </summary>
		private static Dictionary<int, DataIdentifier> all_byOid = new Dictionary<int, DataIdentifier>();
		/// <summary>
		/// Holds the same instances as the OID dictionary, keyed by identifier string instead. Both
		/// are filled only by the constructor, so the two always hold the same set of entries.
		/// </summary>
		private static Dictionary<string, DataIdentifier> all_byIdString = new Dictionary<string, DataIdentifier>();

		// не будем делать enum - поскольку есть возможность не помещаться в размер типа и не быть

		#region single 4L special enums

		public static DataIdentifier ID_FNC1 { get { return id_FNC1; } }

		#endregion
		#region list of 4L enums

		/// <summary>
		/// Each accessor returns the static instance of the same name, built during type
		/// initialization, so none of them returns null. The first access to any of them, or to any
		/// other static member, runs the whole table of initializers.
		/// </summary>
		public static DataIdentifier ID_25S { get { return id_25S; } }
		public static DataIdentifier ID_25B { get { return id_25B; } }
		public static DataIdentifier ID_25T { get { return id_25T; } }
		public static DataIdentifier ID_J { get { return id_J; } }
		public static DataIdentifier ID_21S { get { return id_21S; } }
		/// <summary>
		/// ID_plus, ID_and and ID_equals return the entries whose identifier strings are "+",
		/// "&amp;" and "=". None of the three has a format, so IsValid accepts any non-null string
		/// for them.
		/// </summary>
		public static DataIdentifier ID_plus { get { return id_plus; } }
		public static DataIdentifier ID_and { get { return id_and; } }
		public static DataIdentifier ID_equals { get { return id_equals; } }
		public static DataIdentifier ID_26B { get { return id_26B; } }
		public static DataIdentifier ID_P { get { return id_P; } }
		public static DataIdentifier ID_1P { get { return id_1P; } }
		public static DataIdentifier ID_12K { get { return id_12K; } }
		public static DataIdentifier ID_K { get { return id_K; } }
		public static DataIdentifier ID_11P { get { return id_11P; } }
		public static DataIdentifier ID_19P { get { return id_19P; } }
		public static DataIdentifier ID_7Q { get { return id_7Q; } }
		public static DataIdentifier ID_13Q { get { return id_13Q; } }
		public static DataIdentifier ID_Q { get { return id_Q; } }
		public static DataIdentifier ID_2Q { get { return id_2Q; } }
		public static DataIdentifier ID_6Q { get { return id_6Q; } }
		public static DataIdentifier ID_5NB9 { get { return id_5NB9; } }
		public static DataIdentifier ID_S { get { return id_S; } }
		public static DataIdentifier ID_22S { get { return id_22S; } }
		/// <summary>
		/// Returns the entry with identifier string "+$". It has no format, so no regex is compiled
		/// for it.
		/// </summary>
		public static DataIdentifier ID_plusbuck { get { return id_plusbuck; } }
		public static DataIdentifier ID_1T { get { return id_1T; } }
		public static DataIdentifier ID_17V { get { return id_17V; } }
		public static DataIdentifier ID_18V { get { return id_18V; } }
		public static DataIdentifier ID_20V { get { return id_20V; } }
		public static DataIdentifier ID_7P { get { return id_7P; } }
		public static DataIdentifier ID_5S { get { return id_5S; } }
		public static DataIdentifier ID_1J { get { return id_1J; } }
		public static DataIdentifier ID_5J { get { return id_5J; } }
		public static DataIdentifier ID_6J { get { return id_6J; } }
		public static DataIdentifier ID_2P { get { return id_2P; } }
		public static DataIdentifier ID_12Q { get { return id_12Q; } }
		public static DataIdentifier ID_4L { get { return id_4L; } }
		public static DataIdentifier ID_6D { get { return id_6D; } }
		public static DataIdentifier ID_14D { get { return id_14D; } }
		public static DataIdentifier ID_16D { get { return id_16D; } }
		public static DataIdentifier ID_D { get { return id_D; } }
		public static DataIdentifier ID_14K { get { return id_14K; } }
		public static DataIdentifier ID_3S { get { return id_3S; } }
		public static DataIdentifier ID_4S { get { return id_4S; } }
		public static DataIdentifier ID_11K { get { return id_11K; } }
		public static DataIdentifier ID_E { get { return id_E; } }
		public static DataIdentifier ID_V { get { return id_V; } }
		public static DataIdentifier ID_12V { get { return id_12V; } }
		public static DataIdentifier ID_13V { get { return id_13V; } }
		public static DataIdentifier ID_14V { get { return id_14V; } }
		public static DataIdentifier ID_15V { get { return id_15V; } }
		public static DataIdentifier ID_25P { get { return id_25P; } }
		public static DataIdentifier ID_W { get { return id_W; } }
		public static DataIdentifier ID_1W { get { return id_1W; } }
		public static DataIdentifier ID_1Z { get { return id_1Z; } }
		public static DataIdentifier ID_12D { get { return id_12D; } }
		public static DataIdentifier ID_1K { get { return id_1K; } }
		public static DataIdentifier ID_2K { get { return id_2K; } }
		public static DataIdentifier ID_3K { get { return id_3K; } }
		public static DataIdentifier ID_9K { get { return id_9K; } }
		public static DataIdentifier ID_15K { get { return id_15K; } }
		public static DataIdentifier ID_2L { get { return id_2L; } }
		public static DataIdentifier ID_20S { get { return id_20S; } }
		public static DataIdentifier ID_30S { get { return id_30S; } }
		public static DataIdentifier ID_9V { get { return id_9V; } }
		public static DataIdentifier ID_19U { get { return id_19U; } }
		public static DataIdentifier ID_17U { get { return id_17U; } }
		public static DataIdentifier ID_5U { get { return id_5U; } }
		public static DataIdentifier ID_6U { get { return id_6U; } }
		public static DataIdentifier ID_5B { get { return id_5B; } }
		public static DataIdentifier ID_2S { get { return id_2S; } }
		public static DataIdentifier ID_T { get { return id_T; } }
		public static DataIdentifier ID_B { get { return id_B; } }
		public static DataIdentifier ID_10B { get { return id_10B; } }
		public static DataIdentifier ID_22D { get { return id_22D; } }
		public static DataIdentifier ID_H { get { return id_H; } }
		public static DataIdentifier ID_I { get { return id_I; } }
		public static DataIdentifier ID_3L { get { return id_3L; } }
		public static DataIdentifier ID_10P { get { return id_10P; } }
		public static DataIdentifier ID_3Q { get { return id_3Q; } }
		public static DataIdentifier ID_5Q { get { return id_5Q; } }
		public static DataIdentifier ID_Z { get { return id_Z; } }
		public static DataIdentifier ID_5NB4 { get { return id_5NB4; } }
		public static DataIdentifier ID_5NB5 { get { return id_5NB5; } }
		public static DataIdentifier ID_5NB6 { get { return id_5NB6; } }
		public static DataIdentifier ID_5NB7 { get { return id_5NB7; } }
		public static DataIdentifier ID_5NB8 { get { return id_5NB8; } }
		public static DataIdentifier ID_1B { get { return id_1B; } }
		public static DataIdentifier ID_2B { get { return id_2B; } }
		public static DataIdentifier ID_3B { get { return id_3B; } }
		public static DataIdentifier ID_4B { get { return id_4B; } }
		public static DataIdentifier ID_7B { get { return id_7B; } }
		public static DataIdentifier ID_8B { get { return id_8B; } }
		public static DataIdentifier ID_9B { get { return id_9B; } }
		public static DataIdentifier ID_11B { get { return id_11B; } }
		public static DataIdentifier ID_12B { get { return id_12B; } }
		public static DataIdentifier ID_13B { get { return id_13B; } }
		public static DataIdentifier ID_C { get { return id_C; } }
		public static DataIdentifier ID_1C { get { return id_1C; } }
		public static DataIdentifier ID_2C { get { return id_2C; } }
		public static DataIdentifier ID_3C { get { return id_3C; } }
		public static DataIdentifier ID_4C { get { return id_4C; } }
		public static DataIdentifier ID_5C { get { return id_5C; } }
		public static DataIdentifier ID_1D { get { return id_1D; } }
		public static DataIdentifier ID_2D { get { return id_2D; } }
		public static DataIdentifier ID_3D { get { return id_3D; } }
		public static DataIdentifier ID_4D { get { return id_4D; } }
		public static DataIdentifier ID_5D { get { return id_5D; } }
		public static DataIdentifier ID_7D { get { return id_7D; } }
		public static DataIdentifier ID_9D { get { return id_9D; } }
		public static DataIdentifier ID_10D { get { return id_10D; } }
		public static DataIdentifier ID_11D { get { return id_11D; } }
		public static DataIdentifier ID_13D { get { return id_13D; } }
		public static DataIdentifier ID_15D { get { return id_15D; } }
		public static DataIdentifier ID_17D { get { return id_17D; } }
		public static DataIdentifier ID_20D { get { return id_20D; } }
		public static DataIdentifier ID_21D { get { return id_21D; } }
		public static DataIdentifier ID_23D { get { return id_23D; } }
		public static DataIdentifier ID_24D { get { return id_24D; } }
		public static DataIdentifier ID_1E { get { return id_1E; } }
		public static DataIdentifier ID_10E { get { return id_10E; } }
		public static DataIdentifier ID_11E { get { return id_11E; } }
		public static DataIdentifier ID_1H { get { return id_1H; } }
		public static DataIdentifier ID_2H { get { return id_2H; } }
		public static DataIdentifier ID_3H { get { return id_3H; } }
		public static DataIdentifier ID_4H { get { return id_4H; } }
		public static DataIdentifier ID_5H { get { return id_5H; } }
		public static DataIdentifier ID_10H { get { return id_10H; } }
		public static DataIdentifier ID_11H { get { return id_11H; } }
		public static DataIdentifier ID_12H { get { return id_12H; } }
		public static DataIdentifier ID_2I { get { return id_2I; } }
		public static DataIdentifier ID_2J { get { return id_2J; } }
		public static DataIdentifier ID_3J { get { return id_3J; } }
		public static DataIdentifier ID_4J { get { return id_4J; } }
		public static DataIdentifier ID_7J { get { return id_7J; } }
		public static DataIdentifier ID_4K { get { return id_4K; } }
		public static DataIdentifier ID_5K { get { return id_5K; } }
		public static DataIdentifier ID_6K { get { return id_6K; } }
		public static DataIdentifier ID_7K { get { return id_7K; } }
		public static DataIdentifier ID_8K { get { return id_8K; } }
		public static DataIdentifier ID_10K { get { return id_10K; } }
		public static DataIdentifier ID_16K { get { return id_16K; } }
		public static DataIdentifier ID_17K { get { return id_17K; } }
		public static DataIdentifier ID_18K { get { return id_18K; } }
		public static DataIdentifier ID_19K { get { return id_19K; } }
		public static DataIdentifier ID_20K { get { return id_20K; } }
		public static DataIdentifier ID_21K { get { return id_21K; } }
		public static DataIdentifier ID_22K { get { return id_22K; } }
		public static DataIdentifier ID_L { get { return id_L; } }
		public static DataIdentifier ID_1L { get { return id_1L; } }
		public static DataIdentifier ID_5L { get { return id_5L; } }
		public static DataIdentifier ID_6L { get { return id_6L; } }
		public static DataIdentifier ID_7L { get { return id_7L; } }
		public static DataIdentifier ID_8L { get { return id_8L; } }
		public static DataIdentifier ID_9L { get { return id_9L; } }
		public static DataIdentifier ID_20L { get { return id_20L; } }
		public static DataIdentifier ID_21L { get { return id_21L; } }
		public static DataIdentifier ID_22L { get { return id_22L; } }
		public static DataIdentifier ID_23L { get { return id_23L; } }
		public static DataIdentifier ID_24L { get { return id_24L; } }
		public static DataIdentifier ID_25L { get { return id_25L; } }
		public static DataIdentifier ID_26L { get { return id_26L; } }
		public static DataIdentifier ID_51L { get { return id_51L; } }
		public static DataIdentifier ID_52L { get { return id_52L; } }
		public static DataIdentifier ID_54L { get { return id_54L; } }
		public static DataIdentifier ID_55L { get { return id_55L; } }
		public static DataIdentifier ID_10M { get { return id_10M; } }
		public static DataIdentifier ID_11M { get { return id_11M; } }
		public static DataIdentifier ID_12M { get { return id_12M; } }
		public static DataIdentifier ID_13M { get { return id_13M; } }
		public static DataIdentifier ID_14M { get { return id_14M; } }
		public static DataIdentifier ID_N { get { return id_N; } }
		public static DataIdentifier ID_1N { get { return id_1N; } }
		public static DataIdentifier ID_3N { get { return id_3N; } }
		public static DataIdentifier ID_5NC2 { get { return id_5NC2; } }
		public static DataIdentifier ID_4N { get { return id_4N; } }
		public static DataIdentifier ID_5N01 { get { return id_5N01; } }
		public static DataIdentifier ID_5NB1 { get { return id_5NB1; } }
		public static DataIdentifier ID_5NB2 { get { return id_5NB2; } }
		public static DataIdentifier ID_5NB3 { get { return id_5NB3; } }
		public static DataIdentifier ID_6N { get { return id_6N; } }
		public static DataIdentifier ID_7N { get { return id_7N; } }
		public static DataIdentifier ID_8N { get { return id_8N; } }
		public static DataIdentifier ID_3P { get { return id_3P; } }
		public static DataIdentifier ID_4P { get { return id_4P; } }
		public static DataIdentifier ID_5P { get { return id_5P; } }
		public static DataIdentifier ID_6P { get { return id_6P; } }
		public static DataIdentifier ID_8P { get { return id_8P; } }
		public static DataIdentifier ID_9P { get { return id_9P; } }
		public static DataIdentifier ID_12P { get { return id_12P; } }
		public static DataIdentifier ID_13P { get { return id_13P; } }
		public static DataIdentifier ID_14P { get { return id_14P; } }
		public static DataIdentifier ID_15P { get { return id_15P; } }
		public static DataIdentifier ID_16P { get { return id_16P; } }
		public static DataIdentifier ID_17P { get { return id_17P; } }
		public static DataIdentifier ID_18P { get { return id_18P; } }
		public static DataIdentifier ID_20P { get { return id_20P; } }
		public static DataIdentifier ID_21P { get { return id_21P; } }
		public static DataIdentifier ID_22P { get { return id_22P; } }
		public static DataIdentifier ID_23P { get { return id_23P; } }
		public static DataIdentifier ID_24P { get { return id_24P; } }
		public static DataIdentifier ID_26P { get { return id_26P; } }
		public static DataIdentifier ID_30P { get { return id_30P; } }
		public static DataIdentifier ID_31P { get { return id_31P; } }
		public static DataIdentifier ID_32P { get { return id_32P; } }
		public static DataIdentifier ID_33P { get { return id_33P; } }
		public static DataIdentifier ID_34P { get { return id_34P; } }
		public static DataIdentifier ID_40P { get { return id_40P; } }
		public static DataIdentifier ID_1Q { get { return id_1Q; } }
		public static DataIdentifier ID_4Q { get { return id_4Q; } }
		public static DataIdentifier ID_9Q { get { return id_9Q; } }
		public static DataIdentifier ID_11Q { get { return id_11Q; } }
		public static DataIdentifier ID_14Q { get { return id_14Q; } }
		public static DataIdentifier ID_15Q { get { return id_15Q; } }
		public static DataIdentifier ID_16Q { get { return id_16Q; } }
		public static DataIdentifier ID_17Q { get { return id_17Q; } }
		public static DataIdentifier ID_18Q { get { return id_18Q; } }
		public static DataIdentifier ID_19Q { get { return id_19Q; } }
		public static DataIdentifier ID_20Q { get { return id_20Q; } }
		public static DataIdentifier ID_21Q { get { return id_21Q; } }
		public static DataIdentifier ID_22Q { get { return id_22Q; } }
		public static DataIdentifier ID_23Q { get { return id_23Q; } }
		public static DataIdentifier ID_24Q { get { return id_24Q; } }
		public static DataIdentifier ID_25Q { get { return id_25Q; } }
		public static DataIdentifier ID_1R { get { return id_1R; } }
		public static DataIdentifier ID_2R { get { return id_2R; } }
		public static DataIdentifier ID_4R { get { return id_4R; } }
		public static DataIdentifier ID_1S { get { return id_1S; } }
		public static DataIdentifier ID_6S { get { return id_6S; } }
		public static DataIdentifier ID_7S { get { return id_7S; } }
		public static DataIdentifier ID_8S { get { return id_8S; } }
		public static DataIdentifier ID_9S { get { return id_9S; } }
		public static DataIdentifier ID_10S { get { return id_10S; } }
		public static DataIdentifier ID_11S { get { return id_11S; } }
		public static DataIdentifier ID_12S { get { return id_12S; } }
		public static DataIdentifier ID_13S { get { return id_13S; } }
		public static DataIdentifier ID_14S { get { return id_14S; } }
		public static DataIdentifier ID_15S { get { return id_15S; } }
		public static DataIdentifier ID_16S { get { return id_16S; } }
		public static DataIdentifier ID_17S { get { return id_17S; } }
		public static DataIdentifier ID_18S { get { return id_18S; } }
		public static DataIdentifier ID_19S { get { return id_19S; } }
		public static DataIdentifier ID_23S { get { return id_23S; } }
		public static DataIdentifier ID_26S { get { return id_26S; } }
		public static DataIdentifier ID_27S { get { return id_27S; } }
		public static DataIdentifier ID_28S { get { return id_28S; } }
		public static DataIdentifier ID_31S { get { return id_31S; } }
		public static DataIdentifier ID_32S { get { return id_32S; } }
		public static DataIdentifier ID_50S { get { return id_50S; } }
		public static DataIdentifier ID_51S { get { return id_51S; } }
		public static DataIdentifier ID_52S { get { return id_52S; } }
		public static DataIdentifier ID_53S { get { return id_53S; } }
		public static DataIdentifier ID_54S { get { return id_54S; } }
		public static DataIdentifier ID_96S { get { return id_96S; } }
		public static DataIdentifier ID_3T { get { return id_3T; } }
		public static DataIdentifier ID_20T { get { return id_20T; } }
		public static DataIdentifier ID_21T { get { return id_21T; } }
		public static DataIdentifier ID_22T { get { return id_22T; } }
		public static DataIdentifier ID_23T { get { return id_23T; } }
		public static DataIdentifier ID_24T { get { return id_24T; } }
		public static DataIdentifier ID_26T { get { return id_26T; } }
		public static DataIdentifier ID_27T { get { return id_27T; } }
		public static DataIdentifier ID_30T { get { return id_30T; } }
		public static DataIdentifier ID_31T { get { return id_31T; } }
		public static DataIdentifier ID_32T { get { return id_32T; } }
		public static DataIdentifier ID_33T { get { return id_33T; } }
		public static DataIdentifier ID_34T { get { return id_34T; } }
		public static DataIdentifier ID_15U { get { return id_15U; } }
		public static DataIdentifier ID_16U { get { return id_16U; } }
		public static DataIdentifier ID_18U { get { return id_18U; } }
		public static DataIdentifier ID_55U { get { return id_55U; } }
		public static DataIdentifier ID_1V { get { return id_1V; } }
		public static DataIdentifier ID_2V { get { return id_2V; } }
		public static DataIdentifier ID_3V { get { return id_3V; } }
		public static DataIdentifier ID_4V { get { return id_4V; } }
		public static DataIdentifier ID_5V { get { return id_5V; } }
		public static DataIdentifier ID_6V { get { return id_6V; } }
		public static DataIdentifier ID_7V { get { return id_7V; } }
		public static DataIdentifier ID_8V { get { return id_8V; } }
		public static DataIdentifier ID_11V { get { return id_11V; } }
		public static DataIdentifier ID_16V { get { return id_16V; } }
		public static DataIdentifier ID_19V { get { return id_19V; } }
		public static DataIdentifier ID_21V { get { return id_21V; } }
		public static DataIdentifier ID_2W { get { return id_2W; } }
		public static DataIdentifier ID_3W { get { return id_3W; } }
		public static DataIdentifier ID_4W { get { return id_4W; } }
		public static DataIdentifier ID_5W { get { return id_5W; } }
		public static DataIdentifier ID_6W { get { return id_6W; } }
		public static DataIdentifier ID_10W { get { return id_10W; } }
		public static DataIdentifier ID_11W { get { return id_11W; } }
		public static DataIdentifier ID_12W { get { return id_12W; } }
		public static DataIdentifier ID_2Z { get { return id_2Z; } }
		public static DataIdentifier ID_3Z { get { return id_3Z; } }
		public static DataIdentifier ID_4Z { get { return id_4Z; } }
		public static DataIdentifier ID_10Z { get { return id_10Z; } }
		public static DataIdentifier ID_50P { get { return id_50P; } }
		public static DataIdentifier ID_51P { get { return id_51P; } }
		public static DataIdentifier ID_26Q { get { return id_26Q; } }
		public static DataIdentifier ID_34S { get { return id_34S; } }
		public static DataIdentifier ID_35S { get { return id_35S; } }
		public static DataIdentifier ID_36S { get { return id_36S; } }
		public static DataIdentifier ID_37S { get { return id_37S; } }
		public static DataIdentifier ID_5NC0 { get { return id_5NC0; } }
		public static DataIdentifier ID_5NC1 { get { return id_5NC1; } }
		public static DataIdentifier ID_14B { get { return id_14B; } }
		public static DataIdentifier ID_15B { get { return id_15B; } }
		public static DataIdentifier ID_16B { get { return id_16B; } }

		#endregion

		#region colossal list of 4L enums

		/// <summary>
		/// Each entry supplies OID, identifier string, description and format, in that order. A
		/// null format, as here, means no regex, IsValid accepting any non-null string, and
		/// ToString printing the identifier alone. Every OID and identifier string in the table
		/// must be distinct, because a repeat makes a dictionary Add throw during type
		/// initialization.
		/// </summary>
		static DataIdentifier id_25S = new DataIdentifier(1, "25S", "Identification of a party to a transaction, structured as a sequence of 3 concatenated data elements:  IAC, followed by CIN, followed by the supplier assigned serial number that is unique within\u00A0the CIN holder's domain", null);
		/// <summary>
		/// "an3+an...35" compiles to ^(\d|\w){3}(\d|\w){0,35}$. The three-character first segment
		/// is filled by the "25B" prefix that IsValid adds, so after prefixing a string of 3 to 38
		/// word characters passes.
		/// </summary>
		static DataIdentifier id_25B = new DataIdentifier(2, "25B", "Identification of a party to a transaction as defined in ISO 17364,  structured as a sequence of 3 concatenated data elements:  IAC, followed by CIN, followed by the RTI serial number that is unique within\u00A0the CIN holder's domain", "an3+an...35");
		static DataIdentifier id_25T = new DataIdentifier(3, "25T", "Identification of a party to a transaction, structured as a sequence of 3 concatenated data elements:  IAC, followed by CIN, followed by the supplier assigned traceability number that is unique within\u00A0the CIN holder's domain", null);
		/// <summary>
		/// "an1+an...35" gives ^(\d|\w){1}(\d|\w){0,35}$. IsValid("ABC") tests "JABC" and passes.
		/// IsValid("") tests "J" alone, which also passes because the second segment may be empty.
		/// </summary>
		static DataIdentifier id_J = new DataIdentifier(4, "J", "Unique license plate number", "an1+an...35");
		static DataIdentifier id_21S = new DataIdentifier(8, "21S", "Tire Identification Number as defined by the U.S. Department of Transportation (D.O.T) under U.S. Code 49 CFR 574.5.", null);
		static DataIdentifier id_plus = new DataIdentifier(10, "+", "Health Industry Bussiness Communications Council (HIBCC)", null);
		static DataIdentifier id_and = new DataIdentifier(11, "&", "American Association of Blood Banks (AABB)", null);
		static DataIdentifier id_equals = new DataIdentifier(12, "=", "International Society for Blood Transfusion (ISBT)", null);
		/// <summary>
		/// The format contains "undefined", so the constructor returns before building a regex.
		/// IsValid accepts any non-null string, while ToString still shows the raw format text.
		/// </summary>
		static DataIdentifier id_26B = new DataIdentifier(14, "26B", "Unique Returnable Transport Item (RTI) ID in the format (IAC)(CIN)(RTI Number)(+)(RTI Serial Number)", "an3+an...<undefined>");
		static DataIdentifier id_P = new DataIdentifier(15, "P", "Item Identification Code assigned by Customer", null);
		static DataIdentifier id_1P = new DataIdentifier(16, "1P", "Item Identification Code assigned by Supplier", null);
		/// <summary>
		/// Three segments give ^(\d|\w){3}(\d|\w){4}(\d|\w){0,25}$. After the "12K" prefix, the
		/// value needs at least four more word characters and at most 29. Any character outside \w,
		/// such as a dash, fails the match.
		/// </summary>
		static DataIdentifier id_12K = new DataIdentifier(17, "12K", "SCAC (Standard Carrier Alpha Code) (an4 - dash \"-\" filled left) and carrier assigned PROgressive number", "an3+an4+an...25");
		static DataIdentifier id_K = new DataIdentifier(18, "K", "Order number assigned by Customer to identify a Purchasing Transaction (e.g., purchase order number)", null);
		/// <summary>
		/// The spaces around '+' are removed by the trims, giving ^(\d|\w){3}(\d|\w){10}$. A
		/// 10-character value becomes 13 characters with "11P" in front and passes, while 9 or 11
		/// characters fail.
		/// </summary>
		static DataIdentifier id_11P = new DataIdentifier(19, "11P", "10 character CLEI Code for telecommunications equipment", "an3 + an10");
		static DataIdentifier id_19P = new DataIdentifier(20, "19P", "Component of an Item (One product contained in multiple packages)", null);
		/// <summary>
		/// "an2+n8+an2" gives ^(\d|\w){2}\d{8}(\d|\w){2}$. "12345678EA" becomes "7Q12345678EA" (12
		/// characters) and passes. "1234567EA" has only seven digits before the last two characters
		/// and fails.
		/// </summary>
		static DataIdentifier id_7Q = new DataIdentifier(21, "7Q", "Quantity, Amount, or Number of Pieces in the format: Quantity followed by the two character ANSI X12.3 Data Element Number 355 Unit of Measurement Code", "an2+n8+an2");
		static DataIdentifier id_13Q = new DataIdentifier(22, "13Q", "# of # (\"this is the nth piece of x pieces in this shipment\") Presented in the format \"n/x\", where the \"/\" (slash) is used as a delimiter between two values.", null);
		static DataIdentifier id_Q = new DataIdentifier(23, "Q", "Quantity, Number of Pieces, or Amount (numeric only) (unit of measure and significance mutually defined", null);
		static DataIdentifier id_2Q = new DataIdentifier(24, "2Q", "Actual Weight (numeric only)", null);
		static DataIdentifier id_6Q = new DataIdentifier(25, "6Q", "Where multiple containers comprise a single product", null);
		/// <summary>
		/// The four-character first segment matches the "5NB9" prefix. "03" becomes "5NB903" and
		/// passes, while "3" or "A3" fail because exactly two digits must follow.
		/// </summary>
		static DataIdentifier id_5NB9 = new DataIdentifier(26, "5NB9", "Number of times the tire casing has been retreaded", "an4+n2");
		static DataIdentifier id_S = new DataIdentifier(27, "S", "Serial number or code assigned by the Supplier to an entity for its lifetime", null);
		static DataIdentifier id_22S = new DataIdentifier(28, "22S", "Electronic Serial Number for Cellular Mobile Telephones", null);
		static DataIdentifier id_plusbuck = new DataIdentifier(29, "+$", "Options of concatenated lot batch combinations with product data are specified in ANSI HIBC 2", null);
		static DataIdentifier id_1T = new DataIdentifier(30, "1T", "Traceability Number assigned by the Supplier to identify or trace a unique group of entities", null);
		static DataIdentifier id_17V = new DataIdentifier(31, "17V", "US DoD CAGE Code", "an3 + an5");
		static DataIdentifier id_18V = new DataIdentifier(32, "18V", "Identification of a party to a transaction in which the data format consists of two concatenated segments: Issuing Agency Code (IAC) in accordance with ISO/IEC 15459; Company Identification Number (CIN) assigned in accordance with rules established by the issuing agency", null);
		static DataIdentifier id_20V = new DataIdentifier(33, "20V", "Identification of a party to a transaction , structured as a sequence of 3 concatenated data elements:  IAC according to ISO/IEC 15459, followed by CIN, followed by a plus (+) character followed by one or more code values from EDIFACT Code List 3035 “Party Qualifier”, separated by plus (+) characters", null);
		static DataIdentifier id_7P = new DataIdentifier(34, "7P", "Common Language Equipment Identification assigned by the manufacturer to some telecommunications equipment", null);
		static DataIdentifier id_5S = new DataIdentifier(35, "5S", "Package Identification assigned by Supplier to master packaging containing unlike items on a single customer order", null);
		static DataIdentifier id_1J = new DataIdentifier(36, "1J", "Unique license plate number assigned to a transport unit which is the lowest level of packaging, the unbreakable unit", "an2+an...35");
		static DataIdentifier id_5J = new DataIdentifier(37, "5J", "Unique license plate number assigned to a mixed transport unit containing unlike items on a single customer transaction and may or may not have associated EDI data", "an2+an...20");
		static DataIdentifier id_6J = new DataIdentifier(38, "6J", "Unique license plate number assigned to a master transport unit containing like items on a single customer transaction and may or may not have associated EDI data", "an2+an...20");
		static DataIdentifier id_2P = new DataIdentifier(39, "2P", "Code assigned to specify the revision level for an Item", null);
		static DataIdentifier id_12Q = new DataIdentifier(40, "12Q", "Monetary Value established by the Supplier in the format of: the value followed by an ISO 4217 data element code for representing unit of value of currencies and funds (e.g., 12Q2.50USD) (2.50 Monetary Value in USA Dollars) significance mutually defined", "an3+n10+an2");
		/// <summary>
		/// The second segment is letters only: [A-Za-z]{2}. "DE" becomes "4LDE" and passes, and
		/// "D1" fails on the digit.
		/// </summary>
		static DataIdentifier id_4L = new DataIdentifier(41, "4L", "Country of Origin, two-character ISO 3166 country code.  With agreement of trading partners and when the Country of Origin is mixed, Country Code “AA” shall be used.", "an2 + a2");
		static DataIdentifier id_6D = new DataIdentifier(42, "6D", "ISO format YYYYMMDD immediately followed by an ANSI X12.3 Data Element Number 374 Qualifier providing a code specifying type of date (e.g., ship date, manufacture date)", "an2+n8+an3");
		static DataIdentifier id_14D = new DataIdentifier(43, "14D", "Expiration Date (YYYYMMDD)", "an3+n8");
		static DataIdentifier id_16D = new DataIdentifier(44, "16D", "Production Date (YYYYMMDD) – Date of manufacture", "an3+n8");
		/// <summary>
		/// "an1+n6" requires the one-character prefix followed by exactly six digits, so "123456"
		/// becomes "D123456" and passes.
		/// </summary>
		static DataIdentifier id_D = new DataIdentifier(47, "D", "Format YYMMDD Note", "an1+n6");
		static DataIdentifier id_14K = new DataIdentifier(48, "14K", "Combined Order Number and Line Number", null);
		static DataIdentifier id_3S = new DataIdentifier(49, "3S", "Unique Package Identification assigned by Supplier (lowest level of packaging which has a package ID code; shall contain like items)", null);
		static DataIdentifier id_4S = new DataIdentifier(50, "4S", "Package Identification assigned by Supplier to master packaging containing like items on a single customer order", null);
		static DataIdentifier id_11K = new DataIdentifier(51, "11K", "Packing List Number", null);
		/// <summary>
		/// "a...2" has no minimum, giving [A-Za-z]{0,2}. The bare "E" passes, as do one or two
		/// letters after it, but any digit fails.
		/// </summary>
		static DataIdentifier id_E = new DataIdentifier(52, "E", "Restricted Substances Classification", "an1+a...2");
		static DataIdentifier id_V = new DataIdentifier(53, "V", "Supplier Code assigned by Customer", null);
		/// <summary>
		/// "an3 + n9...13" gives \d{9,13} after the prefix, so a value of 9 to 13 digits passes and
		/// 8 or 14 digits fail. The same format is used by the next two entries.
		/// </summary>
		static DataIdentifier id_12V = new DataIdentifier(54, "12V", "DUNS number  identifying manufacturer", "an3 + n9...13");
		static DataIdentifier id_13V = new DataIdentifier(55, "13V", "DUNS number identifying supplier", "an3 + n9...13");
		static DataIdentifier id_14V = new DataIdentifier(56, "14V", "DUNS number identifying customer", "an3 + n9...13");
		static DataIdentifier id_15V = new DataIdentifier(57, "15V", "Carrier assigned shipper number", null);
		static DataIdentifier id_25P = new DataIdentifier(58, "25P", "Identification of a party to a transaction assigned by a holder of a Company Identification Number (CIN) and including\u00A0the related Issuing Agency Code (IAC) in accordance with ISO/IEC 15459\u00A0and its registry, structured as a sequence of 3 concatenated data elements:  IAC, followed by CIN, followed by the supplier assigned part number that is unique within\u00A0the CIN holder's domain", null);
		static DataIdentifier id_W = new DataIdentifier(59, "W", "Work Order Number (internally assigned)", null);
		static DataIdentifier id_1W = new DataIdentifier(60, "1W", "Operation Sequence Number", null);
		static DataIdentifier id_1Z = new DataIdentifier(61, "1Z", "Mutually Defined between Carrier and Supplier", null);
		static DataIdentifier id_12D = new DataIdentifier(62, "12D", "Format YYYYMMDD Note 2", "an3+n8");
		static DataIdentifier id_1K = new DataIdentifier(66, "1K", "Order number assigned by Supplier to identify a Purchasing Transaction", null);
		static DataIdentifier id_2K = new DataIdentifier(67, "2K", "Bill of Lading/Waybill/Shipment Identification Code assigned by Supplier/Shipper", null);
		static DataIdentifier id_3K = new DataIdentifier(68, "3K", "Bill of Lading/Waybill/Shipment Identification Code assigned by Carrier", null);
		static DataIdentifier id_9K = new DataIdentifier(69, "9K", "Generic Transaction Reference Code (internally assigned or mutually defined)", null);
		static DataIdentifier id_15K = new DataIdentifier(70, "15K", "KANBAN Number", null);
		static DataIdentifier id_2L = new DataIdentifier(71, "2L", "\"Ship To:\" Location code defined by an industry standard or mutually defined", null);
		static DataIdentifier id_20S = new DataIdentifier(72, "20S", "Traceability code for an entity assigned by the customer", null);
		static DataIdentifier id_30S = new DataIdentifier(73, "30S", "Additional traceability code for an entity assigned by the supplier in addition to or different from the traceability code(s) provided by \"S\" or \"1S\"", null);
		static DataIdentifier id_9V = new DataIdentifier(74, "9V", "Customer code assigned by the supplier", null);
		static DataIdentifier id_19U = new DataIdentifier(75, "19U", "License plate with service data and location code is a compound data construct, compliant with the specification in UPU standard S25", null);
		static DataIdentifier id_17U = new DataIdentifier(76, "17U", "UPU location code being a code identifying a location or geographic area or an associated group of such locations", null);
		static DataIdentifier id_5U = new DataIdentifier(77, "5U", "Specification of a postal service and associated process data in accordance with UPU standard S25", null);
		static DataIdentifier id_6U = new DataIdentifier(78, "6U", "Licensing post data in accordance with the specification in UPU standard S25", null);
		static DataIdentifier id_5B = new DataIdentifier(79, "5B", "Receptacle Asset Number – Consisting of two joined parts", "an2+an...35");
		/// <summary>
		/// "an2...30" sets a lower bound of 2, so the value after "2S" needs between 2 and 30 word
		/// characters.
		/// </summary>
		static DataIdentifier id_2S = new DataIdentifier(88, "2S", "Advance Shipment Notification (ASN) Shipment ID (SID)", "an2+an2...30");
		static DataIdentifier id_T = new DataIdentifier(89, "T", "Traceability Number assigned by the Customer to identify/trace a unique group of entities (e.g., lot, batch, heat)", null);
		static DataIdentifier id_B = new DataIdentifier(90, "B", "Container Type (internally assigned or mutually defined)", null);
		static DataIdentifier id_10B = new DataIdentifier(91, "10B", "Container Ownership Code.  Actual four-character abbreviation marked on the container by the owner.  For DOD owned containers see Defense Transportation Regulation App EE-6", "an3+an4");
		static DataIdentifier id_22D = new DataIdentifier(92, "22D", "Record Time YYYYMMDDHHMM (24 hour clock - UTC)", "an3+n12");
		/// <summary>
		/// "an1...60" requires at least one word character after "H", so IsValid("") fails here,
		/// unlike entries whose second segment starts at 0.
		/// </summary>
		static DataIdentifier id_H = new DataIdentifier(94, "H", "Name of a party followed by a plus (+) character followed by one or more code values from EDIFACT Code List 3035 “Party Qualifier”", "an1+an1...60");
		static DataIdentifier id_I = new DataIdentifier(96, "I", "Exclusive Assignment - Vehicle Identification Number (VIN) as defined in the\u00A0U.S.\u00A0under 49 CFR, §§ 565 and internationally by ISO 3779.", "an1+an17");
		static DataIdentifier id_3L = new DataIdentifier(97, "3L", "\"Ship From:\" Location code defined by an industry standard or mutually defined", null);
		static DataIdentifier id_10P = new DataIdentifier(100, "10P", "Hazardous Material Code as defined by ANSI X12.3 in the format Data Element 208 (1-character code qualifier) followed by Data Element 209 (Hazardous Material Code)", null);
		/// <summary>
		/// The trailing space in "an2+an2 " is removed by the Trim before splitting, so the pattern
		/// is ^(\d|\w){2}(\d|\w){2}$. Format keeps the space for ToString.
		/// </summary>
		static DataIdentifier id_3Q = new DataIdentifier(101, "3Q", "Unit of Measure, as defined by the two character ANSI X12.3 Data Element Number 355 Unit of Measurement Code", "an2+an2 ");
		static DataIdentifier id_5Q = new DataIdentifier(102, "5Q", "Net Amount", null);
		static DataIdentifier id_Z = new DataIdentifier(103, "Z", "Mutually Defined between Customer and Supplier", null);
		/// <summary>
		/// The "n" repeated after the dots is stripped by Trim('a','n'), so "n7...n31" gives
		/// \d{7,31}. The next entry uses the same format.
		/// </summary>
		static DataIdentifier id_5NB4 = new DataIdentifier(105, "5NB4", "Measured Pressure in psi and Tread Depth in 32s of an inch", "an4+n7...n31");
		static DataIdentifier id_5NB5 = new DataIdentifier(106, "5NB5", "Measured Pressure kpa and tread depth in millimeters", "an4+n7...n31");
		static DataIdentifier id_5NB6 = new DataIdentifier(107, "5NB6", "Accumulated Tire or Vehicle Miles", "an4+n14");
		static DataIdentifier id_5NB7 = new DataIdentifier(108, "5NB7", "Accumulated Tire or Vehicle Kilometers", "an4+n14");
		static DataIdentifier id_5NB8 = new DataIdentifier(109, "5NB8", "Branded Sidewall Tire ID", "an4+an...10");
		/// <summary>
		/// A format with no '+' still goes through the loop once, giving ^(\d|\w){4}$. "FNC1"
		/// starts with the identifier and passes as is. An empty string is prefixed to "FNC1" and
		/// passes too. This entry is exposed through ID_FNC1 in its own region, above the main list
		/// of properties.
		/// </summary>
		static DataIdentifier id_FNC1 = new DataIdentifier(111, "FNC1", "Appears in the first position following the symbology start character of a Code 128, Code 49, or Code 16K Symbol to signify a GS1-controlled symbol", "an4");
		static DataIdentifier id_1B = new DataIdentifier(112, "1B", "Returnable container identification code assigned by the container owner or the appropriate regulatory agency", null);
		static DataIdentifier id_2B = new DataIdentifier(113, "2B", "Gas Cylinder Container Identification Code assigned by the manufacturer in conformance with US Department of Transportation standards", null);
		static DataIdentifier id_3B = new DataIdentifier(114, "3B", "Motor Freight Transport Equipment Identification Code assigned by the manufacturer in conformance with International Organization for Standardization  (ISO) standards", null);
		static DataIdentifier id_4B = new DataIdentifier(115, "4B", "Standard Carrier Alpha Code (SCAC) (an4 - dash \"-\" filled left) and carrier assigned trailer number", "an2+an4+an...10");
		static DataIdentifier id_7B = new DataIdentifier(116, "7B", "Container serial number. According to ISO 6346.  OC EI CSN CD, where the OC is the three letter owner code assigned in cooperation with BIC, the EI is the one letter equipment category identifier, the CSN is 6-digit unique container identification assigned by the equipment owner, and CD is a modulus 11 check digit calculated in accordance with Annex A, ISO 6346", "an2+an11");
		static DataIdentifier id_8B = new DataIdentifier(117, "8B", "Identification of a returnable container owner assigned in cooperation with BIC", "an2+an3");
		static DataIdentifier id_9B = new DataIdentifier(118, "9B", "Container size/type code according to ISO 6346, Section 4.2", "an2+an4 ");
		static DataIdentifier id_11B = new DataIdentifier(119, "11B", "Van Number (complete number minus check digit)", null);
		static DataIdentifier id_12B = new DataIdentifier(120, "12B", "Check digit of Van Number identified in 11B", null);
		static DataIdentifier id_13B = new DataIdentifier(121, "13B", "Container Number Code (last 5 digits of number not counting check digit)", null);
		static DataIdentifier id_C = new DataIdentifier(122, "C", "Continuation of an Item Code (category 16) assigned by Customer that is too long for a required field size", null);
		static DataIdentifier id_1C = new DataIdentifier(123, "1C", "Continuation of Traceability Code (Category 20) assigned by Supplier", null);
		static DataIdentifier id_2C = new DataIdentifier(124, "2C", "Continuation of Serial Number (Category 19) assigned by Supplier", null);
		static DataIdentifier id_3C = new DataIdentifier(125, "3C", "Continuation of Free Text (Category 26) mutually defined between Supplier / Carrier / Customer", null);
		static DataIdentifier id_4C = new DataIdentifier(126, "4C", "Continuation of Transaction Reference (Category 11) mutually defined between Supplier / Carrier / Customer", null);
		static DataIdentifier id_5C = new DataIdentifier(127, "5C", "Continuation of Item Code (Category 16) assigned by Supplier", null);
		static DataIdentifier id_1D = new DataIdentifier(128, "1D", "Format DDMMYY", "an2+n6");
		static DataIdentifier id_2D = new DataIdentifier(129, "2D", "Format MMDDYY", "an2+n6");
		static DataIdentifier id_3D = new DataIdentifier(130, "3D", "Format YDDD (Julian)", "an2+n4");
		static DataIdentifier id_4D = new DataIdentifier(131, "4D", "Format YYDDD (Julian)", "an2+n5");
		static DataIdentifier id_5D = new DataIdentifier(132, "5D", "ISO format YYMMDD immediately followed by an ANSI X12.3 Data Element Number 374 Qualifier providing a code specifying type of date (e.g., ship date, manufacture date)", "an2+n6+an3");
		static DataIdentifier id_7D = new DataIdentifier(133, "7D", "Format MMYY", "an2+n4");
		static DataIdentifier id_9D = new DataIdentifier(134, "9D", "Date (structure and significance mutually defined)", null);
		static DataIdentifier id_10D = new DataIdentifier(135, "10D", "Format YYWW", "an3+n4");
		static DataIdentifier id_11D = new DataIdentifier(136, "11D", "Format YYYYWW", "an3+n6");
		static DataIdentifier id_13D = new DataIdentifier(137, "13D", "Oldest and Newest Manufacturing Date in the format YYWWYYWW", "an3+n8");
		static DataIdentifier id_15D = new DataIdentifier(138, "15D", "Expiration Date DDMMYYYY", "an3+n8");
		static DataIdentifier id_17D = new DataIdentifier(139, "17D", "Production Date DDMMYYYY", "an3+n8");
		static DataIdentifier id_20D = new DataIdentifier(140, "20D", "Inspection Date DDMMMYYYY", "an3+n8");
		static DataIdentifier id_21D = new DataIdentifier(141, "21D", "Required Delivery Date (DDD Julian) or DOD MILSTAMP Code", null);
		static DataIdentifier id_23D = new DataIdentifier(142, "23D", "Date represented in modified UTC compliant form yyyy[mm[dd[hh[mm[ss[fff]]]]]][poooo]", null);
		static DataIdentifier id_24D = new DataIdentifier(143, "24D", "Qualified date", null);
		static DataIdentifier id_1E = new DataIdentifier(144, "1E", "Air pressure (altitiude) - espressed in Pascal's", null);
		static DataIdentifier id_10E = new DataIdentifier(145, "10E", "Cumulative Time Temperature index – expressed as the number of measurements or counts", null);
		static DataIdentifier id_11E = new DataIdentifier(146, "11E", "Time Temperature Index – Next Higher Assembly – expressed as the number of measurements or counts", null);
		static DataIdentifier id_1H = new DataIdentifier(147, "1H", "Employee Identification Code assigned by employer", null);
		static DataIdentifier id_2H = new DataIdentifier(148, "2H", "US Social Security Number", "an2+n9");
		static DataIdentifier id_3H = new DataIdentifier(149, "3H", "ID Number for non employee (internally assigned or mutually defined)", null);
		static DataIdentifier id_4H = new DataIdentifier(150, "4H", "National Social Security Number", null);
		static DataIdentifier id_5H = new DataIdentifier(151, "5H", "Last Name", null);
		static DataIdentifier id_10H = new DataIdentifier(152, "10H", "Personal Identification Code (first initial, Last initial, last four of SSN)", null);
		static DataIdentifier id_11H = new DataIdentifier(153, "11H", "First name and middle initial", null);
		static DataIdentifier id_12H = new DataIdentifier(154, "12H", "Military Grade (E1-E9, W1-W5, and O1-O10)", "an2+an2");
		static DataIdentifier id_2I = new DataIdentifier(155, "2I", "Abbreviated VIN Code", null);
		static DataIdentifier id_2J = new DataIdentifier(156, "2J", "Unique license plate number  assigned to a transport unit which contains multiple packages", "an2+an...35");
		static DataIdentifier id_3J = new DataIdentifier(157, "3J", "Unique license plate number  assigned to a transport unit which is the lowest level of packaging, the unbreakable unit and which has EDI data associated with the unit", "an2+an...35");
		static DataIdentifier id_4J = new DataIdentifier(158, "4J", "Unique license plate number  assigned to a transport unit which contains multiple packages and which is associated with EDI data", "an2+an...35");
		static DataIdentifier id_7J = new DataIdentifier(159, "7J", "Vehicle Registration License Plate Number", null);
		static DataIdentifier id_4K = new DataIdentifier(160, "4K", "Line number of the order assigned by Customer to identify a Purchasing Transaction", null);
		static DataIdentifier id_5K = new DataIdentifier(161, "5K", "Reference number assigned by the Customer to identify a Shipment Authorization (Release) against an established Purchase Order", null);
		static DataIdentifier id_6K = new DataIdentifier(162, "6K", "PRO number Assigned by Carrier", null);
		static DataIdentifier id_7K = new DataIdentifier(163, "7K", "Carrier Mode in Free Text format mutually defined between Customer and Supplier", null);
		static DataIdentifier id_8K = new DataIdentifier(164, "8K", "Contract Number", null);
		static DataIdentifier id_10K = new DataIdentifier(165, "10K", "Invoice Number", null);
		static DataIdentifier id_16K = new DataIdentifier(166, "16K", "DELINS Number:   code assigned to identify a document which contains delivery information", null);
		static DataIdentifier id_17K = new DataIdentifier(167, "17K", "Check Number", null);
		static DataIdentifier id_18K = new DataIdentifier(168, "18K", "Structured Reference", null);
		static DataIdentifier id_19K = new DataIdentifier(169, "19K", "Foreign Military Sales Case Number", null);
		static DataIdentifier id_20K = new DataIdentifier(170, "20K", "Licence identifier being a globally unique identifier for a licence or contract under which items are generated, submitted for processing and/or paid for", null);
		static DataIdentifier id_21K = new DataIdentifier(171, "21K", "Customer data", null);
		static DataIdentifier id_22K = new DataIdentifier(172, "22K", "Transaction authentication information", null);
		static DataIdentifier id_L = new DataIdentifier(173, "L", "Storage Location", null);
		static DataIdentifier id_1L = new DataIdentifier(174, "1L", "Location", null);
		static DataIdentifier id_5L = new DataIdentifier(175, "5L", "Ship For:  Location code defined by an industry standard or mutually defined", null);
		static DataIdentifier id_6L = new DataIdentifier(176, "6L", "Route Code assigned by the supplier to designate a specific transportation path", null);
		static DataIdentifier id_7L = new DataIdentifier(177, "7L", "6 character Department of Defense Activity Code", "an2+an6");
		static DataIdentifier id_8L = new DataIdentifier(178, "8L", "Port of Embarkation - mutually defined", null);
		static DataIdentifier id_9L = new DataIdentifier(179, "9L", "Port of Debarkation - mutually defined", null);
		static DataIdentifier id_20L = new DataIdentifier(180, "20L", "First Level (internally assigned)", null);
		static DataIdentifier id_21L = new DataIdentifier(181, "21L", "Second Level (internally assigned)", null);
		static DataIdentifier id_22L = new DataIdentifier(182, "22L", "Third Level (internally assigned)", null);
		static DataIdentifier id_23L = new DataIdentifier(183, "23L", "Fourth Level (internally assigned)", null);
		static DataIdentifier id_24L = new DataIdentifier(184, "24L", "Fifth Level (internally assigned)", null);
		static DataIdentifier id_25L = new DataIdentifier(185, "25L", "Identification of a party to a transaction,  structured as a sequence of 3 concatenated data elements:  IAC, followed by CIN, followed by the physical internal location (LOC) that is unique within\u00A0the CIN holder's domain", "an3+an...35");
		static DataIdentifier id_26L = new DataIdentifier(186, "26L", "Location code being a code identifying a location or geographic area", null);
		/// <summary>
		/// "an1...9" gives (\d|\w){1,9} after the three-character prefix. This entry and the next
		/// three share the format.
		/// </summary>
		static DataIdentifier id_51L = new DataIdentifier(187, "51L", "Ship From: Location code defined by a postal authority", "an3+an1...9");
		static DataIdentifier id_52L = new DataIdentifier(188, "52L", "Ship To: Location code defined by a postal authority", "an3+an1...9");
		static DataIdentifier id_54L = new DataIdentifier(189, "54L", "Ship From: Location code defined by a postal authority followed by two character ISO 3166 country code", "an3+an1...9");
		static DataIdentifier id_55L = new DataIdentifier(190, "55L", "Ship To: Location code defined by a postal authority followed by two character ISO 3166 country code", "an3+an1...9");
		static DataIdentifier id_10M = new DataIdentifier(191, "10M", "Army form 2410 data", null);
		static DataIdentifier id_11M = new DataIdentifier(192, "11M", "Army form 2408 data", null);
		static DataIdentifier id_12M = new DataIdentifier(193, "12M", "Army form 2407 data", null);
		static DataIdentifier id_13M = new DataIdentifier(194, "13M", "Air Force Form 95 data", null);
		static DataIdentifier id_14M = new DataIdentifier(195, "14M", "Navy Form 4790 data", null);
		/// <summary>
		/// "an13...15" gives (\d|\w){13,15} after the one-character "N" prefix.
		/// </summary>
		static DataIdentifier id_N = new DataIdentifier(196, "N", "National or NATO Stock Number", "an1+an13...15");
		static DataIdentifier id_1N = new DataIdentifier(197, "1N", "Product Characteristic Data defined by the Chemical Industry Data Exchange", null);
		static DataIdentifier id_3N = new DataIdentifier(198, "3N", "Coding Structure in Accordance with Format Defined by Electronic Industries Association Japan", null);
		/// <summary>
		/// Contains "undefined", so no regex is built and IsValid accepts any non-null value.
		/// Without that early return, "&lt;undefined&gt;" after the dots would fail int.Parse and
		/// the constructor would throw.
		/// </summary>
		static DataIdentifier id_5NC2 = new DataIdentifier(199, "5NC2", "An electronic identification of tire information that is molded onto the sidewall by the tire manufacturer or by the retreader.", "an4...<undefined>");
		static DataIdentifier id_4N = new DataIdentifier(200, "4N", "Coding Structure and Formats in Accordance with GS1 Application Identifiers", null);
		static DataIdentifier id_5N01 = new DataIdentifier(201, "5N01", "Tire Conicity Code Letter", "an4+a1");
		/// <summary>
		/// OIDs jump from 201 to 310 here, so GetByOID returns null for every value in between.
		/// "an4+an...2" accepts up to two word characters after "5NB1".
		/// </summary>
		static DataIdentifier id_5NB1 = new DataIdentifier(310, "5NB1", "Speed Symbol", "an4+an...2");
		/// <summary>
		/// "n...3" gives \d{0,3}, so "5NB2" alone, or followed by up to three digits, passes.
		/// </summary>
		static DataIdentifier id_5NB2 = new DataIdentifier(311, "5NB2", "Load Index", "an4+n...3");
		static DataIdentifier id_5NB3 = new DataIdentifier(312, "5NB3", "Tire Type", "an2+an2");
		static DataIdentifier id_6N = new DataIdentifier(313, "6N", "US DOD Requisition and Issue Procedure Codes", null);
		static DataIdentifier id_7N = new DataIdentifier(314, "7N", "US Defense Transportation Regulation codes", null);
		static DataIdentifier id_8N = new DataIdentifier(315, "8N", "Production animal identification codes", null);
		/// <summary>
		/// "n13...14" gives \d{13,14} after the two-character prefix, so a 13- or 14-digit value
		/// passes.
		/// </summary>
		static DataIdentifier id_3P = new DataIdentifier(316, "3P", "Combined manufacturer identification code or item code under the 12 or 13 digit GS1 formats", "an2+n13...14");
		static DataIdentifier id_4P = new DataIdentifier(317, "4P", "Item Code portion of GS1 formats", null);
		static DataIdentifier id_5P = new DataIdentifier(318, "5P", "Freight Classification Item Number assigned by Carrier for purposes of rating hazardous materials", null);
		static DataIdentifier id_6P = new DataIdentifier(319, "6P", "Combined supplier identification and item code (internally assigned or mutually defined)", null);
		static DataIdentifier id_8P = new DataIdentifier(320, "8P", "14 digit GS1 format for GTIN-14 code structure", "an2+n14");
		static DataIdentifier id_9P = new DataIdentifier(321, "9P", "Combined manufacturer identification code (9 digit DUNS) and the item code/part number (assigned by the manufacturer)", null);
		static DataIdentifier id_12P = new DataIdentifier(322, "12P", "Document Type", null);
		static DataIdentifier id_13P = new DataIdentifier(323, "13P", "VMRS System Code", null);
		static DataIdentifier id_14P = new DataIdentifier(324, "14P", "VMRS System and Assembly Code", null);
		static DataIdentifier id_15P = new DataIdentifier(325, "15P", "VMRS System, Assembly, andPart Code", null);
		static DataIdentifier id_16P = new DataIdentifier(326, "16P", "VMRS System and Assembly or Part Code", null);
		static DataIdentifier id_17P = new DataIdentifier(327, "17P", "Combined GS1 supplier identification and item code assigned by the supplier", null);
		static DataIdentifier id_18P = new DataIdentifier(328, "18P", "Combined VMRS supplier ID and supplier assigned part number", null);
		static DataIdentifier id_20P = new DataIdentifier(329, "20P", "First Level (Customer Assigned)", null);
		static DataIdentifier id_21P = new DataIdentifier(330, "21P", "Second Level (Customer Assigned)", null);
		static DataIdentifier id_22P = new DataIdentifier(331, "22P", "Third Level (Customer Assigned)", null);
		static DataIdentifier id_23P = new DataIdentifier(332, "23P", "Fourth Level (Customer Assigned)", null);
		static DataIdentifier id_24P = new DataIdentifier(333, "24P", "Fifth Level (Customer Assigned)", null);
		static DataIdentifier id_26P = new DataIdentifier(334, "26P", "Part Number of next higher assembly", null);
		static DataIdentifier id_30P = new DataIdentifier(335, "30P", "First Level (Supplier Assigned)", null);
		static DataIdentifier id_31P = new DataIdentifier(336, "31P", "Second Level (Supplier Assigned)", null);
		static DataIdentifier id_32P = new DataIdentifier(337, "32P", "Third Level (Supplier Assigned)", null);
		static DataIdentifier id_33P = new DataIdentifier(338, "33P", "Fourth Level (Supplier Assigned)", null);
		static DataIdentifier id_34P = new DataIdentifier(339, "34P", "Fifth Level (Supplier Assigned)", null);
		static DataIdentifier id_40P = new DataIdentifier(340, "40P", "A code assigned by a customer to the identification number of the manufacturer's Material Safety Data Sheet", null);
		static DataIdentifier id_1Q = new DataIdentifier(341, "1Q", "Theoretical Length or Weight", null);
		static DataIdentifier id_4Q = new DataIdentifier(342, "4Q", "Gross Amount", null);
		static DataIdentifier id_9Q = new DataIdentifier(343, "9Q", "Piece Weight:  weight of a single item", null);
		/// <summary>
		/// "n4...6" gives \d{4,6} after "11Q", so values of four to six digits pass.
		/// </summary>
		static DataIdentifier id_11Q = new DataIdentifier(344, "11Q", "Manufacturer-assigned weight of the empty container. Assigned at time of manufacture. Unit of measure is kg (Tare weight)", "an3+n4...6");
		static DataIdentifier id_14Q = new DataIdentifier(345, "14Q", "Beginning Secondary Quantity", null);
		static DataIdentifier id_15Q = new DataIdentifier(346, "15Q", "Ending Secondary Quantity", null);
		static DataIdentifier id_16Q = new DataIdentifier(347, "16Q", "Number of pieces in Van", null);
		static DataIdentifier id_17Q = new DataIdentifier(348, "17Q", "Number of shipments in van", null);
		static DataIdentifier id_18Q = new DataIdentifier(349, "18Q", "Cube expressed in cubic meters or cubic feet feet followed by the ANSI X12.3 data element number 355 unit of measure code (CR or CF)", null);
		static DataIdentifier id_19Q = new DataIdentifier(350, "19Q", "Width expressed in linear meters or linear", null);
		static DataIdentifier id_20Q = new DataIdentifier(351, "20Q", "Height expressed in linear meters or linear feet feet followed by the ANSI X12.3 data element number 355 unit of measure code (LC or LF)", null);
		static DataIdentifier id_21Q = new DataIdentifier(352, "21Q", "Length expressed in linear meters or linear feet followed by the ANSI X12.3 data element number 355 unit of measure code (LC or LF)", null);
		static DataIdentifier id_22Q = new DataIdentifier(353, "22Q", "Net weight of shipment expressed in pounds or kilograms followed by the ANSI X12.3 data element number 355 unit of measure (LB or KG)", null);
		static DataIdentifier id_23Q = new DataIdentifier(354, "23Q", "Van length expressed in linear meters or linear feet feet followed by the ANSI X12.3 data element number 355 unit of measure (LC or LF)", null);
		static DataIdentifier id_24Q = new DataIdentifier(355, "24Q", "Inside cube of a van expressed in cubic meters or cubic feet followed by the ANSI X12.3 data element number 355 of unit measure code (CR or CF)", null);
		static DataIdentifier id_25Q = new DataIdentifier(356, "25Q", "Net explosive weight (a computed value of explosive equivalent expressed in pound of TNT)", null);
		static DataIdentifier id_1R = new DataIdentifier(357, "1R", "Return Authorization Code assigned by the Supplier", null);
		static DataIdentifier id_2R = new DataIdentifier(358, "2R", "Return Code assigned by the Customer", null);
		static DataIdentifier id_4R = new DataIdentifier(359, "4R", "US Department of Defense Identification Code", "an2+an4");
		static DataIdentifier id_1S = new DataIdentifier(360, "1S", "Additional code assigned by the Supplier to an entity for its lifetime", null);
		static DataIdentifier id_6S = new DataIdentifier(361, "6S", "Package Identification assigned by Supplier to master packaging containing like items over multiple customer orders", null);
		static DataIdentifier id_7S = new DataIdentifier(362, "7S", "Package Identification assigned by Supplier to master packaging containing unlike items over multiple customer orders", null);
		static DataIdentifier id_8S = new DataIdentifier(363, "8S", "Supplier ID or Unique Container ID in the data format as specified by the GS1 SSCC-18", "an2+n18");
		static DataIdentifier id_9S = new DataIdentifier(364, "9S", "Package Identification Generic (mutually defined)", null);
		static DataIdentifier id_10S = new DataIdentifier(365, "10S", "Machine or cell or tool ID code", null);
		static DataIdentifier id_11S = new DataIdentifier(366, "11S", "Fixed asset ID code", null);
		static DataIdentifier id_12S = new DataIdentifier(367, "12S", "Document Number (internally assigned or mutually defined)", null);
		static DataIdentifier id_13S = new DataIdentifier(368, "13S", "Container Security Seal", null);
		static DataIdentifier id_14S = new DataIdentifier(369, "14S", "4th Class Nonidentical parcel post manifesting", null);
		static DataIdentifier id_15S = new DataIdentifier(370, "15S", "Serial Number Assigned by the Vendor Entity that can only be used in conjunction with 13V", null);
		static DataIdentifier id_16S = new DataIdentifier(371, "16S", "Version Number such as a Software Version", null);
		static DataIdentifier id_17S = new DataIdentifier(372, "17S", "Combined 6 digit GS1 supplier identification and unique package identification assigned by the supplier", null);
		/// <summary>
		/// Three segments with inner and trailing spaces trimmed away give
		/// ^(\d|\w){3}(\d|\w){5}(\d|\w){0,20}$. After "18S", at least five word characters and at
		/// most 25 are needed.
		/// </summary>
		static DataIdentifier id_18S = new DataIdentifier(373, "18S", "CAGE Code and Serial Number unique within CAGE (\"dash\" and \"slash\" characters are allowed)", "an3+an5 + an...20 ");
		static DataIdentifier id_19S = new DataIdentifier(374, "19S", "Combined Dun and Bradstreet company identification of the supplier followed by a unique package identification assigned by the supplier, where the \"+\" sign is used as a delimiter between the data", null);
		static DataIdentifier id_23S = new DataIdentifier(375, "23S", "Media Access Control Address conforming with IEEE 802.11", "an3+an12");
		static DataIdentifier id_26S = new DataIdentifier(376, "26S", "Globally unique equipment identifier", "an3+an1...35");
		static DataIdentifier id_27S = new DataIdentifier(377, "27S", "Item number within batch", null);
		static DataIdentifier id_28S = new DataIdentifier(378, "28S", "Batch and item number", null);
		static DataIdentifier id_31S = new DataIdentifier(379, "31S", "Beginning Serial Number for serial numbers in sequence", null);
		static DataIdentifier id_32S = new DataIdentifier(380, "32S", "Ending Serial Number for serial numbers in sequence", null);
		static DataIdentifier id_50S = new DataIdentifier(381, "50S", "First Level (Supplier Assigned)", "an3+an...20");
		static DataIdentifier id_51S = new DataIdentifier(382, "51S", "Second Level (Supplier Assigned)", "an3+an...20");
		static DataIdentifier id_52S = new DataIdentifier(383, "52S", "Third Level (Supplier Assigned)", "an3+an...20");
		static DataIdentifier id_53S = new DataIdentifier(384, "53S", "Fourth Level (Supplier Assigned)", "an3+an...20");
		static DataIdentifier id_54S = new DataIdentifier(385, "54S", "Fifth Level (Supplier Assigned)", "an3+an...20");
		/// <summary>
		/// "n16...26" gives \d{16,26}, so after "96S" only a run of 16 to 26 digits passes.
		/// </summary>
		static DataIdentifier id_96S = new DataIdentifier(386, "96S", "EPC number", "an3+n16...26");
		static DataIdentifier id_3T = new DataIdentifier(387, "3T", "Exclusive Assignment (U.S. EPA vehicle identification for emissions testing)", null);
		static DataIdentifier id_20T = new DataIdentifier(388, "20T", "First Level (Customer Assigned)", null);
		static DataIdentifier id_21T = new DataIdentifier(389, "21T", "Second Level (Customer Assigned)", null);
		static DataIdentifier id_22T = new DataIdentifier(390, "22T", "Third Level (Customer Assigned)", null);
		static DataIdentifier id_23T = new DataIdentifier(391, "23T", "Fourth Level (Customer Assigned)", null);
		static DataIdentifier id_24T = new DataIdentifier(392, "24T", "Fifth Level (Customer Assigned)", null);
		static DataIdentifier id_26T = new DataIdentifier(393, "26T", "Concatenated batch identifier", null);
		static DataIdentifier id_27T = new DataIdentifier(394, "27T", "Batch number", null);
		static DataIdentifier id_30T = new DataIdentifier(395, "30T", "First Level (Supplier Assigned)", null);
		static DataIdentifier id_31T = new DataIdentifier(396, "31T", "Second Level (Supplier Assigned)", null);
		static DataIdentifier id_32T = new DataIdentifier(397, "32T", "Third Level (Supplier Assigned)", null);
		static DataIdentifier id_33T = new DataIdentifier(398, "33T", "Fourth Level (Supplier Assigned)", null);
		static DataIdentifier id_34T = new DataIdentifier(399, "34T", "Fifth Level (Supplier Assigned)", null);
		static DataIdentifier id_15U = new DataIdentifier(400, "15U", "Specification of supplementary postal service and associated process data", null);
		static DataIdentifier id_16U = new DataIdentifier(401, "16U", "Postal administration identification", null);
		static DataIdentifier id_18U = new DataIdentifier(402, "18U", "Concatenated qualified UPU location code", null);
		static DataIdentifier id_55U = new DataIdentifier(403, "55U", "OCR Data Locator", null);
		static DataIdentifier id_1V = new DataIdentifier(404, "1V", "Supplier Code assigned by Supplier", null);
		/// <summary>
		/// The trailing space is dropped when parsing, giving ^(\d|\w){2}\d{8}$, so exactly eight
		/// digits must follow "2V".
		/// </summary>
		static DataIdentifier id_2V = new DataIdentifier(405, "2V", "U.P.C. Company Prefix", "an2+n8 ");
		static DataIdentifier id_3V = new DataIdentifier(406, "3V", "GS1 Company Prefix", "an2+n9");
		static DataIdentifier id_4V = new DataIdentifier(407, "4V", "Carrier Identification Code assigned by an industry standard mutually defined by Supplier, Carrier and Customer", null);
		static DataIdentifier id_5V = new DataIdentifier(408, "5V", "Financial Institution Identification Code (mutually defined)", null);
		static DataIdentifier id_6V = new DataIdentifier(409, "6V", "Manufacturer's identification code (mutually defined)", null);
		static DataIdentifier id_7V = new DataIdentifier(410, "7V", "Code assigned to a party which has financial liability for an entity or group of entities (mutually defined)", null);
		static DataIdentifier id_8V = new DataIdentifier(411, "8V", "Customer code assigned by the customer", null);
		static DataIdentifier id_11V = new DataIdentifier(412, "11V", "Organization with budget responsibility  for an entity, process or procedure (internally assigned)", null);
		static DataIdentifier id_16V = new DataIdentifier(413, "16V", "VMRS Supplier ID", null);
		static DataIdentifier id_19V = new DataIdentifier(414, "19V", "Specification of a partys role(s) in a transaction", null);
		static DataIdentifier id_21V = new DataIdentifier(415, "21V", "Identification of a party to a transaction, as a sequence of 3 concatenated data elements:  IAC, followed by CIN, followed by the organizational sub-unit identification assigned by the CIN that is unique within\u00A0the CIN holder's domain.", "an3+an...35");
		static DataIdentifier id_2W = new DataIdentifier(416, "2W", "Operation Code or Work Code (internally assigned or mutually defined)", null);
		static DataIdentifier id_3W = new DataIdentifier(417, "3W", "Combined Work Order Number and Operation Sequence Number, using the \"+\" sign as a delimiter between the data", null);
		static DataIdentifier id_4W = new DataIdentifier(418, "4W", "Status Code (internally assigned or mutually defined)", null);
		static DataIdentifier id_5W = new DataIdentifier(419, "5W", "Work Unit Code", null);
		static DataIdentifier id_6W = new DataIdentifier(420, "6W", "Nomenclature (internally assigned or mutually defined)", null);
		static DataIdentifier id_10W = new DataIdentifier(421, "10W", "Form Control Number", null);
		static DataIdentifier id_11W = new DataIdentifier(422, "11W", "Quality Assurance Inspector - Last Name", null);
		static DataIdentifier id_12W = new DataIdentifier(423, "12W", "Telephone number of the person or activity completing the form", null);
		static DataIdentifier id_2Z = new DataIdentifier(424, "2Z", "Mutually Defined between Customer and Carrier", null);
		static DataIdentifier id_3Z = new DataIdentifier(425, "3Z", "Free Text", null);
		static DataIdentifier id_4Z = new DataIdentifier(426, "4Z", "Mutually Defined between Carrier and Trading Partner", null);
		static DataIdentifier id_10Z = new DataIdentifier(427, "10Z", "Structured Free Text (Header Data)", null);
		/// <summary>
		/// "an3...50" gives (\d|\w){3,50} after the "50P" prefix.
		/// </summary>
		static DataIdentifier id_50P = new DataIdentifier(428, "50P", "Manufacturer assigned item identifier using the \"+\" sign as a delimiter between data", "an3+an3...50");
		static DataIdentifier id_51P = new DataIdentifier(429, "51P", "Globally unique item identifier comprising the Identification of a party to a transaction", null);
		static DataIdentifier id_26Q = new DataIdentifier(430, "26Q", "Packaging Level specifying the hierarchical level of packaging in accordance with HIBC", null);
		static DataIdentifier id_34S = new DataIdentifier(431, "34S", "Serial number or Part number of End Item", null);
		static DataIdentifier id_35S = new DataIdentifier(432, "35S", "Bumper Number (Used in Unit DOD Move)", null);
		static DataIdentifier id_36S = new DataIdentifier(433, "36S", "Pallet Identifier (Used for loaded 463L air pallets)", null);
		/// <summary>
		/// Another "undefined" format: no regex, and IsValid accepts every non-null string.
		/// </summary>
		static DataIdentifier id_37S = new DataIdentifier(434, "37S", "Unique Item Identifier (UII) in the format (IAC)(CIN)(PN)(+)(PSN)", "an3+an...<undefined>");
		/// <summary>
		/// "n...7" gives \d{0,7}, so "5NC0" alone or followed by up to seven digits passes. The
		/// next entry uses the same format.
		/// </summary>
		static DataIdentifier id_5NC0 = new DataIdentifier(435, "5NC0", "Vehicle Miles", "an4+n...7");
		static DataIdentifier id_5NC1 = new DataIdentifier(436, "5NC1", "Vehicle Kilometers", "an4+n...7");
		/// <summary>
		/// "a1" gives [A-Za-z]{1}, so "Y" becomes "14BY" and passes, and "1" or "YY" fail.
		/// </summary>
		static DataIdentifier id_14B = new DataIdentifier(437, "14B", "Tag status. Y=Authorized/N=Unauthorized", "an3+a1");
		/// <summary>
		/// "an1...4" gives (\d|\w){1,4}, so one to four word characters must follow "15B".
		/// </summary>
		static DataIdentifier id_15B = new DataIdentifier(438, "15B", "Dangerous cargo class", "an3+an1...4");
		/// <summary>
		/// Last entry in the table: "an3+an4" requires exactly four word characters after "16B".
		/// </summary>
		static DataIdentifier id_16B = new DataIdentifier(439, "16B", "UN Code for Dangerous Goods", "an3+an4");
		#endregion





	}
}
