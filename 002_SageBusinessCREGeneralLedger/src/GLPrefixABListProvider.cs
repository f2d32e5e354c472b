/*
 * Lists GLPrefix entities through GLPrefixABList, which the factory picks when the section count
 * is 2. PBPRFX is value and display text, with PBPRFX and PBDESC shown. The base class adds
 * balance-sheet filtering from the view name passed in.
 */
using Sage.AOF;
using Sage.Business.AOF;

namespace Sage.Business.CRE.GeneralLedger
{
	internal class GLPrefixABListProvider : GLPrefixListProviderBase
	{
		public GLPrefixABListProvider(IListProviderFactoryParams param)
			: base(param)
		{
		}

		public override string ValueMember
		{
			get { return "PBPRFX"; }
		}

		public override string DisplayMember
		{
			get { return "PBPRFX"; }
		}

		public override string DisplayMemberVerbose
		{
			get { return "PBPRFX"; }
		}

		protected override string EntityName
		{
			get { return "GLPrefix"; }
		}

		protected override string OperationSet
		{
			get { return "GLPrefixABList"; }
		}

		public override string MetaDataTableName
		{
			get { return "GLM_MASTER_ACCOUNT_PREFIX_AB"; }
		}

		protected override string VisibleColumns
		{
			get { return "PBPRFX, PBDESC"; }
		}
	}
}
