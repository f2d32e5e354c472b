/*
 * Adds balance-sheet row filtering to the prefix list providers. The unfilteredtable gains two
 * string helper columns. Setting either filter property reapplies the filter, and the first
 * application fills each row's balance-sheet prefix and a Y/N flag from GLAccountServices.
 */
using System;
using System.Data;
using Sage.AOF;
using Sage.Business.AOF;

namespace Sage.Business.CRE.GeneralLedger
{
	internal abstract class GLPrefixListProviderBase : ListProvider
	{
		/// <summary>
		/// Set after the first fill so later filter changes skip the per-row service calls.
		/// </summary>
		private bool _bInitializedFilterData = false;
		private bool _bShowBalanceSheetPrefixesOnly = false;
		private string _balanceSheetPrefixFilter;

		public GLPrefixListProviderBase(IListProviderFactoryParams param)
		{
			// The comparison ignores case. Assigning through the property applies the filter
			// during construction.
			if (string.Compare(param.ViewName, @"BalanceSheet", true) == 0 || string.Compare(param.ViewName, @"Balance Sheet", true) == 0)
				this.ShowBalanceSheetPrefixesOnly = true;
		}

		[FilterProperty("ShowBalanceSheetPrefixesOnly")]
		private bool ShowBalanceSheetPrefixesOnly
		{
			get
			{
				return _bShowBalanceSheetPrefixesOnly;
			}

			set
			{
				_bShowBalanceSheetPrefixesOnly = value;
				SetRowFilter();
			}
		}

		[FilterProperty("BalanceSheetAccountFilter")]
		private string BalanceSheetPrefixFilter
		{
			get
			{
				return _balanceSheetPrefixFilter;
			}

			set
			{
				_balanceSheetPrefixFilter = value;
				SetRowFilter();
			}
		}

		public override DataTable UnfilteredDataTable
		{
			get
			{
				DataTable dt = base.UnfilteredDataTable;
				// Columns are added only when absent, so repeated reads do not add them twice.
				if (dt.Columns["BSPrefix"] == null)
				{
					dt.Columns.Add("BSPrefix", typeof(string));
					dt.Columns.Add("IsBSPrefix", typeof(string));
				}

				return dt;
			}
		}

		private void SetRowFilter()
		{
			SortableDataView sdv = this.DataView as SortableDataView;
			PrepareForFilter();

			// Balance-sheet-only mode wins when both filter properties are set.
			if (this.ShowBalanceSheetPrefixesOnly)
			{
				// This replaces any existing filter text, so it takes the place of a prefix filter.
				sdv.UnderlyingDataView.RowFilter = "IsBSPrefix = 'Y'";
			}
			else if (!string.IsNullOrEmpty(this.BalanceSheetPrefixFilter))
			{
				// Quotes are doubled so the value stays literal; for example, A'B becomes BSPrefix
				// = 'A''B'.
				sdv.UnderlyingDataView.RowFilter = "BSPrefix = '" + this.BalanceSheetPrefixFilter.Replace("'", "''") + "'";
			}
			else
			{
				sdv.UnderlyingDataView.RowFilter = "";
			}
		}

		private void PrepareForFilter()
		{
			if (!_bInitializedFilterData)
			{
				// Fills the helper columns once. A row is marked Y when its prefix is its own
				// balance-sheet prefix.
				GLAccountServices glAccountServices = new GLAccountServices();
				foreach (DataRow row in this.UnfilteredDataTable.Rows)
				{
					string fullPrefix = row[this.ValueMember] as string;
					string balanceSheetPrefix = glAccountServices.GetBalanceSheetPrefix(fullPrefix);
					row["BSPrefix"] = balanceSheetPrefix;
					// A row whose returned balance-sheet prefix matches its own prefix in any
					// letter case gets Y; any other row gets N.
					row["IsBSPrefix"] = (string.Compare(balanceSheetPrefix, fullPrefix, true) == 0) ? "Y" : "N";
				}

				_bInitializedFilterData = true;
			}
		}
	}
}
