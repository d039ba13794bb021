/*
 * Shows a borderless splash form where the user picks the production server, the QA server or a
 * typed dev server, checks that the server answers, and then either runs the updaters on a
 * BackgroundWorker or, for dev without updating, builds a classpath from the files in the user's
 * app folder. The choice lives in static fields (SERVER_CHOICE, RUN_UPDATE, _serverUrl). These are
 * restored from the current user's registry at construction and saved again after a good
 * connection check. Control runs from the constructor to the toggle buttons through
 * HandleDevSelection, then Go_Click checks the server and starts the worker, and worker_DoWork
 * ends by closing the form through CloseSplash, which moves the call onto the UI thread.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using log4net;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Win32;
using Sytatix.Properties;

namespace Sytatix
{
    public class DevUpdaterSplashHandler : Form
    {
        /// <summary>
        /// The dev server has no constant; it comes from ServerText. Each URL ends in a slash
        /// because paths are appended to it by plain string joining.
        /// </summary>
        private const string PROD_SERVER = "https://prod.updates.example/udb/";
        private const string QA_SERVER   = "https://qa.updates.example/udb/";
        /// <summary>
        /// These integers are written to the registry as text ("1", "2", "3"), so changing them
        /// would make saved choices load as a different server.
        /// </summary>
        private const int PROD = 1;
        private const int QA   = 2;
        private const int DEV  = 3;

        private static readonly ILog Logger = LogManager.GetLogger(typeof(SytatixProgram));
        private static readonly string ApplicationPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
        /// <summary>
        /// Holds the most recently built instance, so that the static CloseSplash can reach the
        /// form from the worker thread.
        /// </summary>
        private static DevUpdaterSplashHandler _splashHandler;
        private static string _brand;
        private static string _serverUrl;
        private static string _classPath = "";
        /// <summary>
        /// Starts as QA to match the designer, which colours QAToggle green and the others grey.
        /// </summary>
        private static int SERVER_CHOICE = QA;
        /// <summary>
        /// Only Go_Click assigns this, and only for DEV. PROD and QA keep its current value, which
        /// is true unless a dev run set it earlier.
        /// </summary>
        private static bool RUN_UPDATE = true;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public BackgroundWorker worker;
        private Label statusLabel;
        private ProgressBar progressBar;
        private Button ProdToggle;
        private Button QAToggle;
        private Button DevToggle;
        private TextBox ServerText;
        private CheckBox UpdateCheckbox;
        private Label UpdatedCheckLabel;
        private Label label1;
        private Button Go;

        public DevUpdaterSplashHandler(string brand)
        {
            _brand       = brand;     //pass brand to member statics
            _splashHandler = this; // create a form member for closing
            InitializeComponent();
            // This must follow InitializeComponent because it sets controls. With no stored
            // button, SERVER_CHOICE stays QA, the button that the designer shows selected.
            LoadSelectionFromRegistry();
        }

        /// <summary>
        /// Replaces the designer's background with "&lt;brand&gt;_splash.png" from the program
        /// folder. Constructing the Bitmap throws if that file is absent.
        /// </summary>
        private void SplashForm_Load(object sender, System.EventArgs e)
        {
            Logger.Info("---Loading Development Splash");
            BackgroundImage = new System.Drawing.Bitmap(Path.Combine(ApplicationPath, _brand + "_splash.png"));
            if (_brand.Equals("vitl")) statusLabel.ForeColor = Color.Black;

            // With this handler, any text set on statusLabel, including text set by the updaters,
            // makes the label visible.
            statusLabel.TextChanged += statusLabel_UpdateText;
            worker.ProgressChanged  += worker_ProgressChanged;
        }

        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Updaters run for PROD and QA, and for DEV only when its Update box was checked. For
            // example, DEV with the box unchecked takes the classpath branch instead.
            if (!SERVER_CHOICE.Equals(DEV) || RUN_UPDATE)  // all app/env /update for production and Sytatix updates for dev.
            {
                Logger.Info("   Launching Updater");
                Logger.Info("");

                // Only AppUpdater gets the chosen server URL. Both updaters report through the
                // same worker and status label.
                AppUpdater app = new AppUpdater((BackgroundWorker)sender, statusLabel, _serverUrl);
                SelfUpdater self = new SelfUpdater((BackgroundWorker) sender, statusLabel);

                bool didAppUpdate = app.Run();
                // self.Run() comes first in the OR so that it always executes. Written the other
                // way round, a true result from the app updater would skip the self update.
                didAppUpdate = self.Run() || didAppUpdate;

                Logger.Info("   Updaters finished. Updated: "+didAppUpdate);
                Logger.Info("   Closing splash");
                Logger.Info("");
            }
            else
            {
                Logger.Info("   Skipping Update, attempting to build classpath...");
                string appDir = Path.Combine(Environment.GetEnvironmentVariable("USERPROFILE"), ".sytatix", "app");
                Logger.Info("           App directory: "+appDir);

                Logger.Info("         Clssspath files: ");
                // appDir is created when missing, or GetFiles would throw on the worker thread and
                // CloseSplash below would never be reached.
                DirectoryInfo d = Directory.CreateDirectory(appDir);
                // Only the folder's top-level files are taken. Files a.jar and b.jar become
                // "...\a.jar;...\b.jar", because Path.PathSeparator is ';' on Windows.
                foreach (FileInfo file in d.GetFiles())
                {
                    Logger.Info("                     " + file);
                    // The separator goes only between entries, never before the first one.
                    if(_classPath.Length > 0) _classPath += Path.PathSeparator;
                    _classPath += file.FullName;
                }
                SytatixProgram.SetClassPath(_classPath);
            }
            CloseSplash();
        }

        /// <summary>
        /// Negative values are ignored. Reaching 100 hides the bar and resets it to 0, so the next
        /// phase starts hidden. Values above the bar's default Maximum of 100 would make the Value
        /// setter throw.
        /// </summary>
        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            int progress = e.ProgressPercentage;
            if (progress < 0) return;

            if (!progressBar.Visible) progressBar.Show();

            progressBar.Value = progress;
            if (progress >= 100)
            {
                progressBar.Hide();
                progressBar.Value = 0;
            }
        }

        void statusLabel_UpdateText(object sender, EventArgs e)
        {
            if(!statusLabel.Visible)  statusLabel.Show();
        }

        private void QAToggle_Click(object sender, EventArgs e)
        {
            HandleDevSelection(QA);
        }

        private void ProdToggle_Click(object sender, EventArgs e)
        {
            HandleDevSelection(PROD);
        }

        private void DevToggle_Click(object sender, EventArgs e)
        {
            HandleDevSelection(DEV);
        }

        private void Go_Click(object sender, EventArgs e)
        {
            // Only DEV reads the text box and checkbox. RUN_UPDATE must be set before
            // ValidServerConnection, which picks its URL from it.
            if (SERVER_CHOICE.Equals(QA))
            {
                _serverUrl = QA_SERVER;
            }
            else if (SERVER_CHOICE.Equals(DEV))
            {
                _serverUrl = ServerText.Text;
                RUN_UPDATE = UpdateCheckbox.Checked;
            }
            else
            {
                _serverUrl = PROD_SERVER;
            }

            // ValidServerConnection has already put its failure message in the label. On failure
            // that message stays shown and Go stays visible for another try.
            if (ValidServerConnection())
            {
                Logger.Info("        ...connection found");
                SytatixProgram.SetServer(_serverUrl);
                SaveSelectionToRegistry();
                // Hiding Go stops a second click from calling RunWorkerAsync while the worker is
                // busy, which would throw.
                Go.Visible           = false;
                // The connection check's text change made the label visible. It is hidden again
                // until the updaters write new text.
                statusLabel.Visible  = false;
                worker.RunWorkerAsync();
            }
            else
            {
                Logger.Info("        ...failed to connect");
                statusLabel.Visible = true;
                Go.Visible          = true;
            }
        }

        /// <summary>
        /// Any value other than QA or DEV falls through to PROD. For example, a stored button value
        /// of 7 selects PROD.
        /// </summary>
        private void HandleDevSelection(int selected)
        {
            if (selected.Equals(QA))
            {
                SERVER_CHOICE = QA;
                deselect(ProdToggle);
                select(QAToggle);
                deselect(DevToggle);
                HideServerSelection();
            }else if (selected.Equals(DEV))
            {
                SERVER_CHOICE        = DEV;
                deselect(ProdToggle);
                deselect(QAToggle);
                select(DevToggle);
                ShowServerSelection();
            }else
            {
                SERVER_CHOICE = PROD;
                select(ProdToggle);
                deselect(QAToggle);
                deselect(DevToggle);
                HideServerSelection();
            }
        }

        /// <summary>
        /// Selection is shown only by colour: green for the chosen button, dark grey for the
        /// others.
        /// </summary>
        private static void deselect(Button butt)
        {
            butt.BackColor = Color.DarkGray;
        }

        private static void select(Button butt)
        {
            butt.BackColor = Color.Green;
        }

        /// <summary>
        /// These three controls are the dev-only inputs, shown just while DEV is selected.
        /// </summary>
        private void HideServerSelection()
        {
            UpdatedCheckLabel.Visible = false;
            ServerText.Visible        = false;
            UpdateCheckbox.Visible    = false;
        }

        private void ShowServerSelection()
        {
            UpdatedCheckLabel.Visible = true;
            ServerText.Visible        = true;
            UpdateCheckbox.Visible    = true;
        }

        /// <summary>
        /// This runs on the UI thread, so Update() repaints the label before the check. For QA the
        /// URL tested is QA_SERVER plus "appman?app=bonita&amp;platform=win". Only DEV without
        /// updating uses the "updoxapi/Core.Ping" endpoint.
        /// </summary>
        private bool ValidServerConnection()
        {
            Logger.Info("   Using server URL: "+_serverUrl);
            Logger.Info("   Testing connection...");
            statusLabel.Text = "Testing connection...";
            statusLabel.Update();

            string url = _serverUrl + "appman?app=bonita&platform=win";
            string failureMessage = "No connection to server: "+ _serverUrl;

            if (SERVER_CHOICE.Equals(DEV))
            {
                if (RUN_UPDATE)
                {
                    failureMessage = "Cannot update from server: " + _serverUrl;
                }else
                {
                    url = _serverUrl + "updoxapi/Core.Ping";
                }
            }
            // The failure text is set before the check and is never cleared here. On success
            // Go_Click hides the label instead.
            statusLabel.Text = failureMessage;
            return LauncherUtils.VerifyConnection(url, "POST");
        }

        private void SaveSelectionToRegistry()
        {
            // Saves the button every time, but saves the dev server text and update flag only for
            // DEV, so choosing PROD or QA keeps the earlier dev values.
            TrySetRegistryValue("dev_last_button", SERVER_CHOICE.ToString());
            if (SERVER_CHOICE == DEV)
            {
                TrySetRegistryValue("dev_last_server_text", _serverUrl);
                TrySetRegistryValue("dev_last_update_check", RUN_UPDATE.ToString());
            }
        }

        /// <summary>
        /// Missing keys come back as "", so TryParse fails and the defaults stay. Restoring the
        /// checkbox does not set RUN_UPDATE; that happens only when Go is clicked.
        /// </summary>
        private void LoadSelectionFromRegistry()
        {
            string lastServerText = TryGetRegistryValue("dev_last_server_text");
                
            int lastButton;
            bool parsed = Int32.TryParse(TryGetRegistryValue("dev_last_button"), out lastButton);
            if (parsed) HandleDevSelection(lastButton);

            // An empty stored server text leaves the designer's empty box unchanged.
            if (!string.IsNullOrEmpty(lastServerText)) ServerText.Text = lastServerText;
                
            bool lastUpdateCheck;
            parsed = Boolean.TryParse(TryGetRegistryValue("dev_last_update_check"), out lastUpdateCheck);
            if (parsed) UpdateCheckbox.Checked = lastUpdateCheck;
        }

        private static void CloseSplash()
        {
            if (_splashHandler == null) return;
            // InvokeRequired required compares the thread ID of the
            // calling thread to the thread ID of the creating thread.
            // If these threads are different, it returns true.
            if (_splashHandler.InvokeRequired)
            {
                // Invoke blocks the worker until this same method runs again on the UI thread,
                // where InvokeRequired is false and Close runs.
                _splashHandler.Invoke(new MethodInvoker(CloseSplash));
            }
            else
            {
                _splashHandler.Close();
            }
        }

        /// <summary>
        /// Writes under HKCU\Software\Sytatix in the 32-bit registry view. CreateSubKey opens the
        /// key or creates it. Any exception is logged and swallowed, so saving never stops the
        /// launch.
        /// </summary>
        private static void TrySetRegistryValue(string regKey, string value)
        {
            try
            {
                using (var baseKey = RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.CurrentUser, RegistryView.Registry32))
                using (var softwareKey = baseKey.OpenSubKey("Software", true))
                using (var sytatixKey = softwareKey.CreateSubKey("Sytatix"))
                {
                    if (sytatixKey != null) sytatixKey.SetValue(regKey, value);
                }
            }
            catch (System.Exception)
            {
                Logger.Error(String.Format("Registry miss, could not save keys. Key: {0} Value: {1}", regKey, value));
            }
        }

        /// <summary>
        /// Returns "" when the key or value is missing or any exception occurs. A value that is not
        /// a string fails the cast, is caught, and also gives "".
        /// </summary>
        private static string TryGetRegistryValue(string key)
        {
            var value = "";
            try
            {
                using (var baseKey = RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.CurrentUser, RegistryView.Registry32))
                using (var sytatixKey = baseKey.OpenSubKey("SOFTWARE\\Sytatix\\"))
                {
                    if (sytatixKey != null) value = (string)sytatixKey.GetValue(key, "");
                }
            }
            catch (System.Exception)
            {
                Logger.Error(String.Format("Registry miss. Key: {0}", key));
            }
            return value;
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DevUpdaterSplashHandler));
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.worker = new System.ComponentModel.BackgroundWorker();
            this.statusLabel = new System.Windows.Forms.Label();
            this.ProdToggle = new System.Windows.Forms.Button();
            this.QAToggle = new System.Windows.Forms.Button();
            this.DevToggle = new System.Windows.Forms.Button();
            this.ServerText = new System.Windows.Forms.TextBox();
            this.UpdateCheckbox = new System.Windows.Forms.CheckBox();
            this.UpdatedCheckLabel = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.Go = new System.Windows.Forms.Button();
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
            this.statusLabel.Text = "This is visible";
            this.statusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.statusLabel.Visible = false;
            // 
            // ProdToggle
            // 
            this.ProdToggle.BackColor = System.Drawing.Color.DarkGray;
            this.ProdToggle.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.ProdToggle.FlatAppearance.BorderSize = 0;
            this.ProdToggle.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ProdToggle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ProdToggle.ForeColor = System.Drawing.Color.White;
            this.ProdToggle.Location = new System.Drawing.Point(180, 12);
            this.ProdToggle.Name = "ProdToggle";
            this.ProdToggle.Size = new System.Drawing.Size(75, 23);
            this.ProdToggle.TabIndex = 4;
            this.ProdToggle.Text = "Prod";
            this.ProdToggle.UseVisualStyleBackColor = false;
            this.ProdToggle.Click += new System.EventHandler(this.ProdToggle_Click);
            // 
            // QAToggle
            // 
            this.QAToggle.BackColor = System.Drawing.Color.Green;
            this.QAToggle.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.QAToggle.FlatAppearance.BorderSize = 0;
            this.QAToggle.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.QAToggle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.QAToggle.ForeColor = System.Drawing.Color.White;
            this.QAToggle.Location = new System.Drawing.Point(263, 12);
            this.QAToggle.Name = "QAToggle";
            this.QAToggle.Size = new System.Drawing.Size(75, 23);
            this.QAToggle.TabIndex = 5;
            this.QAToggle.Text = "QA";
            this.QAToggle.UseVisualStyleBackColor = false;
            this.QAToggle.Click += new System.EventHandler(this.QAToggle_Click);
            // 
            // DevToggle
            // 
            this.DevToggle.BackColor = System.Drawing.Color.DarkGray;
            this.DevToggle.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.DevToggle.FlatAppearance.BorderSize = 0;
            this.DevToggle.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.DevToggle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.DevToggle.ForeColor = System.Drawing.Color.White;
            this.DevToggle.Location = new System.Drawing.Point(345, 12);
            this.DevToggle.Name = "DevToggle";
            this.DevToggle.Size = new System.Drawing.Size(75, 23);
            this.DevToggle.TabIndex = 6;
            this.DevToggle.Text = "Dev";
            this.DevToggle.UseVisualStyleBackColor = false;
            this.DevToggle.Click += new System.EventHandler(this.DevToggle_Click);
            // 
            // ServerText
            // 
            this.ServerText.AccessibleName = "ServerSelection";
            this.ServerText.BackColor = System.Drawing.Color.White;
            this.ServerText.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.ServerText.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ServerText.Location = new System.Drawing.Point(179, 41);
            this.ServerText.Name = "ServerText";
            this.ServerText.Size = new System.Drawing.Size(242, 23);
            this.ServerText.TabIndex = 7;
            this.ServerText.Visible = false;
            // 
            // UpdateCheckbox
            // 
            this.UpdateCheckbox.AccessibleName = "ServerSelection";
            this.UpdateCheckbox.AutoSize = true;
            this.UpdateCheckbox.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.UpdateCheckbox.FlatAppearance.BorderSize = 0;
            this.UpdateCheckbox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.UpdateCheckbox.ForeColor = System.Drawing.SystemColors.ControlText;
            this.UpdateCheckbox.Location = new System.Drawing.Point(368, 68);
            this.UpdateCheckbox.Name = "UpdateCheckbox";
            this.UpdateCheckbox.Size = new System.Drawing.Size(12, 11);
            this.UpdateCheckbox.TabIndex = 8;
            this.UpdateCheckbox.UseVisualStyleBackColor = true;
            this.UpdateCheckbox.Visible = false;
            // 
            // UpdatedCheckLabel
            // 
            this.UpdatedCheckLabel.AccessibleName = "ServerSelection";
            this.UpdatedCheckLabel.AutoSize = true;
            this.UpdatedCheckLabel.BackColor = System.Drawing.Color.Transparent;
            this.UpdatedCheckLabel.ForeColor = System.Drawing.Color.White;
            this.UpdatedCheckLabel.Location = new System.Drawing.Point(379, 67);
            this.UpdatedCheckLabel.Name = "UpdatedCheckLabel";
            this.UpdatedCheckLabel.Size = new System.Drawing.Size(42, 13);
            this.UpdatedCheckLabel.TabIndex = 9;
            this.UpdatedCheckLabel.Text = "Update";
            this.UpdatedCheckLabel.Visible = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.Color.White;
            this.label1.Location = new System.Drawing.Point(344, 186);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(156, 29);
            this.label1.TabIndex = 10;
            this.label1.Text = "Development";
            // 
            // Go
            // 
            this.Go.BackColor = System.Drawing.Color.Green;
            this.Go.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.Go.FlatAppearance.BorderSize = 0;
            this.Go.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.Go.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Go.ForeColor = System.Drawing.Color.White;
            this.Go.Location = new System.Drawing.Point(263, 264);
            this.Go.Name = "Go";
            this.Go.Size = new System.Drawing.Size(75, 23);
            this.Go.TabIndex = 11;
            this.Go.Text = "GO";
            this.Go.UseVisualStyleBackColor = false;
            this.Go.Click += new System.EventHandler(this.Go_Click);
            // 
            // DevUpdaterSplashHandler
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::Sytatix.Properties.Resources.sytatix_splash;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ClientSize = new System.Drawing.Size(600, 300);
            this.Controls.Add(this.Go);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.UpdatedCheckLabel);
            this.Controls.Add(this.UpdateCheckbox);
            this.Controls.Add(this.ServerText);
            this.Controls.Add(this.DevToggle);
            this.Controls.Add(this.QAToggle);
            this.Controls.Add(this.ProdToggle);
            this.Controls.Add(this.statusLabel);
            this.Controls.Add(this.progressBar);
            this.ForeColor = System.Drawing.SystemColors.ButtonShadow;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximumSize = new System.Drawing.Size(600, 300);
            this.MinimumSize = new System.Drawing.Size(600, 300);
            this.Name = "DevUpdaterSplashHandler";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Updater";
            this.Load += new System.EventHandler(this.SplashForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
