using System;
using System.Runtime.Serialization;

namespace Sage.Environment.Verification.ObjectModel
{
    /// <summary>
    /// Thrown when a check or fixer asks for an argument that no one gives.
    /// </summary>
    [Serializable]
    public sealed class ArgumentNotProvidedException : Exception
    {
        public ArgumentNotProvidedException(string message) : base(message)
        {
        }

        private ArgumentNotProvidedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
