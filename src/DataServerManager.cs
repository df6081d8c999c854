using System;
using System.Collections;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class DataServerManager : SingletonMonoBehaviour<DataServerManager>
{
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

	private DESCryptoServiceProvider desProvider;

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
		desProvider.Key = Encoding.ASCII.GetBytes(securityKey);
	}

	public void SendRequest(string action, StatusCallback callback, params string[] fields)
	{
		string text = "http://server.example/projects/catcher/server.php?a=" + action;
		WWW www = new WWW(text, CreateForm(fields));
		StartCoroutine(WaitForRequest(www, text, callback));
	}

	private WWWForm CreateForm(params string[] fields)
	{
		WWWForm wWWForm = new WWWForm();
		if (useAdvancedSecurity)
		{
			string text = "apiKey=" + apiKey;
			for (int i = 0; i < fields.Length; i += 2)
			{
				text += string.Format("&{0}={1}", fields[i], Uri.EscapeDataString(fields[i + 1]));
			}
			wWWForm.AddField("s", Encrypt(text));
		}
		else
		{
			wWWForm.AddField("apiKey", apiKey);
			for (int j = 0; j < fields.Length; j += 2)
			{
				wWWForm.AddField(fields[j], fields[j + 1]);
			}
		}
		return wWWForm;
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
			Debug.Log(url + " WWW Error: " + www.error);
			if (callback != null)
			{
				callback(false, null, www.error);
			}
		}
	}

	public string Decrypt(string encryptedString)
	{
		using (MemoryStream stream = new MemoryStream(Convert.FromBase64String(encryptedString)))
		{
			using (CryptoStream stream2 = new CryptoStream(stream, desProvider.CreateDecryptor(), CryptoStreamMode.Read))
			{
				using (StreamReader streamReader = new StreamReader(stream2, Encoding.ASCII))
				{
					string text = streamReader.ReadToEnd();
					if (desProvider.Padding == PaddingMode.Zeros && text.EndsWith("\0"))
					{
						int num = text.Length - 1;
						while (num >= 0 && text[num] == '\0')
						{
							num--;
						}
						text = text.Substring(0, num + 1);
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
				cryptoStream.FlushFinalBlock();
				return Convert.ToBase64String(memoryStream.ToArray());
			}
		}
	}

	public string GenerateCode(int levelId, string username, int score, string uniqueEnforcer)
	{
		int num = salt.Length / 5;
		string text = string.Empty;
		int num2 = 0;
		text += salt.Substring(num2++ * num, num);
		text += levelId;
		text += salt.Substring(num2++ * num, num);
		text += username;
		text += salt.Substring(num2++ * num, num);
		text += score;
		text += salt.Substring(num2++ * num, num);
		text += uniqueEnforcer;
		text += salt.Substring(num2 * num, num);
		byte[] array = sha256.ComputeHash(Encoding.UTF8.GetBytes(text));
		string text2 = string.Empty;
		byte[] array2 = array;
		foreach (byte b in array2)
		{
			text2 += $"{b:x2}";
		}
		return text2;
	}
}
