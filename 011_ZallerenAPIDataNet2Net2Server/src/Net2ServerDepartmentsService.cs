/*
 * Reads and writes department rows through an injected ISqlClient, passing the one cancellation
 * token given at construction to every query. A KeyNotFoundException from a lookup is rethrown as
 * DataServiceDataNotFoundException. Broken rules are reported as
 * DataServiceDataValidationException, keyed by field name with a code string. Each write checks
 * first: adding looks up the name, removing confirms the row exists and then that it is neither in
 * use nor populated, and updating confirms the row exists before changing it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using Zalleren.Data.SqlClient;

using Zalleren.APIData.Net2.Services;

namespace Zalleren.APIData.Net2.Net2Server
{
    public class Net2ServerDepartmentsService : IDepartmentsService
    {
        /// <summary>
        /// Fixed at construction, so a caller cannot cancel a single call with its own token.
        /// </summary>
        private readonly CancellationToken _abortToken;
        private readonly ISqlClient _sqlClient;
        private readonly ICurrentPrincipalService _currentPrincipal;

        public Net2ServerDepartmentsService(ISqlClient sqlClient, CancellationToken abortToken, ICurrentPrincipalService currentPrincipal)
        {
            _abortToken = abortToken;
            _sqlClient = sqlClient;
            _currentPrincipal = currentPrincipal;
        }

        /// <summary>
        /// The nullable id goes unchanged into the "_id" parameter, and a KeyNotFoundException from
        /// the lookup becomes a not-found error.
        /// </summary>
        public async Task<Department> GetByIdAsync(int? id)
        {
            try
            {
                return await _sqlClient.GetSingleAsync<Department>(Sql.Departments.GetById, new Dictionary<string, object>
                {
                    {"_id", id},
                }, _abortToken);
            }
            catch (KeyNotFoundException)
            {
                throw new DataServiceDataNotFoundException();
            }
        }
        
        public async Task<IEnumerable<Department>> GetAllAsync()
        {
            return await _sqlClient.GetCollectionAsync<Department>(Sql.Departments.GetAll, _abortToken);
        }

        public async Task<IEnumerable<Department>> GetUsersDepartmentsAsync(int userId)
        {
            try
            {
                // The result is thrown away, because the call is only a probe. An unknown user
                // gives not-found instead of an empty department list.
                await _sqlClient.GetSingleAsync<int>(Sql.Departments.UserExists, new Dictionary<string, object>
                {
                    {"_userId", userId},
                }, _abortToken);
            }
            catch (KeyNotFoundException)
            {
                throw new DataServiceDataNotFoundException();
            }
            
            return await _sqlClient.GetCollectionAsync<Department>(Sql.Departments.GetUsersDepartments, new Dictionary<string, object>
            {
                {"_userId", userId},
            }, _abortToken);
        }

        public async Task<Department> AddAsync(Department item)
        {
            try
            {
                Department existingItem = null;
                // The empty catch swallows every failure of the name lookup, including
                // KeyNotFoundException, so only a row that is actually returned blocks the insert.
                try
                {
                    existingItem = await _sqlClient.GetSingleAsync<Department>(Sql.Departments.GetByName, new Dictionary<string, object>{{"_name", item.Name}}, _abortToken);
                }
                catch { }

                if (existingItem != null)
                {
                    throw new DataServiceDataValidationException(new Dictionary<string, string[]>{{"Name", new[] {"nameAlreadyExists"}}});
                }

                await _sqlClient.ExecuteNonQueryAsync(Sql.Departments.AddNewDepartment, new Dictionary<string, object>
                {
                    {"_name", item.Name}
                }, _abortToken);

                // Reads the row back by name so the caller gets the department as stored, not the
                // input object.
                return await _sqlClient.GetSingleAsync<Department>(Sql.Departments.GetByName, new Dictionary<string, object>{{"_name", item.Name}}, _abortToken);
            }
            catch (KeyNotFoundException)
            {
                throw new DataServiceDataNotFoundException();
            }
        }

        public async Task RemoveAsync(int? id)
        {
            try
            {
                // The existence check comes first, so a missing id gives not-found rather than a
                // validation error or a delete that matches nothing.
                await _sqlClient.GetSingleAsync<Department>(Sql.Departments.GetById, new Dictionary<string, object>
                {
                    {"_id", id},
                }, _abortToken);

                // Any non-null scalar counts as "in use". This check runs before the populated
                // check, so a department that is both reports only DepartmentInUse.
                var inUse = await _sqlClient.ExecuteScalarAsync(Sql.Departments.IsDepartmentInUse, new Dictionary<string, object>
                {
                    {"_id", id},
                }, _abortToken);
                if (inUse != null)
                    throw (new DataServiceDataValidationException(new Dictionary<string, string[]>
                    {
                        {"Id", new[] {"DepartmentInUse"}}
                    }));
                
                var populated = await _sqlClient.ExecuteScalarAsync(Sql.Departments.IsDepartmentPopulated, new Dictionary<string, object>
                {
                    {"_id", id},
                }, _abortToken);
                // Throwing here stops the delete below from running on a department that still has
                // members.
                if (populated != null)
                    throw (new DataServiceDataValidationException(new Dictionary<string, string[]>
                    {
                        {"Id", new[] {"DepartmentNotEmpty"}}
                    }));

                await _sqlClient.ExecuteNonQueryAsync(Sql.Departments.DeleteDepartment, new Dictionary<string, object>
                {
                    {"_id", id},
                }, _abortToken);
            }
            catch (KeyNotFoundException)
            {
                throw new DataServiceDataNotFoundException();
            }
        }

        public async Task UpdateAsync(int? id, Department item)
        {
            try
            {
                // Only existence is checked. Unlike AddAsync, no duplicate-name lookup runs before
                // the rename.
                await _sqlClient.GetSingleAsync<Department>(Sql.Departments.GetById, new Dictionary<string, object>
                {
                    {"_id", id},
                }, _abortToken);
                
                await _sqlClient.ExecuteNonQueryAsync(Sql.Departments.UpdateDepartment, new Dictionary<string, object>
                {
                    {"_id", id},
                    {"_name", item.Name}
                }, _abortToken);
            }
            catch (KeyNotFoundException)
            {
                throw new DataServiceDataNotFoundException();
            }
        }
    }
}
