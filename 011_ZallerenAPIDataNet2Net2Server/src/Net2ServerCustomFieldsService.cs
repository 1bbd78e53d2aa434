using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Threading;
using System.Threading.Tasks;
using Zalleren.APIData.Net2.Services;
using Zalleren.Data.SqlClient;
using Zalleren.Net2.Utils;

namespace Zalleren.APIData.Net2.Net2Server
{
    public class Net2ServerCustomFieldsService : ICustomFieldsService, IQueryDataService<CustomFieldName, int?>, LocalApiInterfaces.ICustomFieldsServiceLocal
    {
        private readonly CancellationToken _abortToken;
        private readonly ISqlClient _sqlClient;
        private readonly ICurrentPrincipalService _currentPrincipal;
        
        public Net2ServerCustomFieldsService(ISqlClient sqlClient, CancellationToken abortToken, ICurrentPrincipalService currentPrincipal)
        {
            _abortToken = abortToken;
            _sqlClient = sqlClient;
            _currentPrincipal = currentPrincipal;
        }

        public async Task<CustomFieldName> GetByIdAsync(int? id)
        {
            try
            {
                const string sql = @"
                    SELECT
                        1000 + Fieldnames.FieldNumber AS Id, Fieldnames.FieldName AS Name
                    FROM
                        Fieldnames
                    WHERE
                        1000 + Fieldnames.FieldNumber = @id
                    ORDER BY
                        Fieldnames.FieldNumber
                ";

                return await _sqlClient.GetSingleAsync<CustomFieldName>(
                    sql, new Dictionary<string, object> { { "id", id } }, _abortToken
                );
            }
            catch (KeyNotFoundException)
            {

                throw new DataServiceDataNotFoundException();
            }
        }

        public async Task<IEnumerable<CustomFieldName>> GetAllAsync()
        {
            const string sql = @"
                SELECT
                    1000 + Fieldnames.FieldNumber AS Id, Fieldnames.FieldName AS Name
                FROM
                    Fieldnames
                ORDER BY
                    Fieldnames.FieldNumber
            ";

            return await _sqlClient.GetCollectionAsync<CustomFieldName>(sql, _abortToken);
        }

        /// <summary>
        /// Edits a custom field name.
        /// </summary>
        /// <param name="fieldId"> Id relating to the custom field </param>
        /// <param name="newName"> The value the custom field will be set to </param>
        /// <returns> Returns true on a successful save.
        /// Throws an ArgumentOutOfRangeException if fieldId is out of bounds or the newName is too long,
        /// and an Exception if the update fails.
        /// </returns>
        public bool SetFieldName(int fieldId, string newName)
        {
            var success = false;
            if (fieldId < 1 || fieldId > 7) throw new ArgumentOutOfRangeException("fieldId", "Out of Range");
            if (newName.Length > 32) throw new ArgumentOutOfRangeException("newName", "Exceeds 32 CHAR WIDTH");
            try
            {
                success = SetFieldnameDb(fieldId, newName);
                if (!success)
                    throw new Exception($"Failed to update custom field name ID {fieldId} with new name '{newName}'");
            }
            catch
            {
                throw new Exception($"Failed to update custom field name ID {fieldId} with new name '{newName}'");
            }
            return success;
        }
        /// <summary>
        /// Renames the field and reads it back, as the Local API's custom field rename does
        /// (UsersController.DepartmentsAndSetters.cs). Where show-on-photo is stored is not in the source: the given SQL
        /// and upd_setFieldname set the name only, so showOnPhoto is not written.
        /// </summary>
        public async Task<CustomFieldName> SetCustomFieldName(int fieldId, string newName, bool showOnPhoto)
        {
            SetFieldName(fieldId, newName);
            return await GetByIdAsync(fieldId);
        }

        /// <summary>
        /// Handles setting a custom field name in the database
        /// </summary>
        /// <param name="fieldId"> Id relating to the custom field </param>
        /// <param name="value"> The value the custom field will be set to </param>
        /// <returns>
        /// bool: If successfully updating the database
        /// </returns>
        private bool SetFieldnameDb(int fieldId, string value)
        {
            var success = false;
            try
            {
                var parameters = new[]
                {
                    new SqlParameter("@fieldId", SqlDbType.Int) { Value = fieldId },
                    new SqlParameter("@value", SqlDbType.NVarChar) { Value = value }
                };
                const string sql = "upd_setFieldname";
                DataProvider.ExecuteScalar(sql, parameters);
                success = true;
            }
            catch (SqlException)
            {
                success = false;
            }
            catch (Exception)
            {
                success = false;
            }
            return success;
        }


    }

}
