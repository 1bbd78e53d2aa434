namespace Zalleren.APIData.Net2.Services
{
    // The services the route table and the Web API are given: each joins the narrower
    // interfaces of its area so one object answers every route of that area.

    /// <summary>
    /// Service for querying doors.
    /// </summary>
    public interface IDoorsService : IDoorsQueryService
    {
    }

    /// <summary>
    /// Service for querying door groups.
    /// </summary>
    public interface IDoorGroupsService : IQueryDataService<DoorGroup, int?>
    {
    }

    /// <summary>
    /// Service for querying area groups.
    /// </summary>
    public interface IAreaGroupsService : IQueryDataService<AreaGroup, int?>
    {
    }

    /// <summary>
    /// Service for querying custom field definitions.
    /// </summary>
    public interface ICustomFieldsService : IQueryDataService<CustomFieldName, int?>
    {
    }

    /// <summary>
    /// Service for querying and maintaining departments.
    /// </summary>
    public interface IDepartmentsService : IDepartmentsQueryService, ICreateDataService<Department, int?>,
        IRemoveDataService<Department, int?>, IUpdateDataService<Department, int?>
    {
    }

    /// <summary>
    /// Service for querying and maintaining access levels.
    /// </summary>
    public interface IAccessLevelsService : IAccessLevelsQueryService, IAccessLevelsCreateService,
        IAccessLevelsUpdateService, IAccessLevelsRemoveService
    {
    }

    /// <summary>
    /// Service for querying and maintaining reports and report groups.
    /// </summary>
    public interface IReportsService : IReportsQueryService, ICreateDataService<Report, int?>,
        IRemoveDataService<Report, int?>, IUpdateDataService<Report, int?>
    {
    }

    /// <summary>
    /// Service for querying events.
    /// </summary>
    public interface IEventsService : IEventsQueryService
    {
    }

    /// <summary>
    /// Service for users with their images, tokens, door access rights and departments.
    /// </summary>
    public interface IUsersService : IUsersQueryService, IUserImageService, IUserTokensService,
        IUserDoorAccessRightsService, IUserDepartmentsService, ICreateDataService<User, int?>,
        IDeleteUserService, IUpdateDataService<User, int?>
    {
    }
}
