// The data-access layer's query-name classes (a Zalleren.Net2.DataAccessLayer assembly not in the
// source), with the members ImportManager calls. The stored procedures themselves are not in the
// source either: each name is its member's name.
namespace Zalleren.Net2.DataAccessLayer
{
	/// <summary>
	/// Each value is a const, so it is copied into every calling assembly when that assembly is
	/// compiled. A changed name reaches ImportManager only after ImportManager is rebuilt.
	/// </summary>
	public static class ImportTableQueries
	{
		/// <summary>
		/// nameof yields the bare identifier. Renaming this member, say to ClearTemporaryTables,
		/// therefore also changes the procedure name the data layer is given, and the database
		/// needs a procedure of that new name.
		/// </summary>
		public const string ClearTempTables = nameof(ClearTempTables);
		public const string InsertImportData = nameof(InsertImportData);
		public const string UpdateRowData = nameof(UpdateRowData);
	}
}

namespace Zalleren.Net2.DataAccessLayer.AssaDoor
{
	/// <summary>
	/// ImportManager names this class both plainly and as DataAccessLayer.AssaDoor.ImporterQueries.
	/// </summary>
	public static class ImporterQueries
	{
		/// <summary>
		/// The members are in alphabetical order, so a new query name goes in its sorted place. C#
		/// gives the order of const members no meaning of its own.
		/// </summary>
		public const string CheckRequiredFieldsExist = nameof(CheckRequiredFieldsExist);
		public const string ClearUserErrors = nameof(ClearUserErrors);
		public const string DoesImportHaveInvalidData = nameof(DoesImportHaveInvalidData);
		public const string DoesImportHaveInvalidDataWithRowIdExist = nameof(DoesImportHaveInvalidDataWithRowIdExist);
		public const string FindDuplicateUsersToUpdate = nameof(FindDuplicateUsersToUpdate);
		public const string IdentifyDuplicateDataWithinImportFile = nameof(IdentifyDuplicateDataWithinImportFile);
		public const string IdentifyMissingMandatoryAdvancedPermissions = nameof(IdentifyMissingMandatoryAdvancedPermissions);
		public const string ImportData = nameof(ImportData);
		public const string InitialiseAdvancedPermissionsActive = nameof(InitialiseAdvancedPermissionsActive);
		public const string MaxUsers = nameof(MaxUsers);
		public const string MoveOutdatedFieldsByVersion = nameof(MoveOutdatedFieldsByVersion);
		public const string PreCheck = nameof(PreCheck);
		public const string SetExcludedFlagById = nameof(SetExcludedFlagById);
		public const string TrainingCoursesDurations = nameof(TrainingCoursesDurations);
		public const string UpdateMissingRequiredPartAfterPushingTemplateToWidget = nameof(UpdateMissingRequiredPartAfterPushingTemplateToWidget);
		public const string ValidateData = nameof(ValidateData);
		public const string ValidateFacilityCode = nameof(ValidateFacilityCode);
		public const string ValidateImportData = nameof(ValidateImportData);
		public const string ValidateImportRows = nameof(ValidateImportRows);
		public const string ValidateSmartSiteGroupIdsAndDefaultValues = nameof(ValidateSmartSiteGroupIdsAndDefaultValues);
		public const string ValidateSystemEngineers = nameof(ValidateSystemEngineers);
		public const string ValidateUserAccessPoints = nameof(ValidateUserAccessPoints);
		public const string ValidateUserData = nameof(ValidateUserData);
	}
}

namespace Zalleren.Net2.DataAccessLayer.SmartTraq
{
	/// <summary>
	/// Unlike the other classes here, this one pairs a query name with the name of a column in that
	/// query's result.
	/// </summary>
	public static class SmartTraqSecurityQueries
	{
		/// <summary>
		/// The same nameof rule covers SelectSystemLevels and Identity. Renaming either changes the
		/// query or column text the data layer uses.
		/// </summary>
		public const string SelectSystemLevels = nameof(SelectSystemLevels);
		/// <summary>The identity column of the system levels SelectSystemLevels returns.</summary>
		public const string Identity = nameof(Identity);
	}
}
