using System;
using System.Threading;

namespace Sage.Environment.Verification.Internal
{
    /// <summary>
    /// How an engine's last run ended.
    /// </summary>
    internal enum EngineStopCondition
    {
        CompletedNormally,
        /// <summary>The worker thread was aborted, e.g. when the user cancels an argument prompt.</summary>
        Aborted,
        /// <summary>The worker thread stopped on an exception; see LastException.</summary>
        UnexpectedErrorOccurred
    }

    /// <summary>
    /// Runs DoThreadedWork on a worker thread that can be suspended and resumed, and records how
    /// and when the run ended and the failures it counted.
    /// </summary>
    internal abstract class Engine
    {
        private readonly object _engineSyncRoot = new object();
        private readonly ManualResetEvent _workerThreadNotSuspendedEvent = new ManualResetEvent(true);
        private readonly ManualResetEvent _stoppedEvent = new ManualResetEvent(true);
        private Thread _workerThread;
        private EngineStopCondition _engineStopCondition;
        private Exception _lastException;
        private DateTime _endTime = DateTime.Now;
        private uint _failureCount;
        private uint _softErrorCount;

        protected abstract void DoThreadedWork(object state);

        protected abstract void OnEngineStop();

        protected void StartEngineThread(object state)
        {
            lock (_engineSyncRoot)
            {
                _failureCount = 0;
                _softErrorCount = 0;
                _lastException = null;
                _stoppedEvent.Reset();
                _workerThreadNotSuspendedEvent.Set();
                _workerThread = new Thread(WorkerThreadProc);
                _workerThread.IsBackground = true;
                // Argument prompts and fixes may show windows and use COM.
                _workerThread.SetApartmentState(ApartmentState.STA);
            }
            _workerThread.Start(state);
        }

        private void WorkerThreadProc(object state)
        {
            EngineStopCondition stopCondition = EngineStopCondition.CompletedNormally;
            Exception lastException = null;
            try
            {
                DoThreadedWork(state);
            }
            catch (ThreadAbortException)
            {
                stopCondition = EngineStopCondition.Aborted;
                // The abort of a cancelled prompt ends the run here. The one that the runtime raises
                // when the process (or its domain) ends goes on and ends the thread.
                if (!System.Environment.HasShutdownStarted)
                {
                    Thread.ResetAbort();
                }
            }
            catch (Exception exception)
            {
                stopCondition = EngineStopCondition.UnexpectedErrorOccurred;
                lastException = exception;
            }

            lock (_engineSyncRoot)
            {
                _engineStopCondition = stopCondition;
                _lastException = lastException;
                _endTime = DateTime.Now;
                _workerThread = null;
            }
            try
            {
                OnEngineStop();
            }
            finally
            {
                _stoppedEvent.Set();
            }
        }

        public void Suspend()
        {
            if (!IsRunning)
            {
                throw new InvalidOperationException(Strings.Exception_CannotCallWhileEngineIsNotRunning);
            }
            _workerThreadNotSuspendedEvent.Reset();
        }

        public void Resume()
        {
            if (!IsRunning)
            {
                throw new InvalidOperationException(Strings.Exception_CannotCallWhileEngineIsNotRunning);
            }
            _workerThreadNotSuspendedEvent.Set();
        }

        /// <summary>
        /// Blocks until the run, including the stop notification, has ended.
        /// </summary>
        public void WaitUntilStopped()
        {
            _stoppedEvent.WaitOne();
        }

        public bool IsRunning
        {
            get
            {
                lock (_engineSyncRoot)
                {
                    return _workerThread != null;
                }
            }
        }

        public bool IsSuspended
        {
            get { return IsRunning && !_workerThreadNotSuspendedEvent.WaitOne(0); }
        }

        /// <summary>
        /// Open while the engine is not suspended; the worker waits on it before each notification.
        /// </summary>
        protected ManualResetEvent WorkerThreadNotSuspendedEvent
        {
            get { return _workerThreadNotSuspendedEvent; }
        }

        public EngineStopCondition EngineStopCondition
        {
            get { lock (_engineSyncRoot) { return _engineStopCondition; } }
        }

        /// <summary>
        /// The exception that stopped the last run; null unless it ended with UnexpectedErrorOccurred.
        /// </summary>
        public Exception LastException
        {
            get { lock (_engineSyncRoot) { return _lastException; } }
        }

        /// <summary>
        /// When the last run ended (the creation time before any run).
        /// </summary>
        public DateTime EndTime
        {
            get { lock (_engineSyncRoot) { return _endTime; } }
        }

        public uint FailureCount
        {
            get { lock (_engineSyncRoot) { return _failureCount; } }
        }

        public uint SoftErrorCount
        {
            get { lock (_engineSyncRoot) { return _softErrorCount; } }
        }

        protected void IncrementFailureCount()
        {
            lock (_engineSyncRoot) { _failureCount++; }
        }

        protected void IncrementSoftErrorCount()
        {
            lock (_engineSyncRoot) { _softErrorCount++; }
        }
    }
}
