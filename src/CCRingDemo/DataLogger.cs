/*
 * Queues log messages on a CCR port and appends them, timestamped, to one file from a
 * single-thread dispatcher, so callers never wait on disk writes. The first Log call sets up the
 * queue, the receiver and the file name. Each message raises a shared pending counter that the
 * writer lowers. StopLogger polls until the dispatcher, the port and the counter are idle, then
 * clears the file name and disposes the queue.
 */
using System;
using System.IO;
using Microsoft.Ccr.Core;
using System.Threading;

namespace CCRing_Demo
{
    public static class DataLogger
    {
        /// <summary>
        /// With one thread, messages are written one at a time, so appends to the file do not
        /// interleave.
        /// </summary>
        private static readonly Dispatcher _logDispatcher = new Dispatcher(1,
                                                    ThreadPriority.Normal,
                                                    true,
                                            "LogPool");
        
        private static readonly Port<string> _logPort = new Port<string>();
        private static DispatcherQueue _logDispatcherQueue;

        private static string _logFileName;
        private static int _pendingMessages;
        private static void Init()
        {

            _logDispatcherQueue = new DispatcherQueue("LogDispatcherQueue", _logDispatcher);
            
            Arbiter.Activate(_logDispatcherQueue,
                Arbiter.Receive(true, _logPort, WriteMessage));

            _logFileName = "DMT_Message_Log_" + string.Format("{0:yyMMddHHmmss}", DateTime.Now) + ".log";
        }

        private static void WriteMessage(string messageString)
        {
            using (StreamWriter sw = File.AppendText(_logFileName))
            {
                sw.WriteLine("[{0:HH:mm:ss tt}] {1}", DateTime.Now, messageString);
            }
            Interlocked.Decrement(ref _pendingMessages);
        }

        public static void Log(string messageString)
        {
            // An empty name is also the state after StopLogger, so a later Log sets everything up
            // again.
            if (string.IsNullOrEmpty(_logFileName)) Init();
            // Counted before posting, so PendingJobs cannot read zero between the post and the
            // write.
            Interlocked.Increment(ref _pendingMessages);
            _logPort.Post(messageString);
        }

        private static bool PendingJobs
        {
            get
            {
                return (_logDispatcher.PendingTaskCount > 0
                        || _logPort.ItemCount > 0
                        || _pendingMessages > 0);
            }
        }

        public static void StopLogger()
        {
            while (PendingJobs)
            {
                Thread.Sleep(100);
            }

            _logFileName = null;
            _logDispatcherQueue.Dispose();
        }
    }
}
