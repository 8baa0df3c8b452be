/*
 * Two-digit supplement whose check value selects the parity pattern for its digits.
 */
namespace Alnotor.Printing.Labels
{
    public class XRUPCSupplemental2Generator : XRUPCSupplementalNGeneratorBase
    {
        private static string[] parityString =
            {
                "00",
                "0a",
                "a0",
                "aa"
            };

        protected override int CalcCheckDigit(string text)
        {
            // Takes the two-digit number mod 4, giving an index from 0 to 3 into parityString.
            // Example: "37" gives 37 % 4 = 1, which selects "0a".
            return (Char2Int(text[0]) * 10 + Char2Int(text[1])) % 4;
        }

        protected override int GetMaxCharsCount()
        {
            return 2;
        }

        protected override string GetParityString(int checkDigit)
        {
            return parityString[checkDigit];
        }
    }
}
