/*
 * Holds the running tally for one check in a scan: which fixers have already run for it, how many
 * fixes were attempted and succeeded, and whether a restart is needed. Callers can ask
 * HasFixBeenExecuted before running a fixer and call MarkFixAsExecuted once it has run.
 */
using System;
using System.Collections.Generic;
using Sage.Environment.Verification.ObjectModel;

namespace Sage.Environment.Verification.Internal
{
    /// <summary>
    /// What happened while one check of a scan ran: the fixes tried (each fixer once) and their outcome.
    /// </summary>
    internal sealed class ExecutionContextInfo
    {
        public ExecutionContextInfo(uint systemCheckIndex, ISystemCheck systemCheck)
        {
            _systemCheckIndex = systemCheckIndex;
            _systemCheck = systemCheck;
        }

        public uint SystemCheckIndex
        {
            get { return _systemCheckIndex; }
        }

        public ISystemCheck SystemCheck
        {
            get { return _systemCheck; }
        }

        public uint FixesAttemptedCount
        {
            get { return _fixesAttemptedCount; }
        }

        public uint FixesSucceededCount
        {
            get { return _fixesSucceededCount; }
        }

        public bool RestartRequired
        {
            get { return _restartRequired; }
            set { _restartRequired = value; }
        }

        /// <summary>
        /// Fixers are matched by TypeName alone, with a case-sensitive linear search of the list.
        /// Two IProblemFixerInfo objects that name the same type count as one fixer, even when
        /// their arguments differ.
        /// </summary>
        public bool HasFixBeenExecuted(IProblemFixerInfo problemFixerInfo)
        {
            return _executedFixes.Contains(problemFixerInfo.TypeName);
        }

        public void MarkFixAsExecuted(IProblemFixerInfo problemFixerInfo)
        {
            _executedFixes.Add(problemFixerInfo.TypeName);
        }

        public void IncrementFixesAttemptedCount()
        {
            _fixesAttemptedCount++;
        }

        public void IncrementFixesSucceededCount()
        {
            _fixesSucceededCount++;
        }

        private readonly uint _systemCheckIndex;
        private readonly ISystemCheck _systemCheck;
        private readonly List<string> _executedFixes = new List<string>();
        private uint _fixesAttemptedCount;
        private uint _fixesSucceededCount;
        private bool _restartRequired;
    }
}
