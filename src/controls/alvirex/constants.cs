namespace controls.alvirex
{
    public static class constants
    {
        /// <summary>True once the tools' admin has logged in (frmLogin).</summary>
        public static bool isToolsGlobalAdmin = false;

        /// <summary>The tools' admin password, compared as typed.</summary>
        public static string hashAdmin = "admin";

        /// <summary>Token sent with every call to the registration service.</summary>
        public static string WSpassword = "";
    }
}
