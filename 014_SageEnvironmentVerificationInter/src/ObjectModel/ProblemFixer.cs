/*
 * Describes a problem fixer by its type name, its extra arguments, its auto-fix behaviour and its
 * elevation need, in a serializable form whose fields never change.
 */
using System;
using System.Collections.ObjectModel;

namespace Sage.Environment.Verification.ObjectModel
{
    [Serializable]
    public sealed class ProblemFixerInfo : IProblemFixerInfo
    {
        public ProblemFixerInfo(Type problemFixerType, AutoFixBehavior autoFixBehavior, ElevationRequirement elevationRequirement,
            params string[] arguments)
        {
            // Builds an assembly-qualified name: for example, type A.B in assembly Lib gives "A.B,
            // Lib, Version=..., Culture=..., PublicKeyToken=...". ExecutionContextInfo uses this
            // string to tell fixers apart.
            _typeName = problemFixerType.FullName + ", " + problemFixerType.Assembly.FullName;
            _autoFixBehavior = autoFixBehavior;
            _elevationRequirement = elevationRequirement;
            // The array is copied, so later changes to the caller's array do not show through.
            // Calling with no arguments gives an empty collection.
            _arguments = Array.AsReadOnly((string[])arguments.Clone());
        }

        public string TypeName
        {
            get { return _typeName; }
        }

        public ReadOnlyCollection<string> Arguments
        {
            get { return _arguments; }
        }

        public AutoFixBehavior AutoFixBehavior
        {
            get { return _autoFixBehavior; }
        }

        public ElevationRequirement ElevationRequirement
        {
            get { return _elevationRequirement; }
        }

        private readonly string _typeName;
        private readonly ReadOnlyCollection<string> _arguments;
        private readonly AutoFixBehavior _autoFixBehavior;
        private readonly ElevationRequirement _elevationRequirement;
    }
}
