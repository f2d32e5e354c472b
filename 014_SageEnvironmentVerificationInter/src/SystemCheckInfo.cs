using System;
using System.Diagnostics.CodeAnalysis;

using Sage.Environment.Verification.ObjectModel;

namespace Sage.Environment.Verification.Internal
{
	/// <summary>
	/// Encapsulates a system check and provides information about its execution scheduling and state.
	/// </summary>
	internal sealed class SystemCheckInfo
	{
		// This class is not exposed to client code, so its members are not guarded
		// against multi-threaded access.

		#region Construction

		/// <summary>
		/// Initializes a new instance of the SystemCheckInfo class.
		/// </summary>
		public SystemCheckInfo(
			string assemblyPathOrFullName,
			ISystemCheck systemCheck,
			ExecutionTier executionTier
			)
		{
			_assemblyPathOrFullName = assemblyPathOrFullName;
			_systemCheck = systemCheck;
			_executionTier = executionTier;
			// Each instance takes the current value of the static counter and then advances it, so
			// the first instance gets 0, the next 1, and so on. Because the counter is static, the
			// order holds across all instances in the application domain.
			_creationSequence = _nextCreationSequence++;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Constructs an object that describes how to instantiate the system check encapsulated
		/// by the current object.
		/// </summary>
		/// <returns>
		/// The constructed object.
		/// </returns>
		public ActivationInfo ActivationInfo
		{
			get
			{
				// A new ActivationInfo is built on every read, so a caller can change the returned
				// object without affecting this instance or later reads.
				ActivationInfo activationInfo = new ActivationInfo();

				activationInfo.AssemblyPathOrFullName = _assemblyPathOrFullName;
				// The concrete runtime type is recorded, not ISystemCheck, so that activation can
				// create the same class again from the named assembly.
				activationInfo.TypeFullName = _systemCheck.GetType().FullName;

				// Set ActivationInfo.DisableCaching from the system check's execution context
				// condition, if available. Execution context conditions are optional; in their
				// absence, caching is always enabled.

				object[] executionContextConditionAttributes =
					_systemCheck.GetType().GetCustomAttributes(
						typeof(ExecutionContextConditionAttribute), true);

				// Attributes inherited from base classes are included. When more than one is
				// found, only the first one returned is used.
				if (executionContextConditionAttributes.Length > 0)
				{
					ExecutionContextConditionAttribute executionContextConditionAttribute =
						executionContextConditionAttributes[0] as ExecutionContextConditionAttribute;

					activationInfo.DisableCaching =
						executionContextConditionAttribute.DisableCaching;
				}

				return activationInfo;
			}
		}

		/// <summary>
		/// System check executable unit.
		/// </summary>
		/// <value>
		/// The executable unit.
		/// </value>
		public ISystemCheck SystemCheck
		{
			get { return _systemCheck; }
		}

		/// <summary>
		/// Execution tier to which the system check is assigned.
		/// </summary>
		/// <value>
		/// The execution tier.
		/// </value>
		public ExecutionTier ExecutionTier
		{
			get { return _executionTier; }
		}

		/// <summary>
		/// Unique number that identifies the order in which the current object was created,
		/// relative to other instances of SystemCheckInfo.
		/// </summary>
		public uint CreationSequence
		{
			get { return _creationSequence; }
		}

		/// <summary>
		/// Order in which the system check is to be executed within its execution tier.
		/// </summary>
		/// <value>
		/// The execution order.
		/// </value>
		public uint OrderIndex
		{
			get { return _orderIndex; }
			// OrderIndex is assigned from outside and is independent of CreationSequence; nothing
			// here keeps it unique within a tier.
			set { _orderIndex = value; }
		}

		/// <summary>
		/// Resets the check's state to None.
		/// </summary>
		public void ResetState()
		{
			// Result and both flags are cleared together with the state, so a rerun does not
			// report a stale result or restart request from an earlier run.
			_systemCheckState = SystemCheckState.None;
			_systemCheckResult = null;
			_fixesAttempted = false;
			_restartRequired = false;
		}

		/// <summary>
		/// Updates a check's state-related information based on the specified event data.
		/// </summary>
		public void UpdateState(SystemCheckStateUpdateEventArgs args)
		{
			// All four values are overwritten from the event data, including the result, whatever
			// it holds.
			_systemCheckState = args.State;
			_systemCheckResult = args.SystemCheckResult;
			// The event carries a count, and any nonzero count means fixes were attempted. For
			// example, 3 gives true and 0 gives false.
			_fixesAttempted = (args.FixesAttempted != 0);
			_restartRequired = args.RestartRequired;
		}

		/// <summary>
		/// System check state.
		/// </summary>
		/// <value>
		/// The system check state.
		/// </value>
		public SystemCheckState State
		{
			get { return _systemCheckState; }
		}

		/// <summary>
		/// The execution result of the system check.
		/// </summary>
		/// <value>
		/// The execution result. This value is null if the check has not been executed.
		/// </value>
		public ISystemCheckResult SystemCheckResult
		{
			get { return _systemCheckResult; }
		}

		/// <summary>
		/// Indicates whether an attempt was made to fix the failures found by this check.
		/// </summary>
		public bool FixesAttempted
		{
			get { return _fixesAttempted; }
		}

		/// <summary>
		/// Indicates whether a fix made by this check requires a restart of the operating system
		/// to take effect.
		/// </summary>
		public bool RestartRequired
		{
			get { return _restartRequired; }
		}

		#endregion

		/// <summary>
		/// Path or fully qualified name of the assembly containing the system check.
		/// </summary>
		private string _assemblyPathOrFullName;
		/// <summary>
		/// System check executable unit.
		/// </summary>
		private ISystemCheck _systemCheck;
		/// <summary>
		/// Execution tier to which the system check unit is assigned.
		/// </summary>
		private ExecutionTier _executionTier;
		/// <summary>
		/// Order in which the current object was created relative to other instances.
		/// </summary>
		private uint _creationSequence;
		/// <summary>
		/// System check state
		/// </summary>
		private SystemCheckState _systemCheckState;
		/// <summary>
		/// The execution result, which is null until the system check has been executed.
		/// </summary>
		private ISystemCheckResult _systemCheckResult;
		/// <summary>
		/// Indicates whether an attempt was made to fix the failures found by this check.
		/// </summary>
		private bool _fixesAttempted;
		/// <summary>
		/// Indicates whether a fix made by this check requires a restart of the operating system
		/// to take effect.
		/// </summary>
		private bool _restartRequired;
		/// <summary>
		/// The execution index of the system check within the execution tier.
		/// </summary>
		private uint _orderIndex;
		/// <summary>
		/// This variable is used to provide instances of SystemCheckInfo with a mechanism for
		/// determining relative creation sequence order.
		/// </summary>
		private static uint _nextCreationSequence = 0;
	}
}
