using log4net;
using Microsoft.Win32;
using System;
using System.Reflection;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.CommsServerUtils
{
  /// <summary>
  /// Contains the SMS client's ID, password, originator and billing refreence; and the methods required to store and read them from the registry.
  /// </summary>
  public class Sms
  {
    public string SMSClientID    {get; private set;}
    public string SMSClientPass  {get; private set;}
    public string SMSOriginator  {get; private set;}
    public string SMSBillingRef {get; private set;}

    private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    public Sms()
    {
      // Read failures are logged rather than thrown, so construction never fails on bad registry
      // data.
      ReadSmsSettings();
    }

    public void ReadSmsSettings()
    {
      _logger.Info("-- ENTRY --");

      try
      {
      // Get the data from the registry.

        var smsSettings=(string[])Registry.LocalMachine.OpenSubKey(RegistryFunctions.GetRegistryKey(@"Software\Zalleren\Net2Comms")).GetValue("SMSDetails");
        // Elements past the fourth are ignored. With fewer than four, the properties keep their
        // previous values, which are null on first construction.
        if (smsSettings!=null && smsSettings.Length>=4)
        {
          SMSClientID   =Net2Encryption.RijndaelDecrypt(smsSettings[0]);
          SMSClientPass =Net2Encryption.RijndaelDecrypt(smsSettings[1]);


          SMSOriginator=Net2Encryption.RijndaelDecrypt(smsSettings[2]);

          SMSBillingRef =Net2Encryption.RijndaelDecrypt(smsSettings[3]);

          // Only the originator is normalised to an empty string. The other properties may still
          // be null.
          if (String.IsNullOrEmpty(SMSOriginator))SMSOriginator="";

          _logger.InfoFormat("Read SMS client ID: {0}", SMSClientID);
        }
        else
        {
          _logger.Error("NULL or invalid data read from registry at 'HKEY_LOCAL_MACHINE\\Software\\Zalleren\\Net2Comms::SMSDetails'.");
        }
      }
      catch ( Exception e ) 
      {
        // A missing key makes OpenSubKey return null, and the exception lands here. The properties
        // then keep their prior values.
        _logger.Error("Failed to read SMS Settings.", e );
      }
    }

    public static void UpgradeSmsSettings()
    {
      try
      {
        // The key is opened writable because values are deleted and set below.
        RegistryKey key = Registry.LocalMachine.OpenSubKey(RegistryFunctions.GetRegistryKey(@"Software\Zalleren\Net2Comms"), true);

        string clientId = key.GetValue("SMSClientID", "").ToString();
        // The upgrade runs only while the plain SMSClientID value exists, so deleting it below
        // makes every later call do nothing.
        if (!string.IsNullOrEmpty(clientId))
        {
          string password = key.GetValue("SMSClientPass", "").ToString();
          string originator = key.GetValue("SMSOriginator", "").ToString();
          string billingRef = key.GetValue("SMSBillingRef", "").ToString();

          key.DeleteValue("SMSClientID", false);
          key.DeleteValue("SMSClientPass", false);
          key.DeleteValue("SMSOriginator", false);

          // The element order here (ID, password, originator, billing reference) must match the
          // indexes ReadSmsSettings decrypts.
          key.SetValue("SMSDetails", new string[] {Net2Encryption.RijndaelEncrypt(clientId),
                                                   Net2Encryption.RijndaelEncrypt(password), 
                                                   Net2Encryption.RijndaelEncrypt(originator),
                                                   Net2Encryption.RijndaelEncrypt(billingRef) }, RegistryValueKind.MultiString);

          key.DeleteValue("SMSBillingRef", false);
        }
      }
      catch (Exception e)
      {
        _logger.Error("Failed to upgrade SMS Settings.", e);
      }
    }
  }

  /// <summary>
  /// Wait handles for events used by worker threads.
  /// </summary>
  public class SyncThreadEvents : IDisposable 
  {
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    private bool _disposed;
    private readonly System.Threading.EventWaitHandle _newItemEvent;
    private readonly System.Threading.EventWaitHandle _exitThreadEvent;
    private	readonly System.Threading.WaitHandle[]  _eventArray;

    private void Dispose( bool disposing )
    {
      if(!_disposed && disposing)
      {
        _newItemEvent .Close();
        _exitThreadEvent.Close();
      }

      // The flag is set even when not disposing, so a later Dispose(true) will not close the
      // handles.
      _disposed = true;
    }

    /// <summary>
    /// New instance.
    /// </summary>
    public SyncThreadEvents()
    {
      // Auto-reset lets one waiting thread through per Set, once for each signalled new item.
      _newItemEvent = new System.Threading.AutoResetEvent(false);
      // Manual-reset stays signalled, so every waiting thread sees the exit request until it is
      // reset.
      _exitThreadEvent = new System.Threading.ManualResetEvent(false);
      _eventArray = new System.Threading.WaitHandle[2];

      // WaitAny returns the lowest signalled index. When both events are set, the new-item event
      // at index 0 is reported before exit.
      _eventArray[0] = _newItemEvent;
      _eventArray[1] = _exitThreadEvent;
    }

    /// <summary>
    /// Exit thread event.
    /// </summary>
    public System.Threading.EventWaitHandle ExitThreadEvent
    {
      get {return _exitThreadEvent;}
    }

    /// <summary>
    /// New item event - signalled when there is an item waiting to be processed.
    /// </summary>
    public System.Threading.EventWaitHandle NewItemEvent
    {
      get {return _newItemEvent;}
    }

    /// <summary>
    /// Array of events.
    /// 
    /// The first item is signalled when there are things to do. The second tells the thread to exit.
    /// </summary>
    public System.Threading.WaitHandle[] EventArray
    {
      get {return _eventArray;}
    }
  }

}
