/*
 * Builds a settings window for a local API Windows service, letting an operator start and stop the
 * service, swap its TLS certificate and key, and install licence files. The constructor takes a
 * database password and an operator ID from the command line. It reads the install location from
 * the registry and derives the certificate, config and licence folders from it. On load the form
 * translates its captions, checks the service and the current certificate, and fills the licence
 * list. The certificate handlers stop the service, change files, registry values and config on a
 * worker thread, restart the service, and publish an event tagged with the password and operator
 * ID. A marquee progress bar is shown while each long step runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.ServiceProcess;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using Zalleren.Net2.Language;
using Zalleren.Net2.LocalAPI.ConfigurationUtility.Interfaces;

namespace Zalleren.Net2.LocalAPI.ConfigurationUtility
{
    /// <summary>
    /// THIS IS THE MAIN UI FOR THE APPLICATION
    /// </summary>
    public class MainUI : Form
    {
        /// <summary>
        /// The registry, service and file helpers are created once and shared by every handler. The
        /// constructor subscribes to the service controller's ServiceStatusChanged event.
        /// </summary>
        private ILocalApiRegistryManager registryManager = new LocalApiRegistryManager();
        private ILocalApiServiceController serviceController = new LocalApiServiceController();
        private ILocalApiFileManager fileManager = new LocalApiFileManager();

        /// <summary>
        /// These folders are appended to the install location. Each starts and ends with a
        /// backslash so a bare file name can follow. For example, an install location C:\X gives
        /// C:\X\Access Control\nginx\certificate\ for certificates.
        /// </summary>
        private const string certificateStorageDir = "\\Access Control\\nginx\\certificate\\";
        private const string certificateConfigDir = "\\Access Control\\nginx\\conf\\";
        private const string apiLicenceFolder = "\\Access Control\\ApiLicences\\";
        /// <summary>
        /// Set once in the constructor from the registry; the three full paths below are built from
        /// it.
        /// </summary>
        private readonly string installLocation;
        private readonly string fullCertificateDirPath;
        private readonly string fullConfigDirPath;
        private readonly string fullapiLicenceFolder;
        /// <summary>
        /// Both values come from the command line and are only passed on to
        /// EventsManager.PublishEvent after a certificate change.
        /// </summary>
        private readonly string dbPassword;
        private readonly int operatorID;
        /// <summary>
        /// Rebuilt from the licence folder whenever the licence list is refreshed or a licence is
        /// copied in.
        /// </summary>
        Dictionary<string, string> integrations;
        /// <summary>
        /// Set during load when the custom certificate ends within 14 days. It only decides whether
        /// the regenerate button is enabled.
        /// </summary>
        private bool isCertExpiring;
        /// <summary>
        /// Reads and rewrites the certificate and key file names held in the config folder.
        /// </summary>
        private INginxConfigManager configManager;

        private IContainer components;
        private Button btnCreateConfig;
        private TextBox tbCert;
        private TextBox tbKey;
        private Label lbCurCert;
        private Label lbCurrKey;
        private Label lbNewKey;
        private Label lbNewCert;
        private TextBox tbNewKeyPath;
        private TextBox tbNewCertPath;
        private Button btnCert;
        private Button btnKey;
        private Label lbLocalAPIStatus;
        private TextBox tbServiceStatus;
        private Button btnStart;
        private Button btnStop;
        private GroupBox groupBoxCertInstall;
        private Button btnOK;
        private GroupBox groupBoxServiceController;
        private GroupBox groupboxLicInstall;
        private Button btnInstallLic;
        private Button btnBrowseLic;
        private Label lbLicFile;
        private TextBox tbLicPath;
        private TabControl tabControl;
        private TabPage tabServiceController;
        private TabPage tabCertImport;
        private TabPage tabLicImport;
        private Button btnRestore;
        private Button btnRegen;
        private ListView liceLV;
        private Label lbInstalledLicences;
        private ColumnHeader headerCompany;
        private ColumnHeader headerCID;
        private ProgressBar progressBar;


        /// <summary>
        /// arg[0] is used as the database password, and arg[1] must parse as an integer operator
        /// ID. If it does not parse, the process ends with exit code -1 before any control is
        /// built.
        /// </summary>
        public MainUI(string[] arg)
        {
            dbPassword = arg[0];
            bool parsed = Int32.TryParse(arg[1], out operatorID);
            if (!parsed)
            {
                Environment.Exit(-1);
            }

            // InitializeComponent creates the controls, so it has to run before progressBar is
            // configured below.
            InitializeComponent();
            try
            {
                // A registry error is shown in a message box and construction continues.
                installLocation = registryManager.GetInstallLocation();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Lang.LoadString("LBL_Error"));
            }

            fullCertificateDirPath = installLocation + certificateStorageDir;
            fullConfigDirPath = installLocation + certificateConfigDir;
            fullapiLicenceFolder = installLocation + apiLicenceFolder;
            // The status event can be raised off the UI thread, so its handler marshals the
            // update.
            serviceController.ServiceStatusChanged += ServiceController_ServiceStatusChanged;
            // The service and file steps report no progress, so a marquee is used and handlers
            // only show and hide the bar.
            progressBar.Style = ProgressBarStyle.Marquee;
            progressBar.MarqueeAnimationSpeed = 30;
            Text = Lang.LoadString("LBL_Configuration");
            // Created after fullConfigDirPath is built, because the manager is given that folder.
            configManager = new NginxConfigManager(fullConfigDirPath);
        }

        /// <summary>
        /// Raised by the service controller. Invoke is needed when the call comes from another
        /// thread, because WinForms controls must be touched on their creating thread. Setting Text
        /// also fires tbServiceStatus_TextChanged, which recolours the box.
        /// </summary>
        private void ServiceController_ServiceStatusChanged(object sender, ServiceStatusChangedEventArgs e)
        {
            if (tbServiceStatus.InvokeRequired)
                tbServiceStatus.Invoke(new MethodInvoker(delegate
                    { tbServiceStatus.Text = e.CurrentStatus.ToString(); }));
            else
                tbServiceStatus.Text = e.CurrentStatus.ToString();
        }


        /// <summary>
        /// Runs when the form first loads. It translates the captions, exits if the service is
        /// disabled or cannot be queried, checks the custom certificate's expiry, shows the service
        /// status and fills the licence list.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            LoadTranslations(this.Controls);

            try
            {
                if (serviceController.IsServiceDisabled())
                {
                    MessageBox.Show(Lang.LoadString("ServiceDisabled"), Lang.LoadString("Zalleren_Access_Manager"));
                    Application.Exit();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Lang.LoadString("LBL_Error"));
                Application.Exit();
            }

            try
            {
                UpdateCurrentCertificateName();
                // Expiry is only checked for a custom certificate. With the default certificate,
                // btnRegen keeps its designer state, which is disabled.
                if (registryManager.CustomCertificateInUse())
                {
                    string currentCertPath =
                        fullCertificateDirPath + configManager.ReadCurrentCertificate();
                    X509Certificate2 cert = new X509Certificate2(currentCertPath);
                    DateTime certEndDate = cert.NotAfter;
                    // Compares NotAfter minus 14 days with now. For a certificate ending on day
                    // 30, the shifted date is day 16, so from day 16 on the result is <= 0 and the
                    // certificate counts as expiring.
                    int result = DateTime.Compare(certEndDate.AddDays(-14), DateTime.Now);
                    if (result <= 0)
                    {
                        isCertExpiring = true;
                    }

                    btnRegen.Enabled = isCertExpiring;
                }

                // Setting the text here also triggers the colour update in
                // tbServiceStatus_TextChanged.
                tbServiceStatus.Text = serviceController.GetAPIStatus().ToString();
            }
            catch (Exception)
            {
                MessageBox.Show(Lang.LoadString("LBL_ApiError"), Lang.LoadString("LBL_Error"));
                Application.Exit();
            }

            try
            {
                PopulateIntegrationsList();
            }
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// Lists every *.plic file in the licence folder and parses each one as XML. Values from
        /// its Name attribute are added to a new dictionary. Dictionary.Add throws on a duplicate
        /// key, so two licences with the same key stop the scan with an exception.
        /// </summary>
        private Dictionary<string, string> ReadCurrentIntegrations()
        {
            string path = installLocation;
            Dictionary<string, string> integrationDictionary = new Dictionary<string, string>();
            // The folder is the install location plus
            // ApiLicenceFileManager.licenceFileSubDirectory.
            path += ApiLicenceFileManager.licenceFileSubDirectory;
            string[] licences = Directory.GetFiles(path, "*.plic");
            for (int lic = 0; lic < licences.Length; lic++)
            {
                string licence = licences[lic];
                string fileText = File.ReadAllText(licence);
                XmlDocument doc = new XmlDocument();
                // A null XmlResolver stops the parser from loading external DTDs or entities named
                // inside the licence file.
                doc.XmlResolver = null;
                doc.LoadXml(fileText);
                // The XPath selects the Name attribute of the root License element. Files without
                // it add nothing to the dictionary.
                var name = doc.SelectNodes("/License/@Name");
                if (name.Count > 0)
                {
                    var nameNode = name[0];
                    var secondName = name[1];
                    string value = nameNode.InnerText;
                    string key = secondName.InnerText;
                    integrationDictionary.Add(key, value);
                }
            }

            return integrationDictionary;
        }

        /// <summary>
        /// Shows the bar, awaits the service start, then reads the status back. The finally block
        /// hides the bar whether the start succeeded or threw.
        /// </summary>
        private async void btnStart_Click(object sender, EventArgs e)
        {
            try
            {
                progressBar.Show();

                await serviceController.StartServiceAsync();
                tbServiceStatus.Text = serviceController.GetAPIStatus().ToString();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Lang.LoadString("LBL_Error"));
            }
            finally
            {
                progressBar.Hide();
            }
        }

        /// <summary>
        /// Works like btnStart_Click, but the inner exception is appended to the error text.
        /// </summary>
        private async void btnStop_Click(object sender, EventArgs e)
        {
            try
            {
                progressBar.Show();
                await serviceController.StopServiceAsync();
                tbServiceStatus.Text = serviceController.GetAPIStatus().ToString();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + ex.InnerException, Lang.LoadString("LBL_Error"));
            }
            finally
            {
                progressBar.Hide();
            }
        }

        /// <summary>
        /// Only fills the path box. Validation happens when Install is pressed.
        /// </summary>
        private void btnCert_Click(object sender, EventArgs e)
        {
            string fileName;

            OpenFileDialog openFileDialog1 = new OpenFileDialog();

            openFileDialog1.Filter = "crt files (*.crt)|*.crt";
            openFileDialog1.Title = "AC_SSL_Certificate_Path";
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                fileName = openFileDialog1.FileName;
                tbNewCertPath.Text = fileName;
            }
        }

        /// <summary>
        /// Same as btnCert_Click, but for the private key path and limited to .pem files.
        /// </summary>
        private void btnKey_Click(object sender, EventArgs e)
        {
            string fileName;
            OpenFileDialog openFileDialog1 = new OpenFileDialog();

            openFileDialog1.Filter = "pem files (*.pem)|*.pem";
            openFileDialog1.Title = "AC_SSL_Key_Path";

            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                fileName = openFileDialog1.FileName;
                tbNewKeyPath.Text = fileName;
            }
        }

        /// <summary>
        /// Checks the inputs in order: no "default" in either path, not both empty, certificate
        /// given, key given, then file validity. After that it imports on a worker thread and
        /// publishes an event. Each early return hides the progress bar itself, because the finally
        /// block only covers the import step.
        /// </summary>
        private async void btnCreateConfig_Click(object sender, EventArgs e)
        {
            progressBar.Show();

            // Any path containing the text default is refused before the other checks, e.g.
            // C:\certs\default.crt or C:\default\site.crt.
            if (tbNewCertPath.Text.Contains("default") || tbNewKeyPath.Text.Contains("default"))
            {
                MessageBox.Show(Lang.LoadString("LBL_InvalidInput"));
                progressBar.Hide();
                return;
            }

            if (string.IsNullOrWhiteSpace(tbNewCertPath.Text) && string.IsNullOrWhiteSpace(tbNewKeyPath.Text))
            {
                MessageBox.Show(Lang.LoadString("LBL_Error"));
                progressBar.Hide();
                return;
            }

            if (string.IsNullOrWhiteSpace(tbNewCertPath.Text))
            {
                MessageBox.Show(Lang.LoadString("LBL_NoCertificateGiven"));
                progressBar.Hide();
                return;
            }

            if (string.IsNullOrWhiteSpace(tbNewKeyPath.Text))
            {
                MessageBox.Show(Lang.LoadString("LBL_NoKeyGiven"));
                progressBar.Hide();
                return;
            }

            try
            {
                // A CryptographicException comes from loading the certificate at the end of
                // CheckCertificateFilesAreValid and gets its own parse-error message.
                CheckCertificateFilesAreValid();
            }
            catch (System.Security.Cryptography.CryptographicException)
            {
                MessageBox.Show(Lang.LoadString("LBL_CertificateParseError"));
                progressBar.Hide();
                return;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + ex.InnerException, Lang.LoadString("LBL_Error"));
                progressBar.Hide();
                return;
            }

            try
            {
                // Import and event publishing share one try block. If publishing fails after a
                // successful import, the error is shown and the success message and name refresh
                // are skipped.
                await ImportCustomCertificateAsync();
                await EventsManager.PublishEvent(dbPassword, operatorID,
                    Lang.LoadString("LBL_ImportedCustomCertificate"));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Lang.LoadString("LBL_Error"));
                return;
            }
            finally
            {
                progressBar.Hide();
            }

            MessageBox.Show(Lang.LoadString("LBL_NewCertConfigSuccess"));

            // Re-reads the config so the read-only boxes show the names just written.
            UpdateCurrentCertificateName();
        }

        /// <summary>
        /// Runs the whole swap on a thread-pool thread. It stops the service, sets the
        /// custom-certificate flag, copies both files into the certificate folder, points the
        /// config at the new names, stores the expiry date and display name, then restarts the
        /// service. Nothing is undone if a step throws, so earlier steps stay applied.
        /// </summary>
        private Task ImportCustomCertificateAsync()
        {
            return Task.Run(async () =>
            {
                try
                {
                    await serviceController.StopServiceAsync();
                    // Only the file name is kept, so D:\in\site.crt is copied to the certificate
                    // folder as site.crt, and the config refers to site.crt.
                    string certFileName = Path.GetFileName(tbNewCertPath.Text);
                    string keyFileName = Path.GetFileName(tbNewKeyPath.Text);
                    registryManager.UpdateCustomCertificateRegKey(true);
                    fileManager.CopyFile(tbNewCertPath.Text, fullCertificateDirPath + certFileName);
                    fileManager.CopyFile(tbNewKeyPath.Text, fullCertificateDirPath + keyFileName);
                    configManager.UpdateConfigFile(certFileName, keyFileName);
                    X509Certificate2 certificate = new X509Certificate2(tbNewCertPath.Text);
                    registryManager.UpdateCustomExpiryDate(certificate.NotAfter);
                    // Stored as "cert, key", for example "site.crt, site.pem".
                    registryManager.CreateCustomCertificateName(certFileName + ", " + keyFileName);
                    await serviceController.StartServiceAsync();
                }
                catch (Exception)
                {
                    // The caller shows the error on the UI thread.
                    throw;
                }
            });
        }


        /// <summary>
        /// Only fills the licence path box; checks run in btnInstallLic_Click.
        /// </summary>
        private void btnBrowseLic_Click(object sender, EventArgs e)
        {
            string fileName;
            OpenFileDialog openFileDialog1 = new OpenFileDialog();
            openFileDialog1.Filter = "plic files (*.plic)|*.plic";
            openFileDialog1.Title = "AC_ImportNewLicence";
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                fileName = openFileDialog1.FileName;

                tbLicPath.Text = fileName;
            }
        }

        /// <summary>
        /// Validates and then copies the file. The list is rebuilt only when both steps succeed;
        /// any exception is shown instead.
        /// </summary>
        private void btnInstallLic_Click(object sender, EventArgs e)
        {
            try
            {
                CheckLicenceFileIsValid();
                CopyLicenceFile();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Lang.LoadString("LBL_Error"));
                return;
            }

            PopulateIntegrationsList();
        }

        private void CopyLicenceFile()
        {
            string fileName = Path.GetFileName(tbLicPath.Text);
            fileManager.CopyFile(tbLicPath.Text, fullapiLicenceFolder + fileName);
            integrations = ReadCurrentIntegrations();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        /// <summary>
        /// Throws rather than returning a flag, so btnInstallLic_Click can report every failure
        /// from one catch block.
        /// </summary>
        private void CheckLicenceFileIsValid()
        {
            if (File.Exists(tbLicPath.Text) == false)
            {
                throw new FileNotFoundException(Lang.LoadString("LBL_InvalidLicenceFilePath") + ": " +
                                                   tbLicPath.Text);
            }

            // The comparison is exact and case-sensitive, so a file ending in .PLIC is rejected.
            string extension = Path.GetExtension(tbLicPath.Text);
            if (extension != ".plic")
            {
                throw new FormatException(Lang.LoadString("LBL_WrongLicenceFile"));
            }
        }


        /// <summary>
        /// Runs its checks in order: file existence, extensions, file name, then parsing. The first
        /// failure throws and the later checks are skipped. Loading the .crt into X509Certificate2
        /// is the parse check, and an unreadable file throws a CryptographicException.
        /// </summary>
        private void CheckCertificateFilesAreValid()
        {
            if (File.Exists(tbNewCertPath.Text) == false)
            {
                throw new FileNotFoundException(Lang.LoadString("LBL_InvalidFilePath") + " - " +
                                                   tbNewCertPath.Text);
            }

            if (File.Exists(tbNewKeyPath.Text) == false)
            {
                throw new FileNotFoundException(Lang.LoadString("LBL_InvalidFilePath") + " - " +
                                                   tbNewKeyPath.Text);
            }

            // Both extension checks are case-sensitive, so .CRT or .PEM fail.
            string certExtension = Path.GetExtension(tbNewCertPath.Text);
            if (certExtension != ".crt")
            {
                throw new FormatException(Lang.LoadString("LBL_WrongCertFile"));
            }

            string keyExtension = Path.GetExtension(tbNewKeyPath.Text);
            if (keyExtension != ".pem")
            {
                throw new FormatException(Lang.LoadString("LBL_WrongKeyFile"));
            }


            string certFileName = Path.GetFileName(tbNewCertPath.Text);
            string keyFileName = Path.GetFileName(tbNewCertPath.Text);
            if (certFileName == "default.crt" || keyFileName == "default.crt")
            {
                throw new FormatException(Lang.LoadString("LBL_InvalidFileName"));
            }

            X509Certificate cert = new X509Certificate2(tbNewCertPath.Text);
        }

        /// <summary>
        /// Fills the two read-only boxes from the config and returns the certificate name. If a
        /// read throws, the error is shown and null is returned.
        /// </summary>
        private string UpdateCurrentCertificateName()
        {
            string currentCertName = null;
            try
            {
                this.tbCert.Text = configManager.ReadCurrentCertificate();
                currentCertName = configManager.ReadCurrentCertificate();
                this.tbKey.Text = configManager.ReadCurrentKey();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Lang.LoadString("LBL_Error"));
                currentCertName = null;
            }

            return currentCertName;
        }


        /// <summary>
        /// Runs on a worker thread, pointing the config back at default.crt and default_key.pem and
        /// clearing the custom-certificate flag in the registry.
        /// </summary>
        private Task RecreateDefaultConfigAsync()
        {
            return Task.Run(() =>
            {
                // Path.GetFileName strips the folder again, so UpdateConfigFile receives just
                // "default.crt". The same holds for "default_key.pem" below.
                string updatedCertName =
                    Path.GetFileName(fullCertificateDirPath + "default.crt");

                string updatedKeyName = Path.GetFileName(fullCertificateDirPath + "default_key.pem");
                try
                {
                    configManager.UpdateConfigFile(updatedCertName, updatedKeyName);
                    registryManager.UpdateCustomCertificateRegKey(false);
                }
                catch (Exception)
                {
                    // The caller shows the error on the UI thread.
                    throw;
                }
            });
        }

        /// <summary>
        /// Clears and refills the list view with one row per licence: the dictionary key in the
        /// first column and the value in the second.
        /// </summary>
        private void PopulateIntegrationsList()
        {
            liceLV.Items.Clear();
            integrations = ReadCurrentIntegrations();
            foreach (var licence in integrations)
            {
                string[] text = new string[2];
                text[0] = licence.Key;
                text[1] = licence.Value;
                var lvi = new ListViewItem(text);
                liceLV.Items.Add(lvi);
            }
        }

        /// <summary>
        /// The service is stopped before the config is rewritten and started afterwards, so it
        /// comes back up on the default certificate. The event is published last, only after all
        /// three steps succeed.
        /// </summary>
        private async void btnRestore_Click(object sender, EventArgs e)
        {
            try
            {
                progressBar.Show();

                await serviceController.StopServiceAsync();
                await RecreateDefaultConfigAsync();
                await serviceController.StartServiceAsync();
                await EventsManager.PublishEvent(dbPassword, operatorID,
                    Lang.LoadString("LBL_RestoredApiCertificate"));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Lang.LoadString("LBL_Error"));
                return;
            }
            finally
            {
                progressBar.Hide();
            }

            MessageBox.Show(Lang.LoadString("LBL_RestoreDefaultSuccess"));

            UpdateCurrentCertificateName();
        }

        /// <summary>
        /// Stops the service and runs CusCertActivator.exe from the apiMgr folder, passing the
        /// machine name as its argument. It waits for the tool on a worker thread so the window
        /// keeps responding, then restarts the service and publishes an event.
        /// </summary>
        private async void btnRegen_Click(object sender, EventArgs e)
        {
            try
            {
                progressBar.Show();
                await serviceController.StopServiceAsync();
                string computerName = Environment.MachineName;
                using (Process regenerator = Process.Start(installLocation + @"\apiMgr\CusCertActivator.exe", computerName))
                {
                    await Task.Run(() => regenerator.WaitForExit());
                }
                await serviceController.StartServiceAsync();
                await EventsManager.PublishEvent(dbPassword, operatorID,
                    Lang.LoadString("LBL_RegeneratedCert"));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Lang.LoadString("LBL_Error"));
            }
            finally
            {
                progressBar.Hide();
            }
        }

        /// <summary>
        /// Loads any control text from the string table
        /// </summary>
        private void LoadTranslations(Control.ControlCollection controls)
        {
            // Walks the control tree depth-first. A control whose Tag holds a key gets its Text
            // from the string table; for example, btnStart has Tag "LBL_Start". Controls with a
            // null or empty Tag, such as btnOK, keep their designer text.
            foreach (Control control in controls)
            {
                if (control.Tag != null && control.Tag.ToString() != "")
                    control.Text = Lang.LoadString(control.Tag.ToString());

                if (control.HasChildren)
                    LoadTranslations(control.Controls);
            }
        }

        /// <summary>
        /// Queries the service again rather than reading the box text. Only Running gives green;
        /// every other state, pending ones included, gives Tomato.
        /// </summary>
        private void tbServiceStatus_TextChanged(object sender, EventArgs e)
        {
            var status = serviceController.GetAPIStatus();
            switch (status)
            {
                case ServiceControllerStatus.Running:
                    tbServiceStatus.BackColor = System.Drawing.Color.LightGreen;
                    break;
                default:
                    tbServiceStatus.BackColor = System.Drawing.Color.Tomato;
                    break;
            }
        }

        /// <summary>
        /// Disposes the designer component container, if any, before the base form cleans up its
        /// controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: three tabs for the service controller, licences and certificate, with
        /// the status box, OK button and hidden progress bar placed directly on the form. Each Tag
        /// holds a string-table key that LoadTranslations uses to replace the English Text when the
        /// form loads.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainUI));
            this.btnCreateConfig = new System.Windows.Forms.Button();
            this.tbCert = new System.Windows.Forms.TextBox();
            this.tbKey = new System.Windows.Forms.TextBox();
            this.lbCurCert = new System.Windows.Forms.Label();
            this.lbCurrKey = new System.Windows.Forms.Label();
            this.lbNewKey = new System.Windows.Forms.Label();
            this.lbNewCert = new System.Windows.Forms.Label();
            this.tbNewKeyPath = new System.Windows.Forms.TextBox();
            this.tbNewCertPath = new System.Windows.Forms.TextBox();
            this.btnCert = new System.Windows.Forms.Button();
            this.btnKey = new System.Windows.Forms.Button();
            this.lbLocalAPIStatus = new System.Windows.Forms.Label();
            this.tbServiceStatus = new System.Windows.Forms.TextBox();
            this.btnStart = new System.Windows.Forms.Button();
            this.btnStop = new System.Windows.Forms.Button();
            this.groupBoxCertInstall = new System.Windows.Forms.GroupBox();
            this.btnRegen = new System.Windows.Forms.Button();
            this.btnRestore = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.groupBoxServiceController = new System.Windows.Forms.GroupBox();
            this.groupboxLicInstall = new System.Windows.Forms.GroupBox();
            this.lbInstalledLicences = new System.Windows.Forms.Label();
            this.liceLV = new System.Windows.Forms.ListView();
            this.headerCompany = new System.Windows.Forms.ColumnHeader();
            this.headerCID = new System.Windows.Forms.ColumnHeader();
            this.btnInstallLic = new System.Windows.Forms.Button();
            this.btnBrowseLic = new System.Windows.Forms.Button();
            this.lbLicFile = new System.Windows.Forms.Label();
            this.tbLicPath = new System.Windows.Forms.TextBox();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabServiceController = new System.Windows.Forms.TabPage();
            this.tabLicImport = new System.Windows.Forms.TabPage();
            this.tabCertImport = new System.Windows.Forms.TabPage();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.groupBoxCertInstall.SuspendLayout();
            this.groupBoxServiceController.SuspendLayout();
            this.groupboxLicInstall.SuspendLayout();
            this.tabControl.SuspendLayout();
            this.tabServiceController.SuspendLayout();
            this.tabLicImport.SuspendLayout();
            this.tabCertImport.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnCreateConfig
            // 
            this.btnCreateConfig.Location = new System.Drawing.Point(152, 200);
            this.btnCreateConfig.Margin = new System.Windows.Forms.Padding(2);
            this.btnCreateConfig.Name = "btnCreateConfig";
            this.btnCreateConfig.Size = new System.Drawing.Size(136, 40);
            this.btnCreateConfig.TabIndex = 0;
            this.btnCreateConfig.Tag = "LBL_Install";
            this.btnCreateConfig.Text = "Install";
            this.btnCreateConfig.UseVisualStyleBackColor = true;
            this.btnCreateConfig.Click += new System.EventHandler(this.btnCreateConfig_Click);
            // 
            // tbCert
            // 
            this.tbCert.Location = new System.Drawing.Point(12, 34);
            this.tbCert.Margin = new System.Windows.Forms.Padding(2);
            this.tbCert.Name = "tbCert";
            this.tbCert.ReadOnly = true;
            this.tbCert.Size = new System.Drawing.Size(416, 20);
            this.tbCert.TabIndex = 1;
            // 
            // tbKey
            // 
            this.tbKey.Location = new System.Drawing.Point(12, 76);
            this.tbKey.Margin = new System.Windows.Forms.Padding(2);
            this.tbKey.Name = "tbKey";
            this.tbKey.ReadOnly = true;
            this.tbKey.Size = new System.Drawing.Size(416, 20);
            this.tbKey.TabIndex = 1;
            // 
            // lbCurCert
            // 
            this.lbCurCert.AutoSize = true;
            this.lbCurCert.Location = new System.Drawing.Point(6, 18);
            this.lbCurCert.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lbCurCert.Name = "lbCurCert";
            this.lbCurCert.Size = new System.Drawing.Size(98, 13);
            this.lbCurCert.TabIndex = 2;
            this.lbCurCert.Tag = "LBL_CurrentCertificate";
            this.lbCurCert.Text = "Current certificate";
            // 
            // lbCurrKey
            // 
            this.lbCurrKey.AutoSize = true;
            this.lbCurrKey.Location = new System.Drawing.Point(6, 60);
            this.lbCurrKey.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lbCurrKey.Name = "lbCurrKey";
            this.lbCurrKey.Size = new System.Drawing.Size(63, 13);
            this.lbCurrKey.TabIndex = 2;
            this.lbCurrKey.Tag = "LBL_CurrentKey";
            this.lbCurrKey.Text = "Current key";
            // 
            // lbNewKey
            // 
            this.lbNewKey.AutoSize = true;
            this.lbNewKey.Location = new System.Drawing.Point(4, 148);
            this.lbNewKey.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lbNewKey.Name = "lbNewKey";
            this.lbNewKey.Size = new System.Drawing.Size(50, 13);
            this.lbNewKey.TabIndex = 5;
            this.lbNewKey.Tag = "LBL_NewKey";
            this.lbNewKey.Text = "New key";
            // 
            // lbNewCert
            // 
            this.lbNewCert.AutoSize = true;
            this.lbNewCert.Location = new System.Drawing.Point(6, 104);
            this.lbNewCert.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lbNewCert.Name = "lbNewCert";
            this.lbNewCert.Size = new System.Drawing.Size(85, 13);
            this.lbNewCert.TabIndex = 6;
            this.lbNewCert.Tag = "LBL_NewCertificate";
            this.lbNewCert.Text = "New certificate";
            // 
            // tbNewKeyPath
            // 
            this.tbNewKeyPath.Location = new System.Drawing.Point(12, 164);
            this.tbNewKeyPath.Margin = new System.Windows.Forms.Padding(2);
            this.tbNewKeyPath.Name = "tbNewKeyPath";
            this.tbNewKeyPath.Size = new System.Drawing.Size(335, 20);
            this.tbNewKeyPath.TabIndex = 3;
            // 
            // tbNewCertPath
            // 
            this.tbNewCertPath.Location = new System.Drawing.Point(12, 120);
            this.tbNewCertPath.Margin = new System.Windows.Forms.Padding(2);
            this.tbNewCertPath.Name = "tbNewCertPath";
            this.tbNewCertPath.Size = new System.Drawing.Size(335, 20);
            this.tbNewCertPath.TabIndex = 4;
            // 
            // btnCert
            // 
            this.btnCert.Location = new System.Drawing.Point(353, 119);
            this.btnCert.Name = "btnCert";
            this.btnCert.Size = new System.Drawing.Size(75, 23);
            this.btnCert.TabIndex = 12;
            this.btnCert.Tag = "LBL_Browse";
            this.btnCert.Text = "Browse...";
            this.btnCert.UseVisualStyleBackColor = true;
            this.btnCert.Click += new System.EventHandler(this.btnCert_Click);
            // 
            // btnKey
            // 
            this.btnKey.Location = new System.Drawing.Point(353, 163);
            this.btnKey.Name = "btnKey";
            this.btnKey.Size = new System.Drawing.Size(75, 23);
            this.btnKey.TabIndex = 12;
            this.btnKey.Tag = "LBL_Browse";
            this.btnKey.Text = "Browse...";
            this.btnKey.UseVisualStyleBackColor = true;
            this.btnKey.Click += new System.EventHandler(this.btnKey_Click);
            // 
            // lbLocalAPIStatus
            // 
            this.lbLocalAPIStatus.AutoSize = true;
            this.lbLocalAPIStatus.Location = new System.Drawing.Point(12, 15);
            this.lbLocalAPIStatus.Name = "lbLocalAPIStatus";
            this.lbLocalAPIStatus.Size = new System.Drawing.Size(90, 13);
            this.lbLocalAPIStatus.TabIndex = 7;
            this.lbLocalAPIStatus.Tag = "LBL_LocalApiStatus";
            this.lbLocalAPIStatus.Text = "Local API status";
            // 
            // tbServiceStatus
            // 
            this.tbServiceStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbServiceStatus.Location = new System.Drawing.Point(120, 12);
            this.tbServiceStatus.Name = "tbServiceStatus";
            this.tbServiceStatus.ReadOnly = true;
            this.tbServiceStatus.Size = new System.Drawing.Size(150, 20);
            this.tbServiceStatus.TabIndex = 8;
            this.tbServiceStatus.TabStop = false;
            this.tbServiceStatus.TextChanged += new System.EventHandler(this.tbServiceStatus_TextChanged);
            // 
            // btnStart
            // 
            this.btnStart.Location = new System.Drawing.Point(6, 19);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new System.Drawing.Size(100, 23);
            this.btnStart.TabIndex = 0;
            this.btnStart.Tag = "LBL_Start";
            this.btnStart.Text = "Start";
            this.btnStart.UseVisualStyleBackColor = true;
            this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
            // 
            // btnStop
            // 
            this.btnStop.Location = new System.Drawing.Point(6, 48);
            this.btnStop.Name = "btnStop";
            this.btnStop.Size = new System.Drawing.Size(100, 23);
            this.btnStop.TabIndex = 1;
            this.btnStop.Tag = "LBL_Stop";
            this.btnStop.Text = "Stop";
            this.btnStop.UseVisualStyleBackColor = true;
            this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
            // 
            // groupBoxCertInstall
            // 
            this.groupBoxCertInstall.Controls.Add(this.btnRegen);
            this.groupBoxCertInstall.Controls.Add(this.btnRestore);
            this.groupBoxCertInstall.Controls.Add(this.lbCurCert);
            this.groupBoxCertInstall.Controls.Add(this.btnCreateConfig);
            this.groupBoxCertInstall.Controls.Add(this.tbCert);
            this.groupBoxCertInstall.Controls.Add(this.tbKey);
            this.groupBoxCertInstall.Controls.Add(this.lbCurrKey);
            this.groupBoxCertInstall.Controls.Add(this.tbNewCertPath);
            this.groupBoxCertInstall.Controls.Add(this.tbNewKeyPath);
            this.groupBoxCertInstall.Controls.Add(this.lbNewCert);
            this.groupBoxCertInstall.Controls.Add(this.btnKey);
            this.groupBoxCertInstall.Controls.Add(this.lbNewKey);
            this.groupBoxCertInstall.Controls.Add(this.btnCert);
            this.groupBoxCertInstall.Location = new System.Drawing.Point(6, 6);
            this.groupBoxCertInstall.Name = "groupBoxCertInstall";
            this.groupBoxCertInstall.Size = new System.Drawing.Size(440, 252);
            this.groupBoxCertInstall.TabIndex = 9;
            this.groupBoxCertInstall.TabStop = false;
            this.groupBoxCertInstall.Tag = "LBL_Certificates";
            this.groupBoxCertInstall.Text = "Certificates";
            // 
            // btnRegen
            // 
            this.btnRegen.Enabled = false;
            this.btnRegen.Location = new System.Drawing.Point(6, 200);
            this.btnRegen.Margin = new System.Windows.Forms.Padding(2);
            this.btnRegen.Name = "btnRegen";
            this.btnRegen.Size = new System.Drawing.Size(136, 40);
            this.btnRegen.TabIndex = 10;
            this.btnRegen.Tag = "LBL_RegenerateCertificate";
            this.btnRegen.Text = "Regenerate certificate";
            this.btnRegen.UseVisualStyleBackColor = true;
            this.btnRegen.Click += new System.EventHandler(this.btnRegen_Click);
            // 
            // btnRestore
            // 
            this.btnRestore.Location = new System.Drawing.Point(298, 200);
            this.btnRestore.Name = "btnRestore";
            this.btnRestore.Size = new System.Drawing.Size(136, 40);
            this.btnRestore.TabIndex = 11;
            this.btnRestore.Tag = "LBL_RestoreDefault";
            this.btnRestore.Text = "Restore default";
            this.btnRestore.UseVisualStyleBackColor = true;
            this.btnRestore.Click += new System.EventHandler(this.btnRestore_Click);
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(397, 345);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 21;
            this.btnOK.Tag = "";
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // groupBoxServiceController
            // 
            this.groupBoxServiceController.Controls.Add(this.btnStart);
            this.groupBoxServiceController.Controls.Add(this.btnStop);
            this.groupBoxServiceController.Location = new System.Drawing.Point(6, 6);
            this.groupBoxServiceController.Name = "groupBoxServiceController";
            this.groupBoxServiceController.Size = new System.Drawing.Size(440, 80);
            this.groupBoxServiceController.TabIndex = 9;
            this.groupBoxServiceController.TabStop = false;
            this.groupBoxServiceController.Tag = "LBL_ServiceController";
            this.groupBoxServiceController.Text = "Service controller";
            // 
            // groupboxLicInstall
            // 
            this.groupboxLicInstall.Controls.Add(this.lbInstalledLicences);
            this.groupboxLicInstall.Controls.Add(this.liceLV);
            this.groupboxLicInstall.Controls.Add(this.btnInstallLic);
            this.groupboxLicInstall.Controls.Add(this.btnBrowseLic);
            this.groupboxLicInstall.Controls.Add(this.lbLicFile);
            this.groupboxLicInstall.Controls.Add(this.tbLicPath);
            this.groupboxLicInstall.Location = new System.Drawing.Point(6, 6);
            this.groupboxLicInstall.Name = "groupboxLicInstall";
            this.groupboxLicInstall.Size = new System.Drawing.Size(440, 252);
            this.groupboxLicInstall.TabIndex = 9;
            this.groupboxLicInstall.TabStop = false;
            this.groupboxLicInstall.Tag = "LBL_Licences";
            this.groupboxLicInstall.Text = "Licence installation";
            // 
            // lbInstalledLicences
            // 
            this.lbInstalledLicences.AutoSize = true;
            this.lbInstalledLicences.Location = new System.Drawing.Point(6, 110);
            this.lbInstalledLicences.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lbInstalledLicences.Name = "lbInstalledLicences";
            this.lbInstalledLicences.Size = new System.Drawing.Size(95, 13);
            this.lbInstalledLicences.TabIndex = 5;
            this.lbInstalledLicences.Tag = "LBL_InstalledLicences";
            this.lbInstalledLicences.Text = "Installed licences";
            // 
            // liceLV
            // 
            this.liceLV.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.headerCompany,
            this.headerCID});
            this.liceLV.GridLines = true;
            this.liceLV.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.liceLV.HideSelection = false;
            this.liceLV.Location = new System.Drawing.Point(6, 126);
            this.liceLV.Margin = new System.Windows.Forms.Padding(2);
            this.liceLV.Name = "liceLV";
            this.liceLV.Size = new System.Drawing.Size(428, 120);
            this.liceLV.TabIndex = 4;
            this.liceLV.UseCompatibleStateImageBehavior = false;
            this.liceLV.View = System.Windows.Forms.View.Details;
            // 
            // headerCompany
            // 
            this.headerCompany.Tag = "";
            this.headerCompany.Text = "";
            this.headerCompany.Width = 200;
            // 
            // headerCID
            // 
            this.headerCID.Tag = "";
            this.headerCID.Text = "";
            this.headerCID.Width = 200;
            // 
            // btnInstallLic
            // 
            this.btnInstallLic.Location = new System.Drawing.Point(12, 72);
            this.btnInstallLic.Name = "btnInstallLic";
            this.btnInstallLic.Size = new System.Drawing.Size(100, 23);
            this.btnInstallLic.TabIndex = 3;
            this.btnInstallLic.Tag = "LBL_Install";
            this.btnInstallLic.Text = "Install";
            this.btnInstallLic.UseVisualStyleBackColor = true;
            this.btnInstallLic.Click += new System.EventHandler(this.btnInstallLic_Click);
            // 
            // btnBrowseLic
            // 
            this.btnBrowseLic.Location = new System.Drawing.Point(252, 45);
            this.btnBrowseLic.Name = "btnBrowseLic";
            this.btnBrowseLic.Size = new System.Drawing.Size(75, 23);
            this.btnBrowseLic.TabIndex = 2;
            this.btnBrowseLic.Tag = "LBL_Browse";
            this.btnBrowseLic.Text = "Browse...";
            this.btnBrowseLic.UseVisualStyleBackColor = true;
            this.btnBrowseLic.Click += new System.EventHandler(this.btnBrowseLic_Click);
            // 
            // lbLicFile
            // 
            this.lbLicFile.AutoSize = true;
            this.lbLicFile.Location = new System.Drawing.Point(9, 30);
            this.lbLicFile.Name = "lbLicFile";
            this.lbLicFile.Size = new System.Drawing.Size(65, 13);
            this.lbLicFile.TabIndex = 1;
            this.lbLicFile.Tag = "LBL_LicenceFile";
            this.lbLicFile.Text = "Licence file";
            // 
            // tbLicPath
            // 
            this.tbLicPath.Location = new System.Drawing.Point(12, 46);
            this.tbLicPath.Name = "tbLicPath";
            this.tbLicPath.Size = new System.Drawing.Size(234, 20);
            this.tbLicPath.TabIndex = 0;
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.tabServiceController);
            this.tabControl.Controls.Add(this.tabLicImport);
            this.tabControl.Controls.Add(this.tabCertImport);
            this.tabControl.Location = new System.Drawing.Point(12, 44);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(460, 290);
            this.tabControl.TabIndex = 20;
            this.tabControl.Tag = "LBL_Licences";
            // 
            // tabServiceController
            // 
            this.tabServiceController.BackColor = System.Drawing.SystemColors.Control;
            this.tabServiceController.Controls.Add(this.groupBoxServiceController);
            this.tabServiceController.Location = new System.Drawing.Point(4, 22);
            this.tabServiceController.Name = "tabServiceController";
            this.tabServiceController.Padding = new System.Windows.Forms.Padding(3);
            this.tabServiceController.Size = new System.Drawing.Size(452, 264);
            this.tabServiceController.TabIndex = 0;
            this.tabServiceController.Tag = "LBL_ServiceController";
            this.tabServiceController.Text = "Service controller";
            // 
            // tabLicImport
            // 
            this.tabLicImport.BackColor = System.Drawing.SystemColors.Control;
            this.tabLicImport.Controls.Add(this.groupboxLicInstall);
            this.tabLicImport.Location = new System.Drawing.Point(4, 22);
            this.tabLicImport.Name = "tabLicImport";
            this.tabLicImport.Size = new System.Drawing.Size(452, 264);
            this.tabLicImport.TabIndex = 2;
            this.tabLicImport.Tag = "LBL_Licences";
            this.tabLicImport.Text = "Licences";
            // 
            // tabCertImport
            // 
            this.tabCertImport.BackColor = System.Drawing.SystemColors.Control;
            this.tabCertImport.Controls.Add(this.groupBoxCertInstall);
            this.tabCertImport.Location = new System.Drawing.Point(4, 22);
            this.tabCertImport.Name = "tabCertImport";
            this.tabCertImport.Padding = new System.Windows.Forms.Padding(3);
            this.tabCertImport.Size = new System.Drawing.Size(452, 264);
            this.tabCertImport.TabIndex = 1;
            this.tabCertImport.Tag = "LBL_Certificates";
            this.tabCertImport.Text = "Certificate";
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(12, 345);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(370, 23);
            this.progressBar.TabIndex = 22;
            this.progressBar.Visible = false;
            // 
            // MainUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(484, 380);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.lbLocalAPIStatus);
            this.Controls.Add(this.tabControl);
            this.Controls.Add(this.tbServiceStatus);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "MainUI";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Tag = "LBL_Configuration";
            this.Text = "Configuration";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.groupBoxCertInstall.ResumeLayout(false);
            this.groupBoxCertInstall.PerformLayout();
            this.groupBoxServiceController.ResumeLayout(false);
            this.groupboxLicInstall.ResumeLayout(false);
            this.groupboxLicInstall.PerformLayout();
            this.tabControl.ResumeLayout(false);
            this.tabServiceController.ResumeLayout(false);
            this.tabLicImport.ResumeLayout(false);
            this.tabCertImport.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
