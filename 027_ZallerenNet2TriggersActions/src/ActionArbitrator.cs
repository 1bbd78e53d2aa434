/*
 * Grants at most one running action per serial number, plus one shared slot for actions whose
 * serial number is zero. CanWeCurrentlyProcessThisAction claims a slot and returns true only when
 * it was free. The caller must later release the slot: RemoveBusySerialNumber for a nonzero
 * number, ResetActonWithoutSerialNumberPossible for zero. Until then, every request for that
 * number returns false. Checks and claims happen under locks, so two threads cannot claim the same
 * slot.
 */
using System;
using System.Collections.Generic;
using log4net;

namespace Zalleren.Net2.TriggersActions
{
    public class ActionArbitrator
    {
        /// <summary>
        /// Serial numbers currently claimed; a number is only added when absent, so it appears at
        /// most once.
        /// </summary>
        private readonly IList<uint> _busySerialNumbers;
        /// <summary>
        /// True while the zero-serial slot is claimed.
        /// </summary>
        private bool _actionWithoutSerialNumberPossible;
        private readonly object _collectionLock;
        private readonly object _actionWithoutSerialNumberPossibleLock;

        public ActionArbitrator()
        {
            _collectionLock = new object();
            _actionWithoutSerialNumberPossibleLock = new object();
            _busySerialNumbers = new List<uint>();
            _actionWithoutSerialNumberPossible = false;
        }

        /// <summary>
        /// Removing a number that is not busy does nothing.
        /// </summary>
        public void RemoveBusySerialNumber(uint serialNumber)
        {
            lock (_collectionLock)
            {
                if (_busySerialNumbers.Contains(serialNumber))
                {
                    _busySerialNumbers.Remove(serialNumber);
                }
            }
        }

        /// <summary>
        /// Test-and-set: it returns true and claims the slot only if the slot was free. It is
        /// called while _collectionLock is held, so locks nest collection first, flag second.
        /// </summary>
        private bool IsActonWithoutSerialNumberPossible()
        {
            bool result = false;

            lock (_actionWithoutSerialNumberPossibleLock)
            {
                if (!_actionWithoutSerialNumberPossible)
                {
                    _actionWithoutSerialNumberPossible = true;

                    result = true;
                }
            }

            return result;
        }

        public void ResetActonWithoutSerialNumberPossible()
        {
            lock (_actionWithoutSerialNumberPossibleLock)
            {
                _actionWithoutSerialNumberPossible = false;
            }
        }

        /// <summary>
        /// Example: requests for 5, 5, then RemoveBusySerialNumber(5), then 5 again return true,
        /// false, true.
        /// </summary>
        public bool CanWeCurrentlyProcessThisAction(uint serialNumber)
        {
            bool result = false;

            lock (_collectionLock)
            {
                if (serialNumber == 0)
                {
                    result = IsActonWithoutSerialNumberPossible();
                }
                else
                {
                    if (!_busySerialNumbers.Contains(serialNumber))
                    {
                        result = true;
                        _busySerialNumbers.Add(serialNumber);
                    }
                }
                return result;
            }
        }
    }
}
