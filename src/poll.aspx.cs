using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Web;
using HelpersAutoprov;
using HelpersObnorelPublic;
using IncomingParams = HelpersAutoprov.IncomingParams;
using Common = HelpersObnorelPublic.Common;

public class poll : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    private HelpersAutoprov.XLicense.Lic pXlic;

    private enum Errors : int
    {
        NotSet = 0,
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

    public poll()
    {
        this.Load += Page_Load;
    }

    protected System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            return (System.Web.Profile.DefaultProfile)Context.Profile;
        }
    }

    protected ASP.global_asax ApplicationInstance
    {
        get
        {
            return (ASP.global_asax)this.Context.ApplicationInstance;
        }
    }

    private static string FilterValue(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    private void Page_Load(object sender, EventArgs e)
    {
        bool Refreshed = false;
        HelpersAutoprov.IncomingParams.Poll URLParams;
        DataSet PollData;
        Errors err;
        bool goLic, reloaded;
        int devNumber;
        int maxDevNumber, pollPeriod, Polls;
        DataRow[] foundReloads;
        bool msgBody;
        string PollAction;
        AutoprovConsts.Polls pollIndex;
        string xmlString, PollMessageId, sWhere, pollMessage;
        DataRow[] foundMessages;
        string messageGroupGUID, messageSchemeGUID, messageEditorGUID, messageGUID;
        DataRow[] foundMessageEditor;
        string messagePosition;
        StringBuilder xmlData = new StringBuilder();
        string saltKey = "";
        DataTable pollGroups;
        DataRow[] pollGroup;
        DataRow[] foundPollAccounts;
        DataTable PollAccounts;
        bool ProfileLicensingEnabled;
        int devCount;
        try
        {
            err = Errors.NotSet;
            Response.Cache.SetCacheability(System.Web.HttpCacheability.NoCache);

            try
            {
                pXlic = (HelpersAutoprov.XLicense.Lic)this.Application["AppVarName_License"];
            }
            catch (Exception)
            {
                URLParams = new IncomingParams.Poll(Request.QueryString, "");
                ResponsePoll(URLParams, Errors.CannotLoadAutoprovisionigLicense, false);
                return;
            }

            while (true)
            {
                URLParams = new IncomingParams.Poll(Request.QueryString, pXlic.saltKey);

                if (string.IsNullOrEmpty(URLParams.SchemeGUID))
                {
                    ResponsePoll(URLParams, Errors.EmptySchemeGUID, false);
                    return;
                }

                if (string.IsNullOrEmpty(URLParams.LICID))
                {
                    ResponsePoll(URLParams, Errors.EmptyLICID, false);
                    return;
                }

                devCount = pXlic.seats;
                if (!(pXlic.Err == XLicense.Enums.LicError.NotSet)) devCount = 0;

                PollData = (DataSet)this.Application["AppVarName_PollData"];

                goLic = false;
                bool hasAccess = !string.IsNullOrEmpty(URLParams.Profile.Scheme.GUID) & URLParams.Profile.Scheme.active;
                if (hasAccess & (URLParams.Profile.Scheme.validUntil.Year == 1899 | DateTime.Compare(URLParams.Profile.Scheme.validUntil, DateTime.Today.AddDays(-1)) > 0)) goLic = true;
                if (!goLic & !Refreshed)
                {
                    if (!SQL2.DbIsAccessible())
                    {
                        ResponsePoll(URLParams, Errors.DBIsNotAccessible, false);
                        return;
                    }
                    HelpersAutoprov.Application.SetApplicationGlobalVariable("AppVarName_Profiles", true);
                    Refreshed = true;
                    continue;
                }

                break;
            }

            if (!goLic)
            {
                ResponsePoll(URLParams, Errors.NoActiveScheme, false);
                return;
            }

            ProfileLicensingEnabled = "1" == HelpersAutoprov.PhoneParams.GetAprParamValue(URLParams.Profile.AprParams, "\\CompilerValue\\License\\Wizard\\Enabled");
            if (devCount < 0)
            {
                ResponsePoll(URLParams, Errors.LicenseSeatsNegative, ProfileLicensingEnabled);
                return;
            }

            if (devCount > 0 & !URLParams.IsDemo)
            {
                devNumber = Queries2.Poll.GetActivePolls(pXlic.pollTimer, HelpersAutoprov.Profiles.GetSchemes(), URLParams.LICID);
                if (devCount <= devNumber)
                {
                    ResponsePoll(URLParams, Errors.NotEnoughSeatsForLicense, ProfileLicensingEnabled);
                    return;
                }
            }

            if (!URLParams.IsDemo)
            {
                maxDevNumber = URLParams.Profile.Scheme.maxLicences;
                pollPeriod = URLParams.Profile.Scheme.pollTimer;
                if (pollPeriod == 0) pollPeriod = pXlic.pollTimer;

                Polls = Queries2.Poll.GetActivePolls(pollPeriod, URLParams.SchemeGUID, URLParams.LICID);
                if (maxDevNumber > 0 & maxDevNumber <= Polls)
                {
                    ResponsePoll(URLParams, Errors.NotEnoughSeatsForScheme, ProfileLicensingEnabled);
                    return;
                }
            }

            if (!URLParams.IsDemo)
            {
                try
                {
                    Queries2.XWCG.addPollRequest(URLParams.LICID, URLParams.LCID, URLParams.SchemeGUID, URLParams.AccountGUID, Consts.g_WC_LOG_POLLS);
                }
                catch (Exception)
                {
                }
            }

            try
            {
                ACSPoll(URLParams, ProfileLicensingEnabled, URLParams.SchemeGUID, URLParams.LICID, URLParams.LCID, URLParams.ACSUsername, URLParams.ACSPassword, pXlic);
            }
            catch (Exception)
            {
            }

            if (!string.IsNullOrEmpty(URLParams.SchemeGUID) | !string.IsNullOrEmpty(URLParams.AccountGUID))
            {
                reloaded = false;
                pollIndex = AutoprovConsts.Polls.Off;
                PollAction = "";
                PollMessageId = "";
                xmlString = "";
                msgBody = false;
                sWhere = "";
                foundMessages = null;

                // if it has specified account - pick accounts by it - override scheme settings
                if (!string.IsNullOrEmpty(URLParams.AccountGUID))
                {
                    PollAccounts = PollData.Tables["PollAccounts"];
                    foundPollAccounts = PollAccounts.Select(string.Format("GUID='{0}'", FilterValue(URLParams.AccountGUID)));

                    if (foundPollAccounts.Length > 0)
                    {
                        reloaded = true;
                        pollIndex = (AutoprovConsts.Polls)Convert.ToInt32(foundPollAccounts[0]["pollIndex"]);
                        messageGroupGUID = Convert.ToString(foundPollAccounts[0]["GroupGUID"]);
                        messageSchemeGUID = Convert.ToString(foundPollAccounts[0]["SchemeGUID"]);

                        pollGroups = PollData.Tables["PollGroups"];
                        pollGroup = pollGroups.Select(string.Format("GUID='{0}'", messageGroupGUID));

                        //EXT-4308
                        //get profile from group if group uses prior poll settings it overrides profile settings
                        if (pollGroup.Length > 0 && (pollIndex == AutoprovConsts.Polls.Invalid | Convert.ToBoolean(pollGroup[0]["priorPoll"])))
                        {
                            pollIndex = (AutoprovConsts.Polls)Convert.ToInt32(pollGroup[0]["pollIndex"]);
                        }
                        //get profile from account, if group or profile uses prior poll settings it overrides profile or group settings
                        if (pollIndex == AutoprovConsts.Polls.Invalid | URLParams.Profile.Scheme.priorPoll)
                        {
                            pollIndex = (AutoprovConsts.Polls)URLParams.Profile.Scheme.pollIndex;
                        }

                        //EXT-1143
                        //count polling messages with valid date
                        if (PollData.Tables["PollMessages"].Rows.Count > 0)
                        {
                            sWhere = string.Format("AccountGUID='{0}' AND MessageDateLimit>'{1}'", FilterValue(URLParams.AccountGUID), Common.MySqlDate(DateTime.Now, true));
                            foundMessages = PollData.Tables["PollMessages"].Select(sWhere, "CreatedDate ASC");

                            //if no message found in account, look for those in group
                            if (foundMessages.Length == 0)
                            {
                                sWhere = string.Format("GroupGUID='{0}' AND MessageDateLimit>'{1}'", messageGroupGUID, Common.MySqlDate(DateTime.Now, true));

                                foundMessages = PollData.Tables["PollMessages"].Select(sWhere, "CreatedDate ASC");
                            }
                        }
                    }
                }

                //if account message check failed
                if (!reloaded)
                {
                    pollIndex = (AutoprovConsts.Polls)URLParams.Profile.Scheme.pollIndex;
                }

                //if no account found message (either false reload or no messages for account) - look for scheme messages
                if (foundMessages == null || foundMessages.Length == 0)
                {
                    if (PollData.Tables["PollMessages"].Rows.Count > 0)
                    {
                        sWhere = string.Format("SchemeGUID='{0}' AND MessageDateLimit>'{1}'", FilterValue(URLParams.SchemeGUID), Common.MySqlDate(DateTime.Now, true));

                        foundMessages = PollData.Tables["PollMessages"].Select(sWhere, "CreatedDate ASC");
                    }
                }

                if (pollIndex > AutoprovConsts.Polls.Off)
                {
                    //EXT 2056
                    string whereClause = "";
                    if (!string.IsNullOrEmpty(URLParams.AccountGUID))
                    {
                        whereClause = string.Format("AccountGUID='{0}' AND PollDateLimit>'{1}'", FilterValue(URLParams.AccountGUID), Common.MySqlDate(DateTime.Now, true));
                    }
                    else
                    {
                        whereClause = string.Format("SchemeGUID='{0}' AND PollDateLimit>'{1}'", FilterValue(URLParams.SchemeGUID), Common.MySqlDate(DateTime.Now, true));
                    }

                    foundReloads = PollData.Tables["PollReloads"].Select(whereClause);

                    if (foundReloads.Length > 0 && !string.IsNullOrEmpty(Convert.ToString(foundReloads[0]["PollActionID"])))
                    {
                        pollIndex = AutoprovConsts.Polls.Reload;
                        PollAction = Convert.ToString(foundReloads[0]["PollActionID"]);
                    }

                    if (foundMessages != null && foundMessages.Length > 0)
                    {
                        PollMessageId = Convert.ToString(foundMessages[0]["PollMessageID"]);
                        messageGUID = Convert.ToString(foundMessages[0]["GUID"]);
                        messageEditorGUID = Convert.ToString(foundMessages[0]["MessageEditorGUID"]);

                        foundMessageEditor = PollData.Tables["PollMessageEditor"].Select(string.Format("GUID='{0}'", messageEditorGUID));
                        if (foundMessageEditor.Length > 0)
                        {
                            pollMessage = Convert.ToString(foundMessageEditor[0]["Message"]);
                            pollMessage = Common.Base64Encode(pollMessage, Common.Base64Coding.UTF_8);
                            messagePosition = Enum.GetName(typeof(AutoprovConsts.Intern.MessagePosition), foundMessageEditor[0]["Position"]);

                            xmlData.Append("<Message");
                            xmlData.AppendFormat(" Width=\"{0}\"", foundMessageEditor[0]["Width"]);
                            xmlData.AppendFormat(" Height=\"{0}\"", foundMessageEditor[0]["Height"]);
                            xmlData.AppendFormat(" Modal=\"{0}\"", foundMessageEditor[0]["Modal"]);
                            xmlData.AppendFormat(" FadeInMS=\"{0}\"", foundMessageEditor[0]["FadeInMs"]);
                            xmlData.AppendFormat(" FormBorder=\"{0}\"", foundMessageEditor[0]["FormBorder"]);
                            xmlData.AppendFormat(" Position=\"{0}\"", messagePosition);
                            xmlData.AppendFormat(" TopMost=\"{0}\"", foundMessageEditor[0]["TopMost"]);
                            xmlData.AppendFormat(">{0}</Message>", pollMessage);
                            xmlString = xmlData.ToString();

                            msgBody = string.Compare(pollMessage, "") > 0;
                        }
                    }
                }

                ResponsePoll(URLParams, ProfileLicensingEnabled, pollIndex, PollAction, PollMessageId, xmlString, msgBody);
                return;
            }
        }
        catch (Exception ex)
        {
            saltKey = "";
            if (pXlic != null) saltKey = pXlic.saltKey;
            URLParams = new IncomingParams.Poll(Request.QueryString, saltKey);
            ResponsePoll(URLParams, Errors.TryCatch, false, ex.Message + (ex.InnerException != null ? ex.InnerException.Message : ""));
        }
    }

    private void ResponsePoll(HelpersAutoprov.IncomingParams.Poll URLParams, Errors err, bool profileLicensingEnabled, string reasonOfOffline = "")
    {
        string xml = GetPollXml(URLParams, err, profileLicensingEnabled, AutoprovConsts.Polls.Off, "", "", "", false);

        if (Consts.g_WC_LOG_POLLS)
        {
            StringBuilder logRow = new StringBuilder();

            logRow.AppendFormat("Poll1: {0}", "Offline");
            logRow.AppendFormat(" - Error: {0}", Enum.GetName(typeof(Errors), err));
            logRow.AppendFormat(" - Reason for offline: {0}", reasonOfOffline);
            logRow.AppendFormat(" - PhoneID: {0}", URLParams.LICID);
            logRow.AppendFormat(" - SchemeGUID: {0}", URLParams.SchemeGUID);
            logRow.AppendFormat(" - AccountGUID: {0}", URLParams.AccountGUID);
            Log.WritePollLog(logRow.ToString(), Request.Url.ToString(), "");
        }

        HTTP.ResponseString(xml);
    }

    private void ResponsePoll(HelpersAutoprov.IncomingParams.Poll URLParams, bool profileLicensingEnabled, AutoprovConsts.Polls pollIndex, string pollActionId, string pollMessageId, string pollMessage, bool hasMessageBody, string schemeGUID = "", string accountGUID = "")
    {
        string xml = GetPollXml(URLParams, Errors.NotSet, profileLicensingEnabled, pollIndex, pollActionId, pollMessageId, pollMessage, hasMessageBody);

        HTTP.ResponseString(xml);
    }

    private string GetPollXml(HelpersAutoprov.IncomingParams.Poll URLParams,
                              Errors err,
                              bool profileLicensingEnabled,
                              AutoprovConsts.Polls pollIndex,
                              string pollActionId,
                              string pollMessageId,
                              string pollMessage,
                              bool hasMessageBody)
    {
        if (err != Errors.NotSet) pollIndex = AutoprovConsts.Polls.Off;
        if (pollIndex == AutoprovConsts.Polls.Invalid) pollIndex = AutoprovConsts.Polls.In1;

        var xmlDoc = XML.XmlBuilder.XmlInitXmlDoc("Response");

        List<XML.XmlBuilder.XmlNodeAttribute> xmlResponseAttrs = new List<XML.XmlBuilder.XmlNodeAttribute>();
        xmlResponseAttrs.Add(new XML.XmlBuilder.XmlNodeAttribute("Value", Enum.GetName(typeof(AutoprovConsts.Polls), pollIndex)));

        if (!string.IsNullOrEmpty(pollActionId))
        {
            xmlResponseAttrs.Add(new XML.XmlBuilder.XmlNodeAttribute("ActionID", pollActionId));
        }

        if (!string.IsNullOrEmpty(pollMessageId))
        {
            xmlResponseAttrs.Add(new XML.XmlBuilder.XmlNodeAttribute("MessageID", pollMessageId));
        }

        xmlResponseAttrs.Add(new XML.XmlBuilder.XmlNodeAttribute("ActionURL", HttpUtility.UrlEncode("")));

        XML.XmlBuilder.XmlAppendNode(xmlDoc, xmlDoc.ChildNodes[1], "Command", xmlResponseAttrs, hasMessageBody ? pollMessage : "");

        if (pXlic.Licensing.Enabled & profileLicensingEnabled & !string.IsNullOrEmpty(URLParams.LICID))
        {
            AutoprovLibs.v1.KeysLicense.Autoprovisioning.JugglerKey jugglerKey;

            string aprParam = HelpersAutoprov.PhoneParams.GetAprParamValue(URLParams.Profile.AprParams, "\\CompilerValue\\License\\Wizard\\ParentTagStr");
            string tablenameKeyset = HelpersAutoprov.DB.GetTableName(AutoprovConsts.dbTables.Licensing_Keyset);
            string tablenameImeiKey = HelpersAutoprov.DB.GetTableName(AutoprovConsts.dbTables.Licensing_IMEIKey);
            string tablenameDemoKeys = HelpersAutoprov.DB.GetTableName(AutoprovConsts.dbTables.Licensing_DemoKeys);
            var licKeys = new AutoprovLibs.v1.KeysLicense(0, "CLIENT_KEY_PLACEHOLDER", tablenameKeyset, tablenameImeiKey, tablenameDemoKeys);
            var license = new AutoprovLibs.v1.KeysLicense.Autoprovisioning();

            jugglerKey = null;
            try
            {
                jugglerKey = license.GetJugglerKey(URLParams.LicenseKey, URLParams.SchemeGUID, aprParam);
            }
            catch (Exception)
            {
            }

            HelpersAutoprov.Enums.PhoneStatus phoneStatus = HelpersAutoprov.LICID.GetPhoneStatus(jugglerKey, URLParams.LICID, URLParams.LICID_Left);

            if (jugglerKey != null && !string.IsNullOrEmpty(jugglerKey.LicenseKey) & phoneStatus != HelpersAutoprov.Enums.PhoneStatus.Active)
            {
                List<XML.XmlBuilder.XmlNodeAttribute> xmlLicUnregAttrs = new List<XML.XmlBuilder.XmlNodeAttribute>();
                xmlLicUnregAttrs.Add(new XML.XmlBuilder.XmlNodeAttribute("Value", "1"));
                xmlLicUnregAttrs.Add(new XML.XmlBuilder.XmlNodeAttribute("Force", URLParams.LicenseKey == "test" ? "1" : "0"));
                XML.XmlBuilder.XmlAppendNode(xmlDoc, xmlDoc.ChildNodes[1], "LicenseUnregister", xmlLicUnregAttrs, "");
            }
            XML.XmlBuilder.XmlAppendNode(xmlDoc, xmlDoc.ChildNodes[1], "LICCAt", new XML.XmlBuilder.XmlNodeAttribute("Value", Formatting.AprDate(jugglerKey.LicenseDate)), "");
        }

        XML.XmlBuilder.XmlAppendNode(xmlDoc, xmlDoc.ChildNodes[1], "TimeStamp", new XML.XmlBuilder.XmlNodeAttribute("Value", Formatting.AprDate(DateTime.UtcNow)), "");
        XML.XmlBuilder.XmlAppendNode(xmlDoc, xmlDoc.ChildNodes[1], "Message", new XML.XmlBuilder.XmlNodeAttribute("Value", string.Format("{0}message.aspx?type=8&lcid={1}", pXlic.autoprovURL, URLParams.LCID)), "");

        if (err > Errors.NotSet)
        {
            var xmlErrNode = XML.XmlBuilder.XmlAppendNode(xmlDoc, xmlDoc.ChildNodes[1], "Errors", "");

            List<XML.XmlBuilder.XmlNodeAttribute> xmlErrorAttrs = new List<XML.XmlBuilder.XmlNodeAttribute>();
            xmlErrorAttrs.Add(new XML.XmlBuilder.XmlNodeAttribute("Code", ((int)err).ToString()));
            xmlErrorAttrs.Add(new XML.XmlBuilder.XmlNodeAttribute("Description", Enum.GetName(typeof(Errors), err)));
            XML.XmlBuilder.XmlAppendNode(xmlDoc, xmlErrNode, "Error", xmlErrorAttrs, "");
        }
        var xml = xmlDoc.OuterXml;

        if (URLParams.SecureCrypt)
        {
            xml = HelpersNinjaTools.EncryptString(xml, URLParams.SaltKey);
        }

        return xml;
    }

    private void ACSPoll(
        HelpersAutoprov.IncomingParams.Poll URLParams,
        bool profileLicensingEnabled,
        string schemeGUID,
        string licid,
        int lcid,
        string acs_username,
        string acs_password,
        HelpersAutoprov.XLicense.Lic lic)
    {
        string serverURL;
        System.Collections.ArrayList resultList;
        string ParamName;
        HelpersAutoprov.ACS.ACSParam resultParam;
        string randomString;
        if (!string.IsNullOrEmpty(acs_username) & !string.IsNullOrEmpty(acs_password) && HelpersAutoprov.XLicense.ModuleIsenabled(lic, XLicense.Enums.Modules.ACS))
        {
            serverURL = Queries2.Poll.GetACSServer(schemeGUID);
            if (!string.IsNullOrEmpty(serverURL))
            {
                acs_username = HelpersAutoprov.HelpersNinjaTools.DecryptString(acs_username, lic.saltKey);
                acs_password = HelpersAutoprov.HelpersNinjaTools.DecryptString(acs_password, lic.saltKey);

                resultList = HelpersAutoprov.ACS.RequestParams(serverURL,
                                                               schemeGUID,
                                                               licid,
                                                               lcid,
                                                               acs_username,
                                                               acs_password,
                                                               HelpersAutoprov.ACS.EventCodes.Poll,
                                                               false, false, "");

                if (resultList.Count > 0)
                {
                    resultParam = resultList[0] != null ? (HelpersAutoprov.ACS.ACSParam)resultList[0] : default(HelpersAutoprov.ACS.ACSParam);
                    ParamName = resultParam.Name;

                    if (ParamName.ToLower() != "error" & ParamName.ToLower() != "faultcode")
                    {
                        randomString = HelpersObnorelPublic.Common.GetRandomString(6);
                        ResponsePoll(URLParams, profileLicensingEnabled, AutoprovConsts.Polls.Off, ((int)AutoprovConsts.Polls.ACS).ToString(), randomString, "", false, false.ToString(), "");
                    }
                }
            }
        }
    }
}
