using System;
using System.Data;
using System.Data.SqlClient;

namespace Zalleren.Net2.Utils
{
    /// <summary>
    /// A SqlParameter in a form that crosses .NET Remoting (SqlParameter itself is not
    /// serializable): name, type, size, direction and value.
    /// </summary>
    [Serializable]
    public class DataSqlParamDescriptor
    {
        private readonly string _name;
        private readonly SqlDbType _type;
        private readonly int _size;
        private readonly ParameterDirection _direction;
        private readonly object _value;

        public DataSqlParamDescriptor(SqlParameter parameter)
        {
            _name = parameter.ParameterName;
            _type = parameter.SqlDbType;
            _size = parameter.Size;
            _direction = parameter.Direction;
            _value = parameter.Value;
        }

        public SqlParameter GetSqlParameter()
        {
            return new SqlParameter(_name, _type, _size) { Direction = _direction, Value = _value };
        }
    }
}
