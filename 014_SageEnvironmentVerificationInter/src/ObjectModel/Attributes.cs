using System;

namespace Sage.Environment.Verification.ObjectModel
{
    /// <summary>
    /// Marks an assembly as holding system checks and names the factory that creates them.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class SystemCheckAssemblyAttribute : Attribute
    {
        public SystemCheckAssemblyAttribute(Type systemCheckFactoryType, ExecutionTier executionTier)
        {
            _systemCheckFactoryType = systemCheckFactoryType;
            _executionTier = executionTier;
        }

        public Type SystemCheckFactoryType
        {
            get { return _systemCheckFactoryType; }
        }

        public ExecutionTier ExecutionTier
        {
            get { return _executionTier; }
        }

        private readonly Type _systemCheckFactoryType;
        private readonly ExecutionTier _executionTier;
    }

    /// <summary>
    /// Names the execution contexts in which a check runs.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ExecutionContextConditionAttribute : Attribute
    {
        public ExecutionContextConditionAttribute(ExecutionContext executionContext)
        {
            _executionContext = executionContext;
        }

        public ExecutionContext ExecutionContext
        {
            get { return _executionContext; }
        }

        /// <summary>
        /// True when the check's success must not be cached between scans.
        /// </summary>
        public bool DisableCaching
        {
            get { return _disableCaching; }
            set { _disableCaching = value; }
        }

        private readonly ExecutionContext _executionContext;
        private bool _disableCaching;
    }
}
