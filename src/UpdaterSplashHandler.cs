/*
 * A borderless 600x300 splash form that runs the updaters on its BackgroundWorker and closes
 * itself when they finish. Loading sets the brand's background image, wires the label and progress
 * events, and starts the worker. DoWork runs AppUpdater and then, unless disabled, SelfUpdater;
 * both write to statusLabel and report percentages that ProgressChanged shows on the bar. The
 * constructor keeps brand, flag and instance in static fields, which lets the static CloseSplash
 * reach the form from the worker thread.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using log4net;

namespace Sytatix
{
    public class UpdaterSplashHandler : Form
    {
        private static readonly ILog Logger = LogManager.GetLogger(typeof(SytatixProgram));
        private static readonly string ApplicationPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
        private static UpdaterSplashHandler _splashHandler;
        private static string _brand;
        private static bool _isSelfUpdaterDisabled;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public BackgroundWorker worker;
        private Label statusLabel;
        private ProgressBar progressBar;

        public UpdaterSplashHandler(string brand, bool isSelfUpdaterDisabled)
        {
            _brand                 = brand;
            _isSelfUpdaterDisabled = isSelfUpdaterDisabled;
            _splashHandler         = this; // create a form member for closing
            InitializeComponent();
        }

        private void SplashForm_Load(object sender, System.EventArgs e)
        {
            Logger.Info("---Loading Splash");
            // Loaded from the entry assembly's folder as <brand>_splash.png. It replaces the
            // embedded image set in InitializeComponent.
            BackgroundImage = new System.Drawing.Bitmap(Path.Combine(ApplicationPath, _brand + "_splash.png"));
            if (_brand.Equals("vitl")) statusLabel.ForeColor = Color.Black;

            // Attached before RunWorkerAsync, so no early text change or progress report is
            // missed.
            statusLabel.TextChanged += statusLabel_UpdateText;
            worker.ProgressChanged  += worker_ProgressChanged;
            worker.RunWorkerAsync();
        }

        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            Logger.Info("   Launching Updater");
            Logger.Info("");

            AppUpdater app = new AppUpdater((BackgroundWorker) sender, statusLabel);
            bool didUpdate = app.Run();
            if (!_isSelfUpdaterDisabled)
            {
                SelfUpdater self = new SelfUpdater((BackgroundWorker) sender, statusLabel);
                // self.Run() is evaluated first, so the self-update runs even when the app already
                // updated. The result is true if either one updated.
                didUpdate = self.Run() || didUpdate;
            }

            Logger.Info("   Updaters finished. Updated: " + didUpdate);
            Logger.Info("   Closing splash");
            Logger.Info("");
            CloseSplash();
        }

        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            int progress = e.ProgressPercentage;
            if (progress < 0) return;

            if (!progressBar.Visible) progressBar.Show();

            progressBar.Value = progress;
            // At 100 the bar is hidden and reset to 0. The next updater's first report shows it
            // again, starting from empty.
            if (progress >= 100)
            {
                progressBar.Hide();
                progressBar.Value = 0;
            }
        }

        void statusLabel_UpdateText(object sender, EventArgs e)
        {
            // The label starts hidden and appears on its first text change.
            if(!statusLabel.Visible)  statusLabel.Show();
        }

        private static void CloseSplash()
        {
            if (_splashHandler == null) return;
            // Runs on the worker thread after DoWork. Invoke re-enters this method on the form's
            // thread, where Close is called.
            if (_splashHandler.InvokeRequired)
            {
                _splashHandler.Invoke(new MethodInvoker(CloseSplash));
            }
            else
            {
                _splashHandler.Close();
            }
        }
        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && (components != null) )
            {
                    components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.worker = new System.ComponentModel.BackgroundWorker();
            this.statusLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // progressBar
            // 
            this.progressBar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom)));
            this.progressBar.Location = new System.Drawing.Point(100, 267);
            this.progressBar.Margin = new System.Windows.Forms.Padding(0);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(400, 20);
            this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBar.TabIndex = 1;
            this.progressBar.Visible = false;
            // 
            // worker
            // 
            this.worker.WorkerReportsProgress = true;
            this.worker.WorkerSupportsCancellation = true;
            this.worker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.worker_DoWork);
            // 
            // statusLabel
            // 
            this.statusLabel.BackColor = System.Drawing.Color.Transparent;
            this.statusLabel.ForeColor = System.Drawing.SystemColors.ControlLight;
            this.statusLabel.Location = new System.Drawing.Point(100, 244);
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(400, 23);
            this.statusLabel.TabIndex = 2;
            this.statusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.statusLabel.Visible = false;
            // 
            // UpdaterSplashHandler
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::Sytatix.Properties.Resources.sytatix_splash;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ClientSize = new System.Drawing.Size(600, 300);
            this.Controls.Add(this.statusLabel);
            this.Controls.Add(this.progressBar);
            this.ForeColor = System.Drawing.SystemColors.ButtonShadow;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximumSize = new System.Drawing.Size(600, 300);
            this.MinimumSize = new System.Drawing.Size(600, 300);
            this.Name = "UpdaterSplashHandler";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Updater";
            this.Load += new System.EventHandler(this.SplashForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
