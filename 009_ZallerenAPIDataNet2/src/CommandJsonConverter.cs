using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Zalleren.APIData.Net2
{
    /// <summary>
    /// A json converter that supports serialization and deserialization for <see cref="Command"/> instances.
    /// </summary>
    public class CommandJsonConverter : JsonConverter
    {
        /// <summary>
        /// Holds the array passed in, so later changes to that array are seen here.
        /// </summary>
        private readonly IList<Type> _commandInputTypes;

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandJsonConverter"/> class.
        /// </summary>
        /// <param name="commandInputTypes">The command input types.</param>
        public CommandJsonConverter(params Type[] commandInputTypes)
        {
            // Passing no types gives an empty list, not null.
            _commandInputTypes = commandInputTypes;
        }

        /// <summary>
        /// Determines whether this instance can convert the specified object type.
        /// </summary>
        /// <param name="objectType">Type of the object.</param>
        /// <returns><c>true</c> if this instance can convert the specified object type; otherwise, <c>false</c>.</returns>
        public override bool CanConvert(Type objectType)
        {
            // Matches the exact type only, so a class derived from Command is not handled here.
            return objectType == typeof(Command);
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="CommandJsonConverter"/> can read JSON.
        /// </summary>
        /// <value><c>true</c> if this instance can read; otherwise, <c>false</c>.</value>
        /// <remarks>This converter supports deserialization only. Attempting to serialize a Command
        /// raises a System.NotImplementedException.</remarks>
        public override bool CanRead { get { return true; } }

        /// <summary>
        /// Reads a Command, choosing the input type whose name is the command name followed by
        /// "Input" among the types given to the constructor.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;

            var json = JObject.Load(reader);
            var commandName = (string)json.GetValue(nameof(Command.CommandName), StringComparison.OrdinalIgnoreCase);
            var inputType = commandName == null ? null : _commandInputTypes.FirstOrDefault(t => t.Name == commandName + "Input");
            if (inputType == null)
                throw new JsonSerializationException($"Unknown command \"{commandName}\".");

            var id = json.GetValue(nameof(Command.Id), StringComparison.OrdinalIgnoreCase);
            var input = json.GetValue(nameof(Command.Input), StringComparison.OrdinalIgnoreCase);
            var output = json.GetValue(nameof(Command.Output), StringComparison.OrdinalIgnoreCase);
            return new Command
            {
                Id = id?.ToObject<Guid?>(serializer),
                Input = (CommandInput)input?.ToObject(inputType, serializer),
                Output = output?.ToObject<CommandOutput>(serializer)
            };
        }

        /// <summary>
        /// Writes the JSON representation of the object (not supported).
        /// </summary>
        /// <param name="writer">The <see cref="T:Newtonsoft.Json.JsonWriter" /> to write to.</param>
        /// <param name="value">The value.</param>
        /// <param name="serializer">The calling serializer.</param>
        /// <exception cref="NotImplementedException">Always.</exception>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Any attempt to serialize a Command through this converter fails, so output must be
            // written some other way.
            throw new NotImplementedException();
        }
    }
}
