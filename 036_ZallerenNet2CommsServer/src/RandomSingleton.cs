/*
 * Gives the whole process one shared System.Random, created lazily under a lock, with a second
 * lock serialising each draw.
 */
using System;
using System.Reflection;

using log4net;

namespace Zalleren.Net2.CommsServer
{
    public class RandomSingleton
    {
        private static readonly ILog _logger;

        private static RandomSingleton instance = null;
        private readonly Random _randomGen = new Random();
        private static readonly object _instanceCreationLock;
        private static readonly object _nextLock;

        private RandomSingleton()
        {
            _logger.Info("Using standard random number generation");
        }

        public static RandomSingleton Instance
        {
            get
            {
                lock (_instanceCreationLock)
                {
                    if (instance == null)
                    {
                        instance = new RandomSingleton();
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// Locked because System.Random is not safe for concurrent use; min is inclusive and max
        /// exclusive.
        /// </summary>
        public int Next(int min, int max)
        {
            lock (_nextLock)
            {
                return _randomGen.Next(min, max);
            }
        }

        /// <summary>
        /// Runs before Instance is first read, so the logger and both lock objects exist before any
        /// lock statement or the private constructor uses them.
        /// </summary>
        static RandomSingleton()
        {
            _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
            _instanceCreationLock = new Object();
            _nextLock = new object();
        }
    }
}
