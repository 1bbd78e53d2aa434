/*
 * Carries one received Message to handlers of a message-received event.
 */
using System;

namespace Zalleren.Login.Events
{
    public class MsgReceivedEventArgs : EventArgs
    {
        public readonly Message Message;

        public MsgReceivedEventArgs(Message message)
        {
            this.Message = message;
        }
    }

}
