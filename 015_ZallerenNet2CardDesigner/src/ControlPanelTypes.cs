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
		CLOSE_APPLICATION,
		CLOSE_CURRENT_CARD,
		CREATE_NEW_CARD,
		Close,
		CloseTemplate,
		Closing,
		ConfigChanged,
		ConsolePrint,
		ControlPanelButtonPressed,
		DefaultChange,
		DescendSelected,
		ElementSelected,
		ElementSizeChanged,
		Exit,
		FIRST_EVT_NAME_ASSIGNED_FOR_TABS,
		FIRST_EVT_NAME_CHANGED,
		Initialise,
		ItemSelection,
		LoadTemplate,
		MainCommand,
		NewDocument,
		NewTemplateSelected,
		OpenDocument,
		PanelItemStatusChanged,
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
		Print,
		PrintDocument,
		PrintPreview,
		PrintPreviewDocument,
		PropertiesCalled,
		ReEvaluatePanel,
		Redo,
		RemoveFromRecentUsed,
		RemovedFromMainPanel,
		RenameDocument,
		Repaint,
		ResetCurrentUserData,
		Save,
		SaveTemplate,
		SetActiveControlPanel,
		SetZoomScale,
		SetZoomScaleConfig,
		ShowDialogParent,
		Startup,
		StatusMessage,
		TAB_CLOSED,
		TAB_SELECTION_CHANGED,
		Undo,
		UnitChanged,
		UnselectItem,
		UpdateMainPanel,
		ZOOM_CHANGED,
		ZoomControlSetZoom,
		ZoomScaleChanged
	}

	/// <summary>What a card item tells its card handler.</summary>
	public enum CardEventType
	{
		ClearSelection,
		ControlDown,
		InvalidateAll,
		ItemChanged,
		Menu,
		PrintDocument,
		PrintPreviewDocument,
		SelectionCtrl,
		SelectionMouse,
		SelectionNone,
		SingleSelectItem,
		TogStateSelectionItem,
		// The items name the same two events otherwise: a repaint of their area (which the card
		// handler passes to the visual) and a property change carrying its undo step.
		InvalidateRectangle = InvalidateAll,
		Redraw = InvalidateAll,
		CardModified = InvalidateAll,
		PropertiesChanged = ItemChanged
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
