/*
 * Configures the shared ListProvider to list GLBaseAccount entities through the GLBaseAccountList
 * operation set. BSBASE serves as stored value and display text, with BSBASE and BSTITLE shown and
 * metadata from GLM_MASTER_BASE_ACCOUNT.
 */
using Sage.Business.AOF;

namespace Sage.Business.CRE.GeneralLedger
{
	internal class GLBaseAccountListProvider : ListProvider
	{
		public override string ValueMember
		{
			get { return "BSBASE"; }
		}

		public override string DisplayMember
		{
			get { return "BSBASE"; }
		}

		public override string DisplayMemberVerbose
		{
			get { return "BSBASE"; }
		}

		protected override string EntityName
		{
			get { return "GLBaseAccount"; }
		}

		protected override string OperationSet
		{
			get { return "GLBaseAccountList"; }
		}

		public override string MetaDataTableName
		{
			get { return "GLM_MASTER_BASE_ACCOUNT"; }
		}

		protected override string VisibleColumns
		{
			get { return "BSBASE, BSTITLE"; }
		}
	}
}
