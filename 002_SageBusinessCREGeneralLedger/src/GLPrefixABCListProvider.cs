/*
 * Lists GLPrefix entities through GLPrefixABCList, which the factory picks when the section count
 * is 3. PCPRFX is value and display text, with PCPRFX and PCDESC shown. The base class adds
 * balance-sheet filtering from the view name passed in.
 */
using Sage.AOF;
using Sage.Business.AOF;

namespace Sage.Business.CRE.GeneralLedger
{
	internal class GLPrefixABCListProvider : GLPrefixListProviderBase
	{
		public GLPrefixABCListProvider(IListProviderFactoryParams param)
			: base(param)
		{
		}

		public override string ValueMember
		{
			get { return "PCPRFX"; }
		}

		public override string DisplayMember
		{
			get { return "PCPRFX"; }
		}

		public override string DisplayMemberVerbose
		{
			get { return "PCPRFX"; }
		}

		protected override string EntityName
		{
			get { return "GLPrefix"; }
		}

		protected override string OperationSet
		{
			get { return "GLPrefixABCList"; }
		}

		public override string MetaDataTableName
		{
			get { return "GLM_MASTER_ACCOUNT_PREFIX_ABC"; }
		}

		protected override string VisibleColumns
		{
			get { return "PCPRFX, PCDESC"; }
		}
	}
}
