/*
 * Validates GL account numbers as they are typed into a configured column. Only when the working
 * set is a TaskSession does activation set the agent's parameters, hook ColumnChanging on its data
 * table and fetch the shared GLValidator. Each non-empty proposed value of AccountColumn is
 * validated, and the results are passed to ProcessStatus along with the change event, before the
 * value is stored.
 */
using System.ComponentModel;
using System.Data;

using Sage.Business.CRE.GeneralLedger.CommonServices;
using Sage.Business.CRE.GeneralLedger.GeneralLedgerServices;
using Sage.Business.CRE.BusinessObjects;
using Sage.AOF;

namespace Sage.Business.CRE.GeneralLedger
{
	public class GLAccountValdationAgent : Sage.Business.AOF.EntityRulesAgent
	{
		private GLValidator		_glv;	
		private string			_accountColumn	="";		

		[Description("GL account column name")]
		public string AccountColumn
		{
			get{return _accountColumn;}
			set{_accountColumn = value;}
		}
		
		public GLAccountValdationAgent()
		{			
			
		}

		protected override void OnActivate()
		{		
			// Outside a TaskSession no handler is attached and _glv stays null.
			if(this.workingSet is TaskSession)
			{
				SetParameters(this);
				dataTable.ColumnChanging += new DataColumnChangeEventHandler(_ColumnChanging);
				_glv = GLValidator.Instance();					
			}
		}			

		private void _ColumnChanging(object sender, DataColumnChangeEventArgs e)
		{		
				if(e.Column.ColumnName==AccountColumn)
				{
					_ValidateAccount(e);					
				}			
		}	
		
		private void _ValidateAccount(DataColumnChangeEventArgs e)
		{			
			CommonServiceResults csr = new CommonServiceResults();
			string accountNumber = "";		
		
			if(e.Column.ColumnName==AccountColumn)
			{
				accountNumber= e.ProposedValue.ToString();
			}
			
			// Empty values, including DBNull, whose ToString is empty, skip validation entirely.
			if(accountNumber.Length > 0)
			{				
				_glv.ValidateAccount(accountNumber, ref csr);
				_glv.ProcessStatus( this.workingSet as TaskSession,
					csr, e);
			}
		}
	}
}
