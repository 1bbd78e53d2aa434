using System.Threading;
using Zalleren.Net2.TelbenorReaderInterfaces;

namespace Zalleren.Net2.TelbenorReaderSrv
{
    /// <summary>
    /// How a reader is used, as the reader list sent to the Net2 server gives it.
    /// </summary>
    public enum ReaderUsageTypes
    {
        Unassigned = 0,
        Enrolment
    }

    /// <summary>
    /// The runner thread, the state setter and the watchdog of the state machine.
    /// </summary>
    public partial class TelbenorReaderStateMachine
    {
        // Pause between passes of the runner, in milliseconds.
        private const int RunnerPassInterval = 100;

        // Watchdog ticks (seconds) without the runner reporting back before it is logged.
        private const int WatchdogLimit = 300;

        /// <summary>
        /// Passes over the current state until ProcessCurrentState sees a stop request while idle.
        /// </summary>
        private void StateMachineRunner()
        {
            _logger.Info("State machine runner started");
            while (_stateMachineRunning)
            {
                _stateMachineAliveCheck = 0;
                ProcessCurrentState();
                Thread.Sleep(RunnerPassInterval);
            }
            _logger.Info("State machine runner stopped");
        }

        /// <summary>
        /// Moves the machine to newState; false when the machine is not running.
        /// </summary>
        private bool SetNewState(TelbenorMachineState newState)
        {
            // No lock here: StartMachine joins the old runner while holding the control lock, and
            // that runner still sets Idle on its way out.
            if (!_stateMachineRunning)
            {
                return false;
            }
            if (_currentState != newState)
            {
                _logger.DebugFormat("State {0} -> {1}", _currentState, newState);
                _currentState = newState;
            }
            return true;
        }

        /// <summary>
        /// Watchdog tick: counts the seconds since the runner last reported and logs a runner that
        /// has not come back within the limit.
        /// </summary>
        private void CheckProcessStatus(object state)
        {
            if (++_stateMachineAliveCheck == WatchdogLimit)
            {
                _logger.ErrorFormat("State machine has not come back for {0} seconds in state {1}", WatchdogLimit, _currentState);
            }
        }
    }
}
