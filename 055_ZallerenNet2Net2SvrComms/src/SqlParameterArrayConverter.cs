/*
 * A Json.NET converter that turns a SqlParameter array into a JSON array of objects and back.
 * WriteJson writes each parameter's name, SqlDbType, size and direction as strings, and its value
 * through the serializer. ReadJson builds new parameters from those fields, so any other parameter
 * settings are not carried across.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Zalleren.Net2.Net2SvrComms
{
    public class SqlParameterArrayConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            // Matches only the exact type SqlParameter[]; a List<SqlParameter>, for example, is
            // not handled here.
            return objectType == typeof(SqlParameter[]);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            SqlParameter[] parameters = (SqlParameter[])value;

            writer.WriteStartArray();
            foreach (var parameter in parameters)
            {
                writer.WriteStartObject();
                writer.WritePropertyName("ParameterName");
                writer.WriteValue(parameter.ParameterName);
                writer.WritePropertyName("SqlDbType");
                writer.WriteValue(parameter.SqlDbType.ToString());
                writer.WritePropertyName("Size");
                // Size is written as a string, so 50 becomes "50", and ReadJson turns it back into
                // a number with int.Parse.
                writer.WriteValue(parameter.Size.ToString());
                writer.WritePropertyName("Direction");
                writer.WriteValue(parameter.Direction.ToString());
                writer.WritePropertyName("Value");
                // The value goes through the serializer rather than WriteValue, so complex values
                // are written with the serializer's own settings and converters.
                serializer.Serialize(writer, parameter.Value);
                writer.WriteEndObject();
            }
            writer.WriteEndArray();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            List<SqlParameter> parameterList = new List<SqlParameter>();

            // The loop stops on the EndArray token, which leaves the reader on the array's last
            // token.
            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.EndArray)
                {
                    break;
                }
                if (reader.TokenType == JsonToken.StartObject)
                {
                    string parameterName = null;
                    object parameterValue = null;
                    // These defaults apply when a property is missing: a null name, the zero value
                    // of SqlDbType, Input direction and size 0.
                    SqlDbType sqlDbType = default(SqlDbType);
                    ParameterDirection parameterDirection = ParameterDirection.Input;
                    int size = 0;

                    while (reader.Read() && reader.TokenType != JsonToken.EndObject)
                    {
                        if (reader.TokenType == JsonToken.PropertyName)
                        {
                            string propertyName = reader.Value.ToString();
                            // Moves onto the property's value token so that each case below can
                            // read reader.Value.
                            reader.Read();
                            switch (propertyName)
                            {
                                case "ParameterName":
                                    parameterName = reader.Value.ToString();
                                    break;
                                case "SqlDbType":
                                    // The enum name must match a SqlDbType member, as ToString
                                    // writes it; an unknown name makes Enum.Parse throw.
                                    sqlDbType = (SqlDbType)Enum.Parse(typeof(SqlDbType), reader.Value.ToString());
                                    break;
                                case "Direction":
                                    parameterDirection = (ParameterDirection)Enum.Parse(typeof(ParameterDirection), reader.Value.ToString());
                                    break;
                                case "Size":
                                    size = int.Parse(reader.Value.ToString());
                                    break;
                                case "Value":
                                    // The value is read back as a plain object, so a JSON integer
                                    // such as 5 comes back as a long, not as the original int.
                                    parameterValue = serializer.Deserialize(reader);
                                    break;
                            }
                        }
                    }

                    parameterList.Add(new SqlParameter(parameterName, sqlDbType) { Value = parameterValue, Direction = parameterDirection, Size = size });
                }
            }

            return parameterList.ToArray();
        }
    }
}
