/*
 * Sends form requests to a server script, choosing the action through the query string and
 * building the fields from a flat array of names and values. A coroutine waits for each reply and
 * reports the text or an error through StatusCallback. With advanced security on, the API key and
 * fields are joined into one query-style string, then DES-encrypted and Base64-encoded into a
 * single field, and replies are decoded and decrypted the same way before the callback. Awake has
 * to run before Encrypt, Decrypt or GenerateCode, because it creates the hash and cipher objects
 * they share. GenerateCode hashes game values interleaved with slices of the salt.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class DataServerManager : SingletonMonoBehaviour<DataServerManager>
{
	/// <summary>
	/// On success the result holds the reply text and the error is null; on failure the result is
	/// null and the error holds the message.
	/// </summary>
	public delegate void StatusCallback(bool success, string result, string error);

	[SerializeField]
	private string apiKey;

	[SerializeField]
	private string salt;

	[SerializeField]
	private bool useAdvancedSecurity;

	[SerializeField]
	private string securityKey;

	[SerializeField]
	private bool debugOutput;

	private SHA256 sha256;

	/// <summary>
	/// Set up once in Awake and used for both directions, so Encrypt and Decrypt always share the
	/// same key, mode and padding.
	/// </summary>
	private DESCryptoServiceProvider desProvider;

	/// <summary>
	/// Appends the current tick count as a reload parameter, so each URL it builds differs from the
	/// last.
	/// </summary>
	private string URLUniqueReloadPostfix
	{
		get
		{
			return "?reload=" + DateTime.Now.Ticks;
		}
	}

	private void Awake()
	{
		sha256 = SHA256.Create();
		desProvider = new DESCryptoServiceProvider();
		desProvider.Mode = CipherMode.ECB;
		desProvider.Padding = PaddingMode.Zeros;
		// DES keys are 8 bytes, so securityKey must be exactly 8 ASCII characters or this
		// assignment throws.
		desProvider.Key = Encoding.ASCII.GetBytes(securityKey);
	}

	/// <summary>
	/// Returns at once; the callback runs later from the coroutine. Fields alternate name and
	/// value, e.g. ("name", "bob", "score", "5").
	/// </summary>
	public void SendRequest(string action, StatusCallback callback, params string[] fields)
	{
		string url = "http://server.example/projects/catcher/server.php?a=" + action;
		WWW www = new WWW(url, CreateForm(fields));
		StartCoroutine(WaitForRequest(www, url, callback));
	}

	private WWWForm CreateForm(params string[] fields)
	{
		WWWForm form = new WWWForm();
		if (useAdvancedSecurity)
		{
			string text = "apiKey=" + apiKey;
			// Steps by two and reads fields[i + 1], so an odd-length array throws. Values are
			// escaped and names are not, e.g. ("name", "a b") gives "apiKey=K&name=a%20b".
			for (int i = 0; i < fields.Length; i += 2)
			{
				text += string.Format("&{0}={1}", fields[i], Uri.EscapeDataString(fields[i + 1]));
			}
			form.AddField("s", Encrypt(text));
		}
		else
		{
			form.AddField("apiKey", apiKey);
			for (int j = 0; j < fields.Length; j += 2)
			{
				form.AddField(fields[j], fields[j + 1]);
			}
		}
		return form;
	}

	private IEnumerator WaitForRequest(WWW www, string url, StatusCallback callback)
	{
		yield return www;
		if (www.error == null)
		{
			string text = www.text;
			if (useAdvancedSecurity)
			{
				if (Debug.isDebugBuild && debugOutput)
				{
					Debug.Log(" ~~~ " + url + "\n'" + text + "'");
				}
				try
				{
					// Invalid Base64 throws FormatException, which is reported as a failure and
					// ends the coroutine with no success callback.
					text = Decrypt(text);
				}
				catch (FormatException ex)
				{
					if (callback != null)
					{
						callback(false, null, ex.Message);
					}
					yield break;
				}
			}
			if (Debug.isDebugBuild && debugOutput)
			{
				Debug.Log(url + "\n'" + text + "'");
			}
			if (callback != null)
			{
				callback(true, text, null);
			}
		}
		else
		{
			// Errors are logged whatever the debug settings.
			Debug.Log(url + " WWW Error: " + www.error);
			if (callback != null)
			{
				callback(false, null, www.error);
			}
		}
	}

	/// <summary>
	/// Reverses Encrypt: Base64 to bytes, DES-decrypted as a stream, read as ASCII. Zero padding
	/// leaves NUL characters at the end, which are trimmed here, e.g. "abc" plus five zero bytes
	/// becomes "abc". Any real trailing NULs in the text are trimmed too.
	/// </summary>
	public string Decrypt(string encryptedString)
	{
		using (MemoryStream memoryStream = new MemoryStream(Convert.FromBase64String(encryptedString)))
		{
			using (CryptoStream cryptoStream = new CryptoStream(memoryStream, desProvider.CreateDecryptor(), CryptoStreamMode.Read))
			{
				using (StreamReader streamReader = new StreamReader(cryptoStream, Encoding.ASCII))
				{
					string text = streamReader.ReadToEnd();
					if (desProvider.Padding == PaddingMode.Zeros && text.EndsWith("\0"))
					{
						int lastIndex = text.Length - 1;
						while (lastIndex >= 0 && text[lastIndex] == '\0')
						{
							lastIndex--;
						}
						text = text.Substring(0, lastIndex + 1);
					}
					return text;
				}
			}
		}
	}

	public string Encrypt(string decryptedString)
	{
		using (MemoryStream memoryStream = new MemoryStream())
		{
			using (CryptoStream cryptoStream = new CryptoStream(memoryStream, desProvider.CreateEncryptor(), CryptoStreamMode.Write))
			{
				byte[] bytes = Encoding.Default.GetBytes(decryptedString);
				cryptoStream.Write(bytes, 0, bytes.Length);
				// Zero-pads the last block to a multiple of 8 bytes, so 10 input bytes become 16
				// bytes and 24 Base64 characters. It must come before ToArray, or the last block
				// is missing.
				cryptoStream.FlushFinalBlock();
				return Convert.ToBase64String(memoryStream.ToArray());
			}
		}
	}

	public string GenerateCode(int levelId, string username, int score, string uniqueEnforcer)
	{
		// Cuts the salt into five equal slices of Length / 5 characters. A 23-character salt gives
		// slices of 4 covering characters 0 to 19, and the last three characters are never used.
		int partLength = salt.Length / 5;
		string text = string.Empty;
		int part = 0;
		text += salt.Substring(part++ * partLength, partLength);
		text += levelId;
		text += salt.Substring(part++ * partLength, partLength);
		text += username;
		text += salt.Substring(part++ * partLength, partLength);
		text += score;
		text += salt.Substring(part++ * partLength, partLength);
		text += uniqueEnforcer;
		text += salt.Substring(part * partLength, partLength);
		// Hashes the UTF-8 bytes and writes each of the 32 bytes as two lowercase hex digits,
		// giving 64 characters.
		byte[] hash = sha256.ComputeHash(Encoding.UTF8.GetBytes(text));
		string code = string.Empty;
		foreach (byte b in hash)
		{
			code += $"{b:x2}";
		}
		return code;
	}
}
