using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using HelpersObnorelPublic;
using SkipListValue = HelpersAutoprov.Enums.SkipListValue;

namespace AutoprovLibs.v2
{
	// the APR parameters and skip list of a template, with the parameters of its base template
	public class libParams
	{
		public class AprParam
		{
			public string Name;
			public string Value;

			public AprParam(string name, string value)
			{
				Name = name;
				Value = value;
			}
		}

		public class AprSkip
		{
			public string Name;
			public SkipListValue ValueType { get; set; }

			public AprSkip(string name, SkipListValue valueType)
			{
				Name = name;
				ValueType = valueType;
			}
		}

		// overwrite: replaces the value that the template has; addIfMissing: adds it when the template has none
		public class AprParamExtended : AprParam
		{
			public bool Overwrite;
			public bool AddIfMissing;

			public AprParamExtended(string name, string value, bool overwrite, bool addIfMissing) : base(name, value)
			{
				Overwrite = overwrite;
				AddIfMissing = addIfMissing;
			}
		}

		public List<AprParam> AprParams = new List<AprParam>();
		public List<AprSkip> AprSkipList = new List<AprSkip>();
		public libParams BaseParams;

		// the scheme's template, with the template of the account's group over it
		public static libParams GetParams(string schemeGUID, string groupGUID)
		{
			libParams result = Load(SQL2.GetScalar("SELECT TemplateGUID FROM Schemes WHERE GUID=@guid", "@guid", schemeGUID), true);
			libParams group = Load(SQL2.GetScalar("SELECT TemplateGUID FROM AccountGroups WHERE GUID=@guid", "@guid", groupGUID), false);
			foreach (AprParam param in group.AprParams)
				result.SetParamValue(param.Name, param.Value, true, true);
			result.ConcatSkips(group.AprSkipList);
			return result;
		}

		// the template sent with an error: the one of this message type, else the one of MessageTypes.Error
		public static libParams GetParams(AutoprovConsts.MessageTypes messageType)
		{
			return Load(SQL2.GetScalar("SELECT GUID FROM Templates WHERE MessageType IN (@type, @error) ORDER BY MessageType = @type DESC LIMIT 1",
			                           "@type", (int)messageType, "@error", (int)AutoprovConsts.MessageTypes.Error), true);
		}

		private static libParams Load(object templateGUID, bool withBase)
		{
			string guid = templateGUID as string ?? "";
			libParams result = new libParams();
			foreach (DataRow row in SQL2.GetDataTable("SELECT Name, Value FROM TemplateParams WHERE TemplateGUID=@guid", "@guid", guid).Rows)
				result.AprParams.Add(new AprParam((string)row["Name"], (string)row["Value"]));
			foreach (DataRow row in SQL2.GetDataTable("SELECT Name, ValueType FROM TemplateSkips WHERE TemplateGUID=@guid", "@guid", guid).Rows)
				result.AprSkipList.Add(new AprSkip((string)row["Name"], (SkipListValue)Convert.ToInt32(row["ValueType"])));
			if (withBase)
				result.BaseParams = Load(SQL2.GetScalar("SELECT BaseTemplateGUID FROM Templates WHERE GUID=@guid", "@guid", guid), false);
			return result;
		}

		public bool ParamValueIsTrue(string name)
		{
			string value = GetParamValue(name);
			return value == "1" || Common.StringsEqual(value, "true");
		}

		public string GetParamValue(string name)
		{
			AprParam param = AprParams.Find(x => Common.StringsEqual(x.Name, name));
			return param == null ? "" : param.Value;
		}

		public void SetParamValue(string name, string value, bool overwrite, bool addIfMissing)
		{
			AprParam param = AprParams.Find(x => Common.StringsEqual(x.Name, name));
			if (param == null && addIfMissing)
				AprParams.Add(new AprParam(name, value));
			else if (param != null && overwrite)
				param.Value = value;
		}

		public void SetSkipValue(string name, SkipListValue valueType, bool overwrite, bool addIfMissing)
		{
			AprSkip skip = AprSkipList.Find(x => Common.StringsEqual(x.Name, name));
			if (skip == null && addIfMissing)
				AprSkipList.Add(new AprSkip(name, valueType));
			else if (skip != null && overwrite)
				skip.ValueType = valueType;
		}

		public void RemoveSkipItem(string name, SkipListValue valueType)
		{
			AprSkipList.RemoveAll(x => Common.StringsEqual(x.Name, name) && x.ValueType == valueType);
		}

		public void ConcatParams(List<AprParamExtended> list)
		{
			foreach (AprParamExtended param in list)
				SetParamValue(param.Name, param.Value, param.Overwrite, param.AddIfMissing);
		}

		public void ConcatSkips(List<AprSkip> list)
		{
			foreach (AprSkip skip in list)
				SetSkipValue(skip.Name, skip.ValueType, true, true);
		}

		// the key text: Name=Value|Name=Value..., then [SkipList] and Name=ValueType...
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			foreach (AprParam param in AprParams)
				sb.Append(param.Name).Append('=').Append(param.Value).Append('|');
			if (AprSkipList.Count > 0)
				sb.Append("[SkipList]|");
			foreach (AprSkip skip in AprSkipList)
				sb.Append(skip.Name).Append('=').Append(skip.ValueType).Append('|');
			return sb.ToString().TrimEnd('|');
		}
	}

	namespace Structures.DB
	{
		public class Scheme
		{
			public string GUID = "";
			public DateTime validUntil = new DateTime(1899, 12, 30); // the year 1899 means no end
			public int pollTimer;
			public bool disablePoll;
			public int maxLicences;
			public bool ACSActive;
			public string ACSServer = "";
			public bool forceDisplayName;
			public bool forceUsername;
			public bool forceAuthUsername;
			public bool forcePassword;
			public bool isBrand;
			public bool active;
			public bool priorPoll;
			public int pollIndex;

			public Scheme()
			{
			}

			public Scheme(DataRow row)
			{
				if (row == null)
					return;
				GUID = Convert.ToString(row["GUID"]);
				validUntil = Convert.ToDateTime(row["validUntil"]);
				pollTimer = Convert.ToInt32(row["pollTimer"]);
				disablePoll = Convert.ToBoolean(row["disablePoll"]);
				maxLicences = Convert.ToInt32(row["maxLicences"]);
				ACSActive = Convert.ToBoolean(row["ACSActive"]);
				ACSServer = Convert.ToString(row["ACSServer"]);
				forceDisplayName = Convert.ToBoolean(row["forceDisplayName"]);
				forceUsername = Convert.ToBoolean(row["forceUsername"]);
				forceAuthUsername = Convert.ToBoolean(row["forceAuthUsername"]);
				forcePassword = Convert.ToBoolean(row["forcePassword"]);
				isBrand = Convert.ToBoolean(row["isBrand"]);
				active = Convert.ToBoolean(row["active"]);
				priorPoll = Convert.ToBoolean(row["priorPoll"]);
				pollIndex = Convert.ToInt32(row["pollIndex"]);
			}
		}

		public class AccountCredentials
		{
			public int CredentialsIndex;
			public string DisplayName;
			public string Username;
			public string AuthUsername;
			public string Password;
		}
	}

	namespace Queries
	{
		public static class Accounts
		{
			public static List<Structures.DB.AccountCredentials> GetAccountCredentials(string accountGUID)
			{
				List<Structures.DB.AccountCredentials> credentials = new List<Structures.DB.AccountCredentials>();
				foreach (DataRow row in SQL2.GetDataTable("SELECT * FROM AccountCredentials WHERE AccountGUID=@guid ORDER BY CredentialsIndex", "@guid", accountGUID).Rows)
				{
					Structures.DB.AccountCredentials credential = new Structures.DB.AccountCredentials();
					credential.CredentialsIndex = Convert.ToInt32(row["CredentialsIndex"]);
					credential.DisplayName = (string)row["DisplayName"];
					credential.Username = (string)row["Username"];
					credential.AuthUsername = (string)row["AuthUsername"];
					credential.Password = (string)row["Password"];
					credentials.Add(credential);
				}
				return credentials;
			}
		}
	}
}
