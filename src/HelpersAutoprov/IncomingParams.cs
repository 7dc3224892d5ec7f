using System.Collections.Specialized;

namespace HelpersAutoprov.IncomingParams
{
	// the query of the poll URL that xwcg2016 writes into the phone's key
	public class Poll
	{
		public string SchemeGUID;
		public string LICID;
		public string LICID_Left;
		public int LCID;
		public string AccountGUID;
		public bool IsDemo;
		public string ACSUsername;
		public string ACSPassword;
		public string LicenseKey;
		public bool SecureCrypt;
		public string SaltKey;
		public Profiles.Profile Profile;

		public Poll(NameValueCollection query, string saltKey)
		{
			SaltKey = saltKey ?? "";
			SecureCrypt = query["sc"] == "1";
			LICID = (query["lic"] ?? "").Replace(" ", "+");
			if (SecureCrypt)
				LICID = HelpersNinjaTools.DecryptString(LICID, SaltKey);
			LICID_Left = LICID.Split('-')[0];
			if (!int.TryParse(query["lcid"], out LCID))
				LCID = 1033;
			SchemeGUID = query["sch"] ?? "";
			AccountGUID = query["acc"] ?? "";
			LicenseKey = query["aid"] ?? "";
			IsDemo = query["isdemo"] == "1";
			ACSUsername = query["acs_username"] ?? "";
			ACSPassword = query["acs_password"] ?? "";
			Profile = Profiles.GetProfile(SchemeGUID);
		}
	}
}
