/*
 * Declares fields for a named IO port's type, value and range, plus two constructors that take
 * them, with or without a min/max range.
 */
namespace Zalleren.Net2.CommsServerUtils
{
    public class DeviceIOPort
    {
        #region Private Fields
        
        string _name; 
        IOType _ioType;
        readonly int _max;
        readonly int _min;
        int _value;

        #endregion
        
        public DeviceIOPort( string name, IOType ioType, int value)
        {
        }
        
        public DeviceIOPort( string name, IOType ioType, int min, int max, int value )
        {
        }
    }
}
