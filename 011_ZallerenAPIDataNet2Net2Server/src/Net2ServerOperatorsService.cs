/*
 * Lists operators by running the Operators.GetListOfOperators query through the injected SQL
 * client and mapping each row to a ListOperator. The query can be cancelled with the token
 * supplied at construction.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Zalleren.APIData.Net2.Net2Server.LocalApiInterfaces;
using Zalleren.APIData.Net2.Net2Server.Sql;
using Zalleren.Data.SqlClient;

namespace Zalleren.APIData.Net2.Net2Server
{
    public class Net2ServerOperatorsService : IOperatorsServiceLocal
    {
        private readonly ISqlClient _sqlClient;
        private readonly CancellationToken _abortToken;
        public Net2ServerOperatorsService(ISqlClient sqlClient, CancellationToken abortToken)
        {
            _sqlClient = sqlClient;
            _abortToken = abortToken;
        }

        /// <summary>
        /// The collection is returned as the client produced it, with no filtering or ordering
        /// applied here.
        /// </summary>
        public async Task<IEnumerable<ListOperator>> GetListOfOperators()
            => await _sqlClient.GetCollectionAsync<ListOperator>(Operators.GetListOfOperators, _abortToken);
    }
}
