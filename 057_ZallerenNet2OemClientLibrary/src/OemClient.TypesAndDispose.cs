namespace Zalleren.Net2.OemClientLibrary
{
  using System;
  using System.ComponentModel;
  using System.Linq;
  using System.Reflection;
  using System.Runtime.Remoting;
  using System.Runtime.Remoting.Channels;
  using System.Security.Cryptography;
  using System.Timers;
  using log4net;
  using Zalleren.Remoting.Channel;
  using Zalleren.Remoting.RemotingLayerInterfaces;

  /// <summary>
  /// The OemClient class provides an interface to the server using remoting
  /// </summary>
  public partial class OemClient : IDisposable
  {
    /// <summary>
    /// The log instance for this class
    /// </summary>
#pragma warning disable SA1600
    private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
#pragma warning restore SA1600

    /// <summary>
    /// Status flags reported for a door.
    /// </summary>
    [Flags]
    public enum DoorStatusFlags
    {
      NoFlagSet = 0,
      IntruderAlarm = 1,
      PSUIsOK = 2,
      TamperStatusGood = 4,
      DoorContactClosed = 8,
      AlarmTripped = 16,
      DoorOpen = 32,
    }

    /// <summary>
    /// Field names of the user details.
    /// </summary>
    [Flags]
    public enum FieldnameFlags
    {
      Address1 = 1,
      Address2 = 2,
      Town = 3,
      County = 4,
      Postcode = 5,
      HomeTelephone = 6,
      HomeFax = 7,
      Mobile = 8,
      Email = 9,
      Position = 10,
      Startdate = 11,
      CarRegistration = 12,
      Notes = 13,
      PersonnelNumber = 14,
      OtherDetails = 15,
      Memo = 16,
      // The first and last field ids SetFieldname accepts.
      UDF1 = Address1,
      ExtendedUserLofExt12 = Memo,
    }

    /// <summary>
    /// The product type of the server.
    /// </summary>
    public enum ProductType
    {
      ptUnknown = 0,
      ptNet2Lite = 1,
      ptNet2Pro = 2,
      // Its number is not given in the source.
      Enterprise = 10000,
    }

    /// <summary>
    /// Handler for received diagnostic values.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The event details.</param>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public delegate void EasyproxDiagnosticValuesReceivedEventHandler(object sender, IEventView e);

    /// <summary>
    /// Handler for ACU events.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The event details.</param>
    public delegate void Net2AcuEventHandler(object sender, IEventView e);

    /// <summary>
    /// Handler for the server disconnected event.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The disconnection details.</param>
    public delegate void Net2ServerDisconnectedHandler(object sender, Net2OemDisconnectedEventArgs e);

    /// <summary>
    /// Handler for the server reconnected event.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The reconnection details.</param>
    public delegate void Net2ServerReconnectedHandler(object sender, Net2OemReconnectedEventArgs e);

    /// <summary>
    /// Error codes returned by the client.
    /// </summary>
    public static class ErrorCodes
    {
      public const int AddNewUserFailed = -101;
    }

    /// <summary>
    /// Virtual dispose method.
    /// </summary>
    /// <param name="disposeWasCalled">
    /// True if we were called from dispose().
    /// </param>
    protected virtual void Dispose(bool disposeWasCalled)
    {
      // Dispose may be called more than once; after the first full pass every later call returns
      // without touching the channel, session or heartbeat again.
      if (this._alreadyDisposed)
      {
        return;
      }

      // Managed fields are only touched on an explicit Dispose; from a finalizer only this client's
      // share of the channel is released, and the registration with it when no other client holds it.
      if (disposeWasCalled)
      {
        if (this._remotingChannel != null)
        {
          this._permissionsLayer = null;
          
          // The heartbeat key is the session name plus this instance's sequence number, so it must
          // match the key used when this client registered.
          ClientHeartBeat.UnregisterClient(ClientSessionName + this._channelInstanceSeq.ToString());

          if (this._monitoredAcus != null)
          {
            this._monitoredAcus.Clear();
          }

          if (this._monitoredStatusAcus != null)
          {
            this._monitoredStatusAcus.Clear();
          }

          // The remoting channel is shared between client instances; the server session is closed
          // and the channel unregistered only when this call drops the count to zero or below.
          if (this.UpdateChannelRefCount(-1) <= 0)
          {
            if (this._remotingLayer != null)
            {
              // A failed disconnect, for example when the server is already gone, is logged and
              // does not stop the channel from being unregistered.
              try
              {
                this._remotingLayer.Disconnect(this._userTicket);
              }
              catch (Exception e)
              {
                _logger.Warn("Attempt to 'Disconnect' failed with");

                _logger.Warn(e);
              }
            }

            this.UnregisterRemotingChannels();

            this._remotingLayer = null;

            GC.Collect();
          }
        }

        // Cleared even when another instance still holds the channel, so this instance can no
        // longer reach the server.
        this._remotingLayer = null;
      }
      else if (this._remotingChannel != null && this.UpdateChannelRefCount(-1) <= 0)
      {
        this.UnregisterRemotingChannels();
      }

      this._alreadyDisposed = true;
    }

    /// <summary>
    /// Unregisters every channel registered under the session name and clears the channel field;
    /// the field must be set whenever a matching channel is found.
    /// </summary>
    private void UnregisterRemotingChannels()
    {
      // The registered channels come back as an array, so unregistering inside the loop does not
      // disturb the iteration.
      var allChannels = ChannelServices.RegisteredChannels;
      for (int i = 0; i < allChannels.Length; ++i)
      {
        IChannel channel = allChannels[i];
        if (channel.ChannelName == ClientSessionName)
        {
          ChannelServices.UnregisterChannel(channel);
          this._remotingChannel.Dispose();
        }
      }

      this._remotingChannel = null;
    }
  }
}
