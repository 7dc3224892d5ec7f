using System;

using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web;
using HelpersAutoprov;
using AutoprovLibs.v2.Structures.DB;
using xwcg = Queries2.XWCG;
using libParams = AutoprovLibs.v2.libParams;
using AprParam = AutoprovLibs.v2.libParams.AprParam;
using AprSkip = AutoprovLibs.v2.libParams.AprSkip;
using AprParamExtended = AutoprovLibs.v2.libParams.AprParamExtended;
using MessageTypes = AutoprovConsts.MessageTypes;
using ErrorTypes = AutoprovConsts.ErrorTypes;
using SkipListValue = HelpersAutoprov.Enums.SkipListValue;
using Parameter = HelpersAutoprov.Params.Parameter;
using Modules = HelpersAutoprov.XLicense.Enums.Modules;
using Brands = HelpersAutoprov.XLicense.Enums.Brands;
using EventCodes = HelpersAutoprov.ACS.EventCodes;
using ACSParam = HelpersAutoprov.ACS.ACSParam;
using HelpersObnorelPublic;

using System.Text;
using System.IO;

public partial class xwcg2016 : System.Web.UI.Page
{
	#region "properties"
	private static XLicense.Lic pLicense;
	private static DateTime pLicenseValidUntil;
	[ThreadStatic]
	private static RequestUrlParams pRequest;

	[ThreadStatic]
	private static Scheme pScheme;

	private static string pAprTemplatePath;

	private const bool pUseCryptedParams = true;

	private const string pDownloadFileName = "key.apr";

	public enum errorMessage
	{
		invalidLicence,
		dbNotAccessible
	}
    #endregion

	public xwcg2016()
	{
		this.Init += new EventHandler(Page_Init);
	}

	#region "classes"

	public class RequestUrlParams
	{
		#region "private"
		private string _ID;
		private string _LIC;
		private string _LCID;

		private string _USER;
		private string _AUTH;
		private string _DISPLAY;
		private string _PASSWORD;

		private string _INTUSERNAME;
		private string _INTPASSWORD;

		private string _WINUSER;
		private string _WORKGROUP;
		private string _DOMAIN;
		private string _COMNAME;
		private string _PCIP;

		private string _ACSUsername;
		private string _ACSPassword;

		private string _AKTicketID;

		private bool _echo;
		#endregion

		#region "public"
		public string ID
		{
			get
			{
				return _ID;
			}
			set
			{
				_ID = value;
			}
		}

		public string LIC
		{
			get
			{
				return _LIC;
			}
			set
			{
				_LIC = value;
			}
		}

		public string LCID
		{
			get
			{
				return _LCID;
			}
			set
			{
				_LCID = value;
			}
		}

		public string USER
		{
			get
			{
				return _USER;
			}
			set
			{
				_USER = value;
			}
		}

		public string AUTH
		{
			get
			{
				return _AUTH;
			}
			set
			{
				_AUTH = value;
			}
		}

		public string DISPLAY
		{
			get
			{
				return _DISPLAY;
			}
			set
			{
				_DISPLAY = value;
			}
		}

		public string PASSWORD
		{
			get
			{
				return _PASSWORD;
			}
			set
			{
				_PASSWORD = value;
			}
		}

		public string INTUSERNAME
		{
			get
			{
				return _INTUSERNAME;
			}
			set
			{
				_INTUSERNAME = value;
			}
		}

		public string INTPASSWORD
		{
			get
			{
				return _INTPASSWORD;
			}
			set
			{
				_INTPASSWORD = value;
			}
		}

		public string WINUSER
		{
			get
			{
				return _WINUSER;
			}
			set
			{
				_WINUSER = value;
			}
		}

		public string WORKGROUP
		{
			get
			{
				return _WORKGROUP;
			}
			set
			{
				_WORKGROUP = value;
			}
		}

		public string DOMAIN
		{
			get
			{
				return _DOMAIN;
			}
			set
			{
				_DOMAIN = value;
			}
		}

		public string COMNAME
		{
			get
			{
				return _COMNAME;
			}
			set
			{
				_COMNAME = value;
			}
		}

		public string PCIP
		{
			get
			{
				return _PCIP;
			}
			set
			{
				_PCIP = value;
			}
		}

		public string ACSUsername
		{
			get
			{
				return _ACSUsername;
			}
			set
			{
				_ACSUsername = value;
			}
		}

		public string ACSPassword
		{
			get
			{
				return _ACSPassword;
			}
			set
			{
				_ACSPassword = value;
			}
		}

		public string AKTicketID
		{
			get
			{
				return _AKTicketID;
			}
			set
			{
				_AKTicketID = value;
			}
		}

		public bool echo
		{
			get
			{
				return _echo;
			}
			set
			{
				_echo = value;
			}
		}
		#endregion

		public RequestUrlParams(bool decryptParams, string decryptSaltKey)
		{
			NameValueCollection reqParams = System.Web.HttpContext.Current.Request.QueryString;

			ID = Strings.Replace(reqParams["id"], " ", "+", 1, -1, CompareMethod.Binary);
			LIC = Strings.Replace(reqParams["lic"], " ", "+", 1, -1, CompareMethod.Binary);
			LCID = Strings.Replace(reqParams["lcid"], " ", "+", 1, -1, CompareMethod.Binary);

			USER = Strings.Replace(reqParams["user"], " ", "+", 1, -1, CompareMethod.Binary);
			AUTH = Strings.Replace(reqParams["auth"], " ", "+", 1, -1, CompareMethod.Binary);
			DISPLAY = Strings.Replace(reqParams["display"], " ", "+", 1, -1, CompareMethod.Binary);
			PASSWORD = Strings.Replace(reqParams["password"], " ", "+", 1, -1, CompareMethod.Binary);

			INTUSERNAME = Strings.Replace(reqParams["intusername"], " ", "+", 1, -1, CompareMethod.Binary);
			INTPASSWORD = Strings.Replace(reqParams["intpassword"], " ", "+", 1, -1, CompareMethod.Binary);

			WINUSER = Strings.Replace(reqParams["winuser"], " ", "+", 1, -1, CompareMethod.Binary);
			WORKGROUP = Strings.Replace(reqParams["workgroup"], " ", "+", 1, -1, CompareMethod.Binary);
			DOMAIN = Strings.Replace(reqParams["domain"], " ", "+", 1, -1, CompareMethod.Binary);
			COMNAME = Strings.Replace(reqParams["ComName"], " ", "+", 1, -1, CompareMethod.Binary);
			PCIP = Strings.Replace(reqParams["PCIP"], " ", "+", 1, -1, CompareMethod.Binary);

			ACSUsername = Strings.Replace(reqParams["acsusername"], " ", "+", 1, -1, CompareMethod.Binary);
			ACSPassword = Strings.Replace(reqParams["acspassword"], " ", "+", 1, -1, CompareMethod.Binary);

			AKTicketID = Strings.Replace(reqParams["akticketid"], " ", "+", 1, -1, CompareMethod.Binary);

			//decrypt the params
			ID = HelpersNinjaTools.DecryptString(ID, decryptSaltKey);
			LIC = HelpersNinjaTools.DecryptString(LIC, decryptSaltKey);
			LCID = HelpersNinjaTools.DecryptString(LCID, decryptSaltKey);

			USER = HelpersNinjaTools.DecryptString(USER, decryptSaltKey);
			AUTH = HelpersNinjaTools.DecryptString(AUTH, decryptSaltKey);
			DISPLAY = HelpersNinjaTools.DecryptString(DISPLAY, decryptSaltKey);
			PASSWORD = HelpersNinjaTools.DecryptString(PASSWORD, decryptSaltKey);

			INTUSERNAME = HelpersNinjaTools.DecryptString(INTUSERNAME, decryptSaltKey);
			INTPASSWORD = HelpersNinjaTools.DecryptString(INTPASSWORD, decryptSaltKey);

			WINUSER = HelpersNinjaTools.DecryptString(WINUSER, decryptSaltKey);
			WORKGROUP = HelpersNinjaTools.DecryptString(WORKGROUP, decryptSaltKey);
			DOMAIN = HelpersNinjaTools.DecryptString(DOMAIN, decryptSaltKey);
			COMNAME = HelpersNinjaTools.DecryptString(COMNAME, decryptSaltKey);
			PCIP = HelpersNinjaTools.DecryptString(PCIP, decryptSaltKey);

			ACSUsername = HelpersNinjaTools.DecryptString(ACSUsername, decryptSaltKey);
			ACSPassword = HelpersNinjaTools.DecryptString(ACSPassword, decryptSaltKey);

			AKTicketID = HelpersNinjaTools.DecryptString(AKTicketID, decryptSaltKey);

			//hardcoded values
			echo = true;

			LCID = Conversions.ToString(Interaction.IIf(Versioned.IsNumeric(LCID), LCID, 1033));
			string languageId = LCID;
			string languageName = "";

			LICID.ParseLICID(ref languageId, ref languageName);
			LCID = languageId;
		}
	}

	private class Check
	{
        #region "_check"
        internal static bool CheckGlobalLicense()
		{
			pLicense = (XLicense.Lic) HttpContext.Current.Application["AppVarName_License"];
			if (pLicense.isValidLicence == false)
			{
				if (Operators.CompareString(pLicense.autoprovURL, "", false) == 0)
				{
					pLicense.autoprovURL = HelpersAutoprov.Common.GetAutoprovURL(HelpersAutoprov.Common.GetAutoprovUrlCaller.AutoProvisioning);
				}

				if (pLicense.seats == -1)
				{
					pLicense.seats = 0;
				}

				//default for saltKey
				if (Operators.CompareString(pLicense.saltKey, "", false) == 0)
				{
					pLicense.saltKey = "1234567890";
				}

				//default for Brand keys
				if (pLicense.Brands[0].BrandID == 0)
					pLicense.Brands[0].BrandID = (int)Brands.NINJAE;
				if (Operators.CompareString(pLicense.Brands[0].BrandName, "", false) == 0)
					pLicense.Brands[0].BrandName = "NinjaE";

				if ((pLicense.Brands.Count > 1) && pLicense.Brands[1].Enabled)
				{
					if (pLicense.Brands[1].BrandID == 0)
						pLicense.Brands[1].BrandID = (int)Brands.JUGGLER;
					if (Operators.CompareString(pLicense.Brands[1].BrandName, "", false) == 0)
						pLicense.Brands[1].BrandName = "Juggler";
				}
			}

			return true;
		}

		internal static bool CheckDbAccessiblity()
		{
			bool returnValue;
			bool isAccessible;

			isAccessible = SQL2.DbIsAccessible();

			if (isAccessible == false)
			{
				Outputs.ResponseErrorHTML(errorMessage.dbNotAccessible);
			}

			returnValue = isAccessible;
			return returnValue;
		}
		internal static bool CheckLIC()
		{
			bool returnValue;

			if (Operators.CompareString(pRequest.LIC, "", false) == 0)
			{
				Outputs.ResponseKey(MessageTypes.License, ErrorTypes.missingParameter);
				returnValue = false;
			}
			else
			{
				returnValue = true;
			}
			return returnValue;
		}
		internal static bool CheckID()
		{
			bool returnValue;

			if (Operators.CompareString(pRequest.ID, "", false) == 0)
			{
				Outputs.ResponseKey(MessageTypes.Identity, ErrorTypes.missingParameter);
				returnValue = false;
			}
			else
			{
				returnValue = true;
			}
			return returnValue;
		}
		internal static bool CheckScheme()
		{
			bool returnValue;

			if (Operators.CompareString(pScheme.GUID, "", false) == 0)
			{
				Outputs.ResponseKey(MessageTypes.Identity, ErrorTypes.schemeNotFound);
				returnValue = false;
			}
			else if ((pScheme.validUntil.Year > 1899) && (DateTime.Compare(pScheme.validUntil, DateAndTime.Today) < 0))
			{
				Outputs.ResponseKey(MessageTypes.demoprovTimeout, ErrorTypes.expired);
				returnValue = false;
			}
			else
			{
				returnValue = true;
			}
			return returnValue;
		}

		internal static void CheckAvailableLicenses(ref MessageTypes messageType, ref ErrorTypes erroType)
		{
			int timeoutSeconds = Math.Max(pLicense.pollTimer, pScheme.pollTimer);

			if (pLicense.activatePollTimer)
			{
				Queries2.XWCG.removeOldPolls(pScheme.GUID, timeoutSeconds);
			}

			DataSet pollData  = ((DataSet)HttpContext.Current.Application["AppVarName_PollData"]);
			DataTable pollSchemes = pollData.Tables["PollSchemes"];

			if (pLicense.seats == 0)
			{
				//no restriction about seats
			}
			else if (pLicense.seats == -1)
			{
				//general restriction about seats
				messageType = MessageTypes.maxLicences;
				erroType = ErrorTypes.maxSeats; //set the same error code as for max allowed licences
			}
			else if (pLicense.activatePollTimer && (!pLicense.allowDisablePolling || !pScheme.disablePoll))
			{
				//no restriction about polling
				//yes, we can check about general license boundaries
				int concurrentPolls = Queries2.Poll.GetActivePolls(timeoutSeconds, pollSchemes, "");

				if (pLicense.seats <= concurrentPolls)
				{
					messageType = MessageTypes.maxLicences;
					erroType = ErrorTypes.maxSeats;
				}
			}

			if (messageType == MessageTypes.NotSet)
			{
				//no general error restriction
				//but maybe the scheme is restricted
				if ((!pLicense.allowDisablePolling || !pScheme.disablePoll) && pScheme.maxLicences > 0 && pLicense.activatePollTimer)
				{
					int concurrentPolls = Queries2.Poll.GetActivePolls(timeoutSeconds, pScheme.GUID, "");
					if (pScheme.maxLicences <= concurrentPolls)
					{
						messageType = MessageTypes.maxLicences;
						erroType = ErrorTypes.maxSeats;
					}
				}
			}
		}

		internal static void CheckLicenseWillExpire(ref MessageTypes messageType, int willExpireDays)
		{
			if (DateTime.Compare(pLicenseValidUntil, DateTime.MinValue) != 0)
			{
				if ((DateAndTime.Year(pLicenseValidUntil) > 1899) &&
				    (DateTime.Compare(pLicenseValidUntil, DateAndTime.Today.AddDays(willExpireDays)) < 0))
				{
					messageType = MessageTypes.licExpires;
				}
			}
		}
		internal static void CheckMandatorLicenseWillExpire(ref MessageTypes messageType, int willExpireDays)
		{
			DateTime valid = pScheme.validUntil;
			if (valid.Year > 1899 & DateTime.Compare(pScheme.validUntil, DateAndTime.Today.AddDays(willExpireDays)) < 0)
			{
				messageType = MessageTypes.schemeExpires;
			}
		}
		#endregion
	}

	private class Outputs
	{
		internal static void ResponseErrorHTML(errorMessage err)
		{
			StringBuilder sb = new StringBuilder();

			sb.Append("<table cellpadding=\"0\" cellspacing=\"0\" style=\"width:100%;height:100%;\">");
			sb.Append("<tr>");
			sb.Append("<td align=\"center\">");

			switch (err)
			{
				case errorMessage.invalidLicence:
					sb.Append("Licence is not available or not valid or expired!<br>Please start up the Fabrikam Ninja Autoprovisioning Editor first in order to set licence data or load a valid licence!");
					break;
				case errorMessage.dbNotAccessible:
					//nothing
					break;
				default:
					sb.Append("&nbsp;");
					break;
			}

			sb.Append("</td>");
			sb.Append("</tr>");
			sb.Append("</table>");

			HTTP.ResponseString(sb.ToString());
		}

		internal static void ResponseKey(MessageTypes messageType, ErrorTypes errorType)
		{
			pScheme = new Scheme();
			ResponseKey(false, false, false, false, false, "", "", messageType, errorType);
		}
		internal static void ResponseKey(bool overwriteDisplayName, bool overwriteUsername, bool overwriteAuthUsername, bool overwritePassword, bool accountFound, string groupGUID, string accountGUID, MessageTypes messageType, ErrorTypes errorType)
		{
			string keyStr;
			byte[] file2Write;

			//generate kv dekl from request
			libParams @params = libParams.GetParams(pScheme.GUID, groupGUID);
			List<AprParamExtended> addList    = new List<AprParamExtended>();
			List<AprSkip>          skipList   = new List<AprSkip>();

			#region "Credentials"

			#region "Base parameters"

			//If no APR template found . add nessessary APR params
			if (@params.AprParams.Count == 0)
			{
				if (errorType == ErrorTypes.none)
				{
					errorType = ErrorTypes.templateNotFound;
				}

				if (messageType == MessageTypes.NotSet)
				{
					messageType = MessageTypes.Error;
				}

				@params = libParams.GetParams(messageType);
			}

			if (messageType == MessageTypes.NotSet)
			{
				Check.CheckAvailableLicenses(ref messageType, ref errorType);
			}
			if (messageType == MessageTypes.NotSet)
			{
				Check.CheckLicenseWillExpire(ref messageType, 5);
			}
			if (messageType == MessageTypes.NotSet)
			{
				Check.CheckMandatorLicenseWillExpire(ref messageType, 5);
			}
			#endregion

			bool bFetchOnlyValidUserAccounts;
			bool allowSkipOfBrandSpecificMessageURL;

			string autoProvURL2UseLater;

			string brand2UseLater;

			bool encryptPollParams2UseLater;
			bool appendLCID2UseLater;

			if (@params.AprParams.Count == 0)
			{
				errorType = ErrorTypes.defaultTemplateNotFound;
			}
			else
			{
			#region "DisplayName, Username, AuthUsername, Password"
			addList.Add(new AprParamExtended(string.Format("\\Accounts\\Account_{0}\\DisplayName", 0), pRequest.DISPLAY, overwriteDisplayName, true));
			addList.Add(new AprParamExtended(string.Format("\\Accounts\\Account_{0}\\Username", 0), pRequest.USER, overwriteUsername, true));
			addList.Add(new AprParamExtended(string.Format("\\Accounts\\Account_{0}\\AuthUsername", 0), pRequest.AUTH, overwriteAuthUsername, true));
			addList.Add(new AprParamExtended(string.Format("\\Accounts\\Account_{0}\\Password", 0), pRequest.PASSWORD, overwritePassword, true));
			#endregion

			#region "OverwriteUser"
			if (accountFound == true)
			{
				if (Operators.CompareString(accountGUID, "", false) > 0)
				{
					if (@params.ParamValueIsTrue(string.Format("\\Accounts\\Account_{0}\\OverwriteUser", 0)))
					{
						skipList.Add(new AprSkip(string.Format("\\Accounts\\Account_{0}\\DisplayName", 0), SkipListValue.Skip));
						skipList.Add(new AprSkip(string.Format("\\Accounts\\Account_{0}\\Username", 0), SkipListValue.Skip));
						skipList.Add(new AprSkip(string.Format("\\Accounts\\Account_{0}\\AuthUsername", 0), SkipListValue.Skip));
						skipList.Add(new AprSkip(string.Format("\\Accounts\\Account_{0}\\Password", 0), SkipListValue.Skip));
					}

					foreach (AccountCredentials credential in AutoprovLibs.v2.Queries.Accounts.GetAccountCredentials(accountGUID))
					{
						int credIdx = credential.CredentialsIndex;
						bool overwriteCredentials = (Operators.CompareString(credential.DisplayName, "", false) > 0
						                             || Operators.CompareString(credential.Username, "", false) > 0
						                             || Operators.CompareString(credential.AuthUsername, "", false) > 0
						                             || Operators.CompareString(credential.Password, "", false) > 0);

						addList.Add(new AprParamExtended(string.Format("\\Accounts\\Account_{0}\\DisplayName", credIdx), credential.DisplayName, overwriteCredentials, false));
						addList.Add(new AprParamExtended(string.Format("\\Accounts\\Account_{0}\\Username", credIdx), credential.Username, overwriteCredentials, false));
						addList.Add(new AprParamExtended(string.Format("\\Accounts\\Account_{0}\\AuthUsername", credIdx), credential.AuthUsername, overwriteCredentials, false));
						addList.Add(new AprParamExtended(string.Format("\\Accounts\\Account_{0}\\Password", credIdx), credential.Password, overwriteCredentials, false));
						if (credIdx > 0 && overwriteCredentials && @params.ParamValueIsTrue(string.Format("\\Accounts\\Account_{0}\\OverwriteUser", credIdx)))
						{
							skipList.Add(new AprSkip(string.Format("\\Accounts\\Account_{0}\\DisplayName", credIdx), SkipListValue.Skip));
							skipList.Add(new AprSkip(string.Format("\\Accounts\\Account_{0}\\Username", credIdx), SkipListValue.Skip));
							skipList.Add(new AprSkip(string.Format("\\Accounts\\Account_{0}\\AuthUsername", credIdx), SkipListValue.Skip));
							skipList.Add(new AprSkip(string.Format("\\Accounts\\Account_{0}\\Password", credIdx), SkipListValue.Skip));
						}
					}
				}
			}

            autoProvURL2UseLater = Conversions.ToString(Interaction.IIf(pLicense.enableFallback & Operators.CompareString(pLicense.serverGUID, "", false) > 0, string.Format("&server_guid={0}", pLicense.serverGUID), ""));
            string encPollACSUsername = HelpersNinjaTools.EncryptString(pRequest.ACSUsername, pLicense.saltKey);
            string encPollACSPassword = HelpersNinjaTools.EncryptString(pRequest.ACSPassword, pLicense.saltKey);

            #region "KeepAlive_PollFetchURL"
            encryptPollParams2UseLater = @params.ParamValueIsTrue("\\CompilerValue\\EncryptPollRequest");
            appendLCID2UseLater = @params.ParamValueIsTrue("\\CompilerValue\\AppendLCIDToPollURL");

            string replForEncPollURL = Conversions.ToString(Interaction.IIf(encryptPollParams2UseLater, "%%license_id%%", pRequest.LIC));

            string replacedForAppendLCIDPollURL = Conversions.ToString(Interaction.IIf(appendLCID2UseLater, "%%lcid%%", pRequest.LCID));
            string[] pollURLVars = { replForEncPollURL, replacedForAppendLCIDPollURL, pRequest.ID, accountGUID };


            string keepAlivePollFetchURL = Conversions.ToString(Interaction.IIf(encryptPollParams2UseLater, "?sc=1&lic={0}&lcid={1}&sch={2}&acc={3}&aid=---ActivationID---", "?lic={0}&lcid={1}&sch={2}&acc={3}&aid=---ActivationID---"));

            if (pLicense.AppendIsDemoToPollFetchURL)
            {
                keepAlivePollFetchURL += "&isdemo=%%IsDemoVersion%%";
            }
            string pollKAFetchParams = string.Format(keepAlivePollFetchURL, pollURLVars);

            string[] allKeepAliveVars = { pLicense.autoprovURL, "poll.aspx", pollKAFetchParams, autoProvURL2UseLater };
            string pollKAfetchFinalStr = string.Format("{0}{1}{2}{3}", allKeepAliveVars);

            if (pScheme.ACSActive)
            {
                pollKAfetchFinalStr += string.Format("&acs_username={0}&acs_password={1}", encPollACSUsername, encPollACSPassword);
            }

            addList.Add(new AprParamExtended("\\AutoProvisioning\\KeepAlivePollFetchURL", "", true, true));

            StringBuilder apkaSb = new StringBuilder();


            string pollKAfetchFinal2Str = string.Format("{0}{1}{2}{3}", pLicense.autoprovURL, "poll2.aspx", pollKAFetchParams, autoProvURL2UseLater);

            if (pScheme.ACSActive)
            {
                pollKAfetchFinal2Str += string.Format("&acs_username={0}&acs_password={1}", encPollACSUsername, encPollACSPassword);
            }

            apkaSb.Append(pollKAfetchFinalStr); // 0 = direct fetch -> poll.aspx
            for (short i = 0; i <= 4; i++)
            {
                apkaSb.Append("::" + pollKAfetchFinalStr);  // 1-5 = every 2 secs poll fetch
            }
            for (short i = 0; i <= 5; i++)
            {
                apkaSb.Append("::" + pollKAfetchFinal2Str);  // 6-11 = every 5 secs poll fetch
            }
            addList.Add(new AprParamExtended("\\AutoProvisioning\\KeepAlivePollFetchURLs", apkaSb.ToString(), true, true));
            #endregion


            #region "License Wizard config"
            bool wizardActivated        = false;
            string wizardConfig         = "";
            allowSkipOfBrandSpecificMessageURL = @params.ParamValueIsTrue("\\CompilerValue\\License\\Wizard\\Enabled");
            bFetchOnlyValidUserAccounts = @params.ParamValueIsTrue("\\CompilerValue\\License\\Wizard\\UseOnlyHttpRequests");

            bool forceLicenseURLs         = @params.ParamValueIsTrue("\\CompilerValue\\License\\Wizard\\ForceLicenseURLs");
            string forceLicenseURLsDomain = @params.GetParamValue("\\CompilerValue\\License\\Wizard\\ForceLicenseURLsList");

            Software.SetLicenseWizardValues(ref wizardActivated, ref wizardConfig,
                                            pLicense.Licensing.Enabled, pLicense.autoprovURL,
                                            pScheme.GUID, allowSkipOfBrandSpecificMessageURL,
                                            bFetchOnlyValidUserAccounts, forceLicenseURLs, forceLicenseURLsDomain);

            addList.Add(new AprParamExtended("\\License\\Wizard2\\Enabled", Conversions.ToString(Interaction.IIf(wizardActivated, 1, 0)), true, true));
            addList.Add(new AprParamExtended("\\License\\Wizard2\\Config", wizardConfig, true, true));
            #endregion

            #region "Contact-URLs"
            string contactURLs = @params.GetParamValue("\\System\\Contacts\\ContactURLs");
            if (Operators.CompareString(contactURLs, "", false) == 0)
            {
                string[] contactURLsParams = { "::", pLicense.autoprovURL, "contacts.aspx?id=<$tagstr>", autoProvURL2UseLater };
                contactURLs = string.Format("[URLS]{0}1={1}{2}{3}", contactURLsParams);
            }

            addList.Add(new AprParamExtended("\\System\\Contacts\\ContactURLs", contactURLs, true, true));
            #endregion

            #region "applyafterload message URL"
            string messageSuffix = "";
            if (messageType == MessageTypes.NotSet)
            {
            }
            else if (messageType == MessageTypes.licExpires)
            {
                messageSuffix = string.Format("?type={0}&lcid={1}&expires={2}", (int)messageType, pRequest.LCID, Strings.Format(pLicenseValidUntil, "dd.MM.yyyy"));
            }
            else
            {
                messageSuffix = string.Format("?type={0}&lcid={1}", (int)messageType, pRequest.LCID);
            }

            string[] applyMessageURLParams = { pLicense.autoprovURL, "message.aspx", messageSuffix, autoProvURL2UseLater };
            string applyMessageURL = string.Format("{0}{1}{2}{3}", applyMessageURLParams);
            addList.Add(new AprParamExtended("\\AutoProvisioning\\AfterAutoProvImportedMessageInfoURL", applyMessageURL, true, true));
            #endregion

            #region "monitoring info URL"
            string bandWidthURL = string.Format("{0}{1}{2}", pLicense.autoprovURL, "bandWidth.aspx", autoProvURL2UseLater);
            addList.Add(new AprParamExtended("\\Media\\Wizard\\BandWidthURL", bandWidthURL, true, true));
            #endregion

            #region "keep alive poll activated"
            int pollFetchActivated = 1;

            if (pLicense.activatePollTimer == true)
            {
                if (pLicense.allowDisablePolling && pScheme.disablePoll == true)
                {
                    pollFetchActivated = 0;
                }
            }
            else
            {
                pollFetchActivated = 0;
            }


            addList.Add(new AprParamExtended("\\AutoProvisioning\\KeepAlivePollActivated", Conversions.ToString(pollFetchActivated) , true, true));

            int timeoutSeconds = Math.Max(pLicense.pollTimer, pScheme.pollTimer);
            addList.Add(new AprParamExtended("\\AutoProvisioning\\KeepAlivePollTimerSeconds", Conversions.ToString(timeoutSeconds), true, true));
            #endregion

            #region "MULTICHANGES for InstanceManager, OneInstance-Mutex"
            brand2UseLater = @params.GetParamValue("\\CompilerValue\\BrandFileName");
            if (Operators.CompareString(brand2UseLater, "", false) > 0)
            {
                //conf-GUID is here equal to MessageWindow because of the solution in program, please don't change it
                addList.Add(new AprParamExtended("\\System\\ActivateParentInstanceWindowMessage", pScheme.GUID, true, true));
                addList.Add(new AprParamExtended("\\System\\OneInstanceMutexName", pScheme.GUID, true, true));
            }
            #endregion

            #region "Custom Login Enable/disable"
            if (accountFound == true)
            {
                if (@params.ParamValueIsTrue("\\Accounts\\CustomLogin\\Enabled"))
                {
                    addList.Add(new AprParamExtended("\\Accounts\\CustomLogin\\Enabled", Conversions.ToString(0), true, true));
                }
            }
            else
            {
                int accountsCounter = Queries2.XWCG.getSchemeAccountsCounter(pScheme.GUID);

                if (accountsCounter > 0)
                {
                    //avoid enumeration
                    @params.RemoveSkipItem(string.Format("\\Accounts\\Account_{0}\\Password", "0"), SkipListValue.RejectClear);
                    @params.RemoveSkipItem(string.Format("\\Accounts\\Account_{0}\\RememberIntUsername", "0"), SkipListValue.RejectClear);
                    addList.Add(new AprParamExtended(string.Format("\\Accounts\\Account_{0}\\Password", 0), "", true, false));
                    addList.Add(new AprParamExtended("\\Accounts\\Account_0\\IntPassword", "", true, false));
                    addList.Add(new AprParamExtended("\\Accounts\\CustomLogin\\RememberIntPassword", "0", true, false));

                    if (@params.ParamValueIsTrue("\\Accounts\\CustomLogin\\UseAutoProvFetchURL"))
                    {
                        addList.Add(new AprParamExtended("\\Accounts\\CustomLogin\\RememberPassword", "0", true, false));
                    }
                }
            }
            #endregion
			}
            #endregion
            #endregion

            #region "Parameters"
            string paramFilter = XLicense.GetParamValue(pLicense.Params, Parameter.registryLicensePath);
            bool showSetAsDefault = Operators.CompareString(XLicense.GetParamValue(pLicense.Params, Parameter.showSetAsDefaultCb), "1", false) == 0;
            bool showSetAsDefaultForSingleFetch = Operators.CompareString(XLicense.GetParamValue(pLicense.Params, Parameter.showSetAsDefaultCbForSingleFetch), "1", false) == 0;
            bool showViewXMLForSingleFetch = Operators.CompareString(XLicense.GetParamValue(pLicense.Params, Parameter.showViewXMLCbForSingleFetch), "1", false) == 0;
            bool showViewXMLForMultiFetch = Operators.CompareString(XLicense.GetParamValue(pLicense.Params, Parameter.showViewXMLCbForMultiFetch), "1", false) == 0;
            bool showViewInfoForSingleFetch = Operators.CompareString(XLicense.GetParamValue(pLicense.Params, Parameter.showViewInfoCbForSingleFetch), "1", false) == 0;
            bool showViewInfoForMultiFetch = Operators.CompareString(XLicense.GetParamValue(pLicense.Params, Parameter.showViewInfoCbForMultiFetch), "1", false) == 0;
            bool registerLicenseOnlineStartup = Operators.CompareString(XLicense.GetParamValue(pLicense.Params, Parameter.registerLicenseOnlineStartup), "1", false) == 0;

            addList.Add(new AprParamExtended(HelpersAutoprov.Params.GetParamString(Parameter.registryLicensePath, false), paramFilter, true, true));
            if (!showSetAsDefault)
            {
                addList.Add(new AprParamExtended(HelpersAutoprov.Params.GetParamString(Parameter.showSetAsDefaultCb, false), "0", true, true));
            }
            if (!showSetAsDefaultForSingleFetch)
            {
                addList.Add(new AprParamExtended(HelpersAutoprov.Params.GetParamString(Parameter.showSetAsDefaultCbForSingleFetch, false), "0", true, true));
            }
            if (!showViewXMLForSingleFetch)
            {
                addList.Add(new AprParamExtended(HelpersAutoprov.Params.GetParamString(Parameter.showViewXMLCbForSingleFetch, false), "0", true, true));
            }
            if (!showViewXMLForMultiFetch)
            {
                addList.Add(new AprParamExtended(HelpersAutoprov.Params.GetParamString(Parameter.showViewXMLCbForMultiFetch, false), "0", true, true));
            }
            if (!showViewInfoForSingleFetch)
            {
                addList.Add(new AprParamExtended(HelpersAutoprov.Params.GetParamString(Parameter.showViewInfoCbForSingleFetch, false), "0", true, true));
            }
            if (!showViewInfoForMultiFetch)
            {
                addList.Add(new AprParamExtended(HelpersAutoprov.Params.GetParamString(Parameter.showViewInfoCbForMultiFetch, false), "0", true, true));
            }
            if (!registerLicenseOnlineStartup)
            {
                addList.Add(new AprParamExtended(HelpersAutoprov.Params.GetParamString(Parameter.registerLicenseOnlineStartup, false), "0", true, true));
            }
            addList.Add(new AprParamExtended("\\Updates2\\Config", pLicense.autoprovURL + "update.aspx?sessionid=<$sessionid>&str=<encrypt(aid=<$activation_id>;licid=<$license_id>;lcid=<$lcid>;tagstr=<$tagstr>;winuser=<$winuser>;localip=<$winlocalip>;vid=<$appversion>;user=<$username>,<$sessionid>)>", true, false));

            #region "Recording file"
            string uRecFilePath = @params.GetParamValue("\\System\\Recording\\UserLocation");
            if (Operators.CompareString(uRecFilePath, "", false) > 0)
            {
                addList.Add(new AprParamExtended("\\System\\Recording\\UserLocation", Strings.Replace(uRecFilePath, "%%Username%%", pRequest.USER, 1, -1, CompareMethod.Binary), true, true));
            }

            string autoRecFilePath = @params.GetParamValue("\\System\\Recording\\AutoLocation");
            if (Operators.CompareString(autoRecFilePath, "", false) > 0)
            {
                addList.Add(new AprParamExtended("\\System\\Recording\\AutoLocation", Strings.Replace(autoRecFilePath, "%%Username%%", pRequest.USER, 1, -1, CompareMethod.Binary), true, true));
            }
            #endregion

            #region "no valid user-account"
            //IsDemoVersion to 1
            //If there is no valid account and the menu parameter is set to fetch only valid user accounts
            //(And only in this case). then we set IsDemoVersion to 1 in the default licence template file.
            //So, if there is a valid account in DB or the above parameter isn't set, then you can add to
            //licence template file to IsDemoVersion, and 0 will be overwritten, if there is a valid user
            //account or the above parameter isn't set
            bFetchOnlyValidUserAccounts = @params.ParamValueIsTrue("\\CompilerValue\\FetchOnlyValidUserAccounts");

            if (!pLicense.isValidLicence)
            {
                addList.Add(new AprParamExtended("\\System\\IsDemoVersion", "1", true, true));
            }
            else if (errorType != ErrorTypes.none) //this tells about an error
            {
                addList.Add(new AprParamExtended("\\System\\IsDemoVersion", "1", true, true));
            }
            else if (bFetchOnlyValidUserAccounts && !accountFound)
            {
                addList.Add(new AprParamExtended("\\System\\IsDemoVersion", "1", true, true));
            }
            else
            {
                addList.Add(new AprParamExtended("\\System\\IsDemoVersion", "0", true, true));

                Queries2.XWCG.addPollRequest(pRequest.LIC, Conversions.ToInteger(pRequest.LCID), pScheme.GUID, "", false);
            }
            #endregion


			#endregion

            #region "BEGIN ACS Support"
            if (string.Compare(pRequest.ACSUsername, "", false) > 0 && string.Compare(pRequest.ACSPassword, "", false) > 0 && pScheme.ACSActive == true && string.Compare(pScheme.ACSServer, "", false) > 0)
            {
                RequestACSParams(ref @params);
            }
            #endregion
            #region "BEGIN Final Parameter Calculations: Merge KV list, SKIP list and finally, write out as string"

            foreach (AprSkip as1 in @params.AprSkipList)
            {
                if (skipList.Find(x => HelpersObnorelPublic.Common.StringsEqual(x.Name, as1.Name)) == null)
                {
                    skipList.Add(as1);
                }
            }

            foreach (AprParam item in @params.BaseParams.AprParams)
            {
                if (@params.AprSkipList.Find(x => HelpersObnorelPublic.Common.StringsEqual(x.Name, item.Name)) == null && @params.AprParams.Find(x => HelpersObnorelPublic.Common.StringsEqual(x.Name, item.Name)) == null)
                {
                    skipList.Add(new AprSkip(item.Name, SkipListValue.Keep));
                }
            }

            foreach (AprSkip @as in skipList.FindAll(x => x.ValueType == SkipListValue.DefaultValue))
            {
                @as.ValueType = SkipListValue.Skip;
                AprParam param1 = @params.AprParams.Find(x => HelpersObnorelPublic.Common.StringsEqual(x.Name, @as.Name));
                if (param1 != null)
                {
                    AprParam param2 = @params.BaseParams.AprParams.Find(x => HelpersObnorelPublic.Common.StringsEqual(x.Name, param1.Name));

                    if (param2 != null)
                    {
                        param1.Value = param2.Value;
                    }
                }
            }

            @params.ConcatParams(addList); //add also keealive, ...
            @params.ConcatSkips(skipList);

            #region "removing some branded stuff"
            if (pLicense.enableBranding == false || pScheme.isBrand == false)
            {
                RemoveBrandParams(ref @params);
            }
            #endregion

            @params.AprSkipList.RemoveAll(x => Operators.CompareString(x.Name, "\\Accounts\\Account_0\\PersistCallID", false) == 0);
            @params.AprSkipList.RemoveAll(x => Operators.CompareString(x.Name, "\\Accounts\\Account_1\\PersistCallID", false) == 0);

            @params.AprSkipList.RemoveAll(x => Operators.CompareString(x.Name, "\\Accounts\\RegisterWizard\\ConfigURLs", false) == 0);
            @params.AprSkipList.RemoveAll(x => Operators.CompareString(x.Name, "\\Brand\\PreCheckURLs", false) == 0);
            @params.AprSkipList.RemoveAll(x => Operators.CompareString(x.Name, "\\AutoProvisioning\\FetchURLs", false) == 0);
            @params.AprSkipList.RemoveAll(x => Operators.CompareString(x.Name, "\\AutoProvisioning\\KeepAlivePollActivated", false) == 0);
            @params.AprSkipList.RemoveAll(x => Operators.CompareString(x.Name, "\\AutoProvisioning\\KeepAlivePollFetchURLs", false) == 0);
            @params.AprSkipList.RemoveAll(x => Operators.CompareString(x.Name, "\\AutoProvisioning\\KeepAlivePollTimerSeconds", false) == 0);
            @params.AprSkipList.RemoveAll(x => Operators.CompareString(x.Name, "\\CompilerValue\\License\\Wizard\\AlternativeBrandIDs", false) == 0);
            @params.AprSkipList.RemoveAll(x => Operators.CompareString(x.Name, "\\CompilerValue\\License\\Wizard\\AlternativeXKY_1GUIDS", false) == 0);
            @params.AprSkipList.RemoveAll(x => Operators.CompareString(x.Name, "\\CompilerValue\\License\\Wizard\\AlternativeXKY_2GUIDS", false) == 0);
            @params.AprSkipList.RemoveAll(x => Operators.CompareString(x.Name, "\\CompilerValue\\License\\Wizard\\ForceLicenseURLsList", false) == 0);

            @params.AprSkipList.RemoveAll(x => Operators.CompareString(x.Name, "\\License\\UnregisterConfig", false) == 0);
            @params.AprSkipList.RemoveAll(x => Operators.CompareString(x.Name, "\\License\\Wizard\\ConfigURLs", false) == 0);
            @params.AprSkipList.RemoveAll(x => Operators.CompareString(x.Name, "\\License\\Wizard\\Enabled", false) == 0);
            @params.AprSkipList.RemoveAll(x => Operators.CompareString(x.Name, "\\Media\\Monitoring\\DedicatedMonitorIPs", false) == 0);

            @params.AprSkipList.RemoveAll(x => Operators.CompareString(x.Name, "\\System\\IsDemoVersion", false) == 0); //we don't allow to overwrite is demo

            keyStr = @params.ToString();
            #endregion

            if (pRequest.echo)
            {
                StringBuilder echoSb = new StringBuilder();
                if (string.Compare(pRequest.WINUSER + pRequest.WORKGROUP + pRequest.DOMAIN + pRequest.COMNAME + pRequest.PCIP, "", false) != 0)
                {
                    var dumpPcInfo = new System.Collections.ArrayList
                    {
                        "----------------- PC Info -----------------",
                        string.Concat(@"\\Windows user=", HttpUtility.HtmlEncode(pRequest.WINUSER)),
                        string.Concat(@"\\Workgroup=", HttpUtility.HtmlEncode(pRequest.WORKGROUP)),
                        string.Concat(@"\\Domain=", HttpUtility.HtmlEncode(pRequest.DOMAIN)),
                        string.Concat(@"\\Computer name=", HttpUtility.HtmlEncode(pRequest.COMNAME)),
                        string.Concat(@"\\PC-IP=", HttpUtility.HtmlEncode(pRequest.PCIP)),
                        string.Empty,
                        string.Empty
                    };

                    echoSb.Append(HelpersObnorelPublic.Common.ArrayToString(dumpPcInfo, "<br>"));
                }

                if (errorType != ErrorTypes.none)
                {
                    echoSb.Insert(0, "------------- Error Parameter -------------<br><br>");
                }
                else
                {
                    echoSb.Insert(0, "------------- Phone Parameter -------------<br><br>");
                }

                keyStr = Strings.Replace(HttpUtility.HtmlEncode(keyStr), "|", "<br>", 1, -1, CompareMethod.Binary);
                keyStr = Strings.Replace(keyStr, "::", "<br>#", 1, -1, CompareMethod.Binary);

                echoSb.Append(keyStr);

                HTTP.ResponseString(echoSb.ToString());
            }
            else
            {
                Queries2.XWCG.addLog(pScheme.GUID, accountGUID, pRequest.LIC, pRequest.LCID, "", "", "", "", pRequest.DISPLAY, pRequest.USER, pRequest.AUTH, pRequest.PASSWORD, pRequest.INTUSERNAME, pRequest.INTPASSWORD, errorType, keyStr);

                string alternativeAprPath = @params.GetParamValue("\\CompilerValue\\AlternativeAPR");
                if (Operators.CompareString(alternativeAprPath, "", false) > 0)
                {
                    pAprTemplatePath = alternativeAprPath;
                }

                string bufferFileName     = "";
                int bufferFileNameRefCount = 0;
                file2Write = HelpersNinjaTools.GenerateKeyBuffer(ref bufferFileName, ref bufferFileNameRefCount, pAprTemplatePath, keyStr, "");

                if (file2Write != null && file2Write.Length > 0)
                {
                    HTTP.ResponseBYTE(file2Write, pDownloadFileName);
                }
                else if (Operators.CompareString(bufferFileName, "", false) > 0)
                {
                    HTTP.ResponseString(bufferFileName);
                }
            }
        }

		#region ACS
		private static void RequestACSParams(ref libParams @params)
		{
			bool logBootstrap = string.Compare(Consts.g_WC_ACS_REQUESTS_LOG_BOOTSTRAP, "1", false) == 0;
			bool overrideUrl = false;
			string logFolder = Path.Combine(HttpContext.Current.Request.PhysicalApplicationPath, Consts.g_WC_ACS_REQUESTS_LOG_FOLDER);

			ArrayList results = HelpersAutoprov.ACS.RequestParams(
				pScheme.ACSServer,
				pScheme.GUID,
				pRequest.LIC,
				Conversions.ToInteger(pRequest.LCID),
				pRequest.ACSUsername,
				pRequest.ACSPassword,
				EventCodes.UserRequestSchemes,
				logBootstrap,
				overrideUrl,
				logFolder);

			if (results != null)
			{
				foreach (ACSParam param in results)
				{
					string name     = "";
					string value    = param.Value;

					if (Operators.CompareString(param.Name, "FaultCode", false) == 0)
					{
						name = "\\ProjectSpecial\\ACSAuth\\ErrorCode\\FaultCode";
					}
					else if (Operators.CompareString(param.Name, "FaultString", false) == 0)
					{
						name = "\\ProjectSpecial\\ACSAuth\\ErrorCode\\FaultString";
					}
					else if (Operators.CompareString(param.Name, "Error", false) != 0)
					{
						name = param.Name;
					}

					if (Operators.CompareString(name, "", false) > 0)
					{
						@params.SetParamValue(name, value, true, true);
						@params.SetSkipValue(name, SkipListValue.Skip, true, true);
					}
				}
			}
		}
		#endregion

		private static void RemoveBrandParams(ref libParams @params)
		{
			foreach (string brandParam in AutoprovConsts.Params.BrandParams)
			{
				@params.AprParams.RemoveAll(x => HelpersObnorelPublic.Common.StringsEqual(brandParam, x.Name));
			}
		}
	}
	#endregion

    private void Page_Init(object sender, EventArgs e)
	{
        Response.Cache.SetCacheability(System.Web.HttpCacheability.NoCache);

		if ( !Check.CheckGlobalLicense() )
			return;
		pRequest = new RequestUrlParams(pUseCryptedParams, pLicense.saltKey);

		if (!Check.CheckLIC() )
			return;

		if (!Check.CheckID() )
			return;

		pScheme = new Scheme(xwcg.getScheme(pRequest.ID));

		if (!Check.CheckScheme() )
			return;

		//only allow to disable polling, if its'activated within license file
		//only allow to disable polling, if license and scheme is configured to allow this option
		pScheme.disablePoll = pLicense.allowDisablePolling && pScheme.disablePoll;

		//not only if activated in scheme config, also activate ACS within license
		pScheme.ACSActive = pScheme.ACSActive && HelpersAutoprov.XLicense.ModuleIsenabled(pLicense, Modules.ACS);

		generateKey();
    }

	#region "generateKey"

	private void generateKey()
    {
		DataRow dr     = null;
		bool accountFound     = false;
		string accountGUID    = "";
		string groupGUID      = "";
		bool overwriteDisplayName    = true;
		bool overwriteUsername       = true;
		bool overwriteAuthUsername   = true;
		bool overwritePassword       = true;
		bool bAccDel = false;
		if (Operators.CompareString(pRequest.WINUSER, "", false) > 0 || Operators.CompareString(pRequest.WORKGROUP, "", false) > 0 || Operators.CompareString(pRequest.DOMAIN, "", false) > 0 || Operators.CompareString(pRequest.COMNAME, "", false) > 0 || Operators.CompareString(pRequest.PCIP, "", false) > 0)
		{
			dr = xwcg.getAccount(ref bAccDel,
			                     pScheme.GUID,
			                     pRequest.WINUSER,
			                     pRequest.WORKGROUP,
			                     pRequest.DOMAIN,
			                     pRequest.COMNAME,
			                     pRequest.PCIP);
		}

		if (dr == null)
		{
			//get username & password from http-request, if provided
			if (Operators.CompareString(pRequest.INTUSERNAME, "", false) > 0 || Operators.CompareString(pRequest.INTPASSWORD, "", false) > 0)
			{
				dr = xwcg.getAccount(pScheme.GUID,
				                     pRequest.INTUSERNAME,
				                     pRequest.INTPASSWORD);

			}

			//or get credentials from http-request, but check in the next step the password as authentification -> anti enumeration attack
			else if ((pScheme.forceDisplayName && Operators.CompareString(pRequest.DISPLAY, "", false) > 0) ||
			         (pScheme.forceUsername && Operators.CompareString(pRequest.USER, "", false) > 0) ||
			         (pScheme.forceAuthUsername && Operators.CompareString(pRequest.AUTH, "", false) > 0) ||
			         (pScheme.forcePassword && Operators.CompareString(pRequest.PASSWORD, "", false) > 0))
			{
				dr = xwcg.getAccount(pScheme.GUID,
				                     -(pScheme.forceDisplayName ? 1 : 0),
				                     -(pScheme.forceUsername ? 1 : 0),
				                     -(pScheme.forceAuthUsername ? 1 : 0),
				                     -(pScheme.forcePassword ? 1 : 0),
				                     pRequest.DISPLAY,
				                     pRequest.USER,
				                     pRequest.AUTH,
				                     pRequest.PASSWORD);
			}
			//not validate or don't get username & password -> with it, overwrite disp. name, auth. username, ...
			else
			{
				overwriteDisplayName     = pScheme.forceDisplayName;
				overwriteUsername        = pScheme.forceUsername;
				overwriteAuthUsername    = pScheme.forceAuthUsername;
				overwritePassword        = pScheme.forcePassword;
			}
		}

		if (dr != null)
		{
			accountFound    = true;
			accountGUID     = Conversions.ToString(dr["GUID"]);
			groupGUID       = Conversions.ToString(dr["GroupGUID"]);
		}

		if (dr != null && (bAccDel || Operators.CompareString(pRequest.INTUSERNAME, "", false) > 0 || Operators.CompareString(pRequest.INTPASSWORD, "", false) > 0))
		{
			pRequest.USER       = Conversions.ToString(dr["username"]);
			pRequest.DISPLAY    = Conversions.ToString(dr["displayName"]);
			pRequest.AUTH       = Conversions.ToString(dr["authUsername"]);
			pRequest.PASSWORD   = Conversions.ToString(dr["password"]);
		}

		if (Operators.CompareString(pRequest.AKTicketID, "", false) > 0)
		{
			string sipUserName = "", sipDisplayName = "", sipPassword = "";
			if (xwcg.GetSipCredentialsFrom_ak_credentials(pRequest.AKTicketID, ref sipUserName, ref sipPassword, ref sipDisplayName))
			{
				pRequest.USER       = sipUserName;
				pRequest.DISPLAY    = sipDisplayName;
				pRequest.PASSWORD   = sipPassword;
			}

		}

		Outputs.ResponseKey(overwriteDisplayName, overwriteUsername, overwriteAuthUsername, overwritePassword, accountFound, groupGUID, accountGUID, MessageTypes.NotSet, ErrorTypes.none);
	}

	#endregion
}
