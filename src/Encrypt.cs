/*
 * Encrypts and decrypts strings with Rijndael, deriving both key and IV from a password. Each
 * public method builds a fresh RijndaelManaged with its default sizes, calls
 * GenerateKeyFromPassword, and transforms the UTF-8 bytes in one TransformFinalBlock call. The
 * encrypted bytes are returned as Base64 or as hex through BytesConvert. Text made by
 * EncryptString must be read back with DecryptString, and text made by EncryptHexString with
 * DecryptHexString. Because the salt and iteration count are fixed, the same password and text
 * always give the same output.
 */
using System;
using System.Text;
using System.Security.Cryptography;

/// <summary>
/// 暗号化と復号
/// Rijndael（AES）暗号化方式を使用
/// </summary>
public static class Encrypt
{
	/// <summary>
	/// 文字列を暗号化（パスワードから、鍵とIVを自動生成する）
	/// </summary>
	/// <param name="sourceString">暗号化する文字列</param>
	/// <param name="password">暗号化に使用するパスワード</param>
	/// <returns>暗号化された文字列</returns>
	public static string EncryptString( string sourceString, string password )
	{
		//RijndaelManagedオブジェクトを作成
		RijndaelManaged rijndael = new RijndaelManaged();
		
		//パスワードから共有キーと初期化ベクタを作成
		byte[] key, iv;
		// KeySize and BlockSize are read in bits from the new object, by default 256 and 128, so
		// this yields a 32-byte key and a 16-byte IV.
		GenerateKeyFromPassword( 	password,
									rijndael.KeySize,
									out key,
		                         	rijndael.BlockSize,
		                         	out iv );
		rijndael.Key = key;
		rijndael.IV = iv;
		
		//文字列をByte型配列に変換
		byte[] strBytes = Encoding.UTF8.GetBytes( sourceString );
		
		//対称暗号化オブジェクトの作成
		ICryptoTransform encryptor = rijndael.CreateEncryptor();
		
		//Byte型配列を暗号化
		byte[] encBytes = encryptor.TransformFinalBlock( strBytes, 0, strBytes.Length);

		//リソースを解放する
		encryptor.Dispose();
		
		//Byte型配列を文字列に変換して返す
		return Convert.ToBase64String( encBytes );
	}
	
	/// <summary>
	/// 文字列を暗号化（パスワードから、鍵とIVを自動生成する）
	/// </summary>
	/// <param name="sourceString">暗号化する文字列</param>
	/// <param name="password">暗号化に使用するパスワード</param>
	/// <returns>HEX文字列で暗号化された文字列</returns>
	public static string EncryptHexString( string sourceString, string password )
	{
		//RijndaelManagedオブジェクトを作成
		RijndaelManaged rijndael = new RijndaelManaged();
		
		//パスワードから共有キーと初期化ベクタを作成
		byte[] key, iv;
		GenerateKeyFromPassword( 	password,
									rijndael.KeySize,
									out key,
		                         	rijndael.BlockSize,
		                         	out iv );
		rijndael.Key = key;
		rijndael.IV = iv;
		
		//文字列をByte型配列に変換
		byte[] strBytes = Encoding.UTF8.GetBytes( sourceString );
		
		//対称暗号化オブジェクトの作成
		ICryptoTransform encryptor = rijndael.CreateEncryptor();
		
		//Byte型配列を暗号化
		byte[] encBytes = encryptor.TransformFinalBlock( strBytes, 0, strBytes.Length);

		//リソースを解放する
		encryptor.Dispose();
		
		//Byte型配列を文字列に変換して返す
		return BytesConvert.ToHexString( encBytes );
	}
	

	
	/// <summary>
	/// 文字列を復号（パスワードから、鍵とIVを自動生成する）
	/// </summary>
	/// <param name="sourceString">復号化する文字列</param>
	/// <param name="password">復号化に使用するパスワード</param>
	public static string DecryptString( string sourceString, string password )
	{
		//RijndaelManagedオブジェクトを作成
		RijndaelManaged rijndael = new RijndaelManaged();
		
		//パスワードから共有キーと初期化ベクタを作成
		byte[] key, iv;
		GenerateKeyFromPassword( 	password,
									rijndael.KeySize,
									out key,
		                         	rijndael.BlockSize,
		                         	out iv );
		// Must reproduce exactly the key and IV used when encrypting; a different password usually
		// fails at the padding check with a CryptographicException.
		rijndael.Key = key;
		rijndael.IV = iv;
		
		//文字列をByte型配列に戻す
		byte[] strBytes = Convert.FromBase64String( sourceString );
		
		//対称暗号化オブジェクトの作成
		ICryptoTransform decryptor = rijndael.CreateDecryptor();
		
		//Byte型配列を復号化する
		byte[] decBytes = decryptor.TransformFinalBlock( strBytes, 0, 
		                                                  strBytes.Length);

		//リソースを解放する
		decryptor.Dispose();
		
		//Byte型配列を文字列に戻す
		return Encoding.UTF8.GetString( decBytes );
	}
	
	/// <summary>
	/// 文字列を復号（パスワードから、鍵とIVを自動生成する）
	/// </summary>
	/// <param name="sourceString">復号化する文字列</param>
	/// <param name="password">復号化に使用するパスワード</param>
	public static string DecryptHexString( string sourceString, string password )
	{
		//RijndaelManagedオブジェクトを作成
		RijndaelManaged rijndael = new RijndaelManaged();
		
		//パスワードから共有キーと初期化ベクタを作成
		byte[] key, iv;
		GenerateKeyFromPassword( 	password,
									rijndael.KeySize,
									out key,
		                         	rijndael.BlockSize,
		                         	out iv );
		rijndael.Key = key;
		rijndael.IV = iv;
		
		//文字列をByte型配列に戻す
		byte[] strBytes = BytesConvert.FromHexString( sourceString );
		
		//対称暗号化オブジェクトの作成
		ICryptoTransform decryptor = rijndael.CreateDecryptor();
		
		//Byte型配列を復号化する
		byte[] decBytes = decryptor.TransformFinalBlock( strBytes, 0, 
		                                                  strBytes.Length);

		//リソースを解放する
		decryptor.Dispose();
		
		//Byte型配列を文字列に戻す
		return Encoding.UTF8.GetString( decBytes );
	}

	/// <summary>
	/// パスワードから共有鍵と初期化ベクタを生成する
	/// </summary>
	/// <param name="password">基になるパスワード</param>
	/// <param name="keySize">共有鍵のサイズ（ビット）</param>
	/// <param name="key">作成された共有鍵</param>
	/// <param name="blockSize">初期化ベクタのサイズ（ビット）</param>
	/// <param name="iv">作成された初期化ベクタ</param>
	private static void GenerateKeyFromPassword( 
		string password, int keySize, out byte[] key,
		int blockSize, out byte[] iv )
	{
		//パスワードから共有鍵と初期化ベクタを作成する
		//saltを決める（8バイト以上必要）
		byte[] salt = Encoding.UTF8.GetBytes( "saltは必ず8バイト以上" );
		//Rfc2898DeriveBytesオブジェクトを作成する
		Rfc2898DeriveBytes deriveBytes = 
			new Rfc2898DeriveBytes( password, salt );

		//反復処理回数を指定する デフォルトで1000回
		deriveBytes.IterationCount = 1000;

		//共有鍵を作成する
		key = deriveBytes.GetBytes( keySize / 8 );
		//初期化ベクタを作成する
		iv = deriveBytes.GetBytes( blockSize / 8 );
	}
}
