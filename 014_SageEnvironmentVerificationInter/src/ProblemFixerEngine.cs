using System;
using Sage.Environment.Verification.ObjectModel;

namespace Sage.Environment.Verification.Internal
{
    /// <summary>
    /// Runs one fix chosen by the user through RemoteHost, then tells its subscriber the result
    /// (OnProblemFixerFinished) and that it stopped (OnProblemFixerEngineStop).
    /// </summary>
    internal sealed class ProblemFixerEngine : Engine
    {
        private readonly object _syncRoot = new object();
        private IArgumentProvider _argumentProvider;
        private IProblemFixerEngineEventsSubscriber _engineEventsSubscriber;

        public void Start(IArgumentProvider argumentProvider, IProblemFixerEngineEventsSubscriber engineEventsSubscriber,
            IProblemFixerInfo problemFixerInfo)
        {
            if (IsRunning)
            {
                throw new InvalidOperationException(Strings.Exception_CannotCallWhileEngineIsRunning);
            }
            lock (_syncRoot)
            {
                _argumentProvider = argumentProvider;
                _engineEventsSubscriber = engineEventsSubscriber;
            }
            StartEngineThread(problemFixerInfo);
        }

        protected override void DoThreadedWork(object state)
        {
            IProblemFixerInfo problemFixerInfo = (IProblemFixerInfo)state;
            IArgumentProvider argumentProvider;
            lock (_syncRoot)
            {
                argumentProvider = new ThreadedArgumentProvider(_argumentProvider);
            }

            IProblemFixerResult problemFixerResult = RemoteHost.ExecuteProblemFixerRemotely(problemFixerInfo, argumentProvider);

            WorkerThreadNotSuspendedEvent.WaitOne();
            IProblemFixerEngineEventsSubscriber subscriber = Subscriber;
            if (subscriber != null)
            {
                subscriber.OnProblemFixerFinished(this, new ProblemFixerEngineEventArgs(problemFixerResult));
            }
        }

        protected override void OnEngineStop()
        {
            WorkerThreadNotSuspendedEvent.WaitOne();
            IProblemFixerEngineEventsSubscriber subscriber = Subscriber;
            if (subscriber != null)
            {
                subscriber.OnProblemFixerEngineStop();
            }
        }

        private IProblemFixerEngineEventsSubscriber Subscriber
        {
            get { lock (_syncRoot) { return _engineEventsSubscriber; } }
        }
    }
}
