namespace ASP {
    using System.Web;
    using System.Web.UI;
    using System.Web.SessionState;

    [global::System.Runtime.CompilerServices.CompilerGlobalScopeAttribute()]
    public class xwcg_aspx: global::xwcg2016 {

        private static bool @__initialized;

        private static object @__fileDependencies;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public xwcg_aspx() {
            string[] dependencies;
            this.AppRelativeVirtualPath = "~/xwcg.aspx";
            if ((global::ASP.xwcg_aspx.@__initialized == false)) {
                dependencies = new string[2];
                dependencies[0] = "~/xwcg.aspx";
                dependencies[1] = "~/xwcg.aspx.vb";
                global::ASP.xwcg_aspx.@__fileDependencies = this.GetWrappedFileDependencies(dependencies);
                global::ASP.xwcg_aspx.@__initialized = true;
            }
            this.Server.ScriptTimeout = 30000000;
        }

        protected override bool SupportAutoEvents {
            get {
                bool autoEventWireup;
                autoEventWireup = false;
                return autoEventWireup;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void @__BuildControlTree(global::ASP.xwcg_aspx @__ctrl) {
            this.InitializeCulture();
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            this.@__BuildControlTree(this);
            this.AddWrappedFileDependencies(global::ASP.xwcg_aspx.@__fileDependencies);
            this.Request.ValidateInput();
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override int GetTypeHashCode() {
            int hash;
            hash = 5381;
            return hash;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override void ProcessRequest(global::System.Web.HttpContext context) {
            base.ProcessRequest(context);
        }
    }
}
