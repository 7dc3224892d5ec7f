using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using AutoprovLibs.v2;
using AutoprovLibs.v2.Structures.DB;
using HelpersObnorelPublic;

namespace HelpersAutoprov
{
	public static class Application
	{
		public static void SetApplicationGlobalVariable(string name, bool reload)
		{
			HttpApplicationState state = HttpContext.Current.Application;
			if (!reload && state[name] != null)
				return;
			switch (name)
			{
				case "AppVarName_License":
					state[name] = XLicense.Load();
					break;
				case "AppVarName_Profiles":
					state[name] = Profiles.Load();
					state["AppVarName_PollData"] = LoadPollData();
					break;
				case "AppVarName_PollData":
					state[name] = LoadPollData();
					break;
			}
		}

		private static DataSet LoadPollData()
		{
			DataSet pollData = new DataSet("PollData");
			string[,] queries =
			{
				{ "PollSchemes", "SELECT GUID, active, validUntil, pollTimer, maxLicences, priorPoll, pollIndex FROM Schemes" },
				{ "PollAccounts", "SELECT GUID, SchemeGUID, GroupGUID, pollIndex FROM Accounts" },
				{ "PollGroups", "SELECT GUID, SchemeGUID, priorPoll, pollIndex FROM AccountGroups" },
				{ "PollMessages", "SELECT * FROM PollMessages" },
				{ "PollMessageEditor", "SELECT * FROM PollMessageEditor" },
				{ "PollReloads", "SELECT * FROM PollReloads" }
			};
			for (int i = 0; i < queries.GetLength(0); i++)
			{
				DataTable table = SQL2.GetDataTable(queries[i, 1]);
				table.TableName = queries[i, 0];
				pollData.Tables.Add(table);
			}
			return pollData;
		}
	}

	public static class Profiles
	{
		public class Profile
		{
			public Scheme Scheme = new Scheme();
			public List<libParams.AprParam> AprParams = new List<libParams.AprParam>();
		}

		internal static Dictionary<string, Profile> Load()
		{
			Dictionary<string, Profile> profiles = new Dictionary<string, Profile>(StringComparer.OrdinalIgnoreCase);
			foreach (DataRow row in SQL2.GetDataTable("SELECT * FROM Schemes").Rows)
			{
				Profile profile = new Profile();
				profile.Scheme = new Scheme(row);
				profile.AprParams = libParams.GetParams(profile.Scheme.GUID, "").AprParams;
				profiles[profile.Scheme.GUID] = profile;
			}
			return profiles;
		}

		// the loaded profile of a scheme, an empty one for an unknown scheme
		public static Profile GetProfile(string schemeGUID)
		{
			Dictionary<string, Profile> profiles = HttpContext.Current.Application["AppVarName_Profiles"] as Dictionary<string, Profile>;
			Profile profile;
			if (profiles != null && profiles.TryGetValue(schemeGUID, out profile))
				return profile;
			return new Profile();
		}

		public static DataTable GetSchemes()
		{
			return ((DataSet)HttpContext.Current.Application["AppVarName_PollData"]).Tables["PollSchemes"];
		}
	}
}
