/*
 * Exception whose message is the DVRExEnum name and whose HResult is that enum's integer value,
 * optionally with a callback number appended to the message.
 */
using System;

namespace Zalleren.DVR
{
    public class DVRException : System.Exception
    {
        public DVRException(DVRExEnum error)
            : base(error.ToString())
        {
            HResult = (int)error;
        }

        public DVRException(DVRExEnum error, int CallbackNumber)
            : base(error.ToString() + " Callback Number: " + CallbackNumber.ToString())
        {
            HResult = (int)error;
        }
    }
}
