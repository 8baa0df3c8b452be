using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace Alnotor.Warehouse
{
    /// <summary>
    /// Сессия выполнения операции: переменные по имени и вычисление выражений над ними
    /// </summary>
    public class ActionSession
    {
        private readonly Dictionary<string, object> variables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private readonly ActionSession parent;

        /// <summary>
        /// Сессия, в которой сейчас выполняется операция (или пустая)
        /// </summary>
        public static ActionSession ActiveSession { get; set; } = new ActionSession();

        public ActionSession()
        {
        }

        public ActionSession(Document doc, DocumentType docType)
        {
            this["Document"] = doc;
            this["DocumentType"] = docType;
        }

        protected ActionSession(ActionSession parent)
        {
            this.parent = parent;
        }

        public object this[string name]
        {
            get { return GetVariableValue(name); }
            set { SetVariableValue(name, value); }
        }

        public bool Contains(string name)
        {
            return variables.ContainsKey(name) || (parent != null && parent.Contains(name));
        }

        public object GetVariableValue(string name)
        {
            object value;
            if (variables.TryGetValue(name, out value))
            {
                return value;
            }
            return parent != null ? parent.GetVariableValue(name) : null;
        }

        public virtual void SetVariableValue(string name, object value)
        {
            variables[name] = value;
        }

        /// <summary>
        /// Вычисляет выражение: литералы, переменные сессии с доступом к полям через точку,
        /// сравнения, and/or/not, +, скобки
        /// </summary>
        public object EvaluateExpression(string expression)
        {
            var evaluator = new Evaluator(this, expression);
            object result = evaluator.ParseOr();
            if (evaluator.Peek() != null)
            {
                throw new FormatException("Лишний текст в выражении: " + expression);
            }
            return result;
        }

        private class Evaluator
        {
            private readonly ActionSession session;
            private readonly List<string> tokens = new List<string>();
            private int index;

            public Evaluator(ActionSession session, string text)
            {
                this.session = session;
                int i = 0;
                while (i < text.Length)
                {
                    char c = text[i];
                    if (char.IsWhiteSpace(c)) { i++; continue; }
                    int start = i;
                    if (c == '"' || c == '\'')
                    {
                        i = text.IndexOf(c, i + 1);
                        if (i < 0) throw new FormatException("Незакрытая строка в выражении: " + text);
                        i++;
                    }
                    else if (char.IsLetterOrDigit(c) || c == '_')
                    {
                        while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_' || text[i] == '.')) i++;
                    }
                    else if (i + 1 < text.Length && (text.Substring(i, 2) == "<>" || text.Substring(i, 2) == "<=" || text.Substring(i, 2) == ">="
                        || text.Substring(i, 2) == "==" || text.Substring(i, 2) == "!=" || text.Substring(i, 2) == "&&" || text.Substring(i, 2) == "||"))
                    {
                        i += 2;
                    }
                    else
                    {
                        i++;
                    }
                    tokens.Add(text.Substring(start, i - start));
                }
            }

            public string Peek()
            {
                return index < tokens.Count ? tokens[index] : null;
            }

            private bool Accept(params string[] options)
            {
                string token = Peek();
                foreach (string option in options)
                {
                    if (string.Equals(token, option, StringComparison.OrdinalIgnoreCase))
                    {
                        index++;
                        return true;
                    }
                }
                return false;
            }

            public object ParseOr()
            {
                object left = ParseAnd();
                while (Accept("or", "||"))
                {
                    object right = ParseAnd();
                    left = ToBool(left) || ToBool(right);
                }
                return left;
            }

            private object ParseAnd()
            {
                object left = ParseCompare();
                while (Accept("and", "&&"))
                {
                    object right = ParseCompare();
                    left = ToBool(left) && ToBool(right);
                }
                return left;
            }

            private object ParseCompare()
            {
                object left = ParseSum();
                string op = Peek();
                if (Accept("=", "==", "<>", "!=", "<", ">", "<=", ">="))
                {
                    int cmp = Compare(left, ParseSum());
                    switch (op)
                    {
                        case "=": case "==": return cmp == 0;
                        case "<>": case "!=": return cmp != 0;
                        case "<": return cmp < 0;
                        case ">": return cmp > 0;
                        case "<=": return cmp <= 0;
                        default: return cmp >= 0;
                    }
                }
                return left;
            }

            private object ParseSum()
            {
                object left = ParseUnary();
                string op;
                while ((op = Peek()) == "+" || op == "-")
                {
                    index++;
                    object right = ParseUnary();
                    if (op == "+" && (left is string || right is string))
                    {
                        left = Convert.ToString(left, CultureInfo.InvariantCulture) + Convert.ToString(right, CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        decimal a = Convert.ToDecimal(left, CultureInfo.InvariantCulture), b = Convert.ToDecimal(right, CultureInfo.InvariantCulture);
                        left = op == "+" ? a + b : a - b;
                    }
                }
                return left;
            }

            private object ParseUnary()
            {
                if (Accept("not", "!"))
                {
                    return !ToBool(ParseUnary());
                }
                if (Accept("("))
                {
                    object value = ParseOr();
                    if (!Accept(")")) throw new FormatException("Ожидается ')'");
                    return value;
                }
                string token = Peek();
                if (token == null) throw new FormatException("Неожиданный конец выражения");
                index++;
                if (token[0] == '"' || token[0] == '\'') return token.Substring(1, token.Length - 2);
                if (char.IsDigit(token[0])) return decimal.Parse(token, CultureInfo.InvariantCulture);
                if (string.Equals(token, "true", StringComparison.OrdinalIgnoreCase)) return true;
                if (string.Equals(token, "false", StringComparison.OrdinalIgnoreCase)) return false;
                if (string.Equals(token, "null", StringComparison.OrdinalIgnoreCase)) return null;
                if (!char.IsLetter(token[0]) && token[0] != '_') throw new FormatException("Неожиданный символ '" + token + "'");

                string[] path = token.Split('.');
                if (!session.Contains(path[0])) throw new FormatException("Неизвестная переменная '" + path[0] + "'");
                object current = session.GetVariableValue(path[0]);
                for (int i = 1; i < path.Length && current != null; i++)
                {
                    var expandable = current as IExpandable;
                    if (expandable != null && expandable.Contains(path[i]))
                    {
                        current = expandable.GetField(path[i]);
                        continue;
                    }
                    PropertyInfo property = current.GetType().GetProperty(path[i], BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                    if (property == null) throw new FormatException("У '" + path[i - 1] + "' нет поля '" + path[i] + "'");
                    current = property.GetValue(current, null);
                }
                return current;
            }

            private static bool ToBool(object value)
            {
                return value != null && Convert.ToBoolean(value, CultureInfo.InvariantCulture);
            }

            private static int Compare(object a, object b)
            {
                if (a == null || b == null) return a == null && b == null ? 0 : (a == null ? -1 : 1);
                if (a is string || b is string || a is bool || b is bool)
                {
                    return string.Compare(Convert.ToString(a, CultureInfo.InvariantCulture), Convert.ToString(b, CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase);
                }
                return Convert.ToDecimal(a, CultureInfo.InvariantCulture).CompareTo(Convert.ToDecimal(b, CultureInfo.InvariantCulture));
            }
        }
    }

    /// <summary>
    /// Временная сессия поверх другой: свои переменные (keys) закрывают переменные родительской
    /// </summary>
    public class ActionSessionTemp : ActionSession
    {
        public ActionSessionTemp(ActionSession parent, string[] keys)
            : base(parent)
        {
            foreach (string key in keys)
            {
                SetVariableValue(key, null);
            }
        }
    }

    public static class SessionHelper
    {
        public static object EvaluateExpression(string expression, ActionSession session)
        {
            return (session ?? ActionSession.ActiveSession).EvaluateExpression(expression);
        }
    }
}
