/*
 * Declares shared card-designer types: a card template description and two enums of integer codes,
 * one for element behaviours and one for panel, ribbon and menu commands. Some command codes reuse
 * PropertyType numbers, and many command names are aliases sharing another member's value.
 */
namespace Zalleren.Net2.CardDesigner
{
	/// <summary>
	/// Holds a card template's size, orientation and sidedness; as a struct it is copied on
	/// assignment.
	/// </summary>
	public struct TemplateType
	{
		public bool DoubleSided;
		public bool Horizontal;
		public float Width;
		public float Height;
		public string Name;
	}

	public enum PropertyBehaviour : int
	{
		ToTopLayer		= 0,
		ToBottomLayer	= 1,
		ToClipboard		= 2,
		ToLongestField	= 3,
		ToPrinter		= 4,
		// Behaviours other files name.
		Fixed,
		RightJustified,
		UnlockedContents,
		LockedContents,
		MOVEABLE,
		MOVEABLESIZEABLE,
		DISABLELBBSELECT,
		Delete,
		IgnoreZoom,
		IgnoreHandling,
		Ignore,
		ReadOnly,
		ShowinPrint
	}

	public enum PanelItemType
	{
		//	Edit
		InvalidItem		= 300040,
		/// <summary>
		/// These take PropertyType's numbers, so SendToFront and the implicit members after it
		/// count up from Locked plus one and shift if PropertyType changes.
		/// </summary>
		FontName		= (int)PropertyType.FontName,
		FontSize		= (int)PropertyType.FontSize,
		Bold		    = (int)PropertyType.FontBold,
		Underline		= (int)PropertyType.FontUnderline,
		Italic		    = (int)PropertyType.FontItalic,
		ForegroundColour = (int)PropertyType.ForeColour,
		BackgroundColour = (int)PropertyType.BackColour,
		Locked          = (int)PropertyType.Locked,
		SendToFront,
		SendToBack,
		SendUp,
		SendDown,
		Cut,			
		Delete,
		Copy,
		Paste,
		FontSizeUp,
		FontSizeDown,
		FormatPainter,
		CopyWidth,
		CopyHeight,
		CopyWidthAndHeight,
		AlignLeft,
		AlignRight,
		AlignTop,
		AlignBottom,
			
		//	View
		ViewLiveData,	
		ViewStaticData,	
		LiveDataNext,	
		LiveDataPrevious,
		LiveDataFirst,	
		LiveDataLast,	
			
		//	Layout
		GridLinesActive, 
		MoveToGrid,				
		GridX,		
		GridY,
		SnapLinesActive, 
		ProximityActive,		
		ProximityActiveGap,
		SnapCentres,
		SnapBorder		= 300104,
		SnapText		= 300105,
			
		//	Tools
		Undo			= 300100,
		Redo,				
		GotoLongestField,

        Move,
		// Names the ribbon, the card menu bar and the handlers use: the same items under other names
		// (aliases), and the items only they have.
		None = 0,
		EditCopy = Copy,
		EditCut = Cut,
		EditPaste = Paste,
		EditUndo = Undo,
		EditRedo = Redo,
		cutButton = Cut,
		copyButton = Copy,
		pasteButton = Paste,
		deleteButton = Delete,
		topButton = SendToFront,
		backButton = SendToBack,
		upButton = SendUp,
		downButton = SendDown,
		BringToFront = SendToFront,
		BringFront = SendToFront,
		SendBack = SendToBack,
		BringForward = SendUp,
		SendBackward = SendDown,
		ZOrderTop = SendToFront,
		ZOrderBottom = SendToBack,
		ZOrderMore1 = SendUp,
		ZOrderLess1 = SendDown,
		AlignXLeft = AlignLeft,
		AlignXRight = AlignRight,
		AlignYTop = AlignTop,
		AlignYBottom = AlignBottom,
		SameWidth = CopyWidth,
		SameHeight = CopyHeight,
		SameSize = CopyWidthAndHeight,
		AlignSizeX = CopyWidth,
		AlignSizeY = CopyHeight,
		AlignSizeBoth = CopyWidthAndHeight,
		ConfigGridActive = GridLinesActive,
		ConfigSnapActive = SnapLinesActive,
		ConfigProximityActive = ProximityActive,
		ConfigProximityGap = ProximityActiveGap,
		ConfigGridSpacingX = GridX,
		ConfigGridSpacingY = GridY,
		ConfigShowSnapBorder = SnapBorder,
		ConfigShowSnapText = SnapText,
		ConfigShowSnapCentre = SnapCentres,
		/// <summary>
		/// Counting from 300201 runs through to ConfigGridOffsetY at 300223.
		/// </summary>
		AlignXCentre = 300201,
		AlignYCentre,
		AlignScreenCentreX,
		AlignScreenCentreY,
		AlignDistributeSpread,
		AlignDistributeSpace,
		AlignDistributeDiameterX,
		AlignDistributeDiameterY,
		Color,
		FillColor,
		Shape,
		Thickness,
		MoveElementUp,
		MoveElementDown,
		MoveElementLeft,
		MoveElementRight,
		DocumentSave,
		DocumentPrint,
		DocumentClose,
		ConfigWorkedMmActive,
		ConfigWorkedInchActive,
		ConfigGridOffsetX,
		ConfigGridOffsetY,
		// The card menu's lock toggle.
		Active = Locked
	}
}
