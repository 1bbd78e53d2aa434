/*
 * Reads the caller's operator and client identifiers from the injected service context on each
 * call.
 */
using Zalleren.Comms;

namespace Zalleren.APIData.Net2.Net2Server
{
    public class CurrentPrincipalService : ICurrentPrincipalService
    {
        private readonly IServiceContextProvider _context;

        public CurrentPrincipalService(IServiceContextProvider context)
        {
            _context = context;
        }

        public int? GetUserId()
        {
            // int.Parse throws on missing or non-numeric text, so null is never returned.
            return int.Parse(_context.GetValue("OperatorID"));
        }

        public string GetClientId()
        {
            return _context.GetValue("ClientId");
        }

    }
}
