namespace ASP
{
	// What ASP.NET generates from poll2.aspx and license.aspx (AutoEventWireup="false", as in poll.aspx.designer.cs):
	// their constructors wire Page_Load and Page_Init, which must not be wired again by name.
	public class poll2_aspx : global::poll2
	{
		protected override bool SupportAutoEvents
		{
			get { return false; }
		}
	}

	public class license_aspx : global::license
	{
		protected override bool SupportAutoEvents
		{
			get { return false; }
		}
	}
}
