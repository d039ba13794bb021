/*
 * Launches the Java application once the launcher has prepared it. Main sets up logging and reads
 * the brand, development and self-updater settings from the 32-bit registry view. It then runs the
 * development splash form, or the normal updater form if a HEAD request to the manifest address
 * answers; with no connection it exits through HandleKnownError. After the form closes, it finds
 * java.exe from the registry and starts it with the classpath stored by SetClassPath, which
 * AppUpdater.Run calls. Known failures are CLIExceptions whose codes become the exit code, and any
 * other exception exits with the Unknown code.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using log4net;
using log4net.Config;
using Microsoft.Win32;

namespace Sytatix
{
    class SytatixProgram
    {
        /// <summary>
        /// This is compared number by number with CompareJavaVersions, so the newest installed
        /// version passes if it is at or above this.
        /// </summary>
        private const string REQUIRED_JAVA_VERSION = "1.6.0_24";
        private const bool REQUIRED = true;
       
        /// <summary>
        /// Empty until SetClassPath is called; StartSytatix refuses to launch while it is null or
        /// empty.
        /// </summary>
        static string classpath;
        private static string brand;
        private static bool isDevelopment;
        static readonly ILog Logger = LogManager.GetLogger(typeof(SytatixProgram));
        static readonly string ProductVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductVersion;
        static readonly string ApplicationPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
        /// <summary>
        /// Default service root, used for the connection check in Main and passed to the Java
        /// application as -server. SetServer replaces it.
        /// </summary>
        private static string server = "https://launcher-server.example/service/";
        private static bool isSelfUpdaterDisabled;

        [STAThread]
        static void Main(string[] args) {
            InitializeLogger();

            // The brand is required: a missing value shows an error and exits with NoRegBrand
            // before any window opens.
            brand = GetValueFromRegistry("brand", REQUIRED);
            // Absent optional values come back as an empty string, so Equals never sees null. The
            // match is case-sensitive, so only the exact text true enables a setting.
            isDevelopment = GetValueFromRegistry("dev").Equals("true") || args.Contains("-dev");
            isSelfUpdaterDisabled = GetValueFromRegistry("disableUpdaterWithoutAdmin").Equals("true");
            
            Logger.Info("Self Update: "+!isSelfUpdaterDisabled);
            Logger.Info("      Brand: " + brand);
            Logger.Info("        Dev: " + isDevelopment);

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            if (isDevelopment) {
                Logger.Info("**********DEVELOPMENT VERSION**********");
                Application.Run(new DevUpdaterSplashHandler(brand));
            } else if (LauncherUtils.VerifyConnection(server + "appman?app=bonita&platform=win", "HEAD")) {
                Application.Run(new UpdaterSplashHandler(brand, isSelfUpdaterDisabled));
            } else {
                // HandleKnownError exits the process, so the launch below is not reached.
                HandleKnownError(new CLIException(ReturnCodes.NoConnection));
            }

            
            // Application.Run blocks until the form closes, so Java is found and started only
            // after the splash form finishes.
            try
            {
                StartSytatix(FindJava());
                Logger.Info("Launch Successful");
            }
            catch (CLIException e)
            {
                HandleKnownError(e);
            }
            catch (Exception e)
            {
                HandleUnknownError(e);
            }
        }

        #region Error Handlers
        /// <summary>
        /// Shows the message box first, then logs the message with the exception and ends the
        /// process with the exception's code, so it never returns.
        /// </summary>
        static void HandleKnownError(CLIException e) {
            String message = string.Format("Unable to launch Sytatix: {0} ({1})", e.ThisMessage, e.ExitCode);
            MessageBox.Show(message, @"Sytatix Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            Logger.Info("***ERROR***");
            Logger.Error(message, e);
            Logger.Info("");
            Environment.Exit(e.ExitCode);
        }

        static void HandleUnknownError(Exception e) {
            String message = string.Format("Unable to launch Sytatix: {0} ({1})", ReturnCodes.GetExitCodeMessage(ReturnCodes.Unknown), ReturnCodes.Unknown);
            MessageBox.Show(message, @"Sytatix Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            Logger.Info("***UNKOWN ERROR***");
            Logger.Error(message, e);
            Logger.Info("");
            Environment.Exit(ReturnCodes.Unknown);
        }
        #endregion
        
        public static void SetClassPath(string cp)
        {
            classpath = cp;
        }

        public static void SetServer(string s)
        {
            server = s;
        }

        /// <summary>
        /// Finds java.exe through the Java Runtime Environment registry key, trying the process's
        /// default view first and then the 32-bit view. Only the newest version subkey is used. It
        /// must be at least REQUIRED_JAVA_VERSION, open as a key, and have JavaHome\bin\java.exe on
        /// disk. Each failed step throws a CLIException with its own code, from NoJavaFound to
        /// NoJavaExecutable.
        /// </summary>
        static string FindJava()
        {
            // Checks for JRE on machine, returns path to java exe 
            Logger.Info("---Looking for Java");

            Logger.Info("   101: Getting Java registry key");
            RegistryKey javaKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\JavaSoft\\Java Runtime Environment");
            // A 32-bit JVM may be installed on a 64-bit machine
            // Try looking there next
            if (javaKey == null)
            {
                Logger.Info("        Registry miss, checking Registry 32");
                using (RegistryKey r32 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32)) {
                    javaKey = r32.OpenSubKey("SOFTWARE\\JavaSoft\\Java Runtime Environment");
                }
            }

            if (javaKey == null)
            {
                throw new CLIException(ReturnCodes.NoJavaFound);
            }
            Logger.Info("   102: Cheking Java version key");
            // The sort is deferred, so Any and First each sort again. For example, 1.6, 1.6.0_3
            // and 1.6.0_24 order as 1.6.0_24, 1.6.0_3, 1.6.
            var versions = javaKey.GetSubKeyNames().OrderByDescending(x => x, Comparer<string>.Create(CompareJavaVersions));
            if (!versions.Any()) {
                throw new CLIException(ReturnCodes.NoJavaVersionFound);
            }
            string firstVer = versions.First();

            Logger.Info("   103: Checking Java version. Latest: " + firstVer + " Required: " + REQUIRED_JAVA_VERSION);
            // For example, 1.7 gives [1,7] against [1,6,0,24]; 7 beats 6 at the second number, so
            // it passes despite having fewer parts.
            if (CompareJavaVersions(firstVer, REQUIRED_JAVA_VERSION) < 0) {
                throw new CLIException(ReturnCodes.JavaOutOfDate);
            }
            Logger.Info("   104: Cheking Java key");
            RegistryKey firstKey = javaKey.OpenSubKey(firstVer);
            if (firstKey == null) {
                throw new CLIException(ReturnCodes.JavaCorrupt);
            }
            Logger.Info("   104.5: Checking subkey: " + firstKey);
            Logger.Info("   104.5.1: Subkey count: " + firstKey.SubKeyCount);
            foreach (string n in firstKey.GetValueNames()) {
                Logger.Info("        -"+n+" : "+firstKey.GetValue(n));
            }

            // eg C:\Program Files\Java\jre6
            object javaHome = firstKey.GetValue("JavaHome");
            Logger.Info("   105: Checking for java.exe in " + javaHome);
            // A missing JavaHome value is null, so ToString throws NullReferenceException, which
            // Main reports as an unknown error.
            string javaExecutable = Path.Combine(javaHome.ToString(), "bin", "java.exe");
            if (!File.Exists(javaExecutable)) {
                throw new CLIException(ReturnCodes.NoJavaExecutable);
            }
            Logger.Info("   106: Found java.exe: " + javaExecutable);
            
            Logger.Info("");
            return javaExecutable;
        }

        // Compares version keys such as 1.6.0_24 number by number, so that 1.6.0_3 is older than 1.6.0_24.
        static int CompareJavaVersions(string a, string b)
        {
            // Only digit runs are kept, so dots, underscores and letters are ignored; for example,
            // 1.8.0_101 becomes [1,8,0,101]. A digit run too long for a long makes long.Parse
            // throw OverflowException.
            long[] x = Regex.Matches(a, "\\d+").Cast<Match>().Select(m => long.Parse(m.Value)).ToArray();
            long[] y = Regex.Matches(b, "\\d+").Cast<Match>().Select(m => long.Parse(m.Value)).ToArray();
            for (int i = 0; i < Math.Min(x.Length, y.Length); i++)
            {
                if (x[i] != y[i]) return x[i].CompareTo(y[i]);
            }
            // When one list is a prefix of the other, the longer one is newer, so 1.6 is older
            // than 1.6.0; equal lists return 0.
            return x.Length.CompareTo(y.Length);
        }

        /// <summary>
        /// Builds extra JVM arguments from a file named opts in the user profile. Its UTF-8 text is
        /// split on commas, and each piece has line breaks removed, is trimmed, and gets a leading
        /// space. For example, "-Xmx512m,\r\n-Dx=1" gives " -Xmx512m -Dx=1". A missing or
        /// unreadable file is caught, and the method returns an empty string.
        /// </summary>
        static string GetJavaOpts() {

            Logger.Info("   301: Getting Java opts");
            string jopts = "";
            string userpath = Environment.GetEnvironmentVariable("USERPROFILE");

            if (userpath != null)
            {
                try
                {
                    string fullOptsName = Path.Combine(userpath, "opts");

                    using (FileStream optsFileStream = new FileStream(fullOptsName, FileMode.Open))
                    {
                        if (File.Exists(fullOptsName) && optsFileStream.CanRead)
                        {
                            byte[] bytes = new byte[new FileInfo(fullOptsName).Length];
                            optsFileStream.Read(bytes, 0, bytes.Length);

                            string[] optsArray = Encoding.UTF8.GetString(bytes).Split(',');
                            foreach (string option in optsArray)
                            {
                                jopts += " " + option.Replace("\n", "").Replace("\r", "").Trim();
                            }
                            Logger.Info("   302: Java opts: " + jopts);
                        }
                        else
                        {
                            Logger.Info("   302: Java opts does not exist: " + fullOptsName);
                        }
                    }
                }
                catch (Exception)
                {
                    Logger.Info("   302: Unable to find Java opts");
                }
            }

            return jopts;
        }

        /// <summary>
        /// Starts java.exe on com.sytatix.ui.Main with no console window and stdout redirected. The
        /// launcher does not wait for it to exit.
        /// </summary>
        static void StartSytatix(string javaExe)
        {
            Logger.Info("---Launching Sytatix");

            if (string.IsNullOrEmpty(classpath))
            {
                Logger.Info("Failed to launch, classpath is empty");
                throw new CLIException(ReturnCodes.NoClassPath);
            }

            try
            {
                // The options come first so they reach the JVM rather than the main class. The
                // classpath is quoted because it may contain spaces, while the server and brand
                // are passed unquoted.
                string runArgs = String.Format("{0} -classpath \"{1}\" com.sytatix.ui.Main -server {2} -brand {3}", GetJavaOpts(), classpath, server, brand);

                Logger.Info("   303: Starting application: " + runArgs);

                Process app = new Process
                                  {
                                      StartInfo =
                                          {
                                              CreateNoWindow = true,
                                              UseShellExecute = false,
                                              RedirectStandardOutput = true,
                                              FileName = javaExe,
                                              Arguments = runArgs
                                          }
                                  };

                app.Start();
            }
            catch (Exception e)
            {
                Logger.Info("Error: could not launch Sytatix", e);
                // Any start failure becomes FailedLaunch, and the original exception is only
                // logged.
                throw new CLIException(ReturnCodes.FailedLaunch);
            }
        }

        /// <summary>
        /// Reads a string value from the Sytatix key in the 32-bit registry view. It returns an
        /// empty string when the key or value is missing or the read throws. When required is set,
        /// an empty result ends the process through HandleKnownError with NoRegBrand, whatever the
        /// key name.
        /// </summary>
        static string GetValueFromRegistry(string key, bool required = false) {
            bool error = false;
            string value = "";

            try
            {
                using (RegistryKey r32 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                {
                    using (RegistryKey sytatixKey = r32.OpenSubKey("SOFTWARE\\Sytatix\\"))
                    {
                        // A missing key leaves sytatixKey null, so the GetValue call throws, and a
                        // non-string value fails the cast; the catch below handles both.
                        value = (string)sytatixKey.GetValue(key, "");
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Error: could not find registry key", ex);
                error = true;
            }

            if (error || value.Length == 0)
            {
                    if (required)
                    {
                        Logger.Info("Unable to start Sytatix, could not find registry key");
                        HandleKnownError(new CLIException(ReturnCodes.NoRegBrand));
                    }
            }

            return value;
        }

        /// <summary>
        /// Configures log4net from log4net.xml beside the entry executable. Main calls this before
        /// anything else, so the startup banner and every later log call use this configuration.
        /// </summary>
        static void InitializeLogger() {
            // Initialize the logger
            string configPath = Path.Combine(ApplicationPath, "log4net.xml");
            XmlConfigurator.Configure(new FileInfo(configPath));

            Logger.Info("****************************************************************************************************");
            Logger.Info("***                                Sytatix launcher version " + ProductVersion + "                                ***");
            Logger.Info("****************************************************************************************************");
            Logger.Info("Starting up...");
        }
    }
}
