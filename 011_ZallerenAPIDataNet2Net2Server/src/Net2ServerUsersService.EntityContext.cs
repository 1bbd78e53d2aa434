/*
 * Creates, updates and reads users along with their tokens, door access permissions and
 * departments. User-level changes go through the entity Context: the API model is checked, mapped
 * onto the loaded core entity, passed to Update and saved, and the personnel database is then
 * recompiled. AddAsync builds on the bulk add and then sets the department and permissions,
 * removing the new user if either step fails. Token changes and deletions first look up the stored
 * token under the given user. Validation failures raise DataServiceDataValidationException with
 * errors keyed by field name.
 */
using AutoMapper;
using Zalleren.APIData;
using Zalleren.APIData.Net2;
using Zalleren.APIData.Net2.Net2Server.LocalApiInterfaces;
using Zalleren.APIData.Net2.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Zalleren.APIData.Net2.Net2Server
{
  public partial class Net2ServerUsersService : 
    IUsersServiceLocal,
    IUsersService,
    IUserImageService,
    IUsersQueryService,
    IQueryDataService<User, int?>,
    IUserTokensService,
    IUserDoorAccessRightsService,
    IUserDepartmentsService,
    ICreateDataService<User, int?>,
    IDeleteUserService,
    IRemoveDataService<User, int?>,
    IUpdateDataService<User, int?>
  {
    public async Task<User> AddAsync(User item)
    {
      Net2ServerUsersService serverUsersService = this;
      // PIN length and access level are checked before anything is written, so a rejected item
      // creates no record.
      serverUsersService.ValidatePinLength(item);
      await serverUsersService.ValidateAccessLevelExists(item.Access_Level);
      // The single item goes through the bulk path, and the one user it returns supplies the
      // Record_ID that the next steps need.
      User user = (await serverUsersService.AddBulkAsync(new User[1]
      {
        item
      })).First<User>();
      // Department and permissions can only be written once the user exists; if either fails, the
      // new user is removed and the original exception is rethrown with its stack intact.
      try
      {
        await serverUsersService.UpdateUserDepartment(user.Record_ID, user.Department);
        await serverUsersService.UpdateUserDoorAccessPermissions(user.Record_ID, item.DoorPermissions);
      }
      catch
      {
        await serverUsersService.RemoveUser(user.Record_ID);
        throw;
      }
      // The user is reloaded so the result reflects the department and permission writes, not just
      // the bulk-add output.
      User user2 = await serverUsersService.GetAsync(user.Record_ID);
      serverUsersService.CompilePersonnelDatabase(true);
      return user2;
    }

    public async Task UpdateAsync(int? id, User item)
    {
      Net2ServerUsersService serverUsersService = this;
      serverUsersService.ValidatePinLength(item);
      await serverUsersService.ValidateAccessLevelExists(item.Access_Level);
      // id must have a value; a null id makes id.Value throw InvalidOperationException before any
      // lookup.
      Zalleren.Net2.Core.User user = await serverUsersService.Context.GetUserAsync(id.Value);
      await serverUsersService.ValidateDepartmentExists(item.Department);
      serverUsersService.MapBeforeSave(item, user);
      serverUsersService.Context.Update(user);
      await serverUsersService.Context.SaveUpdatedAsync().ConfigureAwait(false);
      serverUsersService.MapAfterSave(item, user);
      // The caller's item receives the stored record ID after the save.
      item.Record_ID = user.RecordID.Value;
      // Each of these two calls reloads and saves the user again; the permissions update also
      // compiles the personnel database, so the compile below is a second one.
      await serverUsersService.UpdateUserDepartment(user.RecordID.Value, item.Department);
      await serverUsersService.UpdateUserDoorAccessPermissions(user.RecordID.Value, item.DoorPermissions);
      serverUsersService.CompilePersonnelDatabase(true);
    }

    public async Task<IEnumerable<UserToken>> GetUserTokensAsync(int userId)
    {
      Net2ServerUsersService serverUsersService = this;
      IList<Zalleren.Net2.Core.UserToken> obj = await serverUsersService.GetUserTokens(userId);
      return serverUsersService.Context.Mapper.Map<IList<UserToken>>(obj);
    }

    public async Task<UserToken> GetUserTokenByTokenIdAsync(int userId, int tokenId)
    {
      Net2ServerUsersService serverUsersService = this;
      // A token ID with no match gives FirstOrDefault a null; the check below treats either a null
      // result or a Record_ID of 0 as not found.
      UserToken userToken = serverUsersService.Context.Mapper.Map<UserToken>((await serverUsersService.GetUserTokens(userId)).FirstOrDefault<Zalleren.Net2.Core.UserToken>(t => t.RecordID == (int?) tokenId));
      return userToken != null && userToken.Record_ID != 0 ? userToken : throw new NotFoundException(GetNetworkUserText.GetUserTokenDetailsErrorSingleTokenNotFound, tokenId, userId);
    }

    public async Task UpdateUserTokenAsync(int userId, UserToken token)
    {
      Net2ServerUsersService serverUsersService = this;
      serverUsersService.ValidateTokenSite(token);
      // The mapped token takes UserID, RecordID and DateLastUsed from the route and the stored
      // token, so the caller cannot change them.
      Zalleren.Net2.Core.UserToken t = serverUsersService.Context.Mapper.Map<Zalleren.Net2.Core.UserToken>(token);
      t.UserID = userId;
      Zalleren.Net2.Core.UserToken userToken = await serverUsersService.GetSingleTokenForUser(userId, token.Record_ID);
      t.RecordID = userToken.RecordID;
      t.DateLastUsed = userToken.DateLastUsed;
      // IsValidChangeToToken compares the stored token with the proposed one; a refusal raises a
      // validation error and nothing is saved.
      if (!serverUsersService.IsValidChangeToToken(userToken, t))
        throw new DataServiceDataValidationException(GetNetworkUserText.GetUserTokenDetailsErrorImmutalbeProperty);
      serverUsersService.Context.Update(t);
      await serverUsersService.Context.SaveUpdatedAsync();
    }

    public async Task DeleteUserTokenAsync(int userId, int tokenId)
    {
      Net2ServerUsersService serverUsersService = this;
      // The result is discarded; the token is looked up under this user before it is deleted by
      // ID.
      await serverUsersService.GetSingleTokenForUser(userId, tokenId);
      serverUsersService.Context.DeleteByID(typeof (Zalleren.Net2.Core.UserToken), tokenId);
      await serverUsersService.Context.SaveDeletedAsync();
    }

    public async Task<UserToken> AddUserTokenAsync(int userId, UserToken token)
    {
      Net2ServerUsersService serverUsersService = this;
      serverUsersService.ValidateTokenSite(token);
      // The result is discarded; the user is loaded before the token is created.
      await serverUsersService.Context.GetUserAsync(userId);
      Zalleren.Net2.Core.UserToken entity = serverUsersService.Context.Mapper.Map<Zalleren.Net2.Core.UserToken>(token);
      entity.UserID = userId;
      serverUsersService.Context.Create(entity);
      await serverUsersService.Context.SaveUpdatedAsync();
      // The save does not return the new record, so the token is found again by UniqueID and Type
      // among the user's tokens.
      Zalleren.Net2.Core.UserToken[] array = (await serverUsersService.Context.GetUserTokensAsync(userId)).Where<Zalleren.Net2.Core.UserToken>(t => t.UniqueID == entity.UniqueID && t.Type == entity.Type).ToArray<Zalleren.Net2.Core.UserToken>();
      // Exactly one match is accepted; for example, two stored tokens with the same UniqueID and
      // Type give a length of 2 and an exception.
      if (array.Length != 1)
        throw new Exception(GetNetworkUserText.GetUserTokenDetailsErrorNoToken);
      return serverUsersService.Context.Mapper.Map<UserToken>(array[0]);
    }

    public async Task<DoorAccessPermissionSet> GetDoorAccessPermissionsByUser(int userId)
    {
      Net2ServerUsersService serverUsersService = this;
      FindUserQuery query = new FindUserQuery()
      {
        UserId = new int?(userId)
      };
      QueriedUser queriedUser = await serverUsersService.QueryFirstOrDefaultAsync(query);
      // The user's stored privilege string is turned into a permission set, with the queried user
      // passed to the mapping as context.
      return serverUsersService.Context.Mapper.Map<DoorAccessPermissionSet>(queriedUser.Device_Access_Privilege, opts => opts.Items.Add(AutoMappingOption.User, queriedUser));
    }

    public async Task UpdateUserDoorAccessPermissions(
      int userId,
      DoorAccessPermissionSet permissions)
    {
      Net2ServerUsersService serverUsersService = this;
      // The whole user is reloaded and saved directly through the context, and the personnel
      // database is recompiled.
      User user = await serverUsersService.GetAsync(userId);
      // The permission set is converted back into the privilege string, with the loaded user given
      // to the mapping as context.
      user.Device_Access_Privilege = serverUsersService.Context.Mapper.Map<string>(permissions, opts => opts.Items.Add(AutoMappingOption.User, user));
      Zalleren.Net2.Core.User coreUser = await serverUsersService.Context.GetUserAsync(userId);
      // The whole API user, including the new privilege string, is copied onto a freshly loaded
      // core entity.
      serverUsersService.MapBeforeSave(user, coreUser);
      serverUsersService.Context.Update(coreUser);
      await serverUsersService.Context.SaveUpdatedAsync().ConfigureAwait(false);
      serverUsersService.CompilePersonnelDatabase(true);
    }

    public async Task UpdateUserDepartmentsAsync(int userId, Department department)
    {
      Net2ServerUsersService serverUsersService = this;
      Zalleren.Net2.Core.User user = await serverUsersService.Context.GetUserAsync(userId);
      // A null department skips the existence check.
      await serverUsersService.ValidateDepartmentExists(department);
      serverUsersService.Context.Mapper.Map(department, user);
      serverUsersService.Context.Update(user);
      await serverUsersService.Context.SaveUpdatedAsync();
    }

    public async Task DeleteUserDepartmentAsync(int userId)
    {
      Net2ServerUsersService serverUsersService = this;
      Zalleren.Net2.Core.User user = await serverUsersService.Context.GetUserAsync(userId);
      user.RecordID = new int?(userId);
      // Clearing DepartmentID to null detaches the user from any department; these department
      // methods do not recompile the personnel database.
      user.DepartmentID = new int?();
      serverUsersService.Context.Update(user);
      await serverUsersService.Context.SaveUpdatedAsync();
    }

    private async Task ValidateAccessLevelExists(int accessLevelId)
    {
      Net2ServerUsersService serverUsersService = this;
      // Only positive IDs are looked up, so 0 or a negative value passes without a check.
      if (accessLevelId > 0)
      {
        QueriedAccessLevel queriedAccessLevel = await serverUsersService.FindAccessLevelByID(accessLevelId);
        // An unknown access level ID is reported under the "Access_Level" key, using a formatted
        // message that includes the ID.
        if (queriedAccessLevel == null)
          throw new DataServiceDataValidationException(new Dictionary<string, string[]>()
          {
            {
              "Access_Level",
              new string[1]
              {
                MCLanguageClass.MCEFormat(MCLanguageClassStrings.MCLNONE, 30634, (MCLanguageClassParam) accessLevelId.ToString(), (MCLanguageClassParam) "Access_Level")
              }
            }
          });
      }
    }

    private void ValidatePinLength(User item)
    {
      // A null or empty PIN is allowed; otherwise the length must match exactly. With _pinLength
      // 4, "1234" passes and "123" fails.
      if (!string.IsNullOrEmpty(item.PIN) && item.PIN.Length != this._pinLength)
        throw new DataServiceDataValidationException(new Dictionary<string, string[]>()
        {
          {
            "PIN",
            new string[1]
            {
              string.Format("The PIN should be {0} characters long.", this._pinLength)
            }
          }
        });
    }

    private async Task ValidateDepartmentExists(Department department)
    {
      Net2ServerUsersService serverUsersService = this;
      // A null department is accepted; otherwise its Record_ID must match an existing department.
      if (department != null)
      {
        QueriedDepartment queriedDepartment = await serverUsersService.FindDepartmentByID(department.Record_ID);
        if (queriedDepartment == null)
          throw new DataServiceDataValidationException(new Dictionary<string, string[]>()
          {
            {
              "Department",
              new string[1]
              {
                MCLanguageClass.MCEFormat(MCLanguageClassStrings.MCLNONE, 30635, (MCLanguageClassParam) department.Record_ID.ToString(), (MCLanguageClassParam) "Department")
              }
            }
          });
      }
    }
  }
}
