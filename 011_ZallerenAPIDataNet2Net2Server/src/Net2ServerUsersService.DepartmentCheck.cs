/*
 * Checks that a department exists by looking it up by id through the shared SQL client, turning a
 * KeyNotFoundException from that lookup into a validation error.
 */
using AutoMapper;
using Newtonsoft.Json;
using Zalleren.APIData.Net2.Net2Server.LocalApiInterfaces;
using Zalleren.APIData.Net2.Services;
using Zalleren.Net2.Core;
using Zalleren.Net2.Utils;
using System;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Threading.Tasks;
using UserModel = Zalleren.APIData.Net2.User;
using Zalleren.APIData.Net2.Net2Server.MappingProfiles;

namespace Zalleren.APIData.Net2.Net2Server
{
    public partial class Net2ServerUsersService : IUsersServiceLocal,
        IUsersService,
        IUserImageService,
        IUsersQueryService,
        IQueryDataService<UserModel, int?>,
        IUserTokensService,
        IUserDoorAccessRightsService,
        IUserDepartmentsService,
        ICreateDataService<UserModel, int?>,
        IDeleteUserService,
        IRemoveDataService<UserModel, int?>,
        IUpdateDataService<UserModel, int?>
    {
        /// <summary>
        /// Returns nothing on success; callers learn the department exists only because no
        /// exception escapes.
        /// </summary>
        async Task CheckDepartment(Department department)
        {
            try
            {
                // The fetched row is discarded, and the service's abort token lets the query be
                // cancelled.
                await _sqlClient.GetSingleAsync<Department>(
                   Sql.Users.DepartmentById,
                   new Dictionary<string, object>
                   {
                        { "@departmentId", department.Id }
                   },
                   _abortToken).ConfigureAwait(false);
            }
            catch (KeyNotFoundException)
            {
                // The error is keyed "department" and quotes the name, not the searched id; other
                // exceptions propagate unchanged.
                throw new DataServiceDataValidationException(new Dictionary<string, string[]>
                {
                    { "department", new[] { $"Department Not Found with Name : {department.Name}." } }
                });
            }
        }
    }
}
