using System;
using System.Runtime.Serialization;
using Sage.Business.CRE;
using Sage.Business.CRE.MoveService;

namespace Sage.CRE.PJMoveJobsBusiness
{
	/// <summary>
	/// Specific exception for errors occurring during the preprocessing step for MoveJobs
	/// </summary>
	[Serializable]
	public class MoveJobsPreprocessingException : Exception
	{
		public MoveJobsPreprocessingException()
			: base()
		{ 
		}

		public MoveJobsPreprocessingException(string message)
			: base(message)
		{
		}

        public MoveJobsPreprocessingException(string message, Exception innerException)
            : base(message, innerException)
        { 
        
        }

		/// <summary>
		/// This constructor is required for a [Serializable] exception to be deserialized. The base
		/// restores the message and Data, including the keys added above.
		/// </summary>
		protected MoveJobsPreprocessingException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{ }
	}

	/// <summary>
	/// Specific exception for errors related to incompatibilities in Custom Fields between archives during the preprocessing step for MoveJobs
	/// </summary>
	[Serializable]
	public class MoveJobsCustomFieldsException : Exception
	{
		public MoveJobsCustomFieldsException()
			: base()
		{ 
		}

		public MoveJobsCustomFieldsException(string message)
			: base(message)
		{
		}

        public MoveJobsCustomFieldsException(string message, Exception innerException)
            : base(message, innerException)
        { 
        
        }

		/// <summary>
		/// This is the deserialization constructor required by [Serializable].
		/// </summary>
		protected MoveJobsCustomFieldsException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{ }
	}

	/// <summary>
    /// Specific exception for errors related to incompatibilities in Custom Logs between archives during the preprocessing step for MoveJobs
	/// </summary>
	[Serializable]
	public class MoveJobsCustomLogsException : Exception
	{
		public MoveJobsCustomLogsException()
			: base()
		{ }

		public MoveJobsCustomLogsException(string message)
			: base(message)
		{ }

        public MoveJobsCustomLogsException(string message, Exception innerException)
            : base(message, innerException)
        { 
        
        }

		/// <summary>
		/// This is the deserialization constructor required by [Serializable].
		/// </summary>
		protected MoveJobsCustomLogsException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
	}

	/// <summary>
    /// Specific exception for errors related accessibility archives (.PJF files) during the preprocessing step for MoveJobs. 
	/// The text for errors differs depending on whether at least one of the archives is the current one.
    /// The ErrorMessage and ErrorTitle will given by the passed in error object's GetError and GetErrorTitle.
    /// Additional formatting built into the Data property of Exception using the key "PreProcessingPageAddition" to indicate which additional 
    /// text should be given to match with whether or not Cancel will complete a task.
	/// </summary>
	[Serializable]
	public class MoveJobsPJFilesAccessibilityException : Exception
	{
		public MoveJobsPJFilesAccessibilityException()
            : base()
		{
		}

        /// <summary>
        /// Takes the message from the opener's GetError and stores its GetErrorTitle under the
        /// "ErrorTitle" key of Data. Each Data key is added once per instance, because Data.Add
        /// throws on a duplicate key.
        /// </summary>
        public MoveJobsPJFilesAccessibilityException(PervasiveFileOpener pjFileOpener)
            : base(pjFileOpener.GetError)
        {
            StringRetriever stringRetriever = new StringRetriever();
            this.Data.Add("ErrorTitle", pjFileOpener.GetErrorTitle);

            // This is the default fragment. It stays in place for every status except MapiError
            // and NoCbtronFile, including UnexpectedError.
            string preProcessingPageAddition = stringRetriever.GetString(
                StringRetriever.ResourceName.Preprocessing_ERROR_FRAGMENT_ClickCancel_CompleteTask);

            switch (pjFileOpener.GetStatus)
            {
                // Uses the "move later" wording instead of the "complete task" wording.
                case PervasiveFileOpenerStatus.MapiError:
                    preProcessingPageAddition = stringRetriever.GetString(
                        StringRetriever.ResourceName.Preprocessing_ERROR_FRAGMENT_ClickCancel_MoveLater);
                    break;
                // Uses the plain "click cancel" fragment with no follow-up task text.
                case PervasiveFileOpenerStatus.NoCbtronFile:
                    preProcessingPageAddition = stringRetriever.GetString(
                        StringRetriever.ResourceName.Preprocessing_ERROR_FRAGMENT_ClickCancel);
                    break;
                // Keeps the default fragment and also adds an "UnhandledError" marker key, so
                // readers of Data can tell this status apart from the others.
                case PervasiveFileOpenerStatus.UnexpectedError:
                    this.Data.Add("UnhandledError", "UnhandledError");
                    break;
            }

            // This is added after the switch so the stored fragment reflects any status-specific
            // override.
            this.Data.Add("PreProcessingPageAddition", preProcessingPageAddition);
        }

		public MoveJobsPJFilesAccessibilityException(string message)
            : base(message)
		{
		}

        public MoveJobsPJFilesAccessibilityException(string message, Exception innerException)
            : base(message, innerException)
        { 
        
        }

		/// <summary>
		/// This is the deserialization constructor. The Data keys survive through the base class.
		/// </summary>
		protected MoveJobsPJFilesAccessibilityException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {}
	}
}
