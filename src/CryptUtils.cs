using System;
using UnityEngine;
using System.Security.Cryptography;
using System.Text; // For StringBuilder and Encoding;


/* CryptUtils supplies helpers for getting client signatures for requests */

public class CryptUtils : MonoBehaviour {

	/// <summary>
	/// Created on first use and shared by all callers. Hash algorithm instances are not
	/// thread-safe.
	/// </summary>
	private static MD5 _md5;

	public CryptUtils () {
	}

	static void SetupMD5 () {

		if (_md5 == null) {
			_md5 = MD5.Create ();
		}
	}

	/// <summary>
	/// Lowercase hex of the MD5 of the UTF-8 bytes, always 32 characters.
	/// </summary>
	public static string GetMd5Hash (string input) {
		SetupMD5 ();
		// Convert the input string to a byte array and compute the hash.
		byte[] data = _md5.ComputeHash (Encoding.UTF8.GetBytes(input));

		// Create a new Stringbuilder to collect the bytes
		// and create a string.
		StringBuilder sb = new StringBuilder();

		// Loop through each byte of the hashed data 
		// and format each one as a hexadecimal string.
		for (int i = 0; i < data.Length; i++)
		{
			sb.Append(data[i].ToString("x2"));
		}

		// Return the hexadecimal string.
		return sb.ToString();
	}

	/// <summary>
	/// Case-insensitive, so uppercase hex also matches.
	/// </summary>
	public static bool VerifyMd5Hash (string input, string hash) {

		// Hash the input.
		string hashOfInput = GetMd5Hash(input);

		// Create a StringComparer an compare the hashes.
		StringComparer comparer = StringComparer.OrdinalIgnoreCase;

		if (0 == comparer.Compare(hashOfInput, hash))
		{
			return true;
		}
		else
		{
			return false;
		}
	}
}
