/*
 * Configures the shared ListProvider to list GLAccount entities through the GLAccountList
 * operation set. AACCT is both value and display text, with AACCT and ATITLE shown and metadata
 * from GLM_MASTER_ACCOUNT.
 */
using Sage.Business.AOF;

namespace Sage.Business.CRE.GeneralLedger
{
	internal class GLFullAccountListProvider : ListProvider
	{
		public override string ValueMember
		{
			get { return "AACCT"; }
		}

		public override string DisplayMember
		{
			get { return "AACCT"; }
		}

		public override string DisplayMemberVerbose
		{
			get { return "AACCT"; }
		}

		protected override string EntityName
		{
			get { return "GLAccount"; }
		}

		protected override string OperationSet
		{
			get { return "GLAccountList"; }
		}

		public override string MetaDataTableName
		{
			get { return "GLM_MASTER_ACCOUNT"; }
		}

		protected override string VisibleColumns
		{
			get { return "AACCT, ATITLE"; }
		}
	}
}
