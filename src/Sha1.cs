/*
 * Hashes the UTF-8 bytes of a string with SHA-1 and returns the 20-byte digest as text: Base64
 * from Hash and lowercase hexadecimal from HashEx.
 */
using System;
using System.Text;
using System.Security.Cryptography;

public class Sha1
{
	/// <summary>
	/// SHA1加密
	/// </summary>
	/// <param name="strToEncrypt">需要加密的字符串</param>
	/// <returns>返回加密后的Base64字符串</returns>
	public static string Hash(string strToEncrypt)
	{
		UTF8Encoding ue = new UTF8Encoding();
		byte[] bytes = ue.GetBytes(strToEncrypt);
		SHA1Managed sha1 = new SHA1Managed();
		byte[] hashBytes = sha1.ComputeHash(bytes);

		// Twenty bytes encode to 28 Base64 characters ending in one '='.
		string strResult = Convert.ToBase64String(hashBytes);
		return strResult;
	}

	/// <summary>
	/// SHA1加密
	/// </summary>
	/// <param name="strToEncrypt">需要加密的字符串</param>
	/// <returns>返回加密后的16进制字符串</returns>
	public static string HashEx(string strToEncrypt)
	{
		UTF8Encoding ue = new UTF8Encoding();
		byte[] bytes = ue.GetBytes(strToEncrypt);
		SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider();
		byte[] hashBytes = sha1.ComputeHash(bytes);

		string strResult = string.Empty;
		for (int i = 0; i < hashBytes.Length; i++)
		{
			// Base-16 conversion drops leading zeros, so PadLeft keeps each byte at two
			// characters; for example, 10 becomes "0a".
			strResult += Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
		}

		// The result is already 40 characters long, so padding to 32 adds nothing.
		return strResult.PadLeft(32, '0');
	}
}
