/*
 * Builds a right-click menu of card-designer commands and links it to the application's main event
 * channel in both directions. The commands are cut, copy, paste, delete, a lock toggle, a layer
 * submenu and properties. Each click raises the subscribed MainEventHandler, tagged with the
 * matching PanelItemType. MainCommand takes PanelItemStatusChanged messages carrying a Hashtable
 * of PanelItemType to flag, and uses them to enable buttons or change the lock caption. A handler
 * must be subscribed through SubscribeToMainEvent before any button is clicked, because the click
 * handlers invoke _mainEvent directly.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using DevComponents.DotNetBar;
using Zalleren.ApplicationShared;
using Zalleren.Net2.CardDesigner.Properties;

namespace Zalleren.Net2.CardDesigner;

/// <summary>
/// All commands hang under one root item, which GetBaseItem returns; Items holds only that root.
/// </summary>
public class CardMenuBar : ContextMenuBar, IControlPanel
{
    // logger for this class
    private static readonly log4net.ILog _logger =
        log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// These captions are looked up once per instance, and the lock button switches between the two
    /// stored strings.
    /// </summary>
    private String LOCK_TEXT = Language.GetText("#CardDesignerLocked");
    private String UNLOCK_TEXT = Language.GetText("#CardDesignerUnlocked");

    /// <summary>
    /// The items are built here, so GetBaseItem returns a fully populated root as soon as the
    /// constructor finishes.
    /// </summary>
    public CardMenuBar()
    {
        CreateItems();
    }

    #region IControlPanel Interface

    /// <summary>
    /// The handler is added with +=, so several subscribers can each receive every click.
    /// </summary>
    void IControlPanel.SubscribeToMainEvent(MainEventHandler handler) => _mainEvent += handler;

    /// <summary>
    /// Only PanelItemStatusChanged is acted on, and other event types are ignored. Any exception is
    /// logged with the argument text and not rethrown. That covers data that is not a Hashtable, a
    /// key that is not a PanelItemType, or a null value.
    /// </summary>
    void IControlPanel.MainCommand(object sender, MainEventArgs args)
    {
        try
        {
            var mEvent = args.MainEvent;
            if (mEvent == MainEventType.PanelItemStatusChanged)
                HandlePanelStatus(args.Data);
        }
        catch (Exception e)
        {
            _logger.Error(args.ToString(), e);
        }
    }

    /// <summary>
    /// Creates each button and wires its click handler, then nests the buttons into the root item
    /// and the layer submenu.
    /// </summary>
    private void CreateItems()
    {
        _baseButton = new ButtonItem();
        //
        // CutButton
        //
        _cutButton = new ButtonItem();
        _cutButton.Click += cmdCut_Click;
        _cutButton.Icon = Resources.CutIco;
        _cutButton.Text = Language.GetText("#CardDesignerCut");

        //
        // CopyButton
        //
        _copyButton = new ButtonItem();
        _copyButton.Click += cmdCopy_Click;
        _copyButton.Icon = Resources.CopyIco;
        _copyButton.Text = Language.GetText("#CardDesignerCopy");

        //
        // PasteButton
        //
        _pasteButton = new ButtonItem();
        _pasteButton.Click += cmdPaste_Click;
        _pasteButton.Icon = Resources.PasteIco;
        _pasteButton.Text = Language.GetText("#CardDesignerPaste");

        //
        // DeleteButton
        //
        _deleteButton = new ButtonItem();
        _deleteButton.Click += cmdDelete_Click;
        _deleteButton.Icon = Resources.DeleteIco;
        _deleteButton.Text = Language.GetText("#CardDesignerDelete");

        //
        // LayerButton
        //
        _layerButton = new ButtonItem();
        // The layer button has no Click handler; it only opens the four ordering commands nested
        // under it.
        _layerButton.Image = Resources.SendDown;
        _layerButton.Text = Language.GetText("#CardDesignerLayers");

        //
        // PropertiesButton
        //
        _propertiesButton = new ButtonItem();
        _propertiesButton.Click += cmdProperties_Click;
        _propertiesButton.Image = Resources.Report;
        // The trailing "..." is appended to the translated text.
        _propertiesButton.Text = Language.GetText("#CardDesignerProperties") + "...";

        //
        // lockedButton
        //
        _lockedButton = new ButtonItem();
        _lockedButton.Click += cmdLocked_Click;
        _lockedButton.Image = Resources.Locked16;
        // The caption starts as LOCK_TEXT and changes only when a Locked status arrives through
        // HandlePanelStatus.
        _lockedButton.Text = LOCK_TEXT;

        //
        // SendToBackButton
        //
        _sendToBackButton = new ButtonItem();
        _sendToBackButton.Click += cmdSendToBack_Click;
        _sendToBackButton.Image = Resources.SendToBack;
        _sendToBackButton.Text = Language.GetText("#CardDesignerSendToBack");

        //
        // SendBackwardsButton
        //
        _sendBackwardsButton = new ButtonItem();
        _sendBackwardsButton.Click += cmdSendDown_Click;
        _sendBackwardsButton.Image = Resources.SendDown;
        _sendBackwardsButton.Text = Language.GetText("#CardDesignerSendBackwards");

        //
        // SendToFrontButton
        //
        _sendToFrontButton = new ButtonItem();
        _sendToFrontButton.Text = Language.GetText("#CardDesignerSendToFront");
        _sendToFrontButton.Click += cmdSendToFront_Click;
        _sendToFrontButton.Image = Resources.SendToFront;

        //
        // SendForwardsButton
        //
        _sendForwardsButton = new ButtonItem();
        _sendForwardsButton.Click += cmdSendUp_Click;
        _sendForwardsButton.Image = Resources.SendUp;
        _sendForwardsButton.Text = Language.GetText("#CardDesignerSendForwards");

        // Only the root is added to the bar; every other button reaches the menu through SubItems.
        Items.AddRange(new DevComponents.DotNetBar.BaseItem[] { _baseButton });

        //
        // BaseButton
        //
        _baseButton.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] { _cutButton, _copyButton, _pasteButton, _deleteButton, _lockedButton, _layerButton, _propertiesButton });

        //
        // LayerButton sub items
        //
        _layerButton.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] { _sendBackwardsButton, _sendForwardsButton, _sendToBackButton, _sendToFrontButton });

        //
        // Common properties
        //
        _propertiesButton.BeginGroup = true;
        // BeginGroup puts a separator before properties, lock and layers in the root menu. In the
        // layer submenu it sets SendToBack and SendToFront apart from the one-step backwards and
        // forwards pair.
        _lockedButton.BeginGroup = true;
        _layerButton.BeginGroup = true;
        _sendToBackButton.BeginGroup = true;
    }

    private void InitializeComponent()
    {
        ((ISupportInitialize)this).BeginInit();
        SuspendLayout();

        ((ISupportInitialize)this).EndInit();
        ResumeLayout(false);
    }

    /// <summary>
    /// Each value is matched by its string form against bool.TrueString, so a bool true or the
    /// string "True" enables the button. Anything else disables it, including "true" in lower case.
    /// Keys with no case here are skipped, and buttons missing from the table keep their state. For
    /// example, {cutButton: true, Locked: "False"} enables Cut and sets the lock caption to
    /// LOCK_TEXT.
    /// </summary>
    private void HandlePanelStatus(object data)
    {
        var hash = (Hashtable)data;

        // Keys are cast to PanelItemType as the loop reads them, so a key of another type throws,
        // and MainCommand catches it.
        foreach (PanelItemType item in hash.Keys)
        {
            switch (item)
            {
                case PanelItemType.cutButton:
                    _cutButton.Enabled = hash[item].ToString().Equals(bool.TrueString);
                    break;
                case PanelItemType.copyButton:
                    _copyButton.Enabled = hash[item].ToString().Equals(bool.TrueString);
                    break;
                case PanelItemType.pasteButton:
                    _pasteButton.Enabled = hash[item].ToString().Equals(bool.TrueString);
                    break;
                case PanelItemType.deleteButton:
                    _deleteButton.Enabled = hash[item].ToString().Equals(bool.TrueString);
                    break;
                // The status keys map to the layer buttons as follows: backButton is SendToBack,
                // downButton is SendBackwards, topButton is SendToFront and upButton is
                // SendForwards. The click handlers below use the same pairs.
                case PanelItemType.backButton:
                    _sendToBackButton.Enabled = hash[item].ToString().Equals(bool.TrueString);
                    break;
                case PanelItemType.downButton:
                    _sendBackwardsButton.Enabled = hash[item].ToString().Equals(bool.TrueString);
                    break;
                case PanelItemType.topButton:
                    _sendToFrontButton.Enabled = hash[item].ToString().Equals(bool.TrueString);
                    break;
                case PanelItemType.upButton:
                    _sendForwardsButton.Enabled = hash[item].ToString().Equals(bool.TrueString);
                    break;
                // A true value shows UNLOCK_TEXT and any other value shows LOCK_TEXT; only the
                // text changes, not the image.
                case PanelItemType.Locked:
                    if (hash[item].ToString().Equals(bool.TrueString))
                        _lockedButton.Text = UNLOCK_TEXT;
                    else
                        _lockedButton.Text = LOCK_TEXT;
                    break;
            }
        }
    }

    #endregion

    #region Event Handling

    /// <summary>
    /// Returns the root item that owns every command.
    /// </summary>
    public ButtonItem GetBaseItem() => _baseButton;

    /// <summary>
    /// The click only reports Locked; the caption is not changed here but waits for the next status
    /// message.
    /// </summary>
    private void cmdLocked_Click(object sender, EventArgs e) => _mainEvent(this, new MainEventArgs(MainEventType.ControlPanelButtonPressed, PanelItemType.Locked));

    private void cmdDelete_Click(object sender, EventArgs e) => _mainEvent(this, new MainEventArgs(MainEventType.ControlPanelButtonPressed, PanelItemType.deleteButton));

    private void cmdCut_Click(object sender, EventArgs e) => _mainEvent(this, new MainEventArgs(MainEventType.ControlPanelButtonPressed, PanelItemType.cutButton));

    private void cmdCopy_Click(object sender, EventArgs e) => _mainEvent(this, new MainEventArgs(MainEventType.ControlPanelButtonPressed, PanelItemType.copyButton));

    private void cmdPaste_Click(object sender, EventArgs e) => _mainEvent(this, new MainEventArgs(MainEventType.ControlPanelButtonPressed, PanelItemType.pasteButton));

    private void cmdSendToBack_Click(object sender, EventArgs e) => _mainEvent(this, new MainEventArgs(MainEventType.ControlPanelButtonPressed, PanelItemType.backButton));

    private void cmdSendToFront_Click(object sender, EventArgs e) => _mainEvent(this, new MainEventArgs(MainEventType.ControlPanelButtonPressed, PanelItemType.topButton));

    private void cmdSendUp_Click(object sender, EventArgs e) => _mainEvent(this, new MainEventArgs(MainEventType.ControlPanelButtonPressed, PanelItemType.upButton));

    private void cmdSendDown_Click(object sender, EventArgs e) => _mainEvent(this, new MainEventArgs(MainEventType.ControlPanelButtonPressed, PanelItemType.downButton));

    /// <summary>
    /// Properties raises PropertiesCalled with no PanelItemType, unlike the other buttons, which
    /// raise ControlPanelButtonPressed.
    /// </summary>
    private void cmdProperties_Click(object sender, EventArgs e) => _mainEvent(this, new MainEventArgs(MainEventType.PropertiesCalled));

    #endregion

    #region Fields

    private ButtonItem _baseButton, _cutButton, _copyButton, _pasteButton, _deleteButton, _layerButton, _propertiesButton;
    private ButtonItem _sendToBackButton, _sendBackwardsButton, _sendToFrontButton, _sendForwardsButton, _lockedButton;
    /// <summary>
    /// The event is private, so SubscribeToMainEvent is the only way to attach a handler.
    /// </summary>
    private event MainEventHandler _mainEvent;

    #endregion
}
