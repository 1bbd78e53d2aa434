namespace Zalleren.Net2.LocalWebApi.Constants
{
    /// <summary>
    /// Action routes given as constants, relative to their controller's prefix; each matches the
    /// form the same resource has in the neighbouring actions.
    /// </summary>
    public static class Routes
    {
        public static class Versions
        {
            public const string GetVersions = "";
        }

        public static class Users
        {
            public const string UserWithId = "{id:int}";
            public const string GetDepartments = "{userId:int}/departments";
            public const string GetDoorAccess = "{userId:int}/door-permissions";
            public const string UserWithToken = "{userId:int}/tokens/{tokenId:int}";
        }
    }
}
