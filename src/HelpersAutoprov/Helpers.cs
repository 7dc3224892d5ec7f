using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using AutoprovLibs.v1;
using AutoprovLibs.v2;

namespace HelpersAutoprov
{
	public static class Enums
	{
		public enum SkipListValue
		{
			Skip,
			Keep,
			DefaultValue,
			RejectClear
		}

		public enum PhoneStatus
		{
			Active,
			Free
		}
	}

	public static class Params
	{
		public enum Parameter
		{
			registryLicensePath,
			showSetAsDefaultCb,
			showSetAsDefaultCbForSingleFetch,
			showViewXMLCbForSingleFetch,
			showViewXMLCbForMultiFetch,
			showViewInfoCbForSingleFetch,
			showViewInfoCbForMultiFetch,
			registerLicenseOnlineStartup
		}

		// the APR name of a licence parameter, e.g. \License\RegistryLicensePath
		public static string GetParamString(Parameter parameter, bool withoutRoot)
		{
			string name = parameter.ToString();
			name = "\\License\\" + char.ToUpperInvariant(name[0]) + name.Substring(1);
			return withoutRoot ? name.Substring(1) : name;
		}
	}

	public static class PhoneParams
	{
		public static string GetAprParamValue(List<libParams.AprParam> aprParams, string name)
		{
			libParams.AprParam param = aprParams.Find(x => HelpersObnorelPublic.Common.StringsEqual(x.Name, name));
			return param == null ? "" : param.Value;
		}
	}

	public static class LICID
	{
		// normalises a language id: an unknown one becomes 1033 (en-US)
		public static void ParseLICID(ref string languageId, ref string languageName)
		{
			CultureInfo culture;
			try
			{
				culture = new CultureInfo(int.Parse(languageId, CultureInfo.InvariantCulture));
			}
			catch (Exception)
			{
				culture = new CultureInfo(1033);
			}
			languageId = culture.LCID.ToString(CultureInfo.InvariantCulture);
			languageName = culture.Name;
		}

		public static Enums.PhoneStatus GetPhoneStatus(KeysLicense.Autoprovisioning.JugglerKey jugglerKey, string licid, string licidLeft)
		{
			if (jugglerKey == null || string.IsNullOrEmpty(jugglerKey.LicenseKey))
				return Enums.PhoneStatus.Free;
			return Enums.PhoneStatus.Active;
		}
	}

	public static class Formatting
	{
		public static string AprDate(DateTime date)
		{
			return date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
		}
	}

	public static class Log
	{
		public static void WritePollLog(string row, string url, string fileName)
		{
			string folder = Path.Combine(HttpRuntime.AppDomainAppPath, "Logs");
			Directory.CreateDirectory(folder);
			if (string.IsNullOrEmpty(fileName))
				fileName = string.Format("polls_{0:yyyyMMdd}.log", DateTime.Now);
			File.AppendAllText(Path.Combine(folder, fileName), string.Format("{0:yyyy-MM-dd HH:mm:ss}\t{1}\t{2}{3}", DateTime.Now, row, url, Environment.NewLine));
		}
	}

	public static class DB
	{
		public static string GetTableName(AutoprovConsts.dbTables table)
		{
			return table.ToString();
		}
	}

	public static class Common
	{
		public enum GetAutoprovUrlCaller
		{
			AutoProvisioning
		}

		// the URL of this site, ending in /
		public static string GetAutoprovURL(GetAutoprovUrlCaller caller)
		{
			HttpRequest request = HttpContext.Current.Request;
			return request.Url.GetLeftPart(UriPartial.Authority) + request.ApplicationPath.TrimEnd('/') + "/";
		}
	}

	public static class Software
	{
		public static void SetLicenseWizardValues(ref bool wizardActivated, ref string wizardConfig, bool licensingEnabled, string autoprovURL, string schemeGUID,
		                                          bool allowSkipOfBrandSpecificMessageURL, bool fetchOnlyValidUserAccounts, bool forceLicenseURLs, string forceLicenseURLsDomain)
		{
			wizardActivated = licensingEnabled;
			wizardConfig = "";
			if (!licensingEnabled)
				return;
			string baseURL = forceLicenseURLs && !string.IsNullOrEmpty(forceLicenseURLsDomain) ? forceLicenseURLsDomain : autoprovURL;
			wizardConfig = string.Format("[URLS]::1={0}license.aspx?sch={1}&skipbrand={2}&httponly={3}", baseURL, schemeGUID,
			                             allowSkipOfBrandSpecificMessageURL ? 1 : 0, fetchOnlyValidUserAccounts ? 1 : 0);
		}
	}

	// g_WC_ = from web.config
	public static class Consts
	{
		public static bool g_WC_LOG_POLLS
		{
			get { return ConfigurationManager.AppSettings["g_WC_LOG_POLLS"] == "1"; }
		}

		public static string g_WC_ACS_REQUESTS_LOG_BOOTSTRAP
		{
			get { return ConfigurationManager.AppSettings["g_WC_ACS_REQUESTS_LOG_BOOTSTRAP"] ?? ""; }
		}

		public static string g_WC_ACS_REQUESTS_LOG_FOLDER
		{
			get { return ConfigurationManager.AppSettings["g_WC_ACS_REQUESTS_LOG_FOLDER"] ?? ""; }
		}
	}

	// AES keyed by the salt key; the text is base64 of a random IV followed by the cipher text
	public static class HelpersNinjaTools
	{
		private static Aes CreateAes(string saltKey)
		{
			Aes aes = Aes.Create();
			using (SHA256 sha = SHA256.Create())
				aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(saltKey ?? ""));
			return aes;
		}

		public static string EncryptString(string text, string saltKey)
		{
			if (string.IsNullOrEmpty(text))
				return "";
			using (Aes aes = CreateAes(saltKey))
			{
				aes.GenerateIV();
				byte[] plain = Encoding.UTF8.GetBytes(text);
				byte[] cipher = aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
				byte[] result = new byte[aes.IV.Length + cipher.Length];
				aes.IV.CopyTo(result, 0);
				cipher.CopyTo(result, aes.IV.Length);
				return Convert.ToBase64String(result);
			}
		}

		// "" for an empty value and for one that this salt key does not decrypt
		public static string DecryptString(string text, string saltKey)
		{
			if (string.IsNullOrEmpty(text))
				return "";
			try
			{
				byte[] data = Convert.FromBase64String(text);
				using (Aes aes = CreateAes(saltKey))
				{
					byte[] iv = new byte[16];
					Array.Copy(data, iv, 16);
					aes.IV = iv;
					return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(data, 16, data.Length - 16));
				}
			}
			catch (Exception)
			{
				return "";
			}
		}

		// the key.apr download: the APR template (when there is one) followed by the key text
		public static byte[] GenerateKeyBuffer(ref string fileName, ref int refCount, string aprTemplatePath, string keyStr, string password)
		{
			byte[] key = Encoding.UTF8.GetBytes(keyStr ?? "");
			string template = string.IsNullOrEmpty(aprTemplatePath) ? "" : HttpContext.Current.Server.MapPath(aprTemplatePath);
			if (template == "" || !File.Exists(template))
				return key;
			fileName = Path.GetFileName(template);
			refCount++;
			byte[] head = File.ReadAllBytes(template);
			byte[] buffer = new byte[head.Length + key.Length];
			head.CopyTo(buffer, 0);
			key.CopyTo(buffer, head.Length);
			return buffer;
		}
	}
}
