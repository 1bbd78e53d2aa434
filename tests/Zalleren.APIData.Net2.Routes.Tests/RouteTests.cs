/*
 * Checks the connect route table from end to end. The constructor registers every route over mock
 * services that all share one MockDataStore. Find resolves a verb and URI to a MatchedRoute, and
 * Call runs the matched route function and returns its raw result. The tests cover parameter names
 * taken from the URI, answers drawn from the mock data, named user paths and requests that match
 * nothing.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xunit;
using Zalleren.APIData.Net2;
using Zalleren.APIData.Net2.Mocks;
using Zalleren.APIData.Net2.Routes;
using Zalleren.Comms.HttpMessage;
using Zalleren.Comms.HttpMessage.Routes;

public class RouteTests
{
    private readonly RouteTable _routes = new RouteTable();

    public RouteTests()
    {
        // One store backs every mock service, so data seen through different routes comes from the
        // same source.
        var store = new MockDataStore(0);
        _routes.AddNet2ConnectRoutes(new MockDoorsService(store), new MockDoorGroupsService(store), new MockCommandsService(store),
            new MockUsersService(store), new MockReportsService(store), new MockRollCallReportsService(store),
            new MockDepartmentsService(store), new MockAreaGroupsService(store), new MockAccessLevelsService(store),
            new MockCustomFieldsService(store), new MockNet2ServerSettingsService(store), new MockEventsService(store),
            new MockApiAuthorizationService(store), new MockNet2VersionService(store), new MockTimezonesService(store),
            new MockLockdownService(store), new MockMfaService(store));
    }

    private MatchedRoute Find(Verb verb, string uri) => _routes.FindMatchedRoute(new HttpRequest { Verb = verb, Uri = uri });

    /// <summary>
    /// Matches the request twice, once to get the route and once for the MatchedRoute passed to it.
    /// A null match throws NullReferenceException, and a route that is an action fails the
    /// RouteFunction cast.
    /// </summary>
    private async Task<object> Call(Verb verb, string uri) => await ((RouteFunction)Find(verb, uri).Route).ProcessRouteFunction(Find(verb, uri));

    [Theory]
    [InlineData(Verb.GET, "doors/doorgroup/1/status", "id", "1")]
    [InlineData(Verb.GET, "/v1/users/3/tokens/55", "tokenId", "55")]
    [InlineData(Verb.DELETE, "/departments/4", "department_id", "4")]
    [InlineData(Verb.GET, "/online/v2/customfields/7", "id", "7")]
    [InlineData(Verb.GET, "rollcallreports/2/details/6", "itemid", "6")]
    [InlineData(Verb.GET, "/api/reports/reportItems/1/0/10", "count", "10")]
    public void PatternParametersAreNamedGroups(Verb verb, string uri, string name, string value)
    {
        // UriParams is keyed by the name used in the route's pattern; for example,
        // "/v1/users/3/tokens/55" yields tokenId "55". Paths match with or without a leading
        // slash.
        Assert.Equal(value, Find(verb, uri).UriParams[name]);
    }

    [Fact]
    public async Task RouteAnswersFromItsService()
    {
        // The ids come back in the order the mock store gives them for door group 2.
        Assert.Equal(new int?[] { 72, 73, 78 }, ((IEnumerable<Door>)await Call(Verb.GET, "doors/doorgroup/2")).Select(d => d.Id));
        Assert.Equal("Office", ((Door)await Call(Verb.GET, "doors/id/73")).Name);
        Assert.IsAssignableFrom<IEnumerable<DoorWithStatus>>(await Call(Verb.GET, "doors/status"));
        // The version route returns the bare string, not a wrapped object.
        Assert.Equal("1.6.102", await Call(Verb.GET, "/Net2/System/Version"));
    }

    [Fact]
    public void NamedUserPathsAreNotTakenForAUserId()
    {
        // A numeric segment is taken as the user id, while "summary" and "noDepartment" resolve to
        // routes that capture no user key. Each Find must also succeed, or reading UriParams
        // throws.
        Assert.Equal("3", Find(Verb.GET, "/v1/users/3").UriParams[RouteMappings.USER_KEY]);
        Assert.DoesNotContain(RouteMappings.USER_KEY, Find(Verb.GET, "/v1/users/summary").UriParams.Keys);
        Assert.DoesNotContain(RouteMappings.USER_KEY, Find(Verb.GET, "/v1/users/noDepartment").UriParams.Keys);
    }

    [Theory]
    [InlineData(Verb.GET, "doors/unknown")]
    [InlineData(Verb.GET, "/v1/users/3/tokens/55/extra")]
    [InlineData(Verb.POST, "doors")]
    public void PathOrVerbMatchingNoRouteFindsNothing(Verb verb, string uri)
    {
        // An extra segment or an unregistered verb gives null, not a partial match or an
        // exception.
        Assert.Null(Find(verb, uri));
    }
}
