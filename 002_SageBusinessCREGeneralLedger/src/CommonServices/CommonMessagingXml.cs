namespace Sage.Business.CRE.GeneralLedger.CommonServices
{ 
    /// <summary>
    /// Provides a string to DiffGram schema and MessageResponse Xml definition.  Allows
    /// for string manipulation of the DiffGram with a common interface and also for simple
    /// decomposition of DiffGram into CommonServiceStatus and CommonServiceMessage lists.
    /// </summary>     
    /// <remarks>
	/// The XML takes the following format:<br/><br/>
	/// 
	/// MessageResponse<br/>
	///		Recap - Assembly qualified path for the recap runtime element<br/>
	///		Status - Status returned from a services call - "succeeded", "warned; "failed"<br/>
	///		Errors - 0-N error messages returned from the prefix, GL type and customer service calls.<br/>
	///			Error - one error message<br/>
	///				Code - the service level error code (custom of generic Opera code)<br/>
	///				Value - the error message<br/>
	///		Warnings - zero or more warnings returned from the prefix, GL type and customer service calls.<br/>
	///			Warning - one warning message<br/>
	///				Code - the service level warning code (custom or generic Opera code)<br/>
	///				Value - the warning message<br/>
	/// </remarks>
    public sealed class CommonMessagingXml
    {
        /// <summary>
        /// The private constructor leaves only the static element names in use.
        /// </summary>
        private CommonMessagingXml() { }

        /// <value>Message</value>
        public static string Message
        {
            get { return "Message"; }
        }
        /// <value>Recap</value>
        public static string Recap
        {
            get { return "Recap"; }    
        }
        /// <value>Name</value>
        public static string Name
        {
            get { return "Name"; }    
        }
        /// <value>Description</value>
        public static string Description
        {
            get { return "Description"; }
        }
        /// <value>MessageResponse</value>
        public static string MessageResponse
        {
            get { return "MessageResponse"; }
        }
        /// <value>Status</value>
        public static string Status
        {
            get { return "Status"; }
        }
        /// <value>succeeded</value>
        public static string Succeeded
        {
            // Status values are lowercase, unlike the capitalised element names.
            get { return "succeeded"; }
        }
        /// <value>failed</value>
        public static string Failed
        {
            get { return "failed"; }
        }
        /// <value>Errors</value>
        public static string Errors
        {
            get { return "Errors"; }
        }
        /// <value>Error</value>
        public static string Error
        {
            get { return "Error"; }
        }
        /// <value>Code</value>
        public static string Code
        {
            get { return "Code"; }
        }
        /// <value>Warnings</value>
        public static string Warnings
        {
            get { return "Warnings"; }
        }
        /// <value>Warning</value>
        public static string Warning
        {
            get { return "Warning"; }
        }
        /// <value>Value</value>
        public static string Value
        {
            get { return "Value"; }
        }
        /// <summary>
        /// Element name for a message level, matching CommonServiceMessage.level. It is not listed
        /// in the format described above.
        /// </summary>
        public static string Level
        {
            get { return "Level"; }
        }
    }
}
