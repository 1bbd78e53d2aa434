/*
 * Thin duplex proxy for the reader publisher service: each of its four operations hands its
 * arguments straight to the channel that DuplexClientBase creates. Any out values come back
 * unchanged. Callbacks from the service go to the object held by the InstanceContext passed to the
 * constructor.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Runtime.InteropServices;
using Zalleren.Net2.DesktopReaderInterfaces;
using System.Diagnostics.CodeAnalysis;

namespace Zalleren.Net2.DesktopReaderClient
{
    [SuppressMessage("Microsoft.StyleCop.CSharp.SpacingRules", "SA1010:OpeningSquareBracketsMustBeSpacedCorrectly", Justification = "Reviewed. Suppression is OK here.")]
    [SuppressMessage("Microsoft.StyleCop.CSharp.NamingRules", "SA1309:FieldNamesMustNotBeginWithUnderscore", Justification = "Reviewed. Suppression is OK here.")]
    [ComVisible(false)]
    // ReSharper disable once InconsistentNaming
    internal class DesktopReaderPublisherClient : DuplexClientBase<IDesktopReaderPublisher>, IDesktopReaderPublisher
    {
        #region Constructors

        /// <summary>
        /// The callback instance, binding and address pass untouched to the base class. Nothing is
        /// opened here; the subscriber calls Open right after construction.
        /// </summary>
        internal DesktopReaderPublisherClient(InstanceContext callbackInstance, Binding binding, EndpointAddress remoteAddress) : base(callbackInstance, binding, remoteAddress)
        {
        }

        #endregion //Constructors

        #region Methods

        public void Subscribe(out Guid clientId)
        {
            // The service fills clientId, and the subscriber treats a Guid.Empty result as a
            // failed subscribe.
            Channel.Subscribe(out clientId);
        }

        public void Unsubscribe(Guid clientId)
        {
            Channel.Unsubscribe(clientId);
        }

        public void PollReader(Guid clientId, bool soundBuzzer, out bool requestAccepted)
        {
            Channel.PollReader(clientId, soundBuzzer, out requestAccepted);
        }

        public void StopPollingReader(Guid clientId, out bool requestAccepted)
        {
            Channel.StopPollingReader(clientId, out requestAccepted);
        }

        #endregion //Methods
    }
}
