/*
 * Seeds the company, division, base-account and default-account tables of a GL master. OnActivate
 * first asks the data service whether the master file exists, and each later step branches on that
 * flag. An existing master only gains a missing company and balance-sheet or P&L divisions; a new
 * one also gets suspense company, division, base and full accounts. Tables are found by name in a
 * working-set data set or stand alone in the working set. Prefix section lengths come from the
 * working set or a data command, are cached there, and shape suspense and sample prefixes as runs
 * of '9' or '0'.
 */
using System;
using System.Text;
using System.Data;
using Sage.AOF;
using Sage.Business.AOF;
using Sage.Data.AOF;
using Sage.Data.CRE;
using Sage.CRE.GeneralLedger.Public;

namespace Sage.Business.CRE.GeneralLedger
{
    public class InitialGLMRecordsAgent:Agent
    {
        /// <summary>
        /// Data command and its parameter and result names, used by FieldSectionLength to ask for
        /// one section's length.
        /// </summary>
        private static string _sGetFieldCodeSectionLengthCommand = "GL_Entity_Commands:GetFieldCodeSectionLength";
        private static string _sFieldCodeInput                  = "@fieldCode";
        private static string _sFieldCodeSectionInput           = "@fieldSection";
        private static string _sFieldCodeSectionLengthReturnVal = "FieldCodeSectionLength";

        /// <summary>
        /// Working-set key under which UpdateHeaderSuspenseAccount publishes the full suspense
        /// account.
        /// </summary>
        public const string FULL_SUSPENSE_ACCOUNT_WORKING_SET_KEY = "FullSuspenseAccount";
        private bool          _bSingleCompany;    // all divisions on one company financials
        private bool          _bSingleEntity;     // individual divisions financials
        /// <summary>
        /// Set only by TestGLMExistence; it stays false if the service returns no FileExists value,
        /// and the rest of the run then treats the master as new.
        /// </summary>
        private bool          _bGLMExists;

        private string        _sDataSetName = "";
        private string        _sCompanyDataTableName = "";
        private string        _sDivisionDataTableName = "";
        private string        _sBaseAccountDataTableName = "";
        private string        _sDefaultAccountsDataTableName = "";
        private string        _sConnectionKey = "";
        private DateTime      _dtFiscalYearEnd;

        /// <summary>
        /// Passed as PeriodEndingMonth to both prefix initializers.
        /// </summary>
        private short         _sCurrentMonth;

        private string        _sCompanyValue = "";
        private string        _sDivisionValue = "";
        private string        _sCompanyFederalID = "";
        private string        _sCompanyABN = "";

        public InitialGLMRecordsAgent()
        {
            // Default until FiscalYearEnd is assigned; it is handed to the prefix initializers as
            // FiscalEndingDate.
            _dtFiscalYearEnd = System.DateTime.Now;
        }

        #region properties
        public string DataSetName
        {
            get { return this._sDataSetName; }
            set { this._sDataSetName = value; }
        }

        public string CompanyDataTableName
        {
             get { return this._sCompanyDataTableName; }
             set { this._sCompanyDataTableName = value; }
        }

        public string DivisionDataTableName
        {
            get { return this._sDivisionDataTableName; }
            set { this._sDivisionDataTableName = value; }
        }

        public string BaseAccountDataTableName
        {
            get { return this._sBaseAccountDataTableName; }
            set { this._sBaseAccountDataTableName = value; }
        }

        public string DefaultAccountsDataTableName
        {
            get { return this._sDefaultAccountsDataTableName; }
            set { this._sDefaultAccountsDataTableName = value; }
        }

        public string ConnectionKey
        {
            get { return this._sConnectionKey; }
            set { this._sConnectionKey = value; }
        }

        public bool SingleCompany
        {
            get { return this._bSingleCompany; }
            set { this._bSingleCompany = value; }
        }

        public bool SingleEntity
        {
            get { return this._bSingleEntity; }
            set { this._bSingleEntity = value; }
        }

        public DateTime FiscalYearEnd
        {
            get { return this._dtFiscalYearEnd; }
            set { this._dtFiscalYearEnd = value; }
        }

        public short CurrentMonth
        {
            get { return this._sCurrentMonth; }
            set { this._sCurrentMonth = value; }
        }

        public string CompanyValue
        {
            get { return this._sCompanyValue; }
            set { this._sCompanyValue = value; }
        }

        /// <summary>
        /// In single-company mode, assigning this also overwrites CompanyValue with the company
        /// section of the given prefix. SingleCompany must therefore already be true when
        /// DivisionValue is set, and any later CompanyValue assignment replaces the derived value.
        /// </summary>
        public string DivisionValue
        {
            get { return this._sDivisionValue; }
            set 
            { 
                this._sDivisionValue = value;

                // A new FormattingService extracts the company custom section from the value being
                // assigned, read as a GLM_MASTER_ACCOUNT_PREFIX_AB PBPRFX field.
                if (this.SingleCompany)
                {
                    FormattingService fs = new FormattingService();
                    this.CompanyValue = fs.GetSection("GLM_MASTER_ACCOUNT_PREFIX_AB",
                                                      "PBPRFX",
                                                      GLServiceConstants.AccountCompanyCustomSectionCode,
                                                      value);
                }
            }
        }

        public string CompanyFederalID
        {
            get { return this._sCompanyFederalID; }
            set { this._sCompanyFederalID = value; }
        }

        public string CompanyABN
        {
            get { return this._sCompanyABN; }
            set { this._sCompanyABN = value; }
        }
        #endregion properties

        /// <summary>
        /// Builds an example division prefix from a company section and a division section, each
        /// all zeros with a leading '1', joined and formatted as a PBPRFX value. With company
        /// length 2 and division length 3 this is "10" + "100" = "10100" before formatting. A
        /// zero-length section contributes nothing.
        /// </summary>
        public static string SampleDivision(WorkingSet ws)
        {
            FormattingService fs = new FormattingService();
            StringBuilder companySection = new StringBuilder(InitialGLMRecordsAgent.StringLengthBuilder(
                                                        InitialGLMRecordsAgent.CompanyLength(ws),
                                                        '0'));
            // A zero section length gives an empty builder, and indexing it would throw.
            if (companySection.Length > 0)
            {
                companySection[0] = '1';
            }

            StringBuilder divisionSection = new StringBuilder(InitialGLMRecordsAgent.StringLengthBuilder(
                                                        InitialGLMRecordsAgent.DivisionLength(ws),
                                                        '0'));
            if (divisionSection.Length > 0)
            {
                divisionSection[0] = '1';
            }

            return fs.FormatText("GLM_MASTER_ACCOUNT_PREFIX_AB",
                                 "PBPRFX",
                                 companySection.Append(divisionSection).ToString());
        }

        #region Processing Methods
        /// <summary>
        /// The existence test must come first because every later step branches on _bGLMExists. The
        /// section lengths cached in the working set by the earlier steps are reused when the full
        /// suspense account is built last.
        /// </summary>
        override protected void OnActivate()
        {
            this.TestGLMExistence();
            this.CreateCompanyRecords();
            this.CreateDivisionRecords();
            this.CreateBaseAccounts();

            this.UpdateHeaderSuspenseAccount();
        }
        #endregion Processing Methods

        #region Support Methods
        /// <summary>
        /// Asks the data-folder service whether master.glm exists, over the connection named by
        /// ConnectionKey.
        /// </summary>
        private void TestGLMExistence()
        {
            EntityService es = new EntityService(InitialGLMRecordsAgent.GetConnection(
                                                    workingSet,
                                                    this.ConnectionKey));
            System.Collections.Hashtable inputs = new System.Collections.Hashtable();
            inputs.Add("@filename","master");
            inputs.Add("@extension","glm");
            string[] retVal = new string[]{"FileExists"};
            System.Collections.Hashtable resVal = es.ExecuteAndReturn(
                                                    "DataFolderConfigurationService:FileExists",
                                                    inputs,retVal);
            if (resVal.ContainsKey(retVal[0]))
            {
                // Equals(true) accepts only a boxed boolean true, so any other value, such as the
                // string "True", counts as not existing.
                this._bGLMExists = resVal[retVal[0]].Equals(true);
            }
        }

        /// <summary>
        /// Returns true only when the count command reports exactly one company with this ID. With
        /// no existing master no query is made.
        /// </summary>
        private bool CompanyExists(string sCompany)
        {
            if (!this._bGLMExists)
            {
                return false;
            }

            EntityService es = new EntityService(InitialGLMRecordsAgent.GetConnection(
                                                    workingSet,
                                                    this.ConnectionKey));
            System.Collections.Hashtable inputs = new System.Collections.Hashtable();
            inputs.Add("@companyId",sCompany);
            string[] retVal = new string[]{"CompaniesCount"};
            System.Collections.Hashtable resVal = es.ExecuteAndReturn("GL_Entity_Commands:GLCompaniesCountForCompanyId",inputs,retVal);
            return (resVal.ContainsKey(retVal[0]) && 1 == System.Convert.ToInt16(resVal[retVal[0]]));
        }

        /// <summary>
        /// Same check as CompanyExists, for a division prefix.
        /// </summary>
        private bool DivisionExists(string sDivision)
        {
            if (!this._bGLMExists)
            {
                return false;
            }

            EntityService es = new EntityService(InitialGLMRecordsAgent.GetConnection(
                                                    workingSet,
                                                    this.ConnectionKey));
            System.Collections.Hashtable inputs = new System.Collections.Hashtable();
            inputs.Add("@divisionId",sDivision);
            string[] retVal = new string[]{"DivisionsCount"};
            System.Collections.Hashtable resVal = es.ExecuteAndReturn("GL_Entity_Commands:GLDivisionsCountForDivisionId",inputs,retVal);
            return (resVal.ContainsKey(retVal[0]) && 1 == System.Convert.ToInt16(resVal[retVal[0]]));
        }

        /// <summary>
        /// Returns before the prefix initializer runs when the table is missing or CompanyValue is
        /// empty.
        /// </summary>
        private void CreateCompanyRecords()
        {
            DataTable tb = this.GetCompanyDataTable;

            if (tb == null || this.CompanyValue == null || this.CompanyValue.Length == 0)
            {
                return;
            }

            // Configures a PrefixColumnInitializerAgent with this agent's settings and activates
            // it on the same working set before any row is added.
            PrefixColumnInitializerAgent prefixInitializer = new PrefixColumnInitializerAgent();
            prefixInitializer.DataSetName                  = this.DataSetName;
            prefixInitializer.DataTableName                = this.CompanyDataTableName;
            prefixInitializer.FiscalEndingDate             = this.FiscalYearEnd;
            prefixInitializer.PeriodEndingMonth            = this.CurrentMonth;
            prefixInitializer.SingleCompany                = this.SingleCompany;
            prefixInitializer.SingleEntity                 = this.SingleEntity;
            prefixInitializer.PopulateDataFolderInformation = true;

            prefixInitializer.Activate(this.workingSet);

            // An existing master that already has this company gets no new row.
            if ((this._bGLMExists && this.CompanyExists(this.CompanyValue)))
            {
                return;
            }

            DataRow row = tb.NewRow();
            row.BeginEdit();
            row["PAPRFX"] = this.CompanyValue;
            // Federal ID and ABN are written only in single-company mode.
            if (this.SingleCompany)
            {
                row["PAFEDID"] = this.CompanyFederalID;
                row["PAABN"]   = this.CompanyABN;
            }
            row.EndEdit();
            tb.Rows.Add(row);

            // A new master also gets a suspense company whose prefix is the company length in
            // '9's, e.g. "99" for length 2.
            if (this._bGLMExists == false)
            {
                prefixInitializer.PopulateDataFolderInformation = false;

                row = tb.NewRow();
                row.BeginEdit();
                row["PAPRFX"] = InitialGLMRecordsAgent.CompanySuspense(this.workingSet);
                row["PADESC"] = "Suspense";
                row["PASUSP"] = true;
                row.EndEdit();
                tb.Rows.Add(row);
            }
        }

        private void CreateDivisionRecords()
        {
            DataTable tb = this.GetDivisionDataTable;

            if (tb == null)
            {
                return;
            }

            PrefixColumnInitializerAgent prefixInitializer = new PrefixColumnInitializerAgent();
            prefixInitializer.DataSetName                  = this.DataSetName;
            prefixInitializer.DataTableName                = this.DivisionDataTableName;
            prefixInitializer.FiscalEndingDate             = this.FiscalYearEnd;
            prefixInitializer.PeriodEndingMonth            = this.CurrentMonth;
            prefixInitializer.SingleCompany                = this.SingleCompany;
            prefixInitializer.SingleEntity                 = this.SingleEntity;
            prefixInitializer.PopulateDataFolderInformation = true;

            prefixInitializer.Activate(this.workingSet);

            FormattingService fs = new FormattingService();

            // A balance-sheet division is added only in single-entity mode, for a new master or
            // one that lacks it. Its prefix is the company value followed by division-length
            // zeros: company "10" with length 3 gives "10000" before formatting. Its description
            // is filled only in single-company mode.
            if (this.SingleEntity && (!this._bGLMExists || !this.DivisionExists(
                InitialGLMRecordsAgent.DivisionBalance(this.CompanyValue, this.workingSet))))
            {
                DataRow row = tb.NewRow();
                row.BeginEdit();
                if (this.SingleCompany)
                {
                    row["PBDESC"] = fs.ReplaceDescriptions("Balance Sheet [9IP]");
                }
                row["PBPRFX"] = InitialGLMRecordsAgent.DivisionBalance(this.CompanyValue, this.workingSet);
                row.EndEdit();
                tb.Rows.Add(row);
            }

            // The P&L division is added only in single-company mode and uses DivisionValue as
            // given.
            if (this.SingleCompany && (!this._bGLMExists || !this.DivisionExists(this.DivisionValue)))
            {
                DataRow profitLossRow = tb.NewRow();
                profitLossRow.BeginEdit();
                profitLossRow["PBDESC"] = fs.ReplaceDescriptions("P&L [9IP]");
                profitLossRow["PBPRFX"] = this.DivisionValue;
                profitLossRow.EndEdit();
                tb.Rows.Add(profitLossRow);
            }

            prefixInitializer.PopulateDataFolderInformation = false;

            // A new master also gets a suspense division of company plus division length in '9's:
            // 2 + 3 gives "99999" before formatting.
            if (this._bGLMExists == false)
            {
                DataRow row = tb.NewRow();
                row.BeginEdit();
                row["PBPRFX"] = InitialGLMRecordsAgent.DivisionSuspense(this.workingSet);
                row["PBDESC"] = "Suspense";
                row["PBSUSP"] = true;
                row.EndEdit();
                tb.Rows.Add(row);
            }
        }

        /// <summary>
        /// Only a new master gets a base account: a single suspense base of base-length '9's, typed
        /// as suspense and not intercompany.
        /// </summary>
        private void CreateBaseAccounts()
        {
            if (this._bGLMExists == true)
            {
                return;
            }

            DataTable tb = this.GetBaseAccountDataTable;

            if (tb == null)
            {
                return;
            }

            DataRow row = tb.NewRow();
            row.BeginEdit();
            row["BSBASE"] = InitialGLMRecordsAgent.BaseSuspense(this.workingSet);
            FormattingService fs = new FormattingService();
            row["BSTITLE"] = fs.ReplaceDescriptions("Suspense [9I]");
            row["BSTYPE"] = GLServiceConstants.BaseAccountTypes_Suspense;
            row["BSICSTS"] = GLServiceConstants.BaseAccountIntercompanyType_NotIntercompany;
            row.EndEdit();
            tb.Rows.Add(row);
        }

        /// <summary>
        /// Only for a new master, this writes the full suspense account into the first row of the
        /// default-accounts table and publishes it in the working set. A missing or empty table
        /// leaves both untouched.
        /// </summary>
        private void UpdateHeaderSuspenseAccount()
        {
            if (this._bGLMExists == true)
            {
                return;
            }

            DataTable tb = this.GetDefaultAccountsDataTable;

            if (tb == null || tb.Rows.Count == 0)
            {
                return;
            }

            tb.Rows[0].BeginEdit();
            // The full suspense account spans all three sections: company 2, division 3 and base 4
            // give nine '9's, formatted as a GLM_MASTER_ACCOUNT AACCT value.
            string accountValue = InitialGLMRecordsAgent.FullSuspense(this.workingSet);
            tb.Rows[0]["SPSACCT"] = accountValue;
            tb.Rows[0].EndEdit();

            workingSet.SetValue(InitialGLMRecordsAgent.FULL_SUSPENSE_ACCOUNT_WORKING_SET_KEY,
                                accountValue);
        }
        #endregion Support Methods

        #region Get Data Tables
        private DataTable GetCompanyDataTable
        {
            get { return this.GetTable(this.DataSetName, this.CompanyDataTableName); }
        }

        private DataTable GetDivisionDataTable
        {
            get { return this.GetTable(this.DataSetName, this.DivisionDataTableName); }
        }

        private DataTable GetBaseAccountDataTable
        {
            get { return this.GetTable(this.DataSetName, this.BaseAccountDataTableName); }
        }

        private DataTable GetDefaultAccountsDataTable
        {
            get { return this.GetTable(this.DataSetName, this.DefaultAccountsDataTableName); }
        }

        /// <summary>
        /// Looks for the table inside the named data set first, then falls back to a DataTable
        /// stored directly in the working set under the table name. It returns null when neither is
        /// found.
        /// </summary>
        private DataTable GetTable(string sDataSetName, string sDataTableName)
        {
            DataTable tb   = null;
            DataSet ds     = null;

            if (sDataSetName != null && sDataSetName.Length > 0 && this.workingSet.Contains(sDataSetName))
            {
                ds = (DataSet)this.workingSet.GetValue(sDataSetName);
            }

            if (ds != null && ds.Tables.Contains(sDataTableName))
            {
                tb = ds.Tables[sDataTableName];
            }

            if (tb == null && sDataTableName != null && sDataTableName.Length > 0 && this.workingSet.Contains(sDataTableName))
            {
                tb = (DataTable)this.workingSet.GetValue(sDataTableName);
            }

            return tb;
        }

        /// <summary>
        /// Returns null when the key is empty or not in the working set; callers pass the result
        /// straight to EntityService.
        /// </summary>
        private static IConnectionInfo GetConnection(WorkingSet workingSet, string connectionKey)
        {
            IConnectionInfo connectionInfo = null;

            if (connectionKey != null && connectionKey.Length > 0 && workingSet.Contains(connectionKey))
            {
                connectionInfo = (IConnectionInfo)workingSet.GetValue(connectionKey);
            }

            return connectionInfo;
        }
        #endregion  Get Data Tables

        #region Prefix Length and Name methods
        private static int CompanyLength(WorkingSet ws)
        {
            return InitialGLMRecordsAgent.FieldSectionLength(ws,
                                                             "CompanyLength",
                                                             GLServiceConstants.AccountCustomFieldCode,
                                                             GLServiceConstants.AccountCompanyCustomSectionCode);
        }

        private static int DivisionLength(WorkingSet ws)
        {
            return InitialGLMRecordsAgent.FieldSectionLength(ws,
                                                             "DivisionLength",
                                                             GLServiceConstants.AccountCustomFieldCode,
                                                             GLServiceConstants.AccountDivisionCustomSectionCode);
        }

        private static int BaseLength(WorkingSet ws)
        {
            return InitialGLMRecordsAgent.FieldSectionLength(ws,
                                                             "BaseLength",
                                                             GLServiceConstants.AccountCustomFieldCode,
                                                             GLServiceConstants.AccountBaseCustomSectionCode);
        }

        /// <summary>
        /// Uses the working-set value under sFieldName when present. Otherwise it queries the
        /// section length over the accounting connection from CurrentConnectionInfo, not
        /// ConnectionKey, and caches the answer under sFieldName so later calls skip the query.
        /// When the query returns no length the result is 0 and nothing is cached, so callers build
        /// empty sections.
        /// </summary>
        private static int FieldSectionLength(WorkingSet ws, string sFieldName, int iFieldCode, int iSectionCode)
        {
            int iLength = 0;

            if (ws != null && ws.Contains(sFieldName))
            {
                // Convert.ToInt16 throws OverflowException if the stored value does not fit a
                // short.
                iLength = System.Convert.ToInt16(ws.GetValue(sFieldName));
            }
            else
            {
                EntityService entityService = new EntityService(CurrentConnectionInfo.GetAccountingInfo());

                if (entityService != null)
                {
                    System.Collections.Hashtable parameters = new System.Collections.Hashtable();
                    parameters[InitialGLMRecordsAgent._sFieldCodeInput] = iFieldCode;
                    parameters[InitialGLMRecordsAgent._sFieldCodeSectionInput] = iSectionCode;

                    string[] retrievals = { InitialGLMRecordsAgent._sFieldCodeSectionLengthReturnVal };

                    System.Collections.Hashtable results = entityService.ExecuteAndReturn(
                                                                InitialGLMRecordsAgent._sGetFieldCodeSectionLengthCommand,
                                                                parameters,
                                                                retrievals);

                    if (results.ContainsKey(retrievals[0]))
                    {
                        iLength = System.Convert.ToInt16(results[retrievals[0]]);
                        if (ws != null)
                        {
                            ws.SetValue(sFieldName, iLength);
                        }
                    }
                }
            }

            return iLength;
        }

        /// <summary>
        /// Returns the company length in '9's unformatted, unlike the division and full suspense
        /// values, which pass through FormatText.
        /// </summary>
        private static string CompanySuspense(WorkingSet ws)
        {
            return InitialGLMRecordsAgent.StringLengthBuilder(InitialGLMRecordsAgent.CompanyLength(ws),'9');
        }

        private static string DivisionSuspense(WorkingSet ws)
        {
            FormattingService fs = new FormattingService();
            return fs.FormatText("GLM_MASTER_ACCOUNT_PREFIX_AB",
                                 "PBPRFX",
                                 InitialGLMRecordsAgent.StringLengthBuilder(InitialGLMRecordsAgent.CompanyLength(ws) +
                                    InitialGLMRecordsAgent.DivisionLength(ws),'9'));
        }

        private static string FullSuspense(WorkingSet ws)
        {
            FormattingService fs = new FormattingService();
            return fs.FormatText("GLM_MASTER_ACCOUNT",
                                 "AACCT",
                                 InitialGLMRecordsAgent.StringLengthBuilder(InitialGLMRecordsAgent.CompanyLength(ws) +
                                   InitialGLMRecordsAgent.DivisionLength(ws) +
                                   InitialGLMRecordsAgent.BaseLength(ws),'9'));
        }

        /// <summary>
        /// The division zeros are appended to whatever sCompany holds; its length is not checked
        /// against the company section length.
        /// </summary>
        private static string DivisionBalance(string sCompany, WorkingSet ws)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(sCompany);
            sb.Append(InitialGLMRecordsAgent.StringLengthBuilder(InitialGLMRecordsAgent.DivisionLength(ws),'0'));

            FormattingService fs = new FormattingService();
            return fs.FormatText("GLM_MASTER_ACCOUNT_PREFIX_AB",
                                 "PBPRFX",
                                 sb.ToString());
        }

        private static string BaseSuspense(WorkingSet ws)
        {
            return InitialGLMRecordsAgent.StringLengthBuilder(InitialGLMRecordsAgent.BaseLength(ws),'9');
        }

        /// <summary>
        /// Returns length copies of cFill; zero or a negative length gives an empty string.
        /// </summary>
        private static string StringLengthBuilder(int length, char cFill)
        {
            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < length; i++)
            {
                sb.Append(cFill);
            }

            return sb.ToString();
        }
        #endregion Prefix Length and Name methods

    }
}
