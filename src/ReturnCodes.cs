/*
 * Defines the launcher's process exit codes and the user-facing text for each one. The 100s cover
 * Java detection and the generic unknown code, 201 covers missing resources, the 300s cover
 * launch, classpath and registry failures, and 404 covers a missing server connection.
 * GetExitCodeMessage maps a code to its text, falling back to "Unknown" for any unlisted value.
 * CLIException and SytatixProgram's handlers show that text, and the code becomes the
 * Environment.Exit value.
 */
namespace Sytatix {
    static class ReturnCodes {
        #region Exit Codes
        public const short Unknown = 100;
        const string Msg_Unknown = "unknown.";

        public const short NoJavaFound = 101;
        const string Msg_NoJavaFound = "could not find valid Java installation";

        public const short NoJavaVersionFound = 102;
        const string Msg_NoJavaVersionFound = "could not find Java version";

        public const short JavaOutOfDate = 103;
        const string Msg_JavaOutOfDate = "invalid Java version";

        public const short JavaCorrupt = 104;
        const string Msg_JavaCorrupt = "Java installation is corrupted";

        public const short NoJavaExecutable = 105;
        const string Msg_NoJavaExecutable = "unable to find Java executable";

        public const short NoBootJar = 201;
        const string Msg_NoBootJar = "unable to find resources";

        public const short FailedLaunch = 301;
        const string Msg_FailedLaunch = "unknown error";

        public const short NoClassPath = 302;
        const string Msg_NoClassPath = "unable to build resources";

        public const short NoRegBrand = 303;
        const string Msg_NoRegBrand = "missing registry value, please re-install.";

        public const short NoConnection = 404;
        const string Msg_NoConnection = "unable to connect to server. Please check your connection and try again later.";
        #endregion

        /// <summary>
        /// Each case label is one of the constants above, so a new code needs both a constant pair
        /// and a case here.
        /// </summary>
        internal static string GetExitCodeMessage(short code) {
            switch (code) {
                case Unknown: return Msg_Unknown;
                case NoJavaFound: return Msg_NoJavaFound;
                case NoJavaVersionFound: return Msg_NoJavaVersionFound;
                case JavaOutOfDate: return Msg_JavaOutOfDate;
                case JavaCorrupt: return Msg_JavaCorrupt;
                case NoJavaExecutable: return Msg_NoJavaExecutable;
                case NoBootJar: return Msg_NoBootJar;
                case FailedLaunch: return Msg_FailedLaunch;
                case NoClassPath: return Msg_NoClassPath;
                case NoRegBrand: return Msg_NoRegBrand;
                case NoConnection: return Msg_NoConnection;
                default: return "Unknown";
            }
        }
    }
}
