/*
 * Turns a string into DES-CBC ciphertext of its UTF-16 bytes and back, using a fixed key and IV.
 * Both directions get their cipher from CreateDes, and the two ciphers differ only in padding.
 * EncryptString lets the cipher apply PKCS7 padding. DecryptBytes decrypts with no padding and
 * strips the pad count itself.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace VR_Cryptography
{
	/// <summary>
	/// ユーザーパスワードの暗号化・復号を行うクラス（DES-CBC）
	/// </summary>
	public static class CCryptography
	{
		//--- 定数定義 ---
		private const int BLOCK_SIZE = 8;
		private static readonly byte[] KEY = { 0x49, 0x30, 0x9E, 0x16, 0xBD, 0x07, 0xC5, 0x5D };
		private static readonly byte[] IV  = { 0x13, 0xA7, 0x5E, 0xC2, 0x89, 0x64, 0xF1, 0x3B };

		/// <summary>
		/// 文字列を暗号化します。
		/// </summary>
		/// <param name="value">平文</param>
		/// <returns>暗号化したバイト配列</returns>
		public static byte[] EncryptString(string value)
		{
			byte[] plain = Encoding.Unicode.GetBytes(value);
			using (DES des = CreateDes(PaddingMode.PKCS7))
			using (ICryptoTransform encryptor = des.CreateEncryptor())
			{
				return encryptor.TransformFinalBlock(plain, 0, plain.Length);
			}
		}

		/// <summary>
		/// 暗号化されたバイト配列を文字列に復号します。
		/// </summary>
		/// <remarks>
		/// パディングは検証せずに取り除くため、どのようなバイト配列でも文字列を返します。
		/// ブロックに満たない末尾のバイトは無視します。
		/// </remarks>
		/// <param name="value">暗号化したバイト配列</param>
		/// <returns>復号した文字列</returns>
		public static string DecryptBytes(byte[] value)
		{
			// Rounds the length down to whole 8-byte blocks: a 21-byte input gives 21 - 21 % 8 =
			// 16, so the decryptor never sees a partial block.
			int length = value.Length - (value.Length % BLOCK_SIZE);
			byte[] plain;
			using (DES des = CreateDes(PaddingMode.None))
			using (ICryptoTransform decryptor = des.CreateDecryptor())
			{
				plain = decryptor.TransformFinalBlock(value, 0, length);
			}

			//PKCS7 のパディングを取り除く
			if (plain.Length > 0)
			{
				// Only the last byte decides the pad. If 16 decrypted bytes end in 4, length
				// becomes 12, which is six UTF-16 characters. A last byte of 0 or above 8 keeps
				// every byte.
				int pad = plain[plain.Length - 1];
				if (pad >= 1 && pad <= BLOCK_SIZE)
				{
					length -= pad;
				}
			}
			return Encoding.Unicode.GetString(plain, 0, length);
		}

		private static DES CreateDes(PaddingMode padding)
		{
			DES des = DES.Create();
			des.Mode = CipherMode.CBC;
			des.Padding = padding;
			des.Key = KEY;
			des.IV = IV;
			return des;
		}
	}
}
