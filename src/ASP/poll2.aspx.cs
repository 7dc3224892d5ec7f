using System;
using System.Data;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using HelpersAutoprov.IncomingParams;
using AutoprovLibs.v1;
using Microsoft.VisualBasic;
using System.Xml;
using System.Xml.XPath;
using System.Collections.Generic;
using HelpersAutoprov;
using System.Text;
using HelpersObnorelPublic;
using Microsoft.VisualBasic.CompilerServices;
using ASP;

public class poll2 : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
	public poll2()
	{
		this.Load += new EventHandler(this.Page_Load);
	}

	protected new System.Web.Profile.DefaultProfile Profile
	{
		get
		{
			return (System.Web.Profile.DefaultProfile) this.Context.Profile;
		}
	}

	protected new global_asax ApplicationInstance
	{
		get
		{
			return (global_asax) this.Context.ApplicationInstance;
		}
	}

	private HelpersAutoprov.XLicense.Lic pXlic;

	private enum Errors
	{
		NotSet,
		DBIsNotAccessible,
		CannotLoadAutoprovisionigLicense,
		EmptyLICID,
		EmptySchemeGUID,
		WrongLICID,
		LicenseSeatsNegative,
		TooMuchPolls,
		NotEnoughSeatsForLicense,
		NoActiveScheme,
		NotEnoughSeatsForScheme,
		NoPollFoundForScheme,
		SomethingElseIsFuckedOff,
		TryCatch
	}

	private void Page_Load(object sender, System.EventArgs e)
	{
		try {
			bool schemeSwitching = false;
			poll2.Errors err = poll2.Errors.NotSet;
			this.Response.Cache.SetCacheability(System.Web.HttpCacheability.NoCache);
			
			try {
				pXlic = (HelpersAutoprov.XLicense.Lic)Application["AppVarName_License"];
			} catch (System.Exception objerror) {
				this.ResponsePoll(new Poll(Request.QueryString, ""), poll2.Errors.CannotLoadAutoprovisionigLicense, false, "");
				return;
			}
			
			HelpersAutoprov.IncomingParams.Poll URLParams;
			int seats;
			System.Data.DataSet PollData;
			bool profilesAreLoaded;
			
			while (true) {
				URLParams = new HelpersAutoprov.IncomingParams.Poll(Request.QueryString, pXlic.saltKey);
				
				if (Operators.CompareString(URLParams.SchemeGUID, "", false) == 0) {
					this.ResponsePoll(URLParams, poll2.Errors.EmptySchemeGUID, false, "");
					return;
				}
				
				if (Operators.CompareString(URLParams.LICID, "", false) == 0) {
					this.ResponsePoll(URLParams, poll2.Errors.EmptyLICID, false, "");
					return;
				}
				
				seats = pXlic.seats;
				
				if (pXlic.Err != HelpersAutoprov.XLicense.Enums.LicError.NoError) {
					seats = 0;
				}
				
				PollData = (System.Data.DataSet)Application["AppVarName_PollData"];
				
				profilesAreLoaded = (Operators.CompareString(URLParams.Profile.Scheme.GUID, "", false) > 0 & URLParams.Profile.Scheme.active & (URLParams.Profile.Scheme.validUntil.Year == 1899 | DateTime.Compare(URLParams.Profile.Scheme.validUntil, DateAndTime.Today.AddDays(-1)) > 0));
				
				if (profilesAreLoaded | schemeSwitching) {
					break;
				}
				
				if (!HelpersObnorelPublic.SQL2.DbIsAccessible()) {
					this.ResponsePoll(URLParams, poll2.Errors.DBIsNotAccessible, false, "");
					return;
				}
				
				HelpersAutoprov.Application.SetApplicationGlobalVariable("AppVarName_Profiles", true);
				
				schemeSwitching = true;
			}
			
			if (!profilesAreLoaded) {
				this.ResponsePoll(URLParams, poll2.Errors.NoActiveScheme, false, "");
				return;
			}
			
			bool profileLicensingEnabled = (Operators.CompareString("1", HelpersAutoprov.PhoneParams.GetAprParamValue(URLParams.Profile.AprParams, "\\CompilerValue\\License\\Wizard\\Enabled"), false) == 0);
			
			if (seats < 0) {
				this.ResponsePoll(URLParams, poll2.Errors.LicenseSeatsNegative, profileLicensingEnabled, "");
				return;
			}
			
			int noOfPolls;
			
			if (seats > 0 & !URLParams.IsDemo) {
				noOfPolls = Queries2.Poll.GetActivePolls(pXlic.pollTimer, HelpersAutoprov.Profiles.GetSchemes(), URLParams.LICID);
				
				if (seats <= noOfPolls) {
					this.ResponsePoll(URLParams, poll2.Errors.NotEnoughSeatsForLicense, profileLicensingEnabled, "");
					return;
				}
			}
			
			if (!URLParams.IsDemo) {
				int maxlicences = URLParams.Profile.Scheme.maxLicences;
				int polltimer   = URLParams.Profile.Scheme.pollTimer;
				
				if (polltimer == 0) {
					polltimer = pXlic.pollTimer;
				}
				
				noOfPolls = Queries2.Poll.GetActivePolls(polltimer, URLParams.SchemeGUID, URLParams.LICID);
				
				if (maxlicences > 0 & maxlicences <= noOfPolls) {
					this.ResponsePoll(URLParams, poll2.Errors.NotEnoughSeatsForScheme, profileLicensingEnabled, "");
					return;
				}
			}
			
			if (!URLParams.IsDemo) {
				try {
					Queries2.XWCG.addPollRequest(URLParams.LICID, URLParams.LCID, URLParams.SchemeGUID, URLParams.AccountGUID, Consts.g_WC_LOG_POLLS);
				} catch (System.Exception objerror) {
				}
			}
			
			try {
				this.ACSPoll(URLParams, profileLicensingEnabled, URLParams.SchemeGUID, URLParams.LICID, URLParams.LCID, URLParams.ACSUsername, URLParams.ACSPassword, pXlic);
			} catch (System.Exception objerror) {
			}
			
			if (Operators.CompareString(URLParams.SchemeGUID, "", false) > 0 | Operators.CompareString(URLParams.AccountGUID, "", false) > 0) {
				bool accountFound = false;
				
				AutoprovConsts.Polls pollIndex = AutoprovConsts.Polls.nothing;
				
				string pollActionId = "";
				string pollMessageId = "";
				string pollMessage = "";
				
				bool hasMessageBody = false;
				
				System.Data.DataRow[] drPollMessages = null;
				
				if (Operators.CompareString(URLParams.AccountGUID, "", false) > 0) {
					DataRow[] drPollAccounts = PollData.Tables["PollAccounts"].Select(string.Format("GUID='{0}'", FilterLiteral(URLParams.AccountGUID)));
					
					if (drPollAccounts.Length > 0) {
						accountFound = true;
						
						pollIndex = (AutoprovConsts.Polls) Conversions.ToInteger(drPollAccounts[0]["pollIndex"]);
						
						string AccountGroupGUID = Conversions.ToString(drPollAccounts[0]["GroupGUID"]);
						
						DataRow[] drPollGroups = PollData.Tables["PollGroups"].Select(string.Format("GUID='{0}'", FilterLiteral(AccountGroupGUID)));
						
						if (drPollGroups.Length > 0 && (pollIndex == AutoprovConsts.Polls.offline | Conversions.ToBoolean(drPollGroups[0]["priorPoll"]))) {
							pollIndex = (AutoprovConsts.Polls) Conversions.ToInteger(drPollGroups[0]["pollIndex"]);
						}
						
						if (pollIndex == AutoprovConsts.Polls.offline | URLParams.Profile.Scheme.priorPoll) {
							pollIndex = (AutoprovConsts.Polls) URLParams.Profile.Scheme.pollIndex;
						}
						
						if (PollData.Tables["PollMessages"].Rows.Count > 0) {
							string queryMsg = string.Format("AccountGUID='{0}' AND MessageDateLimit>'{1}'", FilterLiteral(URLParams.AccountGUID), HelpersObnorelPublic.Common.MySqlDate(DateAndTime.Now, true));
							drPollMessages = PollData.Tables["PollMessages"].Select(queryMsg, "CreatedDate ASC");
							
							if (drPollMessages.Length == 0) {
								queryMsg = string.Format("GroupGUID='{0}' AND MessageDateLimit>'{1}'", FilterLiteral(AccountGroupGUID), HelpersObnorelPublic.Common.MySqlDate(DateAndTime.Now, true));
								drPollMessages = PollData.Tables["PollMessages"].Select(queryMsg, "CreatedDate ASC");
							}
						}
					}
				}
				
				if (!accountFound) {
					pollIndex = (AutoprovConsts.Polls) URLParams.Profile.Scheme.pollIndex;
				}
				
				if (drPollMessages == null || drPollMessages.Length == 0) {
					if (PollData.Tables["PollMessages"].Rows.Count > 0) {
						string queryMsg = string.Format("SchemeGUID='{0}' AND MessageDateLimit>'{1}'", FilterLiteral(URLParams.SchemeGUID), HelpersObnorelPublic.Common.MySqlDate(DateAndTime.Now, true));
						drPollMessages = PollData.Tables["PollMessages"].Select(queryMsg, "CreatedDate ASC");
					}
				}
				
				if (pollIndex > AutoprovConsts.Polls.nothing) {
					//Reload
					string reloadQuery = "";
					
					if (Operators.CompareString(URLParams.AccountGUID, "", false) > 0) {
						reloadQuery = string.Format("AccountGUID='{0}' AND PollDateLimit>'{1}'", FilterLiteral(URLParams.AccountGUID), HelpersObnorelPublic.Common.MySqlDate(DateAndTime.Now, true));
					} else {
						reloadQuery = string.Format("SchemeGUID='{0}' AND PollDateLimit>'{1}'", FilterLiteral(URLParams.SchemeGUID), HelpersObnorelPublic.Common.MySqlDate(DateAndTime.Now, true));
					}
					
					DataRow[] drPollReloads = PollData.Tables["PollReloads"].Select(reloadQuery);
					
					if (drPollReloads.Length > 0 && Operators.ConditionalCompareObjectGreater(drPollReloads[0]["PollActionID"], "", false)) {
						pollIndex = AutoprovConsts.Polls.actionId;
						pollActionId = Conversions.ToString(drPollReloads[0]["PollActionID"]);
					}
					
					//Message
					if (drPollMessages != null && drPollMessages.Length > 0) {
						pollMessageId = Conversions.ToString(drPollMessages[0]["PollMessageID"]);
						
						string MessageGuid = Conversions.ToString(drPollMessages[0]["GUID"]);
						string EditorGUID = Conversions.ToString(drPollMessages[0]["MessageEditorGUID"]);
						
						DataRow[] drPollMessageEditor = PollData.Tables["PollMessageEditor"].Select(string.Format("GUID='{0}'", FilterLiteral(EditorGUID)));
						
						if (drPollMessageEditor.Length > 0) {
							string messageBody = Conversions.ToString(drPollMessageEditor[0]["Message"]);
							messageBody = HelpersObnorelPublic.Common.Base64Encode(messageBody, HelpersObnorelPublic.Common.Base64Coding.Base64String);
							
							string messagePosition = Enum.GetName(typeof(AutoprovConsts.Intern.MessagePosition), drPollMessageEditor[0]["Position"]);
							
							StringBuilder strBuilder = new StringBuilder();
							strBuilder.Append("<Message");
							strBuilder.AppendFormat(" Width=\"{0}\"", drPollMessageEditor[0]["Width"]);
							strBuilder.AppendFormat(" Height=\"{0}\"", drPollMessageEditor[0]["Height"]);
							strBuilder.AppendFormat(" Modal=\"{0}\"", drPollMessageEditor[0]["Modal"]);
							strBuilder.AppendFormat(" FadeInMS=\"{0}\"", drPollMessageEditor[0]["FadeInMs"]);
							strBuilder.AppendFormat(" FormBorder=\"{0}\"", drPollMessageEditor[0]["FormBorder"]);
							strBuilder.AppendFormat(" Position=\"{0}\"", messagePosition);
							strBuilder.AppendFormat(" TopMost=\"{0}\"", drPollMessageEditor[0]["TopMost"]);
							strBuilder.AppendFormat(">{0}</Message>", messageBody);
							
							pollMessage = strBuilder.ToString();
							
							hasMessageBody = (Operators.CompareString(messageBody, "", false) > 0);
						}
					}
				}
				
				this.ResponsePoll(URLParams, profileLicensingEnabled, pollIndex, pollActionId, pollMessageId, pollMessage, hasMessageBody);
				return;
			}
			
		} catch (System.Exception objerror) {
			string saltKey = "";
			
			if (pXlic != null) {
				saltKey = pXlic.saltKey;
			}
			
			HelpersAutoprov.IncomingParams.Poll URLParams = new HelpersAutoprov.IncomingParams.Poll(Request.QueryString, saltKey);
			this.ResponsePoll(URLParams, poll2.Errors.TryCatch, false, objerror.Message + (objerror.InnerException != null ? objerror.InnerException.Message : ""));
		}
		
	}

	private static string FilterLiteral(string value)
	{
		return value == null ? "" : value.Replace("'", "''");
	}

	private void ResponsePoll(HelpersAutoprov.IncomingParams.Poll URLParams, Errors err, bool profileLicensingEnabled, string reasonOfOffline = "")
	{
		string xml = this.GetPollXml(URLParams, err, profileLicensingEnabled, AutoprovConsts.Polls.nothing, "", "", "", false);
		
		if (Consts.g_WC_LOG_POLLS) {
			StringBuilder strBuilder = new StringBuilder();
			strBuilder.AppendFormat("Poll1: {0}", "Offline");
			strBuilder.AppendFormat(" - Error: {0}", System.Enum.GetName(typeof(poll2.Errors), err));
			strBuilder.AppendFormat(" - Reason for offline: {0}", reasonOfOffline);
			strBuilder.AppendFormat(" - PhoneID: {0}", URLParams.LICID);
			strBuilder.AppendFormat(" - SchemeGUID: {0}", URLParams.SchemeGUID);
			strBuilder.AppendFormat(" - AccountGUID: {0}", URLParams.AccountGUID);
			
			HelpersAutoprov.Log.WritePollLog(strBuilder.ToString(), this.Request.Url.ToString(), "");
		}
		HelpersObnorelPublic.HTTP.ResponseString(xml);
	}

	private void ResponsePoll(HelpersAutoprov.IncomingParams.Poll URLParams, bool profileLicensingEnabled, AutoprovConsts.Polls pollIndex, string pollActionId, string pollMessageId, string pollMessage, bool hasMessageBody, string schemeGUID = "", string accountGUID = "")
	{
		string xml = GetPollXml(URLParams, poll2.Errors.NotSet, profileLicensingEnabled, pollIndex, pollActionId, pollMessageId, pollMessage, hasMessageBody);
		
		HelpersObnorelPublic.HTTP.ResponseString(xml);
	}
	
	private string GetPollXml(HelpersAutoprov.IncomingParams.Poll URLParams, Errors err, bool profileLicensingEnabled, AutoprovConsts.Polls pollIndex, string pollActionId, string pollMessageId, string pollMessage, bool hasMessageBody)
	{
		if (err != poll2.Errors.NotSet) {
			pollIndex = AutoprovConsts.Polls.nothing;
		} else if (pollIndex == AutoprovConsts.Polls.offline) {
			pollIndex = AutoprovConsts.Polls.error;
		}
		
		XmlDocument doc = HelpersObnorelPublic.XML.XmlBuilder.XmlInitXmlDoc("Response");
		List<XML.XmlBuilder.XmlNodeAttribute> nodeAttributes = new List<XML.XmlBuilder.XmlNodeAttribute>();
		
		nodeAttributes.Add(new XML.XmlBuilder.XmlNodeAttribute("Value", System.Enum.GetName(typeof(AutoprovConsts.Polls), pollIndex)));
		
		if (Operators.CompareString(pollActionId, "", false) > 0) {
			nodeAttributes.Add(new XML.XmlBuilder.XmlNodeAttribute("ActionID", pollActionId));
		}
		
		if (Operators.CompareString(pollMessageId, "", false) > 0) {
			nodeAttributes.Add(new XML.XmlBuilder.XmlNodeAttribute("MessageID", pollMessageId));
		}
		
		nodeAttributes.Add(new XML.XmlBuilder.XmlNodeAttribute("ActionURL", HttpUtility.UrlEncode("")));
		
		XML.XmlBuilder.XmlAppendNode(doc, doc.ChildNodes[1], "Command", nodeAttributes, Conversions.ToString(Interaction.IIf(hasMessageBody, pollMessage, "")));

			
		//LICENSE
		if (pXlic != null && pXlic.Licensing.Enabled & profileLicensingEnabled & Operators.CompareString(URLParams.LICID, "", false) > 0) {
			string parentTagStr = HelpersAutoprov.PhoneParams.GetAprParamValue(URLParams.Profile.AprParams, "\\CompilerValue\\License\\Wizard\\ParentTagStr");
			
			string tableName  = HelpersAutoprov.DB.GetTableName(AutoprovConsts.dbTables.XTenant);
			string tableName2 = HelpersAutoprov.DB.GetTableName(AutoprovConsts.dbTables.XTenantSchemes);
			string tableName3 = HelpersAutoprov.DB.GetTableName(AutoprovConsts.dbTables.LicenseJuglerKey);
			
			AutoprovLibs.v1.KeysLicense licAct = new AutoprovLibs.v1.KeysLicense(0, "LICENSE_KEY_PLACEHOLDER", tableName, tableName2, tableName3);
			AutoprovLibs.v1.KeysLicense.Autoprovisioning act = new KeysLicense.Autoprovisioning();
			AutoprovLibs.v1.KeysLicense.Autoprovisioning.JugglerKey jk = null;
			
			try {
				jk = act.GetJugglerKey(URLParams.LicenseKey, URLParams.SchemeGUID, parentTagStr);
			} catch (System.Exception objerror) {
			}
			
			HelpersAutoprov.Enums.PhoneStatus phoneStatus = HelpersAutoprov.LICID.GetPhoneStatus(jk, URLParams.LICID, URLParams.LICID_Left);
			
			if (jk != null && Operators.CompareString(jk.LicenseKey, "", false) > 0 & phoneStatus != HelpersAutoprov.Enums.PhoneStatus.Free) {
				List<XML.XmlBuilder.XmlNodeAttribute> nodeAttributesLUR = new List<XML.XmlBuilder.XmlNodeAttribute>();
				
				nodeAttributesLUR.Add(new XML.XmlBuilder.XmlNodeAttribute("Value", "1"));
				nodeAttributesLUR.Add(new XML.XmlBuilder.XmlNodeAttribute("Force", Conversions.ToString(Interaction.IIf((Operators.CompareString(URLParams.LicenseKey, "test", false)) == 0, "1", "0"))));
				
				XML.XmlBuilder.XmlAppendNode(doc, doc.ChildNodes[1], "LicenseUnregister", nodeAttributesLUR, "");
			}
			
			XML.XmlBuilder.XmlAppendNode(doc, doc.ChildNodes[1], "LICCAt", new XML.XmlBuilder.XmlNodeAttribute("Value", HelpersAutoprov.Formatting.AprDate(jk.LicenseDate)), "");
		}

		//TIMESTAMP
		XML.XmlBuilder.XmlAppendNode(doc, doc.ChildNodes[1], "TimeStamp", new XML.XmlBuilder.XmlNodeAttribute("Value", HelpersAutoprov.Formatting.AprDate(DateTime.UtcNow)), "");
		
		//ERRORS
		XML.XmlBuilder.XmlAppendNode(doc, doc.ChildNodes[1], "Message", new XML.XmlBuilder.XmlNodeAttribute("Value", string.Format("{0}message.aspx?type=8&lcid={1}", (pXlic != null ? pXlic.autoprovURL : ""), URLParams.LCID)), "");
		
		if (err > poll2.Errors.NotSet) {
			XmlNode nodeErrors = XML.XmlBuilder.XmlAppendNode(doc, doc.ChildNodes[1], "Errors", "");
			
			List<XML.XmlBuilder.XmlNodeAttribute> nodeAttributesError = new List<XML.XmlBuilder.XmlNodeAttribute>();
			
			nodeAttributesError.Add(new XML.XmlBuilder.XmlNodeAttribute("Code", Conversions.ToString((int)err)));
			nodeAttributesError.Add(new XML.XmlBuilder.XmlNodeAttribute("Description", System.Enum.GetName(typeof(poll2.Errors), err)));
			
			XML.XmlBuilder.XmlAppendNode(doc, nodeErrors, "Error", nodeAttributesError, "");
		}
		
		string xml = doc.OuterXml;
		
		if (URLParams.SecureCrypt) {
			xml = HelpersNinjaTools.EncryptString(xml, URLParams.SaltKey);
		}
		
		return xml;
	}

	private void ACSPoll(HelpersAutoprov.IncomingParams.Poll URLParams, bool profileLicensingEnabled, string schemeGUID, string licid, int lcid, string acs_username, string acs_password, HelpersAutoprov.XLicense.Lic lic)
	{
		if (Operators.CompareString(acs_username, "", false) > 0 & Operators.CompareString(acs_password, "", false) > 0 && HelpersAutoprov.XLicense.ModuleIsenabled(lic, HelpersAutoprov.XLicense.Enums.Modules.ACS)) {
			string acsServer = Queries2.Poll.GetACSServer(schemeGUID);
			
			if (Operators.CompareString(acsServer, "", false) > 0) {
				acs_username = HelpersAutoprov.HelpersNinjaTools.DecryptString(acs_username, lic.saltKey);
				acs_password = HelpersAutoprov.HelpersNinjaTools.DecryptString(acs_password, lic.saltKey);
				
				ArrayList acsResponse = HelpersAutoprov.ACS.RequestParams(acsServer, schemeGUID, licid, lcid, acs_username, acs_password, HelpersAutoprov.ACS.EventCodes.PollRequest, false, false, "");
				
				if (acsResponse.Count > 0) {
					ACS.ACSParam param = acsResponse[0] == null ? default(ACS.ACSParam) : (ACS.ACSParam) acsResponse[0];
					
					string text = param.Name;
					
					if (Operators.CompareString(text.ToLower(), "error", false) != 0 && Operators.CompareString(text.ToLower(), "faultcode", false) != 0) {
						string message = HelpersObnorelPublic.Common.GetRandomString(6);
						
						ResponsePoll(URLParams, profileLicensingEnabled, AutoprovConsts.Polls.nothing, Conversions.ToString((int) AutoprovConsts.Polls.ACS), message, "", false, Conversions.ToString(false), "");
					}
				}
			}
		}
	}
}
