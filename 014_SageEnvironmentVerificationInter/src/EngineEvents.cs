/*
 * Defines the stages a check passes through during a scan, the callback interfaces for subscribers
 * to the check and fixer engines, and the immutable event-argument objects those callbacks
 * receive. Each SystemCheckStateUpdateEventArgs carries a check's list index and stage, and
 * optionally its result, fix count and restart flag; ProblemFixerEngineEventArgs carries one
 * fixer's result.
 */
using System;
using Sage.Environment.Verification.ObjectModel;

namespace Sage.Environment.Verification.Internal
{
    /// <summary>
    /// Where a check stands in a scan.
    /// </summary>
    internal enum SystemCheckState
    {
        /// <summary>
        /// None is the zero value, so a state that was never set reads as a check that has not
        /// started.
        /// </summary>
        None,
        CheckStarted,
        /// <summary>
        /// FixStarted through ReCheckFinished lie between CheckStarted and CheckFinished;
        /// ImageManager shows the two fix stages as Fixing and the two re-check stages as Repeat.
        /// </summary>
        FixStarted,
        FixFinished,
        ReCheckStarted,
        ReCheckFinished,
        CheckFinished
    }

    internal interface ISystemCheckEngineEventsSubscriber
    {
        void OnSystemCheckStateUpdate(object sender, SystemCheckStateUpdateEventArgs args);
        void OnSystemCheckEngineStop();
    }

    internal sealed class SystemCheckStateUpdateEventArgs : EventArgs
    {
        /// <summary>
        /// With no result attached, SystemCheckResult is null, FixesAttempted is zero and
        /// RestartRequired is false.
        /// </summary>
        public SystemCheckStateUpdateEventArgs(uint index, SystemCheckState state)
            : this(index, state, null)
        {
        }

        /// <summary>
        /// Attaches a result but reports zero fixes attempted and no restart required.
        /// </summary>
        public SystemCheckStateUpdateEventArgs(uint index, SystemCheckState state, ISystemCheckResult systemCheckResult)
            : this(index, state, systemCheckResult, 0, 0, false)
        {
        }

        public SystemCheckStateUpdateEventArgs(uint index, SystemCheckState state, ISystemCheckResult systemCheckResult,
            uint fixesAttempted, uint fixesSucceeded, bool restartRequired)
        {
            _index = index;
            _state = state;
            _systemCheckResult = systemCheckResult;
            _fixesAttempted = fixesAttempted;
            _restartRequired = restartRequired;
        }

        /// <summary>Index of the check in the scanned list.</summary>
        public uint Index
        {
            get { return _index; }
        }

        public SystemCheckState State
        {
            get { return _state; }
        }

        public ISystemCheckResult SystemCheckResult
        {
            get { return _systemCheckResult; }
        }

        public uint FixesAttempted
        {
            get { return _fixesAttempted; }
        }

        public bool RestartRequired
        {
            get { return _restartRequired; }
        }

        /// <summary>
        /// Every field is readonly and set only in the constructor, so an instance cannot change
        /// after it is built.
        /// </summary>
        private readonly uint _index;
        private readonly SystemCheckState _state;
        private readonly ISystemCheckResult _systemCheckResult;
        private readonly uint _fixesAttempted;
        private readonly bool _restartRequired;
    }

    internal interface IProblemFixerEngineEventsSubscriber
    {
        void OnProblemFixerFinished(object sender, ProblemFixerEngineEventArgs args);
        void OnProblemFixerEngineStop();
    }

    internal sealed class ProblemFixerEngineEventArgs : EventArgs
    {
        public ProblemFixerEngineEventArgs(IProblemFixerResult problemFixerResult)
        {
            _problemFixerResult = problemFixerResult;
        }

        public IProblemFixerResult ProblemFixerResult
        {
            get { return _problemFixerResult; }
        }

        private readonly IProblemFixerResult _problemFixerResult;
    }
}
