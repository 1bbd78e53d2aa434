/*
 * Declares one awaited query call returning its rows as a DataTable.
 */
using System.Data;
using System.Threading.Tasks;

namespace Zalleren.APIData.Net2.Net2Server.LocalApiInterfaces
{
    public interface IDatabaseServiceLocal
    {
        Task<DataTable> QueryDB(string query);
    }
}
