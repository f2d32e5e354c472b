using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace Sage.CRE.PJMoveJobsBusiness.Properties
{
    /// <summary>
    /// Strongly typed access to the localized strings of the move jobs task.
    /// </summary>
    [DebuggerNonUserCode]
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    internal class Resource
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal Resource()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    ResourceManager temp = new ResourceManager("Sage.CRE.PJMoveJobsBusiness.Properties.Resource", typeof(Resource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string PJMoveJobs_ControlFileInfoPage_DESCRIPTION_NO_TS_CTL
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_ControlFileInfoPage_DESCRIPTION_NO_TS_CTL", resourceCulture);
            }
        }

        internal static string PJMoveJobs_ControlFileInfoPage_DESCRIPTION_TS_CTL_In_Archive
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_ControlFileInfoPage_DESCRIPTION_TS_CTL_In_Archive", resourceCulture);
            }
        }

        internal static string PJMoveJobs_ControlFileInfoPage_DESCRIPTION_TS_CTL_In_Current
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_ControlFileInfoPage_DESCRIPTION_TS_CTL_In_Current", resourceCulture);
            }
        }

        internal static string PJMoveJobs_ControlFileInfoPage_WARNING_ABWillBeReplaced
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_ControlFileInfoPage_WARNING_ABWillBeReplaced", resourceCulture);
            }
        }

        internal static string PJMoveJobs_ControlFileInfoPage_WARNING_ABWillBeReplaced_MessageTitle
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_ControlFileInfoPage_WARNING_ABWillBeReplaced_MessageTitle", resourceCulture);
            }
        }

        internal static string PJMoveJobs_General_CannotMoveDeletedJob
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_General_CannotMoveDeletedJob", resourceCulture);
            }
        }

        internal static string PJMoveJobs_General_TaskName
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_General_TaskName", resourceCulture);
            }
        }

        internal static string PJMoveJobs_JobSelectionPage_DESCRIPTION
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_JobSelectionPage_DESCRIPTION", resourceCulture);
            }
        }

        internal static string PJMoveJobs_JobSelectionPage_ERROR_MessageBoxTitle
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_JobSelectionPage_ERROR_MessageBoxTitle", resourceCulture);
            }
        }

        internal static string PJMoveJobs_JobSelectionPage_ERROR_NoJobsInDataSet
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_JobSelectionPage_ERROR_NoJobsInDataSet", resourceCulture);
            }
        }

        internal static string PJMoveJobs_JobSelectionPage_ERROR_NoJobsSelected
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_JobSelectionPage_ERROR_NoJobsSelected", resourceCulture);
            }
        }

        internal static string PJMoveJobs_JobSelectionPage_WAIT_PROGRESS_TEXT
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_JobSelectionPage_WAIT_PROGRESS_TEXT", resourceCulture);
            }
        }

        internal static string PJMoveJobs_JobTable_HEADER_COMPLETIONDATE
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_JobTable_HEADER_COMPLETIONDATE", resourceCulture);
            }
        }

        internal static string PJMoveJobs_JobTable_HEADER_DESCRIPTION
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_JobTable_HEADER_DESCRIPTION", resourceCulture);
            }
        }

        internal static string PJMoveJobs_JobTable_HEADER_JOBNUMBER
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_JobTable_HEADER_JOBNUMBER", resourceCulture);
            }
        }

        internal static string PJMoveJobs_JobTable_HEADER_MOVE
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_JobTable_HEADER_MOVE", resourceCulture);
            }
        }

        internal static string PJMoveJobs_JobTable_HEADER_STARTDATE
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_JobTable_HEADER_STARTDATE", resourceCulture);
            }
        }

        internal static string PJMoveJobs_JobTable_HEADER_STATUS
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_JobTable_HEADER_STATUS", resourceCulture);
            }
        }

        internal static string PJMoveJobs_JobTable_HEADER_TYPE
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_JobTable_HEADER_TYPE", resourceCulture);
            }
        }

        internal static string PJMoveJobs_JobTable_STATUS_CLOSED
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_JobTable_STATUS_CLOSED", resourceCulture);
            }
        }

        internal static string PJMoveJobs_JobTable_STATUS_INPROGRESS
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_JobTable_STATUS_INPROGRESS", resourceCulture);
            }
        }

        internal static string PJMoveJobs_JobTable_STATUS_UNSTARTED
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_JobTable_STATUS_UNSTARTED", resourceCulture);
            }
        }

        internal static string PJMoveJobs_Journal_POST_MOVE_INSTRUCTION_MESSAGE
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_Journal_POST_MOVE_INSTRUCTION_MESSAGE", resourceCulture);
            }
        }

        internal static string PJMoveJobs_MovePage_ERROR_JobValidation_LogMessage
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_MovePage_ERROR_JobValidation_LogMessage", resourceCulture);
            }
        }

        internal static string PJMoveJobs_PreprocessingPage_DESCRIPTION
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_PreprocessingPage_DESCRIPTION", resourceCulture);
            }
        }

        internal static string PJMoveJobs_PreprocessingPage_ERROR_CustomFields
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_PreprocessingPage_ERROR_CustomFields", resourceCulture);
            }
        }

        internal static string PJMoveJobs_PreprocessingPage_ERROR_CustomFields_MessageBoxTitle
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_PreprocessingPage_ERROR_CustomFields_MessageBoxTitle", resourceCulture);
            }
        }

        internal static string PJMoveJobs_PreprocessingPage_ERROR_CustomLogs
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_PreprocessingPage_ERROR_CustomLogs", resourceCulture);
            }
        }

        internal static string PJMoveJobs_PreprocessingPage_ERROR_CustomLogs_MessageBoxTitle
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_PreprocessingPage_ERROR_CustomLogs_MessageBoxTitle", resourceCulture);
            }
        }

        internal static string PJMoveJobs_PreprocessingPage_ERROR_FRAGMENT_ClickCancel
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_PreprocessingPage_ERROR_FRAGMENT_ClickCancel", resourceCulture);
            }
        }

        internal static string PJMoveJobs_PreprocessingPage_ERROR_FRAGMENT_ClickCancel_CompleteTask
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_PreprocessingPage_ERROR_FRAGMENT_ClickCancel_CompleteTask", resourceCulture);
            }
        }

        internal static string PJMoveJobs_PreprocessingPage_ERROR_FRAGMENT_ClickCancel_MoveLater
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_PreprocessingPage_ERROR_FRAGMENT_ClickCancel_MoveLater", resourceCulture);
            }
        }

        internal static string PJMoveJobs_PreprocessingPage_ERROR_Generic
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_PreprocessingPage_ERROR_Generic", resourceCulture);
            }
        }

        internal static string PJMoveJobs_PreprocessingPage_ERROR_GenericMessageTitle
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_PreprocessingPage_ERROR_GenericMessageTitle", resourceCulture);
            }
        }

        internal static string PJMoveJobs_PreprocessingPage_ERROR_LogMessage
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_PreprocessingPage_ERROR_LogMessage", resourceCulture);
            }
        }

        internal static string PJMoveJobs_PreprocessingPage_WAIT_PROGRESS_TEXT_LINE1
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_PreprocessingPage_WAIT_PROGRESS_TEXT_LINE1", resourceCulture);
            }
        }

        internal static string PJMoveJobs_PreprocessingPage_WAIT_PROGRESS_TEXT_LINE2
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_PreprocessingPage_WAIT_PROGRESS_TEXT_LINE2", resourceCulture);
            }
        }

        internal static string PJMoveJobs_PreprocessingPage_WAIT_PROGRESS_TEXT_LINE3
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_PreprocessingPage_WAIT_PROGRESS_TEXT_LINE3", resourceCulture);
            }
        }

        internal static string PJMoveJobs_ReviewPage_POST_MOVE_INSTRUCTION_MESSAGE
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_ReviewPage_POST_MOVE_INSTRUCTION_MESSAGE", resourceCulture);
            }
        }

        internal static string PJMoveJobs_ReviewPage_POST_MOVE_INSTRUCTION_TITLE
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_ReviewPage_POST_MOVE_INSTRUCTION_TITLE", resourceCulture);
            }
        }

        internal static string PJMoveJobs_SelectDestinationPage__ERROR_DestinationFolderException_MessageBoxTitle
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_SelectDestinationPage__ERROR_DestinationFolderException_MessageBoxTitle", resourceCulture);
            }
        }

        internal static string PJMoveJobs_SelectDestinationPage_DESCRIPTION
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_SelectDestinationPage_DESCRIPTION", resourceCulture);
            }
        }

        internal static string PJMoveJobs_SelectDestinationPage_ERROR_AccessToPathDenied
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_SelectDestinationPage_ERROR_AccessToPathDenied", resourceCulture);
            }
        }

        internal static string PJMoveJobs_SelectDestinationPage_ERROR_AccessToPathDenied_MessageBoxTitle
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_SelectDestinationPage_ERROR_AccessToPathDenied_MessageBoxTitle", resourceCulture);
            }
        }

        internal static string PJMoveJobs_SelectDestinationPage_Error_AlternateFilePaths
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_SelectDestinationPage_Error_AlternateFilePaths", resourceCulture);
            }
        }

        internal static string PJMoveJobs_SelectDestinationPage_Error_AlternateFilePaths_MsgBoxTitle
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_SelectDestinationPage_Error_AlternateFilePaths_MsgBoxTitle", resourceCulture);
            }
        }

        internal static string PJMoveJobs_SelectDestinationPage_ERROR_CannotCreateFolder
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_SelectDestinationPage_ERROR_CannotCreateFolder", resourceCulture);
            }
        }

        internal static string PJMoveJobs_SelectDestinationPage_ERROR_CannotCreateFolder_MessageBoxTitle
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_SelectDestinationPage_ERROR_CannotCreateFolder_MessageBoxTitle", resourceCulture);
            }
        }

        internal static string PJMoveJobs_SelectDestinationPage_ERROR_DataAccessibility_MessageBoxTitle
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_SelectDestinationPage_ERROR_DataAccessibility_MessageBoxTitle", resourceCulture);
            }
        }

        internal static string PJMoveJobs_SelectDestinationPage_ERROR_DestinationFolderException
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_SelectDestinationPage_ERROR_DestinationFolderException", resourceCulture);
            }
        }

        internal static string PJMoveJobs_SelectDestinationPage_ERROR_DestinationMustBeDifferentFromSource
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_SelectDestinationPage_ERROR_DestinationMustBeDifferentFromSource", resourceCulture);
            }
        }

        internal static string PJMoveJobs_SelectDestinationPage_ERROR_DestinationMustBeDifferentFromSource_MessageBoxTitle
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_SelectDestinationPage_ERROR_DestinationMustBeDifferentFromSource_MessageBoxTitle", resourceCulture);
            }
        }

        internal static string PJMoveJobs_SelectDestinationPage_ERROR_DestinationMustBeNamedFolder
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_SelectDestinationPage_ERROR_DestinationMustBeNamedFolder", resourceCulture);
            }
        }

        internal static string PJMoveJobs_SelectDestinationPage_ERROR_DestinationMustBeNamedFolder_MessageBoxTitle
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_SelectDestinationPage_ERROR_DestinationMustBeNamedFolder_MessageBoxTitle", resourceCulture);
            }
        }

        internal static string PJMoveJobs_SelectDestinationPage_ERROR_FolderNameDoesNotExist
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_SelectDestinationPage_ERROR_FolderNameDoesNotExist", resourceCulture);
            }
        }

        internal static string PJMoveJobs_SelectDestinationPage_ERROR_FolderNameDoesNotExist_MessageBoxTitle
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_SelectDestinationPage_ERROR_FolderNameDoesNotExist_MessageBoxTitle", resourceCulture);
            }
        }

        internal static string PJMoveJobs_SelectDestinationPage_ERROR_FRAGMENT_ACurrent
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_SelectDestinationPage_ERROR_FRAGMENT_ACurrent", resourceCulture);
            }
        }

        internal static string PJMoveJobs_SelectDestinationPage_ERROR_FRAGMENT_AnArchive
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_SelectDestinationPage_ERROR_FRAGMENT_AnArchive", resourceCulture);
            }
        }

        internal static string PJMoveJobs_SelectDestinationPage_ERROR_FRAGMENT_Archive
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_SelectDestinationPage_ERROR_FRAGMENT_Archive", resourceCulture);
            }
        }

        internal static string PJMoveJobs_SelectDestinationPage_ERROR_FRAGMENT_Current
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_SelectDestinationPage_ERROR_FRAGMENT_Current", resourceCulture);
            }
        }

        internal static string PJMoveJobs_SelectDestinationPage_ERROR_FRAGMENT_DestFolder
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_SelectDestinationPage_ERROR_FRAGMENT_DestFolder", resourceCulture);
            }
        }

        internal static string PJMoveJobs_SelectDestinationPage_ERROR_FRAGMENT_Destination
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_SelectDestinationPage_ERROR_FRAGMENT_Destination", resourceCulture);
            }
        }

        internal static string PJMoveJobs_SelectDestinationPage_ERROR_FRAGMENT_From
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_SelectDestinationPage_ERROR_FRAGMENT_From", resourceCulture);
            }
        }

        internal static string PJMoveJobs_SelectDestinationPage_ERROR_FRAGMENT_JobAndContactSections
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_SelectDestinationPage_ERROR_FRAGMENT_JobAndContactSections", resourceCulture);
            }
        }

        internal static string PJMoveJobs_SelectDestinationPage_ERROR_FRAGMENT_JobSections
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_SelectDestinationPage_ERROR_FRAGMENT_JobSections", resourceCulture);
            }
        }

        internal static string PJMoveJobs_SelectDestinationPage_ERROR_FRAGMENT_Source
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_SelectDestinationPage_ERROR_FRAGMENT_Source", resourceCulture);
            }
        }

        internal static string PJMoveJobs_SelectDestinationPage_ERROR_FRAGMENT_SourceAndDestFolders
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_SelectDestinationPage_ERROR_FRAGMENT_SourceAndDestFolders", resourceCulture);
            }
        }

        internal static string PJMoveJobs_SelectDestinationPage_ERROR_FRAGMENT_SourceFolder
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_SelectDestinationPage_ERROR_FRAGMENT_SourceFolder", resourceCulture);
            }
        }

        internal static string PJMoveJobs_SelectDestinationPage_ERROR_FRAGMENT_To
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_SelectDestinationPage_ERROR_FRAGMENT_To", resourceCulture);
            }
        }

        internal static string PJMoveJobs_SelectDestinationPage_ERROR_IncompatibleCustomFields
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_SelectDestinationPage_ERROR_IncompatibleCustomFields", resourceCulture);
            }
        }

        internal static string PJMoveJobs_SelectDestinationPage_ERROR_IncompatibleCustomFields_MessageBoxTitle
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_SelectDestinationPage_ERROR_IncompatibleCustomFields_MessageBoxTitle", resourceCulture);
            }
        }

        internal static string PJMoveJobs_SelectDestinationPage_ERROR_IncompatibleCustomLogs
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_SelectDestinationPage_ERROR_IncompatibleCustomLogs", resourceCulture);
            }
        }

        internal static string PJMoveJobs_SelectDestinationPage_ERROR_IncompatibleCustomLogs_MessageBoxTitle
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_SelectDestinationPage_ERROR_IncompatibleCustomLogs_MessageBoxTitle", resourceCulture);
            }
        }

        internal static string PJMoveJobs_SelectDestinationPage_ERROR_InvalidFolderName
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_SelectDestinationPage_ERROR_InvalidFolderName", resourceCulture);
            }
        }

        internal static string PJMoveJobs_SelectDestinationPage_ERROR_InvalidFolderName_MessageBoxTitle
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_SelectDestinationPage_ERROR_InvalidFolderName_MessageBoxTitle", resourceCulture);
            }
        }

        internal static string PJMoveJobs_SelectDestinationPage_ERROR_LocationsSameType
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_SelectDestinationPage_ERROR_LocationsSameType", resourceCulture);
            }
        }

        internal static string PJMoveJobs_SelectDestinationPage_ERROR_LocationsSameType_MessageBoxTitle
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_SelectDestinationPage_ERROR_LocationsSameType_MessageBoxTitle", resourceCulture);
            }
        }

        internal static string PJMoveJobs_SelectDestinationPage_ERROR_LogMessage
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_SelectDestinationPage_ERROR_LogMessage", resourceCulture);
            }
        }

        internal static string PJMoveJobs_SelectDestinationPage_ERROR_NoPervasive
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_SelectDestinationPage_ERROR_NoPervasive", resourceCulture);
            }
        }

        internal static string PJMoveJobs_SelectDestinationPage_ERROR_NoPervasive_MessageBoxTitle
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_SelectDestinationPage_ERROR_NoPervasive_MessageBoxTitle", resourceCulture);
            }
        }

        internal static string PJMoveJobs_SelectDestinationPage_ERROR_SectionsDifferent
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_SelectDestinationPage_ERROR_SectionsDifferent", resourceCulture);
            }
        }

        internal static string PJMoveJobs_SelectDestinationPage_ERROR_SectionsDifferent_MessageBoxTitle
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_SelectDestinationPage_ERROR_SectionsDifferent_MessageBoxTitle", resourceCulture);
            }
        }

        internal static string PJMoveJobs_SelectDestinationPage_ERROR_SupplyDestinationFolderName
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_SelectDestinationPage_ERROR_SupplyDestinationFolderName", resourceCulture);
            }
        }

        internal static string PJMoveJobs_SelectDestinationPage_ERROR_SupplyDestinationFolderName_MessageBoxTitle
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_SelectDestinationPage_ERROR_SupplyDestinationFolderName_MessageBoxTitle", resourceCulture);
            }
        }

        internal static string PJMoveJobs_SelectDestinationPage_LABEL_ExamplePhrase1
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_SelectDestinationPage_LABEL_ExamplePhrase1", resourceCulture);
            }
        }

        internal static string PJMoveJobs_SelectDestinationPage_LABEL_ExamplePhrase2
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_SelectDestinationPage_LABEL_ExamplePhrase2", resourceCulture);
            }
        }

        internal static string PJMoveJobs_SelectDestinationPage_LABEL_Examples
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_SelectDestinationPage_LABEL_Examples", resourceCulture);
            }
        }

        internal static string PJMoveJobs_SelectDestinationPage_LABEL_Note
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_SelectDestinationPage_LABEL_Note", resourceCulture);
            }
        }

        internal static string PJMoveJobs_SelectDestinationPage_LABEL_NotePhrase
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_SelectDestinationPage_LABEL_NotePhrase", resourceCulture);
            }
        }

        internal static string PJMoveJobs_WarningPage_DESCRIPTION
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_WarningPage_DESCRIPTION", resourceCulture);
            }
        }

        internal static string PJMoveJobs_WarningPage_ERROR_AllReminderQuestionsMustBeYes
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_WarningPage_ERROR_AllReminderQuestionsMustBeYes", resourceCulture);
            }
        }

        internal static string PJMoveJobs_WarningPage_ERROR_AllReminderQuestionsMustBeYes_MessageBoxTitle
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_WarningPage_ERROR_AllReminderQuestionsMustBeYes_MessageBoxTitle", resourceCulture);
            }
        }

        internal static string PJMoveJobs_WarningPage_REMINDER_AllUsersOutQuestion
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_WarningPage_REMINDER_AllUsersOutQuestion", resourceCulture);
            }
        }

        internal static string PJMoveJobs_WarningPage_REMINDER_AllUsersOutRecommendation
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_WarningPage_REMINDER_AllUsersOutRecommendation", resourceCulture);
            }
        }

        internal static string PJMoveJobs_WarningPage_REMINDER_BackupQuestion
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_WarningPage_REMINDER_BackupQuestion", resourceCulture);
            }
        }

        internal static string PJMoveJobs_WarningPage_REMINDER_BackupRecommendation
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_WarningPage_REMINDER_BackupRecommendation", resourceCulture);
            }
        }

        internal static string PJMoveJobs_WarningPage_REMINDER_ProcessingQuestion
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_WarningPage_REMINDER_ProcessingQuestion", resourceCulture);
            }
        }

        internal static string PJMoveJobs_WarningPage_REMINDER_ProcessingRecommendation
        {
            get
            {
                return ResourceManager.GetString("PJMoveJobs_WarningPage_REMINDER_ProcessingRecommendation", resourceCulture);
            }
        }
    }
}
