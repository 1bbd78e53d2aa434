/*
 * Hosts the card designer in a ribbon form. On load it picks a server host, where a client with no
 * session token is offered a chooser dialog. It then connects, checks the licence, logs the user
 * in, initialises data access and registers one section tab, whose component is built the first
 * time its ribbon tab is selected. Selecting a ribbon tab shows the hidden tab page of the same
 * name and swaps in that component's ribbon panel, status bar and start-button menu. Any loaded
 * component can veto closing. An idle timer exits the process once no activity has been recorded
 * for the configured number of minutes.
 */
using DevComponents.DotNetBar;
using log4net;
using Zalleren.ApplicationShared;
using Zalleren.Login;
using Zalleren.Net2.CardDesigner;
using Zalleren.Net2.CardDesigner.Properties;
using Zalleren.Net2.Utils;
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using Message = System.Windows.Forms.Message;
using BaseItem = DevComponents.DotNetBar.BaseItem;

namespace Zalleren.Framework
{
  public partial class ZallerenMain : Office2007RibbonForm
  {
    private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    /// <summary>
    /// Holds each IMainComponent created by LoadComponent, in creation order, so FormClosing can
    /// ask each one whether to stay open.
    /// </summary>
    private ArrayList mAppComponents;
    /// <summary>
    /// Set when the start button's popup first opens; until then timer_Tick keeps re-showing the
    /// hint tooltip.
    /// </summary>
    private bool _hasOpenedOfficeButton;
    private string[] _args;
    /// <summary>
    /// Name given to a created component inside its tab page; the tab-change handler looks up this
    /// name to tell whether the component already exists.
    /// </summary>
    private const string MAIN_CONTROL = "MAIN_CONTROL";
    /// <summary>
    /// Prefix joined with the ribbon tab name to key each component's ribbon panel, so the panel is
    /// added only once per tab.
    /// </summary>
    private const string RIBBON_PANEL_NAME = "RIBBON_PANEL";
    /// <summary>
    /// Name of the status bar currently on the form, used to find and remove it before the next one
    /// is added.
    /// </summary>
    private const string STATUS_BAR_NAME = "STATUS_BAR";
    private const string applicationName = "ZALLEREN.NET2.CARDDESIGNER";
    private ServerConnection serverConnection;
    private ServerConfig _serverConfig;
    private int userID;
    private string username;
    private int level;
    private RibbonControl ribbonFramework;
    private Office2007StartButton officeStartButton;
    private ItemContainer itemContainer1;
    private QatCustomizeItem qatCustomizeItem1;
    private TabItem tabItem1;
    private DevComponents.DotNetBar.TabControl tabComponents;
    private TabControlPanel tabControlPanel1;
    private TabItem tabItem2;
    private SuperTooltip superTooltip;
    private System.Windows.Forms.Timer timer;
    private System.Windows.Forms.Timer tmrUserLastActive;
    /// <summary>
    /// Minutes of inactivity allowed before exit, read from the Settings table during load; zero or
    /// less leaves the idle timer off.
    /// </summary>
    private int AutoLogOutInterval { get; set; }

    public ZallerenMain(string[] args)
    {
      this.mAppComponents = new ArrayList();
      this.serverConnection = new ServerConnection();
      // The handler is static and writes a shared static timestamp, so activity tracking does not
      // depend on this form instance.
      GlobalMouseHandler.MouseMovedEvent += new EventHandler<MouseEventArgs>(ZallerenMain.GlobalMouseHandler_MouseMovedEvent);
      this.InitializeComponent();
      this._args = args;
      this._hasOpenedOfficeButton = false;
      this.Text = Language.GetText(1);
      this.Icon = Icon.ExtractAssociatedIcon(Assembly.GetEntryAssembly().Location);
      Application.AddMessageFilter(new GlobalMouseHandler());
    }

    private void ZallerenMain_Load(object sender, EventArgs e)
    {
      string hostName = Net2Settings.HostName;
      // Only a client with no session token gets the chooser; if nothing is chosen, the stored
      // host name is kept.
      if (Net2Settings.Client && Program.ClientSessionToken == null)
      {
        string chosenHost = ZallerenMain.ChooseAndSetHost();
        if (chosenHost.Length > 0)
          hostName = chosenHost;
      }
      ZallerenMain._logger.Info("****************************************");
      ZallerenMain._logger.Info("Card Designer starting");
      ZallerenMain._logger.Info("****************************************");
      SplashScreen splashScreen = new SplashScreen()
      {
        TopMost = false
      };
      splashScreen.Show();
      ZallerenMain._logger.Info(string.Format("Connecting to server {0}", hostName));
      try
      {
        this._serverConfig = this.serverConnection.Connect(hostName, applicationName);
        // An unlicensed server shows a message and ends the process before any login is attempted.
        if (!this._serverConfig.IsLicenced || !this._serverConfig.IsLicenced)
        {
          int num = (int) MessageBox.Show(Language.GetText(34));
          Environment.Exit(0);
        }
      }
      catch (Exception)
      {
        // A connection failure ends the process, so the form never opens without a server.
        MessageBox.Show("Unable to connect to the server.");
        Environment.Exit(0);
      }
      // Covers a Connect that returned without throwing but left no connection; this line is
      // outside both try blocks, so the exception leaves the Load handler.
      if (!this.serverConnection.IsConnected)
        throw new Exception("Unable to connect to the server.");
      // Lets the splash screen paint before the login dialog blocks the thread.
      Application.DoEvents();
      try
      {
        ZallerenMain._logger.Info("Logging in");
        // The splash is lowered so the login dialog is not hidden behind it, then raised again
        // after login.
        splashScreen.TopMost = false;
        if (!new Logon(this.serverConnection, false).AttemptLogin(out this.userID, out this.username, out this.level, applicationName, Program.ClientSessionToken))
          throw new Exception("Login failed");
        string connectionString = this.serverConnection.SQLConnectionString;
        splashScreen.TopMost = true;
        Application.DoEvents();
        ZallerenMain._logger.Info("Initialising data access");
        // On failure the splash is hidden and disposed here before throwing; the general catch
        // below then disposes it again and exits.
        if (!DataAccess.Initialise(connectionString))
        {
          splashScreen.Hide();
          splashScreen.Dispose();
          throw new Exception(Language.GetText(33));
        }
        DataAccess.CheckConnectionString(ref connectionString);
        ZallerenMain._logger.Info("Data access initialised");
        ZallerenMain._logger.Info(string.Format("User level: {0}", this.level));
        ZallerenMain._logger.Info(string.Format("User ID: {0}", this.userID));
        ZallerenMain._logger.Info(string.Format("User name: {0}", this.username));
        // 28 is both the text id of the tab title and the component id that CreateComponent
        // recognises; it is stored in the ribbon tab's Tag.
        this.LoadSectionTab(28);
        if (this.ribbonFramework.SelectedRibbonTabItem == null)
          this.ribbonFramework.SelectFirstVisibleRibbonTab();
        this.Width = 710;
        this.Height = 387;
        splashScreen.Hide();
        splashScreen.Dispose();
        // A missing Settings row gives -1, which keeps auto-logout off.
        this.AutoLogOutInterval = ZallerenMain.GetAutologOutInterval(this.serverConnection.SQLConnectionString);
        if (this.AutoLogOutInterval > 0)
        {
          // Resetting the timestamp starts the idle count from the end of startup.
          GlobalKeyboardHandler.UserLastActive = DateTime.Now;
          this.tmrUserLastActive.Enabled = true;
        }
        SuperTooltipInfo tooltipInfo = new SuperTooltipInfo(Language.GetText(35), (string) null, Language.GetText(36), (Image) null, (Image) null, eTooltipColor.Lemon);
        this.officeStartButton.Image = Resources.CardDesigner;
        this.superTooltip.SetSuperTooltip((IComponent) this.officeStartButton, tooltipInfo);
        // The tooltip is re-shown every 2 seconds until the start button's popup has been opened
        // once.
        this.timer.Interval = 2000;
        this.timer.Start();
      }
      catch (UnauthorizedAccessException)
      {
        MessageBox.Show(Language.GetText(47));
        Environment.Exit(0);
      }
      catch (Exception ex)
      {
        // Any other startup failure disposes the splash, logs a fatal entry and exits with code 0.
        splashScreen.Dispose();
        ZallerenMain._logger.Fatal("Unable to start the application", ex);
        Environment.Exit(0);
      }
    }

    /// <summary>
    /// Shows the server chooser modally. On OK with a non-empty name it saves that name to
    /// Net2Settings.HostName and returns it; otherwise it returns an empty string. On both paths
    /// the chooser's connections are closed and the dialog is disposed.
    /// </summary>
    private static string ChooseAndSetHost()
    {
      string serverName;
      ServerChooser serverChooser = new ServerChooser()
      {
        StartPosition = FormStartPosition.CenterScreen
      };
      if (serverChooser.ShowDialog() == DialogResult.OK && serverChooser.ServerName.Length > 0)
      {
        serverName = serverChooser.ServerName;
        Net2Settings.HostName = serverName;
      }
      else
        serverName = "";
      serverChooser.CloseConnections();
      serverChooser.Dispose();
      return serverName;
    }

    /// <summary>
    /// Creates a ribbon tab and a hidden tab page, both named by the language text for ID. The
    /// tab-change handler needs the two names to match to find the page, and it reads the Tag to
    /// pick the component. No component is created here.
    /// </summary>
    private void LoadSectionTab(int ID)
    {
      string tabName = Language.GetText(ID);
      this.ribbonFramework.CreateRibbonTab(Language.GetText(ID), tabName).Tag = ID;
      TabItem tabItem = new TabItem();
      tabItem.Name = tabName;
      TabControlPanel tabControlPanel = new TabControlPanel();
      tabControlPanel.Dock = DockStyle.Fill;
      this.tabComponents.Controls.Add(tabControlPanel);
      tabItem.AttachedControl = tabControlPanel;
      this.tabComponents.Tabs.Add(tabItem);
    }

    /// <summary>
    /// On each ribbon tab change it finds the same-named tab page and builds its component on the
    /// first visit. It adds the component's ribbon panel once, then replaces the status bar and the
    /// start-button items with the component's own. Exceptions are logged as fatal and swallowed,
    /// so the form stays up.
    /// </summary>
    private void ribbonFramework_SelectedRibbonTabChanged(
      object sender,
      EventArgs e)
    {
      try
      {
        RibbonTabItem selectedRibbonTabItem = ((RibbonControl) sender).SelectedRibbonTabItem;
        this.tabComponents.SelectedTab = this.tabComponents.Tabs[selectedRibbonTabItem.Name];
        Control main = this.tabComponents.SelectedTab.AttachedControl.Controls[MAIN_CONTROL];
        if (main == null)
          main = this.LoadComponent(selectedRibbonTabItem, this.tabComponents.SelectedTab);
        IMainComponent mainComponent = main as IMainComponent;
        // Layout is suspended while the panel, status bar and menu are swapped, then resumed
        // without forcing an immediate layout pass.
        this.SuspendLayout();
        if (this.ribbonFramework.Controls[RIBBON_PANEL_NAME + selectedRibbonTabItem.Name] == null)
        {
          RibbonPanel ribbonPanel = mainComponent.GetRibbonPanel() as RibbonPanel;
          ribbonPanel.Name = RIBBON_PANEL_NAME + selectedRibbonTabItem.Name;
          this.ribbonFramework.Controls.Add(ribbonPanel);
          selectedRibbonTabItem.Panel = ribbonPanel;
        }
        // Only one status bar is kept: the previous one is removed before the new one is added.
        if (this.Controls[STATUS_BAR_NAME] != null)
          this.Controls.Remove(this.Controls[STATUS_BAR_NAME]);
        Bar statusBar = mainComponent.GetStatusBar() as Bar;
        statusBar.Name = STATUS_BAR_NAME;
        this.Controls.Add(statusBar);
        ItemContainer officeControl = mainComponent.GetOfficeControl() as ItemContainer;
        // Clearing first leaves only the current component's office control in the start-button
        // menu.
        this.officeStartButton.SubItems.Clear();
        this.officeStartButton.SubItems.Add((BaseItem) officeControl);
        this.ResumeLayout(false);
      }
      catch (Exception ex)
      {
        ZallerenMain._logger.Fatal(ex);
      }
    }

    /// <summary>
    /// Creates the component for the tab's Tag id and docks it into the tab page under MAIN_CONTROL
    /// so later selections find it. It wires the component's close event to process exit and
    /// records the component for close checks. When CreateComponent returns null, the page stays
    /// empty and null is returned.
    /// </summary>
    private Control LoadComponent(RibbonTabItem ribbonTabItem, TabItem tabComponent)
    {
      Control control = this.CreateComponent((int) ribbonTabItem.Tag);
      if (control != null)
      {
        control.Dock = DockStyle.Fill;
        control.Name = MAIN_CONTROL;
        (tabComponent.AttachedControl as Panel).Controls.Add(control);
        IMainComponent mainComponent = control as IMainComponent;
        mainComponent.SubscribeToCloseEvent(new EventHandler(this.CloseApplication_Handler));
        this.mAppComponents.Add(mainComponent);
      }
      return control;
    }

    /// <summary>
    /// Only id 28 maps to a control, which gets the SQL connection string and the command-line
    /// arguments. An unknown id, or a constructor exception logged with the id's language text,
    /// yields null.
    /// </summary>
    private Control CreateComponent(int componentId)
    {
      Control control = null;
      try
      {
        switch (componentId)
        {
          case 28:
            control = new MainComponentObject(this.serverConnection.SQLConnectionString, this._args);
            break;
        }
      }
      catch (Exception ex)
      {
        string message = string.Format(CultureInfo.InvariantCulture, "Unable to create component {0}", Language.GetText(componentId));
        ZallerenMain._logger.Error(message, ex);
      }
      return control;
    }

    /// <summary>
    /// A component's close request ends the process with exit code 0.
    /// </summary>
    private void CloseApplication_Handler(object sender, EventArgs args) => Environment.Exit(0);

    /// <summary>
    /// Asks each loaded component in order; the first that returns true cancels the close, and
    /// later ones are not asked. With no components loaded, the close goes ahead. If a component
    /// throws, the error is logged and e.Cancel is left unchanged.
    /// </summary>
    private void ZallerenMain_FormClosing(object sender, FormClosingEventArgs e)
    {
      bool keepOpen = false;
      try
      {
        for (int index = 0; index < this.mAppComponents.Count; ++index)
        {
          keepOpen = (this.mAppComponents[index] as IMainComponent).ClosingApplication();
          if (keepOpen)
            break;
        }
        e.Cancel = keepOpen;
      }
      catch (Exception ex)
      {
        ZallerenMain._logger.Error(ex);
      }
    }

    /// <summary>
    /// Point is the form's location plus half the button's width and its full height; for example,
    /// a form at (100,50) with a 40x30 button gives (120,80).
    /// </summary>
    private void timer_Tick(object sender, EventArgs e)
    {
      if (!this._hasOpenedOfficeButton)
        this.superTooltip.ShowTooltip((object) this.officeStartButton, new Point(this.Location.X + ((BaseItem) this.officeStartButton).Size.Width / 2, this.Location.Y + ((BaseItem) this.officeStartButton).Size.Height));
      else
        this.timer.Stop();
    }

    private void officeStartButton_PopupOpen(object sender, PopupOpenEventArgs e)
    {
      this._hasOpenedOfficeButton = true;
    }

    private void tmrUserLastActive_Tick(object sender, EventArgs e)
    {
      // For example, with an interval of 15 and last activity 16 minutes ago, 16 is not below 15,
      // so the application exits.
      TimeSpan timeSpan = DateTime.Now - GlobalKeyboardHandler.UserLastActive;
      if (timeSpan.TotalMinutes < this.AutoLogOutInterval)
        return;
      ZallerenMain._logger.InfoFormat("User inactive for {0} minutes, closing the application", this.AutoLogOutInterval);
      Environment.Exit(0);
    }

    private static int GetAutologOutInterval(string connectionString)
    {
      // Only the first row of Settings is read.
      DataTable table = DataProvider.GetDataSet("SELECT AutoLogOutInterval FROM Settings", connectionString).Tables[0];
      if (table.Rows.Count > 0)
        return table.Rows[0].Field<int>("AutoLogOutInterval");
      return -1;
    }

    /// <summary>
    /// The empty catch keeps a failing timestamp update from escaping the mouse event.
    /// </summary>
    private static void GlobalMouseHandler_MouseMovedEvent(object sender, MouseEventArgs e)
    {
      try
      {
        GlobalKeyboardHandler.UserLastActive = DateTime.Now;
      }
      catch
      {
      }
    }

    /// <summary>
    /// Each previewed key refreshes the shared activity timestamp, then normal processing runs with
    /// its result unchanged.
    /// </summary>
    protected override bool ProcessKeyPreview(ref Message msg)
    {
      try
      {
        GlobalKeyboardHandler.UserLastActive = DateTime.Now;
      }
      catch
      {
      }
      return base.ProcessKeyPreview(ref msg);
    }
  }
}
