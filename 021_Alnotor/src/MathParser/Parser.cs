using System;
using System.Globalization;

namespace MathParser
{
    /// <summary>
    /// Вычисляет арифметическое выражение: числа, + - * / ^, скобки, функции
    /// (sin, cos, tan, sqrt, abs, ln, log, exp), константы pi и e. Углы - в единицах Mode.
    /// </summary>
    public class Parser
    {
        private readonly Mode mode;
        private string text;
        private int pos;

        public Parser(Mode mode)
        {
            this.mode = mode;
        }

        /// <summary>
        /// Результат последнего вычисления
        /// </summary>
        public double Result { get; private set; }

        /// <summary>
        /// Вычисляет выражение; false, если выражение не разобрано
        /// </summary>
        public bool Evaluate(string expression)
        {
            if (string.IsNullOrEmpty(expression))
                return false;
            text = expression.Replace(" ", "");
            pos = 0;
            try
            {
                double value = ParseSum();
                if (pos != text.Length)
                    return false;
                Result = value;
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        private double ParseSum()
        {
            double value = ParseProduct();
            while (pos < text.Length && (text[pos] == '+' || text[pos] == '-'))
            {
                char op = text[pos++];
                double right = ParseProduct();
                value = op == '+' ? value + right : value - right;
            }
            return value;
        }

        private double ParseProduct()
        {
            double value = ParsePower();
            while (pos < text.Length && (text[pos] == '*' || text[pos] == '/'))
            {
                char op = text[pos++];
                double right = ParsePower();
                value = op == '*' ? value * right : value / right;
            }
            return value;
        }

        private double ParsePower()
        {
            double value = ParseUnary();
            if (pos < text.Length && text[pos] == '^')
            {
                pos++;
                value = System.Math.Pow(value, ParsePower());
            }
            return value;
        }

        private double ParseUnary()
        {
            if (pos < text.Length && (text[pos] == '-' || text[pos] == '+'))
            {
                char op = text[pos++];
                double value = ParseUnary();
                return op == '-' ? -value : value;
            }
            return ParseAtom();
        }

        private double ParseAtom()
        {
            if (pos >= text.Length)
                throw new FormatException();
            if (text[pos] == '(')
            {
                pos++;
                double value = ParseSum();
                Expect(')');
                return value;
            }
            int start = pos;
            if (char.IsDigit(text[pos]) || text[pos] == '.')
            {
                while (pos < text.Length && (char.IsDigit(text[pos]) || text[pos] == '.'))
                    pos++;
                if (pos < text.Length && (text[pos] == 'e' || text[pos] == 'E')
                    && pos + 1 < text.Length && (char.IsDigit(text[pos + 1]) || text[pos + 1] == '-' || text[pos + 1] == '+'))
                {
                    pos += 2;
                    while (pos < text.Length && char.IsDigit(text[pos]))
                        pos++;
                }
                return double.Parse(text.Substring(start, pos - start), NumberStyles.Float, CultureInfo.InvariantCulture);
            }
            while (pos < text.Length && char.IsLetter(text[pos]))
                pos++;
            string name = text.Substring(start, pos - start).ToLowerInvariant();
            if (name == "pi")
                return System.Math.PI;
            if (name == "e")
                return System.Math.E;
            Expect('(');
            double arg = ParseSum();
            Expect(')');
            switch (name)
            {
                case "sin": return System.Math.Sin(ToRadians(arg));
                case "cos": return System.Math.Cos(ToRadians(arg));
                case "tan": return System.Math.Tan(ToRadians(arg));
                case "sqrt": return System.Math.Sqrt(arg);
                case "abs": return System.Math.Abs(arg);
                case "ln": return System.Math.Log(arg);
                case "log": return System.Math.Log10(arg);
                case "exp": return System.Math.Exp(arg);
            }
            throw new FormatException();
        }

        private double ToRadians(double angle)
        {
            if (mode == Mode.DEG)
                return angle * System.Math.PI / 180;
            if (mode == Mode.GRAD)
                return angle * System.Math.PI / 200;
            return angle;
        }

        private void Expect(char c)
        {
            if (pos >= text.Length || text[pos] != c)
                throw new FormatException();
            pos++;
        }
    }
}
