using System.Linq;
using System.Threading.Tasks;
using Xunit;
using Zalleren.APIData;
using Zalleren.APIData.Net2;
using Zalleren.APIData.Net2.Commands;
using Zalleren.APIData.Net2.Mocks;
using Zalleren.APIData.Net2.Services;

public class MockServiceTests
{
    private readonly MockDataStore _store = new MockDataStore(0);

    [Fact]
    public async Task DoorsServiceFindsDoorsAndGroupsThem()
    {
        IDoorsService doors = new MockDoorsService(_store);

        Assert.Equal("Office", (await doors.GetByIdAsync(73)).Name);
        Assert.Equal(new int?[] { 43, 71, 74, 76, 77 }, (await doors.GetDoorsInDoorGroupAsync(1)).Select(d => d.Id));
        Assert.Equal(new int?[] { 75, 79 }, (await doors.GetDoorsInNoDoorGroupAsync()).Select(d => d.Id));
        var groups = (await doors.GetDoorEntitiesAsync(true)).Cast<DoorGroupPopulated>().ToList();
        Assert.Equal("Test Door Group", groups.Single(g => g.GroupId == 1).GroupName);
        Assert.Equal("", groups.Single(g => g.GroupId == 0).GroupName);
        await Assert.ThrowsAsync<DataServiceDataNotFoundException>(() => doors.GetByIdAsync(1));
    }

    [Fact]
    public async Task UsersServiceAnswersThroughEachUserInterface()
    {
        IUsersService users = new MockUsersService(_store);

        var full = await users.GetFullUserInformation(1);
        Assert.Equal("Test Department", full.Department.Name);
        Assert.Equal(new int?[] { 53, 54 }, full.UserTokens.Select(t => t.Id));
        Assert.Equal(new[] { 3 }, (await ((IUserDoorAccessRightsService)users).GetDoorAccessPermissionsByUser(6)).AccessLevels);
        Assert.Equal(new int?[] { 6 }, (await users.GetUsersInNoDepartmentAsync()).Select(u => u.Id));

        var token = await ((IUserTokensService)users).AddUserTokenAsync(6, new UserToken { TokenValue = " 000123 ", TokenType = UserTokenTypes.Card });
        Assert.Equal(123, token.Id);
        var duplicate = await Assert.ThrowsAsync<DataServiceDataValidationException>(() =>
            ((IUserTokensService)users).AddUserTokenAsync(5, new UserToken { TokenValue = "123", TokenType = UserTokenTypes.Card }));
        Assert.Contains("Token", duplicate.ValidationErrors.Keys);
    }

    [Fact]
    public async Task TokenValueBeyondAnIntIsAdded()
    {
        IUserTokensService tokens = new MockUsersService(_store);

        var token = await tokens.AddUserTokenAsync(6, new UserToken { TokenValue = "4294967297", TokenType = UserTokenTypes.Card });

        Assert.Equal(1, token.Id);
    }

    [Fact]
    public async Task TimezoneUpdateKeepsItsOwnName()
    {
        ITimezonesService timezones = new MockTimezonesService(_store);

        await timezones.UpdateAsync(2, new TimezoneDetail { Id = 2, Name = "9 to 5", Timeslots = new Timeslot[0] });

        Assert.Empty((await timezones.GetTimezoneDetailAsync(2)).Timeslots);
    }

    [Fact]
    public async Task FullInformationOfAUserInNoDepartmentHasNoDepartment()
    {
        IUsersService users = new MockUsersService(_store);

        var full = await users.GetFullUserInformation(6);

        Assert.Equal(6, full.Id);
        Assert.Null(full.Department);
    }

    [Fact]
    public async Task UserUpdateRejectsPinOfWrongLengthOrInUse()
    {
        IUsersService users = new MockUsersService(_store);

        var error = await Assert.ThrowsAsync<DataServiceDataValidationException>(() =>
            users.UpdateAsync(2, new User { Id = 2, PIN = "1234567" }));
        Assert.Equal(2, error.ValidationErrors["PIN"].Length);
        await users.UpdateAsync(2, new User { Id = 2, PIN = "4321" });
        Assert.Equal("4321", (await users.GetByIdAsync(2)).PIN);
    }

    [Fact]
    public async Task AuthorizationAsksForMfaThenAcceptsTheChallengeAndRefreshToken()
    {
        IApiAuthorizationService auth = new MockApiAuthorizationService(_store);
        IMfaService mfa = new MockMfaService(_store);

        var mfaRequired = await Assert.ThrowsAsync<MfaRequiredException>(() =>
            auth.RequestApiAccessAsync(new AuthorizationRequest { ClientId = "your-client-id", Username = "Web 2" }));
        var challenge = mfaRequired.ResponseDetails.ChallengeToken;
        await mfa.ChallengeTwoFactorCodeAsync(new MfaChallengeRequest { ChallengeToken = challenge, Code = "Web 2" });
        await Assert.ThrowsAsync<DataServiceDataValidationException>(() =>
            mfa.ChallengeTwoFactorCodeAsync(new MfaChallengeRequest { ChallengeToken = challenge, Code = "wrong" }));

        var granted = await auth.RequestApiAccessAsync(new AuthorizationRequest { ClientId = "your-client-id", ChallengeToken = challenge, GenerateRefreshToken = true });
        Assert.Equal(OperatorRights.Guard, granted.Claims.Role);

        var refreshed = await auth.RequestApiAccessAsync(new AuthorizationRequest { ClientId = "app", RefreshToken = granted.RefreshToken });
        Assert.Equal(3, refreshed.Claims.Id);
        await auth.RevokeApiAccessAsync(granted.RefreshToken);
        await Assert.ThrowsAsync<DataServiceUnauthorizedException>(() =>
            auth.RequestApiAccessAsync(new AuthorizationRequest { ClientId = "app", RefreshToken = granted.RefreshToken }));
    }

    [Fact]
    public async Task LockdownCommandChangesLockdownStatus()
    {
        ICommandsService commands = new MockCommandsService(_store);
        ILockdownService lockdown = new MockLockdownService(_store);

        var command = await commands.TriggerLockdownAsync(new LockdownInput { Lockdown = true });

        Assert.Equal("Lockdown", command.CommandName);
        Assert.Equal(1, (await lockdown.GetLockdownStatusAsync()).RuleType);
        Assert.All(await lockdown.GetLockdownSummaryAsync(), s => Assert.True(s.LockdownStatus));
        await Assert.ThrowsAsync<DataServiceDataValidationException>(() => commands.OpenDoorAsync(new OpenDoorInput { DoorId = 1 }));
    }

    [Fact]
    public async Task AccessLevelsProtectBuiltInLevelsAndUniqueNames()
    {
        IAccessLevelsService levels = new MockAccessLevelsService(_store);

        await Assert.ThrowsAsync<DataServiceDataValidationException>(() => levels.RemoveAsync(2));
        await Assert.ThrowsAsync<DataServiceDataValidationException>(() => levels.AddAsync(new AccessLevelDetail { Name = "AL 3" }));
        var added = await levels.AddAsync(new AccessLevelDetail { Name = "New" });
        Assert.Equal(4, added.Id);
        await levels.RemoveAsync(3);
        await Assert.ThrowsAsync<DataServiceDataNotFoundException>(() => levels.GetByIdAsync(3));
    }

    [Fact]
    public async Task ReportsAndRollCallsAnswerFromTheStore()
    {
        IReportsService reports = new MockReportsService(_store);
        IRollCallReportsService rollCalls = new MockRollCallReportsService(_store);

        Assert.Equal(new int?[] { 48, 49 }, (await reports.GetAllAsync(0)).Take(2).Select(r => r.Id));
        Assert.Equal(5, (await reports.GetReportItemsByIdAsync(1, 0, 10)).Count());
        await Assert.ThrowsAsync<DataServiceDataValidationException>(() => reports.RemoveAsync(1));

        var safe = new RollCallReportSafeUser { Id = 9, Name = "Guard" };
        await rollCalls.AddSafeUserRecordAsync(1, 2, safe);
        await Assert.ThrowsAsync<DataServiceDataConflictException>(() => rollCalls.AddSafeUserRecordAsync(1, 2, safe));
        var added = await rollCalls.AddAsync(new RollCallReport { AreaGroup = new AreaGroup { Id = 48 } });
        Assert.Equal(8, added.Id);
        Assert.Equal(2, (await rollCalls.GetRollCallReportItems(8)).Count());
    }
}
