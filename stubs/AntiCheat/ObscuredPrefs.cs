// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredPrefs (CodeStage.AntiCheat.ObscuredTypes):
// strings kept in UnityEngine.PlayerPrefs under a hashed key, the value XOR-ed with a fixed key
// and base64-encoded, so saved progress isn't plain text.
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	public static class ObscuredPrefs
	{
		const string cryptoKey = "e806f6";

		public static bool HasKey(string key) { return PlayerPrefs.HasKey(HashKey(key)); }

		/// <summary>An absent key, or a value that can't be decoded, gives an empty string.</summary>
		public static string GetString(string key)
		{
			string stored = PlayerPrefs.GetString(HashKey(key), null);
			if (string.IsNullOrEmpty(stored)) return string.Empty;
			try
			{
				return Encoding.UTF8.GetString(Xor(Convert.FromBase64String(stored)));
			}
			catch (FormatException)
			{
				return string.Empty;
			}
		}

		public static void SetString(string key, string value)
		{
			PlayerPrefs.SetString(HashKey(key), Convert.ToBase64String(Xor(Encoding.UTF8.GetBytes(value ?? string.Empty))));
		}

		static string HashKey(string key)
		{
			byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(cryptoKey + key));
			return Convert.ToBase64String(hash);
		}

		static byte[] Xor(byte[] data)
		{
			byte[] keyBytes = Encoding.UTF8.GetBytes(cryptoKey);
			byte[] result = new byte[data.Length];
			for (int i = 0; i < data.Length; i++) result[i] = (byte)(data[i] ^ keyBytes[i % keyBytes.Length]);
			return result;
		}
	}
}
