/*
 * Builds, for one device type, a map from IO type to that device's IO port names and prints it to
 * the console. It exposes the map alongside an initially empty dictionary of port statuses keyed
 * by name. The constructor does all of this once, and an unsupported device type makes it throw.
 */
using System;
using System.Collections.Generic;

namespace Zalleren.Net2.CommsServerUtils
{
    public class OccurrenceDeviceInformation
  {
    #region Private Fields

    readonly IDictionary<string, DeviceIOPort> _ioPortsStatuses = new Dictionary<string, DeviceIOPort>();
    readonly MultiMap<IOType, string> _capabilities;
    DeviceType _deviceType;
    
    #endregion

    #region Constructors
    /// <summary>
        /// Device Status Occurrence
        /// </summary>
        /// <param name="deviceType">Device Type</param>
        /// <param name="status">Status</param>
    public OccurrenceDeviceInformation(DeviceType deviceType, byte status)
    {
      _deviceType = deviceType;
      // Must come before the dump, which reads the map that this call creates through the out
      // parameter.
      CreateCapabilities(_deviceType, out _capabilities);
      DumpCapabilitiesToConsole(_capabilities);
    }

    /// <summary>
    /// Generates the device capabilities
    /// </summary>
    /// <param name="deviceType">Device Type</param>
    /// <param name="capabilities">Out: Capabilities</param>
    private static void CreateCapabilities(DeviceType deviceType, out MultiMap<IOType, string> capabilities)
    {
      capabilities = new MultiMap<IOType, string>();
      switch (deviceType)
      {
          // OC300 gets two keys: Relay lists Relay1 to Relay4 in that order, and CosMask lists
          // CosMask1 and CosMask2, so Count is 2.
          case DeviceType.OC300:
              capabilities.Add(IOType.Relay, "Relay1");
              capabilities.Add(IOType.CosMask, "CosMask1");
              capabilities.Add(IOType.CosMask, "CosMask2");
              capabilities.Add(IOType.Relay, "Relay2");
              capabilities.Add(IOType.Relay, "Relay3");
              capabilities.Add(IOType.Relay, "Relay4");
              break;
          // These types are supported but get an empty map with Count 0.
          case DeviceType.Admittor:
          case DeviceType.X921N:
          case DeviceType.X921CM:
          case DeviceType.Delegate:
          case DeviceType.MainReader:
              break;
          default:
              // Any other type throws out of the constructor, so no instance is created.
              throw new ArgumentOutOfRangeException("deviceType");
      }

    }

    /// <summary>
    /// Writes the common device IO port capabilities to the console
    /// </summary>
    /// <param name="capabilities">Capabilities details</param>
    private void DumpCapabilitiesToConsole(MultiMap<IOType, string> capabilities)
    {
      foreach (KeyValuePair<IOType, List<string>> deviceCapabilitiesPair in capabilities)
      {
        Console.Write("\n\r" + deviceCapabilitiesPair.Key.ToString() + ": ");
        // Fetches the same list as deviceCapabilitiesPair.Value by key again, and writes each name
        // followed by a comma.
        foreach (string deviceIOPortName in capabilities[deviceCapabilitiesPair.Key])
        {
          Console.Write(deviceIOPortName + ",");
        }
        Console.WriteLine();
      }

    }
    #endregion

    #region Properties
    
    /// <summary>
    /// Returns the live map, so this instance sees any changes a caller makes.
    /// </summary>
    public MultiMap<IOType, string> Capabilities
    {
      get { return _capabilities; }
    }

    public IDictionary<string, DeviceIOPort> IOPortsStatuses
    {
      get { return _ioPortsStatuses; }
    }
    #endregion
  }
}
