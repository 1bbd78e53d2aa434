using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.CommsServer
{
    /// <summary>
    /// Allows handling of comms channel errors.
    /// </summary>
    internal abstract class ChannelErrorState
    {
        protected ChannelErrorState() { }

        /// <summary>
        /// Indicates that the comms channel has been created successfully.
        /// </summary>
		public virtual void CreationSuccess(IChannelErrorStateMachine errorStateMachine)
        {
            // Returning to NoError is what allows the next creation or communication error to be
            // reported again.
            ChangeState(errorStateMachine, NoError.Instance());
        }
		
        /// <summary>
        /// Indicates that an error occurred while trying to create the comms channel.
        /// </summary>
		public virtual void CreationError(IChannelErrorStateMachine errorStateMachine)
        {
            // ManageError runs before the state change, so the error is reported while the machine
            // is still in its previous state.
            errorStateMachine.ManageError();
            ChangeState(errorStateMachine, SignalledErrorState.Instance());
        }

        /// <summary>
        /// Indicates that an error has occured while communicating over the comms channel.
        /// </summary>
		public virtual void CommunicationErrorDetected(IChannelErrorStateMachine errorStateMachine)
        {
            errorStateMachine.ManageError();
            ChangeState(errorStateMachine, SignalledErrorState.Instance());
        }

        /// <summary>
        /// All transitions pass through here, so a subclass can override it to intercept or veto a
        /// state change.
        /// </summary>
        protected virtual void ChangeState(IChannelErrorStateMachine errorStateMachine, ChannelErrorState nextState)
        {
            errorStateMachine.ChangeState(nextState);
        }
    }

    internal class NoError : ChannelErrorState
    {
        private NoError() { }

        public static NoError Instance()
        {
            return state;
        }

        /// <summary>
        /// Each state holds no per-channel data, so one shared instance serves every state machine.
        /// </summary>
        private static NoError state = new NoError();
    }

    internal class CreationError : ChannelErrorState
    {
        private CreationError() { }

        public static CreationError Instance()
        {
            return state;
        }

        private static CreationError state = new CreationError();
    }

    internal class CommunicationErrorState : ChannelErrorState
    {
        private CommunicationErrorState() { }

        public static CommunicationErrorState Instance()
        {
            return state;
        }

        private static CommunicationErrorState state = new CommunicationErrorState();
    }

    internal class SignalledErrorState : ChannelErrorState
    {
        private SignalledErrorState() { }

        public static SignalledErrorState Instance()
        {
            return state;
        }

        /// <summary>
        /// Further creation errors are dropped until CreationSuccess moves the machine back to
        /// NoError, so a failing channel reports its fault through ManageError only once.
        /// </summary>
        public override void CreationError(IChannelErrorStateMachine errorStateMachine)
        {
            // ignore, error has already been signalled
        }

        /// <summary>
        /// Communication errors are likewise swallowed while an error stays signalled; only a
        /// successful creation re-arms reporting.
        /// </summary>
        public override void CommunicationErrorDetected(IChannelErrorStateMachine errorStateMachine)
        {
            // ignore, error has already been signalled
        }

        private static SignalledErrorState state = new SignalledErrorState();

    }
}
