using System;

namespace Zalleren.Net2.IOBoardInterface
{
    /// <summary>
    /// Thrown when the AES key hash a board reports matches no key held for it.
    /// </summary>
    public class AESKeyNotFoundException : Exception
    {
        public AESKeyNotFoundException(string message) : base(message)
        {
        }
    }
}
