namespace Zalleren.APIData.Net2.Routes
{
    // Path templates and parameter names the route registrations use. The first commit names
    // these constants but does not hold their values: each path below follows the handler comments
    // ("GET /v1/users/{userId}") or the literal paths of its sibling routes, and each parameter
    // name is the one its handler reads from MatchedRoute.UriParams.

    /// <summary>
    /// Paths of the user routes.
    /// </summary>
    public static class RoutePath
    {
        public const string V1_USERS = "/v1/users";
        public const string V1_USER_BY_ID = "/v1/users/{" + RouteMappings.USER_KEY + ":int}";
        public const string V1_USER_PURGE_BY_ID = "/v1/users/{" + RouteMappings.USER_KEY + ":int}/purge";
        public const string V1_USERS_SUMMARY = "/v1/users/summary";
        public const string V1_USERS_FULL = "/v1/users/{" + RouteMappings.USER_KEY + ":int}/full";
        public const string V1_USER_DOOR_ACCESS_RIGHTS_BY_ID = "/v1/users/{" + RouteMappings.USER_KEY + ":int}/doorAccessRights";
        public const string V1_USER_IMAGE_BY_ID = "/v1/users/{" + RouteMappings.USER_KEY + ":int}/image";
        public const string V1_USER_DEPARTMENTS_BY_ID = "/v1/users/{" + RouteMappings.USER_KEY + ":int}/department";
        public const string V1_USER_TOKENS = "/v1/users/{" + RouteMappings.USER_KEY + ":int}/tokens";
        public const string V1_USER_TOKENS_BY_ID = "/v1/users/{" + RouteMappings.USER_KEY + ":int}/tokens/{" + RouteMappings.USER_TOKEN_KEY + "}";
        public const string V1_USERS_NO_DEPARTMENT = "/v1/users/noDepartment";
        public const string V1_USERS_IN_DEPARTMENT = "/v1/users/{" + RouteMappings.DEPARTMENT_KEY + "}/department";
    }

    /// <summary>
    /// Names of the parameters in the user paths.
    /// </summary>
    public static class RouteMappings
    {
        public const string USER_KEY = "userId";
        public const string USER_TOKEN_KEY = "tokenId";
        public const string DEPARTMENT_KEY = "departmentId";
    }

    /// <summary>
    /// Paths of the access level routes.
    /// </summary>
    public static class Route
    {
        public static class Members
        {
            public const string AccessLevelsIDParameter = "id";
            public const string AccessLevels = "/v1/accesslevels";
            public const string AccessLevel = "/v1/accesslevels/{" + AccessLevelsIDParameter + "}";
            public const string AccessLevelDetail = "/v1/accesslevels/{" + AccessLevelsIDParameter + "}/detail";
            public const string UpdateAccessLevels = "/v1/accesslevels";
            public const string UpdateAccessLevel = "/v1/accesslevels/detail";
            public const string ActiveAreas = "/v1/activeareas";
        }
    }

    /// <summary>
    /// Paths of the timezone and custom day type routes; each reads the parameter "id".
    /// </summary>
    public static class Timezones
    {
        public const string TimezonesV1 = "/v1/timezones";
        public const string TimezoneByIdV1 = "/v1/timezones/{id}";
        public const string TimezoneDetailByIdV1 = "/v1/timezones/{id}/detail";
        public const string CustomDayTypesV1 = "/v1/customdaytypes";
        public const string CustomDayTypeByIdV1 = "/v1/customdaytypes/{id}";
    }

    /// <summary>
    /// Paths of the lockdown routes.
    /// </summary>
    public static class Net2Paths
    {
        public const string Lockdowns = "/Net2/Lockdowns";
        public const string LockdownStatus = "/Net2/Lockdowns/Status";
        public const string LockdownRulesExist = "/Net2/Lockdowns/RulesExist";
    }

    /// <summary>
    /// Path of the version route.
    /// </summary>
    public static class UrlPaths
    {
        public const string Version = "/Net2/System/Version";
    }

    /// <summary>
    /// Paths of the door group routes.
    /// </summary>
    public static partial class DoorGroupsRoutes
    {
        private const string IdPathParameter = "id";
        private const string AllPath = "/api/door_groups";
        private const string IdPath = AllPath + "/{" + IdPathParameter + "}";
    }

    /// <summary>
    /// Request header names the routes read.
    /// </summary>
    public static class HttpHeader
    {
        public const string IfNoneMatch = "If-None-Match";
    }
}
