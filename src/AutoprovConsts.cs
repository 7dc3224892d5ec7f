using System.Collections.Generic;

public static class AutoprovConsts
{
	// poll.aspx and poll2.aspx name the same values differently: Off/nothing, Invalid/offline, In1/error, Reload/actionId
	public enum Polls
	{
		Invalid = -1,
		offline = -1,
		Off = 0,
		nothing = 0,
		In1 = 1,
		error = 1,
		ACS = 2,
		Reload = 3,
		actionId = 3
	}

	public enum MessageTypes
	{
		NotSet,
		Error,
		License,
		Identity,
		demoprovTimeout,
		maxLicences,
		licExpires,
		schemeExpires
	}

	public enum ErrorTypes
	{
		none,
		missingParameter,
		schemeNotFound,
		expired,
		maxSeats,
		templateNotFound,
		defaultTemplateNotFound
	}

	public enum dbTables
	{
		Licensing_Keyset,
		Licensing_IMEIKey,
		Licensing_DemoKeys,
		XTenant,
		XTenantSchemes,
		LicenseJuglerKey
	}

	public static class Intern
	{
		public enum MessagePosition
		{
			Center,
			TopLeft,
			TopRight,
			BottomLeft,
			BottomRight
		}
	}

	public static class Params
	{
		// APR parameters that only a branded scheme keeps
		public static readonly List<string> BrandParams = new List<string>
		{
			"\\CompilerValue\\BrandFileName",
			"\\System\\ActivateParentInstanceWindowMessage",
			"\\System\\OneInstanceMutexName",
			"\\Brand\\PreCheckURLs"
		};
	}
}
