namespace Alnotor.Printing.Labels
{
    public class XRUPCSupplemental5Generator : XRUPCSupplementalNGeneratorBase
    {
        private static string[] parityString =
            {
                "aa000",
                "a0a00",
                "a00a0",
                "a000a",
                "0aa00",
                "00aa0",
                "000aa",
                "0a0a0",
                "0a00a",
                "00a0a"
            };

        protected override int CalcCheckDigit(string text)
        {
            // Weights 3 and 9 on the odd and even positions, last digit of the sum.
            int odd = Char2Int(text[0]) + Char2Int(text[2]) + Char2Int(text[4]);
            int even = Char2Int(text[1]) + Char2Int(text[3]);
            return (odd * 3 + even * 9) % 10;
        }

        protected override int GetMaxCharsCount()
        {
            return 5;
        }

        protected override string GetParityString(int checkDigit)
        {
            return parityString[checkDigit];
        }
    }
}
