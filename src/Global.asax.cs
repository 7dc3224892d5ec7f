using System;

namespace ASP
{
	// the application class: its start loads the licence object, the scheme profiles and the poll data
	public class global_asax : System.Web.HttpApplication
	{
		protected void Application_Start(object sender, EventArgs e)
		{
			HelpersAutoprov.Application.SetApplicationGlobalVariable("AppVarName_License", true);
			HelpersAutoprov.Application.SetApplicationGlobalVariable("AppVarName_Profiles", true);
		}
	}
}
