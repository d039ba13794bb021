/*
 * Keeps the per-user application jars and a Chrome build current before launch. Run first
 * downloads a properties manifest into manifestProperties. Only if that succeeds does UpdateApp
 * compare each listed jar with its local size and write time, download the stale ones, and build
 * the classpath handed to SytatixProgram.SetClassPath. UpdateChrome then compares the server zip's
 * Last-Modified header with a one-byte marker file and, when needed, downloads and extracts the
 * zip, blocking on static flags that the WebClient completion handler sets. Progress goes to the
 * worker and label assigned in the constructor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using log4net;

namespace Sytatix
{
    internal class AppUpdater : AbstractUpdater
    {
        private static readonly ILog Logger = LogManager.GetLogger(typeof (AppUpdater));

        /// <summary>
        /// The same address serves the HEAD check in ChromeNeedsUpdated and the download in
        /// UpdateChrome(string, string), so the date stamped onto the marker belongs to the file
        /// that is fetched.
        /// </summary>
        private const string s3Url = "https://chromium-downloads.example/chrome-win32.zip";

        /// <summary>
        /// These are static and set by the constructor, so the static helpers DownloadFile,
        /// FullAppDirPath and GetLegalChromeDir need an AppUpdater to exist first. A later instance
        /// replaces these values for all of them.
        /// </summary>
        private static string SYTATIX_SERVER_ROOT;
        private static string SYTATIX_DIR;
        private static string APP_DIR;

        /// <summary>
        /// UpdateApp builds this from absolute jar paths joined by Path.PathSeparator. It starts
        /// empty so the first jar gets no leading separator, and it is never cleared, so each
        /// UpdateApp call on one instance appends again.
        /// </summary>
        private string classPath = "";
        /// <summary>
        /// DownloadManifest fills this. UpdateApp needs the jars key plus SIZEOF.&lt;jar&gt; and
        /// DATEOF.&lt;jar&gt; for every listed jar; a missing key throws KeyNotFoundException,
        /// which Run catches.
        /// </summary>
        private Dictionary<string, string> manifestProperties;
        private DateTime serverChromeLastModified;
        /// <summary>
        /// These are shared between the thread polling in UpdateChrome(string, string) and
        /// OnDownloadComplete, and both are reset before each download.
        /// </summary>
        private static bool downloadComplete;
        private static Exception downloadError;

        public AppUpdater(BackgroundWorker bw, Label l, String server = "https://launcher-server.example/service/")
        {
            Logger.Info("   ---App updater");

            // If USERPROFILE is unset, Path.Combine receives null and throws ArgumentNullException
            // out of the constructor.
            SYTATIX_DIR = Path.Combine(Environment.GetEnvironmentVariable("USERPROFILE"), ".sytatix");
            APP_DIR = Path.Combine(SYTATIX_DIR, "app");
            SYTATIX_SERVER_ROOT = server;

            Worker = bw;
            WorkerLabel = l;

            try
            {
                Directory.CreateDirectory(APP_DIR);
            }
            catch (Exception e)
            {
                Logger.Error("Failed to create app directory.", e);
            }
            
            if (Directory.Exists(APP_DIR) && LauncherUtils.HasWriteAccess(APP_DIR))
            {
                Logger.Info("      App directory exists and is writable");
            }
            else
            {
                Logger.Info("      App directory does not exist or is not writeable");
            }

            Logger.Info("               Sytatix directory: " + SYTATIX_DIR);
            Logger.Info("                 App directory: " + APP_DIR);
        }

        /// <summary>
        /// Returns true if any jar was downloaded or Chrome was reinstalled. A failed manifest
        /// download skips both steps and leaves the classpath unset. Any exception from the steps
        /// is logged and turns the result to false, even if some files were already replaced.
        /// UpdateChrome sits on the left of || so it still runs when the jars already changed.
        /// </summary>
        public bool Run()
        {
            bool updateHappened = false;
            try
            {
                if (DownloadManifest())
                {
                    updateHappened = UpdateApp();

                    // This is set whether or not any jar changed, because classPath lists every
                    // manifest jar, not just the downloaded ones. StartSytatix refuses to launch
                    // with an empty classpath.
                    SytatixProgram.SetClassPath(classPath);

                    // Check for updates to Chrome
                    updateHappened = UpdateChrome() || updateHappened;
                }
            }
            catch (Exception e)
            {
                Logger.Error("Unknown error attempting to update", e);
                updateHappened = false;
            }

            return updateHappened;
        }

        /**
         * Queries the server for a manifest of files which represent the application in its latest form.
         * Parses the downloaded properties file, and downloads any .jar files which have changed since the last update.
         */
        bool UpdateApp()
        {
            bool updateHappened = false;
            // Both dictionaries hold only stale jars, keyed by manifest name. One holds the server
            // date to stamp after download, the other the size used to weight progress.
            Dictionary<string, DateTime> changedFiles = new Dictionary<string, DateTime>();
            Dictionary<string, long> changedFileSizes = new Dictionary<string, long>();
            // Sum of the stale jar sizes and the denominator for progress, so a large jar moves
            // the percentage further than a small one.
            long totalBytes = 0;

            // Organize classpath, check for changed files
            string[] jars = manifestProperties["jars"].Split(',');
            Logger.Info("      Checking app files");
            // Blank entries, as from a trailing comma, are skipped. Kept entries are used
            // untrimmed, so surrounding spaces stay part of the path and of the SIZEOF/DATEOF
            // keys.
            foreach (string file in jars.Where(fileName => fileName.Trim().Length > 0)) {

                string filename = FullAppDirPath(file);
                FileInfo finfo = new FileInfo(filename);

                if (classPath.Length > 0)
                {
                    classPath += Path.PathSeparator;
                }
                classPath += filename;

                // A missing key throws KeyNotFoundException and a non-numeric value throws
                // FormatException; either one ends the whole update in Run's catch.
                Int64 serverFileSize = Int64.Parse(manifestProperties["SIZEOF." + file]);
                Int64 serverFileLastModified = Int64.Parse(manifestProperties["DATEOF." + file]);

                DateTime convertedDate = FromUnixMillisToDateTime(serverFileLastModified);

                // A jar is fresh only if it exists, its length equals the manifest size, and its
                // UTC write time lies within 2000 ms of the server date in either direction. For
                // example, a local stamp 1500 ms after the server date is fresh, while 2500 ms is
                // stale. DownloadFile stamps each download with the server date so it passes this
                // test next time.
                TimeSpan d = finfo.LastWriteTimeUtc.Subtract(convertedDate);
                double diff = Math.Abs(d.TotalMilliseconds);
                bool fileIsFresh = finfo.Exists && finfo.Length == serverFileSize && diff <= 2000;

                if (!fileIsFresh)
                {
                    totalBytes += serverFileSize;
                    changedFiles[file] = convertedDate;
                    changedFileSizes[file] = serverFileSize;
                }

                Logger.Info("               " + (fileIsFresh ? "Fresh :" : "Stale :") + file);
            }

            // Download changed files
            int currentPercent;
            if (changedFiles.Count > 0)
            {
                Logger.Info("      Downloading " + changedFiles.Count + " files");
                UpdateProgressLabel("Downloading app...");
                ReportProgressToWorker(0);
                long downloaded = 0;

                foreach (KeyValuePair<string, DateTime> changed in changedFiles)
                {
                    // DownloadFile rethrows on failure, so one failed jar stops the remaining
                    // downloads and Run reports false.
                    DownloadFile(changed.Key, changed.Value);
                    downloaded += changedFileSizes[changed.Key];

                    // Cumulative bytes of finished jars over totalBytes, so progress moves only
                    // after each whole file. For example, stale jars of 3 MB and then 1 MB report
                    // 75 and then 100.
                    currentPercent = (int) ((double) downloaded/totalBytes*100);
                    ReportProgressToWorker(currentPercent);
                    updateHappened = true;
                }

                UpdateProgressLabel("Download complete");
            }
            else
            {
                Logger.Info("      No files need updated");
            }
            Logger.Info("      App update complete");
            Logger.Info("");

            return updateHappened;
        }

        /**
         * Download the application manifest from the server.
         */
        bool DownloadManifest()
        {
            bool success = true;
            try
            {
                Logger.Info("      Downloading manifest");
                UpdateProgressLabel("Looking for updates...");

                String remoteFile = SYTATIX_SERVER_ROOT + "appman?app=bonita&platform=win";
                string tempFilePath = Path.GetTempFileName();

                Logger.Info("               Manifest file: " + remoteFile);
                Logger.Info("                   Temp file: " + tempFilePath);

                using (WebClient webClient = new WebClient())
                {
                    // GetProxy returns the target address itself when no proxy applies, so this
                    // logs either the proxy or the manifest address. It runs outside the inner
                    // try, so a failure here goes to the outer catch.
                    Logger.Info("                   Proxy: " + webClient.Proxy.GetProxy(new Uri(remoteFile)).AbsoluteUri);
                    try
                    {
                        // A failure is logged and reported through the return value instead of
                        // being thrown, so Run skips both updates without reaching its own catch.
                        webClient.DownloadFile(remoteFile, tempFilePath);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error("Failed to download manifest file", ex);
                        success = false;
                    }
                }

                // Load the manifest, break the classpath jars into an array
                if (success)
                {
                    manifestProperties = GetDictFromProperties(tempFilePath);
                    Logger.Info("      Manifest Properties:");
                    foreach (KeyValuePair<String, String> entry in manifestProperties)
                    {
                        // Skip logging jars key, it slows down the log file to much
                        if (!entry.Key.Equals("jars"))
                        {
                            Logger.Info("               " + entry.Key + ":" + entry.Value);
                        }
                    }
                    try
                    {
                        // The manifest is already in memory, so a failed delete is only logged.
                        File.Delete(tempFilePath);
                    }
                    catch (Exception e)
                    {
                        Logger.Error("Unable to delete tempFilePath + " + tempFilePath, e);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error("Unknown error occured downloading the manifest", e);
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Picks the install root with GetLegalChromeDir and reinstalls into its chrome folder when
        /// ChromeNeedsUpdated says so. The sibling .chrome file is the marker whose size and write
        /// time record the installed version. A failed HEAD request or download throws out of here
        /// to Run.
        /// </summary>
        bool UpdateChrome()
        {
            Logger.Info("   ---Chrome updater");
            UpdateProgressLabel("Looking for framework...");
            bool updateHappened = false;
            string legalChromeDir = GetLegalChromeDir();
            string chromeDir = Path.Combine(legalChromeDir, "chrome");
            string chromeMarker = Path.Combine(legalChromeDir, ".chrome");

            Logger.Info("               Chrome Root Dir: " + legalChromeDir);
            Logger.Info("                         s3Url: " + s3Url);

            // if Chrome is missing or older than the server's copy, update
            if (ChromeNeedsUpdated(chromeDir, chromeMarker))
            {
                updateHappened = UpdateChrome(chromeDir, chromeMarker);
            }

            Logger.Info("");
            return updateHappened;
        }

        /// <summary>
        /// Sends the HEAD request first, then decides in this order: no chrome folder, no marker,
        /// server Last-Modified more than 2000 ms newer than the marker's write time, and finally a
        /// marker that is not exactly 1 byte, which is the size UpdateChrome writes. It also stores
        /// the server date for the new marker. A network failure or an unparsable date throws to
        /// the caller.
        /// </summary>
        bool ChromeNeedsUpdated(string chromeDir, string chromeMarker)
        {
            Logger.Info("      Checking for Chrome updates");
            bool needsUpdate = false;
            bool chromeRootExists = Directory.Exists(chromeDir);
            bool chromeVersionFileExists = File.Exists(chromeMarker);
            long markerSize = chromeVersionFileExists ? new FileInfo(chromeMarker).Length : 0;
            
            // Use the HEAD method to get the last modified date of the Chrome .zip without downloading
            HttpWebRequest request = (HttpWebRequest) WebRequest.Create(s3Url);
            request.Method = "HEAD";
            string res = "";
            using (WebResponse response = request.GetResponse())
            {
                WebHeaderCollection headers = response.Headers;
                // This is null when the header is absent, which makes DateTime.Parse below throw
                // ArgumentNullException.
                res = headers.Get("Last-Modified");

                Logger.Info("      Chrome check headers: " + headers);
                String body = "(none)";
                Stream resStream = response.GetResponseStream();
                if (resStream != null)
                {
                    body = new StreamReader(resStream).ReadToEnd();                    
                }
                Logger.Info("      Chrome check body: " + body);
            }
            // DateTime.Parse turns the GMT header into local time, matching the local
            // LastWriteTime read next and the local write time later set on the marker.
            serverChromeLastModified = DateTime.Parse(res);
            DateTime localChromeLastModified = new FileInfo(chromeMarker).LastWriteTime;
            // The difference is signed, so only a server date more than 2000 ms newer counts. For
            // example, server 10:00:05 and marker 10:00:02 give 3000 ms and update, while a marker
            // newer than the server gives a negative value and does not.
            TimeSpan d = serverChromeLastModified.Subtract(localChromeLastModified);
            double millisDifference = d.TotalMilliseconds;

            Logger.Info(String.Format("               Chrome Dir ({0}): {1}", chromeRootExists ? "exists" : "!EXIST", chromeDir));
            Logger.Info(String.Format("                   Marker ({0}): {1}", chromeVersionFileExists ? "exists" : "!EXIST", chromeMarker));
            Logger.Info(String.Format("                       Marker size: {0}", markerSize));
            Logger.Info(String.Format("                       Server date: {0}", serverChromeLastModified));
            Logger.Info(String.Format("                        Local date: {0}", localChromeLastModified));
            
            // If the Chrome directory doesn't exist, download and install it
            if (!chromeRootExists)
            {
                needsUpdate = true;                
                Logger.Info("      Chrome will update: Chrome directory does not exist");
            }
                // if the marker doesn't exist, then check for a new version
            else if (!chromeVersionFileExists)
            {
                needsUpdate = true;
                Logger.Info("      Chrome will update: Chrome marker does not exist");
            }
            else if (millisDifference > 2000.0)
            {
                needsUpdate = true;
                Logger.Info(String.Format("      Chrome will update: new version found. Local: {0} Server: {1}"
                    ,(new FileInfo(chromeMarker)).LastWriteTime
                    ,serverChromeLastModified));
            }
            else if (markerSize != 1)
            {
                needsUpdate = true;
                Logger.Info("      Chrome will update: Chrome marker is the wrong size");
            }
            else
            {
                Logger.Info("      Chrome is up to date, skipping update.");
            }

            // Otherwise, the most current version of Chrome is available, so skip updating
            return needsUpdate;
        }

        /// <summary>
        /// Clears and recreates chromeDir, downloads the zip to a temp file while this thread
        /// polls, extracts the entries with their chrome-win32/ prefix removed, then writes the
        /// marker stamped with serverChromeLastModified. Because the marker is rewritten last, a
        /// run interrupted earlier leaves the old marker date in place, and the next check still
        /// finds the server copy newer. A download error is rethrown, while delete, create and
        /// marker failures are only logged.
        /// </summary>
        bool UpdateChrome(string chromeDir, string chromeMarker)
        {
            ReportProgressToWorker(0);
            Logger.Info("      Attempting to update chrome");

            // Delete current Chrome directory
            if (Directory.Exists(chromeDir))
            {
                try
                {
                    // If the recursive delete fails, extraction still goes on, and File.Create
                    // overwrites existing files in place.
                    Directory.Delete(chromeDir, true);
                }
                catch (Exception ex)
                {
                    Logger.Error("Failed to delete chrome directory: " + chromeDir, ex);
                }
            }

            try
            {
                Directory.CreateDirectory(chromeDir);
                Logger.Info("      Created chrome directory");
            }
            catch (Exception e)
            {
                Logger.Error("Failed to create chrome directory: " + chromeDir, e);
            }

            // Create the temp .zip path
            string tmpChromeZipFile = Path.GetTempFileName();
            Logger.Info("      Downloading Chrome to temp: " + tmpChromeZipFile);

            // Download the file
            downloadComplete = false;
            downloadError = null;
            using (WebClient webClient = new WebClient())
            {
                Uri chromeUrl = new Uri(s3Url);
                Logger.Info("                           Proxy: " + webClient.Proxy.GetProxy(chromeUrl).AbsoluteUri);
                webClient.DownloadProgressChanged += OnDownloadProgressChanged;
                webClient.DownloadFileCompleted += OnDownloadComplete;
                webClient.DownloadFileAsync(chromeUrl, tmpChromeZipFile, tmpChromeZipFile);
            }

            // Polls in 5-second steps until OnDownloadComplete sets the flag. For example, a
            // 12-second download is noticed after the third sleep, about 15 seconds in.
            while (!downloadComplete)
            {
                Logger.Info("               Waiting for Chrome download to finish...");
                System.Threading.Thread.Sleep(5000);
            }
            if (downloadError != null)
            {
                throw downloadError;
            }

            // ZipFile is opened only to count entries for the percentage, and it is closed before
            // the sequential ZipInputStream pass. The count includes entries skipped below, so the
            // last percentage can stay under 100; for example, 200 entries including the bare
            // chrome-win32/ root finish at 99%.
            ZipFile zFile = new ZipFile(tmpChromeZipFile);
            double zippedFileCount = zFile.Count;
            Logger.Info("      Extracting Chrome: " + zippedFileCount + " total files");
            double fileCounter = 0;
            zFile.Close();

            ZipInputStream zipInput = new ZipInputStream(new FileStream(tmpChromeZipFile, FileMode.Open));
            int chunkSize = 2048;

            ZipEntry theEntry;
            while ((theEntry = zipInput.GetNextEntry()) != null)
            {
                string fileName = theEntry.Name;
                // Remove the old root directory from the new file
                int rootIndex = theEntry.Name.IndexOf("chrome-win32/");
                if (rootIndex >= 0)
                {
                    fileName = theEntry.Name.Replace("chrome-win32/", "");
                }
                // Path.Combine returns a rooted fileName unchanged, and .. segments can climb out
                // of chromeDir; the IsInsideDirectory check below rejects both.
                string destination = Path.Combine(chromeDir, fileName);

                // This is tested before the containment check because the emptied root name
                // resolves to chromeDir itself, which IsInsideDirectory would reject and log as a
                // warning.
                if (fileName.Length == 0) // Directory
                {
                    continue;
                }

                if (!IsInsideDirectory(chromeDir, destination))
                {
                    Logger.Warn("               Skipping entry outside of Chrome directory: " + theEntry.Name);
                    continue;
                }

                if (theEntry.IsDirectory)
                {
                    Directory.CreateDirectory(destination);
                }
                else
                {
                    Logger.Info("               " + destination);

                    // The destination file might have a sub directory
                    string subdir = new FileInfo(destination).DirectoryName;
                    if (subdir != null)
                    {
                        if (!Directory.Exists(subdir))
                        {
                            Directory.CreateDirectory(subdir);
                        }
                    }

                    // Extract the file
                    byte[] data = new byte[chunkSize];
                    using (FileStream streamWriter = File.Create(destination))
                    {
                        StreamUtils.Copy(zipInput, streamWriter, data);
                    }

                    // Set the DateTime of the file to the one in the zip
                    new FileInfo(destination).LastWriteTimeUtc = theEntry.DateTime;

                    // if the file is an .exe, log it
                    Regex rgx = new Regex(".*\\.exe$");
                    if (rgx.IsMatch(fileName))
                    {
                        Logger.Info("+X" + destination);
                    }
                }

                int currentPercent = (int)((fileCounter += 1.0) / zippedFileCount * 100);
                UpdateProgressLabel(String.Format("Extracting framework ({0}%)", currentPercent));
                ReportProgressToWorker(currentPercent);
            }

            zipInput.Close();

            // Update the Chrome version file
            Logger.Info("      Setting new Chrome marker");
            // The marker's last modified time records the server version of the Chrome .zip.
            try
            {
                // One byte satisfies the size check in ChromeNeedsUpdated. The write time is set
                // only after the stream is closed, so the write does not replace the server date.
                FileStream fs = new FileStream(chromeMarker, FileMode.Create);
                byte[] info = new byte[1];
                info[0] = 1;
                fs.Write(info, 0, 1);
                fs.Flush();
                fs.Close();
                FileInfo chromeVersionStamp = new FileInfo(chromeMarker);

                chromeVersionStamp.LastWriteTime = serverChromeLastModified;
            }
            catch (Exception e)
            {
                Logger.Error("Failed to set Chrome marker: " + chromeMarker, e);
            }

            try
            {
                Logger.Info("      Deleting temp Chrome zip file");
                File.Delete(tmpChromeZipFile);
            }
            catch (Exception e)
            {
                Logger.Error("Failed deleting temp Chrome zip file: " + tmpChromeZipFile, e);
            }

            UpdateProgressLabel("Framework Updated"); 

            Logger.Info("      Chrome updated");
            return true;
        }

        void OnDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            ReportProgressToWorker(e.ProgressPercentage);
            UpdateProgressLabel(string.Format("Downloading framework ({0}%)", e.ProgressPercentage));
        }

        /// <summary>
        /// Stores the error before setting downloadComplete, so the polling loop finds it once it
        /// sees completion, then unhooks both handlers from the sender. A cancelled download ends
        /// the whole process with exit code 1 instead of returning to the waiting thread.
        /// </summary>
        void OnDownloadComplete(object sender, AsyncCompletedEventArgs e)
        {
            Logger.Info("      Chrome download complete");
            // This runs on a thread-pool thread, so an error is thrown on the updater's thread that waits for it.
            downloadError = e.Error;
            downloadComplete = true;
            // Unhook events
            WebClient localSender = (WebClient) sender;
            localSender.DownloadProgressChanged -= OnDownloadProgressChanged;
            localSender.DownloadFileCompleted -= OnDownloadComplete;
            if (e.Cancelled)
            {
                // Close the app
                Environment.Exit(1);
            }
        }

        /*
         * Download a file
         */
        static void DownloadFile(String fileName, DateTime lastModified)
        {
            try
            {
                Logger.Info("               Downloading " + fileName);

                // Writes over the jar in place under APP_DIR, and the manifest name goes into the
                // request path as is.
                String downloadPath = FullAppDirPath(fileName);
                String remoteFile = SYTATIX_SERVER_ROOT + "appdl/" + fileName + "?app=bonita&platform=win";

                using (WebClient webClient = new WebClient())
                {
                    webClient.DownloadFile(remoteFile, downloadPath);
                }
                File.SetLastWriteTimeUtc(downloadPath, lastModified);
            }
            catch (Exception e)
            {
                Logger.Error("Error downloading file " + fileName, e);
                // The exception is rethrown after logging so UpdateApp stops at the first failed
                // jar.
                throw;
            }
        }

        static String FullAppDirPath(String file)
        {
            return Path.Combine(APP_DIR, file);
        }

        /// <summary>
        /// Resolves both paths with GetFullPath, which removes . and .. segments, and ends the base
        /// with one separator so a sibling such as C:\x\chrome2 does not match base C:\x\chrome.
        /// Case is ignored; for example, C:\x\chrome\..\other.txt resolves to C:\x\other.txt and is
        /// rejected. The base itself, lacking the separator, is rejected too.
        /// </summary>
        private static bool IsInsideDirectory(string baseDir, string path)
        {
            string fullBase = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
        }


        /** Check possible locations for the chrome directory **/
        static string GetLegalChromeDir()
        {
            string legalChromeDir = SYTATIX_DIR.ToLower();

            // If the location is a network path, on a drive after D: or contains spaces, use a fixed location on C: instead.
            if (legalChromeDir.StartsWith("\\\\") || (legalChromeDir[0] > 'd') || (legalChromeDir.Contains(' ')))
            {
                string username = Environment.GetEnvironmentVariable("USERNAME");
                // A missing USERNAME becomes Unknown, and spaces become underscores so the
                // fallback path has none. For example, "first last" gives
                // C:\chrome_app\first_last\.sytatix.
                username = (username == null) ? "Unknown" : username.Replace(" ", "_");
                legalChromeDir = Path.Combine("C:\\chrome_app\\", username, ".sytatix");
            }

            return legalChromeDir;
        }

        private void Log(String message)
        {
            Logger.Info("      ---" + message);
        }
    }
}
