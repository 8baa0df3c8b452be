namespace Alnotor.RFID.PackedObjects {
	using System;
	using System.Text;

	/// <summary>
	/// Big integer of the packed-object number runs, over System.Numerics.BigInteger,
	/// with the radix conversions the encoder needs.
	/// </summary>
	public struct BigInteger {
		private readonly System.Numerics.BigInteger value;

		private BigInteger ( System.Numerics.BigInteger value ) {
			this.value = value;
		}

		public BigInteger ( int value ) {
			this.value = value;
		}

		/// <summary>Parses digits of the radix (2..36).</summary>
		public BigInteger ( string digits, int radix ) {
			System.Numerics.BigInteger v = System.Numerics.BigInteger.Zero;
			foreach ( char c in digits ) {
				int d = Char.IsDigit( c ) ? c - '0' : Char.ToUpperInvariant( c ) - 'A' + 10;
				if ( d < 0 || d >= radix )
					throw new FormatException( digits );
				v = v * radix + d;
			}
			this.value = v;
		}

		public static implicit operator BigInteger ( int value ) => new BigInteger( value );

		public static BigInteger operator << ( BigInteger a, int shift ) => new BigInteger( a.value << shift );

		public static BigInteger operator | ( BigInteger a, BigInteger b ) => new BigInteger( a.value | b.value );

		public override string ToString () => this.value.ToString();

		/// <summary>Digits in the radix (2..36), "0" for zero.</summary>
		public string ToRadixString ( int radix ) {
			if ( this.value.IsZero )
				return "0";
			StringBuilder sb = new StringBuilder();
			System.Numerics.BigInteger v = this.value;
			while ( !v.IsZero ) {
				int d = (int)( v % radix );
				sb.Insert( 0, (char)( d < 10 ? '0' + d : 'A' + d - 10 ) );
				v /= radix;
			}
			return sb.ToString();
		}
	}
}
