namespace Zalleren.APIData.Net2
{
    /// <summary>
    /// Defines the input to a <see cref="Command"/>.
    /// </summary>
    /// <remarks>
    /// It is important that derived types follow the naming convention X[Command]Input, otherwise
    /// the polymorphism will fail. This results from the <see cref="Command.CommandName"/> determined
    /// based on the name of the input.
    /// </remarks>
    public abstract class CommandInput
    {
    }
}
