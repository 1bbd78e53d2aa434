/*
 * Adapts a caller-supplied Newtonsoft.Json serializer to the ISerializer contract, converting
 * objects to and from UTF-8 JSON held in strings or streams. The generic string overloads encode
 * or decode UTF-8 through a MemoryStream and hand off to the matching stream overloads. The
 * non-generic Type overloads call the Newtonsoft serializer directly. Failures are rethrown as
 * SerializationException with the Newtonsoft exception as the inner exception. The deserialize
 * paths catch any JsonException, while the serialize paths catch only JsonSerializationException.
 */
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace Zalleren.Comms
{
    /// <summary>
    /// Defines a serializer that uses newtonsoft.json to serialize/deserialize messages.
    /// </summary>
    public class JsonSerializer : ISerializer
    {
        /// <summary>
        /// Used by every call, so its settings decide the JSON produced and accepted by all
        /// overloads; it is fixed at construction.
        /// </summary>
        private readonly Newtonsoft.Json.JsonSerializer _newtonsoftSerializer;

        /// <inheritdoc />
        public JsonSerializer(Newtonsoft.Json.JsonSerializer newtonsoftSerializer)
        {
            _newtonsoftSerializer = newtonsoftSerializer;
        }

        /// <inheritdoc />
        public T DeserializeObject<T>(string value)
        {
            try
            {
                // The string becomes UTF-8 bytes because the stream overload reads through a
                // StreamReader, which decodes UTF-8 by default.
                using (var memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(value)))
                {
                    return DeserializeObject<T>(memoryStream);
                }
            }
            catch (JsonSerializationException ex)
            {
                throw new SerializationException("Failed to deserialize message.", ex);
            }
        }

        /// <inheritdoc />
        public T DeserializeObject<T>(Stream stream)
        {
            try
            {
                // Disposing the StreamReader also disposes the stream passed in, so a caller
                // cannot reuse that stream after this method returns or throws.
                using (var streamReader = new StreamReader(stream))
                {
                    // ReSharper disable once HeapView.BoxingAllocation
                    return (T) _newtonsoftSerializer.Deserialize(streamReader, typeof(T));
                }
            }
            catch (JsonException ex)
            {
                throw new SerializationException("Failed to deserialize message.", ex);
            }
        }

        /// <inheritdoc />
        public object DeserializeObject(string value, Type type)
        {
            try
            {
                using (var memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(value)))
                {
                    using (var streamReader = new StreamReader(memoryStream))
                    {
                        return _newtonsoftSerializer.Deserialize(streamReader, type);
                    }
                }
            }
            catch (JsonException ex)
            {
                throw new SerializationException("Failed to deserialize message.", ex);
            }
        }

        /// <inheritdoc />
        public string SerializeObject<T>(T value)
        {
            try
            {
                using (var memoryStream = new MemoryStream())
                {
                    // The StreamWriter in the stream overload closes memoryStream when disposed,
                    // but ToArray on a closed MemoryStream still returns the bytes written.
                    SerializeObject(memoryStream, value);

                    return Encoding.UTF8.GetString(memoryStream.ToArray());
                }
            }
            catch (JsonSerializationException ex)
            {
                throw new SerializationException("Failed to serialize message.", ex);
            }
        }

        /// <inheritdoc />
        public void SerializeObject<T>(Stream stream, T value)
        {
            try
            {
                // UTF8Encoding(false) writes no byte order mark, so the string built from these
                // bytes has no leading BOM character; disposing the writer also closes the
                // caller's stream.
                using (var streamWriter = new StreamWriter(stream, new UTF8Encoding(false)))
                {
                    _newtonsoftSerializer.Serialize(streamWriter, value);
                }
            }
            catch (JsonSerializationException ex)
            {
                throw new SerializationException("Failed to serialize message.", ex);
            }
        }

        /// <inheritdoc />
        public string SerializeObject(object value, Type type)
        {
            try
            {
                var stringBuilder = new StringBuilder();

                using (var stringWriter = new StringWriter(stringBuilder))
                {
                    using (var jsonTextWriter = new JsonTextWriter(stringWriter))
                    {
                        // type is passed as the declared type of value, so Newtonsoft uses it
                        // instead of only the runtime type of the object.
                        _newtonsoftSerializer.Serialize(jsonTextWriter, value, type);

                        return stringBuilder.ToString();
                    }
                }
            }
            catch (JsonSerializationException ex)
            {
                throw new SerializationException("Failed to serialize message.", ex);
            }
        }
    }
}
