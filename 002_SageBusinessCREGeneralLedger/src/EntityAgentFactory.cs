/*
 * Builds, on request, the agent pipeline for a general ledger command id. GetAgent switches on the
 * id. Each case either configures a single agent or chains several into a CompositeAgent, often by
 * reading one of the private static properties below. Every such property builds a new agent graph
 * on each read, so calls share no state. Ledger data moves between agents by data set, table and
 * parameter names, mostly the "GLData" set, so a read path and its matching write path must use
 * the same names. Many reads and writes first ask DataFolderConfigurationService whether the
 * master GLM file exists, then call a GLM-side or configuration-side command on GL_Entity_Commands
 * whose name matches a case in this switch.
 */
using System;
using System.Collections;
using System.Data;
using System.Runtime.CompilerServices;
using Sage.AOF;
using Sage.Business.AOF;
using Sage.Business.Shared;
using Sage.Business.CRE.SetupCentral;
using Sage.CRE.GeneralLedger.Public;
using Sage.CRE.JobCost.Public;
using Sage.Data.AOF;

namespace Sage.Business.CRE.GeneralLedger
{
	/// <summary>
	/// AOF Agent Factory used by the General Ledger's IEntityService.
	/// </summary>
	public class EntityAgentFactory : IAgentFactory
	{
		#region IAgentFactory Implementation

		/// <summary>
		/// Called to construct the requested IAgent class.
		/// </summary>
		/// <param name="agentId">The requested agent's unique id.</param>
		public IAgent GetAgent(string agentId)
		{
			// Starts as null, and the switch has no default case. An id that matches no case is
			// therefore returned as null rather than raising an error. Most cases assign and
			// break, so the single return after the switch hands back whatever was built.
			IAgent agent = null;

			// Matching is exact and case-sensitive, as a C# switch on a string is. Some ids are
			// passed straight through as the database command name (GetPrefixA, GetPrefixAB,
			// GetPrefixABC, GetPrefixACount, GetBaseAccountsCount). Renaming one of those cases
			// also renames the command it runs. Other ids are names that agents elsewhere in this
			// file call through GL_Entity_Commands, so the string literals must stay in step.
			switch (agentId)
			{
					#region GL Accounting Periods

				case "GetAccountingPeriods":
					// Builds the two-column accounting period table in memory and then lets each
					// installed application adjust it. GL itself reads nothing from the database
					// for this id.
					agent = GetAccountingPeriodAgent;
					break;

				case "UpdateAccountingPeriods":
					// The update is carried out entirely by per-application callers. Each one runs
					// only when its application reports as installed, and none writes GL tables
					// directly.
					agent = UpdateAccountingPeriodsAgent;
					break;

					#endregion

					#region GL Custom Account File Methods

				case "GetIntercompanyAccounts":
					// Produces an empty one-row table of intercompany payable and receivable base
					// accounts. The applications with an active GL interface then fill it.
					agent = GetIntercompanyAccountsAgent;
					break;

				case "UpdateIntercompanyAccounts":
					// Writes go only to the applications with an active interface to GL, and each
					// uses its own update command.
					agent = UpdateIntercompanyAccountsAgent;
					break;

				case "GetGLCompanies":
					// Reads companies from the GLM file when master.GLM exists, and otherwise from
					// configuration.
					agent = GetCompaniesAgent;
					break;

				case "UpdateGLCompanies":
					// Validates the companies table against its metadata before choosing the GLM
					// write or the configuration write.
					agent = UpdateCompaniesAgent;
					break;

				case "GetGLDivisions":
					// Reads divisions through the same existence check on master.GLM as companies.
					agent = GetDivisionsAgent;
					break;

				case "UpdateGLDivisions":
					// Validates the divisions table, then writes it to GLM or to configuration
					// depending on whether master.GLM exists.
					agent = UpdateDivisionsAgent;
					break;

				case "GetGLBaseAccounts":
					// Besides the GLM-or-configuration read, this pipeline adds an intercompany
					// checkbox step on the GLBaseAccounts table.
					agent = GetBaseAccountsAgent;
					break;

				case "UpdateGLBaseAccounts":
					// Validates base accounts against GLM_MASTER_BASE_ACCOUNT metadata, then
					// writes them to GLM or to configuration.
					agent = UpdateBaseAccountsAgent;
					break;

				case "GetAccounts":
					// A single read of every account into the accounts table, with no parent data
					// set named.
					agent = GetAccountsAgent;
					break;

				case "CreateGLM":
					// CreateGLM chains three steps. A non-query command creates the GLM
					// structures. The fiscal controls header is then initialized, followed by the
					// account format header. The creation step is added first because both
					// initializers read their table from the database before filling and writing
					// it back.
					CompositeAgent createGLM = new CompositeAgent();
					ExecuteNonQueryCommandAgent glmCreator = new ExecuteNonQueryCommandAgent();
					glmCreator.CommandGroup = "CRE_GL_DbCommands";
					glmCreator.Command = "CreateGLM";
					createGLM.AddAgent(glmCreator);
					// Each initializer is itself a read, an in-memory initializer and a write,
					// built from the same properties that serve GetFiscalControls and the account
					// format update.
					createGLM.AddAgent(InitializeFiscalControlsHeader);
					createGLM.AddAgent(InitializeAccountFormatHeader);
					agent = createGLM;
					break;
					#endregion

					#region GL Custom System Folder File Methods

				case "GetFiscalControls":
					// Returns at once instead of setting agent and breaking. The result is
					// identical, because the method would only return agent after the switch
					// anyway.
					return GetFiscalControlsAgent;

				case "UpdateFiscalControls":
					return UpdateFiscalControlsAgent;

					#endregion

					#region GL Custom File Methods on GLM's Folder

				case "GetGLDefaultAccounts":
					// Reads default accounts from GLM or from configuration, then validates them
					// against GLM_MASTER_FISCAL_CONTROLS.
					agent = GetGLDefaultAccountsAgent;
					break;

				case "UpdateDefaultAccounts":
					// The id here is UpdateDefaultAccounts, not UpdateGLDefaultAccounts.
					// PersistDefaultGLAccountsAgent calls it by exactly this name through
					// GL_Entity_Commands.
					agent = UpdateGLDefaultAccountsAgent;
					break;

				case "GetJournals":
					CompositeAgent getJournalsAgent = new CompositeAgent();
					// Loads every journal with the AllJournals command into GLData under the
					// journals table name. The validator below is bound to that same data set and
					// table.
					GetDataAgent journalsAgent = new GetDataAgent();
					journalsAgent.CommandGroup = "CRE_GL_DbCommands";
					journalsAgent.Command = "AllJournals";
					journalsAgent.ParentDataSetName = "GLData";
					journalsAgent.ResultingTableName = GLServiceConstants.JournalsTableName;
					getJournalsAgent.AddAgent(journalsAgent);

					// Add error messages for required columns = JNNAME, JNDESC, JNTYPE, JNPRFX
					MetaDataTableEventValidatorAgent journalsEventValidatorAgent = new MetaDataTableEventValidatorAgent();
					// The event validator takes its required-column rules from the
					// GLM_MASTER_JOURNAL metadata and attaches errors to the rows of the loaded
					// table.
					journalsEventValidatorAgent.DataTableName = GLServiceConstants.JournalsTableName;
					journalsEventValidatorAgent.DataSetName = "GLData";
					journalsEventValidatorAgent.SourceTableName = "GLM_MASTER_JOURNAL";

					getJournalsAgent.AddAgent(journalsEventValidatorAgent);

					agent = getJournalsAgent;
					break;

				case "UpdateJournals":
					CompositeAgent updateJournalsAgent = new CompositeAgent();

					// Validation against the metadata is added ahead of the write, so the rows are
					// checked before the database update.
					MetaDataTableValidatorAgent journalsValidatorAgent = new MetaDataTableValidatorAgent();
					journalsValidatorAgent.DataTableName = GLServiceConstants.JournalsTableName;
					journalsValidatorAgent.DataSetName = "GLData";
					journalsValidatorAgent.SourceTableName = "GLM_MASTER_JOURNAL";
					updateJournalsAgent.AddAgent(journalsValidatorAgent);

					// Writes with the same AllJournals command and the same GLData and journals
					// table names used by GetJournals. A mismatch would leave the writer looking
					// for a table the reader never created.
					UpdateFromDataTableAgent updateJournalsVT = new UpdateFromDataTableAgent();
					updateJournalsVT.CommandGroup = "CRE_GL_DbCommands";
					updateJournalsVT.Command = "AllJournals";
					updateJournalsVT.DataSetName = "GLData";
					updateJournalsVT.DataTableName = GLServiceConstants.JournalsTableName;
					updateJournalsAgent.AddAgent(updateJournalsVT);

					agent = updateJournalsAgent;
					break;

				case "PrefillGLAccountsFromConfiguration":
					// Three stages are added in this order. Existing default accounts are gathered
					// from GL and the interfaced applications, then filled from configuration,
					// then persisted by each side. Each stage is a composite built fresh by its
					// own property.
					CompositeAgent prefillDefaultAccountsAgent = new CompositeAgent();

					prefillDefaultAccountsAgent.AddAgent(GetDefaultGLAccountsAgent);
					prefillDefaultAccountsAgent.AddAgent(UpdateDefaultGLAccountsAgent);
					prefillDefaultAccountsAgent.AddAgent(PersistDefaultGLAccountsAgent);

					agent = prefillDefaultAccountsAgent;
					break;

					#endregion

					#region GL Custom File Methods on GLD's Folder

				case "CloseAllPriorPeriods":
					// Runs DoCloseAllPriorPeriods only when master.GLM exists. No OnFailure
					// command is configured, so this agent names nothing to call when the file is
					// missing.
					ConditionalServiceCallerAgent glmConditionalCallerAgent = new ConditionalServiceCallerAgent();
					glmConditionalCallerAgent.Service = "DataFolderConfigurationService";
					glmConditionalCallerAgent.Command = "FileExists";
					glmConditionalCallerAgent.InputParams.Add("@filename", "master");
					glmConditionalCallerAgent.InputParams.Add("@extension", "GLM");
					glmConditionalCallerAgent.ConditionalReturnParamName = "FileExists";
					glmConditionalCallerAgent.ConditionSuccessValue = "true";
					glmConditionalCallerAgent.OnSuccess.Service = "GL_Entity_Commands";
					glmConditionalCallerAgent.OnSuccess.Command = "DoCloseAllPriorPeriods";

					agent = glmConditionalCallerAgent;
					break;
				case "DoCloseAllPriorPeriods":
					//Relies on master file existance for GLM and GLD
					CompositeAgent closeAllPriorFiscalEntitiesCompositeAgent = new CompositeAgent();
					ExecuteNonQueryCommandAgent closePrefixAFiscalEntitiesAgent = new ExecuteNonQueryCommandAgent();
					closePrefixAFiscalEntitiesAgent.Command = "ClosePrefixAFiscalEntityPriorPeriods";
					closePrefixAFiscalEntitiesAgent.CommandGroup = "CRE_GL_DbCommands";
					// Each step has its own InstanceName, which keeps the steps distinguishable
					// although several share a command group.
					closePrefixAFiscalEntitiesAgent.InstanceName = "CloseAllPriorPeriods_ClosePrefixAFiscalEntities";

					GetDataAgent getPrefixABFiscalEntitiesAgent = new GetDataAgent();
					getPrefixABFiscalEntitiesAgent.InstanceName = "CloseAllPriorPeriods_GetPrefixABFiscalEntityPeriodInfo";
					getPrefixABFiscalEntitiesAgent.CommandGroup = "CRE_GL_DbCommands";
					getPrefixABFiscalEntitiesAgent.Command = "PrefixABFiscalEntityPeriodInfo";
					getPrefixABFiscalEntitiesAgent.ParentDataSetName = "GLData";
					// The prefix AB period rows land in the GLDivisions table of GLData, the same
					// table name the division screens use.
					getPrefixABFiscalEntitiesAgent.ResultingTableName = "GLDivisions";

					closeAllPriorFiscalEntitiesCompositeAgent.AddAgent(closePrefixAFiscalEntitiesAgent);
					closeAllPriorFiscalEntitiesCompositeAgent.AddAgent(getPrefixABFiscalEntitiesAgent);
					// This agent sits between the read and the write. Whatever it changes in
					// GLData.GLDivisions is what the update that follows persists.
					closeAllPriorFiscalEntitiesCompositeAgent.AddAgent(new CloseAllPriorPeriodsForPrefixABFiscalEntitiesAgent());

					UpdateFromDataTableAgent persistPrefixABFiscalEntitiesAgent = new UpdateFromDataTableAgent();
					persistPrefixABFiscalEntitiesAgent.InstanceName = "CloseAllPriorPeriods_UpdatePrefixABFiscalEntityPeriodInfo";
					// Data set and Table names should match the ones used in the get, since this is in an input/output parameter
					persistPrefixABFiscalEntitiesAgent.DataSetName = getPrefixABFiscalEntitiesAgent.ParentDataSetName;
					persistPrefixABFiscalEntitiesAgent.DataTableName = getPrefixABFiscalEntitiesAgent.ResultingTableName;
					persistPrefixABFiscalEntitiesAgent.CommandGroup = "CRE_GL_DbCommands";
					// The write uses PrefixABFiscalEntityPeriodInfo, the same command the read
					// used, so one command definition serves both directions.
					persistPrefixABFiscalEntitiesAgent.Command = "PrefixABFiscalEntityPeriodInfo";

					closeAllPriorFiscalEntitiesCompositeAgent.AddAgent(persistPrefixABFiscalEntitiesAgent);

					agent = closeAllPriorFiscalEntitiesCompositeAgent;
					break;

				case "GetPrefixSectionCount":
					// Returns a single value under the object name PrefixSectionCount rather than
					// a table.
					GetScalarDataAgent prefixSectionCountAgent = new GetScalarDataAgent();
					prefixSectionCountAgent.CommandGroup = "CRE_GL_DbCommands";
					prefixSectionCountAgent.Command = "GetPrefixSectionCount";
					prefixSectionCountAgent.ResultingObjectName = "PrefixSectionCount";
					agent = prefixSectionCountAgent;
					break;

				case "GetPrefixA":
				case "GetPrefixAB":
				case "GetPrefixABC":
					// The three ids fall through to one builder and agentId becomes the command.
					// All three results go into the same prefix table name, so that name does not
					// record which depth was read. No ParentDataSetName is set here, unlike the
					// GLData reads.
					GetDataAgent prefixABCAgent = new GetDataAgent();
					prefixABCAgent.CommandGroup = "CRE_GL_DbCommands";
					prefixABCAgent.Command = agentId;
					prefixABCAgent.ResultingTableName = GLServiceConstants.PrefixTableName;
					agent = prefixABCAgent;
					break;

				case "GetProviderBaseAccounts":
					// Uses the same AllBaseAccounts command as GetGLBaseAccounts_FromGLM. The
					// result goes into the base accounts table constant without a parent data set,
					// not into GLData.GLBaseAccounts.
					GetDataAgent baseAccountsProvidersAgent = new GetDataAgent();
					baseAccountsProvidersAgent.CommandGroup = "CRE_GL_DbCommands";
					baseAccountsProvidersAgent.Command = "AllBaseAccounts";
					baseAccountsProvidersAgent.ResultingTableName = GLServiceConstants.BaseAccountsTableName;
					agent = baseAccountsProvidersAgent;
					break;

				case "GetPrefixACount":
					// The id is also the command name, and the count comes back as PrefixACount.
					GetScalarDataAgent prefixACountAgent = new GetScalarDataAgent();
					prefixACountAgent.CommandGroup = "CRE_GL_DbCommands";
					prefixACountAgent.Command = agentId;
					prefixACountAgent.ResultingObjectName = "PrefixACount";
					agent = prefixACountAgent;
					break;

				case "GetBaseAccountsCount":
					// The id doubles as the command, and the result object is BaseAccountsCount.
					GetScalarDataAgent baseAccountsCountAgent = new GetScalarDataAgent();
					baseAccountsCountAgent.CommandGroup = "CRE_GL_DbCommands";
					baseAccountsCountAgent.Command = agentId;
					baseAccountsCountAgent.ResultingObjectName = "BaseAccountsCount";
					agent = baseAccountsCountAgent;
					break;

				case "GLBaseAccountsCountForBaseAccountId":
					// Here the id and the command differ: this id runs
					// GetBaseAccountsCountForBaseAccountId. The base account unique-id validator
					// calls this id and reads BaseAccountsCount, so that name has to stay the
					// same.
					GetScalarDataAgent baseAccountsCountForIdAgent = new GetScalarDataAgent();
					baseAccountsCountForIdAgent.CommandGroup = "CRE_GL_DbCommands";
					baseAccountsCountForIdAgent.Command = "GetBaseAccountsCountForBaseAccountId";
					baseAccountsCountForIdAgent.ResultingObjectName = "BaseAccountsCount";
					agent = baseAccountsCountForIdAgent;
					break;

				case "GLDivisionsCountForDivisionId":
					// Called by the divisions unique-id validator, with PBPRFX mapped to
					// @divisionId. The count comes back as DivisionsCount.
					GetScalarDataAgent divisionsCountAgent = new GetScalarDataAgent();
					divisionsCountAgent.CommandGroup = "CRE_GL_DbCommands";
					divisionsCountAgent.Command = "GetDivisionsCountForDivisionId";
					divisionsCountAgent.ResultingObjectName = "DivisionsCount";
					agent = divisionsCountAgent;
					break;

				case "GLCompaniesCountForCompanyId":
					// Called by the companies unique-id validator, with PAPRFX mapped to
					// @companyId. The count comes back as CompaniesCount.
					GetScalarDataAgent companiesCountAgent = new GetScalarDataAgent();
					companiesCountAgent.CommandGroup = "CRE_GL_DbCommands";
					companiesCountAgent.Command = "GetCompaniesCountForCompanyId";
					companiesCountAgent.ResultingObjectName = "CompaniesCount";
					agent = companiesCountAgent;
					break;

				case "GLPrefixAIntercompanyConflictCount":
					// The prefix A and prefix B conflict counts write to the same result name,
					// GLIntercompanyConflictCount. A caller reading that name gets the value from
					// whichever id it invoked.
					GetScalarDataAgent prefixAConflictCountAgent = new GetScalarDataAgent();
					prefixAConflictCountAgent.CommandGroup = "CRE_GL_DbCommands";
					prefixAConflictCountAgent.Command = "PrefixAIntercompanyConflicts";
					prefixAConflictCountAgent.ResultingObjectName = "GLIntercompanyConflictCount";
					agent = prefixAConflictCountAgent;
					break;

				case "GLPrefixBIntercompanyConflictCount":
					// Same result name as the prefix A count, but run with
					// PrefixBIntercompanyConflicts.
					GetScalarDataAgent prefixBConflictCountAgent = new GetScalarDataAgent();
					prefixBConflictCountAgent.CommandGroup = "CRE_GL_DbCommands";
					prefixBConflictCountAgent.Command = "PrefixBIntercompanyConflicts";
					prefixBConflictCountAgent.ResultingObjectName = "GLIntercompanyConflictCount";
					agent = prefixBConflictCountAgent;
					break;

				case "GLPrefixAIntercompanyUpdate":
					// A non-query command with no input or return names configured here. Any
					// parameters it needs must already be in the working set when it runs.
					ExecuteNonQueryCommandAgent prefixAIntercompanyUpdateAgent = new ExecuteNonQueryCommandAgent();
					prefixAIntercompanyUpdateAgent.CommandGroup = "CRE_GL_DbCommands";
					prefixAIntercompanyUpdateAgent.Command = "UpdatePrefixAIntercompany";
					agent = prefixAIntercompanyUpdateAgent;

					break;
				
				case "GLPrefixBIntercompanyUpdate":
					// The prefix B counterpart of the prefix A intercompany update.
					ExecuteNonQueryCommandAgent prefixBIntercompanyUpdateAgent = new ExecuteNonQueryCommandAgent();
					prefixBIntercompanyUpdateAgent.CommandGroup = "CRE_GL_DbCommands";
					prefixBIntercompanyUpdateAgent.Command = "UpdatePrefixBIntercompany";
					agent = prefixBIntercompanyUpdateAgent;

					break;
				case "GetFieldCodeSectionLength":
					// Uses the CRE_System_Commands group rather than CRE_GL_DbCommands, and
					// returns a single value named FieldCodeSectionLength.
					GetScalarDataAgent fieldCodeSectionLengthAgent = new GetScalarDataAgent();
					fieldCodeSectionLengthAgent.CommandGroup = "CRE_System_Commands";
					fieldCodeSectionLengthAgent.Command = "GetFieldCodeSectionLength";
					fieldCodeSectionLengthAgent.ResultingObjectName = "FieldCodeSectionLength";

					agent = fieldCodeSectionLengthAgent;
					break;

				case "GLUses13PeriodAccounting_Summarized":
					// When master.GLM exists, runs GLUses13PeriodAccounting_FromGLM and takes back
					// its four counts. GLUse13PeriodAccountingAgent is then added to work on them.
					CompositeAgent glUsed13PeriodAgent_Summarized = new CompositeAgent();
					ConditionalServiceCallerAgent glmDataFileConditionalAgent = new ConditionalServiceCallerAgent();
					glmDataFileConditionalAgent.Service = "DataFolderConfigurationService";
					glmDataFileConditionalAgent.Command = "FileExists";
					glmDataFileConditionalAgent.InputParams.Add("@filename", "master");
					glmDataFileConditionalAgent.InputParams.Add("@extension", "GLM");
					glmDataFileConditionalAgent.ConditionalReturnParamName = "FileExists";
					glmDataFileConditionalAgent.ConditionSuccessValue = "true";
					glmDataFileConditionalAgent.OnSuccess.Service = "GL_Entity_Commands";
					glmDataFileConditionalAgent.OnSuccess.Command = "GLUses13PeriodAccounting_FromGLM";
					// These four return names must match the ResultingObjectName values set in the
					// GLUses13PeriodAccounting_FromGLM case, otherwise nothing is carried back.
					glmDataFileConditionalAgent.OnSuccess.ReturnParams.Add("Control_U13PA");
					glmDataFileConditionalAgent.OnSuccess.ReturnParams.Add("PrefixA_U13PA");
					glmDataFileConditionalAgent.OnSuccess.ReturnParams.Add("PrefixAB_U13PA");
					glmDataFileConditionalAgent.OnSuccess.ReturnParams.Add("PrefixABC_U13PA");
					glUsed13PeriodAgent_Summarized.AddAgent(glmDataFileConditionalAgent);
					// Added after the conditional caller, so the counts are in place when it
					// works. No OnFailure command is set, so without a GLM file this agent gets no
					// counts from the caller.
					glUsed13PeriodAgent_Summarized.AddAgent(new GLUse13PeriodAccountingAgent());
					agent = glUsed13PeriodAgent_Summarized;
					break;

				case "GLUses13PeriodAccounting_FromGLM":
					CompositeAgent glUsed13PeriodAgent_FromGLM = new CompositeAgent();
					// Four scalar queries: the control record, then prefix A, AB and ABC. Each
					// result name is one that the Summarized case asks to have returned.
					GetScalarDataAgent control_U13PA = new GetScalarDataAgent();
					control_U13PA.CommandGroup = "CRE_GL_DbCommands";
					control_U13PA.Command = "GetControlU13PACount";
					control_U13PA.ResultingObjectName = "Control_U13PA";
					glUsed13PeriodAgent_FromGLM.AddAgent(control_U13PA);

					GetScalarDataAgent prefixA_U13PA = new GetScalarDataAgent();
					prefixA_U13PA.CommandGroup = "CRE_GL_DbCommands";
					prefixA_U13PA.Command = "GetPrefixAU13PACount";
					prefixA_U13PA.ResultingObjectName = "PrefixA_U13PA";
					glUsed13PeriodAgent_FromGLM.AddAgent(prefixA_U13PA);

					GetScalarDataAgent prefixAB_U13PA = new GetScalarDataAgent();
					prefixAB_U13PA.CommandGroup = "CRE_GL_DbCommands";
					prefixAB_U13PA.Command = "GetPrefixABU13PACount";
					prefixAB_U13PA.ResultingObjectName = "PrefixAB_U13PA";
					glUsed13PeriodAgent_FromGLM.AddAgent(prefixAB_U13PA);

					GetScalarDataAgent prefixABC_U13PA = new GetScalarDataAgent();
					prefixABC_U13PA.CommandGroup = "CRE_GL_DbCommands";
					prefixABC_U13PA.Command = "GetPrefixABCU13PACount";
					prefixABC_U13PA.ResultingObjectName = "PrefixABC_U13PA";
					glUsed13PeriodAgent_FromGLM.AddAgent(prefixABC_U13PA);

					agent = glUsed13PeriodAgent_FromGLM;
					break;

					#endregion

					#region GL Custom File Methods on GLM

				case "GetGLDefaultAccounts_FromGLM":
					// Reads the default accounts row from GLM into GLData.GLDefaultAccounts.
					// UpdateGLDefaultAccounts_InGLM writes the same table back with the same
					// command.
					GetDataAgent GetGLDefaultAccountFromGLM = new GetDataAgent();
					GetGLDefaultAccountFromGLM.CommandGroup = "CRE_GL_DbCommands";
					GetGLDefaultAccountFromGLM.Command = "DefaultGLAccounts";
					GetGLDefaultAccountFromGLM.ParentDataSetName = "GLData";
					GetGLDefaultAccountFromGLM.ResultingTableName = "GLDefaultAccounts";
					agent = GetGLDefaultAccountFromGLM;
					break;

				case "GetGLDefaultAccounts_FromConfig":
					// Loads only SPSACCT and REACCT of GLM_MASTER_FISCAL_CONTROLS from
					// configuration into the GLDefaultAccounts table. The UpdateID
					// GLDefaultAccounts is the same one the configuration updater uses, which ties
					// the loaded data to its saved form.
					CustomFileConfigLoaderAgent GetGLDefaultAccountFromConfig = new CustomFileConfigLoaderAgent();

					GetGLDefaultAccountFromConfig.SourceTableName = "GLM_MASTER_FISCAL_CONTROLS";
					GetGLDefaultAccountFromConfig.Columns.AddRange(
							new string[] { 
					"SPSACCT", 
					"REACCT"});
					// The data set and table names appear twice here, once for this agent and once
					// for the domain service. Both pairs match the names that the GLM path
					// produces.
					GetGLDefaultAccountFromConfig.DataSetName = "GLData";
					GetGLDefaultAccountFromConfig.DataTableName = "GLDefaultAccounts";
					GetGLDefaultAccountFromConfig.FileAbbreviation = "GLM";
					GetGLDefaultAccountFromConfig.UpdateID = "GLDefaultAccounts";
					GetGLDefaultAccountFromConfig.DomainServiceDataSetName = "GLData";
					GetGLDefaultAccountFromConfig.DomainServiceDataTableName = "GLDefaultAccounts";
					agent = GetGLDefaultAccountFromConfig;
					break;

				case "UpdateGLDefaultAccounts_InGLM":
					// The GLM-side write that the configuration updater below names as its
					// UpdateCommand.
					UpdateFromDataTableAgent UpdateGLDefaultAccountInGLM = new UpdateFromDataTableAgent();
					UpdateGLDefaultAccountInGLM.CommandGroup = "CRE_GL_DbCommands";
					UpdateGLDefaultAccountInGLM.Command = "DefaultGLAccounts";
					UpdateGLDefaultAccountInGLM.DataSetName = "GLData";
					UpdateGLDefaultAccountInGLM.DataTableName = "GLDefaultAccounts";
					agent = UpdateGLDefaultAccountInGLM;
					break;

				case "UpdateGLDefaultAccounts_InConfig":
					// Calls back into GL_Entity_Commands through two commands. GetCommand names
					// the GLM read and UpdateCommand names the GLM write. Renaming either case
					// breaks this link.
					CustomFileConfigUpdaterAgent UpdateGLDefaultAccountInConfig = new CustomFileConfigUpdaterAgent();
					UpdateGLDefaultAccountInConfig.DataSetName = "GLData";
					UpdateGLDefaultAccountInConfig.DataTableName = "GLDefaultAccounts";
					UpdateGLDefaultAccountInConfig.FileAbbreviation = "GLM";
					UpdateGLDefaultAccountInConfig.UpdateID = "GLDefaultAccounts";
					UpdateGLDefaultAccountInConfig.DomainServiceName = "GL_Entity_Commands";
					UpdateGLDefaultAccountInConfig.GetCommand = "GetGLDefaultAccounts_FromGLM";
					UpdateGLDefaultAccountInConfig.UpdateCommand = "UpdateGLDefaultAccounts_InGLM";
					UpdateGLDefaultAccountInConfig.DomainServiceDataSetName = "GLData";
					UpdateGLDefaultAccountInConfig.DomainServiceDataTableName = "GLDefaultAccounts";
					agent = UpdateGLDefaultAccountInConfig;
					break;

					#endregion

					#region GL Company Custom File Methods

				case "GetGLCompanies_FromGLM":
					// The GLM company read chains four agents: load the rows, attach metadata
					// validation, manage row changes and deletions, then check company ids for
					// uniqueness.
					CompositeAgent GetGLCompanyFromGLMAgent = new CompositeAgent();

					GetDataAgent GetGLCompanyFromGLM = new GetDataAgent();
					GetGLCompanyFromGLM.CommandGroup = "CRE_GL_DbCommands";
					GetGLCompanyFromGLM.Command = "AllCompanies";
					GetGLCompanyFromGLM.ParentDataSetName = "GLData";
					GetGLCompanyFromGLM.ResultingTableName = "GLCompanies";
					GetGLCompanyFromGLMAgent.AddAgent(GetGLCompanyFromGLM);

					MetaDataTableEventValidatorAgent companiesEventValidatorAgentGLM = new MetaDataTableEventValidatorAgent();
					companiesEventValidatorAgentGLM.DataSetName = "GLData";
					companiesEventValidatorAgentGLM.DataTableName = "GLCompanies";
					companiesEventValidatorAgentGLM.SourceTableName =
						"GLM_MASTER_ACCOUNT_PREFIX_A";

					GetGLCompanyFromGLMAgent.AddAgent(companiesEventValidatorAgentGLM);

					// Add message of RowChanged event for all changed and delete rows.
					RowManagementAgent rowManagementAgentAllCompanies = new RowManagementAgent();
					rowManagementAgentAllCompanies.DataSet = "GLData";
					rowManagementAgentAllCompanies.TableName = "GLCompanies";
					rowManagementAgentAllCompanies.SourceTableName = "GLM_MASTER_ACCOUNT_PREFIX_A";
					rowManagementAgentAllCompanies.InstanceName = "CompaniesRowManagementAgent";
					// ExpectRowsDeleted applies to row deletion, so removed company rows are also
					// handled by this agent.
					rowManagementAgentAllCompanies.ManageRowDeletion =
						RowManagementAgent.RowDeletionManagement.ExpectRowsDeleted;

					GetGLCompanyFromGLMAgent.AddAgent(rowManagementAgentAllCompanies);

					// On the GLM path, company ids are checked against stored data by calling
					// GLCompaniesCountForCompanyId: the PAPRFX column is passed in as @companyId,
					// and the result is read back from CompaniesCount. The configuration path
					// checks in memory only.
					UniqueIDValidationAgent uniqueIDValidationAgentCompanies = new UniqueIDValidationAgent();
					uniqueIDValidationAgentCompanies.DataSetName = "GLData";
					uniqueIDValidationAgentCompanies.DataTableName = "GLCompanies";
					uniqueIDValidationAgentCompanies.Service = "GL_Entity_Commands";
					uniqueIDValidationAgentCompanies.Command =
						"GLCompaniesCountForCompanyId";
					uniqueIDValidationAgentCompanies.ParameterMap.Add(
						"PAPRFX", "@companyId");
					uniqueIDValidationAgentCompanies.ReturnParamName = "CompaniesCount";
					// The source metadata table matches the one the validator and row manager use,
					// so all three agents apply rules from the same table.
					uniqueIDValidationAgentCompanies.SourceTableName = "GLM_MASTER_ACCOUNT_PREFIX_A";

					GetGLCompanyFromGLMAgent.AddAgent(uniqueIDValidationAgentCompanies);

					agent = GetGLCompanyFromGLMAgent;
					break;

				case "GetGLCompanies_FromConfig":
					// Has the same four stages as the GLM path, but the first stage reads the
					// listed prefix A columns from configuration instead of the database.
					CompositeAgent GetGLCompanyFromConfigAgent = new CompositeAgent();

					CustomFileConfigLoaderAgent GetGLCompanyFromConfig = new CustomFileConfigLoaderAgent();
					GetGLCompanyFromConfig.SourceTableName = "GLM_MASTER_ACCOUNT_PREFIX_A";
					GetGLCompanyFromConfig.Columns.AddRange(
						new string[]{
							"PAPRFX", 
							"PADESC", 
							"PAFISC", 
							"PAADDR1", 
							"PAADDR2", 
							"PACITY", 
							"PASTATE", 
							"PAZIP",
							"PAPHONE",
							"PAPDATE",
							"PAFDATE",
							"PAFEDID",
							"PAABN",
							"PABLLVL",
							"PASUSP"});

					GetGLCompanyFromConfig.DataSetName = "GLData";
					GetGLCompanyFromConfig.DataTableName = "GLCompanies";
					GetGLCompanyFromConfig.FileAbbreviation = "GLM";
					// UpdateID AllCompanies and this ConfigType match UpdateCompanies_InConfig, so
					// loading and saving refer to the same configuration entry.
					GetGLCompanyFromConfig.UpdateID = "AllCompanies";
					GetGLCompanyFromConfig.DomainServiceDataSetName = "GLData";
					GetGLCompanyFromConfig.DomainServiceDataTableName = "GLCompanies";
					GetGLCompanyFromConfig.ConfigType = CustomFileConfigType.HeaderAndDataWithTransactionalCustomFileType;
					GetGLCompanyFromConfigAgent.AddAgent(GetGLCompanyFromConfig);

					MetaDataTableEventValidatorAgent companiesEventValidatorAgentConfig = new MetaDataTableEventValidatorAgent();
					companiesEventValidatorAgentConfig.DataSetName = "GLData";
					companiesEventValidatorAgentConfig.DataTableName = "GLCompanies";
					companiesEventValidatorAgentConfig.SourceTableName =
						"GLM_MASTER_ACCOUNT_PREFIX_A";

					GetGLCompanyFromConfigAgent.AddAgent(companiesEventValidatorAgentConfig);

					// Add message of RowChanged event for all changed and delete rows.
					RowManagementAgent rowManagementAgentAllCompaniesConfig = new RowManagementAgent();
					rowManagementAgentAllCompaniesConfig.DataSet = "GLData";
					rowManagementAgentAllCompaniesConfig.TableName = "GLCompanies";
					rowManagementAgentAllCompaniesConfig.SourceTableName = "GLM_MASTER_ACCOUNT_PREFIX_A";
					// Uses the same InstanceName as the GLM path. The two paths are alternatives
					// chosen by GetCompaniesAgent and are never added to one composite.
					rowManagementAgentAllCompaniesConfig.InstanceName = "CompaniesRowManagementAgent";
					rowManagementAgentAllCompaniesConfig.ManageRowDeletion =
						RowManagementAgent.RowDeletionManagement.ExpectRowsDeleted;

					GetGLCompanyFromConfigAgent.AddAgent(rowManagementAgentAllCompaniesConfig);

					UniqueIDValidationAgent uniqueIDValidationAgentCompaniesConfig = new UniqueIDValidationAgent();
					uniqueIDValidationAgentCompaniesConfig.DataSetName = "GLData";
					uniqueIDValidationAgentCompaniesConfig.DataTableName = "GLCompanies";
					uniqueIDValidationAgentCompaniesConfig.SourceTableName = "GLM_MASTER_ACCOUNT_PREFIX_A";
					// No Service or Command is set on this validator, and it is limited to the
					// rows already in the table.
					uniqueIDValidationAgentCompaniesConfig.InMemoryTableValidationOnly = true;

					GetGLCompanyFromConfigAgent.AddAgent(uniqueIDValidationAgentCompaniesConfig);
					agent = GetGLCompanyFromConfigAgent;
					break;

				case "UpdateCompanies_InGLM":
					// Writes GLData.GLCompanies with AllCompanies, the same command the GLM read
					// used.
					UpdateFromDataTableAgent UpdateGLCompanyInGLM = new UpdateFromDataTableAgent();
					UpdateGLCompanyInGLM.CommandGroup = "CRE_GL_DbCommands";
					UpdateGLCompanyInGLM.Command = "AllCompanies";
					UpdateGLCompanyInGLM.DataSetName = "GLData";
					UpdateGLCompanyInGLM.DataTableName = "GLCompanies";
					agent = UpdateGLCompanyInGLM;
					break;

				case "UpdateCompanies_InConfig":
					// The configuration-side write, which names the GLM-side get and update
					// commands for companies.
					CustomFileConfigUpdaterAgent UpdateGLCompanyInConfig = new CustomFileConfigUpdaterAgent();
					UpdateGLCompanyInConfig.DataSetName = "GLData";
					UpdateGLCompanyInConfig.DataTableName = "GLCompanies";
					UpdateGLCompanyInConfig.FileAbbreviation = "GLM";
					UpdateGLCompanyInConfig.UpdateID = "AllCompanies";
					UpdateGLCompanyInConfig.DomainServiceName = "GL_Entity_Commands";
					UpdateGLCompanyInConfig.GetCommand = "GetGLCompanies_FromGLM";
					UpdateGLCompanyInConfig.UpdateCommand = "UpdateCompanies_InGLM";
					UpdateGLCompanyInConfig.DomainServiceDataSetName = "GLData";
					UpdateGLCompanyInConfig.DomainServiceDataTableName = "GLCompanies";
					UpdateGLCompanyInConfig.ConfigType = CustomFileConfigType.HeaderAndDataWithTransactionalCustomFileType;
					agent = UpdateGLCompanyInConfig;
					break;

					#endregion

					#region GL Division Custom File Methods

				case "GetGLDivisions_FromGLM":
					// The divisions GLM read follows the companies pattern against
					// GLM_MASTER_ACCOUNT_PREFIX_AB. It also adds PBDESC as a required field and
					// ends with a step that propagates the prefix section.
					CompositeAgent GetGLDivisionFromGLMAgent = new CompositeAgent();

					GetDataAgent GetGLDivisionFromGLM = new GetDataAgent();
					GetGLDivisionFromGLM.CommandGroup = "CRE_GL_DbCommands";
					GetGLDivisionFromGLM.Command = "AllDivisions";
					GetGLDivisionFromGLM.ParentDataSetName = "GLData";
					GetGLDivisionFromGLM.ResultingTableName = "GLDivisions";
					GetGLDivisionFromGLMAgent.AddAgent(GetGLDivisionFromGLM);

					MetaDataTableEventValidatorAgent divisionsEventValidatorAgentGLM = new MetaDataTableEventValidatorAgent();
					divisionsEventValidatorAgentGLM.DataSetName = "GLData";
					divisionsEventValidatorAgentGLM.DataTableName = "GLDivisions";
					divisionsEventValidatorAgentGLM.SourceTableName =
						"GLM_MASTER_ACCOUNT_PREFIX_AB";
                    // PBDESC is added as required on top of the rules in the source metadata
                    // table.
                    divisionsEventValidatorAgentGLM.AdditionalRequiredFields.Add("PBDESC");

					GetGLDivisionFromGLMAgent.AddAgent(divisionsEventValidatorAgentGLM);

					// Add message of RowChanged event for all changed and delete rows.
					RowManagementAgent rowManagementAgentAllDivisions = new RowManagementAgent();
					rowManagementAgentAllDivisions.DataSet = "GLData";
					rowManagementAgentAllDivisions.TableName = "GLDivisions";
					rowManagementAgentAllDivisions.SourceTableName =
						"GLM_MASTER_ACCOUNT_PREFIX_AB";
					rowManagementAgentAllDivisions.InstanceName = "DivisionsRowManagementAgent";
					rowManagementAgentAllDivisions.ManageRowDeletion =
						RowManagementAgent.RowDeletionManagement.ExpectRowsDeleted;
					GetGLDivisionFromGLMAgent.AddAgent(rowManagementAgentAllDivisions);

					UniqueIDValidationAgent uniqueIDValidationAgentDivisions = new UniqueIDValidationAgent();
					uniqueIDValidationAgentDivisions.DataSetName = "GLData";
					uniqueIDValidationAgentDivisions.DataTableName = "GLDivisions";
					uniqueIDValidationAgentDivisions.Service = "GL_Entity_Commands";
					uniqueIDValidationAgentDivisions.Command =
						"GLDivisionsCountForDivisionId";
					// The PBPRFX column feeds @divisionId, and the count is read back from
					// DivisionsCount as returned by GLDivisionsCountForDivisionId.
					uniqueIDValidationAgentDivisions.ParameterMap.Add(
						"PBPRFX", "@divisionId");
					uniqueIDValidationAgentDivisions.ReturnParamName = "DivisionsCount";
					uniqueIDValidationAgentDivisions.SourceTableName =
						"GLM_MASTER_ACCOUNT_PREFIX_AB";

					GetGLDivisionFromGLMAgent.AddAgent(uniqueIDValidationAgentDivisions);

					// Push the PrefixA value down to all of the new Rows so the user doesn't have to re-enter it.
					DivisionPrefixSectionPropagateAgent divisionPrefixAAgentGLM = new DivisionPrefixSectionPropagateAgent();
					divisionPrefixAAgentGLM.DataSetName = "GLData";
					divisionPrefixAAgentGLM.DataTableName = "GLDivisions";
					// Added last in the chain, after the validators, and bound to the same
					// GLData.GLDivisions table.
					GetGLDivisionFromGLMAgent.AddAgent(divisionPrefixAAgentGLM);

					agent = GetGLDivisionFromGLMAgent;
					break;

				case "GetGLDivisions_FromConfig":
					// The configuration-side divisions read. It has the same stages as the GLM
					// path, with an in-memory uniqueness check instead of a service call.
					CompositeAgent GetGLDivisionFromConfigAgent = new CompositeAgent();

					CustomFileConfigLoaderAgent GetGLDivisionFromConfig = new CustomFileConfigLoaderAgent();
					GetGLDivisionFromConfig.SourceTableName = "GLM_MASTER_ACCOUNT_PREFIX_AB";
					GetGLDivisionFromConfig.Columns.AddRange(
						new string[]{
							"PBPRFX",
							"PBDESC",
							"PBADDR1",
							"PBADDR2",
							"PBCITY",
							"PBSTATE",
							"PBZIP",
							"PBPHONE",
							"PBALTA",
							"PBALTB",
							"PBPDATE",
							"PBFDATE",
							"PBFEDID",
							"PBABN",
							"PBBLLVL",
							"PBSUSP"});

					GetGLDivisionFromConfig.DataSetName = "GLData";
					GetGLDivisionFromConfig.DataTableName = "GLDivisions";
					GetGLDivisionFromConfig.FileAbbreviation =
						"GLM";
					// Shares UpdateID AllDivisions with UpdateGLDivisions_InConfig.
					GetGLDivisionFromConfig.UpdateID = "AllDivisions";
					GetGLDivisionFromConfig.DomainServiceDataSetName = "GLData";
					GetGLDivisionFromConfig.DomainServiceDataTableName = "GLDivisions";
					GetGLDivisionFromConfig.ConfigType = CustomFileConfigType.HeaderAndDataWithTransactionalCustomFileType;
					GetGLDivisionFromConfigAgent.AddAgent(GetGLDivisionFromConfig);

					MetaDataTableEventValidatorAgent divisionsEventValidatorAgent = new MetaDataTableEventValidatorAgent();
					divisionsEventValidatorAgent.DataSetName = "GLData";
					divisionsEventValidatorAgent.DataTableName = "GLDivisions";
					divisionsEventValidatorAgent.SourceTableName =
						"GLM_MASTER_ACCOUNT_PREFIX_AB";
                    divisionsEventValidatorAgent.AdditionalRequiredFields.Add("PBDESC");

					GetGLDivisionFromConfigAgent.AddAgent(divisionsEventValidatorAgent);

					// Add message of RowChanged event for all changed and delete rows.
					RowManagementAgent rowManagementAgentAllDivisionsConfig = new RowManagementAgent();
					rowManagementAgentAllDivisionsConfig.DataSet = "GLData";
					rowManagementAgentAllDivisionsConfig.TableName = "GLDivisions";
					rowManagementAgentAllDivisionsConfig.SourceTableName =
						"GLM_MASTER_ACCOUNT_PREFIX_AB";
					rowManagementAgentAllDivisionsConfig.InstanceName = "DivisionsRowManagementAgent";
					rowManagementAgentAllDivisionsConfig.ManageRowDeletion =
						RowManagementAgent.RowDeletionManagement.ExpectRowsDeleted;
					GetGLDivisionFromConfigAgent.AddAgent(rowManagementAgentAllDivisionsConfig);

					UniqueIDValidationAgent uniqueIDValidationAgentDivisionsConfig = new UniqueIDValidationAgent();
					uniqueIDValidationAgentDivisionsConfig.DataSetName = "GLData";
					uniqueIDValidationAgentDivisionsConfig.DataTableName = "GLDivisions";
					uniqueIDValidationAgentDivisionsConfig.SourceTableName =
						"GLM_MASTER_ACCOUNT_PREFIX_AB";
					// Checks uniqueness only within the loaded table, because no counting service
					// is configured on this path.
					uniqueIDValidationAgentDivisionsConfig.InMemoryTableValidationOnly = true;

					GetGLDivisionFromConfigAgent.AddAgent(uniqueIDValidationAgentDivisionsConfig);

					// Push the PrefixA value down to all of the new Rows so the user doesn't have to re-enter it.
					DivisionPrefixSectionPropagateAgent divisionPrefixAAgentConfig = new DivisionPrefixSectionPropagateAgent();
					divisionPrefixAAgentConfig.DataSetName = "GLData";
					divisionPrefixAAgentConfig.DataTableName = "GLDivisions";
					// Propagates the prefix section on the configuration path as well, so new
					// division rows behave the same whichever source loaded them.
					GetGLDivisionFromConfigAgent.AddAgent(divisionPrefixAAgentConfig);

					agent = GetGLDivisionFromConfigAgent;
					break;

				case "UpdateGLDivisions_InGLM":
					// Writes divisions back with AllDivisions, the command the GLM read used.
					UpdateFromDataTableAgent UpdateGLDivisionInGLM = new UpdateFromDataTableAgent();
					UpdateGLDivisionInGLM.CommandGroup = "CRE_GL_DbCommands";
					UpdateGLDivisionInGLM.Command = "AllDivisions";
					UpdateGLDivisionInGLM.DataSetName = "GLData";
					UpdateGLDivisionInGLM.DataTableName = "GLDivisions";
					agent = UpdateGLDivisionInGLM;
					break;

				case "UpdateGLDivisions_InConfig":
					// Names GetGLDivisions_FromGLM and UpdateGLDivisions_InGLM as the commands it
					// calls back through GL_Entity_Commands.
					CustomFileConfigUpdaterAgent UpdateGLDivisionInConfig = new CustomFileConfigUpdaterAgent();
					UpdateGLDivisionInConfig.DataSetName = "GLData";
					UpdateGLDivisionInConfig.DataTableName = "GLDivisions";
					UpdateGLDivisionInConfig.FileAbbreviation = "GLM";
					UpdateGLDivisionInConfig.UpdateID = "AllDivisions";
					UpdateGLDivisionInConfig.DomainServiceName = "GL_Entity_Commands";
					UpdateGLDivisionInConfig.GetCommand = "GetGLDivisions_FromGLM";
					UpdateGLDivisionInConfig.UpdateCommand = "UpdateGLDivisions_InGLM";
					UpdateGLDivisionInConfig.DomainServiceDataSetName = "GLData";
					UpdateGLDivisionInConfig.DomainServiceDataTableName = "GLDivisions";
					UpdateGLDivisionInConfig.ConfigType = CustomFileConfigType.HeaderAndDataWithTransactionalCustomFileType;

					agent = UpdateGLDivisionInConfig;
					break;

					#endregion

					#region GL Base Account Custom File Methods

				case "GetGLBaseAccounts_FromGLM":
					// Reads all base accounts into GLData.GLBaseAccounts. It then adds BSTITLE
					// validation, row management and a uniqueness check that calls
					// GLBaseAccountsCountForBaseAccountId.
					CompositeAgent GetGLBaseAccountFromGLMAgent = new CompositeAgent();
					GetDataAgent GetGLBaseAccountFromGLM = new GetDataAgent();
					GetGLBaseAccountFromGLM.CommandGroup = "CRE_GL_DbCommands";
					GetGLBaseAccountFromGLM.Command = "AllBaseAccounts";
					GetGLBaseAccountFromGLM.ParentDataSetName = "GLData";
					GetGLBaseAccountFromGLM.ResultingTableName = "GLBaseAccounts";
					GetGLBaseAccountFromGLMAgent.AddAgent(GetGLBaseAccountFromGLM);

					// Add error messages for required columns = BSTITLE
					MetaDataTableEventValidatorAgent baseAccountsEventValidatorAgentGLM = new MetaDataTableEventValidatorAgent();

					baseAccountsEventValidatorAgentGLM.DataSetName = "GLData";
					baseAccountsEventValidatorAgentGLM.DataTableName = "GLBaseAccounts";
					baseAccountsEventValidatorAgentGLM.SourceTableName =
						"GLM_MASTER_BASE_ACCOUNT";
					baseAccountsEventValidatorAgentGLM.AdditionalRequiredFields.Add("BSTITLE");

					GetGLBaseAccountFromGLMAgent.AddAgent(baseAccountsEventValidatorAgentGLM);

					// Add message of RowChanged event for all changed and delete rows.
					RowManagementAgent rowManagementAgentAllBaseAccounts = new RowManagementAgent();
					rowManagementAgentAllBaseAccounts.DataSet = "GLData";
					rowManagementAgentAllBaseAccounts.TableName = "GLBaseAccounts";
					rowManagementAgentAllBaseAccounts.SourceTableName =
						"GLM_MASTER_BASE_ACCOUNT";
					rowManagementAgentAllBaseAccounts.InstanceName = "BaseAccountsRowManagementAgent";
					rowManagementAgentAllBaseAccounts.ManageRowDeletion =
						RowManagementAgent.RowDeletionManagement.ExpectRowsDeleted;

					GetGLBaseAccountFromGLMAgent.AddAgent(rowManagementAgentAllBaseAccounts);

					UniqueIDValidationAgent uniqueIDValidationAgentBaseAccounts = new UniqueIDValidationAgent();
					uniqueIDValidationAgentBaseAccounts.DataSetName = "GLData";
					uniqueIDValidationAgentBaseAccounts.DataTableName = "GLBaseAccounts";
					uniqueIDValidationAgentBaseAccounts.Service = "GL_Entity_Commands";
					uniqueIDValidationAgentBaseAccounts.Command =
						"GLBaseAccountsCountForBaseAccountId";
					// The BSBASE column is sent as @baseAccountId, and the count is read back from
					// BaseAccountsCount.
					uniqueIDValidationAgentBaseAccounts.ParameterMap.Add("BSBASE", "@baseAccountId");
					uniqueIDValidationAgentBaseAccounts.ReturnParamName = "BaseAccountsCount";
					uniqueIDValidationAgentBaseAccounts.SourceTableName =
						"GLM_MASTER_BASE_ACCOUNT";

					GetGLBaseAccountFromGLMAgent.AddAgent(uniqueIDValidationAgentBaseAccounts);

					agent = GetGLBaseAccountFromGLMAgent;
					break;

				case "GetGLBaseAccounts_FromConfig":
					// Loads only BSBASE, BSTITLE, BSTYPE and BSICSTS from configuration. UpdateID
					// AllBaseAccounts matches the configuration updater.
					CompositeAgent GetGLBaseAccountFromConfigAgent = new CompositeAgent();

					CustomFileConfigLoaderAgent GetGLBaseAccountFromConfig = new CustomFileConfigLoaderAgent();
					GetGLBaseAccountFromConfig.SourceTableName = "GLM_MASTER_BASE_ACCOUNT";
					GetGLBaseAccountFromConfig.Columns.AddRange(
						new string[]{
							"BSBASE",
							"BSTITLE",
							"BSTYPE",
							"BSICSTS"});

					GetGLBaseAccountFromConfig.DataSetName = "GLData";
					GetGLBaseAccountFromConfig.DataTableName = "GLBaseAccounts";
					GetGLBaseAccountFromConfig.FileAbbreviation =
						"GLM";
					GetGLBaseAccountFromConfig.UpdateID = "AllBaseAccounts";
					GetGLBaseAccountFromConfig.DomainServiceDataSetName = "GLData";
					GetGLBaseAccountFromConfig.DomainServiceDataTableName = "GLBaseAccounts";
					GetGLBaseAccountFromConfig.ConfigType = CustomFileConfigType.HeaderAndDataWithTransactionalCustomFileType;
					GetGLBaseAccountFromConfigAgent.AddAgent(GetGLBaseAccountFromConfig);

					// Add error messages for required columns = BSTITLE
					MetaDataTableEventValidatorAgent baseAccountsEventValidatorAgentConfig = new MetaDataTableEventValidatorAgent();
					baseAccountsEventValidatorAgentConfig.DataSetName = "GLData";
					baseAccountsEventValidatorAgentConfig.DataTableName = "GLBaseAccounts";
					baseAccountsEventValidatorAgentConfig.SourceTableName =
						"GLM_MASTER_BASE_ACCOUNT";
					baseAccountsEventValidatorAgentConfig.AdditionalRequiredFields.Add("BSTITLE");

					GetGLBaseAccountFromConfigAgent.AddAgent(baseAccountsEventValidatorAgentConfig);

					// Add message of RowChanged event for all changed and delete rows.
					RowManagementAgent rowManagementAgentAllBaseAccountsConfig = new RowManagementAgent();
					rowManagementAgentAllBaseAccountsConfig.DataSet = "GLData";
					rowManagementAgentAllBaseAccountsConfig.TableName = "GLBaseAccounts";
					rowManagementAgentAllBaseAccountsConfig.SourceTableName =
						"GLM_MASTER_BASE_ACCOUNT";
					rowManagementAgentAllBaseAccountsConfig.InstanceName = "BaseAccountsRowManagementAgent";
					rowManagementAgentAllBaseAccountsConfig.ManageRowDeletion =
						RowManagementAgent.RowDeletionManagement.ExpectRowsDeleted;

					GetGLBaseAccountFromConfigAgent.AddAgent(rowManagementAgentAllBaseAccountsConfig);

					UniqueIDValidationAgent uniqueIDValidationAgentBaseAccountsConfig = new UniqueIDValidationAgent();
					uniqueIDValidationAgentBaseAccountsConfig.DataSetName = "GLData";
					uniqueIDValidationAgentBaseAccountsConfig.DataTableName = "GLBaseAccounts";
					uniqueIDValidationAgentBaseAccountsConfig.SourceTableName =
						"GLM_MASTER_BASE_ACCOUNT";
					// Duplicate base account ids are detected within the loaded rows only.
					uniqueIDValidationAgentBaseAccountsConfig.InMemoryTableValidationOnly = true;

					GetGLBaseAccountFromConfigAgent.AddAgent(uniqueIDValidationAgentBaseAccountsConfig);
					agent = GetGLBaseAccountFromConfigAgent;
					break;

				case "UpdateGLBaseAccounts_InGLM":
					// Writes with AllBaseAccounts, the same command the GLM read used.
					UpdateFromDataTableAgent UpdateGLBaseAccountInGLM = new UpdateFromDataTableAgent();
					UpdateGLBaseAccountInGLM.CommandGroup = "CRE_GL_DbCommands";
					UpdateGLBaseAccountInGLM.Command = "AllBaseAccounts";
					UpdateGLBaseAccountInGLM.DataSetName = "GLData";
					UpdateGLBaseAccountInGLM.DataTableName = "GLBaseAccounts";
					agent = UpdateGLBaseAccountInGLM;
					break;

				case "UpdateGLBaseAccounts_InConfig":
					// Names the GLM-side base account get and update commands that it calls back
					// through GL_Entity_Commands.
					CustomFileConfigUpdaterAgent UpdateGLBaseAccountInConfig = new CustomFileConfigUpdaterAgent();
					UpdateGLBaseAccountInConfig.DataSetName = "GLData";
					UpdateGLBaseAccountInConfig.DataTableName = "GLBaseAccounts";
					UpdateGLBaseAccountInConfig.FileAbbreviation = "GLM";
					UpdateGLBaseAccountInConfig.UpdateID = "AllBaseAccounts";
					UpdateGLBaseAccountInConfig.DomainServiceName = "GL_Entity_Commands";
					UpdateGLBaseAccountInConfig.GetCommand = "GetGLBaseAccounts_FromGLM";
					UpdateGLBaseAccountInConfig.UpdateCommand = "UpdateGLBaseAccounts_InGLM";
					UpdateGLBaseAccountInConfig.DomainServiceDataSetName = "GLData";
					UpdateGLBaseAccountInConfig.DomainServiceDataTableName = "GLBaseAccounts";
					UpdateGLBaseAccountInConfig.ConfigType = CustomFileConfigType.HeaderAndDataWithTransactionalCustomFileType;
					agent = UpdateGLBaseAccountInConfig;

					break;
				#endregion

					#region GL Internal Domain Service Methods

				case "ReadOnlyAccountingPeriods":
					// Marks the fiscal year end and entry month columns of the accounting period
					// table read-only. Two agents reach it: the GLT existence check and the
					// 13-period check, both of which pass that table in and take it back.
					ReadOnlyColumnsAgent accountingPeriodsReadOnlyColumnsAgent = new ReadOnlyColumnsAgent();
					accountingPeriodsReadOnlyColumnsAgent.DataTableName = GLServiceConstants.AccountingPeriodTableName;
					accountingPeriodsReadOnlyColumnsAgent.ReadOnlyColumns.Add(GLServiceConstants.FiscalYearEnd);
					accountingPeriodsReadOnlyColumnsAgent.ReadOnlyColumns.Add(GLServiceConstants.EntryMonth);
					agent = accountingPeriodsReadOnlyColumnsAgent;
					break;
				case "PrefillGLAccountsFromConfiguration_Internal":
					// The GL side of the prefill. It maps default account fields through
					// GLAccountMap using the DefaultAccounts view and the full accounts table.
					// UpdateDefaultGLAccountsAgent supplies the DefaultAccounts, accounts table
					// and GLData inputs by name.
					PrefillHeaderBaseAccountsAgent prefillGLAccountsAgent = new PrefillHeaderBaseAccountsAgent();
					prefillGLAccountsAgent.DataMapper = GLAccountMap;
					prefillGLAccountsAgent.DataSetName = "GLData";
					prefillGLAccountsAgent.DataTableName = "GLDefaultAccounts";
					prefillGLAccountsAgent.DataViewName = "DefaultAccounts";
					prefillGLAccountsAgent.GLFullAccountsDataTableName = GLServiceConstants.AccountsTableName;
					agent = prefillGLAccountsAgent;
					break;

					#endregion
			}
			// A null return here means the id was unknown, since every case assigns an agent
			// before it breaks.
			return agent;
		}

		/// <summary>
		/// Asks GLUses13PeriodAccounting_Summarized for a GL13PeriodAccountingUsage value. Only
		/// when that value is "1" does it make the accounting period columns read-only.
		/// </summary>
		private static IAgent Conditional13PeriodSetReadOnlyAgent
		{
			get
			{
				ConditionalServiceCallerAgent conditional13PeriodAccountingAgent = new ConditionalServiceCallerAgent();

				conditional13PeriodAccountingAgent.Service = "GL_Entity_Commands";
				conditional13PeriodAccountingAgent.Command = "GLUses13PeriodAccounting_Summarized";
				conditional13PeriodAccountingAgent.ConditionalReturnParamName =
					"GL13PeriodAccountingUsage";
				conditional13PeriodAccountingAgent.ConditionSuccessValue = "1"; //Match only if the returned value is "1"

				conditional13PeriodAccountingAgent.OnSuccess.Service = "GL_Entity_Commands";
				conditional13PeriodAccountingAgent.OnSuccess.Command = "ReadOnlyAccountingPeriods";
				// The accounting period table goes in as an input and comes back as a return, so
				// the read-only change is applied to the same table the caller holds.
				conditional13PeriodAccountingAgent.OnSuccess.InputParamNames.Add(GLServiceConstants.AccountingPeriodTableName);
				conditional13PeriodAccountingAgent.OnSuccess.ReturnParams.Add(GLServiceConstants.AccountingPeriodTableName);

				return conditional13PeriodAccountingAgent;
			}
		}

		/// <summary>
		/// Builds the accounting period table with one default row and outputs it. Then the GLT
		/// check, the 13-period check and six per-application callers (AP, AR, CM, CN, JC, PR) are
		/// added. Each of these receives the table by name and can adjust it.
		/// </summary>
		private static IAgent GetAccountingPeriodAgent
		{
			get
			{
				CompositeAgent compositeAgent = new CompositeAgent();

				// Build and populate the table
				GetTableBuilderDataAgent accountingPeriodTableAgent = new GetTableBuilderDataAgent();
				accountingPeriodTableAgent.ResultingTableName = GLServiceConstants.AccountingPeriodTableName;
				// The columns array and the initial values array are indexed together: slot 0
				// holds FiscalYearEnd and its default, slot 1 holds EntryMonth and its default.
				// Adding a column means growing both arrays.
				accountingPeriodTableAgent.ResultingTableColumns = new DataColumn[2];
				accountingPeriodTableAgent.InitialRowColumnValues = new object[2];
				// Declared as long because Array.SetValue has an overload that takes a long index.
				// It counts 0 then 1 as the columns are placed.
				long tableColCount = 0;
				DataColumn col = new DataColumn(GLServiceConstants.FiscalYearEnd, Type.GetType("System.DateTime"));
				accountingPeriodTableAgent.ResultingTableColumns.SetValue(col, tableColCount);
				accountingPeriodTableAgent.InitialRowColumnValues.SetValue(
					new DateTime(1, 1, 1), tableColCount);
				tableColCount++;

				col = new DataColumn(GLServiceConstants.EntryMonth, Type.GetType("System.UInt16"));
				accountingPeriodTableAgent.ResultingTableColumns.SetValue(col, tableColCount);
				// EntryMonth is typed UInt16 and starts at 0 in the initial row.
				accountingPeriodTableAgent.InitialRowColumnValues.SetValue(0, tableColCount);
				tableColCount++;

				compositeAgent.AddAgent(accountingPeriodTableAgent);

				// Set the output param of the GetAccountingPeriods to the results of the above composite agent.
				OutputParamsAgent accountingPeriodsOutputAgent = new OutputParamsAgent();
				// Publishes the table by its name, so the conditional and per-application steps
				// that follow can ask for it as an input.
				accountingPeriodsOutputAgent.OutputParams.Add(accountingPeriodTableAgent.ResultingTableName);
				compositeAgent.AddAgent(accountingPeriodsOutputAgent);

				//If GLT exists execute "ReadOnlyAccountingPeriods"
				compositeAgent.AddAgent(ConditionalGLTAgentBuilder("ReadOnlyAccountingPeriods",
				                                                    accountingPeriodTableAgent.
				                                                    	ResultingTableName));
				// If 13 Period set Entry Month and Fiscal Year End to be readonly
				compositeAgent.AddAgent(Conditional13PeriodSetReadOnlyAgent);

				// AccountingPeriod Redenormalization necessary for application properties that use 13-Period accounting
				compositeAgent.AddAgent(InstalledApplicationAgentBuilder("AP", "AP_Entity_Commands",
																		  "GetAPAccountingPeriods",
																		  new string[] { accountingPeriodTableAgent.ResultingTableName }, "APData"));
				compositeAgent.AddAgent(InstalledApplicationAgentBuilder("AR", "AR_Entity_Commands",
																		 "GetARAccountingPeriods",
																		new string[] { accountingPeriodTableAgent.ResultingTableName }, "ARData"));
				compositeAgent.AddAgent(InstalledApplicationAgentBuilder("CM", "CM_Entity_Commands",
																		 "GetCMAccountingPeriods",
																		 new string[] { accountingPeriodTableAgent.ResultingTableName }, "CMData"));
				compositeAgent.AddAgent(InstalledApplicationAgentBuilder("CN", "CN_Entity_Commands",
																		 "GetCNAccountingPeriods",
																		new string[] { accountingPeriodTableAgent.ResultingTableName }, "CNData"));
				compositeAgent.AddAgent(InstalledApplicationAgentBuilder("JC", "JC_Entity_Commands",
																		 "GetJCAccountingPeriods",
																		 new string[] { accountingPeriodTableAgent.ResultingTableName }, JCServiceConstants.DataSetName));
				compositeAgent.AddAgent(InstalledApplicationAgentBuilder("PR", "PR_Entity_Commands",
																		 "GetPRAccountingPeriods",
																		 new string[] { accountingPeriodTableAgent.ResultingTableName }, "PRData"));

				return compositeAgent;
			}
		}

		/// <summary>
		/// No extra inputs are passed, so each application receives only its own data set and uses
		/// its own update command. An application reported as not installed is skipped.
		/// </summary>
		private static IAgent UpdateAccountingPeriodsAgent
		{
			get
			{
				CompositeAgent compositeAgent = new CompositeAgent();
				compositeAgent.AddAgent(InstalledApplicationAgentBuilder("AP", "AP_Entity_Commands",
						"UpdateAPAccountingPeriods", null, "APData"));
				compositeAgent.AddAgent(InstalledApplicationAgentBuilder("AR", "AR_Entity_Commands",
						"UpdateARAccountingPeriods", null, "ARData"));
				compositeAgent.AddAgent(InstalledApplicationAgentBuilder("CM", "CM_Entity_Commands",
						"UpdateCMAccountingPeriods", null, "CMData"));
				compositeAgent.AddAgent(InstalledApplicationAgentBuilder("CN", "CN_Entity_Commands",
						"UpdateCNAccountingPeriods", null, "CNData"));
				compositeAgent.AddAgent(InstalledApplicationAgentBuilder("JC", "JC_Entity_Commands",
						"UpdateJCAccountingPeriods", null, JCServiceConstants.DataSetName));
				compositeAgent.AddAgent(InstalledApplicationAgentBuilder("PR", "PR_Entity_Commands",
						"UpdatePRAccountingPeriods", null, "PRData"));

				return compositeAgent;
			}
		}

		/// <summary>
		/// Calls GetGLDefaultAccounts and takes GLData back. Then, for AP, AR, CM, JC and PR, it
		/// fetches each application's GL accounts when that application's interface to GL is
		/// active. CN is not part of this list.
		/// </summary>
		private static IAgent GetDefaultGLAccountsAgent
		{
			get
			{
				CompositeAgent compositeAgent = new CompositeAgent();

				ServiceCallerAgent GLAccountsAgent = new ServiceCallerAgent();
				GLAccountsAgent.Service = "GL_Entity_Commands";
				GLAccountsAgent.Command = "GetGLDefaultAccounts";
				GLAccountsAgent.ReturnParams.Add("GLData");
				compositeAgent.AddAgent(GLAccountsAgent);

				// Add the Mangage Header Confiurations For Application Installed Agents = AP, AR, CM, JC, PR

				compositeAgent.AddAgent(ActiveInterfaceAgentBuilder("AP", "GL", "AP_Entity_Commands",
																		  "GetAPGLAccounts", null, "APData"));
				compositeAgent.AddAgent(ActiveInterfaceAgentBuilder("AR", "GL", "AR_Entity_Commands",
																		 "GetARGLAccounts",
																		null, "ARData"));
				compositeAgent.AddAgent(ActiveInterfaceAgentBuilder("CM", "GL", "CM_Entity_Commands",
																		 "GetCMGLAccounts",
																		 null, "CMData"));
				compositeAgent.AddAgent(ActiveInterfaceAgentBuilder("JC", "GL", "JC_Entity_Commands",
																		 "GetJCGLAccounts",
																		null, JCServiceConstants.DataSetName));
				compositeAgent.AddAgent(ActiveInterfaceAgentBuilder("PR", "GL", "PR_Entity_Commands",
																		 "GetPRGLAccounts",
																		 null, "PRData"));

				return compositeAgent;
			}
		}

		/// <summary>
		/// Runs the internal GL prefill first, then each interfaced application's prefill. AP, AR
		/// and CM receive GLBaseAccounts and DefaultAccounts. JC and PR receive the accounts table
		/// constant and DefaultAccounts.
		/// </summary>
		private static IAgent UpdateDefaultGLAccountsAgent
		{
			get
			{
				CompositeAgent compositeAgent = new CompositeAgent();

				ServiceCallerAgent GLGLAccountsAgent = new ServiceCallerAgent();
				GLGLAccountsAgent.Service = "GL_Entity_Commands";
				GLGLAccountsAgent.Command = "PrefillGLAccountsFromConfiguration_Internal";
				// These three input names must already exist in the working set when this caller
				// runs. DefaultAccounts matches the DataViewName set in the internal prefill case.
				GLGLAccountsAgent.InputParamNames.Add("DefaultAccounts");
				GLGLAccountsAgent.InputParamNames.Add(GLServiceConstants.AccountsTableName);
				GLGLAccountsAgent.InputParamNames.Add("GLData");
				GLGLAccountsAgent.ReturnParams.Add("GLData");

				compositeAgent.AddAgent(GLGLAccountsAgent);

				// Add the Mangage Header Confiurations For Application Installed Agents = AP, AR, CM, JC, PR

				compositeAgent.AddAgent(ActiveInterfaceAgentBuilder("AP", "GL",
					"AP_Entity_Commands", "PrefillAPGLAccountsFromConfiguration",
					new string[] { "GLBaseAccounts", "DefaultAccounts" }, "APData"));
				compositeAgent.AddAgent(ActiveInterfaceAgentBuilder("AR", "GL",
					"AR_Entity_Commands", "PrefillARGLAccountsFromConfiguration",
					new string[] { "GLBaseAccounts", "DefaultAccounts" }, "ARData"));
				compositeAgent.AddAgent(ActiveInterfaceAgentBuilder("CM", "GL",
					"CM_Entity_Commands", "PrefillCMGLAccountsFromConfiguration",
					new string[] { "GLBaseAccounts", "DefaultAccounts" }, "CMData"));
				compositeAgent.AddAgent(ActiveInterfaceAgentBuilder("JC", "GL",
					"JC_Entity_Commands", "PrefillJCGLAccountsFromConfiguration", new string[] { GLServiceConstants.AccountsTableName, "DefaultAccounts" }, JCServiceConstants.DataSetName));
				compositeAgent.AddAgent(ActiveInterfaceAgentBuilder("PR", "GL",
					"PR_Entity_Commands", "PrefillPRGLAccountsFromConfiguration", 
					new string[] { GLServiceConstants.AccountsTableName, "DefaultAccounts" }, "PRData"));

				return compositeAgent;
			}
		}

		/// <summary>
		/// Persists the prefilled results. UpdateDefaultAccounts writes GLData, then each
		/// application with an active interface to GL runs its own update.
		/// </summary>
		private static IAgent PersistDefaultGLAccountsAgent
		{
			get
			{
				CompositeAgent compositeAgent = new CompositeAgent();

				ServiceCallerAgent glAccountsUpdateAgent = new ServiceCallerAgent();
				glAccountsUpdateAgent.Service = "GL_Entity_Commands";
				glAccountsUpdateAgent.Command = "UpdateDefaultAccounts";
				glAccountsUpdateAgent.InputParamNames.Add("GLData");

				compositeAgent.AddAgent(glAccountsUpdateAgent);

				// Add the Mangage Header Confiurations For Application Installed Agents = AP, AR, CM, JC, PR

				compositeAgent.AddAgent(ActiveInterfaceAgentBuilder("AP", "GL",
					"AP_Entity_Commands", "UpdateAPGLAccounts",
					null, "APData"));
				compositeAgent.AddAgent(ActiveInterfaceAgentBuilder("AR", "GL",
					"AR_Entity_Commands", "UpdateARGLAccounts",
					null, "ARData"));
				compositeAgent.AddAgent(ActiveInterfaceAgentBuilder("CM", "GL",
					"CM_Entity_Commands", "UpdateCMGLAccounts", 
					null, "CMData"));
				compositeAgent.AddAgent(ActiveInterfaceAgentBuilder("JC", "GL",
					"JC_Entity_Commands", "UpdateJCGLAccounts",
					null, JCServiceConstants.DataSetName));
				compositeAgent.AddAgent(ActiveInterfaceAgentBuilder("PR", "GL",
					"PR_Entity_Commands", "UpdatePRGLAccounts",
					null, "PRData"));

				return compositeAgent;
			}
		}

		/// <summary>
		/// Creates a one-row table with payable and receivable base account string columns, both
		/// starting empty, and outputs it. AP, AR, CM and PR can then fill it when their GL
		/// interface is active. CN and JC are not included.
		/// </summary>
		private static IAgent GetIntercompanyAccountsAgent
		{
			get
			{
				CompositeAgent compositeAgent = new CompositeAgent();

				// Build and populate the table
				GetTableBuilderDataAgent intercompanyAccountsTableAgent = new GetTableBuilderDataAgent();
				intercompanyAccountsTableAgent.ResultingTableName = GLServiceConstants.IntercompanyAccountsTableName;
				intercompanyAccountsTableAgent.ResultingTableColumns = new DataColumn[2];
				intercompanyAccountsTableAgent.InitialRowColumnValues = new object[2];
				long tableColCount = 0;
				DataColumn col = new DataColumn(GLServiceConstants.IntercompanyPayableBaseAccount, Type.GetType("System.String"));
				intercompanyAccountsTableAgent.ResultingTableColumns.SetValue(col, tableColCount);
				// Empty strings are the starting values, so an application that does not run
				// leaves both accounts blank.
				intercompanyAccountsTableAgent.InitialRowColumnValues.SetValue("", tableColCount);
				tableColCount++;

				col = new DataColumn(GLServiceConstants.IntercompanyReceivableBaseAccount, Type.GetType("System.String"));
				intercompanyAccountsTableAgent.ResultingTableColumns.SetValue(col, tableColCount);
				intercompanyAccountsTableAgent.InitialRowColumnValues.SetValue("", tableColCount);
				tableColCount++;

				compositeAgent.AddAgent(intercompanyAccountsTableAgent);

				// Set the output param of the GetIntercompanyAccounts to the results of the above composite agent.
				OutputParamsAgent intercompanyAccountsOutputAgent = new OutputParamsAgent();
				// Output by the table's name so that each interface step below can take it as an
				// extra input.
				intercompanyAccountsOutputAgent.OutputParams.Add(intercompanyAccountsTableAgent.ResultingTableName);
				compositeAgent.AddAgent(intercompanyAccountsOutputAgent);

				// Manage Intercompany Header Configuration For Application Installed Agents = AP, AR, CM, PR

				compositeAgent.AddAgent(ActiveInterfaceAgentBuilder("AP", "GL", "AP_Entity_Commands",
																		  "GetAPIntercompanyAccounts",
																		  new string[] { intercompanyAccountsTableAgent.ResultingTableName }, "APData"));
				compositeAgent.AddAgent(ActiveInterfaceAgentBuilder("AR", "GL", "AR_Entity_Commands",
																		  "GetARIntercompanyAccounts",
																		  new string[] { intercompanyAccountsTableAgent.ResultingTableName }, "ARData"));
				compositeAgent.AddAgent(ActiveInterfaceAgentBuilder("CM", "GL", "CM_Entity_Commands",
																		 "GetCMIntercompanyAccounts",
																		 new string[] { intercompanyAccountsTableAgent.ResultingTableName }, "CMData"));
				compositeAgent.AddAgent(ActiveInterfaceAgentBuilder("PR", "GL", "PR_Entity_Commands",
																		 "GetPRIntercompanyAccounts",
																		  new string[] { intercompanyAccountsTableAgent.ResultingTableName }, "PRData"));

				return compositeAgent;
			}
		}

		/// <summary>
		/// Pushes intercompany accounts only to AP, AR, CM and PR, the same four applications that
		/// filled them on read.
		/// </summary>
		private static IAgent UpdateIntercompanyAccountsAgent
		{
			get
			{
				CompositeAgent compositeAgent = new CompositeAgent();

				// Manage Intercompany Header Configuration For Application Installed Agents = AP, AR, CM, PR

				compositeAgent.AddAgent(ActiveInterfaceAgentBuilder("AP", "GL", "AP_Entity_Commands",
																		  "UpdateAPIntercompanyAccounts", null, "APData"));
				compositeAgent.AddAgent(ActiveInterfaceAgentBuilder("AR", "GL", "AR_Entity_Commands",
																		  "UpdateARIntercompanyAccounts", null, "ARData"));
				compositeAgent.AddAgent(ActiveInterfaceAgentBuilder("CM", "GL", "CM_Entity_Commands",
																		  "UpdateCMIntercompanyAccounts", null, "CMData"));
				compositeAgent.AddAgent(ActiveInterfaceAgentBuilder("PR", "GL", "PR_Entity_Commands",
																		  "UpdatePRIntercompanyAccounts", null, "PRData"));

				return compositeAgent;
			}
		}

		/// <summary>
		/// Fills GLDefaultAccounts from GLM or from configuration, then attaches metadata
		/// validation to whichever result came back.
		/// </summary>
		private static IAgent GetGLDefaultAccountsAgent
		{
			get
			{
				CompositeAgent compositeAgent = new CompositeAgent();

				// 5) Query the custom file header configuration to see if the custom file exists.
				ConditionalServiceCallerAgent glmConditionalCallerAgent = new ConditionalServiceCallerAgent();
				glmConditionalCallerAgent.Service = "DataFolderConfigurationService";
				glmConditionalCallerAgent.Command = "FileExists";
				glmConditionalCallerAgent.InputParams.Add("@filename", "master");
				glmConditionalCallerAgent.InputParams.Add("@extension", "GLM");
				glmConditionalCallerAgent.ConditionalReturnParamName = "FileExists";
				glmConditionalCallerAgent.ConditionSuccessValue = "true";
				// 6) If the custom file exists, get the data, either from the System Folder or the DataFolder based on where it exists.
				glmConditionalCallerAgent.OnSuccess.Service = "GL_Entity_Commands";
				glmConditionalCallerAgent.OnSuccess.Command = "GetGLDefaultAccounts_FromGLM";
				glmConditionalCallerAgent.OnSuccess.InputParamNames.AddRange(new string[] { "GLData" });
				glmConditionalCallerAgent.OnSuccess.ReturnParams.Add("GLData");
				// 7) If the custom file does not exist, get the data from the configuration files, so the data it will come from the configuration file.
				glmConditionalCallerAgent.OnFailure.Service = "GL_Entity_Commands";
				glmConditionalCallerAgent.OnFailure.Command = "GetGLDefaultAccounts_FromConfig";
				glmConditionalCallerAgent.OnFailure.InputParamNames.Add("GLData");
				glmConditionalCallerAgent.OnFailure.ReturnParams.Add("GLData");

				compositeAgent.AddAgent(glmConditionalCallerAgent);

				//Line item validation
				MetaDataTableEventValidatorAgent GLDefaultAccountValidator = new MetaDataTableEventValidatorAgent();
				GLDefaultAccountValidator.DataSetName = "GLData";
				GLDefaultAccountValidator.DataTableName = "GLDefaultAccounts";
				GLDefaultAccountValidator.SourceTableName = "GLM_MASTER_FISCAL_CONTROLS";
				// Added after the conditional, so it is bound to the table that either path
				// returned under GLData.
				compositeAgent.AddAgent(GLDefaultAccountValidator);

				return compositeAgent;
			}
		}

		/// <summary>
		/// Validates the default accounts against the fiscal controls metadata. It then writes to
		/// GLM when master.GLM exists and to configuration otherwise.
		/// </summary>
		private static IAgent UpdateGLDefaultAccountsAgent
		{
			get
			{
				CompositeAgent compositeAgent = new CompositeAgent();

				MetaDataTableValidatorAgent CoreFiscalControlsValidator = new MetaDataTableValidatorAgent();
				//Things I need for comparison with Meta file to make sure we have the right data
				CoreFiscalControlsValidator.DataSetName = "GLData";
				CoreFiscalControlsValidator.DataTableName = "GLDefaultAccounts";
				CoreFiscalControlsValidator.SourceTableName = "GLM_MASTER_FISCAL_CONTROLS";
				// Added before the conditional write, so rows are checked ahead of either
				// destination.
				compositeAgent.AddAgent(CoreFiscalControlsValidator);

				// 5) Query the custom file header configuration to see if the custom file exists.
				ConditionalServiceCallerAgent glmConditionalCallerAgent = new ConditionalServiceCallerAgent();
				glmConditionalCallerAgent.Service = "DataFolderConfigurationService";
				glmConditionalCallerAgent.Command = "FileExists";
				glmConditionalCallerAgent.InputParams.Add("@filename", "master");
				glmConditionalCallerAgent.InputParams.Add("@extension", "GLM");
				glmConditionalCallerAgent.ConditionalReturnParamName = "FileExists";
				glmConditionalCallerAgent.ConditionSuccessValue = "true";
				glmConditionalCallerAgent.OnSuccess.Service = "GL_Entity_Commands";
				glmConditionalCallerAgent.OnSuccess.Command = "UpdateGLDefaultAccounts_InGLM";
				glmConditionalCallerAgent.OnSuccess.InputParamNames.AddRange(new string[] { "GLData" });
				glmConditionalCallerAgent.OnSuccess.ReturnParams.Add("GLData");
				glmConditionalCallerAgent.OnFailure.Service = "GL_Entity_Commands";
				glmConditionalCallerAgent.OnFailure.Command = "UpdateGLDefaultAccounts_InConfig";
				glmConditionalCallerAgent.OnFailure.InputParamNames.Add("GLData");
				glmConditionalCallerAgent.OnFailure.ReturnParams.Add("GLData");

				compositeAgent.AddAgent(glmConditionalCallerAgent);

				return compositeAgent;
			}
		}

		/// <summary>
		/// Returns the conditional caller itself rather than a composite, because the company read
		/// needs no further step.
		/// </summary>
		private static IAgent GetCompaniesAgent
		{
			get
			{
				ConditionalServiceCallerAgent glmConditionalCallerAgent = new ConditionalServiceCallerAgent();
				glmConditionalCallerAgent.Service = "DataFolderConfigurationService";
				glmConditionalCallerAgent.Command = "FileExists";
				glmConditionalCallerAgent.InputParams.Add("@filename", "master");
				glmConditionalCallerAgent.InputParams.Add("@extension", "GLM");
				glmConditionalCallerAgent.ConditionalReturnParamName = "FileExists";
				glmConditionalCallerAgent.ConditionSuccessValue = "true";
				// 6) If the custom file exists, get the data, either from the System Folder or the DataFolder based on where it exists.
				glmConditionalCallerAgent.OnSuccess.Service = "GL_Entity_Commands";
				glmConditionalCallerAgent.OnSuccess.Command = "GetGLCompanies_FromGLM";
				glmConditionalCallerAgent.OnSuccess.InputParamNames.AddRange(new string[] { "GLData" });
				glmConditionalCallerAgent.OnSuccess.ReturnParams.Add("GLData");
				// 7) If the custom file does not exist, get the data from the configuration files, so the data it will come from the configuration file.
				glmConditionalCallerAgent.OnFailure.Service = "GL_Entity_Commands";
				glmConditionalCallerAgent.OnFailure.Command = "GetGLCompanies_FromConfig";
				glmConditionalCallerAgent.OnFailure.InputParamNames.Add("GLData");
				glmConditionalCallerAgent.OnFailure.ReturnParams.Add("GLData");

				// The GLM and configuration commands both take GLData in and return it, so the
				// caller sees the same data set whichever path ran.
				return glmConditionalCallerAgent;
			}
		}

		/// <summary>
		/// The metadata validator is added ahead of the GLM-or-configuration write for companies.
		/// </summary>
		private static IAgent UpdateCompaniesAgent
		{
			get
			{
				CompositeAgent UpdateGLCompanyAgent = new CompositeAgent();

				MetaDataTableValidatorAgent GLCompanyValidator = new MetaDataTableValidatorAgent();
				//Things I need for comparison with Meta file to make sure we have the right data
				GLCompanyValidator.DataSetName = "GLData";
				GLCompanyValidator.DataTableName = "GLCompanies";
				GLCompanyValidator.SourceTableName = "GLM_MASTER_ACCOUNT_PREFIX_A";
				UpdateGLCompanyAgent.AddAgent(GLCompanyValidator);

				// 5) Query the custom file header configuration to see if the custom file exists.
				ConditionalServiceCallerAgent glmConditionalCallerAgent = new ConditionalServiceCallerAgent();
				glmConditionalCallerAgent.Service = "DataFolderConfigurationService";
				glmConditionalCallerAgent.Command = "FileExists";
				glmConditionalCallerAgent.InputParams.Add("@filename", "master");
				glmConditionalCallerAgent.InputParams.Add("@extension", "GLM");
				glmConditionalCallerAgent.ConditionalReturnParamName = "FileExists";
				glmConditionalCallerAgent.ConditionSuccessValue = "true";
				glmConditionalCallerAgent.OnSuccess.Service = "GL_Entity_Commands";
				glmConditionalCallerAgent.OnSuccess.Command = "UpdateCompanies_InGLM";
				glmConditionalCallerAgent.OnSuccess.InputParamNames.AddRange(new string[] { "GLData" });
				glmConditionalCallerAgent.OnSuccess.ReturnParams.Add("GLData");
				glmConditionalCallerAgent.OnFailure.Service = "GL_Entity_Commands";
				glmConditionalCallerAgent.OnFailure.Command = "UpdateCompanies_InConfig";
				glmConditionalCallerAgent.OnFailure.InputParamNames.Add("GLData");
				glmConditionalCallerAgent.OnFailure.ReturnParams.Add("GLData");

				UpdateGLCompanyAgent.AddAgent(glmConditionalCallerAgent);

				return UpdateGLCompanyAgent;
			}
		}

		/// <summary>
		/// The division read is a bare conditional caller with the same GLData in and out on both
		/// branches.
		/// </summary>
		private static IAgent GetDivisionsAgent
		{
			get
			{
				ConditionalServiceCallerAgent glmConditionalCallerAgent = new ConditionalServiceCallerAgent();
				glmConditionalCallerAgent.Service = "DataFolderConfigurationService";
				glmConditionalCallerAgent.Command = "FileExists";
				glmConditionalCallerAgent.InputParams.Add("@filename", "master");
				glmConditionalCallerAgent.InputParams.Add("@extension", "GLM");
				glmConditionalCallerAgent.ConditionalReturnParamName = "FileExists";
				glmConditionalCallerAgent.ConditionSuccessValue = "true";
				// 6) If the custom file exists, get the data, either from the System Folder or the DataFolder based on where it exists.
				glmConditionalCallerAgent.OnSuccess.Service = "GL_Entity_Commands";
				glmConditionalCallerAgent.OnSuccess.Command = "GetGLDivisions_FromGLM";
				glmConditionalCallerAgent.OnSuccess.InputParamNames.AddRange(new string[] { "GLData" });
				glmConditionalCallerAgent.OnSuccess.ReturnParams.Add("GLData");
				// 7) If the custom file does not exist, get the data from the configuration files, so the data it will come from the configuration file.
				glmConditionalCallerAgent.OnFailure.Service = "GL_Entity_Commands";
				glmConditionalCallerAgent.OnFailure.Command = "GetGLDivisions_FromConfig";
				glmConditionalCallerAgent.OnFailure.InputParamNames.Add("GLData");
				glmConditionalCallerAgent.OnFailure.ReturnParams.Add("GLData");

				return glmConditionalCallerAgent;
			}
		}

		/// <summary>
		/// Validates divisions against GLM_MASTER_ACCOUNT_PREFIX_AB before the conditional write.
		/// </summary>
		private static IAgent UpdateDivisionsAgent
		{
			get
			{
				CompositeAgent updateGLDivision = new CompositeAgent();

				MetaDataTableValidatorAgent GLDivisionValidator = new MetaDataTableValidatorAgent();
				//Things I need for comparison with Meta file to make sure we have the right data
				GLDivisionValidator.DataSetName = "GLData";
				GLDivisionValidator.DataTableName = "GLDivisions";
				GLDivisionValidator.SourceTableName = "GLM_MASTER_ACCOUNT_PREFIX_AB";
				updateGLDivision.AddAgent(GLDivisionValidator);

				// 5) Query the custom file header configuration to see if the custom file exists.
				ConditionalServiceCallerAgent glmConditionalCallerAgent = new ConditionalServiceCallerAgent();
				glmConditionalCallerAgent.Service = "DataFolderConfigurationService";
				glmConditionalCallerAgent.Command = "FileExists";
				glmConditionalCallerAgent.InputParams.Add("@filename", "master");
				glmConditionalCallerAgent.InputParams.Add("@extension", "GLM");
				glmConditionalCallerAgent.ConditionalReturnParamName = "FileExists";
				glmConditionalCallerAgent.ConditionSuccessValue = "true";
				glmConditionalCallerAgent.OnSuccess.Service = "GL_Entity_Commands";
				glmConditionalCallerAgent.OnSuccess.Command = "UpdateGLDivisions_InGLM";
				glmConditionalCallerAgent.OnSuccess.InputParamNames.AddRange(new string[] { "GLData" });
				glmConditionalCallerAgent.OnSuccess.ReturnParams.Add("GLData");
				glmConditionalCallerAgent.OnFailure.Service = "GL_Entity_Commands";
				glmConditionalCallerAgent.OnFailure.Command = "UpdateGLDivisions_InConfig";
				glmConditionalCallerAgent.OnFailure.InputParamNames.Add("GLData");
				glmConditionalCallerAgent.OnFailure.ReturnParams.Add("GLData");

				updateGLDivision.AddAgent(glmConditionalCallerAgent);

				return updateGLDivision;
			}
		}

		/// <summary>
		/// Unlike companies and divisions, this read is wrapped in a composite so the intercompany
		/// checkbox agent can follow the load.
		/// </summary>
		private static IAgent GetBaseAccountsAgent
		{
			get
			{
				CompositeAgent compositeAgent = new CompositeAgent();

				// 5) Query the custom file header configuration to see if the custom file exists.
				ConditionalServiceCallerAgent glmConditionalCallerAgent = new ConditionalServiceCallerAgent();
				glmConditionalCallerAgent.Service = "DataFolderConfigurationService";
				glmConditionalCallerAgent.Command = "FileExists";
				glmConditionalCallerAgent.InputParams.Add("@filename", "master");
				glmConditionalCallerAgent.InputParams.Add("@extension", "GLM");
				glmConditionalCallerAgent.ConditionalReturnParamName = "FileExists";
				glmConditionalCallerAgent.ConditionSuccessValue = "true";
				// 6) If the custom file exists, get the data, either from the System Folder or the DataFolder based on where it exists.
				glmConditionalCallerAgent.OnSuccess.Service = "GL_Entity_Commands";
				glmConditionalCallerAgent.OnSuccess.Command = "GetGLBaseAccounts_FromGLM";
				glmConditionalCallerAgent.OnSuccess.InputParamNames.AddRange(new string[] { "GLData" });
				glmConditionalCallerAgent.OnSuccess.ReturnParams.Add("GLData");
				// 7) If the custom file does not exist, get the data from the configuration files, so the data it will come from the configuration file.
				glmConditionalCallerAgent.OnFailure.Service = "GL_Entity_Commands";
				glmConditionalCallerAgent.OnFailure.Command = "GetGLBaseAccounts_FromConfig";
				glmConditionalCallerAgent.OnFailure.InputParamNames.Add("GLData");
				glmConditionalCallerAgent.OnFailure.ReturnParams.Add("GLData");

				compositeAgent.AddAgent(glmConditionalCallerAgent);

				BaseAccountIntercompanyCheckboxAgent baseAccountCompanyCheckboxAgent = new BaseAccountIntercompanyCheckboxAgent();
				baseAccountCompanyCheckboxAgent.DataSetName = "GLData";
				baseAccountCompanyCheckboxAgent.DataTableName = "GLBaseAccounts";
				// Bound to GLData.GLBaseAccounts, the table that both load paths return.
				compositeAgent.AddAgent(baseAccountCompanyCheckboxAgent);

				return compositeAgent;
			}
		}

		/// <summary>
		/// Validates base accounts before the GLM-or-configuration write, following the pattern of
		/// the other update properties.
		/// </summary>
		private static IAgent UpdateBaseAccountsAgent
		{
			get
			{
				CompositeAgent compositeAgent = new CompositeAgent();

				MetaDataTableValidatorAgent BaseAccountValidator = new MetaDataTableValidatorAgent();
				//Things I need for comparison with Meta file to make sure we have the right data
				BaseAccountValidator.DataSetName = "GLData";
				BaseAccountValidator.DataTableName = "GLBaseAccounts";
				BaseAccountValidator.SourceTableName = "GLM_MASTER_BASE_ACCOUNT";
				compositeAgent.AddAgent(BaseAccountValidator);

				// 5) Query the custom file header configuration to see if the custom file exists.
				ConditionalServiceCallerAgent glmConditionalCallerAgent = new ConditionalServiceCallerAgent();
				glmConditionalCallerAgent.Service = "DataFolderConfigurationService";
				glmConditionalCallerAgent.Command = "FileExists";
				glmConditionalCallerAgent.InputParams.Add("@filename", "master");
				glmConditionalCallerAgent.InputParams.Add("@extension", "GLM");
				glmConditionalCallerAgent.ConditionalReturnParamName = "FileExists";
				glmConditionalCallerAgent.ConditionSuccessValue = "true";
				glmConditionalCallerAgent.OnSuccess.Service = "GL_Entity_Commands";
				glmConditionalCallerAgent.OnSuccess.Command = "UpdateGLBaseAccounts_InGLM";
				glmConditionalCallerAgent.OnSuccess.InputParamNames.AddRange(new string[] { "GLData" });
				glmConditionalCallerAgent.OnSuccess.ReturnParams.Add("GLData");
				glmConditionalCallerAgent.OnFailure.Service = "GL_Entity_Commands";
				glmConditionalCallerAgent.OnFailure.Command = "UpdateGLBaseAccounts_InConfig";
				glmConditionalCallerAgent.OnFailure.InputParamNames.Add("GLData");
				glmConditionalCallerAgent.OnFailure.ReturnParams.Add("GLData");

				compositeAgent.AddAgent(glmConditionalCallerAgent);

				return compositeAgent;
			}
		}

		/// <summary>
		/// A single read with no validation, into the accounts table constant.
		/// </summary>
		private static IAgent GetAccountsAgent
		{
			get
			{
				GetDataAgent glAccounts = new GetDataAgent();
				glAccounts.CommandGroup = "CRE_GL_DbCommands";
				glAccounts.Command = "AllAccounts";
				glAccounts.ResultingTableName = GLServiceConstants.AccountsTableName;
				return glAccounts;
			}
		}

		/// <summary>
		/// Reads fiscal controls, lets GLMFiscalControlsInitializerAgent fill them, then validates
		/// and writes them. The get and update halves reuse the properties behind GetFiscalControls
		/// and UpdateFiscalControls.
		/// </summary>
		private static IAgent InitializeFiscalControlsHeader
		{
			get
			{
				CompositeAgent createGLM = new CompositeAgent();

				createGLM.AddAgent(GetFiscalControlsAgent);
				GLMFiscalControlsInitializerAgent fiscalControlsInitializer = new GLMFiscalControlsInitializerAgent();
				createGLM.AddAgent(fiscalControlsInitializer);
				createGLM.AddAgent(UpdateFiscalControlsAgent);
				return createGLM;
			}
		}

		/// <summary>
		/// Reads the account format and loads field code sections into GLData.Sections. The format
		/// initializer then runs, and the result is validated and written back.
		/// </summary>
		private static IAgent InitializeAccountFormatHeader
		{
			get
			{
				CompositeAgent createGLM = new CompositeAgent();

				createGLM.AddAgent(GetAccountFormatAgent);

				GetDataAgent defaultFormat = new GetDataAgent();
				defaultFormat.CommandGroup = "CRE_System_Commands";
				defaultFormat.Command = "GetFieldCodeSections";
				defaultFormat.ParentDataSetName = "GLData";
				defaultFormat.ResultingTableName = "Sections";
				// Sets @fieldCode in the working set when this agent activates, so the
				// GetFieldCodeSections command receives it without an input parameter list.
				defaultFormat.SetWorkingSetValueOnActivate("@fieldCode", 9);
				createGLM.AddAgent(defaultFormat);


				GLMAccountFormatInitializerAgent accountFormatInitializer = new GLMAccountFormatInitializerAgent();
				// Added after both the account format and the Sections table are loaded, so both
				// are present in GLData for it.
				createGLM.AddAgent(accountFormatInitializer);


				createGLM.AddAgent(UpdateAccountFormatAgent);
				return createGLM;
			}
		}

		/// <summary>
		/// Reads CoreFiscalControls into GLData under the fiscal controls table name and attaches
		/// metadata-driven error messages.
		/// </summary>
		private static IAgent GetFiscalControlsAgent
		{
			get
			{
				CompositeAgent getCoreFiscalControlsAgent = new CompositeAgent();

				GetDataAgent getCoreFiscalControlsData = new GetDataAgent();
				getCoreFiscalControlsData.CommandGroup = "CRE_GL_DbCommands";
				getCoreFiscalControlsData.Command = "CoreFiscalControls";
				getCoreFiscalControlsData.ParentDataSetName = "GLData";
				getCoreFiscalControlsData.ResultingTableName = GLServiceConstants.FiscalControlsTableName;
				getCoreFiscalControlsAgent.AddAgent(getCoreFiscalControlsData);

				// Add error messages to DataTable for required columns = MPMONTH, MPFYEARDATE
				MetaDataTableEventValidatorAgent coreFiscalControlsEventValidatorAgent = new MetaDataTableEventValidatorAgent();
				coreFiscalControlsEventValidatorAgent.DataSetName = "GLData";
				coreFiscalControlsEventValidatorAgent.DataTableName = GLServiceConstants.FiscalControlsTableName;
				coreFiscalControlsEventValidatorAgent.SourceTableName = "GLM_MASTER_FISCAL_CONTROLS";
				getCoreFiscalControlsAgent.AddAgent(coreFiscalControlsEventValidatorAgent);

				return getCoreFiscalControlsAgent;
			}
		}

		/// <summary>
		/// Validates the fiscal controls table against GLM_MASTER_FISCAL_CONTROLS, then writes it
		/// with the same CoreFiscalControls command the read used.
		/// </summary>
		private static IAgent UpdateFiscalControlsAgent
		{
			get
			{
				CompositeAgent updateCoreFiscalControlsAgent = new CompositeAgent();

				MetaDataTableValidatorAgent CoreFiscalControlsValidator = new MetaDataTableValidatorAgent();
				//Things I need for comparison with Meta file to make sure we have the right data
				CoreFiscalControlsValidator.DataTableName = GLServiceConstants.FiscalControlsTableName;
				CoreFiscalControlsValidator.DataSetName = "GLData";
				CoreFiscalControlsValidator.SourceTableName = "GLM_MASTER_FISCAL_CONTROLS";
				updateCoreFiscalControlsAgent.AddAgent(CoreFiscalControlsValidator);


				UpdateFromDataTableAgent updateCoreFiscalControlsTransaction = new UpdateFromDataTableAgent();
				updateCoreFiscalControlsTransaction.CommandGroup = "CRE_GL_DbCommands";
				updateCoreFiscalControlsTransaction.Command = "CoreFiscalControls";
				updateCoreFiscalControlsTransaction.DataSetName = "GLData";
				updateCoreFiscalControlsTransaction.DataTableName = GLServiceConstants.FiscalControlsTableName;
				updateCoreFiscalControlsAgent.AddAgent(updateCoreFiscalControlsTransaction);

				return updateCoreFiscalControlsAgent;
			}
		}

		/// <summary>
		/// Reads AccountFormat into GLData and attaches validation from GLM_MASTER_ACCOUNT_FORMAT.
		/// </summary>
		private static IAgent GetAccountFormatAgent
		{
			get
			{
				CompositeAgent getAccountFormatAgent = new CompositeAgent();

				GetDataAgent getAccountFormatData = new GetDataAgent();
				getAccountFormatData.CommandGroup = "CRE_GL_DbCommands";
				getAccountFormatData.Command = "AccountFormat";
				getAccountFormatData.ParentDataSetName = "GLData";
				getAccountFormatData.ResultingTableName = GLServiceConstants.AccountFormatTableName;
				getAccountFormatAgent.AddAgent(getAccountFormatData);

				MetaDataTableEventValidatorAgent accountFormatEventValidatorAgent = new MetaDataTableEventValidatorAgent();
				accountFormatEventValidatorAgent.DataSetName = "GLData";
				accountFormatEventValidatorAgent.DataTableName = GLServiceConstants.AccountFormatTableName;
				accountFormatEventValidatorAgent.SourceTableName = "GLM_MASTER_ACCOUNT_FORMAT";
				getAccountFormatAgent.AddAgent(accountFormatEventValidatorAgent);

				return getAccountFormatAgent;
			}
		}

		/// <summary>
		/// Validates and then writes the account format table, using the same command and names as
		/// the read.
		/// </summary>
		private static IAgent UpdateAccountFormatAgent
		{
			get
			{
				CompositeAgent updateAccountFormatAgent = new CompositeAgent();

				MetaDataTableValidatorAgent AccountFormatValidator = new MetaDataTableValidatorAgent();
				//Things I need for comparison with Meta file to make sure we have the right data
				AccountFormatValidator.DataTableName = GLServiceConstants.AccountFormatTableName;
				AccountFormatValidator.DataSetName = "GLData";
				AccountFormatValidator.SourceTableName = "GLM_MASTER_ACCOUNT_FORMAT";
				updateAccountFormatAgent.AddAgent(AccountFormatValidator);

				UpdateFromDataTableAgent updateAccountFormatTransaction = new UpdateFromDataTableAgent();
				updateAccountFormatTransaction.CommandGroup = "CRE_GL_DbCommands";
				updateAccountFormatTransaction.Command = "AccountFormat";
				updateAccountFormatTransaction.DataSetName = "GLData";
				updateAccountFormatTransaction.DataTableName = GLServiceConstants.AccountFormatTableName;
				updateAccountFormatAgent.AddAgent(updateAccountFormatTransaction);

				return updateAccountFormatAgent;
			}
		}

		#endregion

		#region Helper Methods

		/// <summary>
		/// Executes a command on a GL service only if another application is installed.
		/// The executed command assumes only one input parameter is sent in that corresponds
		/// exactly to the returned parameter name.
		/// </summary>
		/// <param name="sAppAbbr">2 character app abbreviation</param>
		/// <param name="sServiceName">Service name to execute</param>
		/// <param name="sCommand">Command in service to execute</param>
		/// <param name="sInputParamNames">additional parameter needed by calls</param>
		/// <param name="sReturnParamName">Param name of return value</param>
		/// <returns></returns>
		private static IAgent InstalledApplicationAgentBuilder(string sAppAbbr, string sServiceName, string sCommand,
															   string[] sInputParamNames, string sReturnParamName)
		{
			// Builds a caller that asks DataFolderConfigurationService whether an application is
			// installed and runs sCommand only when the answer is "1". For example, with ("JC",
			// "JC_Entity_Commands", "GetJCAccountingPeriods", {periods table}, the JC data set
			// name), the input names become the data set name followed by the periods table name,
			// and the data set is returned and exported.
			ConditionalServiceCallerAgent installedAppAgent = new ConditionalServiceCallerAgent();
			installedAppAgent.Service = "DataFolderConfigurationService";
			installedAppAgent.Command = "ApplicationInstalled";
			installedAppAgent.InputParams.Add("@abbr", sAppAbbr);
			installedAppAgent.ConditionalReturnParamName = "ApplicationInstalled";
			installedAppAgent.ConditionSuccessValue = "1"; //Match only if the returned value is "1"

			installedAppAgent.OnSuccess.Service = sServiceName;
			installedAppAgent.OnSuccess.Command = sCommand;
			// The return name is always added first as an input, so the target command receives
			// its own data set in addition to any extra names.
			installedAppAgent.OnSuccess.InputParamNames.Add(sReturnParamName);
			// A null array and an empty array both add nothing beyond the data set name.
			if (sInputParamNames != null && sInputParamNames.Length > 0)
			{
				installedAppAgent.OnSuccess.InputParamNames.AddRange(sInputParamNames);
			}
			installedAppAgent.OnSuccess.ReturnParams.Add(sReturnParamName);
			// Exporting the return parameters makes the application's data set visible after the
			// call, not just inside the conditional.
			installedAppAgent.OnSuccess.ExportReturnParams = true;

			return installedAppAgent;
		}

		/// <summary>
		/// Has the same shape as InstalledApplicationAgentBuilder but asks InterfaceActive for the
		/// pair sSourceApp, SDestApp. Every call in this file passes "GL" as the destination, so
		/// each step runs only when that application's interface to GL is active.
		/// </summary>
		private static IAgent ActiveInterfaceAgentBuilder(string sSourceApp, string SDestApp, string sServiceName,
															   string sCommand, string[] sInputParamNames, string sReturnParamName)
		{
			ConditionalServiceCallerAgent installedAppAgent = new ConditionalServiceCallerAgent();
			installedAppAgent.Service = "DataFolderConfigurationService";
			installedAppAgent.Command = "InterfaceActive";
			installedAppAgent.InputParams.Add("@sourceApp", sSourceApp);
			installedAppAgent.InputParams.Add("@destApp", SDestApp);
			installedAppAgent.ConditionalReturnParamName = "InterfaceActive";
			installedAppAgent.ConditionSuccessValue = "1"; //Match only if the returned value is "1"

			installedAppAgent.OnSuccess.Service = sServiceName;
			installedAppAgent.OnSuccess.Command = sCommand;
			installedAppAgent.OnSuccess.InputParamNames.Add(sReturnParamName);
			if (sInputParamNames != null && sInputParamNames.Length > 0)
			{
				installedAppAgent.OnSuccess.InputParamNames.AddRange(sInputParamNames);
			}
			installedAppAgent.OnSuccess.ReturnParams.Add(sReturnParamName);
			installedAppAgent.OnSuccess.ExportReturnParams = true;

			return installedAppAgent;
		}

		/// <summary>
		/// Builds a caller that checks whether the file "current" with extension GLT exists. Only
		/// when the answer is "true" does it run sSuccessCommand on GL_Entity_Commands, passing the
		/// named table in and taking it back. Unlike the application builders, it does not set
		/// ExportReturnParams.
		/// </summary>
		private static IAgent ConditionalGLTAgentBuilder(string sSuccessCommand, string sTableName)
		{
			ConditionalServiceCallerAgent checkGLTAgent = new ConditionalServiceCallerAgent();

			checkGLTAgent.Service = "DataFolderConfigurationService";
			checkGLTAgent.Command = "FileExists";
			checkGLTAgent.InputParams.Add("@filename", "current");
			checkGLTAgent.InputParams.Add("@extension", "GLT");

			checkGLTAgent.ConditionalReturnParamName = "FileExists";
			checkGLTAgent.ConditionSuccessValue = "true"; //Match only if the returned value is true
			checkGLTAgent.OnSuccess.Service = "GL_Entity_Commands";
			checkGLTAgent.OnSuccess.Command = sSuccessCommand;
			checkGLTAgent.OnSuccess.InputParamNames.Add(sTableName);
			checkGLTAgent.OnSuccess.ReturnParams.Add(sTableName);
			
			return checkGLTAgent;
		}

		/// <summary>
		/// Creates a new Hashtable on each read, with one entry mapping GLRetainedEarnings to
		/// REACCT, a column loaded by GetGLDefaultAccounts_FromConfig. Hashtable.Add throws on a
		/// duplicate key, so each key can appear only once here.
		/// </summary>
		private static Hashtable GLAccountMap
		{
			get
			{
				Hashtable accountsMapping = new Hashtable();
				accountsMapping.Add("GLRetainedEarnings", "REACCT");
				return accountsMapping;
			}
		}

		#endregion
	}
}
