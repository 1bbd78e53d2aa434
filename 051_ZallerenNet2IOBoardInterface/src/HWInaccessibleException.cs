using System;

namespace Zalleren.Net2.IOBoardInterface
{
    /// <summary>
    /// Thrown when a device does not answer (ping, TCP message or its reply).
    /// </summary>
    public class HWInaccessibleException : Exception
    {
        public HWInaccessibleException()
        {
        }

        public HWInaccessibleException(string message) : base(message)
        {
        }
    }
}
