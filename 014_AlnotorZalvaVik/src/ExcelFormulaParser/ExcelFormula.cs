using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace ExcelFormulaParser
{
    /// <summary>
    /// Лексема формулы Excel
    /// </summary>
    public class ExcelFormulaToken
    {
        public ExcelFormulaToken(string value, ExcelFormulaTokenType type, ExcelFormulaTokenSubtype subtype)
        {
            Value = value;
            Type = type;
            Subtype = subtype;
        }

        public string Value { get; private set; }
        public ExcelFormulaTokenType Type { get; private set; }
        public ExcelFormulaTokenSubtype Subtype { get; private set; }
    }

    /// <summary>
    /// Разбор формулы Excel ("=SUM(A1:B2)*2") на лексемы: функции и скобки (Start/Stop), аргументы,
    /// операнды (Range, Number, Text, Logical, Error), операторы, пробелы
    /// </summary>
    public class ExcelFormula : IEnumerable<ExcelFormulaToken>
    {
        private readonly List<ExcelFormulaToken> tokens = new List<ExcelFormulaToken>();

        public ExcelFormula(string formula)
        {
            Parse(formula ?? "");
        }

        public IEnumerator<ExcelFormulaToken> GetEnumerator()
        {
            return tokens.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private void Parse(string formula)
        {
            int i = formula.StartsWith("=") ? 1 : 0;
            var current = new StringBuilder();
            var stack = new Stack<ExcelFormulaTokenType>();

            while (i < formula.Length)
            {
                char c = formula[i];
                if (c == '"')
                {
                    Flush(current);
                    var text = new StringBuilder();
                    i++;
                    while (i < formula.Length)
                    {
                        if (formula[i] == '"')
                        {
                            if (i + 1 < formula.Length && formula[i + 1] == '"')
                            {
                                text.Append('"');
                                i += 2;
                                continue;
                            }
                            break;
                        }
                        text.Append(formula[i++]);
                    }
                    i++;
                    Add(text.ToString(), ExcelFormulaTokenType.Operand, ExcelFormulaTokenSubtype.Text);
                    continue;
                }
                if (c == '\'' || c == '[' || c == '{')
                {
                    // имя листа в кавычках, смещение R1C1 в скобках, массив: целиком в текущую лексему
                    char end = c == '\'' ? '\'' : c == '[' ? ']' : '}';
                    int close = formula.IndexOf(end, i + 1);
                    if (close < 0)
                        close = formula.Length - 1;
                    current.Append(formula, i, close - i + 1);
                    i = close + 1;
                    continue;
                }
                if (c == '#' && current.Length == 0)
                {
                    int start = i++;
                    while (i < formula.Length && (char.IsLetterOrDigit(formula[i]) || formula[i] == '/' || formula[i] == '!' || formula[i] == '?'))
                        i++;
                    Add(formula.Substring(start, i - start), ExcelFormulaTokenType.Operand, ExcelFormulaTokenSubtype.Error);
                    continue;
                }
                if ((c == '+' || c == '-') && IsExponent(current))
                {
                    current.Append(c);
                    i++;
                    continue;
                }
                if (char.IsWhiteSpace(c))
                {
                    Flush(current);
                    int start = i;
                    while (i < formula.Length && char.IsWhiteSpace(formula[i]))
                        i++;
                    Add(formula.Substring(start, i - start), ExcelFormulaTokenType.Whitespace, ExcelFormulaTokenSubtype.Nothing);
                    continue;
                }
                switch (c)
                {
                    case '(':
                        if (current.Length > 0)
                        {
                            Add(current.ToString(), ExcelFormulaTokenType.Function, ExcelFormulaTokenSubtype.Start);
                            current.Length = 0;
                            stack.Push(ExcelFormulaTokenType.Function);
                        }
                        else
                        {
                            Add("", ExcelFormulaTokenType.Subexpression, ExcelFormulaTokenSubtype.Start);
                            stack.Push(ExcelFormulaTokenType.Subexpression);
                        }
                        break;
                    case ')':
                        Flush(current);
                        Add("", stack.Count > 0 ? stack.Pop() : ExcelFormulaTokenType.Subexpression, ExcelFormulaTokenSubtype.Stop);
                        break;
                    case ',':
                    case ';':
                        Flush(current);
                        if (stack.Count > 0 && stack.Peek() == ExcelFormulaTokenType.Function)
                            Add(c.ToString(), ExcelFormulaTokenType.Argument, ExcelFormulaTokenSubtype.Nothing);
                        else
                            Add(c.ToString(), ExcelFormulaTokenType.OperatorInfix, ExcelFormulaTokenSubtype.Union);
                        break;
                    case '+':
                    case '-':
                        Flush(current);
                        if (AfterOperand())
                            Add(c.ToString(), ExcelFormulaTokenType.OperatorInfix, ExcelFormulaTokenSubtype.Math);
                        else
                            Add(c.ToString(), ExcelFormulaTokenType.OperatorPrefix, ExcelFormulaTokenSubtype.Nothing);
                        break;
                    case '*':
                    case '/':
                    case '^':
                        Flush(current);
                        Add(c.ToString(), ExcelFormulaTokenType.OperatorInfix, ExcelFormulaTokenSubtype.Math);
                        break;
                    case '&':
                        Flush(current);
                        Add("&", ExcelFormulaTokenType.OperatorInfix, ExcelFormulaTokenSubtype.Concatenation);
                        break;
                    case '%':
                        Flush(current);
                        Add("%", ExcelFormulaTokenType.OperatorPostfix, ExcelFormulaTokenSubtype.Nothing);
                        break;
                    case '<':
                    case '>':
                    case '=':
                        Flush(current);
                        string op = c.ToString();
                        if (i + 1 < formula.Length && (formula[i + 1] == '=' || (c == '<' && formula[i + 1] == '>')))
                            op += formula[++i];
                        Add(op, ExcelFormulaTokenType.OperatorInfix, ExcelFormulaTokenSubtype.Logical);
                        break;
                    default:
                        current.Append(c);
                        break;
                }
                i++;
            }
            Flush(current);
        }

        private static bool IsExponent(StringBuilder current)
        {
            // 1.5E+3: знак после E числа
            if (current.Length < 2 || char.ToUpperInvariant(current[current.Length - 1]) != 'E')
                return false;
            double d;
            return double.TryParse(current.ToString(0, current.Length - 1), NumberStyles.Float, CultureInfo.InvariantCulture, out d);
        }

        private bool AfterOperand()
        {
            for (int k = tokens.Count - 1; k >= 0; k--)
            {
                ExcelFormulaToken t = tokens[k];
                if (t.Type == ExcelFormulaTokenType.Whitespace)
                    continue;
                return t.Type == ExcelFormulaTokenType.Operand || t.Subtype == ExcelFormulaTokenSubtype.Stop
                    || t.Type == ExcelFormulaTokenType.OperatorPostfix;
            }
            return false;
        }

        private void Flush(StringBuilder current)
        {
            if (current.Length == 0)
                return;
            string value = current.ToString();
            current.Length = 0;
            double d;
            if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                Add(value, ExcelFormulaTokenType.Operand, ExcelFormulaTokenSubtype.Number);
            else if (value.Equals("TRUE", StringComparison.OrdinalIgnoreCase) || value.Equals("FALSE", StringComparison.OrdinalIgnoreCase))
                Add(value, ExcelFormulaTokenType.Operand, ExcelFormulaTokenSubtype.Logical);
            else
                Add(value, ExcelFormulaTokenType.Operand, ExcelFormulaTokenSubtype.Range);
        }

        private void Add(string value, ExcelFormulaTokenType type, ExcelFormulaTokenSubtype subtype)
        {
            tokens.Add(new ExcelFormulaToken(value, type, subtype));
        }
    }
}
