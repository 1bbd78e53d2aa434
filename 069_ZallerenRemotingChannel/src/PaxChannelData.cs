using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

using System.Net;
using Zalleren.RemotingLayer.Channel;
using Zalleren.Net2.Utils;
using System.Runtime.Remoting.Channels;

namespace Zalleren.Remoting.Channel
{
    //
    // Class that holds the data required for recreating the client channel
    // on top of the TCP server channel.
    //
    [Serializable]
    public class PaxChannelData : IChannelDataStore
    {
        private int port;
        private Guid guid;
        private List<String> addresses;
        private HybridDictionary properties;
        [NonSerialized] private String[] channelUris;

        //
        // Construct PaxChannelData.
        //
        public PaxChannelData(BaseChannelWithProperties channel)
        {
            if (channel.Properties["listenPort"] != null)
                port = Convert.ToInt32(channel.Properties["listenPort"]);
            else
                port = 0;

            // get the id of this dude
            if (channel.Properties["ChannelGuid"] != null)
               guid = (Guid) channel.Properties["ChannelGuid"];

            // control the security for this dude...
            if (channel.Properties["userName"] != null)
               m_UserId = (String)channel.Properties["userName"];
            if (channel.Properties["password"] != null)
               m_Password = (string) channel.Properties["password"];

            // If we have a listen port, then auto-generate the IP addresses.
            if (port != 0)
            {
                addresses = new List<String>();
                IPAddress[] ips = PaxUtilites.GetAddresses(Dns.GetHostName()).AddressList;

                int ipIndex = 0;
                while (ipIndex < ips.Length)
                {
                    IPAddress address = ips[ipIndex];
                    addresses.Add(String.Format("{0}:{1}", address, port));
                    ipIndex++;
                }
            }
        }

        //
        // Listen port that other machines will connect to.
        //
        public int Port
        {
            get { return port; }
        }

      //
      // GUID
      //
      public Guid Guid
      {
         get { return guid; }
         set { guid = value; }
      }

        //
        // List of IP addresses that ZallerenChannel will report when Uri() is called.
        //
        public IList<String> Addresses
        {
            get { return addresses; }
        }

      

      // user id
      private string m_UserId;
      public string UserId { get { return m_UserId; } set { m_UserId = value; } }

      // Password
      private string m_Password;
      public string Password { get { return m_Password; } set { m_Password = value; } }

      // Ticket
      private Guid m_UserTicket;
      public Guid UserTicket { get { return m_UserTicket; } set { m_UserTicket = value; } }

      // Encrypton session
      private Guid m_EncryptSession;
      public Guid EncryptionSession { get { return m_EncryptSession; } set { m_EncryptSession = value; } }

      // Permissions
      private PaPermissionLevel m_ClientPermissions;
      public PaPermissionLevel ClientPermissions { get { return m_ClientPermissions; } set { m_ClientPermissions = value; }}

        #region System_Runtime_Remoting_Channels_IChannelDataStore Members

        //
        // Uris that formatter sinks will embed in this channel's objrefs.
        //
        public String[] ChannelUris
        {
            get { 
               if (channelUris == null) {
                  channelUris = PaxUtilites.GetUrlsForUri(null, port, guid);
               }
               return channelUris; 
            }
        }

        #endregion

        #region System_Collections_IDictionary Members

        public object this[object key]
        {
            get
            {
                if (properties == null)
                    return null;

                return properties[key];
            }

            set
            {
                if (properties == null)
                    properties = new HybridDictionary();

                properties[key] = value;
            }
        }

        #endregion
    }
}
