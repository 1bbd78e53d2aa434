/*
 * Imports users from a CSV file. CsvManager converts the file into XML batches, stored procedures
 * load each batch, and further procedures validate the loaded rows, either all together or one row
 * at a time. The valid data is then written out through InsertImportData. ImportFileForValidation
 * has to run before ValidateImportData, because it sets the static oldVersion flag that
 * ValidateImportData reads. The deleteExistingUsers flag feeds the replace-users parameter of most
 * later calls. Each method that builds a SqlConnection reads the static
 * DatabaseHelper.ConnectionString, so SetConnectionString must be called first.
 */
using Zalleren.Net2.DataAccessLayer;
using Zalleren.Net2.DataAccessLayer.AssaDoor;
using Zalleren.Net2.DataAccessLayer.SmartTraq;
using Zalleren.Net2.Language;
using Zalleren.Net2.LibraryLegacy;
using Zalleren.Net2.LibraryLegacy.Helpers;
using Zalleren.Net2.LibraryLegacy.Importer;
using Zalleren.Net2.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace Zalleren.Net2.ImportExportManager
{
	/// <summary>
	/// With ClassInterfaceType.None, COM clients reach this class only through IImportManager,
	/// under the given GUID and ProgId.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None), Guid("E341037C-D63B-416A-A23A-F0AB9330321F")]
	[ProgId("ZallerenNet2ImportExportManager.ImportManager"), ComVisible(true)]

	public class ImportManager : IImportManager
	{
		/// <summary>
		/// Set by Dispose(bool) but never checked by any method here.
		/// </summary>
		private bool _disposed = false;
		/// <summary>
		/// Static, so the value is shared by every ImportManager in the process.
		/// ImportFileForValidation writes it and ValidateImportData reads it.
		/// </summary>
		private static bool oldVersion { get; set; }
		/// <summary>
		/// These four statics are read by the validation and insert calls and are not assigned
		/// anywhere in this class.
		/// </summary>
		private static bool allowDuplicatePINs { get; set; }
		private static int maxPinLength { get; set; }
		private static bool extendedUserMode { get; set; }
		private static bool advancedPermissionsActive { get; set; }
		public bool deleteExistingUsers { get; set;
		}

		/// <summary>
		/// Passed to each CsvManager call, so the file checks and the XML conversion all read the
		/// file with the same encoding.
		/// </summary>
		public Encoding Encoding { get; set; }

		public ImportManager()
		{
		}

		public void SetDeleteExistingUsers(bool delUsers)
		{
			this.deleteExistingUsers = delUsers;
		}

		public void SetConnectionString(string connectionString)
		{
			// This is static, so it applies to every later import call.
			DatabaseHelper.ConnectionString = connectionString;
		}

		/// <summary>
		/// Returns true or throws; there is no path that returns false. Each failed check throws a
		/// ComException with a localized message and code 1. The checks run in order: file exists,
		/// file not in use, layout valid.
		/// </summary>
		public bool ImportFileForValidation(string fileName, bool firstRowHasHeaders = true, string delimiter = ",", bool convertCase = false)
		{
			var file = new FileInfo(fileName);
			if (!CsvManager.ValidateFileExists(fileName))
			{
				throw new ComException(Lang.LoadString((int)LanguageIds.Exception_FileDoesNotExist), 1);
			}

			if (CsvManager.IsFileInUse(file))
			{
				throw new ComException(Lang.LoadString((int)LanguageIds.ImportExport_CsvImporter_FileLocked), 1);
			}

			if (!CsvManager.IsFileLayoutValid(fileName, firstRowHasHeaders, delimiter, this.Encoding))
			{
				throw new ComException(Lang.LoadString((int)LanguageIds.ImportExport_CsvImporter_InvalidStructure), 1);
			}

			// Must be computed before validation, because ValidateImportData only runs
			// IdentifyMissingMandatoryAdvancedPermissions when this is true.
			oldVersion = CsvManager.isImportFileIsOldFormat(fileName, firstRowHasHeaders, delimiter, this.Encoding);

			var recordsToImport = CsvManager.ConvertCsvToXml(fileName, firstRowHasHeaders, delimiter, convertCase, this.Encoding);

			// Select is lazy and Any stops at the first false. So if, of three batches, the second
			// fails, the third is never sent to ImportUserBatch.
			bool anyBatchFailed = recordsToImport.Select(xmlString => ImportUserBatch(xmlString))
				.Any(importOk => importOk == false);
			if (anyBatchFailed)
			{
				throw new ComException(Lang.LoadString((int)LanguageIds.ImportExport_CsvImporter_FileInvalid), 1);
			}

			// Reached only when every batch reported success, including the case where the file
			// produced no batches.
			return true;
		}

		/// <summary>
		/// Runs the bulk validation procedures one after another on a single open connection.
		/// PreCheck comes first and the optional old-format check comes last, so any change of
		/// order changes what each procedure sees.
		/// </summary>
		public void ValidateImportData()
		{
			using (var sqlConnection = new SqlConnection(DatabaseHelper.ConnectionString))
			{
				sqlConnection.Open();

				using (SqlCommand cmd = new SqlCommand(ImporterQueries.PreCheck, sqlConnection))
				{
					cmd.CommandType = CommandType.StoredProcedure;

					cmd.ExecuteNonQuery();
				}

				// The advanced-permissions setup runs only when the static flag is set, before the
				// field-moving and required-field procedures.
				if (advancedPermissionsActive)
				{
					using (SqlCommand cmd = new SqlCommand(ImporterQueries.InitialiseAdvancedPermissionsActive, sqlConnection))
					{
						cmd.CommandType = CommandType.StoredProcedure;

						cmd.ExecuteNonQuery();
					}
				}

				using (SqlCommand cmd = new SqlCommand(ImporterQueries.MoveOutdatedFieldsByVersion, sqlConnection))
				{
					cmd.CommandType = CommandType.StoredProcedure;

					cmd.ExecuteNonQuery();
				}

				using (SqlCommand cmd = new SqlCommand(ImporterQueries.CheckRequiredFieldsExist, sqlConnection))
				{
					cmd.CommandType = CommandType.StoredProcedure;

					cmd.ExecuteNonQuery();
				}

				using (SqlCommand cmd = new SqlCommand(ImporterQueries.UpdateMissingRequiredPartAfterPushingTemplateToWidget, sqlConnection))
				{
					cmd.CommandType = CommandType.StoredProcedure;

					cmd.ExecuteNonQuery();
				}

				// @MaxPinLength is TinyInt, so maxPinLength must lie between 0 and 255 or the call
				// fails when it executes.
				using (SqlCommand cmd = new SqlCommand(ImporterQueries.ValidateImportData, sqlConnection))
				{
					SqlParameter[] validateDataParams =
					{
						new SqlParameter("@ReplaceExistingUsers", SqlDbType.Bit){ Value = deleteExistingUsers },
						new SqlParameter("@AllowDuplicatePins", SqlDbType.Bit){ Value = allowDuplicatePINs },
						new SqlParameter("@MaxPinLength", SqlDbType.TinyInt){ Value = maxPinLength }
					};

					cmd.CommandType = CommandType.StoredProcedure;
					cmd.Parameters.AddRange(validateDataParams);
					cmd.ExecuteNonQuery();
				}

				using (SqlCommand cmd = new SqlCommand(ImporterQueries.ValidateImportRows, sqlConnection))
				{
					cmd.CommandType = CommandType.StoredProcedure;

					cmd.ExecuteNonQuery();
				}

				using (SqlCommand cmd = new SqlCommand(ImporterQueries.ValidateData, sqlConnection))
				{
					SqlParameter[] validateDataParams =
					{
						new SqlParameter("@ReplaceExistingUsers", SqlDbType.Bit){ Value = deleteExistingUsers }
					};

					cmd.CommandType = CommandType.StoredProcedure;
					cmd.Parameters.AddRange(validateDataParams);
					cmd.ExecuteNonQuery();
				}

				using (SqlCommand cmd = new SqlCommand(ImporterQueries.ValidateFacilityCode, sqlConnection))
				{
					cmd.CommandType = CommandType.StoredProcedure;
					cmd.ExecuteNonQuery();
				}

				using (SqlCommand importDataCommand = new SqlCommand(DataAccessLayer.AssaDoor.ImporterQueries.ValidateSystemEngineers, sqlConnection))
				{
					string systemEngineers = string.Empty;

					// The engineer list is built only when existing users are being replaced.
					// Otherwise an empty string is sent, together with @ReplaceExistingUsers =
					// false.
					if (deleteExistingUsers)
					{
						systemEngineers = GetNet2SystemEngineers();
					}

					SqlParameter[] systemEngineerParams =
					{
						new SqlParameter("@ReplaceExistingUsers", SqlDbType.Bit){ Value = deleteExistingUsers },
						new SqlParameter("@NewSysEngineers", SqlDbType.NVarChar){ Value = systemEngineers }
					};

					importDataCommand.CommandType = CommandType.StoredProcedure;
					importDataCommand.Parameters.AddRange(systemEngineerParams);
					importDataCommand.ExecuteNonQuery();
				}

				using (SqlCommand cmd = new SqlCommand(ImporterQueries.ValidateSmartSiteGroupIdsAndDefaultValues, sqlConnection))
				{
					cmd.CommandType = CommandType.StoredProcedure;

					cmd.ExecuteNonQuery();
				}

				// True only when the last ImportFileForValidation call detected the old file
				// format.
				if (oldVersion)
				{
					using (SqlCommand cmd = new SqlCommand(ImporterQueries.IdentifyMissingMandatoryAdvancedPermissions, sqlConnection))
					{
						cmd.CommandType = CommandType.StoredProcedure;

						cmd.ExecuteNonQuery();
					}
				}
			}
		}

		/// <summary>
		/// Revalidates a single import row, for example after UpdateImportDataRow. Its errors are
		/// cleared first, so the checks that follow record only fresh errors for that row.
		/// </summary>
		public void ValidateUpdatedRow(int rowId)
		{
			using (var sqlConnection = new SqlConnection(DatabaseHelper.ConnectionString))
			{
				sqlConnection.Open();

				using (SqlCommand cmd = new SqlCommand(ImporterQueries.ClearUserErrors, sqlConnection))
				{
					SqlParameter[] cleanUserErrorsParams =
					{
						new SqlParameter("@RowId", SqlDbType.Int){ Value = rowId }
					};

					cmd.CommandType = CommandType.StoredProcedure;
					cmd.Parameters.AddRange(cleanUserErrorsParams);
					cmd.ExecuteNonQuery();
				}

				using (SqlCommand cmd = new SqlCommand(ImporterQueries.FindDuplicateUsersToUpdate, sqlConnection))
				{
					SqlParameter[] duplicateUsersParams =
					{
						new SqlParameter("@RowId", SqlDbType.Int){ Value = rowId }
					};

					cmd.CommandType = CommandType.StoredProcedure;
					cmd.Parameters.AddRange(duplicateUsersParams);
					cmd.ExecuteNonQuery();
				}

				using (SqlCommand cmd = new SqlCommand(ImporterQueries.TrainingCoursesDurations, sqlConnection))
				{
					SqlParameter[] trainingCourseDuration =
					{
						new SqlParameter("@RowId", SqlDbType.Int){ Value = rowId }
					};
					cmd.CommandType = CommandType.StoredProcedure;
					cmd.Parameters.AddRange(trainingCourseDuration);
					cmd.ExecuteNonQuery();
				}

				using (SqlCommand cmd = new SqlCommand(ImporterQueries.ValidateUserData, sqlConnection))
				{
					SqlParameter[] validateUserParams =
					{
						new SqlParameter("@RowId", SqlDbType.Int){ Value = rowId },
						new SqlParameter("@AllowDuplicatePins", SqlDbType.Bit){ Value = allowDuplicatePINs ? 1 : 0 },
						new SqlParameter("@MaxPinLength", SqlDbType.TinyInt){ Value = maxPinLength }
					};

					cmd.CommandType = CommandType.StoredProcedure;
					cmd.Parameters.AddRange(validateUserParams);
					cmd.ExecuteNonQuery();
				}

				using (SqlCommand cmd = new SqlCommand(DataAccessLayer.AssaDoor.ImporterQueries.ValidateUserAccessPoints, sqlConnection))
				{
					SqlParameter[] validateAccessPointsParam =
					{
						new SqlParameter("@RowId", SqlDbType.Int){ Value = rowId },
						new SqlParameter("@ReplaceExistingUsers", SqlDbType.Bit){ Value = deleteExistingUsers }
					};

					cmd.CommandType = CommandType.StoredProcedure;
					cmd.Parameters.AddRange(validateAccessPointsParam);
					cmd.ExecuteNonQuery();
				}

				using (SqlCommand cmd = new SqlCommand(ImporterQueries.IdentifyDuplicateDataWithinImportFile, sqlConnection))
				{
					SqlParameter[] validateDataParams =
					{
						new SqlParameter("@RowId", SqlDbType.Int){ Value = rowId }
					};

					cmd.CommandType = CommandType.StoredProcedure;
					cmd.Parameters.AddRange(validateDataParams);
					cmd.ExecuteNonQuery();
				}
			}
		}

		/// <summary>
		/// Returns true only when the user count from MaxUsers is strictly below the limit. With a
		/// limit of N, a count of N gives false.
		/// </summary>
		public bool ValidateNumberOfTokens()
		{
			using (var sqlConnection = new SqlConnection(DatabaseHelper.ConnectionString))
			{
				sqlConnection.Open();

				using (SqlCommand cmd = new SqlCommand(DataAccessLayer.AssaDoor.ImporterQueries.MaxUsers, sqlConnection))
				{
					SqlParameter[] maxUserCount =
					{
						new SqlParameter("@ReplaceExistingUsers", SqlDbType.Bit){ Value = deleteExistingUsers }
					};



					cmd.CommandType = CommandType.StoredProcedure;
					cmd.Parameters.AddRange(maxUserCount);

					// extendedUserMode picks which of the two token limit constants the count is
					// compared against.
					return Convert.ToInt32(cmd.ExecuteScalar()) < (extendedUserMode? TokenLimitationsConstants.ExtendedUserTokenLimit: TokenLimitationsConstants.StandardUserTokenLimit);
				}
			}
		}

		/// <summary>
		/// Convert.ToBoolean turns a non-zero numeric scalar into true.
		/// </summary>
		public bool DoesImportHaveInvalidData()
		{
			using (var sqlConnection = new SqlConnection(DatabaseHelper.ConnectionString))
			{
				sqlConnection.Open();

				using (SqlCommand cmd = new SqlCommand(DataAccessLayer.AssaDoor.ImporterQueries.DoesImportHaveInvalidData, sqlConnection))
				{
					cmd.CommandType = CommandType.StoredProcedure;

					return Convert.ToBoolean(cmd.ExecuteScalar());
				}
			}
		}

		public bool DoesImportHaveInvalidData(int rowId)
		{
			bool result;

			using (var sqlConnection = new SqlConnection(DatabaseHelper.ConnectionString))
			{
				sqlConnection.Open();

				SqlParameter[] queryRowId =
				{
					new SqlParameter("@RowId", SqlDbType.Int){ Value = rowId }
				};

				using (SqlCommand cmd = new SqlCommand(DataAccessLayer.AssaDoor.ImporterQueries.DoesImportHaveInvalidDataWithRowIdExist, sqlConnection))
				{
					cmd.CommandType = CommandType.StoredProcedure;
					cmd.Parameters.AddRange(queryRowId);

					result = Convert.ToBoolean(cmd.ExecuteScalar());
				}
			}

			return result;
		}

		public void UpdateImportDataRow(string xml)
		{
			using (var sqlConnection = new SqlConnection(DatabaseHelper.ConnectionString))
			{
				sqlConnection.Open();

				SqlParameter[] insertInvalidData =
				{
					new SqlParameter("@InvalidData", SqlDbType.Xml){ Value = xml }
				};

				using (SqlCommand cmd = new SqlCommand(ImportTableQueries.UpdateRowData, sqlConnection))
				{
					cmd.CommandType = CommandType.StoredProcedure;
					cmd.Parameters.AddRange(insertInvalidData);
					cmd.ExecuteNonQuery();
				}
			}
		}

		public int ImportValidUserDetailsToDatabase(int opId)
		{
			int newUserId;

			// The {0} placeholder is not filled in here; the text goes to the procedure as it
			// stands.
			string netBeforeImport = Lang.LoadString((int)Language.LanguageIds.ActivityLogBeforeImport) + " {0} " + Lang.LoadString((int)Language.LanguageIds.ActivityLogImportSummary);
			// Read from the registry on every call and sent as 1 or 0 in @ActivityLogDefaultValue.
			var activityOnByDefault = RegistryFunctions.ReadBooleanFromRegistry(RegistryFunctions.GetRegistryKey("SOFTWARE\\ZallerenNet2"), "ActivityLog");
			string systemEngineerRights = this.deleteExistingUsers ? GetNet2SystemEngineers() : string.Empty;

			using (var sqlConnection = new SqlConnection(DatabaseHelper.ConnectionString))
			{
				sqlConnection.Open();

				using (SqlCommand importDataCommand = new SqlCommand(ImportTableQueries.InsertImportData, sqlConnection))
				{
					SqlParameter[] importParams =
					{
						new SqlParameter("@RemoveExistingUsers", SqlDbType.Bit){ Value = this.deleteExistingUsers },
						new SqlParameter("@ActivityLogDefaultValue", SqlDbType.Bit){ Value = activityOnByDefault ? 1 : 0 },
						new SqlParameter("@OpID", SqlDbType.Int){ Value = opId },
						new SqlParameter("@NetBeforeImport", SqlDbType.NVarChar){ Value = netBeforeImport},
						new SqlParameter("@SystemEngineerRights", SqlDbType.NVarChar){ Value = systemEngineerRights},
						new SqlParameter("@NewUserDbId", SqlDbType.Int){ Direction = ParameterDirection.Output }
					};
					importDataCommand.CommandType = CommandType.StoredProcedure;
					// Set to 1000 seconds, instead of SqlCommand's 30-second default, because this
					// single call performs the whole insert.
					importDataCommand.CommandTimeout = 1000;
					importDataCommand.Parameters.AddRange(importParams);
					importDataCommand.ExecuteNonQuery();

					// Output parameters can only be read after ExecuteNonQuery has returned.
					newUserId = Convert.ToInt32(importDataCommand.Parameters["@NewUserDbId"].Value);
				}
			}

			return newUserId;
		}

		/// <summary>
		/// Runs ClearTempTables so that a new import starts from empty import tables.
		/// </summary>
		public void ResetImportTables()
		{
			using (var sqlConnection = new SqlConnection(DatabaseHelper.ConnectionString))
			{
				sqlConnection.Open();

				using (SqlCommand cmd = new SqlCommand(ImportTableQueries.ClearTempTables, sqlConnection))
				{
					cmd.CommandType = CommandType.StoredProcedure;
					cmd.ExecuteNonQuery();
				}
			}
		}

		public void UpdateExcludedFlag(bool excluded, int rowId = 0)
		{
			using (var sqlConnection = new SqlConnection(DatabaseHelper.ConnectionString))
			{
				sqlConnection.Open();

				using (SqlCommand cmd = new SqlCommand(DataAccessLayer.AssaDoor.ImporterQueries.SetExcludedFlagById, sqlConnection))
				{
					SqlParameter[] excludedFlagParams =
					{
						new SqlParameter("@RowId", SqlDbType.Int){ Value = rowId },
						new SqlParameter("@Excluded", SqlDbType.Bit){ Value = excluded ? 1 : 0 },
					};

					cmd.CommandType = CommandType.StoredProcedure;
					cmd.Parameters.AddRange(excludedFlagParams);
					cmd.ExecuteNonQuery();
				}
			}
		}

		/// <summary>
		/// Sends one XML batch to ImportData on a connection of its own.
		/// </summary>
		private static bool ImportUserBatch(string xmlString)
		{
			bool output;

			using (var sqlConnection = new SqlConnection(DatabaseHelper.ConnectionString))
			{
				sqlConnection.Open();

				using (SqlCommand importDataCommand = new SqlCommand(ImporterQueries.ImportData, sqlConnection))
				{
					importDataCommand.CommandType = CommandType.StoredProcedure;
					importDataCommand.Parameters.Add(new SqlParameter("@XmlString", SqlDbType.Xml) { Value = xmlString });
					// ExecuteNonQuery returns the number of rows affected, and any non-zero count
					// converts to true. A count of 0 gives false, which makes
					// ImportFileForValidation throw.
					output = Convert.ToBoolean(importDataCommand.ExecuteNonQuery());
				}
			}

			return output;
		}

		/// <summary>
		/// Builds a colon-separated list of security-level identities; for example, ids 3 and 7
		/// give "3:7". An empty table gives an empty string.
		/// </summary>
		private static string GetNet2SystemEngineers()
		{
			var finalRights = new List<int>();
			using (var dsSystemLevels = DataProvider.GetDataSet(SmartTraqSecurityQueries.SelectSystemLevels))
			{
				if (dsSystemLevels.Tables[0].Rows.Count > 0)
				{
					// Each Rights value is decrypted and the text from index 6 on is parsed as an
					// integer. Text shorter than 6 characters makes Substring throw, and a
					// non-numeric tail makes Convert.ToInt32 throw.
					finalRights.AddRange(dsSystemLevels.Tables[0]
				.Rows.Cast<DataRow>()
				.Select(dr => new
					{
						dr,
						sRights = Net2Encryption.RijndaelDecrypt(dr["Rights"].ToString())
					})
				.Select(c => new
					{
						c,
						iRights = Convert.ToInt32(c.sRights.Substring(6))
					})
				.Where(c => ((c.iRights & 0) == 0))
				.Select(c => Convert.ToInt32(c.c.dr[SmartTraqSecurityQueries.Identity].ToString())));
				}
			}

			// string.Join over an empty list returns an empty string, the same value the callers
			// send when not replacing users.
			return string.Join(":", finalRights);
		}

		#region IDisposable Members
		/// <summary>
		/// Hidden from COM. Disposal only sets the flag, because each method here disposes its own
		/// connections and commands in using blocks.
		/// </summary>
		[ComVisible(false)]
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// disposing is ignored, so an explicit Dispose and the finalizer do the same thing.
		/// </summary>
		private void Dispose(bool disposing)
		{
			this._disposed = true;
		}
		#endregion

		/// <summary>
		/// Runs only if Dispose was not called, since Dispose calls GC.SuppressFinalize.
		/// </summary>
		~ImportManager()
		{
			Dispose(false);
		}
	}
}
