/*
 * Converts between byte arrays and lowercase hexadecimal text, two characters per byte; the
 * Encrypt class uses it for its hex variants.
 */
using System;
using System.Text;

/// <summary>
/// バイト配列とHEX文字列の変換
/// </summary>
public static class BytesConvert
{
	/// <summary>
	/// バイト配列をHEX文字列に変換する
	/// </summary>
	public static string ToHexString( byte[] bytes )
	{
		StringBuilder sb = new StringBuilder( bytes.Length * 2 );
		foreach( byte b in bytes ) {
			// Convert.ToString(b, 16) gives one digit for values below 16, so a leading zero keeps
			// every byte at two characters, e.g. 0x0A becomes "0a".
			if( b < 16 ) {
				sb.Append( '0' );
			}
			sb.Append( Convert.ToString( b, 16 ) );
		}
		return sb.ToString();
	}

	/// <summary>
	/// HEX文字列をバイト配列に変換する
	/// </summary>
	public static byte[] FromHexString( string str )
	{
		// Reads the text as pairs of digits, so with an odd length the last character is ignored;
		// a non-hex pair makes Convert.ToByte throw.
		int length = str.Length / 2;
		byte[] bytes = new byte[ length ];
		int j = 0;
		for( int i = 0; i < length; i++ ) {
			bytes[ i ] = Convert.ToByte( str.Substring( j, 2 ), 16 );
			j += 2;
		}
		return bytes;
	}
}
