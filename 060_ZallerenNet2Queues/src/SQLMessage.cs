/*
 * Pairs a queued message's numeric id, which also names its .dat file, with its SQL text.
 */
namespace Zalleren.Net2.Queues
{
    internal class SQLMessage
    {
        private ulong _msgID;
        private string _sql;

        public SQLMessage(ulong msgID, string sql)
        {
            this._sql = sql;
            this._msgID = msgID;
        }

        public ulong MsgID { get => this._msgID; }

        public string Sql { get => this._sql; }
    }
}
