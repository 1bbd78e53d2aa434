/*
 * Covers reading a command whose input type is picked by its command name, and grouping door
 * entities by group. The converter is built once with the only two input types it may produce, and
 * each test passes it straight to JsonConvert.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Xunit;
using Zalleren.APIData.Net2;
using Zalleren.APIData.Net2.Commands;
using Zalleren.APIData.Net2.Services;

public class CommandTests
{
    /// <summary>
    /// Only OpenDoorInput and LockdownInput are registered, so a command name with no matching type
    /// cannot be read.
    /// </summary>
    private static readonly CommandJsonConverter Converter =
        new CommandJsonConverter(typeof(OpenDoorInput), typeof(LockdownInput));

    [Fact]
    public void ReadsCommandWithInputTypeFromItsName()
    {
        var command = JsonConvert.DeserializeObject<Command>(
            "{\"commandName\":\"OpenDoor\",\"input\":{\"DoorId\":43},\"output\":{\"Status\":\"Successful\"}}", Converter);

        var input = Assert.IsType<OpenDoorInput>(command.Input);
        Assert.Equal(43, input.DoorId);
        Assert.Equal("OpenDoor", command.CommandName);
        // The status text "Successful" is read into the CommandStatus enum.
        Assert.Equal(CommandStatus.Successful, command.Output.Status);
    }

    [Fact]
    public void UnknownCommandNameIsRejected()
    {
        // CloseDoor has no registered input type, so deserialising fails instead of leaving Input
        // null.
        Assert.Throws<JsonSerializationException>(() =>
            JsonConvert.DeserializeObject<Command>("{\"commandName\":\"CloseDoor\",\"input\":{}}", Converter));
    }

    [Fact]
    public void DoorsAreGroupedByGroupId()
    {
        // ToGroup returns base-typed groups, hence the cast. Groups follow the order in which each
        // GroupId first appears, and doors keep their input order within a group, so door 3 joins
        // group 1 after door 1.
        var groups = DoorDataGroupingService.ToGroup(new List<EntityBase>
        {
            new EntityBase { Id = 1, Name = "A", GroupId = 1, GroupName = "G1" },
            new EntityBase { Id = 2, Name = "B", GroupId = 2, GroupName = "G2" },
            new EntityBase { Id = 3, Name = "C", GroupId = 1, GroupName = "G1" },
        }).Cast<DoorGroupPopulated>().ToList();

        Assert.Equal(new int?[] { 1, 2 }, groups.Select(g => g.GroupId));
        Assert.Equal(new int?[] { 1, 3 }, groups[0].Doors.Select(d => d.Id));
        Assert.Equal("G2", groups[1].GroupName);
    }
}
