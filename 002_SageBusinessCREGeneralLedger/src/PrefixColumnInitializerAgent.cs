using System;
using System.Data;
using Sage.AOF;
using Sage.AOF.Core;
using Sage.Data.CRE;
using Sage.CRE.GeneralLedger.Public;
using Sage.Business.CRE.GeneralLedger;

namespace Sage.Business.CRE.GeneralLedger
{
	/// <summary>
	/// Sets column default values on the company or division prefix table, chosen by DataTableName,
	/// from the fiscal and period ending dates and the entity flags. Nothing happens until the
	/// agent is activated.
	/// </summary>
	public class PrefixColumnInitializerAgent : Sage.AOF.Agent
	{
		private bool _bActivated=false;
		private string _sDataSetName="";
		private string _sDataTableName="";
		private string _sAccountingPeriodTableName="";
		private bool _bSingleCompany = true; 
		private bool _bSingleEntity = true; 
		private bool _bPopulateDataFolderInformation = false;
		private DateTime _dtFiscalEndingDate = DateTime.Now;
		private DateTime _dtPeriodEndingDate = DateTime.Now;


		public PrefixColumnInitializerAgent()
		{}

		protected override void OnActivate()
		{
			// The flag must be set before the refresh, because RefreshInitialColumns and
			// RetrieveAccountingDates return at once while it is false.
			_bActivated = true;
			RefreshInitialColumns();
			RetrieveAccountingDates();
		}


		
		/// <summary>
		/// DataSet Name is the working set name for this DataSet
		/// </summary>
		public string DataSetName
		{
			get{	return _sDataSetName;}
			set{	_sDataSetName = value;
				// Each hint setter re-applies the defaults, so the order in which hints are
				// assigned does not matter once the agent is active.
				RefreshInitialColumns();
			}
		}

		/// <summary>
		/// DataTable Name is the name of the table within the DataSet
		/// </summary>
		public string DataTableName
		{
			get{	return _sDataTableName;}
			set{	_sDataTableName = value;
				RefreshInitialColumns();
			}
		}

		
		public bool SingleCompany
		{
			get{return _bSingleCompany;}
			set{	_bSingleCompany = value;
					RefreshInitialColumns();
			}
		}
		public bool SingleEntity
		{
			get{return _bSingleEntity;}
			set{	_bSingleEntity = value;
				RefreshInitialColumns();
			}
		}
		public int FiscalEntityLevel
		{
			get{
				// Fiscal dates are kept at company level for a single company, and at division
				// level otherwise.
				return (SingleCompany==true)? GLServiceConstants.CompanyLevel:GLServiceConstants.DivisionLevel;
			}
		}
		public int BalanceSheetLevel
		{
			get{
				return (SingleEntity==true)? GLServiceConstants.CompanyLevel:GLServiceConstants.DivisionLevel;

			}
		}
		public bool PopulateDataFolderInformation
		{
			get{return _bPopulateDataFolderInformation;}
			set{	_bPopulateDataFolderInformation = value;
				RefreshInitialColumns();
			}
		}
		public DateTime FiscalEndingDate
		{
			get{return _dtFiscalEndingDate;}
			set{
				_dtFiscalEndingDate = value;
				// Re-assigning the current month recomputes PeriodEndingDate against the new
				// fiscal year end. It also refreshes the columns through the PeriodEndingDate
				// setter.
				this.PeriodEndingMonth = this.PeriodEndingMonth;
			}
		}
		public DateTime PeriodEndingDate
		{
			get{return _dtPeriodEndingDate;}
			set{
				_dtPeriodEndingDate = value;
				this.RefreshInitialColumns();
			}
		}
		public int PeriodEndingMonth
		{
			get{
				return _dtPeriodEndingDate.Month;
			}
			set{

				// Picks the last day of the given month in the fiscal year-end year. If that date
				// is later than the fiscal end, the previous year is used. Example: fiscal end
				// 2023-06-30 with month 9 gives 2022-09-30, and month 3 gives 2023-03-31. A month
				// outside 1 to 12 throws.
				DateTime tempDate = new DateTime(FiscalEndingDate.Year, value, DateTime.DaysInMonth(FiscalEndingDate.Year, value));
				if (tempDate > FiscalEndingDate)
	                tempDate = new DateTime(FiscalEndingDate.Year - 1, value, DateTime.DaysInMonth(FiscalEndingDate.Year - 1, value));
		        
				this.PeriodEndingDate = tempDate;
			}
		}
		/// <summary>
		/// Table names that are expected to be placed in the working set
		/// </summary>
		public string AccountingPeriodTableName
		{
			get{	return _sAccountingPeriodTableName;}
			set{_sAccountingPeriodTableName = value;
				// This only loads dates and subscribes after activation; a name set before
				// activation is taken up by OnActivate.
				RetrieveAccountingDates();
			}
		}

		/// <summary>
		/// RefreshInitialColumns ensures that the initial columns that are set are done so
		/// per the users wishes. Invoked during OnActivation and whenever a Table or 
		/// hint (TableName, SingleEntity or Entity Level) value is changed.
		/// </summary>
		private void RefreshInitialColumns()
		{
			if(_bActivated==false) return;
			{
				// A table that cannot be found, or one whose name is neither GLCompanies nor
				// GLDivisions, is left untouched.
				DataTable dt = GetTable() as DataTable;
				if(dt!=null)
				{
					if("GLCompanies" == DataTableName)
					{
						PopulateCompanyTable(dt);
						return;
					}
					if("GLDivisions" == DataTableName)
					{
						PopulateDivisionTable(dt);
						return;
					}
				}

			}
		}

		/// <summary>
		/// PopulateCompanyTable performs the work of setting the initial column values.
		/// </summary>
		private void PopulateCompanyTable(DataTable dt)
		{
			if(dt==null) return;
			
			// PAFISC always gets the fiscal level, so company rows record which level owns the
			// dates.
			dt.Columns["PAFISC"].DefaultValue = FiscalEntityLevel;
			if(GLServiceConstants.CompanyLevel == FiscalEntityLevel)
			{
				dt.Columns["PABLLVL"].DefaultValue = BalanceSheetLevel;
				dt.Columns["PAPDATE"].DefaultValue = PeriodEndingDate;
				dt.Columns["PAFDATE"].DefaultValue = FiscalEndingDate;
			}
			else
			{
				// When dates belong to divisions, company rows get level 1 and DateTime.MinValue
				// in place of real dates.
				dt.Columns["PABLLVL"].DefaultValue = 1;
				dt.Columns["PAPDATE"].DefaultValue = new DateTime(1,1,1);
				dt.Columns["PAFDATE"].DefaultValue = new DateTime(1,1,1);
			}

			string sOldDesc;

			// Company info is fetched even when PopulateDataFolderInformation is false and the
			// result is not used.
			ICompanyInfo ci = new CompanyInfoServices().GetCompanyInfo();
			if(PopulateDataFolderInformation==true)
			{
				sOldDesc = ci.CompanyName;
				// Truncates the description to 30 characters, for example a 42-character name
				// keeps its first 30.
				if (sOldDesc.Length > 30)
					sOldDesc = sOldDesc.Remove(30, sOldDesc.Length-30);
				dt.Columns["PADESC"].DefaultValue = sOldDesc;
				dt.Columns["PAADDR1"].DefaultValue = ci.Address1;
				dt.Columns["PAADDR2"].DefaultValue = ci.Address2;
				dt.Columns["PACITY"].DefaultValue = ci.City;
				dt.Columns["PASTATE"].DefaultValue = ci.State;
				dt.Columns["PAZIP"].DefaultValue = ci.Zip;
				dt.Columns["PAPHONE"].DefaultValue = ci.Phone;
			}
			else
			{
				dt.Columns["PADESC"].DefaultValue = "";
				dt.Columns["PAADDR1"].DefaultValue = "";
				dt.Columns["PAADDR2"].DefaultValue = "";
				dt.Columns["PACITY"].DefaultValue = "";
				dt.Columns["PASTATE"].DefaultValue = "";
				dt.Columns["PAZIP"].DefaultValue = "";
				dt.Columns["PAPHONE"].DefaultValue = "";
			}



			string sColumnName;

			foreach(DataRow dr in dt.Rows)
			{
				// Only rows that already have a prefix are updated. Blank new rows get the column
				// defaults instead.
				if(dr!=null && dr["PAPRFX"].ToString().Length>0)
					foreach(DataColumn dc in dt.Columns)
					{
						if(dc!=null)
						{
							sColumnName = dc.ColumnName;
							// Only the level and date columns are pushed into existing rows;
							// description and address defaults affect new rows only.
							if(sColumnName=="PAFISC" || sColumnName=="PABLLVL" ||sColumnName=="PAPDATE" ||sColumnName=="PAFDATE")
								if(dt.Columns[sColumnName].DefaultValue!=null)
								{
									// Non-null cells are overwritten with the new default, while
									// DBNull cells are left as they are.
									if(System.Type.GetType("System.DBNull") != dr[sColumnName].GetType())
									{
										dr[sColumnName] = dt.Columns[sColumnName].DefaultValue;
									}
								}
						}
					}
			}		
		}


		/// <summary>
		/// PopulateDivisionTable performs the work of setting the initial column values.
		/// </summary>
		private void PopulateDivisionTable(DataTable dt)
		{
			if(dt==null) return;
			
			// This is the mirror of the company case: divisions receive real levels and dates only
			// when the fiscal level is division.
			if(GLServiceConstants.DivisionLevel == FiscalEntityLevel)
			{
				dt.Columns["PBBLLVL"].DefaultValue = BalanceSheetLevel;          
				dt.Columns["PBPDATE"].DefaultValue = PeriodEndingDate;
				dt.Columns["PBFDATE"].DefaultValue = FiscalEndingDate;
			}
			else
			{
				dt.Columns["PBBLLVL"].DefaultValue = 1;          
				dt.Columns["PBPDATE"].DefaultValue = new DateTime(1,1,1);
				dt.Columns["PBFDATE"].DefaultValue = new DateTime(1,1,1);
			}

					
			string sOldDesc;

			ICompanyInfo ci = new CompanyInfoServices().GetCompanyInfo();
			if(PopulateDataFolderInformation==true)
			{
				sOldDesc = ci.CompanyName;
				if (sOldDesc.Length > 30)
					sOldDesc = sOldDesc.Remove(30, sOldDesc.Length-30);
				dt.Columns["PBDESC"].DefaultValue = sOldDesc;
				dt.Columns["PBADDR1"].DefaultValue = ci.Address1;
				dt.Columns["PBADDR2"].DefaultValue = ci.Address2;
				dt.Columns["PBCITY"].DefaultValue = ci.City;
				dt.Columns["PBSTATE"].DefaultValue = ci.State;
				dt.Columns["PBZIP"].DefaultValue = ci.Zip;
				dt.Columns["PBPHONE"].DefaultValue = ci.Phone;
			}
			else
			{
				dt.Columns["PBDESC"].DefaultValue = "";
				dt.Columns["PBADDR1"].DefaultValue = "";
				dt.Columns["PBADDR2"].DefaultValue = "";
				dt.Columns["PBCITY"].DefaultValue = "";
				dt.Columns["PBSTATE"].DefaultValue = "";
				dt.Columns["PBZIP"].DefaultValue = "";
				dt.Columns["PBPHONE"].DefaultValue = "";
			}

			string sColumnName;
			foreach(DataRow dr in dt.Rows)
			{
				if(dr!=null && dr["PBPRFX"].ToString().Length>0)
					foreach(DataColumn dc in dt.Columns)
					{
						if(dc!=null)
						{
							sColumnName = dc.ColumnName;
							if(sColumnName=="PBBLLVL" ||sColumnName=="PBPDATE" ||sColumnName=="PBFDATE")
								if(dt.Columns[sColumnName].DefaultValue!=null)
								{
									if(System.Type.GetType("System.DBNull") != dr[sColumnName].GetType())
									{
										dr[sColumnName] = dt.Columns[sColumnName].DefaultValue;
									}
								}
						}
					}
			}		
		}

		/// <summary>
		/// RetrieveAccountingDates associates this agent with the DataTable of accounting
		/// Dates that exists in the WorkingSet. Once
		/// this is done the agent may refresh the accounting dates.
		/// </summary>
		private void RetrieveAccountingDates()
		{
			// accounting dates has not been activated or is null
			if(_bActivated==false) return;
			if(AccountingPeriodTableName == null || AccountingPeriodTableName.Length == 0) return;

			if(workingSet.Contains(AccountingPeriodTableName)==false) return;

			DataTable tmpDt = (DataTable)workingSet.GetValue(AccountingPeriodTableName);
			if(tmpDt!=null)
			{
				// Only the first row of the accounting period table is read, so the table must
				// have at least one row.
				this.FiscalEndingDate = (DateTime)tmpDt.Rows[0][GLServiceConstants.FiscalYearEnd];
				this.PeriodEndingMonth = Convert.ToUInt16(tmpDt.Rows[0][GLServiceConstants.EntryMonth]);

				// Later edits to the fiscal year end or the entry month flow back into these
				// properties. A repeated call on the same table keeps one subscription.
				tmpDt.ColumnChanged-= new DataColumnChangeEventHandler(dt_ColumnChanged);
				tmpDt.ColumnChanged+= new DataColumnChangeEventHandler(dt_ColumnChanged);

			}
		}

		/// <summary>
		/// GetTable returns an instance of a DataTable. If there exists a DataSet name, it
		/// takes that object from the working set and looks inside that object for the
		/// appropriate DataTable. If no such DataSet, then the DataTable name will be
		/// looked for in the working set. In either case a miss will return a null and a hit
		/// will return the DataTable.
		/// </summary>
		/// <returns>DataTable</returns>
		private DataTable GetTable()
		{
			DataTable dt=null;
			// Lookup order is the named DataSet's table first, then a working-set entry with the
			// table name. A miss returns null.
			if(DataTableName == null || DataTableName.Length == 0) return dt;

			DataSet ds = null;
			if(DataSetName != null && DataSetName.Length > 0)
				if(workingSet.Contains(DataSetName) == true)
					ds = (DataSet)workingSet.GetValue(DataSetName);

			if(ds!=null)
				if(ds.Tables.Contains(DataTableName)==true)
					dt = ds.Tables[DataTableName];

			if(dt==null)
				if(workingSet.Contains(DataTableName)==true)
					dt = (DataTable)workingSet.GetValue(DataTableName);

			return dt;
		}



		private void dt_ColumnChanged(object sender, DataColumnChangeEventArgs e)
		{
			// The proposed value is applied before the row commits the change.
			if(e.Column.ColumnName == GLServiceConstants.EntryMonth)
			{
				this.PeriodEndingMonth = Convert.ToUInt16(e.ProposedValue);
			}
			else if(e.Column.ColumnName == GLServiceConstants.FiscalYearEnd)
			{
				this.FiscalEndingDate = (DateTime)e.ProposedValue;
			}
		}

	}
}
