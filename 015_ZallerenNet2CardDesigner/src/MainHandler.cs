/*
 * Acts as the hub that routes events between the designer's panels and its open cards. Each panel
 * is registered through a setter that also subscribes MainEvent_Handler to it. From then on, every
 * event a panel or card handler raises passes through one switch, which forwards it to other
 * panels, to the active card's handler, or to a local helper. The open cards are kept in a table
 * of card handlers keyed by card name, alongside the active card's name, a clipboard list shared
 * by every card, and the static Config and LiveData. All panels must be set before Initialise
 * runs. Exceptions in event handling and in initialisation are caught and logged rather than
 * passed to the caller.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing.Printing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using log4net;
using Zalleren.Net2.CardDesigner.Handlers;

namespace Zalleren.Net2.CardDesigner
{
    public partial class MainHandler
    {
        #region Events

        /// <summary>
        /// Handlers are added through SubscribeToCloseEvent; it is raised only on the office
        /// container's close path in MainEvent_Handler.
        /// </summary>
        private event EventHandler _exitEvent;

        #endregion

        #region Statics

        /// <summary>
        /// One logger for the declaring type, shared by every instance.
        /// </summary>
        private static readonly ILog _logger =
            LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion

        #region Private fields

        /// <summary>
        /// Each panel field is assigned by its matching setter, which also subscribes
        /// MainEvent_Handler to that panel's events.
        /// </summary>
        private IControlPanel _ribbonPanel;
        private IControlPanel _officeContainer;
        private IControlPanel _statusBar;
        private IControlPanel _toolbox;
        private IControlPanel _properties;
        private IControlPanel _pageControl;
        private IControlPanel _mainComponent;
        private IControlPanel _cardMenuBar;
        private IControlPanel _popup;

        /// <summary>
        /// Static, so the Config and LiveData properties can reach them without an instance; the
        /// constructor replaces both, and Config.Initialise can replace _config again.
        /// </summary>
        private static Config _config;
        private static LiveData _liveData;
        /// <summary>
        /// Maps card name to CardHandler; a card's key is expected to equal its document name,
        /// which HandleSave relies on when it re-keys a renamed card.
        /// </summary>
        private Hashtable _cardHandlers;
        /// <summary>
        /// Null while no card is active, which CardExists reports as false.
        /// </summary>
        private string _activeCardName;
        /// <summary>
        /// One list handed to every card's copy, cut and paste, so its Count also decides whether
        /// paste is enabled.
        /// </summary>
        private ArrayList _clipboard;

        #endregion

        #region Public methods

        public static Config Config
        {
            get { return _config; }
        }

        public static LiveData LiveData
        {
            get { return _liveData; }
        }

        /// <summary>
        /// Routes an event by its type and, for Close and RemoveFromRecentUsed, by its sender;
        /// events of other types fall through the switch and are ignored.
        /// </summary>
        private void MainEvent_Handler(object sender, MainEventArgs args)
        {
            try
            {
                switch (args.MainEvent)
                {
                    case MainEventType.ActivateCard:
                        // args.Data is a card name, or null to deactivate every card.
                        SetActiveCardHandler(args.Data);
                        break;
                    case MainEventType.AddedToMainPanel:
                        // args.Data must be a Hashtable of panel states without an EditPaste
                        // entry; EditPaste is added before the table reaches both the ribbon and
                        // the card menu bar.
                        AddMainPanelStatus(args.Data);
                        _ribbonPanel.MainCommand(this, args);
                        _cardMenuBar.MainCommand(this, args);
                        break;
                    case MainEventType.Closing:
                        // The current settings are written back as the window closes.
                        Config.Save(Config);
                        break;
                    case MainEventType.Close:
                        // The close request is relayed by sender: from the main component it is
                        // passed on to the page control, from the office container it asks the page
                        // control to close every card and exits the application only if the page
                        // control leaves args.Data false.
                        if (sender.Equals(_mainComponent))
                        {
                            _pageControl.MainCommand(this, args);
                        }
                        else if (sender.Equals(_officeContainer))
                        {
                            // Preset to false so the page control can veto the exit by setting it
                            // to true, for example when the user cancels a prompt to save; the
                            // value is read back after the call returns.
                            args.Data = false;
                            _pageControl.MainCommand(this, args);
                            if ((bool)args.Data)
                                break;

                            // The delegate is invoked directly, so it needs at least one
                            // subscriber from SubscribeToCloseEvent.
                            _exitEvent(this, new EventArgs());
                       }
                        break;
                    case MainEventType.ConsolePrint:
                        HandleConsolePrint(args.Data);
                        break;
                    case MainEventType.ElementSelected:
                        // Selection and size changes reach the page control only while an open
                        // card is active.
                        if(CardExists(_activeCardName))
                            _pageControl.MainCommand(this, args);
                        break;
                    case MainEventType.ElementSizeChanged:
                        if (CardExists(_activeCardName))
                            _pageControl.MainCommand(this, args);
                        break;
                    case MainEventType.MainCommand:
                        // Forwarded only to the popup.
                        _popup.MainCommand(this, args);
                        break;
                    case MainEventType.ItemSelection:
                        _popup.MainCommand(this, args);
                        _statusBar.MainCommand(this, args);
                        break;
                    case MainEventType.NewDocument:
                        // args.Data must be a TemplateType; it is cast in HandleNewDocument.
                        HandleNewDocument(args.Data);
                        break;
                    case MainEventType.OpenDocument:
                        HandleOpenDocument(args.Data);
                        break;
                    case MainEventType.ParentClose:
                        // The ribbon's close: the current card, as from the office menu.
                        _pageControl.MainCommand(this, new MainEventArgs(MainEventType.CLOSE_CURRENT_CARD));
                        break;
                    case MainEventType.ParentDisplayProximityGap:
                        // Every panel-item event, whatever its main type, is dispatched on
                        // args.PanelEvent in HandlePanelEvent.
                        HandlePanelEvent(args);
                        break;
                    case MainEventType.ParentDisplayGridX:
                        HandlePanelEvent(args);
                        break;
                    case MainEventType.ParentDisplayGridY:
                        HandlePanelEvent(args);
                        break;
                    case MainEventType.ParentProximityActive:
                        HandlePanelEvent(args);
                        break;
                    case MainEventType.ParentGridActive:
                        HandlePanelEvent(args);
                        break;
                    case MainEventType.ParentSnapActive:
                        HandlePanelEvent(args);
                        break;
                    case MainEventType.ParentShowSnapBorder:
                        HandlePanelEvent(args);
                        break;
                    case MainEventType.ParentShowSnapCentre:
                        HandlePanelEvent(args);
                        break;
                    case MainEventType.ParentShowSnapText:
                        HandlePanelEvent(args);
                        break;
                    case MainEventType.ParentRedo:
                        HandlePanelEvent(args);
                        break;
                    case MainEventType.ParentCopy:
                        HandlePanelEvent(args);
                        break;
                    case MainEventType.ParentCut:
                        HandlePanelEvent(args);
                        break;
                    case MainEventType.ParentPaste:
                        HandlePanelEvent(args);
                        break;
                    case MainEventType.ParentPrint:
                        // Print and save requests go through the page control, unlike
                        // PrintDocument below, which calls the card handler directly.
                        if (CardExists(_activeCardName))
                            _pageControl.MainCommand(this, args);
                        break;
                    case MainEventType.ParentSave:
                        if (CardExists(_activeCardName))
                            _pageControl.MainCommand(this, args);
                        break;
                    case MainEventType.ParentUndo:
                        HandlePanelEvent(args);
                        break;
                    case MainEventType.PrintDocument:
                        if (CardExists(_activeCardName))
                            GetActiveCardHandler().PrintDocument();
                        break;
                    case MainEventType.PrintPreviewDocument:
                        if (CardExists(_activeCardName))
                            GetActiveCardHandler().PrintPreviewDocument();
                        break;
                    case MainEventType.Redo:
                        HandlePanelEvent(args);
                        break;
                    case MainEventType.RemovedFromMainPanel:
                        ResetPanelStatus();
                        break;
                    case MainEventType.RemoveFromRecentUsed:
                        // A page control that has closed a card reports its name so its handler is
                        // disposed; the same request from the office container first asks the page
                        // control to close the current card.
                        if (sender.Equals(_pageControl))
                        {
                            RemoveCardHandler(args.Data.ToString());
                        }
                        else if (sender.Equals(_officeContainer))
                        {
                            _pageControl.MainCommand(this, new MainEventArgs(MainEventType.CLOSE_CURRENT_CARD));
                        }
                        break;
                    case MainEventType.ResetCurrentUserData:
                        if (CardExists(_activeCardName))
                        {
                            _pageControl.MainCommand(this, args);
                        }
                        break;
                    case MainEventType.Save:
                        // args.Data is a new name for the active card, or null to save under its
                        // current name.
                        HandleSave(args.Data);
                        break;
                    case MainEventType.SetZoomScale:
                        // args.Data must box a float, since unboxing with (float) fails for any
                        // other type; a scale of 1.5f goes to the card menu bar and the active
                        // card, then through SetZoomScaleConfig below.
                        _cardMenuBar.MainCommand(this, args);

                        if (GetActiveCardHandler() != null)
                        {
                            GetActiveCardHandler().SetZoomScale((float) args.Data);
                        }

                        // The configured scale follows, for the toolbox and the card's page.
                        MainEvent_Handler(sender, new MainEventArgs(MainEventType.SetZoomScaleConfig, args.Data));
                        break;
                    case MainEventType.SetZoomScaleConfig:
                        // Stored first, so panels that read Config.Scale see the new value.
                        Config.Scale = (float)args.Data;

                        _toolbox.MainCommand(this, args);
                        _properties.MainCommand(this, args);
                        _statusBar.MainCommand(this, args);
                        _popup.MainCommand(this, args);

                        if (GetActiveCardHandler() != null)
                        {
                            _pageControl.MainCommand(this, args);
                        }
                        break;
                    case MainEventType.UpdateMainPanel:
                        // The same table goes to both bars, so they show the same enabled states.
                        _ribbonPanel.MainCommand(this, args);
                        _cardMenuBar.MainCommand(this, args);
                        break;
                    // These two types share a branch; like the Parent* events they are routed on
                    // args.PanelEvent.
                    case MainEventType.ControlPanelButtonPressed:
                    case MainEventType.Undo:
                        HandlePanelEvent(args);
                        break;
                    case MainEventType.DescendSelected:
                        // Both selection moves are handled only by the properties panel.
                        _properties.MainCommand(this, args);
                        break;
                    case MainEventType.AscendSelected:
                        _properties.MainCommand(this, args);
                        break;
                }
            }
            catch (Exception exception)
            {
                // args is logged as the message, and the exception is not rethrown, so a failing
                // event never reaches the raising panel.
                _logger.Error(args, exception);
            }
        }

        private bool CardExists(string cardName)
        {
            // Hashtable.Contains throws on a null key, so a null name is answered false before the
            // lookup.
            if (cardName != null)
            {
                if(_cardHandlers.Contains(cardName))
                {
                    return true;
                }
            }

            return false;
        }

        private void RemoveCardHandler(string name)
        {
            if(CardExists(name))
            {
                (_cardHandlers[name] as CardHandler).Dispose();
                _cardHandlers.Remove(name);
            }
        }

        public void SubscribeToCloseEvent(EventHandler handler)
        {
            // There is no matching unsubscribe.
            _exitEvent += handler;
        }

        private void HandleConsolePrint(object data)
        {
            int templateId = 0;
            int userId = 0;

            // Expects "templateId:userId"; "12:7" gives template 12 and user 7. Missing parts or
            // non-numeric text throw, and the catch in MainEvent_Handler logs the error.
            string dataString = data.ToString();
            string[] strArr = dataString.Split(':');

            templateId = int.Parse(strArr[0].Trim());
            userId = int.Parse(strArr[1].Trim());

            // The full template list is read on every print request.
            DataTable dt = new DataAccess().GetTemplateList();

            // The template list is keyed on the name, so the id is looked up in its own column.
            DataRow row = dt.Rows.Cast<DataRow>().FirstOrDefault(r => Convert.ToInt32(r[DataAccess.CARD_TEMPLATE_ID_FIELD]) == templateId);
            if (row != null)
            {
                string name = row[DataAccess.NAME].ToString();

                // The card is opened only if not already open, then made the active card, which
                // PrintDocument below depends on.
                HandleOpenDocument(name);
                SetActiveCardHandler(name);

                // Live mode is switched on before the user lookup, so the printed card shows that
                // user's data.
                LiveData.LiveDataActive = true;

                // The user's data is refreshed only once GotoUserId has found the user; otherwise
                // the request ends with an exception.
                if (LiveData.GotoUserId(userId))
                {
                    LiveData.RefreshSingleUserData(userId);
                }
                else
                {
                    Console.WriteLine(Resources.ExecutingPrintUserId + userId + Resources.DatabaseLookupFailed);
                    // The message goes to the console first; the exception then leaves this method
                    // without printing.
                    throw new Exception(Resources.ExecutingPrintUserId + userId);
                }

                // Relies on the card having been made the active card above.
                GetActiveCardHandler().PrintDocument();
            }
            else
            {
                Console.WriteLine(Resources.ExecutingPrintTemplateId + templateId + Resources.DatabaseLookupFailed);
                throw new Exception(Resources.ExecutingPrintTemplateId + templateId);
            }
        }

        private void HandleNewDocument(object data)
        {
            // A value that is not a TemplateType throws InvalidCastException here.
            TemplateType templateType = (TemplateType)data;
            string name = templateType.Name;

            // A name that is already open is ignored: no second handler is made and the existing
            // card is not activated.
            if(!CardExists(name))
            {
                CardHandler cardHandler = new CardHandler(name);

                // Subscribed before the handler is added and loaded, so events it raises while
                // loading already reach MainEvent_Handler.
                cardHandler.SubscribeToMainEvent(MainEvent_Handler);
                _cardHandlers.Add(name, cardHandler);

                cardHandler.LoadNewData(templateType);
                // The page control receives the handler itself to show as a new page.
                _pageControl.MainCommand(this, new MainEventArgs(MainEventType.NewDocument, cardHandler));
            }
        }

        private void HandleSave(object data)
        {
            // Nothing happens, not even a rename, when no card is active.
            if (GetActiveCardHandler() != null)
            {
                if(data != null)
                {
                    CardHandler NewCard = GetActiveCardHandler();
                    // The handler comparison is by reference, so saving under the card's own name
                    // passes and simply re-keys it under the same name.
                    if (CardExists(data.ToString()) && _cardHandlers[data.ToString()] != NewCard)
                        throw new ArgumentException(data.ToString());

                    // Example: active "Staff" and data "Visitor" leaves the table keyed "Visitor",
                    // sets the active name to "Visitor", and saves that card below.
                    _activeCardName = data.ToString();
                    // The old key is taken from the document name, which must still match the key
                    // it was stored under.
                    _cardHandlers.Remove(NewCard.GetDocument().Name);

                    //Update and save after moving Key
                    NewCard.GetDocument().Name = data.ToString();
                    // A name already used by another open card is rejected above, before the old
                    // key is removed, so the renamed card stays in the table.
                    _cardHandlers.Add(data.ToString(), NewCard);

                    // The page control is told of the rename so it can relabel the page.
                    _pageControl.MainCommand(this, new MainEventArgs(MainEventType.RenameDocument, data));
                }

                // After a rename this finds the card again under its new key.
                if (CardExists(_activeCardName))
                    GetActiveCardHandler().SaveDocument();
            }
        }

        private void ResetPanelStatus()
        {
            // The disabled state is "False" for every button and an empty string for the grid
            // offset fields.
            Hashtable hashtable = new Hashtable();

            hashtable.Add(PanelItemType.EditCopy, false.ToString());
            hashtable.Add(PanelItemType.EditCut, false.ToString());
            hashtable.Add(PanelItemType.EditRedo, false.ToString());
            hashtable.Add(PanelItemType.EditUndo, false.ToString());
            hashtable.Add(PanelItemType.ConfigGridOffsetX, string.Empty);
            hashtable.Add(PanelItemType.ConfigGridOffsetY, string.Empty);
            hashtable.Add(PanelItemType.ConfigWorkedMmActive, false.ToString());
            hashtable.Add(PanelItemType.ConfigWorkedInchActive, false.ToString());
            hashtable.Add(PanelItemType.AlignXLeft, false.ToString());
            hashtable.Add(PanelItemType.AlignXCentre, false.ToString());
            hashtable.Add(PanelItemType.AlignXRight, false.ToString());
            hashtable.Add(PanelItemType.AlignYTop, false.ToString());
            hashtable.Add(PanelItemType.AlignYCentre, false.ToString());
            hashtable.Add(PanelItemType.AlignYBottom, false.ToString());
            hashtable.Add(PanelItemType.AlignSizeX, false.ToString());
            hashtable.Add(PanelItemType.AlignSizeY, false.ToString());
            hashtable.Add(PanelItemType.AlignSizeBoth, false.ToString());
            hashtable.Add(PanelItemType.AlignScreenCentreX, false.ToString());
            hashtable.Add(PanelItemType.BringForward, false.ToString());
            hashtable.Add(PanelItemType.BringToFront, false.ToString());
            hashtable.Add(PanelItemType.SendBackward, false.ToString());
            hashtable.Add(PanelItemType.SendToBack, false.ToString());
            hashtable.Add(PanelItemType.DocumentClose, false.ToString());
            hashtable.Add(PanelItemType.DocumentSave, false.ToString());
            hashtable.Add(PanelItemType.DocumentPrint, false.ToString());
            // EditPaste is added by AddMainPanelStatus, so paste can remain enabled while the
            // clipboard holds items.
            AddMainPanelStatus(hashtable);

            // One args object, carrying one table, goes to both bars.
            MainEventArgs mainArgs = new MainEventArgs(MainEventType.UpdateMainPanel, hashtable);
            _ribbonPanel.MainCommand(this, mainArgs);
            _cardMenuBar.MainCommand(this, mainArgs);
        }

        /// <summary>
        /// Sets EditPaste to "True" or "False" from whether the clipboard holds items. The data
        /// must be a Hashtable without an EditPaste key, because Hashtable.Add throws on a
        /// duplicate key.
        /// </summary>
        private void AddMainPanelStatus(object data)
        {
            (data as Hashtable).Add(PanelItemType.EditPaste, (_clipboard.Count > 0).ToString());
        }

        /// <summary>
        /// A null value means no card is active: selections are cleared, the active name is cleared
        /// and the panels return to their disabled state.
        /// </summary>
        private void SetActiveCardHandler(object data)
        {
            // Deactivation clears the panels before the active name is cleared, and
            // ResetPanelStatus does not depend on that name.
            if (data == null)
            {
                _properties.MainCommand(this,
                        new MainEventArgs(MainEventType.UnselectItem, null));
                _popup.MainCommand(this,
                    new MainEventArgs(MainEventType.UnselectItem, null));
                ResetPanelStatus();
                _activeCardName = null;

                return;
            }

            string cardName = data.ToString();

            // Activating the card that is already active does nothing, so its current selection is
            // kept.
            if (cardName != _activeCardName)
            {
                _activeCardName = cardName;

                _properties.MainCommand(this,
                        new MainEventArgs(MainEventType.UnselectItem, null));
                _popup.MainCommand(this,
                    new MainEventArgs(MainEventType.UnselectItem, null));

                // The name must already be a key in _cardHandlers; the name is stored first, so
                // GetActiveCardHandler below finds the same card.
                Hashtable panelStatus = ((CardHandler)_cardHandlers[_activeCardName]).GetPanelStatus();

                _ribbonPanel.MainCommand(this,
                        new MainEventArgs(MainEventType.UpdateMainPanel, panelStatus));
                // The status bar takes its zoom from the newly active card.
                _statusBar.MainCommand(this,
                    new MainEventArgs(MainEventType.SetZoomScale, GetActiveCardHandler().GetZoomScale()));
            }
        }

        /// <summary>
        /// Returns null when no card is active or the active name is no longer in the table.
        /// </summary>
        private CardHandler GetActiveCardHandler()
        {
            CardHandler cardHandler = null;

            if(CardExists(_activeCardName))
            {
                cardHandler = (CardHandler)_cardHandlers[_activeCardName];
            }

            return cardHandler;
        }

        private void HandleOpenDocument(object data)
        {
            // data is turned into a name with ToString, so any object works as long as its text is
            // the card name.
            string name = data.ToString();

            if(!CardExists(name))
            {
                CardHandler cardHandler = new CardHandler(name);

                // Here the handler is added before it subscribes, and the document is loaded last.
                _cardHandlers.Add(name, cardHandler);

                cardHandler.SubscribeToMainEvent(MainEvent_Handler);
                // The document is read from the database under the card name before the page
                // control is told of it.
                cardHandler.LoadDocumentFromDB();
                _pageControl.MainCommand(this, new MainEventArgs(MainEventType.NewDocument, cardHandler));
            }
        }

        #endregion


        /// <summary>
        /// Each instance replaces the static Config and LiveData; the panels stay null until their
        /// setters are called.
        /// </summary>
        public MainHandler()
        {
            _cardHandlers = new Hashtable();
            _config = new Config();
            _liveData = new LiveData();
            _clipboard = new ArrayList();
            _activeCardName = null;
        }

        /// <summary>
        /// For ActiveUnitTypeChanged, every open card converts between the unit type carried by the
        /// event and Config.ActiveUnitType. Then, whatever the event type, the ribbon is sent the
        /// current snap, grid and proximity settings as strings.
        /// </summary>
        protected virtual void ConfigDataChanged_Handler(object sender, MainEventArgs e)
        {
            if (e.MainEvent == MainEventType.ActiveUnitTypeChanged)
            {
                foreach (CardHandler cardHandler in _cardHandlers.Values)
                {
                    cardHandler.UpdateUnitType((Config.UnitType)e.Data, Config.ActiveUnitType);
                }
            }

            Hashtable hashtable = new Hashtable();

            hashtable.Add(PanelItemType.ConfigShowSnapBorder, Config.ShowSnapBorder.ToString());
            hashtable.Add(PanelItemType.ConfigShowSnapCentre, Config.ShowSnapCentre.ToString());
            hashtable.Add(PanelItemType.ConfigShowSnapText, Config.ShowSnapText.ToString());
            hashtable.Add(PanelItemType.ConfigSnapActive, Config.SnapLinesActive.ToString());
            hashtable.Add(PanelItemType.ConfigGridActive, Config.GridLinesActive.ToString());
            hashtable.Add(PanelItemType.ConfigGridSpacingY, Config.DisplayGridY.ToString());
            hashtable.Add(PanelItemType.ConfigGridSpacingX, Config.DisplayGridX.ToString());
            hashtable.Add(PanelItemType.ConfigProximityActive, Config.ProximityActive.ToString());
            hashtable.Add(PanelItemType.ConfigProximityGap, Config.DisplayProximityGap.ToString());

            // Only the ribbon receives these settings; the card menu bar does not.
            _ribbonPanel.MainCommand(this, new MainEventArgs(MainEventType.UpdateMainPanel, hashtable));
        }

        /// <summary>
        /// The order matters: the database files are synchronised first, the config subscription is
        /// made after Config.Initialise so the loaded values reach ConfigDataChanged_Handler, and
        /// live data is initialised last with live mode off. Any failure is logged as fatal and the
        /// remaining steps are skipped.
        /// </summary>
        public void Initialise()
        {
            try
            {
                FileInterface.UploadDBFilesIfRequired();
                FileInterface.DownloadDBFilesIfRequired();

                // The main component, status bar and toolbox must already be set, or this throws
                // and the catch below skips the remaining steps.
                _mainComponent.MainCommand(this, new MainEventArgs(MainEventType.Initialise));
                _statusBar.MainCommand(this, new MainEventArgs(MainEventType.Initialise));
                _toolbox.MainCommand(this, new MainEventArgs(MainEventType.Initialise));

                // The converters are prepared before any card is opened.
                FontNameFieldConverter.Initialise();
                SizeFieldConverter.Initialise();
                EnumFieldConverter.Initialise();

                Config.Initialise(ref _config);
                // Subscribed on the loaded instance: the one replaced above keeps no subscriber.
                _config.SubscribeToConfigData(ConfigDataChanged_Handler);

                _liveData.SubscribeToLiveData(LiveDataChanged_Handler);
                // Live mode starts off; HandleConsolePrint turns it on for a print.
                _liveData.LiveDataActive = false;

                // Panels start with the no-card state.
                ResetPanelStatus();
                SetupPrinter();

                _liveData.Initialise();
            }
            catch(Exception ex)
            {
                // Failure is logged, not rethrown, so the caller continues with a partly
                // initialised handler.
                _logger.Fatal(Resources.FatalZallerenInitialisationFailed, ex);
            }
        }

        /// <summary>
        /// Keeps Config.ActivePrinter if it matches an installed printer name exactly, and
        /// otherwise replaces it with the system default printer.
        /// </summary>
        private void SetupPrinter()
        {
            bool printerFound = false;

            foreach (string printerName in PrinterSettings.InstalledPrinters)
            {
                // String.Equals is case-sensitive, so a printer name that differs only in case is
                // treated as not found.
                if (printerName.Equals(Config.ActivePrinter))
                {
                    printerFound = true;
                    break;
                }
            }

            if (!printerFound)
            {
                // A new PrintDocument uses the default printer, whose name becomes the configured
                // printer.
                PrintDocument printDocument = new PrintDocument();
                Config.ActivePrinter = printDocument.PrinterSettings.PrinterName;
            }
        }

        /// <summary>
        /// Layout, order, move, delete, lock, undo and redo items go to the active card with their
        /// own data. Copy, cut and paste go with the shared clipboard. Other panel items, and any
        /// item while no card is active, are ignored.
        /// </summary>
        private void HandlePanelEvent(MainEventArgs args)
        {
            switch (args.PanelEvent)
            {
                case PanelItemType.AlignDistributeSpread:
                case PanelItemType.AlignDistributeSpace:
                case PanelItemType.AlignDistributeDiameterX:
                case PanelItemType.AlignDistributeDiameterY:
                case PanelItemType.AlignXLeft:
                case PanelItemType.AlignXCentre:
                case PanelItemType.AlignXRight:
                case PanelItemType.AlignScreenCentreX:
                case PanelItemType.AlignScreenCentreY:
                case PanelItemType.AlignSizeX:
                case PanelItemType.AlignSizeY:
                case PanelItemType.AlignSizeBoth:
                case PanelItemType.AlignYTop:
                case PanelItemType.AlignYCentre:
                case PanelItemType.AlignYBottom:
                case PanelItemType.BringForward:
                case PanelItemType.BringToFront:
                case PanelItemType.SendBackward:
                case PanelItemType.SendToBack:
                case PanelItemType.MoveElementDown:
                case PanelItemType.MoveElementLeft:
                case PanelItemType.MoveElementRight:
                case PanelItemType.MoveElementUp:
                case PanelItemType.Delete:
                case PanelItemType.Locked:
                case PanelItemType.EditRedo:
                case PanelItemType.EditUndo:
                    if (CardExists(_activeCardName))
                    {
                        GetActiveCardHandler().PanelEventHandler(args.PanelEvent, args.Data);
                    }
                    break;
                case PanelItemType.EditCopy:
                case PanelItemType.EditCut:
                case PanelItemType.EditPaste:
                    if (CardExists(_activeCardName))
                    {
                        // Replacing args.Data gives every card the same list, so items copied in
                        // one card can be pasted into another.
                        args.Data = _clipboard; 
                        GetActiveCardHandler().PanelEventHandler(args.PanelEvent, args.Data);
                    }
                    break;
            }
        }

        /// <summary>
        /// Each setter stores the panel and subscribes MainEvent_Handler; calling a setter twice
        /// subscribes to the new panel without unsubscribing from the old one.
        /// </summary>
        public void SetMainControl(IControlPanel mainControl)
        {
            _mainComponent = mainControl;
            _mainComponent.SubscribeToMainEvent(MainEvent_Handler);
        }

        public void SetRibbonPanel(IControlPanel ribbonPanel)
        {
            _ribbonPanel = ribbonPanel;
            _ribbonPanel.SubscribeToMainEvent(MainEvent_Handler);
        }

        public void SetOfficeContainer(IControlPanel officeContainer)
        {
            _officeContainer = officeContainer;
            _officeContainer.SubscribeToMainEvent(MainEvent_Handler);
        }

        public void SetStatusBar(IControlPanel statusBar)
        {
            _statusBar = statusBar;
            _statusBar.SubscribeToMainEvent(MainEvent_Handler);
        }

        public void SetToolbox(IControlPanel toolbox)
        {
            _toolbox = toolbox;
            _toolbox.SubscribeToMainEvent(MainEvent_Handler);
        }

        public void SetPopup(IControlPanel popup)
        {
            _popup = popup;
            _popup.SubscribeToMainEvent(MainEvent_Handler);
        }

        public void SetProperties(IControlPanel properties)
        {
            _properties = properties;
            _properties.SubscribeToMainEvent(MainEvent_Handler);
        }

        public void SetPageControl(IControlPanel pageControl)
        {
            _pageControl = pageControl;
            _pageControl.SubscribeToMainEvent(MainEvent_Handler);
        }
        /// <summary>
        /// Like the other setters, this must run before Initialise or ResetPanelStatus uses the
        /// card menu bar.
        /// </summary>
        public void SetCardMenuBar(IControlPanel cardMenuBar)
        {
            _cardMenuBar = cardMenuBar;
            _cardMenuBar.SubscribeToMainEvent(MainEvent_Handler);
        }
    }
}
