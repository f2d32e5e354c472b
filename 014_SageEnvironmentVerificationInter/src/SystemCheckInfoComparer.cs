/*
 * Orders SystemCheckInfo entries by execution tier, then by creation sequence, and reverses the
 * whole result for a descending sort.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Sage.Environment.Verification.Internal
{
   internal sealed class SystemCheckInfoComparer : IComparer<SystemCheckInfo>
   {
      /// <summary>
      /// Only Descending flips the order. Ascending, None and any other value keep the default
      /// modifier of 1.
      /// </summary>
      public SystemCheckInfoComparer(SortOrder sortOrder)
      {
         if (sortOrder == SortOrder.Descending)
         {
            _sortOrderModifier = -1;
         }
         else if (sortOrder == SortOrder.Ascending)
         {
            _sortOrderModifier = 1;
         }
      }

      public int Compare(SystemCheckInfo leftHandSide, SystemCheckInfo rightHandSide)
      {
         // Each tier is compared by the underlying integer of its enum value, found by parsing its
         // name back into ExecutionTier.
         int result = ((int)Enum.Parse(typeof(ExecutionTier), leftHandSide.ExecutionTier.ToString())).CompareTo(
            (int)Enum.Parse(typeof(ExecutionTier), rightHandSide.ExecutionTier.ToString()));

         if (result == 0)
         {
            // Entries in the same tier keep their creation order.
            result = Convert.ToInt32(leftHandSide.CreationSequence).CompareTo(Convert.ToInt32(rightHandSide.CreationSequence));
         }

         // For example, tier 1 against tier 2 gives -1 ascending and 1 descending.
         result *= _sortOrderModifier;

         return result;
      }

      private int _sortOrderModifier = 1;
   }
}
