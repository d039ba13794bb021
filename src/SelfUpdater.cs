/*
 * Keeps the launcher's own executable in step with the server. Run downloads a key=value manifest
 * and reads the size and Unix-millisecond date listed for the running file's name. It compares
 * them with the file on disk. If they differ and the folder is writable, it downloads the new file
 * beside the running one and swaps it in. Status text goes through the worker and label set by the
 * constructor. Run returns true only after the swap; every skip and every exception yields false.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using log4net;

namespace Sytatix
{
    internal class SelfUpdater : AbstractUpdater
    {
        private static readonly ILog Logger = LogManager.GetLogger(typeof (SelfUpdater));

        private readonly string serverRoot;

        public SelfUpdater(BackgroundWorker bw, Label l, String server = "https://launcher-server.example/service/")
        {
            Logger.Info("   ---Self updater");
            serverRoot = server;
            Worker = bw;
            WorkerLabel = l;
        }

        /**
         * Replaces the launcher's own file with the server's copy when the two differ.
         * The new launcher runs from the next start.
         */
        public bool Run()
        {
            try
            {
                string launcherPath = Assembly.GetExecutingAssembly().Location;
                string launcherName = Path.GetFileName(launcherPath);
                Logger.Info("      Launcher file: " + launcherPath);

                string manifestPath = Path.GetTempFileName();
                using (WebClient webClient = new WebClient())
                {
                    webClient.DownloadFile(serverRoot + "appman?app=launcher&platform=win", manifestPath);
                }
                Dictionary<string, string> manifest = GetDictFromProperties(manifestPath);
                File.Delete(manifestPath);

                // Keys are SIZEOF.<name> and DATEOF.<name> for the running assembly's file name,
                // e.g. SIZEOF.Sytatix.exe. If either key is missing, no update happens.
                if (!manifest.ContainsKey("SIZEOF." + launcherName) || !manifest.ContainsKey("DATEOF." + launcherName))
                {
                    Logger.Info("      Launcher is not in the manifest, skipping update.");
                    return false;
                }

                long serverFileSize = Int64.Parse(manifest["SIZEOF." + launcherName]);
                DateTime serverDate = FromUnixMillisToDateTime(Int64.Parse(manifest["DATEOF." + launcherName]));
                FileInfo finfo = new FileInfo(launcherPath);
                // Dates within 2000 ms count as equal. With equal sizes, a file 1500 ms off the
                // server date is kept and one 2500 ms off is replaced. Any size difference forces
                // replacement.
                double diff = Math.Abs(finfo.LastWriteTimeUtc.Subtract(serverDate).TotalMilliseconds);
                if (finfo.Length == serverFileSize && diff <= 2000)
                {
                    Logger.Info("      Launcher is up to date, skipping update.");
                    return false;
                }

                // Checked before downloading, so a read-only folder costs no download.
                if (!LauncherUtils.HasWriteAccess(finfo.DirectoryName))
                {
                    Logger.Info("      Launcher directory is not writable, skipping update.");
                    return false;
                }

                UpdateProgressLabel("Updating launcher...");
                // The download goes to a .new file and leaves the running file untouched. A failed
                // download lands in the catch with the current launcher still in place.
                string downloadPath = launcherPath + ".new";
                using (WebClient webClient = new WebClient())
                {
                    webClient.DownloadFile(serverRoot + "appdl/" + launcherName + "?app=launcher&platform=win", downloadPath);
                }
                // Stamping the server date makes the next run's comparison find the file up to
                // date.
                File.SetLastWriteTimeUtc(downloadPath, serverDate);

                string oldPath = launcherPath + ".old";
                // File.Move throws if the target exists, so any earlier .old is removed first. The
                // running file is then moved aside and the .new file takes its path.
                File.Delete(oldPath);
                File.Move(launcherPath, oldPath);
                File.Move(downloadPath, launcherPath);

                UpdateProgressLabel("Launcher updated");
                Logger.Info("      Launcher updated");
                return true;
            }
            catch (Exception e)
            {
                Logger.Error("Unknown error attempting to update the launcher", e);
                return false;
            }
        }
    }
}
