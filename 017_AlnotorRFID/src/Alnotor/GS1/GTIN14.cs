namespace Alnotor.GS1
{
	/// <summary>
	/// GS1 trade item numbers.
	/// </summary>
	public static class GTIN14
	{
		/// <summary>
		/// GS1 mod-10 check digit of the digits given (without their check digit):
		/// from the right, digits are weighted 3, 1, 3, ...
		/// </summary>
		public static char GetCheckSum(string digits)
		{
			int sum = 0;
			bool three = true;
			for (int i = digits.Length - 1; i >= 0; i--)
			{
				int d = digits[i] - '0';
				sum += three ? d * 3 : d;
				three = !three;
			}
			return (char)('0' + (10 - sum % 10) % 10);
		}
	}
}
