/*
 * Holds the constants the general ledger add-in shares: keys for its entity parameters hashtable
 * in session state, posting method values, and transaction type and security identifiers.
 */
namespace Sage.STO.TransactionServiceGLAddin
{
	/// <summary>
	/// Constants for the general ledger transaction service add-in.
	/// </summary>
	public sealed class GltConstants
	{
		public sealed class TransactionServiceTypes
		{
			public const string GltTransactions = "GLT";
			private TransactionServiceTypes(){}
		}


		public sealed class Security
		{
			public const long MiscTransactions = 1;
			private Security(){}
		}


		public const string FileAbbr = "GLT";

		/// <summary>
		/// Setup reads these keys; a missing or non-bool InterfaceActive entry leaves it true,
		/// while the other two entries are cast directly.
		/// </summary>
		public const string ParamInterfaceActive = "InterfaceActive";
		public const string ParamCreateEntries = "CreateEntries";
		public const string ParamPostingMethod = "PostingMethod";
		public const string PostingMethodManual = "Manual";
		public const string PostingMethodAutomatic = "Automatic";
		private GltConstants(){}
	}
}
