/*
 * Builds signed parameter sets for server requests. GetFullQuery adds the common fields (format,
 * session when nonzero, platform_id, v, time), strips spaces and line breaks from the caller's
 * values, and then appends a "sig" computed over all of them. GetSignature sorts "key=value" pairs
 * ordinally, joins them, appends a suffix chosen by the current server type, and returns the MD5
 * digest as lowercase hex. Subclasses such as RequestAdvertising supply the caller's parameters.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

using UnityEngine;

using Newtonsoft.Json.Linq;

using PFExtensions;

namespace TALTETRA {
public class Request
{
	private static string SERVER_SIGNATURE_ANDROID = "<server-signature-android>";
	private static string SERVER_SIGNATURE_FB = "<server-signature-fb>";

	/// <summary>
	/// READY, JSON_OK and SUCCESS share the value 0, so a comparison against any of them is the
	/// same test.
	/// </summary>
	public enum ResponseStatus
	{
		READY,
		JSON_OK = READY,
		SUCCESS = READY,
		ERROR
	}
	
	// Get request
	protected static IDictionary<string, string> GetFullQuery(IDictionary<string,string> param)
	{
		var fullQuery = new Dictionary<string, string>();
		fullQuery.Add("format", "json");

		// A session of 0 means there is none, so the key is left out.
		if (UserData.instance.session != 0)
		{
			fullQuery.Add("session", UserData.instance.session.ToString());
		}
		
		fullQuery.Add("platform_id", SystemInfo.deviceUniqueIdentifier);
		Debug.Log("Platform id: " + SystemInfo.deviceUniqueIdentifier);
		fullQuery.Add("v", "4");
		fullQuery.Add("time", PFExtensions.PFExtension.GetTimestamp().ToString());
		
		// A caller key that repeats a common key, such as "time", makes Dictionary.Add throw
		// ArgumentException.
		foreach(string key in param.Keys)
		{
            string value = param[key];
            if (value != null)
            {
				// Whitespace is removed before signing, so the signed value and the sent value
				// match: "a b" becomes "ab". Null values pass through and sign as "key=".
				value = value.Replace(" ", string.Empty);
				value = value.Replace("\n", string.Empty);
				value = value.Replace("\r", string.Empty);
            }
			fullQuery.Add(key, value);
		}
		
		// Added last so that sig is not part of its own input.
		fullQuery.Add("sig", GetSignature(fullQuery));
		return fullQuery;
	}
	
	// Example
	public static void test()
	{
		var fullQuery = new Dictionary<string, string>();
		fullQuery.Add("format", "json");
		fullQuery.Add("platform_id", "<platform-id>");
		fullQuery.Add("v", "3");
		fullQuery.Add("time", "1410788538");
		fullQuery.Add("method", "sync");
		fullQuery.Add("action", "default");
		fullQuery.Add("no_response", "0");
		fullQuery.Add("language", "en");
		fullQuery.Add("device_os", "AndroidOS4.2.2/API-17(JDQ39/A850_S118_www.sjrom.cn)");
		fullQuery.Add("app_version", DeviceInfo.bundleVersion);
		fullQuery.Add("device_name", "LENOVOLenovoA850");
		fullQuery.Add("device_type", "Handheld");
		fullQuery.Add("currency", "0");
		fullQuery.Add("prompt_referal_level", "0");
		fullQuery.Add("platform", "and");
		fullQuery.Add("social_id", "0");
		fullQuery.Add("level_statistics", "[]");
		fullQuery.Add("first_name", string.Empty);
		fullQuery.Add("last_name", string.Empty);
		fullQuery.Add("bithdate", string.Empty);
		fullQuery.Add("sex", string.Empty);
		fullQuery.Add("app_friends", string.Empty);
		fullQuery.Add("gcm_id", "<gcm-registration-id>");
		
		Debug.Log("SIG: " + GetSignature(fullQuery));
	}
	
	private static string GetSignature(IDictionary<string,string> dictionary)
	{
		string signature = string.Empty;
		
		string[] pairs = new string[dictionary.Count];
		int i = 0;
		foreach (KeyValuePair<string, string> item in dictionary)
		{
			string pair = item.Key + "=" + item.Value;
			pairs[i] = pair;
			
			i++;
		}
		
		// Ordinal sorting makes the signature independent of dictionary order. Because '=' sorts
		// before '_', "a=1" comes before "a_b=2".
		Array.Sort(pairs, StringComparer.Ordinal);
		
		foreach (var pair in pairs)
		{
			signature += pair;
		}
		
		// The suffix depends on the server type at call time, so callers set the type before
		// building the query.
		if (Main.instance.server.GetServerType() == ServerType.SERVER_TYPE_MOBILE)
		{
			signature += SERVER_SIGNATURE_ANDROID;
		}
		else
		{
			signature += SERVER_SIGNATURE_FB;
		}
		
		var md5 = MD5.Create();
		
		byte[] inputBytes = System.Text.Encoding.UTF8.GetBytes(signature);
		byte[] hash = md5.ComputeHash(inputBytes);
		md5.Clear();
		
		StringBuilder sb = new StringBuilder();
		
		for (i = 0; i < hash.Length; i++)
		{
			// Each byte becomes two lowercase hex digits, so the 16-byte MD5 digest yields 32
			// characters.
			sb.Append(hash[i].ToString("x2"));
		}

		signature = sb.ToString();
		
		return signature;
	}
	
	protected static string GetPlatformId()
	{
		string platformId = SettingsManager.GetSettingValue(SettingsManager.SETTINGS.id);
		
		return platformId;
	}
		
	protected static string GetPlatform()
	{
		string platform = SettingsManager.GetSettingValue(SettingsManager.SETTINGS.platform);
		
		return platform;
	}
}
}
