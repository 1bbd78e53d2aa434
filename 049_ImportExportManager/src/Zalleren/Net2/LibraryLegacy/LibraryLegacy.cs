// Helpers of the legacy library (a Zalleren.Net2.LibraryLegacy assembly not in the source), with the
// members the import and export managers call.
namespace Zalleren.Net2.LibraryLegacy.Helpers
{
	public static class DatabaseHelper
	{
		/// <summary>
		/// Set by the COM clients through SetConnectionString before any import or export call.
		/// </summary>
		public static string ConnectionString { get; set; }
	}
}

namespace Zalleren.Net2.LibraryLegacy
{
	public static class ConstChars
	{
		public const string COMMA = ",";
		public const string SEMICOLON = ";";
		public const string QUOTE = "\"";
	}

	public static class StringConstants
	{
		/// <summary>
		/// Dates written by the export; day first, as the import writes its dates (dd/MM/yyyy).
		/// </summary>
		public const string TIME_FORMAT_DATETIME = "dd/MM/yyyy HH:mm:ss";
	}

	/// <summary>
	/// The query behind the export's custom field labels and its columns. The query is not in the
	/// source: its name is the member's name.
	/// </summary>
	public static class Net2sql
	{
		public const string CustomFields = nameof(CustomFields);
	}

	public enum ColumnNames
	{
		usexCustomFieldId,
		usexFieldText,
	}
}

namespace Zalleren.Net2.LibraryLegacy.Importer
{
	/// <summary>
	/// The most tokens an import may leave in the system, standard and extended user mode. The
	/// limits are not in the source; 0 keeps ValidateNumberOfTokens refusing until they are given.
	/// </summary>
	public static class TokenLimitationsConstants
	{
		public const int StandardUserTokenLimit = 0;
		public const int ExtendedUserTokenLimit = 0;
	}
}
