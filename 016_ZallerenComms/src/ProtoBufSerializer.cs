/*
 * Serializes and deserializes messages with protobuf-net's static Serializer, producing binary
 * protobuf data. The string overloads carry that binary data as text by UTF-8 decoding it on
 * serialize and UTF-8 encoding it on deserialize. Unlike the JSON serializer, no exceptions are
 * caught or wrapped here.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using ProtoBuf;

namespace Zalleren.Comms
{
    /// <summary>
    /// Defines a serializer that uses google protobuf to serialize/deserialize messages.
    /// </summary>
    public class ProtoBufSerializer : ISerializer
    {
        /// <inheritdoc />
        public T DeserializeObject<T>(string value)
        {
            using (var memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(value)))
            {
                return DeserializeObject<T>(memoryStream);
            }
        }

        /// <inheritdoc />
        public T DeserializeObject<T>(Stream stream)
        {
            return Serializer.Deserialize<T>(stream);
        }

        /// <inheritdoc />
        public object DeserializeObject(string value, Type type)
        {
            using (var memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(value)))
            {
                return Serializer.Deserialize(type, memoryStream);
            }
        }

        /// <inheritdoc />
        public string SerializeObject<T>(T value)
        {
            using (var memoryStream = new MemoryStream())
            {
                SerializeObject(memoryStream, value);

                return Encoding.UTF8.GetString(memoryStream.ToArray());
            }
        }

        /// <inheritdoc />
        public void SerializeObject<T>(Stream stream, T value)
        {
            Serializer.Serialize(stream, value);
        }

        /// <inheritdoc />
        public string SerializeObject(object value, Type type)
        {
            // Reflection finds the one public Serialize method whose first parameter is a Stream
            // and closes it over the runtime type; Single throws if zero or several methods match,
            // and the lookup is repeated on every call.
            var serializeMethod = typeof(Serializer)
                .GetMethods()
                .Single(mi => mi.Name == nameof(Serializer.Serialize)
                              && mi.GetParameters()[0].ParameterType == typeof(Stream))
                .MakeGenericMethod(type);

            using (var memoryStream = new MemoryStream())
            {
                // The target is null because the method is static; any exception it throws arrives
                // wrapped in a TargetInvocationException.
                serializeMethod.Invoke(null, new[] { memoryStream, value });

                return Encoding.UTF8.GetString(memoryStream.ToArray());
            }
        }
    }
}
