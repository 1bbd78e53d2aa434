/*
 * Declares one awaited call returning the operators as ListOperator records.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Zalleren.APIData.Net2.Net2Server.LocalApiInterfaces
{
    public interface IOperatorsServiceLocal
    {
        Task<IEnumerable<ListOperator>> GetListOfOperators();
    }
}
