using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class Hash : MonoBehaviour
{
	private static readonly Encoding encoding = System.Text.Encoding.UTF8;

	/// <summary>
	/// HMAC-SHA256 of the UTF-8 message, keyed with the UTF-8 secret, returned as 64 uppercase hex
	/// characters.
	/// </summary>
	public static string HashSensetive(string message, string secret)
	{
		string hash = null;

		byte[] keyByte = encoding.GetBytes(secret);

		using (var hmacsha256 = new HMACSHA256(keyByte))
		{
			hmacsha256.ComputeHash(encoding.GetBytes(message));
			hash = ByteToString(hmacsha256.Hash);
		}

		return hash;
	}

	private static string ByteToString(byte[] bytes)
	{
		string hex = string.Empty;

		for (int i = 0; i < bytes.Length; i++)
		{
			hex += bytes[i].ToString("X2"); // hex format
		}
		return hex;
	}

	private static string CreateAuthToken()
	{
		// Whole seconds since the Unix epoch in UTC; the decimal text of this number is what gets
		// signed, with the secret of the AUTH_HASH_SECRET setting.
		int unixTimestamp = (int)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;

		Debug.Log ("### unixTimestamp: "+unixTimestamp);

		return HashSensetive(unixTimestamp.ToString(), Environment.GetEnvironmentVariable("AUTH_HASH_SECRET"));
	}
}
