namespace ASP {
    [global::System.Runtime.CompilerServices.CompilerGlobalScopeAttribute()]
    public class poll_aspx: global::poll {

        private static bool @__initialized;

        private static object @__fileDependencies;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public poll_aspx() {
            string[] dependencies;
            this.AppRelativeVirtualPath = "~/poll.aspx";
            if ((global::ASP.poll_aspx.@__initialized == false)) {
                dependencies = new string[2];
                dependencies[0] = "~/poll.aspx";
                dependencies[1] = "~/poll.aspx.vb";
                global::ASP.poll_aspx.@__fileDependencies = this.GetWrappedFileDependencies(dependencies);
                global::ASP.poll_aspx.@__initialized = true;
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
        private void @__BuildControlTree(global::ASP.poll_aspx @__ctrl) {
            this.InitializeCulture();
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            this.@__BuildControlTree(this);
            this.AddWrappedFileDependencies(global::ASP.poll_aspx.@__fileDependencies);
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
