using System.Collections.Generic;

namespace HelpersAutoprov
{
	public static class XLicense
	{
		public static class Enums
		{
			public enum LicError
			{
				NotSet = 0,
				NoError = 0,
				LicenseNotFound
			}

			public enum Modules
			{
				ACS
			}

			public enum Brands
			{
				NINJAE = 1,
				JUGGLER = 2
			}
		}

		public class Brand
		{
			public int BrandID;
			public string BrandName = "";
			public bool Enabled;
		}

		public class LicensingSettings
		{
			public bool Enabled;
		}

		public class Lic
		{
			public string saltKey = "";
			public string autoprovURL = "";
			public string serverGUID = "";
			public int seats = -1;
			public int pollTimer;
			public Enums.LicError Err = Enums.LicError.LicenseNotFound;
			public bool isValidLicence;
			public bool activatePollTimer;
			public bool allowDisablePolling;
			public bool enableFallback;
			public bool AppendIsDemoToPollFetchURL;
			public bool enableBranding;
			public List<Brand> Brands = new List<Brand> { new Brand() };
			public List<Enums.Modules> Modules = new List<Enums.Modules>();
			public Dictionary<HelpersAutoprov.Params.Parameter, string> Params = new Dictionary<HelpersAutoprov.Params.Parameter, string>();
			public LicensingSettings Licensing = new LicensingSettings();
		}

		// No licence file or reader ships with this server: it runs unlicensed, as Check.CheckGlobalLicense in
		// Xwcg2016.aspx.cs expects (empty URL and salt key, seats -1, brand 0 with id 0, no module).
		public static Lic Load()
		{
			return new Lic();
		}

		public static bool ModuleIsenabled(Lic lic, Enums.Modules module)
		{
			return lic.isValidLicence && lic.Modules.Contains(module);
		}

		public static string GetParamValue(Dictionary<HelpersAutoprov.Params.Parameter, string> parameters, HelpersAutoprov.Params.Parameter parameter)
		{
			string value;
			return parameters.TryGetValue(parameter, out value) ? value : "";
		}
	}
}
