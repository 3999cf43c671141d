using System;
using System.Threading;
using App.Archiving;

namespace Core
{
    /// <summary>
    /// Runs Execute on a background thread. Its events are raised on that thread, so a form that
    /// handles them must marshal with BeginInvoke (TerminateProcess waits for the thread).
    /// </summary>
    internal abstract class Job
    {
        private Thread thread;
        private volatile bool stopRequested;
        private volatile bool running;

        /// <summary>Progress and success messages (MethodStart, MethodEnd(string)).</summary>
        internal event EventHandler<LogEventArgs> MessagePublished;
        /// <summary>Error messages (MethodError).</summary>
        internal event EventHandler<LogEventArgs> ErrorPublished;
        /// <summary>Raised by MethodEnd() once the job has finished, also after a stop request.</summary>
        internal event EventHandler ProcessFinished;

        internal bool IsRunning => running;

        internal virtual void Execute()
        {
            RefreshMain();
        }

        internal virtual void RefreshMain()
        {
        }

        internal virtual void Finish()
        {
            OnProcessFinished();
        }

        internal virtual void OnProcessFinished()
        {
            MethodEnd();
        }

        internal virtual void Reset()
        {
            TerminateProcess();
        }

        internal void StartProcess()
        {
            TerminateProcess();
            stopRequested = false;
            running = true;
            thread = new Thread(Run) { IsBackground = true };
            thread.Start();
        }

        private void Run()
        {
            try
            {
                Execute();
            }
            catch (Exception e)
            {
                MethodError(e.Message);
            }
            running = false;
            Finish();
        }

        internal void TerminateProcess()
        {
            stopRequested = true;
            Thread current = thread;
            if (current != null && current != Thread.CurrentThread)
            {
                current.Join();
            }
        }

        internal bool MustStopProcess()
        {
            return stopRequested;
        }

        internal void MethodStart(string message)
        {
            MessagePublished?.Invoke(this, new LogEventArgs(message));
        }

        internal void MethodError(string message)
        {
            ErrorPublished?.Invoke(this, new LogEventArgs(message));
        }

        internal void MethodEnd()
        {
            ProcessFinished?.Invoke(this, EventArgs.Empty);
        }

        internal void MethodEnd(string message)
        {
            MethodStart(message);
        }
    }
}
