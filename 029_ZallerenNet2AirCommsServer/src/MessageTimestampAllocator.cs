namespace Zalleren.Net2.AirCommsServer
{
    using System;
    using System.Reflection;
    using log4net;

    ///
    /// <summary>
    /// Encapsulates a monotonic clock with sufficient resolution to allocate a strictly unique value to each
    /// command message.
    /// </summary>
    /// 
    public sealed class MessageTimestampAllocator
    {
        #region Constants

        ///
        /// <summary>
        /// The number of ticks in a microsecond.
        /// </summary>
        /// 
        private const ulong TicksPerMicrosecond = 10uL;

        #endregion

        #region Static members

        ///
        /// <summary>
        /// Logger instance.
        /// </summary>
        /// 
        private static readonly ILog _logger;

        #endregion

        #region Constructors

        static MessageTimestampAllocator()
        {
            MessageTimestampAllocator._logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
            MessageTimestampAllocator._instance = null;
            MessageTimestampAllocator._instanceLock = new object();
        }

        ///
        /// <summary>
        /// Initializes a new instance of the <see cref="MessageTimestampAllocator"/>.
        /// Private constructor to prevent construction outside the class (singleton pattern).
        /// </summary>
        /// 
        private MessageTimestampAllocator()
        {
            MessageTimestampAllocator._logger.Info("MessageTimestampAllocator created.");
        }

        #endregion

        #region Instance fields

        ///
        /// <summary>
        /// The current sample of time, <see cref="DateTime.UtcNow"/>, converted to microseconds offset from the
        /// session time origin.
        /// </summary>
        /// 
        private ulong _currentMessageTimestamp;

        ///
        /// <summary>
        /// The previous sample of time.
        /// When sampled the current time is compared against this value to ensure monotonic values.
        /// </summary>
        /// 
        private ulong _previousMessageTimestamp;

        ///
        /// <summary>
        /// The singleton instance.
        /// </summary>
        /// 
        private static MessageTimestampAllocator _instance;

        ///
        /// <summary>
        /// Thread dispatch protection lock.
        /// </summary>
        /// 
        private static readonly object _instanceLock;

        ///
        /// <summary>
        /// Session time origin expressed in ticks since <see cref="DateTime.MinValue"/>.
        /// </summary>
        /// 
        private readonly long _sessionTimeOriginTicks = new DateTime(2020, 01, 01, 00, 00, 00).Ticks;

        #endregion

        #region Singleton instance accessor

        ///
        /// <summary>
        /// Gets the singleton instance of this object.
        /// </summary>
        /// <returns>The newly allocated singleton instance.</returns>
        /// 
        public static MessageTimestampAllocator Instance
        {
            get
            {
                // Creation is lazy and every read takes the lock, so only one instance is ever
                // built, and all allocations share its previous-value state.
                lock (_instanceLock)
                {
                    if (_instance == null)
                    {
                        _instance = new MessageTimestampAllocator();
                    }

                    return _instance;
                }
            }
        }

        #endregion

        #region Action methods

        ///
        /// <summary>
        /// Gets the next strictly incrementing timestamp in microseconds.
        /// </summary>
        /// <returns>The next strictly incrementing timestamp in microseconds.</returns>
        /// 
        public ulong GetNextMessageTimestamp
        {
            get
            {
                // This is the same lock as Instance, so the sample, the compare and the store of
                // the previous value happen as one step across all threads.
                lock (_instanceLock)
                {
                    bool tick = true;
                    // The clock is sampled once; a sample not past the last value handed out is
                    // replaced by the next value after it, so the loop exits on its first pass.
                    while (tick == true)
                    {
                        // Difference in 100 ns ticks from the session origin. For example, 25
                        // ticks past the origin gives 2 µs after integer division, then 3 after
                        // the bump below.
                        long utcMicosecondTicks = DateTime.UtcNow.Ticks - this._sessionTimeOriginTicks;
                        this._currentMessageTimestamp = (ulong)(utcMicosecondTicks / (long)TicksPerMicrosecond);

                        /// Bump the timestamp value to force calculation and roll over outside of any
                        /// granularity limits.
                        this._currentMessageTimestamp += 1uL;
                        // A strictly greater test rejects a second sample in the same microsecond,
                        // so no two callers ever receive the same value.
                        if (this._currentMessageTimestamp > this._previousMessageTimestamp)
                        {
                            this._previousMessageTimestamp = this._currentMessageTimestamp;
                            tick = false;
                        }
                        else
                        {
                            // This is logged each time the clock has not passed the last value.
                            _logger.InfoFormat("Messages are being generated faster than timestamp rollover ({0})", this._currentMessageTimestamp);
                            this._currentMessageTimestamp = this._previousMessageTimestamp + 1uL;
                            this._previousMessageTimestamp = this._currentMessageTimestamp;
                            tick = false;
                        }
                        _logger.DebugFormat("Timestamp calculated: prev ({0}), curr ({1})", this._currentMessageTimestamp, this._previousMessageTimestamp);
                    }
                    // This value is always greater than every value this instance returned before.
                    return this._currentMessageTimestamp;
                }
            }
        }

        ///
        /// <summary>
        /// Gets the current timestamp in microseconds.
        /// </summary>
        /// <returns>The current timestamp in microseconds expressed as an unsigned long.</returns>
        /// 
        public ulong CurrentMessageTimestamp
        {
            get
            {
                lock (_instanceLock)
                {
                    // Readers wait for any allocation in progress, so this is the last value
                    // handed out, or 0 before the first allocation.
                    return this._currentMessageTimestamp;
                }
            }
        }

        #endregion
    }
}
