using System;
using System.Data;
using HelpersObnorelPublic;

namespace AutoprovLibs.v1
{
	public class KeysLicense
	{
		// the key tables named by the last KeysLicense, read by Autoprovisioning
		private static string pJugglerKeyTable = "";

		public KeysLicense(int mode, string clientKey, string tableName1, string tableName2, string tableName3)
		{
			pJugglerKeyTable = tableName3;
		}

		public class Autoprovisioning
		{
			public class JugglerKey
			{
				public string LicenseKey = "";
				public DateTime LicenseDate;
			}

			public JugglerKey GetJugglerKey(string licenseKey, string schemeGUID, string parentTagStr)
			{
				DataRow row = SQL2.GetFirstRow(string.Format("SELECT LicenseKey, LicenseDate FROM `{0}` WHERE LicenseKey=@key AND (SchemeGUID=@sch OR ParentTagStr=@tag)", pJugglerKeyTable),
				                               "@key", licenseKey, "@sch", schemeGUID, "@tag", parentTagStr);
				if (row == null)
					return null;
				JugglerKey key = new JugglerKey();
				key.LicenseKey = Convert.ToString(row["LicenseKey"]);
				key.LicenseDate = Convert.ToDateTime(row["LicenseDate"]);
				return key;
			}
		}
	}
}
