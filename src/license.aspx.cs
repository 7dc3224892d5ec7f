using System;
using System.Web.UI.HtmlControls;

public class license : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    public license()
    {
        this.Init += Page_Init;
    }

    protected virtual HtmlForm form1 { get; set; }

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

    protected void Page_Init(object sender, EventArgs e)
    {
        Response.Redirect("licensing/default/license.aspx" + Request.Url.Query);
    }
}
