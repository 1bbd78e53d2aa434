using System;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;

namespace Zalleren.APIData.Net2
{
    /// <summary>
    /// Defines a command, which will result in one or more Net2 database changes.
    /// </summary>
    public class Command : DataItem<Guid?>
    {
        /// <summary>
        /// Gets the name of the command based on the <see cref="Input"/> type.
        /// </summary>
        /// <remarks>
        /// Commands are derived from the <see cref="CommandInput"/> class, where they must
        /// follow the naming convention X[Command]Input (e.g. CreateCardTemplateInput). The
        /// [Command]Input suffix is omitted to determine the command name (in the example,
        /// the command name is "CreateCardTemplate").
        /// </remarks>
        public virtual string CommandName
        {
            // Throws if Input is null; for CreateCardTemplateInput the name is
            // "CreateCardTemplate", while a type not ending in "Input" keeps its full name.
            get { return Input.GetType().Name.TrimEnd("Input"); }
        }

        /// <summary>
        /// Gets or sets the command input.
        /// </summary>
        /// <value>The input.</value>
        public CommandInput Input { get; set; }

        /// <summary>
        /// Gets or sets the command output.
        /// </summary>
        /// <value>The output.</value>
        public CommandOutput Output { get; set; }

        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        public override Guid? Id { get; set; }
    }

    /// <summary>
    /// Small, static class containing extensions to the string class.
    /// </summary>
    static class CommandNameExtensions
    {
        /// <summary>
        /// Trims the end of the specified string if it's suffix matches the suffix.  If the string
        /// isn't suffixed with suffixToRemove, the input is returned.
        /// </summary>
        /// <param name="input"></param>
        /// <param name="suffixToRemove"></param>
        /// <returns>Returns the input string that has been trimmed of its suffix.</returns>
        /// <example>
        /// "Hello World".TrimEnd("World");
        /// 
        /// result = "Hello ";
        /// 
        /// </example>
        public static string TrimEnd(this string input, string suffixToRemove)
        {
            // Comparing the entirety of the suffix to remove with the ending segment of 
            // the string of equal length makes this case-sensitive and culture aware.
            if ((input != null) && (suffixToRemove != null) && input.EndsWith(suffixToRemove))
                return input.Substring(0, input.Length - suffixToRemove.Length);

            // Null input, null suffix or no match all return the input unchanged; the comparison
            // is case-sensitive.
            return input;
        }
    }
}
