/*
 * Routes channel error events through a swappable state object, starting in NoError. Each public
 * call goes to the current ChannelErrorState along with this machine, so the state can call
 * ChangeState or ManageError. ManageError reports the change by raising
 * RemedialActionRequiredEvent.
 */
using log4net;
using System;
using System.Reflection;

namespace Zalleren.Net2.CommsServer
{
    internal class ChannelErrorStateMachine : IChannelErrorStateMachine
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public event EventHandler RemedialActionRequiredEvent;

        /// <summary>
        /// Current state; replaced only through ChangeState, which takes effect on the next event
        /// call.
        /// </summary>
        private ChannelErrorState state;

        public ChannelErrorStateMachine()
        {
            state = NoError.Instance();
        }

        public void CreationSuccess()
        {
            state.CreationSuccess(this);
        }

        public void CreationError()
        {
            state.CreationError(this);
        }

        public void CommunicationErrorDetected()
        {
            state.CommunicationErrorDetected(this);
        }

        public void ManageError()
        {
            Console.WriteLine("ACUOnline Error State has changed");
            RaiseACUOnlineStatusChangedEvent();
        }

        private void RaiseACUOnlineStatusChangedEvent()
        {
            // With no subscriber the event is not raised and the missed action is only logged at
            // Info level.
            if (RemedialActionRequiredEvent != null)
            {
                RemedialActionRequiredEvent(this, new EventArgs());
            }
            else
            {
                _logger.Info("ACUOnlineManager RemedialActionRequiredEvent NOT HANDLED.");
            }
        }

        public void ChangeState(ChannelErrorState nextState)
        {
            state = nextState;
        }
    }
}
