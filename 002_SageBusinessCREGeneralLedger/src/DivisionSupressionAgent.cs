using System;
using System.Data;
using Sage.AOF;
using Sage.AOF.Core;
using Sage.Data.AOF;
using Sage.Data.CRE;
using Sage.Messaging;
using Sage.CRE.GeneralLedger.Public;

namespace Sage.Business.CRE.GeneralLedger
{
	/// <summary>
	/// Checks division prefixes (PBPRFX) as they are typed, against the company prefix and the
	/// balance-sheet rule, and rejects bad values by throwing.
	/// </summary>
	public class DivisionSupressionAgent : Sage.AOF.Agent
	{
		
		// Associated DataTable variables
		private string _sDataSetName="";
		private string _sDataTableName="";
		private string _sCompanyPrefix="";
		private bool _bSingleEntity = true; 


		private DataColumnChangeEventHandler _dcce=null;
		
		// Formatting Service for customizable account prefix formatting
		private FormattingService _fs=null;

		public DivisionSupressionAgent()
		{}

		protected override void OnActivate()
		{
			Attach();
		}

		public void Detach()
		{
			DataTable dt = GetTable();
			// Detach only has an effect when the table can still be found under the same names
			// used by Attach.
			if(dt!=null && dt.Columns.Contains(ColumnName)==true) 
				dt.ColumnChanging-=Handler;

		}
		public void Attach()
		{
			DataTable dt = GetTable();
			if(dt!=null && dt.Columns.Contains(ColumnName)==true) 
				dt.ColumnChanging+=Handler;
		}

		
		
		/// <summary>
		/// The DataSet Name 
		/// </summary>
		public string DataSetName
		{
			get{	return _sDataSetName;}
			set{	_sDataSetName = value;}
		}

		/// <summary>
		/// DataTable Name is the name of the table within the DataSet
		/// </summary>
		public string DataTableName
		{
			get{	return _sDataTableName;}
			set{	_sDataTableName = value;}
		}

		public string CompanyPrefix
		{
			get{return _sCompanyPrefix;}
			set{	_sCompanyPrefix = value;}
		}
		public bool SingleEntity
		{
			get{return _bSingleEntity;}
			set{	_bSingleEntity = value;}
		}


		private static string ColumnName
		{
			get{	return "PBPRFX";}
		}
		private DataColumnChangeEventHandler Handler
		{
			get
			{
				// One cached delegate is used so that -= removes exactly the handler that +=
				// added.
				if(_dcce==null) _dcce = new DataColumnChangeEventHandler(dt_ColumnChanging);
				return _dcce;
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
		
		private void dt_ColumnChanging(object sender, DataColumnChangeEventArgs e)
		{
			string sChangedVal;
			// if the user hasn't entered any values yet, then return
			// and let the RowValidator handle the required field processing
				
			if(e.Column.ColumnName.Equals(ColumnName) && e.ProposedValue.ToString().Length>0)
			{
				if(CompanyPrefix!=null && CompanyPrefix.Length>0)
				{
					sChangedVal = GetSection(GLServiceConstants.AccountCompanyCustomSectionCode, e.ProposedValue);
					// The company section of the proposed prefix must equal CompanyPrefix exactly,
					// and the check is skipped when CompanyPrefix is empty.
					if(CompanyPrefix!=sChangedVal)
					{
						ReportError(e.Row, e.Column, "The entry must begin with the overall company number '" + CompanyPrefix + "' you entered above and be of the proper format.", DataRowAction.Change);
					}
				}

				if(SingleEntity==true)
				{
					sChangedVal = GetSection(GLServiceConstants.AccountDivisionCustomSectionCode, e.ProposedValue);
					// Any non-zero character in the division section accepts the value. A section
					// of only zeros, or an empty one, is rejected.
					foreach(char c in sChangedVal)
						if(c!= '0')
							return;
					ReportError(e.Row, e.Column, @"A balance sheet entry (second section ending with all zeroes) is not valid here.  A balance sheet entry will automatically be created for you by the system.", DataRowAction.Change);
				}

			} 
		}

		/// <summary>
		/// ReportError is a call to the WorkingSet to report errors. If a message
		/// is generated any event which may subscribe to intializer messages will
		/// respond to the error messages.
		/// </summary>
		private static void ReportError(DataRow row, DataColumn column, string strError, DataRowAction action)
		{
			if (strError.Length>0)
			{
				// The error is posted to form-scope Validator subscribers, and then thrown so the
				// column change is cancelled.
				Sage.AOF.WorkingSet ws = new Sage.AOF.WorkingSet();
				RowColumnException rce = new RowColumnException(row, column.ColumnName, strError, action);
				ws.MessageBoard(WorkingSetScope.Form).SendMessage(new Sage.Messaging.MessageTypeDescriptor(@"Validator").Xml, rce);      
				throw rce;
			}
		}

		/// <summary>
		/// method to retrieve a section from the first prefix column based on the section
		/// number.  the section number must be a custom section.
		/// </summary>
		/// <param name="iSectionNum"></param>
		/// <returns></returns>
		private string GetSection(int iSectionNum, object oProposedValue)
		{
			// The formatting service is created lazily on first use and reused afterwards.
			if(_fs == null) _fs = new FormattingService();
			return _fs.GetSection("GLM_MASTER_ACCOUNT_PREFIX_AB", ColumnName, iSectionNum, oProposedValue.ToString());
		}

	}
}
