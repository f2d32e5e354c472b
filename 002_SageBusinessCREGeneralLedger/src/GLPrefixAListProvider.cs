/*
 * Lists GLPrefix entities through GLPrefixAList, which the factory picks when the section count is
 * 1. PAPRFX is value and display text, with PAPRFX and PADESC shown. The base class adds
 * balance-sheet filtering from the view name passed in.
 */
using Sage.AOF;
using Sage.Business.AOF;

namespace Sage.Business.CRE.GeneralLedger
{
	internal class GLPrefixAListProvider : GLPrefixListProviderBase
	{
		public GLPrefixAListProvider(IListProviderFactoryParams param)
			: base(param)
		{
		}

		public override string ValueMember
		{
			get { return "PAPRFX"; }
		}

		public override string DisplayMember
		{
			get { return "PAPRFX"; }
		}

		public override string DisplayMemberVerbose
		{
			get { return "PAPRFX"; }
		}

		protected override string EntityName
		{
			get { return "GLPrefix"; }
		}

		public override string MetaDataTableName
		{
			get { return "GLM_MASTER_ACCOUNT_PREFIX_A"; }
		}

		protected override string OperationSet
		{
			get { return "GLPrefixAList"; }
		}

		protected override string VisibleColumns
		{
			get { return "PAPRFX, PADESC"; }
		}
	}
}
