using System;
namespace Zalleren.Remoting.RemotingLayerInterfaces
{
    public interface IRemotingLayer : IOEMServices, System.IDisposable 
    {
        /// <summary>
        /// Called by client to stop sending/receiving data to/from the remote server
        /// </summary>
        /// <returns>Returns user ticket confirming disconnected user if successful, Guid.Empty otherwise</returns>
        Guid Disconnect(Guid userTicket);
    }
}
