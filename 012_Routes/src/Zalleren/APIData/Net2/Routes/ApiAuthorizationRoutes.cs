/*
 * Registers two API-access endpoints, revoke and request, and each one passes straight through to
 * the authorization service.
 */
using Zalleren.APIData.Net2.Services;
using Zalleren.Comms.HttpMessage;
using Zalleren.Comms.HttpMessage.Routes;

namespace Zalleren.APIData.Net2.Routes
{
    public static class ApiAuthorizationRoutes
    {
        public static void AddAuthorizationServiceRoutes(this RouteTable routeTable, IApiAuthorizationService authorizationService)
        {
            // The key to revoke is read from the apiKey URI parameter.
            routeTable.AddRouteAction(Verb.Delete, "/api/authorization/revoke", async (_) => await authorizationService.RevokeApiAccessAsync(_.UriParams["apiKey"]));

            // The body is cast to AuthorizationRequest, and the service's AuthorizationResponse
            // becomes the reply.
            routeTable.AddRouteFunction<AuthorizationRequest, AuthorizationResponse>(Verb.Put, "/api/authorization/request", async (_, reqBody) =>
                await authorizationService.RequestApiAccessAsync((AuthorizationRequest)reqBody));
        }
    }
}
