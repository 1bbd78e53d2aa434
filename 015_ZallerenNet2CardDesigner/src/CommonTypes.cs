namespace Zalleren.Net2.CardDesigner
{
	/// <summary>
	/// Describes a card template; DoubleSided selects one or two sides.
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
		ToPrinter		= 4
	}

	public enum PanelItemType
	{
		//	Edit
		InvalidItem		= 300040,
		/// <summary>
		/// These members take their values from PropertyType, so a property and its toolbar item
		/// share one number and string-table index. FontName is 300049 through BackColour at
		/// 300055.
		/// </summary>
		FontName		= (int)PropertyType.FontName,
		FontSize		= (int)PropertyType.FontSize,
		Bold		    = (int)PropertyType.FontBold,
		Underline		= (int)PropertyType.FontUnderline,
		Italic		    = (int)PropertyType.FontItalic,
		ForegroundColour = (int)PropertyType.ForeColour,
		BackgroundColour = (int)PropertyType.BackColour,
		Locked          = (int)PropertyType.Locked,
		/// <summary>
		/// Numbering continues from Locked (300067), so SendToFront is 300068 and each later item
		/// adds one up to SnapCentres at 300099.
		/// </summary>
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

        Move
	}
}
