/*
 * Collects the string names used in GL messages: message ids, element names and attribute names.
 * They are exposed as static properties and there is no instance state. Each property returns
 * exactly its own name, so renaming a property leaves the XML unchanged, but editing a literal
 * changes the message format every sender and receiver relies on.
 */
namespace Sage.Business.CRE.GeneralLedger.GLCommonServices
{
    /// <summary>
    /// Message ids, element and attribute names of the GL messages. Post carries ReserveResources,
    /// Process (Batch, TransactionList, Transaction and one element per entry, named by its
    /// transaction type) or ReleaseResources; ValidateAccounts carries Account elements;
    /// ValidateAccountingDate carries Date and Prefix.
    /// </summary>
    public sealed class GlMessagingXml
    {
        /// <summary>
        /// The private constructor, together with sealed, means the class can only be used through
        /// its static members.
        /// </summary>
        private GlMessagingXml() { }

        /// <summary>
        /// This is the message id under which ReserveResources, Process and ReleaseResources are
        /// carried.
        /// </summary>
        public static string Post { get { return "Post"; } }
        public static string ReserveResources { get { return "ReserveResources"; } }
        public static string InterfaceActive { get { return "InterfaceActive"; } }
        public static string CreateEntries { get { return "CreateEntries"; } }
        public static string PostingMethod { get { return "PostingMethod"; } }
        /// <summary>
        /// Process holds a Batch, then a TransactionList of Transaction elements, and then one
        /// element per entry, named by the entry's transaction type.
        /// </summary>
        public static string Process { get { return "Process"; } }
        public static string ReleaseResources { get { return "ReleaseResources"; } }
        public static string Batch { get { return "Batch"; } }
        public static string BatchId { get { return "BatchId"; } }
        public static string ApplicationOfOrigin { get { return "ApplicationOfOrigin"; } }
        public static string BatchSource { get { return "BatchSource"; } }
        public static string TransactionList { get { return "TransactionList"; } }
        public static string Transaction { get { return "Transaction"; } }
        public static string AccountingDate { get { return "AccountingDate"; } }
        public static string Journal { get { return "Journal"; } }
        public static string Amount { get { return "Amount"; } }
        public static string AccountingMethod { get { return "AccountingMethod"; } }
        public static string Account { get { return "Account"; } }
        public static string Summary { get { return "Summary"; } }
        public static string Reference1 { get { return "Reference1"; } }
        public static string Reference2 { get { return "Reference2"; } }
        /// <summary>
        /// The ValidateAccounts message carries Account elements.
        /// </summary>
        public static string ValidateAccounts { get { return "ValidateAccounts"; } }
        /// <summary>
        /// The ValidateAccountingDate message carries the Date and Prefix elements.
        /// </summary>
        public static string ValidateAccountingDate { get { return "ValidateAccountingDate"; } }
        public static string Date { get { return "Date"; } }
        public static string Prefix { get { return "Prefix"; } }
    }
}
