using System;
using System.Runtime.Serialization;

namespace Sage.Environment.Verification.Internal
{
	/// <summary>
	/// Thrown when the user cancels a 'silent' scan operation (i.e. the thread running
	/// the scan receives an external signal to stop).
	/// </summary>
	/// <remarks>
	/// Should never propagate beyond SilentMode.
	/// </remarks>
	internal sealed class ScanOperationCancelledException : Exception
	{
		public ScanOperationCancelledException() : base()
		{
		}

		public ScanOperationCancelledException(string message) : base(message)
		{
		}

		public ScanOperationCancelledException(string message, Exception innerException) : base(message, innerException)
		{
		}

		/// <summary>
		/// The type adds no fields, so the base class restores everything when the exception is
		/// deserialized.
		/// </summary>
		public ScanOperationCancelledException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
