/*
 * Exception carrying a caller-supplied error code in HResult, -1000 by default.
 */
namespace Zalleren.Net2.ImportExportManager
{
    using System;

    public class ComException : Exception
    {
        public ComException(string Message, int Number = -1000) : base(Message)
        {
            HResult = Number;
        }
    }
}
