/*
 * Runs a list of system checks one after another on the engine's worker thread, each one in a
 * separate process through RemoteHost. When a check fails or hits a soft error and its fixer
 * allows it, an automatic problem fixer is applied. Start stores the argument provider and
 * subscriber under _syncRoot and hands the check list to StartEngineThread. DoThreadedWork then
 * walks the list, reporting each state change to the subscriber and summing per-check fix counts
 * and the restart flag into totals that the public properties read under the same lock.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using Sage.Environment.Verification.ObjectModel;

namespace Sage.Environment.Verification.Internal
{
   /// <summary>
   /// SystemCheckEngine is the core object that runs system checks and escalates privilege when needed.
   /// </summary>
   internal sealed class SystemCheckEngine : Engine
   {
      /// <summary>
      /// Guards the argument provider, the subscriber and the three totals. These are written on
      /// the worker thread and read from the caller's thread through Start and the properties.
      /// </summary>
      private readonly object _syncRoot = new object();

      /// <summary>
      /// Throws InvalidOperationException if the engine is already running. Otherwise the provider
      /// and subscriber are replaced before the worker thread starts, so a run uses the values
      /// passed to the latest call.
      /// </summary>
      public void Start(IArgumentProvider argumentProvider, ISystemCheckEngineEventsSubscriber engineEventsSubscriber, 
         ReadOnlyCollection<SystemCheckInfo> systemCheckInfo)
      {      
         if (IsRunning)
         {
            throw new InvalidOperationException(Strings.Exception_CannotCallWhileEngineIsRunning);
         }

         if (!IsRunning)
         {
            lock (_syncRoot)
            {
               _argumentProvider = argumentProvider;
               _engineEventsSubscriber = engineEventsSubscriber;
            }
            StartEngineThread(systemCheckInfo);
         }
      }

      #region Engine Implementation

      protected override void DoThreadedWork(object state)
      {     
         ReadOnlyCollection<SystemCheckInfo> systemCheckInfo = (ReadOnlyCollection<SystemCheckInfo>)state;

         IArgumentProvider argumentProvider;
         // Totals are reset at the start of every run, so after a later Start they describe only
         // that run. The caller's provider is wrapped in a ThreadedArgumentProvider for use on
         // this thread.
         lock (_syncRoot)
         {
            argumentProvider = new ThreadedArgumentProvider(_argumentProvider);
            _fixesAttemptedCount = 0;
         	_fixesSucceededCount = 0;
         	_restartRequired = false;
         }

         // Checks run strictly in list order. The uint index is the value reported in every event
         // for the check, and SilentModeEngineEventsSubscriber uses it to find the matching entry.
         for (uint systemCheckIndex = 0; systemCheckIndex < systemCheckInfo.Count; ++systemCheckIndex)
         {
            // A fresh context per check holds that check's fix counts, restart flag and record of
            // fixers already run, so the same fixer may run again for a later check.
            ExecutionContextInfo executionContextInfo = new ExecutionContextInfo(systemCheckIndex, systemCheckInfo[Convert.ToInt32(systemCheckIndex)].SystemCheck);

            FireSystemCheckStateUpdate(this, new SystemCheckStateUpdateEventArgs(systemCheckIndex, SystemCheckState.CheckStarted));

            ISystemCheckResult systemCheckResult = null;
            try
            {
               systemCheckResult = ExecuteSystemCheckAndFix(executionContextInfo, argumentProvider);
            }
            catch (Exception exception)
            {
               // Both of these exceptions leave the loop, so the remaining checks are not run and
               // no CheckFinished event is fired for this one.
               if (exception is ThreadAbortException)
               {
                  // Thread aborts must always propagate.
                  throw;
               }
               else if (exception is ArgumentNotProvidedException)
               {
                  // Propagate exceptions that are due to normal conditions i.e. not providing data for a required argument
                  throw;
               }

               // Any other exception becomes a fail result. The summary and failure info come from
               // the check's UnhandledExceptionResult, and the exception text becomes the only
               // detail line.
               List<string> resultDetails = new List<string>();
               resultDetails.Add(exception.ToString());

               systemCheckResult = executionContextInfo.SystemCheck.UnhandledExceptionResult;
               systemCheckResult = SystemCheckResult.CreateFailResult(executionContextInfo.SystemCheck, systemCheckResult.ResultSummaryDescription,
                  resultDetails.AsReadOnly(), systemCheckResult.FailureInfo);
            }
                    
            // CheckFinished carries the final result, which is the re-check result if a fix
            // succeeded, together with this check's fix counts and restart flag.
            FireSystemCheckStateUpdate(this, new SystemCheckStateUpdateEventArgs(systemCheckIndex, SystemCheckState.CheckFinished,
               systemCheckResult, executionContextInfo.FixesAttemptedCount, executionContextInfo.FixesSucceededCount, executionContextInfo.RestartRequired));

            // Totals are summed after each check. For example, 1 attempted and 1 succeeded for the
            // first check plus 1 attempted and 0 succeeded for the second give 2 attempted and 1
            // succeeded. The restart flag stays true once any check sets it.
            lock (_syncRoot)
            {
               _fixesAttemptedCount += executionContextInfo.FixesAttemptedCount;
               _fixesSucceededCount += executionContextInfo.FixesSucceededCount;
               _restartRequired = executionContextInfo.RestartRequired || _restartRequired;
            }
         }
      }

      /// <summary>
      /// Executes the system check and, if it failed or warned with a known fix, applies the fix.
      /// </summary>
      /// <param name="executionContextInfo"></param>
      /// <param name="argumentProvider"></param>
      /// <returns></returns>
      private ISystemCheckResult ExecuteSystemCheckAndFix(ExecutionContextInfo executionContextInfo, IArgumentProvider argumentProvider)
      {
         ISystemCheckResult resultOfSystemCheck = RemoteHost.ExecuteSystemCheckRemotely(executionContextInfo.SystemCheck, argumentProvider);

         // Only failed checks and soft errors that carry a problem fixer go on to ApplyAutoFix.
         // Every other result is returned as it is.
         if ((resultOfSystemCheck.ResultCode == SystemCheckResultCode.FailedCheck ||
            resultOfSystemCheck.ResultCode == SystemCheckResultCode.SoftErrorEncountered) && 
            resultOfSystemCheck.FailureInfo != null && resultOfSystemCheck.FailureInfo.ProblemFixerInfo != null)
         {
            // After a successful fix, ApplyAutoFix calls back into this method, so a re-check may
            // in turn trigger a different fixer.
            resultOfSystemCheck = ApplyAutoFix(executionContextInfo, argumentProvider, resultOfSystemCheck);
         }

         return resultOfSystemCheck;
      }
      
      /// <summary>
      /// Runs the problem fixer of a failed system check when automatic fixing is allowed.
      /// </summary>
      /// <param name="executionContextInfo"></param>
      /// <param name="argumentProvider"></param>
      /// <param name="systemCheckResult"></param>
      /// <returns></returns>
      private ISystemCheckResult ApplyAutoFix(ExecutionContextInfo executionContextInfo, IArgumentProvider argumentProvider, ISystemCheckResult systemCheckResult)
      {
         // Starts as the incoming result. It is returned unchanged when the fixer is skipped,
         // terminates abnormally, reports a reboot, or returns a status not handled below.
         ISystemCheckResult updatedSystemCheckResult = systemCheckResult;

         IProblemFixerInfo problemFixerInfo = systemCheckResult.FailureInfo.ProblemFixerInfo;

         // The fix runs only when auto-fix is not disabled, the fixer asks for AutoFix, and it
         // either needs no elevation or needs it while the process is already admin. A fixer
         // requiring elevation is skipped here for a non-admin process.
         if (!Program.DisableAutoFix && problemFixerInfo.AutoFixBehavior == AutoFixBehavior.AutoFix && 
            (problemFixerInfo.ElevationRequirement == ElevationRequirement.NoElevationRequired || (problemFixerInfo.ElevationRequirement == ElevationRequirement.RequiresElevation && Program.IsAdmin)))
         {
            // Marking the fixer before it runs bounds the recursion. If the re-check fails again
            // with the same fixer, this test stops a second attempt, so each fixer runs at most
            // once per check.
            if (!executionContextInfo.HasFixBeenExecuted(problemFixerInfo))
            {
               executionContextInfo.MarkFixAsExecuted(problemFixerInfo);

               executionContextInfo.IncrementFixesAttemptedCount();

               // Execute the solution, regardless of what happened before.
               FireSystemCheckStateUpdate(this, new SystemCheckStateUpdateEventArgs(executionContextInfo.SystemCheckIndex, SystemCheckState.FixStarted));
               IProblemFixerResult fixExecutionResult = null;
               try
               {
                  // The fixer's own arguments are added only for its execution and are removed in
                  // finally even if the remote run throws. This way the re-check and later checks
                  // don't see them.
                  argumentProvider.AddSupplementalArguments(problemFixerInfo.Arguments);
                  fixExecutionResult = RemoteHost.ExecuteProblemFixerRemotely(problemFixerInfo, argumentProvider);
               }
               finally
               {
                  argumentProvider.RemoveSupplementalArguments(problemFixerInfo.Arguments);
               }
               FireSystemCheckStateUpdate(this, new SystemCheckStateUpdateEventArgs(executionContextInfo.SystemCheckIndex, SystemCheckState.FixFinished));

               // Check the result of execution, evaluate the state of the machine again, and take appropriate action.
               switch (fixExecutionResult.Status)
               {
                  // The original failing result is kept.
                  case ProblemFixerStatus.AbnormalTermination:
                     break;
                     
                  case ProblemFixerStatus.Fixed:
                  {
                     executionContextInfo.IncrementFixesSucceededCount();

                     FireSystemCheckStateUpdate(this, new SystemCheckStateUpdateEventArgs(
                        executionContextInfo.SystemCheckIndex, SystemCheckState.ReCheckStarted));
                     // The re-check is wrapped in ReCheckStarted and ReCheckFinished events, and
                     // its result replaces the failing one.
                     updatedSystemCheckResult = ExecuteSystemCheckAndFix(executionContextInfo, argumentProvider);
                     FireSystemCheckStateUpdate(this, new SystemCheckStateUpdateEventArgs(
                        executionContextInfo.SystemCheckIndex, SystemCheckState.ReCheckFinished, updatedSystemCheckResult));

                     break;
                  }
                  // A reboot counts as a success and sets the restart flag. No re-check runs, and
                  // the failing result is returned.
                  case ProblemFixerStatus.RebootRequired:
                  {
                     executionContextInfo.IncrementFixesSucceededCount();
                     executionContextInfo.RestartRequired = true;
                     break;
                  }             
               }
            }
         }

         return updatedSystemCheckResult;
      }

      /// <summary>
      /// Passes the engine stop on to the subscriber through FireSystemCheckEngineStop.
      /// </summary>
      protected override void OnEngineStop()
      {
         FireSystemCheckEngineStop();
      }

      #endregion

      #region Subscriber Events

      private void FireSystemCheckStateUpdate(object sender, SystemCheckStateUpdateEventArgs e)
      {
         // Waits on WorkerThreadNotSuspendedEvent before each event, so the worker thread pauses
         // here while that event is not signalled.
         WorkerThreadNotSuspendedEvent.WaitOne();

         ISystemCheckEngineEventsSubscriber subscriber;
         // The subscriber is copied under the lock and called outside it, so a subscriber that
         // reads the count properties is not run while _syncRoot is held.
         lock (_syncRoot)
         {
            subscriber = _engineEventsSubscriber;
         }
         if (subscriber != null)
         {
            // Fire the event (only once).
            if (e.State == SystemCheckState.CheckFinished && e.SystemCheckResult.ResultCode == SystemCheckResultCode.FailedCheck)
            {
               // Failure and soft-error counts change only on CheckFinished, which fires once per
               // check with its final result, so a check fixed on re-check is not counted as
               // failed. These counts are also kept only while a subscriber is set.
               IncrementFailureCount();
            }
            if (e.State == SystemCheckState.CheckFinished && e.SystemCheckResult.ResultCode == SystemCheckResultCode.SoftErrorEncountered)
            {
               IncrementSoftErrorCount();
            }
            subscriber.OnSystemCheckStateUpdate(sender, e);
         }
      }

      /// <summary>
      /// Uses the same wait-then-snapshot order as FireSystemCheckStateUpdate before notifying the
      /// subscriber of the stop.
      /// </summary>
      private void FireSystemCheckEngineStop()
      {
         WorkerThreadNotSuspendedEvent.WaitOne();

         ISystemCheckEngineEventsSubscriber subscriber;
         lock (_syncRoot)
         {
            subscriber = _engineEventsSubscriber;
         }
         if (subscriber != null)
         {
            subscriber.OnSystemCheckEngineStop();
         }
      }

      #endregion

      #region Public Properties

      /// <summary>
      /// Each of the three properties reads its total under the lock. During a run, the totals
      /// cover only the checks finished so far.
      /// </summary>
      public uint FixesAttemptedCount
      {
         get
         {
            uint result;
            lock (_syncRoot)
            {
               result = _fixesAttemptedCount;
            }
            return result;
         }
      }

      public uint FixesSucceededCount
      {
         get
         {
            uint result;
            lock (_syncRoot)
            {
               result = _fixesSucceededCount;
            }
            return result;
         }
      }

      public bool RestartRequired
      {
         get
         {
            bool result;
            lock (_syncRoot)
            {
               result = _restartRequired;
            }
            return result;
         }
      }

      #endregion

      #region Private Fields

      private IArgumentProvider _argumentProvider;
      private ISystemCheckEngineEventsSubscriber _engineEventsSubscriber;

      /// <summary>
      /// Keeps count of the number of times the problem fixer method was run in a given Execute call.
      /// </summary>
      private uint _fixesAttemptedCount = 0;
      
      /// <summary>
      /// Keeps count of the number of times the problem fixer method was run to a satisfactory completion in a given Execute call.
      /// </summary>
      private uint _fixesSucceededCount = 0;

      /// <summary>
      /// Becomes true once any check's fixer reports RebootRequired during the current run.
      /// </summary>
      private bool _restartRequired = false;

      #endregion
   }
}
