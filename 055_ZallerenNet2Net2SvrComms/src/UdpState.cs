/*
 * Pairs a UdpClient with an IPEndPoint in one object; both fields are readonly, so each reference
 * is fixed when the object is built.
 */
using System.Net;
using System.Net.Sockets;

namespace Zalleren.Net2.Net2SvrComms
{
    public class UdpState
    {
        public readonly UdpClient UdpClient;
        public readonly IPEndPoint IPEndPoint;

        public UdpState(UdpClient udpClient, IPEndPoint ipEndPoint)
        {
            UdpClient = udpClient;
            IPEndPoint = ipEndPoint;
        }
    }
}
