using System.Collections.Generic;
using System.Threading;
using System.Reflection;
using Zalleren.Net2.CommsServerUtils;

namespace Zalleren.Net2.CommsServer
{
    /// <summary>
    /// Define an message queue that maintains message priority
    /// </summary>
    public class PrioritisedQueue<T> : LinkedList<T>
    {
        // define an object to use as a lock for the queue
        private object _lockMessages = new object();

        // define the logger
        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Node that the next Read returns. Null means there is nothing left to read until Add or
        /// AddUrgentMessage sets it again.
        /// </summary>
        protected internal LinkedListNode<T> _msgPointer;
        
        private QueueStatus _status;

        private bool _loggedError;

        public enum QueueStatus
        {
            Empty = 0,
            Processing,
            Processed,
            Cancelled
        };

        public LinkedListNode<T> MsgPointer
        {
            get { return _msgPointer; }
            set { _msgPointer = value; }
        }

        /// <summary>
        /// Add a queued message. If the index pointer is not initialised, set it
        /// to the first element
        /// </summary>
        public void Add(T msg)
        {
            //lock so that message editing is thread safe
            lock (_lockMessages)
            {
                AddLast(msg);

                // The pointer is set only when it is null, and then to the head of the list rather
                // than to the node just added.
                if (_msgPointer == null)
                    _msgPointer = First;
            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// Add an message that will be processed before any other messages
        /// </summary>
        /// <remarks>
        /// Anticipated to be for messages which must preceed any other, such as a ping
        /// </remarks>
        public void AddUrgentMessage(T msg)
        {
            //lock so that message editing is thread safe
            lock (_lockMessages)
            {
                AddFirst(msg);
                // The urgent message becomes the next one read, whatever position the pointer had
                // reached.
                _msgPointer = First;
            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// Gets or sets ListIndex
        /// </summary>
        public LinkedListNode<T> ListIndex
        {
            get { return _msgPointer; }
            set { _msgPointer = value; }
        }

        /// <summary>
        /// Empties the list and resets both the pointer and the status, so the queue starts again
        /// as new.
        /// </summary>
        public void InitialiseListIndex()
        {
            lock (_lockMessages)
            {
                _msgPointer = null;
                Clear();

                _status = QueueStatus.Empty;
            }
        }
        //---------------------------------------------------------------------
        /// <summary>
        /// Read the next queued message.
        /// </summary>
        /// <returns>A queued message</returns>
        public T Read()
        {
            _logger.Debug("Attempt to read message from queue");

            lock (_lockMessages)
            {
                _logger.Debug("Lock has been aquired");

                if (_msgPointer != null)
                {

                    // Status stays Processing until a Read finds no pointer, which also makes
                    // UnsentMessages report false meanwhile.
                    _status = QueueStatus.Processing;
                    T readMsg = _msgPointer.Value;

                    // Advances past every message already marked Sent, so the pointer rests on the
                    // next unsent message or on null. T must implement IQueuedMessage or this cast
                    // throws.
                    do
                    {
                        _msgPointer = _msgPointer.Next;

                        // The end of the list ends the loop, leaving the pointer null so the next
                        // Read returns default(T).
                        if (_msgPointer == null)
                            break;
                    } while (((IQueuedMessage)_msgPointer.Value).Sent);

                    return readMsg;
                }

                // Read with no pointer is how the status returns to Empty.
                _status = QueueStatus.Empty;
                return default(T);
            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// If the next element contains the specified address, move to
        /// the next element
        /// </summary>
        /// <param name="acuAddress">The server side master address for the device that must be skipped</param>
        public void SkipAddress(uint acuAddress)
        {
            lock (_lockMessages)
            {
                // Skips only a consecutive run of messages for this address and stops at the first
                // message for another device. With a null pointer it does nothing.
                while ((_msgPointer != null) && (((IQueuedMessage)_msgPointer.Value).Address == acuAddress))
                {
                    _msgPointer = _msgPointer.Next;
                }
            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// Determines whether unsent messages exist for the comms device
        /// </summary>
        public bool UnsentMessages()
        {
            lock(_lockMessages)
            {
                // During processing this always answers false without scanning the list.
                if (_status != QueueStatus.Processing)
                {
                    LinkedListNode<T> theMsg = First;
                    while (theMsg != null)
                    {
                        if (((IQueuedMessage)theMsg.Value).Sent == false)
                            return true;

                        theMsg = theMsg.Next;
                    }
                }
            }

            return false;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// Remove a message object given it's reference
        /// </summary>
        public void RemoveMessage(T msg)
        {
            //lock out the message editing
            lock (_lockMessages)
            {
                Remove(msg);
            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// Remove all sent messages from the queue.
        /// Leave unsent messages in the queue.
        /// </summary>
        public void RemoveSentMessages()
        {
            //lock out the message editing
            lock (_lockMessages)
            {
                // Count is taken before removal so the log can show before and after, e.g. "now
                // contains 2, used to contain 5".
                int msgCount = Count;
                LinkedListNode<T> index = First;

                while (index != null)
                {
                    // Next must be taken before Remove, because a removed node no longer links to
                    // the rest of the list.
                    LinkedListNode<T> next = index.Next;
                    if (((IQueuedMessage)index.Value).Sent)
                        Remove(index);
                    else
                    {
                        // The warning is logged at most once for the lifetime of this queue
                        // instance.
                        if (!_loggedError)
                        {
                            _loggedError = true;
                            _logger.Warn("Unsent Messages in the queue when attempting to remove sent messages");
                        }
                    }

                    index = next;
                }
                _logger.InfoFormat("QUEUE EMPTIED, now contains {0} message(s), it used to contain {1} message(s)", Count, msgCount);
            }
        }
        //---------------------------------------------------------------------
        /// <summary>
        /// Remove all messages of the type in the functionCodeList
        /// </summary>
        public void RemoveMessagesOfType(List<FunctionCodes> functionCodeList)
        {
            //lock out the message editing
            lock (_lockMessages)
            {
                LinkedListNode<T> index = First;

                while (index != null)
                {
                    // Next must be taken before Remove, because a removed node no longer links to
                    // the rest of the list.
                    LinkedListNode<T> next = index.Next;
                    foreach (FunctionCodes functionCode in functionCodeList)
                    {
                        if (((IQueuedMessage)index.Value).FunctionCode == functionCode)
                            Remove(index);
                    }
                    index = next;
                }
            }
        }

        //---------------------------------------------------------------------
        public QueueStatus Status
        {
            get { return _status; }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// Terminate any attempt to process the queued messages.
        /// </summary>
        public void Cancel()
        {
            // Only the status changes here. Messages and the pointer are left as they are.
            _status = QueueStatus.Cancelled;
        }
    }
}
