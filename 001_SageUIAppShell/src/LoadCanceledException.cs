using System;

namespace Sage.UI.AppShell
{
	/// <summary>
	/// Thrown when loading is canceled.
	/// </summary>
	public class LoadCanceledException : System.ApplicationException
	{
		/// <summary>
		/// Derives from ApplicationException, so handlers catching that base type also catch
		/// cancellation.
		/// </summary>
		public LoadCanceledException()
		{}

		public LoadCanceledException(string errMsg):base(errMsg)
		{}

		public LoadCanceledException(string errMsg, System.Exception inner):base(errMsg, inner)
		{}
	}
}
