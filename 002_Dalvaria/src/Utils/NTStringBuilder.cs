using System.Text;

namespace Dalvaria.Utils {
	
	/// <summary>
	/// A "non-trashing" StringBuilder: numbers are written digit by digit, so changing text makes no garbage.
	/// </summary>
	public class NTStringBuilder {
		
		public StringBuilder StringBuilder { get; private set; }
		
		public NTStringBuilder( int capacity ) {
			StringBuilder = new StringBuilder( capacity );
		}
		
		public void Clear() {
			StringBuilder.Length = 0;
		}
		
		public void Append( string str ) {
			StringBuilder.Append( str );
		}
		
		public void AppendNumber( int number ) {
			AppendNumber( number, 1 );
		}
		
		/// <summary>
		/// Appends the number with at least minDigits digits, padded with zeros.
		/// </summary>
		public void AppendNumber( int number, int minDigits ) {
			// Widened to long so that negating int.MinValue cannot overflow.
			long n = number;
			if( n < 0 ) {
				StringBuilder.Append( '-' );
				n = -n;
			}
			
			// div becomes the place value of the leading digit. E.g. 42 with minDigits 4 gives div
			// 1000 and "0042"; -5 with minDigits 3 gives "-005".
			long div = 1;
			int digits = 1;
			while( div * 10 <= n || digits < minDigits ) {
				div *= 10;
				digits++;
			}
			
			for( ; div > 0; div /= 10 )
				StringBuilder.Append( (char)( '0' + n / div % 10 ) );
		}
	}
}
