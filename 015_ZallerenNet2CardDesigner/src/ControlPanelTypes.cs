namespace Zalleren.Net2.CardDesigner
{
	/// <summary>
	/// A panel of the designer (ribbon, status bar, toolbox, pages, popup, ...): MainHandler sends it
	/// commands through MainCommand and listens to what it raises through SubscribeToMainEvent.
	/// </summary>
	public interface IControlPanel
	{
		void SubscribeToMainEvent(MainEventHandler handler);

		void MainCommand(object sender, MainEventArgs args);
	}

	public delegate void MainEventHandler(object sender, MainEventArgs args);

	public delegate void CardEventHandler(object sender, CardEventArgs args);

	/// <summary>The designer's events and commands, as the panels and MainHandler name them.</summary>
	public enum MainEventType
	{
		ActivateCard,
		ActiveUnitTypeChanged,
		AddedToMainPanel,
		AscendSelected,
		CLOSE_CURRENT_CARD,
		Close,
		Closing,
		ConfigChanged,
		ConsolePrint,
		ControlPanelButtonPressed,
		DescendSelected,
		ElementSelected,
		ElementSizeChanged,
		FIRST_EVT_NAME_ASSIGNED_FOR_TABS,
		Initialise,
		ItemSelection,
		MainCommand,
		NewDocument,
		OpenDocument,
		ParentClose,
		ParentCopy,
		ParentCut,
		ParentDisplayGridX,
		ParentDisplayGridY,
		ParentDisplayProximityGap,
		ParentGridActive,
		ParentPaste,
		ParentPrint,
		ParentProximityActive,
		ParentRedo,
		ParentSave,
		ParentShowSnapBorder,
		ParentShowSnapCentre,
		ParentShowSnapText,
		ParentSnapActive,
		ParentUndo,
		PrintDocument,
		PrintPreviewDocument,
		Redo,
		RemoveFromRecentUsed,
		RemovedFromMainPanel,
		RenameDocument,
		Repaint,
		ResetCurrentUserData,
		Save,
		SetZoomScale,
		SetZoomScaleConfig,
		Undo,
		UpdateMainPanel,
		// The panels raise or read the same events under other names: a panel's start, a new or
		// stored template to open (the page control shows the card handler it is given), a save
		// (a name saves as), printing, a card closed (from the office menu: close the current one;
		// from the page control: its tab was closed), exit (the page control closes every card
		// and sets Data true when a save prompt is cancelled), the active tab and its new name.
		Startup = Initialise,
		DefaultChange = Initialise,
		NewTemplateSelected = NewDocument,
		CREATE_NEW_CARD = NewDocument,
		LoadTemplate = OpenDocument,
		SaveTemplate = Save,
		Print = PrintDocument,
		PrintPreview = PrintPreviewDocument,
		CloseTemplate = RemoveFromRecentUsed,
		TAB_CLOSED = RemoveFromRecentUsed,
		Exit = Close,
		CLOSE_APPLICATION = Close,
		TAB_SELECTION_CHANGED = ActivateCard,
		FIRST_EVT_NAME_CHANGED = RenameDocument,
		// A card's re-evaluated command states: MainHandler adds the paste state and passes the
		// table to the ribbon and the card menu bar.
		ReEvaluatePanel = AddedToMainPanel,
		PanelItemStatusChanged = AddedToMainPanel,
		// The card's selected item (null for none) for the properties popup and the status bar,
		// and the popup shown from the card menu's Properties.
		SetActiveControlPanel = ItemSelection,
		StatusMessage = ItemSelection,
		UnselectItem = ItemSelection,
		PropertiesCalled = MainCommand,
		ShowDialogParent = MainCommand,
		// The zoom: the status bar's slider and the active card's scale, then the configured
		// scale the toolbox and the page control read.
		ZoomControlSetZoom = SetZoomScale,
		ZOOM_CHANGED = SetZoomScaleConfig,
		ZoomScaleChanged = SetZoomScaleConfig,
		// The configuration's unit change (carrying the previous unit) is the one MainHandler
		// converts the open cards on.
		UnitChanged = ActiveUnitTypeChanged
	}

	/// <summary>What a card item tells its card handler.</summary>
	public enum CardEventType
	{
		ControlDown,
		InvalidateAll,
		ItemChanged,
		Menu,
		SelectionCtrl,
		SelectionMouse,
		SelectionNone,
		// The items name the same two events otherwise: a repaint of their area (which the card
		// handler passes to the visual) and a property change carrying its undo step.
		InvalidateRectangle = InvalidateAll,
		Redraw = InvalidateAll,
		CardModified = InvalidateAll,
		PropertiesChanged = ItemChanged,
		// The visual's clicks: a plain click, a Ctrl click and a click on empty space.
		SingleSelectItem = SelectionMouse,
		TogStateSelectionItem = SelectionCtrl,
		ClearSelection = SelectionNone
	}

	/// <summary>The format painter: off, for the next click only, or until switched off.</summary>
	public enum FormatPainterMode
	{
		None,
		Once,
		Continuous
	}
}

namespace Zalleren.Net2.CardDesigner
{
	/// <summary>The arrow-key nudge of the selected items (CardHandler.HandleMove).</summary>
	public enum MoveDirection
	{
		Left,
		Right,
		Up,
		Down
	}

	/// <summary>The card's context-menu commands CardVisual handles.</summary>
	public enum MenuEventType
	{
		Menu_Print,
		Menu_Print_To_File
	}
}
