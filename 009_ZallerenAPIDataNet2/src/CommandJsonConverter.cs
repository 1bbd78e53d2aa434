using System;
using System.Collections.Generic;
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
