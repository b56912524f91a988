// Stand-in for the DataSerializer plugin: keeps named values as JSON in one file under
// Application.persistentDataPath, encrypted with AES once EnableEncryption has been called.
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using UnityEngine;

public static class DataSerializer
{
	private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
	private static byte[] key;
	private static byte[] iv;
	/// <summary>Values set since the last Apply; null when none are waiting.</summary>
	private static Dictionary<string, string> pending;

	private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "data.bin"); } }

	public static void EnableEncryption(string encryptionKey, string encryptionIV)
	{
		key = SHA256.HashData(Encoding.UTF8.GetBytes(encryptionKey));
		iv = MD5.HashData(Encoding.UTF8.GetBytes(encryptionIV));
	}

	/// <summary>The value stored under name, or the default when there is none.</summary>
	public static T GetData<T>(string name)
	{
		Dictionary<string, string> values = pending ?? Read();
		return values.TryGetValue(name, out string json) ? JsonSerializer.Deserialize<T>(json, options) : default(T);
	}

	public static void SetData<T>(string name, T value, bool apply)
	{
		pending = pending ?? Read();
		pending[name] = JsonSerializer.Serialize(value, options);
		if (apply)
		{
			Apply();
		}
	}

	/// <summary>Writes the values set so far to the file.</summary>
	public static void Apply()
	{
		if (pending == null)
		{
			return;
		}
		byte[] bytes = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(pending));
		if (key != null)
		{
			using (Aes aes = Aes.Create())
			{
				aes.Key = key;
				bytes = aes.EncryptCbc(bytes, iv);
			}
		}
		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllBytes(FilePath, bytes);
		pending = null;
	}

	private static Dictionary<string, string> Read()
	{
		if (!File.Exists(FilePath))
		{
			return new Dictionary<string, string>();
		}
		byte[] bytes = File.ReadAllBytes(FilePath);
		if (key != null)
		{
			using (Aes aes = Aes.Create())
			{
				aes.Key = key;
				bytes = aes.DecryptCbc(bytes, iv);
			}
		}
		return JsonSerializer.Deserialize<Dictionary<string, string>>(bytes);
	}
}
