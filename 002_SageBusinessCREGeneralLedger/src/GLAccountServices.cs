/*
 * Derives the balance-sheet prefix for a full GL account prefix. GetBalanceSheetPrefix takes four
 * steps. It reads the cached number of prefix sections. It finds the fiscal entity level, taken
 * from the GL controls and, for prefix-level setups, from the prefix A record. It reads the
 * balance-sheet level from the prefix A, AB or ABC record matching that level. Finally,
 * _GetBalanceSheetPrefix keeps the leading sections up to that level and pads the rest with zeros.
 * The entity service, formatting service and parameter hashtable are created once and shared by
 * every lookup. Lookup failures become Undefined levels, or an empty string at the top level.
 */
using System;
using System.Collections;
using System.Data;

using Sage.Business.AOF;

using Sage.AOF;

using Sage.Data.CRE;
using Sage.Data.CRE.Connect;

using Sage.Business.CRE.FormattingService;

using Entities=Sage.Business.CRE.Entities;

namespace Sage.Business.CRE.GeneralLedger 
{
    public class GLAccountServices
    {
        /// <summary>
        /// The values 1 to 3 come straight from a prefix record's balance-sheet level field.
        /// Undefined marks a failed or skipped lookup.
        /// </summary>
        public enum GLBalanceSheetLevel
        {
            Undefined = -1,
            PrefixA = 1,
            PrefixB = 2,
            PrefixC = 3
        }

        /// <summary>
        /// Read from the GL controls record. The level is either the whole data folder or set per
        /// prefix.
        /// </summary>
        public enum GLFiscalEntityLevelDataFolderOrPrefix
        {
            Undefined = -1,
            DataFolderLevel = 1,
            PrefixLevel = 2
        }

        /// <summary>
        /// DataFolderLevel is 0 here but 1 in the enum above. That is why
        /// GetFiscalEntityLevel(string) maps between the two explicitly instead of casting.
        /// </summary>
        public enum GLFiscalEntityLevelDataFolderOrSpecificPrefix
        {
            Undefined = -1, 
            DataFolderLevel = 0,
            PrefixALevel = 1,
            PrefixBLevel = 2, 
            PrefixCLevel = 3
        }

        /// <summary>
        /// One table reused by every _GetPrefix*Row call, which clears and refills it. Calls on one
        /// instance must therefore not overlap.
        /// </summary>
        Hashtable _parameters = new Hashtable();        
        IEntityService _entServ;
        FormattingService _formatServ;

        /// <summary>
        /// Once set, the section count is fetched only once per instance.
        /// </summary>
        bool _prefixSectionsCountSet = false;
        int _prefixSectionsCount = 0;

        public int	GetPrefixSectionsCount()
        {
            if (!_prefixSectionsCountSet)
            {
                _prefixSectionsCount = (int)_es.GetScalarInfo(Entities.GeneralLedger.GLPrefix.Name, Entities.GeneralLedger.GLPrefix.EntityOperations.GLPrefixSectionCount.Name);
                _prefixSectionsCountSet = true;
            }
        
            return _prefixSectionsCount;
        }

        /// <summary>
        /// Reads the fiscal entity level from the first row of the GL core controls. A missing row,
        /// a missing field or a non-numeric value leaves Undefined. A number outside the enum is
        /// still cast as is.
        /// </summary>
        public GLAccountServices.GLFiscalEntityLevelDataFolderOrPrefix GetFiscalEntityLevel()
        {
            GLFiscalEntityLevelDataFolderOrPrefix fiscalEntityLevel = GLFiscalEntityLevelDataFolderOrPrefix.Undefined;

            try
            {
                DataSet ds = _es.GetEntity(Entities.GeneralLedger.GLControls.Name, Entities.GeneralLedger.GLControls.EntityOperations.GLCoreControls);
                DataRow r = ds.Tables[0].Rows[0];
                fiscalEntityLevel = (GLFiscalEntityLevelDataFolderOrPrefix)Convert.ToInt32(r[Entities.GeneralLedger.GLControls.Fields.FiscalEntityLevel]);
            }
            catch (Exception)
            {
            }

            return fiscalEntityLevel;
        }

        /// <summary>
        /// A data-folder setup maps straight to DataFolderLevel. Any other result, including
        /// Undefined, extracts section A from fullPrefix and reads the prefix A record's own fiscal
        /// entity level, cast to the specific-prefix enum. A failed lookup yields Undefined.
        /// </summary>
        public GLAccountServices.GLFiscalEntityLevelDataFolderOrSpecificPrefix GetFiscalEntityLevel(string fullPrefix)
        {
            GLFiscalEntityLevelDataFolderOrSpecificPrefix fiscalEntityLevel = GLFiscalEntityLevelDataFolderOrSpecificPrefix.Undefined;

            try
            {
                GLFiscalEntityLevelDataFolderOrPrefix level = GetFiscalEntityLevel();
                if (level == GLFiscalEntityLevelDataFolderOrPrefix.DataFolderLevel)
                {
                    fiscalEntityLevel = GLFiscalEntityLevelDataFolderOrSpecificPrefix.DataFolderLevel;
                }
                else
                {
                    string prefixA = _fs.GetSectionByFieldCodeAndSectionNumber(Entities.GeneralLedger.AccountTable.AccountConstants.FieldCode,
                        Entities.GeneralLedger.AccountTable.AccountConstants.FullPrefix,
                        Entities.GeneralLedger.AccountTable.AccountConstants.PrefixA,
                        fullPrefix
                        );

                    DataRow prowA = _GetPrefixARow(prefixA);
                    fiscalEntityLevel = (GLFiscalEntityLevelDataFolderOrSpecificPrefix)Convert.ToInt32(prowA[Entities.GeneralLedger.GLPrefix.PrefixATable.Fields.FiscalEntityLevel]);
                }
            }
            catch (Exception)
            {
            }

            return fiscalEntityLevel;
        }

        /// <summary>
        /// Picks which prefix record holds the balance-sheet level. PrefixALevel reads the A record
        /// by section A, PrefixBLevel the B record by sections A+B, and PrefixCLevel the C record
        /// by sections A+B+C. DataFolderLevel and Undefined read nothing and stay Undefined, as
        /// does any thrown lookup.
        /// </summary>
        private GLAccountServices.GLBalanceSheetLevel GetBalanceSheetLevel(GLFiscalEntityLevelDataFolderOrSpecificPrefix fiscalEntityLevel, string fullPrefix)
        {
            GLBalanceSheetLevel balanceSheetLevel = GLBalanceSheetLevel.Undefined;

            try
            {
                switch (fiscalEntityLevel)
                {
                    case GLFiscalEntityLevelDataFolderOrSpecificPrefix.PrefixALevel:
                        {
                            string prefixA = _fs.GetSectionByFieldCodeAndSectionNumber(
                                Entities.GeneralLedger.AccountTable.AccountConstants.FieldCode,
                                Entities.GeneralLedger.AccountTable.AccountConstants.FullPrefix,
                                Entities.GeneralLedger.AccountTable.AccountConstants.PrefixA,
                                fullPrefix
                                );

                            DataRow prowA = _GetPrefixARow(prefixA);
                            balanceSheetLevel = (GLBalanceSheetLevel)Convert.ToInt32(prowA[Entities.GeneralLedger.GLPrefix.PrefixATable.Fields.BalanceSheetLevel]);
                            break;
                        }
                    case GLAccountServices.GLFiscalEntityLevelDataFolderOrSpecificPrefix.PrefixBLevel:
                        {
                            string prefixAB = _fs.GetSectionByFieldCodeAndSectionNumber(
                                Entities.GeneralLedger.AccountTable.AccountConstants.FieldCode,
                                Entities.GeneralLedger.AccountTable.AccountConstants.FullPrefix, 
                                Entities.GeneralLedger.AccountTable.AccountConstants.PrefixAB,
                                fullPrefix
                                );

                            DataRow pRowB = _GetPrefixBRow(prefixAB);
                            balanceSheetLevel = (GLBalanceSheetLevel)Convert.ToInt32(pRowB[Entities.GeneralLedger.GLPrefix.PrefixBTable.Fields.BalanceSheetLevel]);
                            break;
                        }
                    case GLAccountServices.GLFiscalEntityLevelDataFolderOrSpecificPrefix.PrefixCLevel:
                        {
                            string prefixABC = _fs.GetSectionByFieldCodeAndSectionNumber(
                                Entities.GeneralLedger.AccountTable.AccountConstants.FieldCode, 
                                Entities.GeneralLedger.AccountTable.AccountConstants.FullPrefix,
                                Entities.GeneralLedger.AccountTable.AccountConstants.PrefixABC, 
                                fullPrefix
                                );

                            DataRow pRowC = _GetPrefixCRow(prefixABC);
                            balanceSheetLevel = (GLBalanceSheetLevel)Convert.ToInt32(pRowC[Entities.GeneralLedger.GLPrefix.PrefixCTable.Fields.BalanceSheetLevel]);
                            break;
                        }
                    case GLAccountServices.GLFiscalEntityLevelDataFolderOrSpecificPrefix.DataFolderLevel:
                        {
                            break;
                        }
                }
            }
            catch (Exception exc)
            {
                string msg = exc.Message;
            }

            return balanceSheetLevel;
        }

        /// <summary>
        /// For example, with three sections, balance-sheet level PrefixA, section A "01" and B and
        /// C lengths of 2 and 3, the result is "01" + "00" + "000" = "0100000". Exceptions from the
        /// section count or the final build turn the result into an empty string, not fullPrefix.
        /// </summary>
        public string GetBalanceSheetPrefix(string fullPrefix)
        {
            string bsPrefix = fullPrefix;

            try
            {

                int prefixSectionsCount = this.GetPrefixSectionsCount();
                GLFiscalEntityLevelDataFolderOrSpecificPrefix fiscalEntityLevel = GetFiscalEntityLevel(fullPrefix);
                GLBalanceSheetLevel balanceSheetLevel = GetBalanceSheetLevel(fiscalEntityLevel, fullPrefix);

                bsPrefix = _GetBalanceSheetPrefix(prefixSectionsCount, fiscalEntityLevel, balanceSheetLevel, fullPrefix);
            }
            catch (Exception)
            {
                bsPrefix = "";
            }

            return bsPrefix;
        }

       
        /// <summary>
        /// Created on first access and reused for every formatting call on this instance.
        /// </summary>
        private FormattingService _fs
        {
            get
            {
                if (_formatServ == null)
                {
                    _formatServ = new FormattingService();
                }
                return _formatServ;
            }
        }

        /// <summary>
        /// Created on first access from the current CRE session; later calls reuse it.
        /// </summary>
        private IEntityService _es
        {
            get
            {
                if (_entServ == null)
                {
                    _entServ = EntityServiceFactory.Create(CRESessionFactory.GetCRESession());
                }
                return _entServ;
            }
        }


        /// <summary>
        /// Rows[0] throws when no prefix A record matches. The callers' catch blocks turn that into
        /// Undefined.
        /// </summary>
        private DataRow _GetPrefixARow(string prefixA)
        {
            _parameters.Clear();
            _parameters.Add(Entities.GeneralLedger.GLPrefix.EntityOperations.PrefixAByID.InputParams.PrefixAID, prefixA);
            DataSet tmpData = _es.GetEntity(Entities.GeneralLedger.GLPrefix.Name, Entities.GeneralLedger.GLPrefix.EntityOperations.PrefixAByID.Name, _parameters);
            return tmpData.Tables[0].Rows[0];
        }

        /// <summary>
        /// The combined A+B text is first formatted with the GLM_MASTER_ACCOUNT_PREFIX_AB format of
        /// the PBPRFX column, and the formatted text is used as the lookup ID.
        /// </summary>
        private DataRow _GetPrefixBRow(string prefixB)
        {
            prefixB = _fs.FormatText("GLM_MASTER_ACCOUNT_PREFIX_AB"
                , Entities.GeneralLedger.GLPrefix.PrefixBTable.Columns.PBPRFX
                , prefixB);

            _parameters.Clear();
            _parameters.Add(Entities.GeneralLedger.GLPrefix.EntityOperations.PrefixBByID.InputParams.PrefixBID, prefixB);
            DataSet tmpData = _es.GetEntity(Entities.GeneralLedger.GLPrefix.Name, Entities.GeneralLedger.GLPrefix.EntityOperations.PrefixBByID.Name, _parameters);
            return tmpData.Tables[0].Rows[0];
        }

        /// <summary>
        /// Same as the prefix B lookup, but it formats with the ABC format of the PCPRFX column
        /// before querying prefix C records.
        /// </summary>
        private DataRow _GetPrefixCRow(string prefixC)
        {
            prefixC = _fs.FormatText("GLM_MASTER_ACCOUNT_PREFIX_ABC"
                , Entities.GeneralLedger.GLPrefix.PrefixCTable.Columns.PCPRFX
                , prefixC);

            _parameters.Clear();
            _parameters.Add(Entities.GeneralLedger.GLPrefix.EntityOperations.PrefixCByID.InputParams.PrefixCID, prefixC);
            DataSet tmpData = _es.GetEntity(Entities.GeneralLedger.GLPrefix.Name, Entities.GeneralLedger.GLPrefix.EntityOperations.PrefixCByID.Name, _parameters);
            return tmpData.Tables[0].Rows[0];
        }

        /// <summary>
        /// With three sections, level A gives A plus zeros for B and C, level B gives A+B plus
        /// zeros for C, and any other level returns fullPrefix. With two sections, only level A
        /// changes the result, to A plus zeros for B. Any other section count returns fullPrefix
        /// unchanged.
        /// </summary>
        private string _GetBalanceSheetPrefix(int prefixSectionsCount, GLFiscalEntityLevelDataFolderOrSpecificPrefix fiscEntLevel, GLBalanceSheetLevel balanceSheetLevel, string fullPrefix)
        {
            string bsPrefix = fullPrefix;
            switch (prefixSectionsCount)
            {
                case 3:
                    {
                        switch (balanceSheetLevel)
                        {
                            case GLBalanceSheetLevel.PrefixA:
                                bsPrefix = _fs.GetSectionByFieldCodeAndSectionNumber(Entities.GeneralLedger.AccountTable.AccountConstants.FieldCode, 
                                    Entities.GeneralLedger.AccountTable.AccountConstants.FullPrefix, Entities.GeneralLedger.AccountTable.AccountConstants.PrefixA, 
                                    fullPrefix);
                                bsPrefix += _PrefixBZeros();
                                bsPrefix += _PrefixCZeros();
                                break;

                            case GLBalanceSheetLevel.PrefixB:
                                bsPrefix = _fs.GetSectionByFieldCodeAndSectionNumber(Entities.GeneralLedger.AccountTable.AccountConstants.FieldCode, 
                                    Entities.GeneralLedger.AccountTable.AccountConstants.FullPrefix, Entities.GeneralLedger.AccountTable.AccountConstants.PrefixAB, 
                                    fullPrefix);
                                bsPrefix += _PrefixCZeros();
                                break;
                        }
                        break;
                    }
                case 2:
                    {
                        switch (balanceSheetLevel)
                        {
                            case GLBalanceSheetLevel.PrefixA:
                                bsPrefix = _fs.GetSectionByFieldCodeAndSectionNumber(Entities.GeneralLedger.AccountTable.AccountConstants.FieldCode, 
                                    Entities.GeneralLedger.AccountTable.AccountConstants.FullPrefix, Entities.GeneralLedger.AccountTable.AccountConstants.PrefixA, 
                                    fullPrefix);
                                bsPrefix += _PrefixBZeros();
                                break;

                            default:
                                //nothing needs to be done, return fullPrefix from above
                                break;
                        }
                        break;
                    }
                default:
                    //nothing needs to be done. each balanceSheetLevel is covered above and return fullPrefix from above.
                    break;
            }

            return bsPrefix;
        }

        /// <summary>
        /// The zero count equals the custom length the formatting service reports for the B
        /// section.
        /// </summary>
        private string _PrefixBZeros()
        {
            int length = _fs.GetCustomLength(9, 2);
            return _GetZeros(length);
        }

        private string _PrefixCZeros()
        {
            int length = _fs.GetCustomLength(9, 3);
            return _GetZeros(length);
        }

        /// <summary>
        /// Builds a string of count zeros. A count of zero or less gives an empty string.
        /// </summary>
        private string _GetZeros(int count)
        {
            string zeros = "";
            for (short i = 1; i <= count; i++)
            {
                zeros += "0";
            }
            return zeros;
        }
    }
}
