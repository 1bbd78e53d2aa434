// The constant tables below are named by the designer's code but not given in the source. Each
// value is the plainest one the code allows: where a tag or setting name is needed, its own name.
namespace Zalleren.Net2.CardDesigner
{
	public static class Constant
	{
		/// <summary>
		/// The pieces LiveData builds its request to the transform from (the transform itself is the
		/// CompileXSLT setting in the database). Every element is a Card element named by its Name
		/// attribute, so the one CLOSE_ELEMENT closes any of them.
		/// </summary>
		public static class Card
		{
			public const string OPEN_ELEMENT = "<Card>";
			public const string CLOSE_ELEMENT = "</Card>";
			public const string OPEN_API_FORMATS = "<Card Name=\"ApiFormats\">";
			public const string OPEN_FORMAT = "<Card Name=\"Format\">";
			public const string OPEN_FIELDS = "<Card Name=\"Fields\">";
			public const string OPEN_SIBLIBG_FORMAT = "<Card Name=\"SiblingFormat\">";
			public const string OPEN_SIBLING_FORMATS = "<Card Name=\"SiblingFormats\">";
			public const string OPEN_DATA_FORMAT = "<Card Name=\"DataFormat\">";
			public const string FIELD_SEPARATOR = ",";
		}
	}

	/// <summary>The designer data files FileInterface moves between a folder and the settings table; each file name is also its setting name.</summary>
	public static class CurrentTemplate
	{
		public const string XML_FILE_EXT = ".xml";
		public const string DATA_CARDSIZE_FILE = "CardSize" + XML_FILE_EXT;
		public const string DATA_TEMPLATE_FILE = "Template" + XML_FILE_EXT;
		public const string DATA_OTHER_FILE = "Other" + XML_FILE_EXT;
		public const string DATA_LIST_ELEMENT_FILE = "ListElement" + XML_FILE_EXT;
	}

	/// <summary>The live-data queries: one user by id, or the users whose name contains the filter text.</summary>
	public static class LiveCommands
	{
		public const string RefTableUser = "pax_User";
		public const string refColUserId = "UserId";
		public const string GetUserSelect = "SELECT * FROM pax_User WHERE UserId = @UserId";
		public const string GetUserSelect_Search = "SELECT * FROM pax_User WHERE FirstName + ' ' + LastName LIKE '%' + @FilterText + '%' ORDER BY LastName, FirstName";
	}

	public static class DataAccessMessages
	{
		public const string DESIGNER_DELETE_IMAGE_ERROR = "DESIGNER_DELETE_IMAGE_ERROR {0}";
		public const string DESIGNER_SAVE_IMAGE_ERROR = "DESIGNER_SAVE_IMAGE_ERROR {0}";
	}

	/// <summary>
	/// String-table ids of the properties popup. The ids are not in the source; these are numbered
	/// after the designer's known ids (300040-300267), so the table has no text for them.
	/// </summary>
	public enum LanguageReference : uint
	{
		Size = 300300,
		Border,
		TextContent,
		TextStyle,
		ErrorPropertyPopupSetup,
		FormattingOptions,
		ImageStyle
	}

	public static class CardSurfaceOptions
	{
		/// <summary>No card surface is larger than this, so it starts a search for the smallest coordinate.</summary>
		public const int MaximumWidthOrHeight = int.MaxValue;
	}

	public static class TextConstants
	{
		/// <summary>The font a new text item starts with.</summary>
		public const string EdgeFontName = "Arial";
	}

	public partial class EnumFieldConverter
	{
		/// <summary>The text for no value, as FontNameFieldConverter offers it.</summary>
		public const string PropertyValueNone = "(none)";
	}

	public abstract partial class BaseItem
	{
		/// <summary>The print region reaches one pixel past each side of the item, so its border is printed whole.</summary>
		protected const int BORDER_PRINT_OFFSET = 1;
		protected const int BORDER_PRINT_MOD = 2 * BORDER_PRINT_OFFSET;
		/// <summary>A border is drawn inside both edges, so twice its width must fit in the item.</summary>
		protected const float BORDER_FACTOR = 2f;
	}
}
