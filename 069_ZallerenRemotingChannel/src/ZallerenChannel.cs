/*
 * A .NET Remoting channel that sends through a PaxClientChannel and receives through a
 * PaxServerChannel, deciding which to build from a property dictionary. All three constructors
 * read the "listen", "notify" and "port" entries and hand the results to Initialise. Initialise
 * keeps the dictionary as the channel's own properties, ensures it holds a ChannelGuid, sets the
 * priority and builds the server and possibly client channel. CreateMessageSink later picks or
 * lazily creates the client channel for a URL; when both listen and notify are set it keeps one
 * client channel per remote URI. Disposal releases only the current client channel and drops
 * references only when the server is reported down.
 */
#region

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using log4net;
using Zalleren.Cryptography;
using Zalleren.Net2.Utils;
using Zalleren.RemotingLayer.Channel;
using System.Collections;
using System.Runtime.Remoting.Channels;


#endregion

namespace Zalleren.Remoting.Channel
{
   public class ZallerenChannel : BaseChannelWithProperties , IChannel, IChannelSender, IChannelReceiver, IDisposable
   {
      #region Private Data
      
      // Private variables
      private Dictionary<string,object> m_Props;

      // Channel Name
      private string m_Name;

      // Channel Priority
      private int m_Priority;

      // Whether to use notifications
      private bool m_Notify;
      
      // The client channel
      private PaxClientChannel m_ClientChannel;

      // The server channel
      private PaxServerChannel m_ServerChannel;

      // The channel data
      private PaxChannelData m_ChannelData;

      // And a static logger
      private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

      // The Channel guid
      public Guid Guid
      {
         // The cast throws if the key is absent, but Initialise adds "ChannelGuid" when missing,
         // so it is present after any constructor has run.
         get { return (Guid) m_Props["ChannelGuid"]; }
      }

      // list of connected users
      public string[] UsersList
      {
         get
         {
            // With no client channel there is no user list, so callers must handle null as well as
            // whatever the client channel stores under "UserIds".
            if (m_ClientChannel == null) {
               return null;
            }
            return (string[]) m_ClientChannel.Properties["UserIds"];
         }
      }

      // clients that have connected to this channel
      private Dictionary<String, PaxClientChannel> m_NotificationClients;
      #endregion
      
      #region Public methods
      
      // Usual constructor
      public ZallerenChannel(IDictionary<string, object> properties)
      {
         // Everything defaults off, so an empty dictionary gives a send-only channel with no
         // server.
         bool notify = false;
         int port = 0;
         bool listen = false;

         if (properties.ContainsKey("listen")) {
            listen = Convert.ToBoolean(properties["listen"]);
         }

         if (properties.ContainsKey("notify")) {
            notify = Convert.ToBoolean(properties["notify"]);
         }

         if (properties.ContainsKey("port")) {
            port = DerivePort(properties);

            // A port of 0 forces send-only here: {"listen":"true","port":"0"} still ends with
            // listen false.
            if (port == 0) {
               listen = false;
            }
         }

         Initialise(properties, listen, port, notify);
      }
      
      // Another constructor to be used when creating server/client channels
      public ZallerenChannel(IDictionary<string, object> properties, bool listen)
      {
         bool notify = false;
         int port = 0;

         // The "listen" entry, when present, overrides the listen argument.
         if (properties.ContainsKey("listen")) {
            listen = Convert.ToBoolean(properties["listen"]);
         }

         if (properties.ContainsKey("notify")) {
            notify = Convert.ToBoolean(properties["notify"]);
         }

         if (properties.ContainsKey("port")) {
            port = DerivePort(properties);

            // Port 0 on a non-listening channel turns notification on instead of turning listening
            // off, unlike the first constructor.
            if (port == 0) {
               if (!listen) {
                  notify = true;
               }
            }
         }

         Initialise(properties, listen, port, notify);
      }



      // Constructor used by .Net framework
      public ZallerenChannel(IDictionary properties, IClientChannelSinkProvider clientSinkProvider, IServerChannelSinkProvider serverSinkProvider)
      {
         // The framework passes a non-generic IDictionary, so it is copied into the generic form
         // Initialise needs; each key is cast to string and a non-string key throws
         // InvalidCastException.
         var tempDictionary = new Dictionary<string, object>();

         foreach (string s in properties.Keys) {
            tempDictionary.Add(s,properties[s]);
         }

         NewPaxChannel(tempDictionary);
      }
      #endregion

      #region Private methods
      private void NewPaxChannel (IDictionary<string, object> properties)
      {
         bool notify = false;
         int port=0;
         bool listen=false;

         if (properties.ContainsKey("listen")) {
            listen = Convert.ToBoolean(properties["listen"]);
         }

         if (properties.ContainsKey("port")) {
            port = DerivePort(properties);

            // Here port 0 forces listening on, the opposite of the first constructor.
            if (port == 0) {
               listen = true;
            }
         }

         if (properties.ContainsKey("notify")) {
            notify = Convert.ToBoolean(properties["notify"]);
         }

         Initialise(properties, listen, port, notify);
      }

      /// <summary>
      /// A string is parsed with Convert.ToInt32, so "8080" gives 8080 and non-numeric text throws
      /// FormatException; any other value must be a boxed int, or the unboxing throws.
      /// </summary>
      private int DerivePort(IDictionary<string, object> properties) {
         object port = properties["port"];
         if (port.GetType() == typeof(string)) {
            return Convert.ToInt32((String)port);
         }
         else {
            return (int)port;
         }
      }

      private void Initialise(IDictionary<string, object> properties, bool listen, int port, bool notify)
      {
         // The cast throws unless the caller passed a Dictionary<string,object>; the same
         // dictionary object is kept, so the ChannelGuid added below also appears in the caller's
         // dictionary.
         m_Props = (Dictionary<string, object>) properties;

         m_Name = "ZallerenChannel";

         // create a guid if we are not already using one
         if (m_Props.ContainsKey("ChannelGuid") == false) {
            m_Props.Add("ChannelGuid", Guid.NewGuid());
         }

         // Priority may arrive as a string from configuration or as a boxed int; without the key
         // it defaults to 1.
         if (m_Props.ContainsKey("channelPriority")) {
            var priority = m_Props["channelPriority"];
            if (priority.GetType() == typeof(string)) {
               m_Priority = Convert.ToInt32(priority);
            }
            else {
               m_Priority = (int)priority;
            }
         }
         else {
            m_Priority = 1;
         }


         m_Notify = notify;

         int serverPort = 0;

         if (listen) {
            Trace.WriteLine("Start with Server Channel");
            m_ServerChannel = new PaxServerChannel(m_Props, null);

            // The server channel reports the port it actually listens on under "listenPort", read
            // back here as an int.
            serverPort = (int)m_ServerChannel.Properties["listenPort"];

            if (notify) {
               Trace.WriteLine("Start with Client Channel");
               m_ClientChannel = new PaxClientChannel(m_Props, null);
            }

         }
         else {

            // Send-only channels get a name unique per GUID so that several can be registered
            // together; with namePrefix "A" the name is "ANameNotUsed" + GUID + "SendOnly", and a
            // non-string prefix counts as empty.
            object namePrefixObj = "";
            if (m_Props.ContainsKey("namePrefix")) {
               String namePrefix = m_Props["namePrefix"] as String;
               if (namePrefix == null) {
                  namePrefix = "";
               }
               namePrefixObj = namePrefix;
            }

            // No client channel is built on this path; CreateMessageSink creates it on first use.
            this.m_Name = namePrefixObj + "NameNotUsed" + m_Props["ChannelGuid"] + "SendOnly";
            _logger.InfoFormat("Have created new client side channel called '{0}'", m_Name);
         }

         m_ChannelData = new PaxChannelData(this);

         // The per-URI map of client channels exists only when both listen and notify are set, and
         // CreateMessageSink uses it only then.
         if (listen & notify) {
            m_NotificationClients = new Dictionary<string, PaxClientChannel>();
         }

      }

      #endregion

      #region System_Runtime_Remoting_Channels_IChannel Members

      public object ChannelData
      {
         get { return m_ChannelData; }

      }

      public string[] GetUrlsForUri(string objectURI)
      {
         // A channel that does not listen has no URLs to publish, so it returns an empty array.
         if (m_ServerChannel == null)
            return new string[0];
         return m_ServerChannel.GetUrlsForUri(objectURI);
      }

      #endregion

      #region System_Runtime_Remoting_Channels_IChannelReceiver Members

      public void StartListening(object data)
      {
         // Without a server channel, starting and stopping are no-ops.
         if (m_ServerChannel != null)
            m_ServerChannel.StartListening(data);
      }

      public void StopListening(Object data)
      {
         if (m_ServerChannel != null)
            m_ServerChannel.StopListening(data);

      }

      public string ChannelName
      {
         get { return m_Name; }
      }

      public int ChannelPriority
      {
         get { return m_Priority; }
         
      }

      #endregion

      #region System_Runtime_Remoting_Channels_IChannelSender Members

      public String Parse(String url, out String objectURI)
      {
         return PaxUtilites.Parse(url, out objectURI);
      }

      public System.Runtime.Remoting.Messaging.IMessageSink CreateMessageSink(String url, Object remoteChannelData, out String objectURI)
      {
         System.Runtime.Remoting.Messaging.IMessageSink sink = null;
         IChannelDataStore store = null;

         // The `as` cast leaves store null when the remote data is not an IChannelDataStore.
         if (remoteChannelData != null) {
            store = remoteChannelData as IChannelDataStore;
         }
         

         if (url == null) {
            if (remoteChannelData != null) {
               // With no URL, the first URI advertised in the remote channel data becomes the
               // target.
               Trace.WriteLine(@"Client Sinkname DID NOT exist it has defaulted to using local store" + url);

               // set this to client channel 
               url = store.ChannelUris[0];

               // In notify mode each remote URI gets its own client channel, reused on later
               // calls, and that channel becomes the current m_ClientChannel.
               if (m_NotificationClients != null)
               {
                  if (m_NotificationClients.ContainsKey(url))
                  {
                     m_ClientChannel = m_NotificationClients[url];
                  }
                  else
                  {
                     m_ClientChannel = new PaxClientChannel(m_Props, null);
                     m_NotificationClients.Add(url, m_ClientChannel);
                  }
               }
            }
         }



         if (url != null) {

            // Only a URL that PaxUtilites.Parse accepts is handled; otherwise the code falls
            // through to return null.
            if (PaxUtilites.Parse(url, out objectURI) != null) {

               if (m_ServerChannel == null) {
                  // In notify mode a server channel is created lazily so the remote side can call
                  // back.
                  if (m_Notify) {
                     m_ServerChannel = new PaxServerChannel(m_Props, null);
                  }
               }


               // For a first connection the URL must appear in the remote store's ChannelUris when
               // a store is given; returning null lets remoting try another registered channel.
               if (m_ClientChannel == null) {
                  if (store != null) {

                     bool found = false;
                     for (int i = 0; i < store.ChannelUris.Length; i++) {
                        if (store.ChannelUris[i] == url) {
                           found = true;
                           break;
                        }
                     }
                     if (found == false) {
                        return null;
                     }
                  }
                  m_ClientChannel = new PaxClientChannel(m_Props, null);
               }
               else {
                  // Once a client channel exists, a sink is made only when the remote data names
                  // this channel in "sinkName".
                  if (store == null) {
                     return null;
                  }

                  if (store["sinkName"] == null) {
                     return null;
                  }

                  String csn = store["sinkName"] as String;
                  if (ChannelName != csn) {
                     return null;
                  }
               }
               Trace.WriteLine(@"Sinkname exists, so creating a message sink with current local channel as sink. =" +
                               url);

               sink = m_ClientChannel.CreateMessageSink(url, remoteChannelData, out objectURI);

               return sink;
            }
         }

         // Reached for a null or unparseable URL; objectURI must still be assigned because it is
         // an out parameter.
         objectURI = null;
         return null;
      }

      #endregion

      #region System_Collections_IDictionary Members

      public override ICollection Keys
      {
         // The channel's dictionary view is the same dictionary that was passed to the
         // constructor.
         get { return m_Props.Keys; }
      }

      public override object this[object key]
      {
         // A missing key reads as null; a key that is not a string throws InvalidCastException.
         get { return m_Props.TryGetValue((String)key, out object value) ? value : null; }
         set { m_Props[(String)key] = value; }
      }

      #endregion

      #region Disposing
      // Destructor
      ~ZallerenChannel()
      {
         // call the dispose method that usual dispose is not called
         Dispose(false, false);
      }

      // Dispose() calls Dispose(true)
      public void Dispose()
      {
         // Without serverIsDown only the client channel is disposed and all references are kept.
         Dispose(true, false);
      }

      public void Dispose(bool serverIsDown)
      {
         Dispose(true, serverIsDown);
      }

      /// <summary>
      /// The finalizer passes false, so nothing is released from the finalizer thread; only
      /// explicit Dispose calls reach the cleanup.
      /// </summary>
      protected virtual void Dispose(bool disposeWasCalled, bool serverIsDown)
      {
         // Only clean up when Dispose was called
         if (disposeWasCalled)
         {
            if (m_ClientChannel != null)
            {
               // Only the current client channel is disposed here; the server channel is not
               // stopped.
               m_ClientChannel.Dispose(serverIsDown);
            }

            if (serverIsDown)
            {
               // References are dropped only when the server is down, after which GetUrlsForUri
               // returns an empty array and StartListening does nothing.
               m_ClientChannel = null;
               m_ChannelData = null;
               m_ServerChannel = null;
               m_NotificationClients = null;
            }
         }
      }
      #endregion

   }
}
