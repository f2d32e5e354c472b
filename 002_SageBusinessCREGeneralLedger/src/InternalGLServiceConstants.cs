/*
 * Collects the command names and working-set keys shared by the GL services. Get and update
 * commands for companies, divisions, base accounts and default accounts each come in a GLM variant
 * and a Config variant. Other entries cover accounting periods, 13-period accounting and two
 * flags. The class is internal and cannot be instantiated, so it holds only constants.
 */
namespace Sage.Business.CRE.GeneralLedger
{
    internal class InternalGLServiceConstants
    {
        /// <summary>
        /// Each entity group has four commands, read and update for both GLM and Config, which
        /// keeps the names regular across companies, divisions, base accounts and default accounts.
        /// </summary>
        public const string GLCompanies_FromGLM_GetCommand = "GetGLCompanies_FromGLM";
        public const string GLCompanies_FromConfig_GetCommand = "GetGLCompanies_FromConfig";

        public const string GLCompanies_InGLM_UpdateCommand = "UpdateCompanies_InGLM";
        public const string GLCompanies_InConfig_UpdateCommand = "UpdateCompanies_InConfig";
        
        public const string GLDivisions_FromGLM_GetCommand = "GetGLDivisions_FromGLM";
        public const string GLDivisions_FromConfig_GetCommand = "GetGLDivisions_FromConfig";
        
        public const string GLDivisions_InGLM_UpdateCommand = "UpdateGLDivisions_InGLM";
        public const string GLDivisions_InConfig_UpdateCommand = "UpdateGLDivisions_InConfig";
        
        public const string GLBaseAccounts_FromGLM_GetCommand = "GetGLBaseAccounts_FromGLM"; 
        public const string GLBaseAccounts_FromConfig_GetCommand = "GetGLBaseAccounts_FromConfig";
        
        public const string GLBaseAccounts_InGLM_UpdateCommand = "UpdateGLBaseAccounts_InGLM";
        public const string GLBaseAccounts_InConfig_UpdateCommand = "UpdateGLBaseAccounts_InConfig";
        
        public const string GLDefaultAccounts_FromGLM_GetCommand = "GetGLDefaultAccounts_FromGLM";
        public const string GLDefaultAccounts_FromConfig_GetCommand = "GetGLDefaultAccounts_FromConfig";

        public const string GLDefaultAccounts_InGLM_UpdateCommand = "UpdateGLDefaultAccounts_InGLM";
        public const string GLDefaultAccounts_InConfig_UpdateCommand = "UpdateGLDefaultAccounts_InConfig";        

        public const string GLAccountingPeriods_ReadOnlyPeriodsCommand = "ReadOnlyAccountingPeriods";
        /// <summary>
        /// The summarized command produces GL13PeriodAccountingUsage, which
        /// GLUse13PeriodAccountingAgent computes from the Control_U13PA and Prefix*_U13PA keys.
        /// </summary>
        public const string GLUses13PeriodAccountingSummarized_GetCommand = "GLUses13PeriodAccounting_Summarized";        
        /// <summary>
        /// GLUse13PeriodAccountingAgent writes 1 or 0 under this key after checking the four usage
        /// keys below.
        /// </summary>
        public const string GLUses13PeriodAccountingSummarized_Usage = "GL13PeriodAccountingUsage";

        public const string GLUses13PeriodAccounting_FromGLM_GetCommand = "GLUses13PeriodAccounting_FromGLM";        
        /// <summary>
        /// The value under each usage key is converted to an integer; any value above zero counts
        /// as in use.
        /// </summary>
        public const string GLUses13PeriodAccounting_ControlUsage = "Control_U13PA";
        public const string GLUses13PeriodAccounting_PrefixAUsage = "PrefixA_U13PA";
        public const string GLUses13PeriodAccounting_PrefixABUsage = "PrefixAB_U13PA";
        public const string GLUses13PeriodAccounting_PrefixABCUsage = "PrefixABC_U13PA";
        
        public const string DoCloseAllPriorPeriods = "DoCloseAllPriorPeriods";

        public const string PrefillGLAccountsFromConfiguration_Internal = "PrefillGLAccountsFromConfiguration_Internal";

        /// <summary>
        /// The private constructor blocks instances, so only the constants are used.
        /// </summary>
        private InternalGLServiceConstants()
        {
        }
    }
}
