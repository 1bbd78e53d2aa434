/*
 * Registers two POST routes that cast the request body to its request type and pass it to the MFA
 * service: one asks for a two-factor code to be sent, the other challenges a submitted code.
 */
using System;
using Zalleren.APIData.Net2.Services;
using Zalleren.Comms.HttpMessage;
using Zalleren.Comms.HttpMessage.Routes;

namespace Zalleren.APIData.Net2.Routes
{
    public static class MfaRoutes
    {
        public static void AddMfaServiceRoutes(this RouteTable routeTable, IMfaService mfaService)
        {
            
            routeTable.AddRouteFunction<MfaRequest, MfaAcceptedResponse>(Verb.Post, "/Net2/Api/Mfa/SendTwoFactorCode",
                async (matchedRoute, reqBody) => await mfaService.SendTwoFactorCodeAsync((MfaRequest)reqBody));

            // The service call yields no response value, so this handler awaits it and then
            // returns null as its object result.
            routeTable.AddRouteFunction<MfaChallengeRequest, object>(Verb.Post, "/Net2/Api/Mfa/ChallengeTwoFactorCode",
                async (matchedRoute, reqBody) => { await mfaService.ChallengeTwoFactorCodeAsync((MfaChallengeRequest)reqBody); return null; });
        }
    }
}
