/*
 * Two probes for the launcher that only ever answer yes or no. One sends a single HTTP request and
 * reports whether the status was 2xx; the other creates and deletes a random file in a folder.
 * Both catch every exception and return false.
 */
using System;
using System.IO;
using System.Net;
using log4net;

namespace Sytatix
{
    internal static class LauncherUtils
    {
        private static readonly ILog Logger = LogManager.GetLogger(typeof(LauncherUtils));

        /**
         * Sends one request with the given method and answers whether the server answered with success.
         */
        public static bool VerifyConnection(string url, string method)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest) WebRequest.Create(url);
                request.Method = method;
                // A POST declares an empty body through Content-Length 0; other methods send no
                // body.
                if (method == "POST")
                {
                    request.ContentLength = 0;
                }
                using (HttpWebResponse response = (HttpWebResponse) request.GetResponse())
                {
                    Logger.Info("      Connection check " + method + " " + url + ": " + (int) response.StatusCode);
                    // Only 200 to 299 count as success. GetResponse throws a WebException for
                    // error statuses, and the catch below turns that into false.
                    return (int) response.StatusCode >= 200 && (int) response.StatusCode < 300;
                }
            }
            catch (Exception e)
            {
                Logger.Error("Connection check failed: " + method + " " + url, e);
                return false;
            }
        }

        public static bool HasWriteAccess(string dir)
        {
            try
            {
                // A random file name avoids overwriting an existing file. True means the create
                // and the delete both worked.
                string probe = Path.Combine(dir, Path.GetRandomFileName());
                File.WriteAllText(probe, "");
                File.Delete(probe);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
