using System;

namespace Zalleren.Remoting.Channel
{
    /// <summary>
    /// A simple class to use to pass encryption info back to build up streams
    /// </summary>
    public class PaxClientEncryptionInfo
    {
        public Guid SessionId
        {
            get;
            private set;
        }

        public byte[] SessionIv
        {
            get;
            private set;
        }

        public byte[] SessionAesKey
        {
            get;
            private set;
        }

        public PaxClientEncryptionInfo(Guid id, byte[] iv, byte[] key)
        {
            this.SessionId = id;
            this.SessionIv = iv;
            this.SessionAesKey = key;
        }
    }
}
