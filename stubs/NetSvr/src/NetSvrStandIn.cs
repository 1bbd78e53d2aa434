// Stands in for the legacy NetSvr COM server (CMain) that part 002 declares the interop types of.
// Plain stand-in: it keeps the sinks advised on its __CMain connection point and raises
// Net2NotificationEvent to them; there is no COM here, so it is used as a managed object.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.ComTypes;
using Zalleren.Net2.NetSvr;

namespace NetSvr
{
    public class NetSvrStandIn : IConnectionPointContainer, IConnectionPoint
    {
        private readonly Dictionary<int, __CMain> _sinks = new Dictionary<int, __CMain>();
        private int _nextCookie = 1;

        public void RaiseNet2NotificationEvent(ref string command)
        {
            foreach (var sink in new List<__CMain>(_sinks.Values))
            {
                sink.Net2NotificationEvent(ref command);
            }
        }

        public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP)
        {
            ppCP = riid == typeof(__CMain).GUID ? this : null;
        }

        public void Advise(object pUnkSink, out int pdwCookie)
        {
            pdwCookie = _nextCookie++;
            _sinks.Add(pdwCookie, (__CMain)pUnkSink);
        }

        public void Unadvise(int dwCookie)
        {
            _sinks.Remove(dwCookie);
        }

        public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum) => throw new NotImplementedException();
        public void GetConnectionInterface(out Guid pIID) => pIID = typeof(__CMain).GUID;
        public void GetConnectionPointContainer(out IConnectionPointContainer ppCPC) => ppCPC = this;
        public void EnumConnections(out IEnumConnections ppEnum) => throw new NotImplementedException();
    }
}
