/*
 * End-to-end runs of the launcher under mono, each with its own registry and home folders. xdotool
 * drives the windows. The tests check exit codes, home/.sytatix/launcher.log, and the Java command
 * line recorded under home. DismissErrorBox is the shared ending for runs that stop at the error
 * dialog: it finds the box, presses Return and returns the exit code, killing the launcher if it
 * still runs.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace Sytatix.Tests
{
    // Sytatix.exe run as a user runs it, under the display that xvfb-run gives the tests.
    public class LauncherTests
    {
        readonly string registry = Stands.NewFolder();
        readonly string home = Stands.NewFolder();

        string Log
        {
            // Read on each access, so it shows the log as written so far.
            get { return File.ReadAllText(Path.Combine(home, ".sytatix", "launcher.log")); }
        }

        // The error box is dismissed as a user would; Unix keeps the low byte of the exit code.
        int DismissErrorBox(Process launcher)
        {
            try
            {
                string box = Stands.WaitForWindow("Sytatix Error");
                // WaitForWindow returns an empty string after its 30 s timeout, so this fails when
                // no error box appeared.
                Assert.NotEqual("", box);
                Stands.Xdotool("windowfocus " + box);
                Stands.Xdotool("key Return");
                Assert.True(launcher.WaitForExit(30000));
                return launcher.ExitCode;
            }
            finally
            {
                // Kills a launcher left running by a failed assertion, so it does not outlive the
                // test.
                if (!launcher.HasExited) launcher.Kill();
            }
        }

        [Fact]
        public void ProductionStartWithoutServerShowsError404AndExitsWithIt()
        {
            Stands.WriteRegistryKey(registry, @"SOFTWARE\Sytatix", "brand", "sytatix");

            // The proxy is a free port with nothing listening, so every request fails. The
            // expected code is 404, seen as 404 & 0xFF = 148.
            using (Process launcher = Stands.StartLauncher(registry, home, "http://127.0.0.1:" + Stands.FreePort()))
            {
                Assert.Equal(404 & 0xFF, DismissErrorBox(launcher));
            }
            Assert.Contains("Unable to launch Sytatix: unable to connect to server. Please check your connection and try again later. (404)", Log);
        }

        [Fact]
        public void StartWithoutBrandShowsError303()
        {
            // The registry folder is empty, so there is no brand value. Exit code 303 arrives as
            // 303 & 0xFF = 47.
            using (Process launcher = Stands.StartLauncher(registry, home, ""))
            {
                Assert.Equal(303 & 0xFF, DismissErrorBox(launcher));
            }
            Assert.Contains("Unable to launch Sytatix: missing registry value, please re-install. (303)", Log);
        }

        // The development splash: GO with no stored choice asks QA, which the splash shows selected. Then
        // Dev, the server, Update, GO. That GO finds no server and stays; once the server is up the
        // launcher updates from it and starts Java. The next start restores the choice; with Update cleared it
        // builds the classpath from the app folder, and with no app folder it shows error 302.
        [Fact]
        public void DevelopmentStartUpdatesFromTheChosenServerAndLaunches()
        {
            Stands.WriteRegistryKey(registry, @"SOFTWARE\Sytatix", "brand", "sytatix");
            Stands.WriteRegistryKey(registry, @"SOFTWARE\JavaSoft\Java Runtime Environment\1.8.0_291", "JavaHome", Path.Combine(Stands.Stubs, "jre"));
            int port = Stands.FreePort();
            string url = "http://127.0.0.1:" + port + "/service/";
            string recorded = Path.Combine(home, "java-command-line.txt");
            string app = Path.Combine(home, ".sytatix", "app");

            // http_proxy sends the launcher's HTTP to the port where the server will later listen.
            // url names the same port, so both paths reach that server.
            using (Process launcher = Stands.StartLauncher(registry, home, "http://127.0.0.1:" + port, "-dev"))
            {
                try
                {
                    Stands.Xdotool("windowfocus " + Stands.WaitForWindow("Updater"));
                    // The sleep gives the launcher time to write the log line before the assertion
                    // reads it.
                    Stands.Xdotool("key Tab Tab Tab space sleep 2");
                    Assert.Contains("Using server URL: https://qa.updates.example/udb/", Log);
                    Stands.Xdotool("key shift+Tab space Tab");
                    Stands.Xdotool("type --delay 10 " + url);
                    Stands.Xdotool("key Tab space Tab space sleep 3");
                    // Nothing listens yet, so the attempt fails and the launcher stays open for
                    // another try.
                    Assert.Contains("...failed to connect", Log);
                    Assert.False(launcher.HasExited);

                    using (LauncherServer server = new LauncherServer(port))
                    {
                        // The files under bonita end up in home/.sytatix/app, as the classpath
                        // assertion shows. chrome-win32 ends up in home/.sytatix/chrome.
                        Stands.Write(Path.Combine(server.Folder, "bonita", "a.jar"), "a", DateTime.UtcNow);
                        Stands.Write(Path.Combine(server.Folder, "bonita", "b.jar"), "bb", DateTime.UtcNow);
                        Stands.Write(Path.Combine(server.Folder, "chrome-win32", "chrome.exe"), "chrome", DateTime.UtcNow);
                        // GO is pressed again, now with the server up. The launcher updates,
                        // starts Java and exits.
                        Stands.Xdotool("key space");
                        Assert.True(launcher.WaitForExit(60000));
                    }
                }
                finally
                {
                    if (!launcher.HasExited) launcher.Kill();
                }
            }
            // No opts file exists in home, so the command line starts directly with -classpath.
            Assert.Equal("-classpath " + Path.Combine(app, "a.jar") + Path.PathSeparator + Path.Combine(app, "b.jar")
                + " com.sytatix.ui.Main -server " + url + " -brand sytatix", File.ReadAllText(recorded).Trim());
            Assert.Equal("chrome", File.ReadAllText(Path.Combine(home, ".sytatix", "chrome", "chrome.exe")));
            Assert.Contains("Launch Successful", Log);
            // Deleted so the next run's recording cannot be mistaken for this one.
            File.Delete(recorded);

            using (LauncherServer server = new LauncherServer(port))
            using (Process launcher = Stands.StartLauncher(registry, home, "http://127.0.0.1:" + port, "-dev"))
            {
                try
                {
                    Stands.Xdotool("windowfocus " + Stands.WaitForWindow("Updater"));
                    Stands.Xdotool("key Tab Tab Tab Tab space Tab space");
                    Assert.True(launcher.WaitForExit(60000));
                }
                finally
                {
                    if (!launcher.HasExited) launcher.Kill();
                }
                // With Update cleared, the launcher still pings the server but never requests the
                // manifest.
                Assert.True(server.WasAsked("POST /service/updoxapi/Core.Ping"));
                Assert.False(server.WasAsked("GET /service/appman"));
            }
            string[] args = File.ReadAllText(recorded).Trim().Split(' ');
            // Sorted before comparing, so the check does not depend on the order of the folder
            // listing.
            Assert.Equal(new[] { Path.Combine(app, "a.jar"), Path.Combine(app, "b.jar") }, args[1].Split(Path.PathSeparator).OrderBy(f => f));
            // Index 4 is the value after -server. The split gives -classpath, path, main class,
            // -server, url, -brand, brand.
            Assert.Equal(url, args[4]);

            // With the app folder gone there is nothing to build a classpath from. The run ends in
            // error 302, seen as 302 & 0xFF = 46.
            Directory.Delete(app, true);
            using (LauncherServer server = new LauncherServer(port))
            using (Process launcher = Stands.StartLauncher(registry, home, "http://127.0.0.1:" + port, "-dev"))
            {
                Stands.Xdotool("windowfocus " + Stands.WaitForWindow("Updater"));
                Stands.Xdotool("key Tab Tab Tab Tab Tab space");
                Assert.Equal(302 & 0xFF, DismissErrorBox(launcher));
            }
        }
    }
}
