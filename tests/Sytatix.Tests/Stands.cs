/*
 * Helpers shared by the tests. They find the stubs folder by walking up from the test assembly,
 * make fresh temp folders, pick free ports, and write files with set timestamps and registry keys
 * in Mono's layout. They also start the launcher under mono with redirected registry, home and
 * proxy, and drive windows through xdotool. LauncherServer runs the Python server script, collects
 * the request lines it prints to stderr, waits until its port accepts connections, and kills it on
 * Dispose. Static fields initialise in text order, so Stubs is set before MakeTls uses it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Threading;

namespace Sytatix.Tests
{
    // Runs the stand-ins from stubs/ for the tests: the launcher server over a folder the test fills,
    // the launcher as its own process, and xdotool for what a user types and clicks.
    internal static class Stands
    {
        public static readonly string Stubs = FindStubs();
        public static readonly string LauncherExe = typeof(SytatixProgram).Assembly.Location;
        // The certificate of the Chrome zip host that the server stand-in answers CONNECT with (stubs/launcher-server/make-tls).
        public static readonly string Tls = MakeTls();

        static string FindStubs()
        {
            string dir = Path.GetDirectoryName(typeof(Stands).Assembly.Location);
            // Climbs one parent at a time. If no ancestor holds stubs/launcher-server,
            // GetDirectoryName eventually yields null and Path.Combine throws.
            while (!Directory.Exists(Path.Combine(dir, "stubs", "launcher-server")))
            {
                dir = Path.GetDirectoryName(dir);
            }
            return Path.Combine(dir, "stubs");
        }

        static string MakeTls()
        {
            string dir = Path.Combine(NewFolder(), "tls");
            // The folder is quoted so spaces in the temp path survive. The call blocks until
            // make-tls exits.
            using (Process p = Process.Start(new ProcessStartInfo(Path.Combine(Stubs, "launcher-server", "make-tls"), "\"" + dir + "\"") { UseShellExecute = false }))
            {
                p.WaitForExit();
            }
            return dir;
        }

        // Lower-case, as the launcher lower-cases the path of its Chrome folder.
        public static string NewFolder()
        {
            // Guid format "n" gives 32 lower-case hex digits with no hyphens.
            string dir = Path.Combine(Path.GetTempPath(), "sytatix-tests", Guid.NewGuid().ToString("n"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static int FreePort()
        {
            // Port 0 lets the system choose a free port. The listener is stopped at once so the
            // caller can bind that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint) listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static string Write(string path, string content, DateTime lastWriteUtc)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
            // Set after writing, because writing updates the timestamp.
            File.SetLastWriteTimeUtc(path, lastWriteUtc);
            return path;
        }

        // A registry key under Mono's MONO_REGISTRY_PATH layout: a folder a key, names lower-cased, values in values.xml.
        public static void WriteRegistryKey(string registry, string key, params string[] namesAndValues)
        {
            // For example, key SOFTWARE\Sytatix becomes
            // <registry>/LocalMachine/software/sytatix/values.xml.
            string dir = Path.Combine(registry, "LocalMachine", key.ToLowerInvariant().Replace('\\', '/'));
            Directory.CreateDirectory(dir);
            string values = "";
            // Arguments alternate name and value. No arguments writes an empty <values></values>,
            // i.e. a key with no values, like the bare JRE key in the Java test.
            for (int i = 0; i < namesAndValues.Length; i += 2)
            {
                values += "<value name=\"" + namesAndValues[i] + "\" type=\"string\">" + SecurityElement.Escape(namesAndValues[i + 1]) + "</value>";
            }
            File.WriteAllText(Path.Combine(dir, "values.xml"), "<values>" + values + "</values>");
        }

        // Sytatix.exe under mono, its HKLM in registry, USERPROFILE and HOME (so HKCU too) in home, trusting Tls.
        public static Process StartLauncher(string registry, string home, string proxy, params string[] args)
        {
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + LauncherExe + "\" " + string.Join(" ", args)) { UseShellExecute = false };
            info.EnvironmentVariables["MONO_REGISTRY_PATH"] = registry;
            info.EnvironmentVariables["USERPROFILE"] = home;
            info.EnvironmentVariables["HOME"] = home;
            info.EnvironmentVariables["http_proxy"] = proxy;
            info.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.Combine(Tls, "config");
            // Removed so an https_proxy from the test's own environment cannot reroute the
            // launcher's HTTPS.
            info.EnvironmentVariables.Remove("https_proxy");
            return Process.Start(info);
        }

        public static string Xdotool(string args)
        {
            using (Process p = Process.Start(new ProcessStartInfo("xdotool", args) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                // Stdout is read to the end before waiting, so a full pipe cannot stall xdotool.
                // The trimmed output is, for example, the window id from a search.
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output.Trim();
            }
        }

        public static string WaitForWindow(string name)
        {
            DateTime end = DateTime.Now.AddSeconds(30);
            string window;
            // Searches every 200 ms for up to 30 s. On timeout the empty result is returned.
            while ((window = Xdotool("search --name \"" + name + "\"")).Length == 0 && DateTime.Now < end)
            {
                Thread.Sleep(200);
            }
            // Waits one more second after the window appears before keys are sent to it.
            Thread.Sleep(1000);
            return window;
        }
    }

    // The launcher server stand-in (stubs/launcher-server/server.py) on 127.0.0.1, with the request lines it logs.
    internal sealed class LauncherServer : IDisposable
    {
        public readonly string Folder = Stands.NewFolder();
        public readonly int Port;
        public readonly List<string> Requests = new List<string>();
        readonly Process process;

        public LauncherServer(int port = 0)
        {
            Port = port == 0 ? Stands.FreePort() : port;
            ProcessStartInfo info = new ProcessStartInfo("python3", "\"" + Path.Combine(Stands.Stubs, "launcher-server", "server.py") + "\" " + Port + " \"" + Folder + "\" \""
                + Path.Combine(Stands.Tls, "cert.pem") + "\" \"" + Path.Combine(Stands.Tls, "key.pem") + "\"")
            {
                UseShellExecute = false,
                RedirectStandardError = true
            };
            process = Process.Start(info);
            // The script prints request lines to stderr, which arrive on another thread. Requests
            // is therefore locked both here and in WasAsked.
            process.ErrorDataReceived += (sender, e) => { lock (Requests) if (e.Data != null) Requests.Add(e.Data); };
            process.BeginErrorReadLine();
            for (int tries = 0; ; tries++)
            {
                try
                {
                    // Retries every 100 ms. On the 52nd failure (tries = 51 > 50) the
                    // SocketException propagates.
                    using (new TcpClient("127.0.0.1", Port)) break;
                }
                catch (SocketException)
                {
                    if (tries > 50) throw;
                    Thread.Sleep(100);
                }
            }
        }

        public string Url
        {
            get { return "http://127.0.0.1:" + Port + "/service/"; }
        }

        public bool WasAsked(string requestLine)
        {
            // Substring match, so "GET /service/appman" also matches a line that carries a query
            // string and the protocol after the path.
            lock (Requests) return Requests.Exists(r => r.Contains(requestLine));
        }

        public void Dispose()
        {
            // Waits for exit so the port is free before another server starts on it, as the tests
            // reuse one port.
            process.Kill();
            process.WaitForExit();
        }
    }
}
