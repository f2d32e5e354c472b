/*
 * Mirrors engine progress into the SystemCheckInfo entries given at construction. It also counts
 * how many checks have finished, which is read through CompletedCount.
 */
using System;
using System.Collections.ObjectModel;

namespace Sage.Environment.Verification.Internal
{
   internal sealed class SilentModeEngineEventsSubscriber : ISystemCheckEngineEventsSubscriber
   {
      public SilentModeEngineEventsSubscriber(ReadOnlyCollection<SystemCheckInfo> systemCheckInfo)
      {
         _systemCheckInfo = systemCheckInfo;
      }

      #region ISystemCheckEngineEventsSubscriber Members
      
      public void OnSystemCheckStateUpdate(object sender, SystemCheckStateUpdateEventArgs args)
      {
			// args.Index is used as a position in the collection given at construction, so that
			// collection must be in the same order as the list the engine runs.
			SystemCheckInfo systemCheckInfo = _systemCheckInfo[Convert.ToInt32(args.Index)];
         systemCheckInfo.UpdateState(args);

         // Only CheckFinished counts. ReCheckFinished and the fix states do not, so each check
         // adds one, however many fixes and re-checks it goes through.
         if (args.State == SystemCheckState.CheckFinished)
         {
            _completed++;
         }
      }

      public void OnSystemCheckEngineStop()
      {
      }

      #endregion

      public int CompletedCount
      {
         get
         {
            return _completed;
         }
      }

      public ReadOnlyCollection<SystemCheckInfo> SystemCheckInfo
      {
         get
         {
            return _systemCheckInfo;
         }
      }

      private ReadOnlyCollection<SystemCheckInfo> _systemCheckInfo;
      private int _completed = 0;
   }
}
