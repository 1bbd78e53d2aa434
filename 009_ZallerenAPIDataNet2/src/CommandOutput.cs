using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Zalleren.APIData.Net2
{
    /// <summary>
    /// Defines the output from a <see cref="Command"/>.
    /// </summary>
    /// <remarks>
    /// For a successfully executed command, 
    /// the <see cref="Status"/> will be <see cref="CommandStatus.Success"/> and <see cref="Errors"/> will be <c>null</c>.
    /// Derived classes can contain properties that allow for the output of data to be returned, however will be
    /// <c>null</c> when the command fails. For a command that fails, the <see cref="Status"/> will not be
    /// <see cref="CommandStatus.Success"/> and this will contain additional details as to the cause; in particular, 
    /// the <see cref="Errors"/> property will contain errors discovered during the execution of the command.
    /// </remarks>
    public class CommandOutput
    {
        /// <summary>
        /// Gets or sets the status of this command after it was executed as a <see cref="CommandStatus"/>.
        /// </summary>
        /// <value>The status.</value>
        [EnumDataType(typeof(CommandStatus))]
        [JsonConverter(typeof(StringEnumConverter))]
        public CommandStatus Status { get; set; }

        /// <summary>
        /// Gets or sets a collection containing problems encountered when the command was executed.
        /// </summary>
        /// <value>The errors.</value>
        public IDictionary<string, string[]> Errors { get; set; }
    }
}
