using System.Collections.Generic;
using System.Threading.Tasks;

namespace Zalleren.APIData.Net2.Net2Server.LocalApiInterfaces
{
    /// <summary>
    /// Card templates stored on the Net2 server, and printing a user's card with one.
    /// </summary>
    public interface ICardPrintingService
    {
        Task<IEnumerable<CardTemplate>> ViewCardTemplatesAsync();

        void PrintCardTemplate(int userId, int cardId, string printer);
    }
}
