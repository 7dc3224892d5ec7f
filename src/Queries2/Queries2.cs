using System;
using System.Data;
using System.Linq;
using HelpersObnorelPublic;

namespace Queries2
{
	public static class Poll
	{
		// the other phones (not licid) seen polling one of these schemes within the last seconds
		private static int CountActivePolls(int seconds, string schemeGUIDs, string licid)
		{
			return Convert.ToInt32(SQL2.GetScalar("SELECT COUNT(DISTINCT LICID) FROM PollRequests WHERE PollDate >= NOW() - INTERVAL @seconds SECOND AND LICID <> @licid AND FIND_IN_SET(SchemeGUID, @schemes) > 0",
			                                      "@seconds", seconds, "@licid", licid ?? "", "@schemes", schemeGUIDs));
		}

		public static int GetActivePolls(int seconds, DataTable schemes, string licid)
		{
			return CountActivePolls(seconds, string.Join(",", schemes.Rows.Cast<DataRow>().Select(x => Convert.ToString(x["GUID"]))), licid);
		}

		public static int GetActivePolls(int seconds, string schemeGUID, string licid)
		{
			return CountActivePolls(seconds, schemeGUID, licid);
		}

		public static string GetACSServer(string schemeGUID)
		{
			return Convert.ToString(SQL2.GetScalar("SELECT ACSServer FROM Schemes WHERE GUID=@guid AND ACSActive=1", "@guid", schemeGUID));
		}
	}

	public static class XWCG
	{
		private const string AccountColumns = "SELECT GUID, GroupGUID, username, displayName, authUsername, password FROM Accounts WHERE SchemeGUID=@scheme AND ";

		public static void addPollRequest(string licid, int lcid, string schemeGUID, string accountGUID, bool log)
		{
			SQL2.Execute("REPLACE INTO PollRequests (LICID, SchemeGUID, LCID, AccountGUID, PollDate) VALUES (@licid, @scheme, @lcid, @account, NOW())",
			             "@licid", licid, "@scheme", schemeGUID, "@lcid", lcid, "@account", accountGUID);
			if (log)
				HelpersAutoprov.Log.WritePollLog(string.Format("Poll: Online - PhoneID: {0} - SchemeGUID: {1} - AccountGUID: {2}", licid, schemeGUID, accountGUID), "", "");
		}

		public static void removeOldPolls(string schemeGUID, int seconds)
		{
			SQL2.Execute("DELETE FROM PollRequests WHERE SchemeGUID=@scheme AND PollDate < NOW() - INTERVAL @seconds SECOND", "@scheme", schemeGUID, "@seconds", seconds);
		}

		public static DataRow getScheme(string id)
		{
			return SQL2.GetFirstRow("SELECT * FROM Schemes WHERE GUID=@guid", "@guid", id);
		}

		// the account whose PC values (those it names) are the PC's; its credentials then go to the phone
		public static DataRow getAccount(ref bool deliverCredentials, string schemeGUID, string winuser, string workgroup, string domain, string comname, string pcip)
		{
			DataRow row = SQL2.GetFirstRow(AccountColumns + "CONCAT(winuser, workgroup, domain, comname, pcip) <> '' AND winuser IN ('', @winuser) AND workgroup IN ('', @workgroup) AND domain IN ('', @domain) AND comname IN ('', @comname) AND pcip IN ('', @pcip)",
			                               "@scheme", schemeGUID, "@winuser", winuser, "@workgroup", workgroup, "@domain", domain, "@comname", comname, "@pcip", pcip);
			deliverCredentials = row != null;
			return row;
		}

		public static DataRow getAccount(string schemeGUID, string intusername, string intpassword)
		{
			return SQL2.GetFirstRow(AccountColumns + "intusername=@user AND intpassword=@password", "@scheme", schemeGUID, "@user", intusername, "@password", intpassword);
		}

		// the flags are VB's True (-1) or 0: each forced field must match
		public static DataRow getAccount(string schemeGUID, int forceDisplayName, int forceUsername, int forceAuthUsername, int forcePassword, string displayName, string username, string authUsername, string password)
		{
			return SQL2.GetFirstRow(AccountColumns + "(@fd = 0 OR displayName=@display) AND (@fu = 0 OR username=@user) AND (@fa = 0 OR authUsername=@auth) AND (@fp = 0 OR password=@password)",
			                        "@scheme", schemeGUID, "@fd", forceDisplayName, "@fu", forceUsername, "@fa", forceAuthUsername, "@fp", forcePassword,
			                        "@display", displayName, "@user", username, "@auth", authUsername, "@password", password);
		}

		public static bool GetSipCredentialsFrom_ak_credentials(string ticketID, ref string username, ref string password, ref string displayName)
		{
			DataRow row = SQL2.GetFirstRow("SELECT Username, Password, DisplayName FROM ak_credentials WHERE TicketID=@ticket", "@ticket", ticketID);
			if (row == null)
				return false;
			username = (string)row["Username"];
			password = (string)row["Password"];
			displayName = (string)row["DisplayName"];
			return true;
		}

		public static int getSchemeAccountsCounter(string schemeGUID)
		{
			return Convert.ToInt32(SQL2.GetScalar("SELECT COUNT(*) FROM Accounts WHERE SchemeGUID=@scheme", "@scheme", schemeGUID));
		}

		public static void addLog(string schemeGUID, string accountGUID, string licid, string lcid, string winuser, string workgroup, string domain, string comname,
		                          string displayName, string username, string authUsername, string password, string intusername, string intpassword,
		                          AutoprovConsts.ErrorTypes errorType, string keyStr)
		{
			SQL2.Execute("INSERT INTO Logs (SchemeGUID, AccountGUID, LICID, LCID, winuser, workgroup, domain, comname, displayName, username, authUsername, password, intusername, intpassword, ErrorType, KeyStr, CreatedDate) " +
			             "VALUES (@scheme, @account, @licid, @lcid, @winuser, @workgroup, @domain, @comname, @display, @user, @auth, @password, @intuser, @intpassword, @error, @key, NOW())",
			             "@scheme", schemeGUID, "@account", accountGUID, "@licid", licid, "@lcid", lcid, "@winuser", winuser, "@workgroup", workgroup, "@domain", domain, "@comname", comname,
			             "@display", displayName, "@user", username, "@auth", authUsername, "@password", password, "@intuser", intusername, "@intpassword", intpassword,
			             "@error", (int)errorType, "@key", keyStr);
		}
	}
}
