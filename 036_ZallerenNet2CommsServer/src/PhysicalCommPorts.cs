/*
 * Gives the process a single, lazily created dictionary of physical comm ports. Each read of
 * Instance first tries a named mutex without waiting and throws if another holder has it, then
 * creates or returns the shared instance under a private lock.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace Zalleren.Net2.CommsServer
{
      public sealed class PhysicalCommPorts : Dictionary<string, IPhysicalCommPort>, IPhysicalCommPorts
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static PhysicalCommPorts _instance;
        private static readonly object _instanceCreationLock = new object();

        /// <summary>
        /// A fixed name, so every process running this code opens the same mutex.
        /// </summary>
        private const string _mutexName = "BA8396C4-BD5B-4438-9DB2-4C685C3A9585";
        private const string TooManyInstances = "Another instance of PhysicalCommPorts is present.";

        private PhysicalCommPorts()
        {
            _logger.Info("PhysicalCommPorts constructed");
        }

        public static IPhysicalCommPorts Instance
        {
            get
            {
                // The named mutex is checked under the instance lock, so threads of this
                // process do not contend with each other for it.
                lock (_instanceCreationLock)
                {
                    using (Mutex mutexApp = new Mutex(false, _mutexName))
                    {
                        // With a zero timeout this is only a test: it returns false at once if
                        // another thread or process holds the mutex.
                        if (!mutexApp.WaitOne(0, false))
                        {
                            _logger.Error(TooManyInstances);
                            throw new InvalidOperationException(TooManyInstances);
                        }
                        // Released straight away, so the mutex is held only during this check.
                        mutexApp.ReleaseMutex();
                    }
                }

                lock (_instanceCreationLock)
                {
                    // Created on the first read that passes the check; later reads get the same
                    // object.
                    if (_instance == null)
                    {
                        _instance = new PhysicalCommPorts();
                    }

                    return _instance;
                }
            }
        }

    }
}
