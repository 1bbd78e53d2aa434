/*
 * Queues outgoing mail messages and sends them over SMTP on background threads, scaling the number
 * of sending threads with queue depth. StartWorkers launches a monitor thread that reads a worker
 * limit from the registry, clamps it to 1..5, and then every 34 ms compares queue length with five
 * times the worker count, adding workers or removing the last one. Each worker polls the shared
 * queue, builds an SmtpClient per message from the shared Email settings, sends unless in test
 * mode, then deletes attachment files and disposes the message. Every loop runs while the volatile
 * running flag is true; StopWorkers clears it, interrupts sleeping threads and waits briefly for
 * each.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Mail;
using System.Reflection;
using System.Threading;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.Utils;
using Email = Zalleren.Net2.CommsServerUtils.Email;

namespace Zalleren.Net2.CommsServer
{
    public static class EmailSpooler
    {
        /// <summary>
        /// AddMailMessage enqueues here and every worker dequeues here; PurgeEmailQueue replaces
        /// the instance rather than draining it.
        /// </summary>
        private static ConcurrentQueue<MailMessage> _mailingQueue = new ConcurrentQueue<MailMessage>();
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod()?.DeclaringType);
        private static readonly Email EmailSettings = new Email();
        /// <summary>
        /// While running, only the monitor thread adds to or removes from this list, and
        /// StopWorkers clears it.
        /// </summary>
        private static List<Thread> _emailSpoolerWorkers = new List<Thread>();
        private static Thread _queueMonitorThread;
        /// <summary>
        /// This is the single stop signal for the monitor and all workers; volatile makes each loop
        /// check see StopWorkers' write.
        /// </summary>
        private static volatile bool _isThreadPoolRunning = false;
        private static readonly object QueueLock = new object();
        private static int _maxThreads;
        /// <summary>
        /// When true, workers still build the client, clean attachments and dispose each message
        /// but skip Send, so the queue empties without network traffic.
        /// </summary>
        private static bool _isTestMode;

        public static int WorkersActive()
        {
            return _emailSpoolerWorkers?.Count ?? 0;
        }

        public static int EmailsPending()
        {
            return _mailingQueue?.Count ?? 0;
        }

        /// <summary>
        /// No sending thread is created here; the monitor creates the first one only once the queue
        /// holds at least one message.
        /// </summary>
        public static void StartWorkers(bool testMode = false)
        {
            _isTestMode = testMode;

            try
            {
                // Earlier threads are stopped here only when the running flag is already false;
                // otherwise the new list simply replaces the old one.
                if ((_emailSpoolerWorkers != null) && (!_isThreadPoolRunning))
                {
                    StopWorkers();
                }

                _emailSpoolerWorkers = new List<Thread>();
                // Must be set before the monitor starts, or its loop would exit at once.
                _isThreadPoolRunning = true;

                _queueMonitorThread = new Thread(EmailQueueStatusMonitor)
                                      {
                                          IsBackground = true
                                      };
                _queueMonitorThread.Start();
                Logger.Info("Email spooler worker threads started");
            }
            catch (Exception ex)
            {
                Logger.Error("Failed to start email spooler worker threads", ex);
            }
        }

        /// <summary>
        /// Threads end by seeing the flag false; Interrupt only shortens a sleep, and Join(50)
        /// waits at most 50 ms, so a thread busy in Send may outlive this call.
        /// </summary>
        public static void StopWorkers()
        {
            _isThreadPoolRunning = false;

            try
            {
                if (_queueMonitorThread == null)
                {
                    return;
                }

                if (_queueMonitorThread.ThreadState == ThreadState.WaitSleepJoin)
                {
                    _queueMonitorThread.Interrupt();
                }

                _queueMonitorThread.Join(50);
            }
            catch
            {
                Logger.Info("Failed to stop the email spooler queue monitor thread");
            }

            // The monitor is stopped first so it is not adding workers while this list is walked
            // and cleared.
            foreach (Thread worker in _emailSpoolerWorkers)
            {
                StopWorker(worker);
            }
            _emailSpoolerWorkers.Clear();
            Logger.Info("All email spooler worker threads killed.");
        }

        /// <summary>
        /// Messages in the old queue are dropped without being disposed; a message already dequeued
        /// by a worker is still processed.
        /// </summary>
        public static void PurgeEmailQueue()
        {
            lock (QueueLock)
            {
                _mailingQueue = new ConcurrentQueue<MailMessage>();
            }
        }

        /// <summary>
        /// Null messages are accepted; workers dequeue and skip them.
        /// </summary>
        public static void AddMailMessage(MailMessage msg)
        {
            _mailingQueue.Enqueue(msg);
        }

        private static void StopWorker(Thread worker)
        {
            try
            {
                if (worker.ThreadState == ThreadState.WaitSleepJoin)
                {
                    worker.Interrupt();
                }

                worker.Join(50);
            }
            catch
            {
                Logger.Info("Failed to stop an email sending thread...");
            }
        }

        private static void CreateWorker()
        {
            // Read before the add, so the logged number is the new worker's one-based position.
            int currentCount = _emailSpoolerWorkers.Count;
            try
            {
                Thread worker = new Thread(SendEmailWorker)
                                {
                                    IsBackground = true
                                };
                _emailSpoolerWorkers.Add(worker);
                Logger.Info("Creating a new email spooler worker thread, Number: " + (currentCount + 1));
                worker.Start();
            }
            catch (Exception ex)
            {
                Logger.Error("Failed to create the email spooler worker number: " + (currentCount + 1), ex);
            }
        }

        // All this code is needed to work around some horrendously wierd behaviour from .NET & the OS that means some email attachments won't be cleaned up
        // causing left over files in the tmp and our deployment folders.
        // Also Thread.Sleep is rubbish but it does the job. 5 secs of sleep in the dispose method just didn't work.
        private static void CleanupAttachments(IEnumerable<Attachment> attachments)
        {
            try
            {
                using (IEnumerator<Attachment> iter = attachments.GetEnumerator())
                {
                    while(iter.MoveNext())
                    {
                        Attachment attachment = iter.Current;
                        // The attachment's Name is used as the path of the file to delete.
                        string filePath = attachment.Name;
                        // Up to 11 checks, 33 ms apart, so about 363 ms per attachment at most; a
                        // file still locked after the last check is left in place.
                        for (int i = 0; i <= 10; i++)
                        {
                            if (FileInUse(filePath))
                            {
                                Thread.Sleep(33);
                            }
                            else
                            {
                                FileInfo fileInfo = new FileInfo(filePath);
                                fileInfo.Delete();
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                Logger.Debug("Unable to clean up email attachments");
            }
        }

        /// <summary>
        /// Any exception from opening the file counts as in use, including a missing path or denied
        /// access, so such a path uses up the full retry wait.
        /// </summary>
        private static bool FileInUse(string path)
        {
            bool result;
            try
            {
                using (FileStream stream = new FileStream(path, FileMode.Open))
                {
                    if (stream.CanWrite)
                    {
                        stream.Close();
                    }
                }

                result = false;
            }
            catch (Exception)
            {
                result = true;
            }
            return result;
        }

        private static void EmailQueueStatusMonitor()
        {
            // Read once per monitor start; for example a stored 0 becomes 1 and a stored 8 becomes
            // 5.
            int maxThreads = RegistryFunctions.ReadIntFromRegistry(RegistryFunctions.GetRegistryKey("EmailMaxNumberOfWorkers"), "EmailMaxNumberOfWorkers");
            _maxThreads = maxThreads > 0 ? maxThreads : 1; 
            if (_maxThreads > 5)
            {
                _maxThreads = 5;
            }

            while (_isThreadPoolRunning)
            {
                int msgCount = _mailingQueue.Count;
                int threadCount = _emailSpoolerWorkers.Count;

                try
                {
                    // Example: 3 workers and 12 queued gives 12 < 15, so one worker is removed;
                    // exactly 10 queued with 2 workers falls to the else branch but adds none,
                    // since 10 > 10 is false.
                    if (msgCount < 5 * threadCount)
                    {
                        // Remove an excess thread if there is one
                        if (threadCount > 1)
                        {
                            // At most one worker is removed per pass and the count never drops
                            // below one, so shrinking takes one 34 ms cycle per thread.
                            StopWorker(_emailSpoolerWorkers[threadCount - 1]);
                            _emailSpoolerWorkers.RemoveAt(threadCount - 1);
                        }
                    }
                    else
                    {
                        // Check if additional worker threads are required
                        while (threadCount < _maxThreads && msgCount > 5 * threadCount)
                        {
                            CreateWorker();
                            threadCount++;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error("error when checking thread counts", ex);
                }

                Thread.Sleep(34);
            }
        }

        private static void SendEmailWorker()
        {
            NetworkCredential basicAuthCredentials = null;
            while (_isThreadPoolRunning)
            {
                // TryDequeue hands each message to exactly one worker.
                if (_mailingQueue.TryDequeue(out MailMessage mailMsg))
                {
                    if (mailMsg != null)
                    {
                        try
                        {
                            using (SmtpClient smtpClient = new SmtpClient(EmailSettings.Server))
                            {
                                smtpClient.Port = EmailSettings.Port;

                                // AuthMode 1 means username/password with SSL. Windows
                                // authentication and above send the default credentials.
                                if ((int)EmailSettings.AuthMode > 0)
                                {
                                    smtpClient.UseDefaultCredentials = (int)EmailSettings.AuthMode >= (int)EmailSettings.WindowsAuthentication;

                                    if ((int)EmailSettings.AuthMode == 1)
                                    {
                                        basicAuthCredentials = new NetworkCredential(EmailSettings.Username, EmailSettings.Password);
                                        smtpClient.Credentials = basicAuthCredentials;
                                        smtpClient.EnableSsl = true;
                                    }
                                }

                                if (!_isTestMode)
                                {
                                    smtpClient.Send(mailMsg);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failed send is logged and the message is not requeued; it is
                            // dropped.
                            Logger.Warn("Problem with sending e-mail", ex);
                        }
                        finally
                        {
                            // The finally block runs whether Send succeeded, threw or was skipped
                            // in test mode, so attachments are cleaned and the message disposed in
                            // every case.
                            if (mailMsg.Attachments.Count > 0)
                            {
                                CleanupAttachments(mailMsg.Attachments);
                            }
                            mailMsg.Dispose();
                        }
                    }
                }

                // Each pass sleeps 33 ms, even right after a send, so one worker handles at most
                // about 30 messages a second.
                Thread.Sleep(33);
            }
        }
    }
}
