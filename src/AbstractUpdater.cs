using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace Sytatix
{
    internal abstract class AbstractUpdater
    {
        protected BackgroundWorker Worker;
        protected Label WorkerLabel;

        /**
         * The updaters run on the splash's worker thread, so the label's text is set on the thread of the
         * label's form: a hidden label may have no window of its own yet.
         */
        protected void UpdateProgressLabel(string text)
        {
            Control owner = WorkerLabel.TopLevelControl ?? WorkerLabel;
            if (owner.InvokeRequired)
            {
                owner.Invoke(new MethodInvoker(() => WorkerLabel.Text = text));
            }
            else
            {
                WorkerLabel.Text = text;
            }
        }

        protected void ReportProgressToWorker(int percent)
        {
            Worker.ReportProgress(percent);
        }

        /**
         * Reads a Java properties file of key=value lines; blank lines and # comments are skipped.
         */
        protected static Dictionary<string, string> GetDictFromProperties(string path)
        {
            Dictionary<string, string> properties = new Dictionary<string, string>();
            foreach (string line in File.ReadAllLines(path))
            {
                string trimmed = line.Trim();
                int separator = trimmed.IndexOf('=');
                if (trimmed.Length == 0 || trimmed.StartsWith("#") || separator < 0)
                {
                    continue;
                }
                properties[trimmed.Substring(0, separator).Trim()] = trimmed.Substring(separator + 1).Trim();
            }
            return properties;
        }

        protected static DateTime FromUnixMillisToDateTime(long millis)
        {
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(millis);
        }
    }
}
