namespace Alnotor.RFID.PackedObjects {
	using System;
	using System.Collections.Generic;
	using Alnotor.RFID.ISO;

	/// <summary>
	/// An EncodeHelper singleton
	/// </summary>
	public class EncodeHelper {
		//
		// By convention the run list is encoded in reverse order
		//
		private const int MIN_PREFIX_RUN_LEN = 6;
		private const int MIN_PREFIX_RUN_ECONOMY_LEN = 8;
		private const int MAX_PREFIX_RUN_LEN = 20;

		private static EncodeHelper _instance;

		/// <summary>
		/// Gets the EncodeHelper instance from the singleton.
		/// </summary>
		public static EncodeHelper Instance {
			get {
				if ( _instance == null ) {
					_instance = new EncodeHelper();
				}

				return _instance;
			}
		}

		private EncodeHelper () { }

		/// <summary>
		/// Calculates the total bit length for the EBV value with an EBV length of 6.
		/// </summary>
		/// <param name="baseBitLength">The base bit length.</param>
		/// <returns></returns>
		public int RecalcTotalBitLenWithEBV6Length ( int baseBitLength ) {
			int topVal = baseBitLength;
			int maxOffset = 0;

			BitStream test;
			do {
				maxOffset += 6;
				test = new BitStream();

				int bytesCount = ( topVal + maxOffset ) / 8;
				if ( ( topVal + maxOffset ) % 8 > 0 ) {
					bytesCount++;
				}

				this.EncodeEBVValue ( test, bytesCount, 6 );
			} while ( test.Length > maxOffset );

			return topVal + maxOffset;
		}

		/// <summary>
		/// Returns a bit length for the numbers encoded in Elias Variable-length (ebv) format.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <param name="ebvLength">The number of bits to include in each chunk of the ebv encoding (excluding the continuation bit). Must be greater than one.</param>
		/// <returns>
		/// The bit length.
		/// </returns>
		public int GetEBVValueLength ( int value, int ebvLength ) {
			BitStream temp = new BitStream();
			this.EncodeEBVValue( temp, value, ebvLength );

			return temp.Length;
		}

		/// <summary>
		/// Returns a number decoded from Elias Variable-length (ebv) format.
		/// </summary>
		/// <param name="bs">The bits to read the number from.</param>
		/// <param name="ebvLength">The number of bits to include in each chunk of the ebv encoding (excluding the continuation bit). Must be greater than one.</param>
		/// <returns></returns>
		/// <exception cref="System.ArgumentException">EncodeEBVValue ebvLength should be greater then 1;ebvLength</exception>
		public long DecodeEBVValue ( BitStream bs, int ebvLength ) {
			if ( ebvLength <= 1 )
				throw new ArgumentException( "EncodeEBVValue ebvLength should be greater then 1", nameof(ebvLength) );

			long val = 0;

			bool exit = false;
			do {
				exit = !bs.Read();

				for ( int i = 0; i < ebvLength - 1; i++ ) {
					val <<= 1;
					if ( bs.Read() ) {
						val |= 1;
					}
				}

			} while ( !exit );

			return val;
		}

		/// <summary>
		/// Encodes the value using Elias Variable-length (ebv) encoding.
		/// </summary>
		/// <param name="bs">The destination BitStream.</param>
		/// <param name="value">The value to write.</param>
		/// <param name="ebvLength">The number of bits to include in each chunk of the ebv encoding (excluding the continuation bit). Must be greater than one.</param>
		/// <exception cref="System.ArgumentException">
		/// EncodeEBVValue ebvLength should be greater then 1;ebvLength
		/// or
		/// value ebvLength should be greater or equal to 0;value
		/// </exception>
		public void EncodeEBVValue ( BitStream bs, int value, int ebvLength ) {
			if ( ebvLength <= 1 )
				throw new ArgumentException( "EncodeEBVValue ebvLength should be greater then 1", nameof(ebvLength) );

			if ( value < 0 )
				throw new ArgumentException( "value ebvLength should be greater or equal to 0", nameof(value) );

			GetMinBitLengthForValue( value );

			List<bool> data = new List<bool>();

			for ( ; value != 0; value >>= 1 ) {
				data.Add( ( value & 1 ) != 0 );
			}

			if ( data.Count == 0 ) {
				data.Add( false );
			}

			int valSuffix = data.Count % ( ebvLength - 1 );
			if ( valSuffix > 0 ) {
				valSuffix = ( ebvLength - 1 ) - valSuffix;
			}

			for ( int i = 0; i < valSuffix; i++ ) {
				data.Add( false );
			}

			int bitCounter = data.Count - 1;
			while ( bitCounter >= 0 ) {
				bool cont = bitCounter < ebvLength - 1;
				bs.Write( !cont ? 1 : 0, 1 );
				for ( int i = 0; i < ebvLength - 1; i++ ) {
					bs.Write( data[bitCounter--] != false ? 1 : 0, 1 );
				}
			}
		}

		/// <summary>
		/// Decodes a number using Key10 encoding.
		/// </summary>
		/// <param name="auxLen">Length of the aux. If a value is above zero, fixed length encoding is assumed for decoding..</param>
		/// <param name="decimalPoint">The decimal point.</param>
		/// <param name="len">The length.</param>
		/// <param name="bs">The data source BitStream.</param>
		/// <returns></returns>
		public string DecodeK10NumericNode ( int auxLen, int decimalPoint, int len, BitStream bs ) {
			if ( auxLen > 0 ) {
				len = auxLen;
			}
			int bitCount = PackedObjectsKTable.bitsForNumBase10[len];
			long jumpNumber = (long) bs.Read( bitCount );

			string format = string.Format( "D{0}", len );
			string asciiNum = jumpNumber.ToString( format );
			if ( decimalPoint > 0 ) {
				asciiNum = asciiNum.Insert( asciiNum.Length - decimalPoint, "." );
			}

			return asciiNum;
		}

		/// <summary>
		/// Gets a minimum bit length required to encode take the value.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns></returns>
		/// <exception cref="System.ArgumentException">GetMinBitLengthForValue allows only non-negative numbers;value</exception>
		public int GetMinBitLengthForValue ( long value ) {
			if ( value < 0 )
				throw new ArgumentException( "GetMinBitLengthForValue allows only non-negative numbers", nameof(value) );

			int result = 0;

			if ( value == 0 ) {
				return 1;
			}

			for ( ; value != 0; value >>= 1 ) {
				result++;
			}

			return result;
		}

		/// <summary>
		/// Gets a minimum bit length required to represent numbers from 0 to value.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns></returns>
		public int GetMinBitLengthForRange ( int value ) {
			int valueDec = value - 1;
			int result = 0;

			for ( ; valueDec > 0; valueDec >>= 1 ) {
				result++;
			}

			return result;
		}

		/// <summary>
		/// Calculates the non-significant bits count at the end of the stream encoded using PackedObjects.
		/// </summary>
		/// <param name="bs">The bits stream.</param>
		/// <returns></returns>
		public int CalcNonSignificantBitCount ( BitStream bs ) {
			return this.CalcPadBitCountWithotTrailing8Zeros( bs ) + 8;
		}

		/// <summary>
		/// Calculates the pad bit count without trailing 8 zeros.
		/// </summary>
		/// <param name="bs">The bits stream.</param>
		/// <returns></returns>
		public int CalcPadBitCountWithotTrailing8Zeros ( BitStream bs ) {
			int readOffset = bs.ReadOffset;
			try {
				bs.ReadOffset = 8;
				var segLen = (int) this.DecodeEBVValue( bs, 6 );
				if ( !bs.Read() ) {
					return 0;
				}

				var result = 0;
				for ( int i = segLen * 8 - 1 + 8; i >= 0; i-- ) {
					result++;
					if ( bs[i] ) {
						break;
					}
				}

				return result;
			} finally {
				bs.ReadOffset = readOffset;
			}
		}

		/// <summary>
		/// Encodes the length using AUX method.
		/// </summary>
		/// <param name="bs">The destination BitStream.</param>
		/// <param name="len">The length to encode.</param>
		/// <param name="minlen">The minimum length.</param>
		/// <param name="maxlen">The maximum length.</param>
		public void AUXEncodeLength ( BitStream bs, int len, int minlen, int maxlen ) {
			int diff = maxlen - minlen;
			int l = len - minlen;
			if ( maxlen >= 1 && ( diff < 8 || diff > 44 ) ) {
				this._auxEncodeLengthLess8Greater44( bs, len, minlen, maxlen );
			} else if ( l >= 0 && l <= 14 ) {
				this._auxEncodeLength0_14( bs, l );
			} else if ( l >= 15 && l <= 29 ) {
				this._auxEncodeLength15_29( bs, l );
			} else if ( l >= 30 && l <= 44 ) {
				this._auxEncodeLength30_44( bs, l );
			} else {
				this._auxEncodeLengthGreater44( bs, l );
			}
		}

		/// <summary>
		/// Encodes an alpha-numeric sequence using Variable-length method.
		/// </summary>
		/// <param name="bs">The destination BitStream.</param>
		/// <param name="data">The data.</param>
		public void AlphaNumericVarLenEncode ( BitStream bs, string data ) {
			this._anVerfiyData( ref data );
			this._anWriteHeader( bs, data );
			this._anEncodeBinaryData( bs, data );
		}

		/// <summary>
		/// Encodes the numeric node using Key10 encoding.
		/// </summary>
		/// <param name="bs">The bits stream.</param>
		/// <param name="data">The data.</param>
		/// <param name="len">The length.</param>
		/// <param name="fixedLen">if set to <c>true</c> the source length is implied by the conditions field.</param>
		public void EncodeK10NumericNode ( BitStream bs, string data, int len, bool fixedLen ) {
			while ( true ) {
				int decimalPoint = data.IndexOf( "." );
				if ( decimalPoint < 0 ) {
					break;
				}

				data = data.Remove( decimalPoint, 1 );

				if ( !fixedLen )
					len--;
			}

			long intData = long.Parse( data );
			int bitCount = PackedObjectsKTable.bitsForNumBase10[len];

			bs.Write( intData, bitCount );
		}

		/// <summary>
		/// Decodes the length using AUX method.
		/// </summary>
		/// <param name="bs">The bits stream.</param>
		/// <param name="minlen">The minimum length.</param>
		/// <param name="maxlen">The maximum length.</param>
		/// <returns></returns>
		public int AUXDecodeLength ( BitStream bs, int minlen, int maxlen ) {
			int diff = maxlen - minlen;
			if ( maxlen >= 1 && ( diff < 8 || diff > 44 ) ) {
				return this._auxDecodeLengthLess8Greater44( bs, minlen, maxlen );
			}

			for ( int i = 0; i < 3; i++ ) {
				int intVal = (int) bs.Read( 4 );
				if ( intVal != 15 )
					return i * 15 + intVal + minlen;
			}

			return (int) bs.Read( 6 ) + 44 + minlen;
		}

		/// <summary>
		/// Decodes the alpha-numeric sequence encoding using Variable-length method.
		/// </summary>
		/// <param name="bs">The bits stream.</param>
		/// <returns></returns>
		public string AlphaNumericVarLenDecode ( BitStream bs ) {
			int base10CharCount = 0;
			this._anDecodeHeader( bs, out base10CharCount );

			int maxBitCountStepIndex = PackedObjectsKTable.bitsForNumBase10.Length - 1;
			string s = "";
			while ( base10CharCount > 0 ) {
				int charCount = Math.Min( base10CharCount, maxBitCountStepIndex );
				int bitCount = PackedObjectsKTable.bitsForNumBase10[charCount];

				BigInteger value = new BigInteger( 0 );
				for ( int i = 0; i < bitCount; i++ ) {
					value <<= 1;
					if ( bs.Read() ) {
						value |= 1;
					}
				}

				string s1 = value.ToString();
				while ( s1.Length < charCount ) {
					s1 = "0" + s1;
				}
				s = s + s1;
				base10CharCount -= charCount;
			}

			return s;
		}

		/// <summary>
		/// Encodes the length less 8, greater 44 using AUX method.
		/// </summary>
		/// <param name="bs">The bits stream.</param>
		/// <param name="len">The length.</param>
		/// <param name="minlen">The minimum length.</param>-
		/// <param name="maxlen">The maximum length.</param>
		private void _auxEncodeLengthLess8Greater44 ( BitStream bs, int len, int minlen, int maxlen ) {
			int diff = maxlen - minlen + 1;
			int bitCount = this.GetMinBitLengthForRange( diff );
			if ( bitCount <= 0 ) {
				return;
			}
			bs.Write( len - minlen, bitCount );
		}

		/// <summary>
		/// Encodes values from 0 to 14.
		/// </summary>
		/// <param name="bs">The bits stream.</param>
		/// <param name="value">The value.</param>
		private void _auxEncodeLength0_14 ( BitStream bs, int value ) => bs.Write( value, 4 );

		/// <summary>
		/// Encodes valued from 15 to 29.
		/// </summary>
		/// <param name="bs">The bits stream</param>
		/// <param name="value">The value.</param>
		private void _auxEncodeLength15_29 ( BitStream bs, int value ) {
			bs.Write( 0xF, 4 );
			bs.Write( value - 15, 4 );
		}

		/// <summary>
		/// Encodes values from 30 to 44.
		/// </summary>
		/// <param name="bs">The bits stream.</param>
		/// <param name="value">The value.</param>
		private void _auxEncodeLength30_44 ( BitStream bs, int value ) {
			bs.Write( 0xFF, 8 );
			bs.Write( value - 30, 4 );
		}

		/// <summary>
		/// Encodes values greater than 44.
		/// </summary>
		/// <param name="bs">The bits stream</param>
		/// <param name="value">The value.</param>
		private void _auxEncodeLengthGreater44 ( BitStream bs, int value ) {
			bs.Write( 0xFFF, 12 );
			bs.Write( value - 44, 6 );
		}

		/// <summary>
		/// Verifies the data for alpha-numeric encoding.
		/// </summary>
		/// <param name="data">The data.</param>
		/// <returns></returns>
		/// <exception cref="System.Exception">A/N data encoding in EANUCC is implemented only for numeric values.</exception>
		private void _anVerfiyData ( ref string data ) {
			int decimalPointsCount = 0;
			bool isNumeric = true;
			foreach ( char chr in data ) {
				if ( chr == '.' ) {
					decimalPointsCount++;
				} else if ( !char.IsDigit( chr ) ) {
					isNumeric = false;
					break;
				}
			}

			if ( !isNumeric || decimalPointsCount > 1 )
				throw new Exception( LR.Get( "A/N data encoding in EANUCC is implemented only for numeric values." ) );

			data = data.Replace( ".", String.Empty );
		}

		/// <summary>
		/// Writes the A/N section header.
		/// </summary>
		/// <param name="bs">The destination BitStream.</param>
		/// <param name="data">The data.</param>
		private void _anWriteHeader ( BitStream bs, string data ) {
			//base-30 letters encoding
			bs.Write( 0, 1 );
			//uses prefixes
			bs.Write( 0, 1 );

			int segCount = this.CalcSuffixRuns( data );
			bs.Write( segCount > 0 ? 1 : 0, 1 );

			//Numeric suffix runs
			this._anEncodeSuffixRuns( bs, data );

			//Case/Delimiter Pattern
			int patLen = this.CalcCharMapLen( data );
			for ( int i = 0; i < patLen; i++ ) {
				bs.Write( 0, 1 );
			}
		}

		/// <summary>
		/// Calculates the suffix runs count.
		/// </summary>
		/// <param name="data">The data.</param>
		/// <returns></returns>
		private int CalcSuffixRuns ( string data ) {
			int result = data.Length / MAX_PREFIX_RUN_LEN;
			if ( data.Length % MAX_PREFIX_RUN_LEN >= MIN_PREFIX_RUN_ECONOMY_LEN ) {
				result++;
			}

			return result;
		}

		/// <summary>
		/// Calculates the character map length.
		/// </summary>
		/// <param name="data">The data.</param>
		/// <returns></returns>
		private int CalcCharMapLen ( string data ) {
			var tail = data.Length % MAX_PREFIX_RUN_LEN;

			if ( tail < MIN_PREFIX_RUN_ECONOMY_LEN ) {
				return tail;
			} else {
				return tail % 2;
			}
		}

		/// <summary>
		/// Encodes the suffix runs.
		/// </summary>
		/// <param name="bs">The bits stream.</param>
		/// <param name="data">The data.</param>
		private void _anEncodeSuffixRuns ( BitStream bs, string data ) {
			List<string> runs = new List<string>();

			while ( data.Length >= MIN_PREFIX_RUN_ECONOMY_LEN ) {
				int take = Math.Min( MAX_PREFIX_RUN_LEN, data.Length );
				string run = data.Substring( 0, take );
				runs.Add( run );

				data = data.Substring( take );
			}

			for ( int i = runs.Count - 1; i >= 0; i-- ) {
				string run = runs[i];
				this._anEncodeRun( bs, run, i == 0 );
			}
		}

		/// <summary>
		/// Encodes the run.
		/// </summary>
		/// <param name="bs">The bits stream.</param>
		/// <param name="data">The data.</param>
		/// <param name="isLast">if set to <c>true</c> the run is the last one in the data.</param>
		/// <exception cref="System.Exception">Invalid length for Prefix Run in EANUCC</exception>
		private void _anEncodeRun ( BitStream bs, string data, bool isLast ) {
			if ( String.IsNullOrEmpty( data ) || data.Length < MIN_PREFIX_RUN_LEN || data.Length > MAX_PREFIX_RUN_LEN )
				throw new Exception( LR.Get( "Invalid length for Prefix Run in EANUCC" ) );

			bs.Write( isLast ? 1 : 0, 1 ); 

			//prefix?
			bs.Write( 0, 1 ); 

			//numeric?
			bs.Write( 0, 1 );

			int intVal = ( data.Length - MIN_PREFIX_RUN_LEN ) / 2;
			bs.Write( intVal, 3 );
		}

		/// <summary>
		/// Encodes the alpha-numeric data.
		/// </summary>
		/// <param name="bs">The bits stream.</param>
		/// <param name="data">The data.</param>
		private void _anEncodeBinaryData ( BitStream bs, string data ) {
			int charsCount = data.Length;

			while ( charsCount > 0 ) {
				int take = Math.Min( PackedObjectsKTable.bitsForNumBase10.Length - 1, charsCount );

				string s = data.Substring( 0, take );
				data = data.Substring( take );

				BigInteger value = new BigInteger( s, 10 ); //Base-10 char-str
				string s1 = value.ToRadixString( 2 ); //To Base-2 char-str
				int bitCount = PackedObjectsKTable.bitsForNumBase10[take]; //Needed bit count for take characters

				for ( int i = 0; i < bitCount - s1.Length; i++ ) {
					bs.Write( 0, 1 );
				}

				for ( int i = 0; i < s1.Length; i++ ) {
					bs.Write( s1[i] != '0' ? 1 : 0, 1 );
				}

				charsCount -= take;
			}
		}

		/// <summary>
		/// Decodes the length less 8, greater 44 using AUX method.
		/// </summary>
		/// <param name="bs">The bits stream.</param>
		/// <param name="minlen">The minimum length.</param>
		/// <param name="maxlen">The maximum length.</param>
		/// <returns></returns>
		private int _auxDecodeLengthLess8Greater44 ( BitStream bs, int minlen, int maxlen ) {
			int diff = maxlen - minlen + 1;
			int bitCount = this.GetMinBitLengthForRange( diff );
			if ( bitCount <= 0 ) {
				return minlen;
			}
			return (int) bs.Read( bitCount ) + minlen;
		}

		/// <summary>
		/// Decodes the A/N header.
		/// </summary>
		/// <param name="bs">The bits stream.</param>
		/// <param name="base10CharCount">The base 10 char count.</param>
		/// <exception cref="System.InvalidOperationException">
		/// The A/N section header supports only base-30 letter encoding
		/// or
		/// The A/N section header does not support prefixes
		/// or
		/// Error determining the length of the Binary-data sub-section of the A/N section in PackedObjects
		/// or
		/// The A/N section of PackedObject data cannot be decoded. It may have an unsupported format.
		/// </exception>
		private void _anDecodeHeader ( BitStream bs, out int base10CharCount ) {
			base10CharCount = 0;

			if ( bs.Read() )
				throw new InvalidOperationException( LR.Get( "The A/N section header supports only base-30 letter encoding" ) );
			if ( bs.Read() )
				throw new InvalidOperationException( LR.Get( "The A/N section header does not support prefixes" ) );

			if ( bs.Read() ) {
				List<int> suffixLengthList = new List<int>();
				this._anDecodeRunList( bs, suffixLengthList );

				foreach ( int segLen in suffixLengthList ) {
					base10CharCount = base10CharCount + segLen;
				}
			}

			int availableBitsCount = bs.Length - ( bs.ReadOffset ) - this.CalcNonSignificantBitCount( bs );
			bool lenFound = false;

			while ( true ) {
				int bitCount = this.CalcBitCountByK10( base10CharCount );
				if ( bitCount > availableBitsCount ) {
					throw new InvalidOperationException( LR.Get( "Error determining the length of the Binary-data sub-section of the A/N section in PackedObjects" ) );
				}
				if ( bitCount == availableBitsCount ) {
					lenFound = true;
					break;
				}

				bs.Read();
				base10CharCount++;
				availableBitsCount--;
			}

			if ( !lenFound )
				throw new InvalidOperationException( LR.Get( "The A/N section of PackedObject data cannot be decoded. It may have an unsupported format." ) );
		}

		/// <summary>
		/// Calculates the bit count by K10 encoding rules.
		/// </summary>
		/// <param name="charLen">The char length count.</param>
		/// <returns></returns>
		private int CalcBitCountByK10 ( int charLen ) {
			int result = 0;
			int maxBitCountStepIndex = PackedObjectsKTable.bitsForNumBase10.Length - 1;

			while ( charLen > 0 ) {
				int take = Math.Min( maxBitCountStepIndex, charLen );
				result += PackedObjectsKTable.bitsForNumBase10[take];
				charLen -= take;
			}

			return result;
		}

		/// <summary>
		/// Decodes the run of R&amp;D suffixes.
		/// </summary>
		/// <param name="bs">The bits stream.</param>
		/// <param name="suffixLengthList">The suffix length list.</param>
		private void _anDecodeRunList ( BitStream bs, List<int> suffixLengthList ) {
			bool isMore = false;
			int len = 0;

			do {
				isMore = this._anDecodeRun( bs, out len );
				suffixLengthList.Add( len );
			} while ( isMore );
		}

		/// <summary>
		/// Decodes a R&amp;D suffix run.
		/// </summary>
		/// <param name="bs">The bits stream.</param>
		/// <param name="len">The result length.</param>
		/// <returns>true if another run is encoded after the current one</returns>
		/// <exception cref="System.InvalidOperationException">The A/N section supports only base-10 suffixes</exception>
		private bool _anDecodeRun ( BitStream bs, out int len ) {
			len = 0;

			bool segExists = bs.Read();
			bool prefix = bs.Read();
			bool numeric = bs.Read();

			if ( prefix || numeric )
				throw new InvalidOperationException( LR.Get( "The A/N section supports only base-10 suffixes" ) );

			len = 2 * (int) bs.Read( 3 ) + 6;

			return !segExists;
		}
	}
}
