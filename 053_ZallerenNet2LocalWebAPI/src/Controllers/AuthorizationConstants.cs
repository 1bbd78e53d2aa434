/*
 * Defines a single negative integer constant that other code can reference by name.
 */
namespace Zalleren.Net2.LocalWebApi.Controllers
{
    public static class AuthorizationConstants
    {
        public const int MfaChallengeTokenUserId = -999;
    }
}
