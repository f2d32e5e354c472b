/*
 * Chooses a list provider from the section number in legacy params. Section 0 gets the full
 * account list, and 4, 5, 7 and 8 get base accounts. The remaining listed sections get a prefix
 * list chosen by the configured prefix section count. Non-legacy params yield null, and unlisted
 * numbers throw ArgumentException.
 */
using System;
using System.Data;
using Sage.AOF.Core;
using Sage.Business.AOF;
using Sage.Data.CRE;

namespace Sage.Business.CRE.GeneralLedger
{
	public class GLAccountListProviderFactory : IListProviderFactory
	{
		public IListProvider Create(IListProviderFactoryParams param)
		{
			IListProviderFactoryLegacyParams p = param as IListProviderFactoryLegacyParams;
			if (p == null)
				return null;

			switch (p.SectionNumber)
			{
				case 0: return new GLFullAccountListProvider();

				case 1: return CreatePrefixListProvider(param);
				case 2: return CreatePrefixListProvider(param);
				case 3: return CreatePrefixListProvider(param);
				case 6: return CreatePrefixListProvider(param);
				case 9: return CreatePrefixListProvider(param);
				case 10: return CreatePrefixListProvider(param);
				case 11: return CreatePrefixListProvider(param);

				case 4: return new GLBaseAccountListProvider();
				case 5: return new GLBaseAccountListProvider();
				case 7: return new GLBaseAccountListProvider();
				case 8: return new GLBaseAccountListProvider();

				default: throw new ArgumentException("Invalid GL section number");
			}
		}

		private IListProvider CreatePrefixListProvider(IListProviderFactoryParams param)
		{
			// The section count is queried again for every prefix provider created.
			IEntityService service = EntityServiceFactory.Create((Sage.AOF.ISession)Sage.Data.CRE.CRESessionFactory.GetCRESession());
			DataSet ds = service.GetEntity("GLPrefix", "GLPrefixSectionCount");
			// Takes the first cell of the first row as an int. For example, 2 gives the AB
			// provider, and a count outside 1 to 3 yields null.
			int count = (int)ds.Tables[0].Rows[0][0];
			switch (count)
			{
				case 1:
					return new GLPrefixAListProvider(param);
				case 2:
					return new GLPrefixABListProvider(param);
				case 3:
					return new GLPrefixABCListProvider(param);
				default:
					return null;
			}
		}
	}
}
