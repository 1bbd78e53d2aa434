using System;
using System.Reflection;
using System.Windows.Forms;
using log4net;

namespace Zalleren.Net2.CardDesigner
{
    /// <summary>
    /// The card designer as one component for the framework window: it creates the panels
    /// (toolbox, pages, card menu bar, properties popup, status bar, office menu and ribbon panel)
    /// and the MainHandler that joins them, hands them to it before Initialise, and lays out the
    /// toolbox beside the pages. The status bar, office menu and ribbon panel are placed by the
    /// host through IMainComponent.
    /// </summary>
    public class MainComponentObject : UserControl, IMainComponent, IControlPanel
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private event MainEventHandler _mainEvent;

        private readonly MainHandler _mainHandler;
        private readonly ToolboxObject _toolbox;
        private readonly PageControlObject _pageControl;
        private readonly CardMenuBar _cardMenuBar;
        private readonly PropertiesPopup _propertiesPopup;
        private readonly StatusBarObject _statusBar;
        private readonly OfficeControlObject _officeControl;
        private readonly RibbonPanelObject _ribbonPanel;

        /// <summary>
        /// The connection string is the one the host logged in with; data access is set up with it
        /// first. Each "templateId:userId" among the host's command-line arguments prints that
        /// template for that user once the designer is initialised.
        /// </summary>
        public MainComponentObject(string connectionString, string[] args = null)
        {
            if (!DataAccess.Initialise(connectionString))
                _logger.Error("Data access could not open its connection");

            _toolbox = new ToolboxObject { Dock = DockStyle.Left };
            _pageControl = new PageControlObject { Dock = DockStyle.Fill };
            _cardMenuBar = new CardMenuBar();
            _pageControl.AssignCardMenuBar(_cardMenuBar);
            _propertiesPopup = new PropertiesPopup(this);
            _statusBar = new StatusBarObject();
            _officeControl = new OfficeControlObject(this);
            _ribbonPanel = new RibbonPanelObject();

            Controls.Add(_pageControl);
            Controls.Add(_toolbox);
            Controls.Add(_cardMenuBar);

            _mainHandler = new MainHandler();
            _mainHandler.SetMainControl(this);
            _mainHandler.SetRibbonPanel(_ribbonPanel);
            _mainHandler.SetOfficeContainer(_officeControl);
            _mainHandler.SetStatusBar(_statusBar);
            _mainHandler.SetToolbox(_toolbox);
            // The popup is also the properties panel: it raises nothing, so its one subscription
            // for each role adds no second delivery.
            _mainHandler.SetPopup(_propertiesPopup);
            _mainHandler.SetProperties(_propertiesPopup);
            _mainHandler.SetPageControl(_pageControl);
            _mainHandler.SetCardMenuBar(_cardMenuBar);
            _mainHandler.Initialise();

            foreach (string arg in args ?? new string[0])
            {
                if (arg.Contains(":"))
                    _mainEvent?.Invoke(this, new MainEventArgs(MainEventType.ConsolePrint, arg));
            }
        }

        public object GetRibbonPanel()
        {
            return _ribbonPanel;
        }

        public object GetStatusBar()
        {
            return _statusBar.GetControl();
        }

        public object GetOfficeControl()
        {
            return _officeControl.GetControl();
        }

        public void SubscribeToCloseEvent(EventHandler handler)
        {
            _mainHandler.SubscribeToCloseEvent(handler);
        }

        /// <summary>
        /// Each open card is closed in turn (asking to save changes); a cancelled prompt keeps the
        /// application open. The configuration is saved through the Closing event.
        /// </summary>
        public bool ClosingApplication()
        {
            var args = new MainEventArgs(MainEventType.CLOSE_APPLICATION, false);
            _pageControl.HandleCloseApplication(args);
            bool keepOpen = (bool)args.Data;
            if (!keepOpen)
                _mainEvent?.Invoke(this, new MainEventArgs(MainEventType.Closing));
            return keepOpen;
        }

        void IControlPanel.SubscribeToMainEvent(MainEventHandler handler)
        {
            _mainEvent += handler;
        }

        void IControlPanel.MainCommand(object sender, MainEventArgs args)
        {
        }
    }
}
