/*
 * Adds a Boolean intercompany checkbox column to a base-account table and keeps it in step with
 * the numeric BSICSTS status column. OnActivate finds the table in the working set, adds and fills
 * the column, and then subscribes dt_ColumnChanged. OnActivate must run once per table, because
 * adding a column whose name already exists throws.
 */
using System.Data;
using Sage.AOF;
using Sage.CRE.GeneralLedger.Public;

namespace Sage.Business.CRE.GeneralLedger
{
	public class BaseAccountIntercompanyCheckboxAgent : Sage.AOF.Agent
	{
		private string _sDataSetName="";
		private string _sDataTableName="";

		/// <summary>
		/// Set while the handler writes the partner column, so the ColumnChanged event raised by
		/// that write returns at once instead of writing back.
		/// </summary>
		bool _bHandlingColumnChange;

		public BaseAccountIntercompanyCheckboxAgent()
		{}

		protected override void OnActivate()
		{
			DataTable dtBaseAccounts = GetBaseAccountsTable();
			if(dtBaseAccounts!=null)
			{
				dtBaseAccounts.Columns.Add(GLServiceConstants.IntercompanyUsage, System.Type.GetType("System.Boolean"));

				foreach(DataRow row in dtBaseAccounts.Rows)
				{
					// Rows whose BSICSTS is DBNull keep a null checkbox.
					if(System.Type.GetType("System.DBNull") != row["BSICSTS"].GetType())
					{
						// A status equal to the Both constant gives true, and any other code gives
						// false.
						row[GLServiceConstants.IntercompanyUsage] = (System.Convert.ToInt16(row["BSICSTS"]) == GLServiceConstants.BaseAccountIntercompanyType_Both);
					}
				}
				// Subscribing after the fill keeps the loop's own writes from reaching the handler
				// and rewriting BSICSTS.
				dtBaseAccounts.ColumnChanged += new System.Data.DataColumnChangeEventHandler(dt_ColumnChanged);
			}
		}

		public string DataSetName
		{
			get{	return _sDataSetName;}
			set{	_sDataSetName = value;}
		}

		public string DataTableName
		{
			get{	return _sDataTableName;}
			set{	_sDataTableName = value;}
		}

		private DataTable GetBaseAccountsTable()
		{
			DataTable dt=null;
			// With no table name, null comes back and OnActivate does nothing.
			if(DataTableName == null || DataTableName.Length == 0) return dt;

			DataSet ds = null;
			if(DataSetName != null && DataSetName.Length > 0)
				if(workingSet.Contains(DataSetName) == true)
					ds = (DataSet)workingSet.GetValue(DataSetName);

			if(ds!=null)
				if(ds.Tables.Contains(DataTableName)==true)
					dt = ds.Tables[DataTableName];

			// Fallback when there is no DataSet, or the DataSet lacks the table: look for the
			// table stored under its own name.
			if(dt==null)
				if(workingSet.Contains(DataTableName)==true)
					dt = (DataTable)workingSet.GetValue(DataTableName);

			return dt;
		}
		/// <summary>
		/// dt_ColumnChanged keeps the intercompany checkbox column and the intercompany
		/// status column in step with each other.
		/// </summary>
		private void dt_ColumnChanged(object sender, System.Data.DataColumnChangeEventArgs e)
		{
			if (_bHandlingColumnChange)
				return;

			try
			{
				_bHandlingColumnChange = true;
				if (e.Column.ColumnName == GLServiceConstants.IntercompanyUsage)
				{
					// The Boolean column proposes a boxed bool: true yields Both, and false or
					// DBNull yields NotIntercompany.
					e.Row["BSICSTS"] = e.ProposedValue.Equals(true) ? GLServiceConstants.BaseAccountIntercompanyType_Both : GLServiceConstants.BaseAccountIntercompanyType_NotIntercompany;
				}
				else if(e.Column.ColumnName.Equals("BSICSTS")
					&& e.Row.Table.Columns.Contains(GLServiceConstants.IntercompanyUsage)
					&& (System.Type.GetType("System.DBNull") != e.ProposedValue.GetType())
					)
				{
					// DBNull proposals are skipped, so clearing the status leaves the checkbox
					// value as it was.
					e.Row[GLServiceConstants.IntercompanyUsage] = (System.Convert.ToInt16(e.ProposedValue) == GLServiceConstants.BaseAccountIntercompanyType_Both);
				}
			}
			finally
			{
				// Reset in finally so a failed conversion does not leave later edits
				// unsynchronised.
				_bHandlingColumnChange = false;
			}
		}
	}
}
