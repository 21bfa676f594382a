/*
 * Encrypts and decrypts strings with Rijndael under a key derived from this device's unique
 * identifier, and carries the ciphertext as Base64 text. Each call builds a fresh cipher from the
 * same key, so data encrypted here decrypts only on a device that reports the same identifier.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Dalmevan.Sauce.Internal.Misc
{
	// /!\ USED TO ENCRYPT INFO IN THE PLAYER
	// IS NOT 100% SAFE
	public static class Encryptor
	{
		/// <summary>
		/// Computed once, when the class is first used, from the identifier with its dashes
		/// removed.
		/// </summary>
		private static readonly string PrivateKey =
			SystemInfo.deviceUniqueIdentifier.Replace("-", string.Empty);

		internal static string EncryptData(string toEncrypt)
		{
			var toEncryptArray = Encoding.UTF8.GetBytes(toEncrypt);
			using (var rm = CreateRijndaelManaged())
			{
				var cryptoTransform = rm.CreateEncryptor();
				var resultArray = cryptoTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
				return Convert.ToBase64String(resultArray, 0, resultArray.Length);
			}
		}

		internal static string DecryptData(string toDecrypt)
		{
			// Input must be Base64 produced by EncryptData; other input makes FromBase64String or
			// the padding check throw.
			var toDecryptArray = Convert.FromBase64String(toDecrypt);

			using (var rm = CreateRijndaelManaged())
			{
				var cryptoTransform = rm.CreateDecryptor();
				var resultArray = cryptoTransform.TransformFinalBlock(toDecryptArray, 0, toDecryptArray.Length);
				return Encoding.UTF8.GetString(resultArray);
			}
		}

		private static RijndaelManaged CreateRijndaelManaged()
		{
			var keyArray = Encoding.UTF8.GetBytes(PrivateKey);
			var result = new RijndaelManaged();

			var newKeysArray = new byte[16];
			// Only the first 16 UTF-8 bytes are used, giving a 128-bit key, and an identifier
			// shorter than 16 bytes makes Array.Copy throw.
			Array.Copy(keyArray, 0, newKeysArray, 0, 16);

			result.Key = newKeysArray;
			result.Mode = CipherMode.ECB;
			result.Padding = PaddingMode.PKCS7;

			return result;
		}
	}
}
