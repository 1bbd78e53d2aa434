using System;

namespace Zalleren.Comms
{
    /// <inheritdoc />
    /// <summary>
    /// Allows for comms exception handling via the use of a function.
    /// </summary>
    public class FuncCommsExceptionHandler : ICommsExceptionHandler
    {
        /// <summary>
        /// Nothing here checks it for null, so a null function given to the constructor only fails
        /// when HandleException is first called.
        /// </summary>
        private readonly Func<CommsException, bool> _handleExceptionFunc;

        /// <summary>
        /// Creates a new instance of FuncCommsExceptionHandler.
        /// </summary>
        /// <param name="handleExceptionFunc">A function that determines if a raised comms exception should be rethrown within the zalleren comms framework.</param>
        public FuncCommsExceptionHandler(Func<CommsException, bool> handleExceptionFunc)
        {
            _handleExceptionFunc = handleExceptionFunc;
        }

        /// <inheritdoc />
        /// <summary>
        /// Determines if a raised comms exception should be rethrown within the zalleren comms framework.
        /// </summary>
        /// <param name="ex">The raised comms exception.</param>
        /// <returns>True if the raised comms exception should be rethrown within the zalleren comms framework, otherwise, false.</returns>
        public bool HandleException(CommsException ex)
        {
            // Whatever the function returns is passed straight back, so a true result means the
            // exception is rethrown and false means it is not; any exception thrown by the
            // function itself propagates to the caller.
            return _handleExceptionFunc.Invoke(ex);
        }
    }
}
