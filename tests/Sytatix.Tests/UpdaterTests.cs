/*
 * Runs the app updater, the self-updater and the splash worker inside the test process against a
 * local launcher server, and checks what they leave under a fresh home folder: jars, classpath,
 * the browser folder and its marker, and the launcher. The fixture redirects both fixed https
 * hosts to local ports, captures progress and status text, and gives each updater a worker thread
 * with no synchronization context. Static state, namely the ports, the classpath field and
 * USERPROFILE, is set again by each test that depends on it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Sytatix.Tests
{
    // The updaters in the test process, against the launcher server stand-in. The fixed https hosts, the
    // production server and the Chrome zip's, are pointed at it by WebRequest prefixes.
    public class UpdaterTests : IDisposable
    {
        readonly string home = Stands.NewFolder();
        readonly BackgroundWorker worker = new BackgroundWorker { WorkerReportsProgress = true };
        readonly Label label = new Label();
        readonly List<int> progress = new List<int>();
        readonly List<string> status = new List<string>();
        readonly LauncherServer server = new LauncherServer();
        /// <summary>
        /// The start of the previous UTC hour in whole seconds: at 14:37 it is 13:00, and at 00:20
        /// it is 23:00 the day before. File times then compare exactly, and a later write with
        /// UtcNow is always newer.
        /// </summary>
        readonly DateTime serverDate = DateTime.UtcNow.Date.AddHours(DateTime.UtcNow.Hour - 1);

        public UpdaterTests()
        {
            // The variable is process-wide; each test gets a new folder, so the updaters' .sytatix
            // tree starts empty.
            Environment.SetEnvironmentVariable("USERPROFILE", home);
            // This first access to FixedServers runs its static constructor, which registers the
            // prefixes. xUnit builds a new instance per test, so ports changed by one test are
            // reset here for the next.
            FixedServers.Port = FixedServers.ChromePort = server.Port;
            // The lists are locked because the events can be raised off the test thread.
            worker.ProgressChanged += (sender, e) => { lock (progress) progress.Add(e.ProgressPercentage); };
            label.TextChanged += (sender, e) => { lock (status) status.Add(label.Text); };
        }

        public void Dispose()
        {
            server.Dispose();
        }

        class FixedServers : IWebRequestCreate
        {
            public static int Port;
            public static int ChromePort;

            static FixedServers()
            {
                // WebRequest.Create then calls Create below for any URI under these prefixes.
                WebRequest.RegisterPrefix("https://launcher-server.example/", new FixedServers());
                WebRequest.RegisterPrefix("https://chromium-downloads.example/", new FixedServers());
            }

            public WebRequest Create(Uri uri)
            {
                return WebRequest.Create("http://127.0.0.1:" + (uri.Host == "chromium-downloads.example" ? ChromePort : Port) + uri.PathAndQuery);
            }
        }

        // A host that answers HEAD with a date, a manifest with one jar, and any download with a server error.
        static HttpListener FailingHost(int port)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    // GetContext throws once the caller disposes the listener, which ends this
                    // loop and the thread.
                    while (true)
                    {
                        HttpListenerContext context = listener.GetContext();
                        bool manifest = context.Request.Url.AbsolutePath.EndsWith("/appman");
                        context.Response.StatusCode = context.Request.HttpMethod == "HEAD" || manifest ? 200 : 500;
                        context.Response.Headers["Last-Modified"] = DateTime.UtcNow.ToString("R");
                        // The manifest names one jar, so a run reaches a download, and that
                        // download gets the 500 above.
                        byte[] body = System.Text.Encoding.UTF8.GetBytes(manifest ? "jars=a.jar\nSIZEOF.a.jar=1\nDATEOF.a.jar=0\n" : "");
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                }
                catch (Exception)
                {
                    // closed
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        // As on the splash's worker thread: with no synchronization context, so that the Chrome
        // download's completion does not wait for the blocked test thread.
        static bool OnWorkerThread(Func<bool> run)
        {
            bool result = false;
            Thread thread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(null);
                // Join below makes the result written here visible to the caller.
                result = run();
            });
            thread.Start();
            thread.Join();
            return result;
        }

        string ServerFile(string path, string content, DateTime lastWriteUtc)
        {
            return Stands.Write(Path.Combine(server.Folder, path), content, lastWriteUtc);
        }

        string AppFile(string name)
        {
            return Path.Combine(home, ".sytatix", "app", name);
        }

        void ServeLauncherAsItIs()
        {
            string served = Path.Combine(server.Folder, "launcher", "Sytatix.exe");
            Directory.CreateDirectory(Path.GetDirectoryName(served));
            // Keeping the source's write time makes the served launcher match the local one, so
            // the self-updater finds nothing to replace.
            File.Copy(Stands.LauncherExe, served);
            File.SetLastWriteTimeUtc(served, File.GetLastWriteTimeUtc(Stands.LauncherExe));
        }

        static string ClassPath
        {
            // Reads the private static field that the updaters fill, as there is no getter.
            get { return (string) typeof(SytatixProgram).GetField("classpath", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null); }
        }

        int ChromeDownloads
        {
            // Counts logged requests, so repeated runs show whether the zip was fetched again.
            get { lock (server.Requests) return server.Requests.FindAll(r => r.Contains("GET /chrome-win32.zip")).Count; }
        }

        // The production splash's worker, started as its Load starts it (Load itself needs the brand image
        // beside the entry assembly, which here is the test host).
        [Fact]
        public void ProductionSplashUpdatesAndClosesItself()
        {
            ServerFile("bonita/app.jar", "app", serverDate);
            ServerFile("chrome-win32/chrome.exe", "chrome", serverDate);
            ServeLauncherAsItIs();

            // The first round skips the self-updater and the second runs it; the served launcher
            // matches, so neither round replaces the test's launcher.
            foreach (bool isSelfUpdaterDisabled in new[] { true, false })
            {
                UpdaterSplashHandler splash = new UpdaterSplashHandler("sytatix", isSelfUpdaterDisabled);
                ManualResetEvent done = new ManualResetEvent(false);
                splash.worker.RunWorkerCompleted += (sender, e) => done.Set();
                OnWorkerThread(() => { splash.worker.RunWorkerAsync(); return true; });
                Assert.True(done.WaitOne(60000));
                Assert.True(splash.IsDisposed);
                // The launcher manifest must be asked for only when the self-updater is enabled.
                Assert.Equal(isSelfUpdaterDisabled, !server.WasAsked("/service/appman?app=launcher"));
            }
            // Checked once after both rounds; by the second round the jar is fresh and the browser
            // is installed.
            Assert.Equal("app", File.ReadAllText(AppFile("app.jar")));
            Assert.Equal(AppFile("app.jar"), ClassPath);
            Assert.True(File.Exists(Path.Combine(home, ".sytatix", "chrome", "chrome.exe")));
        }

        [Fact]
        public void AppUpdateDownloadsStaleJarsAndKeepsFreshOnes()
        {
            // a.jar has no local copy.
            ServerFile("bonita/a.jar", "missing", serverDate);
            ServerFile("bonita/b.jar", "other size", serverDate);
            ServerFile("bonita/c.jar", "date off", serverDate);
            ServerFile("bonita/d.jar", "is fresh", serverDate);
            ServerFile("chrome-win32/chrome.exe", "chrome", serverDate);
            // Four bytes against the server's ten, so the sizes differ.
            Stands.Write(AppFile("b.jar"), "size", serverDate);
            // Both are eight bytes, so only the three-second time gap can make it stale.
            Stands.Write(AppFile("c.jar"), "off date", serverDate.AddSeconds(3));
            // Also eight bytes but only two seconds off; the test expects it kept, which puts the
            // date tolerance between two and three seconds.
            Stands.Write(AppFile("d.jar"), "as local", serverDate.AddSeconds(2));

            Assert.True(OnWorkerThread(new AppUpdater(worker, label, server.Url).Run));

            foreach (string jar in new[] { "a", "b", "c" })
            {
                Assert.True(server.WasAsked("GET /service/appdl/" + jar + ".jar?app=bonita"));
                // Downloaded jars take the server's time, not the time of the download.
                Assert.Equal(serverDate, File.GetLastWriteTimeUtc(AppFile(jar + ".jar")));
            }
            Assert.Equal("date off", File.ReadAllText(AppFile("c.jar")));
            Assert.Equal("as local", File.ReadAllText(AppFile("d.jar")));
            // The classpath lists every jar, fresh or fetched, in name order, joined with the
            // platform's path separator.
            Assert.Equal(string.Join(Path.PathSeparator.ToString(), AppFile("a.jar"), AppFile("b.jar"), AppFile("c.jar"), AppFile("d.jar")), ClassPath);
            Assert.Contains("Download complete", status);
            Assert.Contains(100, progress);
        }

        // Installs Chrome, leaves it when the server's zip is not newer, and replaces it when it is.
        [Fact]
        public void ChromeUpdatesOnlyWhenMissingOrOlderThanTheServers()
        {
            ServerFile("bonita/a.jar", "a", serverDate);
            ServerFile("chrome-win32/chrome.exe", "old", serverDate);
            ServerFile("chrome-win32/locales/en-US.pak", "pak", serverDate);
            string chrome = Path.Combine(home, ".sytatix", "chrome");
            string marker = Path.Combine(home, ".sytatix", ".chrome");

            Assert.True(OnWorkerThread(new AppUpdater(worker, label, server.Url).Run));
            Assert.Equal("old", File.ReadAllText(Path.Combine(chrome, "chrome.exe")));
            Assert.Equal("pak", File.ReadAllText(Path.Combine(chrome, "locales", "en-US.pak")));
            // The marker is one byte, and its time records the server date of the zip that was
            // installed.
            Assert.Equal(1, new FileInfo(marker).Length);
            Assert.Equal(serverDate, File.GetLastWriteTimeUtc(marker));

            // Jars and browser are both current, so the run reports no update and the zip is not
            // fetched again.
            Assert.False(OnWorkerThread(new AppUpdater(worker, label, server.Url).Run));
            Assert.Equal(1, ChromeDownloads);

            // A later file time makes the server's zip newer than the marker.
            ServerFile("chrome-win32/chrome.exe", "new", DateTime.UtcNow);
            Assert.True(OnWorkerThread(new AppUpdater(worker, label, server.Url).Run));
            Assert.Equal(2, ChromeDownloads);
            Assert.Equal("new", File.ReadAllText(Path.Combine(chrome, "chrome.exe")));
        }

        // A jar or the Chrome zip that fails to download fails the update: no classpath then, and no marker,
        // so the next start tries again.
        [Fact]
        public void FailedDownloadsFailTheUpdate()
        {
            ServerFile("bonita/a.jar", "a", serverDate);
            // Browser downloads now go to a host that fails them; disposing it at the end of the
            // block stops its thread.
            using (HttpListener failing = FailingHost(FixedServers.ChromePort = Stands.FreePort()))
            {
                // Cleared because the field is static and earlier tests may have set it.
                SytatixProgram.SetClassPath(null);
                // The failing host serves the app manifest too, so the jar download fails and no
                // classpath is set.
                Assert.False(OnWorkerThread(new AppUpdater(worker, label, "http://127.0.0.1:" + FixedServers.ChromePort + "/service/").Run));
                Assert.Null(ClassPath);

                // Jars come from the working server and only the browser zip fails: the classpath
                // is set, but the result is false and no marker is written.
                Assert.False(OnWorkerThread(new AppUpdater(worker, label, server.Url).Run));
                Assert.Equal(AppFile("a.jar"), ClassPath);
                Assert.False(File.Exists(Path.Combine(home, ".sytatix", ".chrome")));
            }
        }

        [Fact]
        public void ZipEntriesOutsideTheChromeFolderAreSkipped()
        {
            MethodInfo isInside = typeof(AppUpdater).GetMethod("IsInsideDirectory", BindingFlags.NonPublic | BindingFlags.Static);
            string chrome = Path.Combine(home, "chrome");

            Assert.True((bool) isInside.Invoke(null, new object[] { chrome, Path.Combine(chrome, "locales", "en-US.pak") }));
            Assert.False((bool) isInside.Invoke(null, new object[] { chrome, Path.Combine(chrome, "..", "evil.exe") }));
            // A plain prefix test on the string would accept this sibling folder, so the check
            // must compare whole path segments.
            Assert.False((bool) isInside.Invoke(null, new object[] { chrome, chrome + "-evil" }));
        }

        [Fact]
        public void SelfUpdateReplacesAStaleLauncherAndKeepsTheOldOne()
        {
            string launcher = Stands.LauncherExe;
            byte[] original = File.ReadAllBytes(launcher);
            ServeLauncherAsItIs();

            // The served launcher has the same time as the local one, so nothing is downloaded and
            // the run reports no update.
            Assert.False(OnWorkerThread(new SelfUpdater(worker, label, server.Url).Run));
            Assert.False(server.WasAsked("/service/appdl/"));

            ServerFile("launcher/Sytatix.exe", "the new launcher", serverDate);
            try
            {
                Assert.True(OnWorkerThread(new SelfUpdater(worker, label, server.Url).Run));
                Assert.Equal("the new launcher", File.ReadAllText(launcher));
                Assert.Equal(serverDate, File.GetLastWriteTimeUtc(launcher));
                // The replaced bytes are kept beside the launcher under the .old suffix.
                Assert.Equal(original, File.ReadAllBytes(launcher + ".old"));
            }
            finally
            {
                // Restores the shared launcher file, which other tests copy and serve, and removes
                // the backup.
                File.Copy(launcher + ".old", launcher, true);
                File.Delete(launcher + ".old");
            }
        }
    }
}
