/*
 * Binds user-related REST paths and verbs on a route table to operations of a single users service
 * object that every handler lambda captures. Each handler pulls integer ids from the matched
 * route's URI parameters and casts the service to the capability interface the operation needs. It
 * then awaits that operation. Function routes return a value for the response, while action routes
 * return nothing. The interface casts run only when a request reaches a handler, so a service
 * lacking one registers fine but throws InvalidCastException on that route.
 */
using System;
using System.Collections.Generic;
using System.Security.Claims;
using Zalleren.APIData.Net2.Services;
using Zalleren.Comms.HttpMessage;
using Zalleren.Comms.HttpMessage.Routes;

namespace Zalleren.APIData.Net2.Routes
{
    public static class UsersRoutes
    {
        /// <summary>
        /// Extension method; call it with a service that implements IUsersService plus the remove,
        /// purge, update, create, door-access, image, department, token and query interfaces cast
        /// to below, or the matching routes fail per request.
        /// </summary>
        public static void AddUsersServiceRoutes(this RouteTable routeTable, IUsersService usersService)
        {
            // GET
            routeTable.AddRouteFunction<IEnumerable<User>>(Verb.GET, RoutePath.V1_USERS, async (matchedRoute) =>
            {
                matchedRoute.Request.Headers.TryGetValue(HttpHeader.IfNoneMatch, out string ifNoneMatch);
                return await usersService.GetAllAsync();
            });
            
            // GET /v1/users/{userId}
            routeTable.AddRouteFunction<User>(Verb.GET, RoutePath.V1_USER_BY_ID, async (matchedRoute) =>
            {
                // Int32.Parse on the captured URI segment gives "42" -> 42, throws FormatException
                // for "abc" and OverflowException for "99999999999"; nothing here catches either,
                // so they leave the handler.
                return await usersService.GetByIdAsync(Int32.Parse(matchedRoute.UriParams[RouteMappings.USER_KEY]));
            });

            // DELETE /v1/users/{userId}
            routeTable.AddRouteAction(Verb.DELETE, RoutePath.V1_USER_BY_ID, async (matchedRoute) =>
            {
                // The parsed int converts implicitly to the int? key type, so the service never
                // receives null from this route.
                await ((IRemoveDataService<User,int?>)usersService).RemoveAsync(Int32.Parse(matchedRoute.UriParams[RouteMappings.USER_KEY]));
            });

            // DELETE (purge) user
            routeTable.AddRouteAction(Verb.DELETE, RoutePath.V1_USER_PURGE_BY_ID, async (matchedRoute) =>
            {
                // Purge is reached through its own path and a separate interface, distinct from
                // the plain removal above on the same verb.
                await ((IDeleteUserService)usersService).PurgeAsync(Int32.Parse(matchedRoute.UriParams[RouteMappings.USER_KEY]));
            });

            // PUT /v1/users/{userId}
            routeTable.AddRouteAction<User>(Verb.PUT, RoutePath.V1_USER_BY_ID, async (matchedRoute, reqBody) =>
            {
                // The request body arrives untyped and is cast to User; a body of another runtime
                // type throws InvalidCastException before UpdateAsync runs.
                await ((IUpdateDataService<User,int?>)usersService).UpdateAsync(int.Parse(matchedRoute.UriParams[RouteMappings.USER_KEY]), (User)reqBody);
            });

            // POST /v1/users
            routeTable.AddRouteFunction<User, User>(Verb.POST, RoutePath.V1_USERS, async (matchedRoute, reqBody) =>
            {
                // The object AddAsync returns, not the posted body, becomes the response value.
                return await ((ICreateDataService<User,int?>)usersService).AddAsync((User)reqBody);
            });

            // GET /v1/users/summary
            routeTable.AddRouteFunction<IEnumerable<User>>(Verb.GET, RoutePath.V1_USERS_SUMMARY, async (matchedRoute) =>
            {  
                // Summary data uses the same IEnumerable<User> response type as the full list.
                return await usersService.GetAllUsersSummaryInfoAsync();
            });        
                         
            // GET /v1/users/{userId}/full
            routeTable.AddRouteFunction<UserFull>(Verb.GET, RoutePath.V1_USERS_FULL, async (matchedRoute) =>
            {
                // Returns the UserFull form rather than User for the id taken from the URI.
                return await usersService.GetFullUserInformation(Int32.Parse(matchedRoute.UriParams[RouteMappings.USER_KEY]));
            });     
                   
            // PUT /v1/users/{userId}/doorAccessRights
            routeTable.AddRouteAction<DoorAccessPermissionSet>(Verb.PUT, RoutePath.V1_USER_DOOR_ACCESS_RIGHTS_BY_ID, async (matchedRoute, reqBody) =>
            {                
                // The id comes from the URI while the permission set comes from the body, which is
                // cast to DoorAccessPermissionSet.
                await ((IUserDoorAccessRightsService)usersService).UpdateUserDoorAccessPermissions(Int32.Parse(matchedRoute.UriParams[RouteMappings.USER_KEY]), (DoorAccessPermissionSet)reqBody);
            });        
                 
            // GET /v1/users/{userId}/doorAccessRights
            routeTable.AddRouteFunction<DoorAccessPermissionSet>(Verb.GET, RoutePath.V1_USER_DOOR_ACCESS_RIGHTS_BY_ID, async (matchedRoute) =>
            {
                // Shares its path with the PUT above; only the verb selects read versus replace.
                return await ((IUserDoorAccessRightsService)usersService).GetDoorAccessPermissionsByUser(Int32.Parse(matchedRoute.UriParams[RouteMappings.USER_KEY]));
            });               
                 
            // GET /v1/users/{userId}/image
            routeTable.AddRouteFunction<ETagResult<ImageData>>(Verb.GET, RoutePath.V1_USER_IMAGE_BY_ID, async (matchedRoute) =>
            {
                matchedRoute.Request.Headers.TryGetValue(HttpHeader.IfNoneMatch, out string ifNoneMatch);
                // TryGetValue leaves ifNoneMatch null when the request has no If-None-Match
                // header, so the service receives null in that case; the ETagResult wrapper
                // carries the service's result back as the response.
                return await ((IUserImageService)usersService).GetUserImageAsync(Int32.Parse(matchedRoute.UriParams[RouteMappings.USER_KEY]), ifNoneMatch);
            });

            // PUT /v1/users/{userId}/image
            routeTable.AddRouteAction<ImageData>(Verb.PUT, RoutePath.V1_USER_IMAGE_BY_ID, async (matchedRoute, reqBody) =>
            {
                // Image data is taken from the body cast to ImageData and stored against the user
                // id from the path.
                await ((IUserImageService)usersService).SetUserImageAsync(Int32.Parse(matchedRoute.UriParams[RouteMappings.USER_KEY]), (ImageData)reqBody);
            });

            // DELETE /v1/users/{userId}/image
            routeTable.AddRouteAction(Verb.DELETE, RoutePath.V1_USER_IMAGE_BY_ID, async (matchedRoute) =>
            {
                await ((IUserImageService)usersService).DeleteUserImageAsync(Int32.Parse(matchedRoute.UriParams[RouteMappings.USER_KEY]));
            });
                 
            // PUT /v1/users/{userId}/department
            routeTable.AddRouteAction<Department>(Verb.PUT, RoutePath.V1_USER_DEPARTMENTS_BY_ID, async (matchedRoute, reqBody) =>
            {
                // A single Department body is passed with the user id; the DELETE below on the
                // same path takes only the id.
                await ((IUserDepartmentsService)usersService).UpdateUserDepartmentsAsync(Int32.Parse(matchedRoute.UriParams[RouteMappings.USER_KEY]), (Department)reqBody);
            });

            // DELETE /v1/users/{userId}/department
            routeTable.AddRouteAction(Verb.DELETE, RoutePath.V1_USER_DEPARTMENTS_BY_ID, async (matchedRoute) =>
            {
                await ((IUserDepartmentsService)usersService).DeleteUserDepartmentAsync(Int32.Parse(matchedRoute.UriParams[RouteMappings.USER_KEY]));
            });
        
            // GET /v1/users/{userId}/tokens
            routeTable.AddRouteFunction<IEnumerable<UserToken>>(Verb.GET, RoutePath.V1_USER_TOKENS, async (matchedRoute)=>
            {
                return await ((IUserTokensService)usersService).GetUserTokensAsync(Int32.Parse(matchedRoute.UriParams[RouteMappings.USER_KEY]));
            });
                 
            // POST /v1/users/{userId}/tokens
            routeTable.AddRouteFunction<UserToken, UserToken>(Verb.POST, RoutePath.V1_USER_TOKENS, async (matchedRoute, reqBody) =>
            {
                // Returns the token the service produces, which can differ from the posted body.
                return await((IUserTokensService)usersService).AddUserTokenAsync(Int32.Parse(matchedRoute.UriParams[RouteMappings.USER_KEY]), (UserToken)reqBody);
            });
          
            // GET /v1/users/{userId}/tokens/{tokenId}
            routeTable.AddRouteFunction<UserToken>(Verb.GET, RoutePath.V1_USER_TOKENS_BY_ID, async (matchedRoute) =>
            {
                // Two URI keys are parsed in order, user id first and token id second, matching
                // the service method's parameter order.
                return await ((IUserTokensService)usersService).GetUserTokenByTokenIdAsync(Int32.Parse(matchedRoute.UriParams[RouteMappings.USER_KEY]), Int32.Parse(matchedRoute.UriParams[RouteMappings.USER_TOKEN_KEY]));
            });
           
            // DELETE /v1/users/{userId}/tokens/{tokenId}
            routeTable.AddRouteAction(Verb.DELETE, RoutePath.V1_USER_TOKENS_BY_ID, async (matchedRoute) =>
            {
                // Both ids must parse; a bad token segment throws even when the user id is valid.
                await ((IUserTokensService)usersService).DeleteUserTokenAsync(Int32.Parse(matchedRoute.UriParams[RouteMappings.USER_KEY]),
                    Int32.Parse(matchedRoute.UriParams[RouteMappings.USER_TOKEN_KEY]));

            });

            // PUT /v1/users/{userId}/tokens/{tokenId}
            routeTable.AddRouteAction<UserToken>(Verb.PUT, RoutePath.V1_USER_TOKENS_BY_ID, async (matchedRoute, reqBody) =>
            {
                await ((IUserTokensService)usersService).UpdateUserTokenAsync(Int32.Parse(matchedRoute.UriParams[RouteMappings.USER_KEY]), (UserToken)reqBody);
            });

         
            // GET /v1/users/noDepartment
            routeTable.AddRouteFunction<IEnumerable<User>>(Verb.GET, RoutePath.V1_USERS_NO_DEPARTMENT, async (matchedRoute) =>
            {                
                // Reads no URI parameters, so the handler never reaches Int32.Parse.
                return await ((IUsersQueryService)usersService).GetUsersInNoDepartmentAsync();
            });

            // GET /v1/users/{departmentId}/department
            routeTable.AddRouteFunction<IEnumerable<User>>(Verb.GET, RoutePath.V1_USERS_IN_DEPARTMENT, async (matchedRoute) =>
            {
                // Reads DEPARTMENT_KEY, not USER_KEY, so the numeric segment here is treated as a
                // department id.
                return await ((IUsersQueryService)usersService).GetUsersInDepartmentAsync(Int32.Parse(matchedRoute.UriParams[RouteMappings.DEPARTMENT_KEY]));
            });
        }
    }
}
