/*
 * Keeps named values in a case-insensitive synchronized table, shared through a static instance,
 * and expands brace templates against it. ProcessTemplate finds each "{...}" and passes it to
 * FindTemplateValue. That method resolves the first dotted segment from the table (or
 * CurrentDate), walks the later segments through properties, parameterless methods or IExpandable
 * fields, and applies an optional ":format". Names containing arithmetic operators go first to
 * CalcValue, which substitutes each identifier's value and evaluates the text with MathParser.
 * SetTemplateValue and the code overload of FindTemplateValue write back along the same paths.
 */
namespace Alnotor.Data
{
	using System.Collections;
	using System.Globalization;
	using System.Text.RegularExpressions;
    using System;

	public class Session
	{
		public Session()
		{
		}
		
		/// <summary>
		/// Keys match ignoring case under the invariant culture, so "Doc" and "doc" are one entry;
		/// Hashtable.Synchronized serializes writes.
		/// </summary>
		private Hashtable sessionObjects = Hashtable.Synchronized(new Hashtable (StringComparer.InvariantCultureIgnoreCase));
		
		private static Session activeSession = new Session();
		
		public static Session ActiveSession
		{
			get
			{
                if (activeSession == null)
                    activeSession = new Session();
				return activeSession;
			}
		}
		
		public object this[string name]
		{
			get
			{
				return sessionObjects[name];
			}
			set
			{
				object oldval = sessionObjects[name];
				// Compares references, so storing the same instance again raises no ValueChanged.
				if (oldval != value)
				{
					sessionObjects[name] = value;
					if (ValueChanged != null)
						ValueChanged(this, EventArgs.Empty);
				}
			}
		}
		/// <summary>
		/// Same store as the indexer but without the comparison or the ValueChanged event.
		/// </summary>
		internal void SetWithoutEvent(string name, object value)
		{
			sessionObjects[name] = value;
		}
		
		/// <summary>
		/// Stores a named value (raises ValueChanged like the indexer).
		/// </summary>
		public void SetVariableValue(string name, object value)
		{
			this[name] = value;
		}

		/// <summary>
		/// Type of the document being converted.
		/// </summary>
		public Alnotor.Warehouse.DocumentType DocumentType { get; set; }
		
		public bool Contains(string name)
		{
			return sessionObjects.ContainsKey(name);
		}
		
		public event EventHandler ValueChanged;
		
		public void ClearSession()
		{
			sessionObjects.Clear();
			if (ValueChanged != null)
				ValueChanged(this, EventArgs.Empty);
		}
		
		public void Remove(string name)
		{		
			sessionObjects.Remove(name);
			if (ValueChanged != null)
				ValueChanged(this, EventArgs.Empty);
		}
		
		#region Process Template support
		
		/// <summary>
		/// Matches dotted runs of word characters such as "Doc.Total" or "2"; CalcValue takes
		/// identifiers from an expression with it.
		/// </summary>
		private static Regex regex = new Regex(@"(\w+\.)*\w+", RegexOptions.Singleline);
		
		public string ProcessTemplate(string template)
		{
			try
			{
				if (template == "")
					return "";
				int lastpos = 0;
				string results = template;
				// Positions come from the unchanged template, so replacing into results never
				// shifts them; each Replace changes every copy of a placeholder, so "{Sum} and
				// {Sum}" is fully filled on the first pass.
				while(lastpos < template.Length)
				{
					int start = template.IndexOf('{', lastpos);
					if (start == -1)
						break;
					int end = template.IndexOf('}', start);
					if (end == -1)
						break;

					int tlen = end - start + 1;
					if (tlen <= 0)
					{
						lastpos = start;
						continue;
					}
					string strpattern = template.Substring(start, tlen);
					object objvalue = FindTemplateValue(strpattern);
					string value;
					if (objvalue != null)
					{
						// Dates print as day/month/year whatever the culture; a null value becomes
						// empty text.
						if (objvalue is DateTime)
							value = ((DateTime)objvalue).ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
						else
							value = objvalue.ToString();
					}
					else
						value = "";
					results = results.Replace(strpattern, value);
					lastpos = end + 1;
				}
				return results;
			}
			catch (Exception)
			{
				// Any exception returns the LR.Get text instead of propagating.
				return LR.Get("ошибка обработки шаблона");
			}
		}
		
		public object CalcValue(string s)
		{
			string valuename;
			string format;
			// Text after the first colon is the format, e.g. "Price*Qty:(0:F2)".
			int fmtpos = s.IndexOf(":");
			if (fmtpos == -1)
			{
				valuename = s;
				format = "";
			}
			else
			{
				format = s.Substring(fmtpos+1);
				valuename = s.Substring(0, fmtpos);
			}
			
			// Spaces are removed first, so "A + B" is matched as "A+B".
			valuename = valuename.Replace(" ", "");
			string pattern = valuename.Clone() as string;
			bool somefound = false;
			
			for(Match m = regex.Match(valuename); m.Success; m = m.NextMatch())
			{
				// Tokens not starting with a letter, such as numbers, are skipped.
				if (m.Value.Length <= 0 || !Char.IsLetter(m.Value[0]))
					continue;
				
				// Each identifier is resolved as a one-name template, so dotted paths work inside
				// expressions.
				object value = FindTemplateValue("{"+m.Value+"}");
				if (value != null && !"".Equals(value))
				{
					if (value is DateTime)
					{
						// DateTime.MinValue counts as an unset date and does not mark a value as
						// found.
						if ((DateTime)value != DateTime.MinValue)
							somefound = true;
					}
					else
						somefound = true;
				}
				else
				{
					 // A missing or empty name counts as 0: with only A = 5 set, "A+B" becomes
					 // "5+0".
					 value = 0;
				}
				
				string repstr;
				// Invariant culture keeps a dot as the decimal separator in the text handed to the
				// parser.
				if (value is double)
					repstr = ((double)value).ToString(CultureInfo.InvariantCulture);
				else if (value is DateTime)
					repstr = ((DateTime)value).ToString("dd.MM.yyyy", CultureInfo.InvariantCulture);
				else
					repstr = value.ToString();
				// The lookarounds replace whole tokens only, so replacing "A" leaves "AB" and
				// "X.A" alone; the delegate inserts repstr literally, so "$" in a value is not a
				// substitution.
				pattern = Regex.Replace(pattern, @"(?<![\w.])" + Regex.Escape(m.Value) + @"(?![\w.])", delegate(Match r) { return repstr; });
			}
			// When every name was missing or empty, "" is returned rather than a computed 0.
			if (!somefound)
				return "";// nothing found
			
			double result = 0;
			try
			{
				MathParser.Parser parser = new MathParser.Parser(MathParser.Mode.DEG);
				if (parser.Evaluate(pattern))
				{
					result = parser.Result;
				}
				else
				{
					// An unparsable expression returns the substituted text; FindTemplateValue
					// reads a string result as "not computed".
					return pattern;
				}
				if (format != string.Empty && format != null)
				{
					return Format(result, format);
				}
				else
					return result;
			}
			catch (Exception)
			{
				return null;
			}
		}
		
		/// <summary>
		/// Parentheses stand for braces, so "(0:F2)" becomes "{0:F2}" and 3.14159 gives "3.14"; a
		/// format without a placeholder returns its own text.
		/// </summary>
		public static string Format(object obj, string format)
		{
			if (obj == null)
				return "";

			format = format.Replace("(", "{");
			format = format.Replace(")", "}");
			try
			{
				return String.Format(format, obj);
			}
			catch
			{
				return LR.Get("ошибка форматирования");
			}
		}
		
		/// <summary>
		/// Evaluates a template. With code set, the text is an expression without braces and may be an
		/// assignment "Path.To.Field = expression": the right side is evaluated and stored at the path.
		/// </summary>
		public object FindTemplateValue(string name, bool code)
		{
			if (!code || name == null)
				return FindTemplateValue(name);
			string text = name.Trim();
			if (text.StartsWith("{") && text.EndsWith("}"))
				text = text.Substring(1, text.Length - 2).Trim();
			int eq = text.IndexOf('=');
			// An "=" after the first character with no "==" marks an assignment: "Doc.Total =
			// Price*Qty" evaluates "{Price*Qty}" and stores the result at Doc.Total.
			if (eq > 0 && text.IndexOf("==", StringComparison.Ordinal) < 0)
			{
				object value = FindTemplateValue("{" + text.Substring(eq + 1).Trim() + "}");
				SetTemplateValue(text.Substring(0, eq).Trim(), value);
				return value;
			}
			return FindTemplateValue("{" + text + "}");
		}

		/// <summary>
		/// Stores a value at a template path ("{Document.Name}" or "Item.Field"): a public property of
		/// the object the path leads to, else its IExpandable field; a one-part path names a session value.
		/// </summary>
		public void SetTemplateValue(string template, object value)
		{
			// Accepts the path with or without braces.
			string path = template.Trim().TrimStart('{').TrimEnd('}').Trim();
			int dot = path.LastIndexOf('.');
			if (dot < 0)
			{
				// A one-part path goes through the indexer, so ValueChanged can fire.
				this[path] = value;
				return;
			}
			// The owner is everything before the last dot; if it resolves to null, the write is
			// dropped.
			object target = FindTemplateValue("{" + path.Substring(0, dot) + "}");
			string member = path.Substring(dot + 1);
			if (target == null)
				return;
			System.Reflection.PropertyInfo pinfo = target.GetType().GetProperty(member);
			if (pinfo != null && pinfo.CanWrite)
			{
				// Nullable properties take their underlying type; an IConvertible value such as
				// the string "12.5" is converted into a double property as 12.5.
				Type type = Nullable.GetUnderlyingType(pinfo.PropertyType) ?? pinfo.PropertyType;
				if (value != null && !type.IsInstanceOfType(value) && value is IConvertible)
					value = Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
				pinfo.SetValue(target, value, null);
			}
			else if (target is Warehouse.Expandable)
			{
				(target as Warehouse.Expandable).SetField(member, value);
			}
		}

		/// <summary>
		/// A public property of the object, else its IExpandable field.
		/// </summary>
		public object GetPropertyValue(object obj, string name)
		{
			if (obj == null)
				return null;
			System.Reflection.PropertyInfo pinfo = obj.GetType().GetProperty(name);
			if (pinfo != null)
				return pinfo.GetValue(obj, null);
			if (obj is Warehouse.IExpandable)
				return (obj as Warehouse.IExpandable).GetField(name);
			return null;
		}

		public object FindTemplateValue(string name)
		{      
			if (name == null || name == String.Empty)
				return null;
			try
			{
				name = name.Trim();
				object result = null;
					
				// Text without a leading brace is a literal and comes back unchanged.
				if (!name.StartsWith("{"))
					return name;
				
				if (name == "{null}")
					return null;
				if (name == "{empty}")
					return "";

				if (name[0] == '{' && name[name.Length - 1] == '}')
				{
					name = name.Substring(1, name.Length - 2);
				}
				
				string format = "";
				int fmtpos = name.IndexOf(":");
				string valuename = name;


				// A colon at position 0 is not taken as a format separator.
				if (fmtpos > 0)
				{
					format = name.Substring(fmtpos+1);
					valuename = name.Substring(0, fmtpos);
				}
				
				
				// Any operator character routes to CalcValue first; a null or text result falls
				// back to path lookup, so a name like "Due-Date" can still resolve.
				if (valuename.IndexOfAny(new char[] {'+', '-', '/', '*', '^'}) >= 0)
				{
					result = CalcValue(valuename);
					// A null or text result means the expression could
					// not be computed. The name is then resolved as a path.
					if (result != null && !(result is string))
					{
						if (result is Decimal)
							result = Convert.ToDouble(result);
						return format != string.Empty ? Format(result, format) : result;
					}

					result = null;// не смогли вычислить, считаем это объектом/свойством
				}
				
				name = valuename;
				
				string[] names = name.Split(new char[] {'.'});
				
				if (names.Length == 0)
					return null;
					
				// "{CurrentDate.Year}" walks from DateTime.Now instead of the table.
				if (names[0] == "CurrentDate")
				{
					result = DateTime.Now;
				}
				else
				{
					result = sessionObjects[names[0]];
				}
				
				// A single name returns the stored value, or null if absent, formatted when a
				// format is given.
				if (names.Length == 1)
				{
					if (format != string.Empty && format != null)
						return Format(result, format);
					else
						return result;
				}
				
				if (result == null)
					return null;
				// "Order.Customer.Name" reads "Order" from the table, then the Customer and Name
				// properties; a "()" segment calls a public parameterless method; any unresolved
				// segment or exception yields null.
				for(int i = 1; i < names.Length; i++)
				{
					try
					{
						System.Reflection.MethodInfo minfo;
						if (names[i].EndsWith("()"))
						{
							minfo = result.GetType().GetMethod(names[i].Substring(0, names[i].Length-2), new Type[] {});
							if (minfo != null)
							{
								result = minfo.Invoke(result, null);
								continue;
							}
							return null;
						}
						System.Reflection.PropertyInfo pinfo = result.GetType().GetProperty(names[i]);
						if (pinfo != null)
						{
							result = pinfo.GetValue(result, null);
						}
						else
						{
							if (result is Warehouse.IExpandable)
							{
								result = (result as Warehouse.IExpandable).GetField(names[i]);
								continue;
							}
							return null;
						}
					}
					catch (Exception)
					{
						return null;
					}
				}
				if (format != string.Empty && format != null)
					return Format(result, format);
				else
					return result;
			}
			catch (Exception)
			{
				// An outer exception returns the LR.Get text followed by the name.
				return LR.Get("ошибка - ") + name;
			}
		}
		#endregion
	}
}
