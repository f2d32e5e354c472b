/*
 * Checks a GL account and its accounting date whenever either column of a bound row is about to
 * change. OnActivate, only in a TaskSession, applies the configured parameters, hooks the table's
 * ColumnChanging event and fetches the GLValidator instance. On each change the handler pairs the
 * proposed value with the row's current value of the other column. It validates the account, then,
 * only if that succeeds, validates the date against the account's full-prefix section, and hands
 * the collected results to ProcessStatus. A FormattingService is read from, or stored in, the
 * working set and cached in a field.
 */
using System;
using System.Data;
using Sage.AOF;
using Sage.Business.AOF;
using Sage.Business.CRE.GeneralLedger;
using Sage.Business.CRE.GeneralLedger.CommonServices;
using Sage.Business.CRE.GeneralLedger.GeneralLedgerServices;

namespace Sage.Business.CRE.GeneralLedger
{
    public class GLDateAndAccountValdationAgent
        :Sage.Business.AOF.EntityRulesAgent
    {
        /// <summary>
        /// Holds the name of the row column carrying the accounting date; _ColumnChanging compares
        /// the changing column's name against it and AccountColumn.
        /// </summary>
        private string _dateColumn = "";              // property backing field
        [System.ComponentModel.Description("Accounting date column name")]
        public string DateColumn
        {
            get { return this._dateColumn;  }
            set { this._dateColumn = value; }
        }

        private string _accountColumn = "";           // property backing field
        [System.ComponentModel.Description("GL account column name")]
        public string AccountColumn
        {
            get { return this._accountColumn;  }
            set { this._accountColumn = value; }
        }

        #region Rule Processing
        /// <summary>
        /// Outside a TaskSession no handler is attached and _glv stays null, so the agent then
        /// validates nothing.
        /// </summary>
        override protected void OnActivate()
        {
            if (workingSet is TaskSession)
            {
                base.SetParameters(this);
                // ColumnChanging fires before the value is stored, so the new value must come from
                // e.ProposedValue while the other column is still read from the row.
                base.dataTable.ColumnChanging += new DataColumnChangeEventHandler (_ColumnChanging);
                _glv = Sage.Business.CRE.GeneralLedger.GeneralLedgerServices.GLValidator.Instance();
            }
        }
        #endregion

        GLValidator _glv;

        private void _ColumnChanging(object sender, DataColumnChangeEventArgs e)
        {
            if (e.Column.ColumnName == this.AccountColumn || e.Column.ColumnName == this.DateColumn)
            {
                this._ValidateAccountingDate(e);
            }
        }

        private void _ValidateAccountingDate(DataColumnChangeEventArgs e)
        {
            string accountValue = "";
            // Stays as the date whenever no date is known for the row.
            DateTime accountingDate = DateTime.Today;
            if (e.Column.ColumnName == this.AccountColumn)
            {
                accountValue   = e.ProposedValue.ToString();
                // A DBNull date converts to an empty string, so the Length check keeps today's
                // date; otherwise DateTime.Parse reads the text with the current culture.
                string checkDate = e.Row[this.DateColumn].ToString();
                if (checkDate.Length != 0)
                {
                    accountingDate = DateTime.Parse(checkDate);
                }
            }
            else if (e.Column.ColumnName == this.DateColumn)
            {
                accountValue = e.Row[this.AccountColumn].ToString();
                // As in the account branch, a cleared date (DBNull) keeps today's date.
                if (e.ProposedValue != DBNull.Value)
                {
                    accountingDate = (DateTime)e.ProposedValue;
                }
            }
 
            // An empty account, including a DBNull one, skips both validation and status
            // processing.
            if (accountValue.Length > 0)
            {
                CommonServiceResults serviceResults = new CommonServiceResults();
                CommonServiceStatus status = CommonServiceStatus.OK;
                status = _glv.ValidateAccount(accountValue, ref serviceResults);

                if (status == CommonServiceStatus.OK)  // If the account does not validate then the fiscal data
                {                                      // cannot be retrieved so don't try here
                    FormattingService formattingService = _GetFormattingService();
                    string sFullAccountFormat = formattingService.GetSection(
                                                    Entities.GeneralLedger.AccountTable.RawTableName, 
                                                    Entities.GeneralLedger.AccountTable.Fields.Account,
                                                    Entities.GeneralLedger.AccountTable.AccountConstants.FullPrefix, 
                                                    accountValue);

                    status = _glv.ValidateAccountingDate(accountingDate,sFullAccountFormat,ref serviceResults);
                }

                // Runs even when account validation failed, so that failure's results still reach
                // the session and the changing column.
                _glv.ProcessStatus(this.workingSet as TaskSession, serviceResults, e);
            }

        }
        private FormattingService _fs;
        private FormattingService _GetFormattingService()
        {
            // A throwing GetValue is treated as absent: a new service is created and saved in the
            // working set for later users of the same key.
            if (_fs == null)
            {
                try
                {
                    _fs = (FormattingService)this.workingSet.GetValue("FormattingService");
                }
                catch
                {
                    _fs = new FormattingService();
                    this.workingSet.SetValue("FormattingService",_fs);
                }
            }
            return _fs;
        }
    }
}
