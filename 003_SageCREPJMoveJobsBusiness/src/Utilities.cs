/*
 * Prepares a destination data folder to receive jobs moved from a source folder, reading
 * everything from a WorkingSet whose "IMoveData" entry is a PJJobsMoveData.
 * PrepareDestinationFolder drives the sequence: it classifies each folder as current or archive
 * and requires them to differ, then copies or refreshes the ts.ctl control file, copies master.ABM
 * and master.SBM for a current-to-archive move, creates missing PJ data files, checks file
 * accessibility through a PervasiveFileOpener, and compares custom field schemas and custom log
 * tables. Database work goes through DataAccessor using named commands in "CRE_PJ_DbCommands". A
 * destination without ts.ctl is treated as a fresh folder: it classifies as archive and most
 * comparison checks pass at once. The static dataFolderClass and pjFilesToCreateDict are shared by
 * every call.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using Sage.AOF;
using Sage.Business.CRE;
using Sage.Data.AOF;
using SageSI = Sage.STO.ApplicationAccessor;
using Interop.tsDataFolder;
using Sage.Business.CRE.FormattingService;
using Sage.IO;
using Sage.Diagnostics;

namespace Sage.CRE.PJMoveJobsBusiness
{
    /// <summary>
    /// Stateless apart from the two static fields, so every method can be called directly with a
    /// WorkingSet or path.
    /// </summary>
    public static class Utilities
    {
        /// <summary>
        /// The control file and the PVData folder below always travel as a pair through
        /// CopyFileAndFolderFromSourceToDestination, and IsPervasiveOnDestination removes them as a
        /// pair.
        /// </summary>
        private const string CTL_FILE_NAME = "ts.ctl";
        private const string CTL_FOLDER_NAME = "PVData\\ts_ctl";

        /// <summary>
        /// Public because callers can probe for it through ABM_ExistInDestination; both this and
        /// SBM_FILE_NAME are also put on the file opener's list by AreABFilesAccessible.
        /// </summary>
        public const string ABM_FILE_NAME = "master.ABM";
        private const string ABM_FOLDER_NAME = "PVData\\master_ABM";

        public const string SBM_FILE_NAME = "master.SBM";
        private const string SBM_FOLDER_NAME = "PVData\\master_SBM";

        private const int JOB_CUSTOM_FIELD = 16;
        private const int COST_CODE_CUSTOM_FIELD = 18;

        /// <summary>
        /// Checked only when IsApplicationInstalled("CN") returns true.
        /// </summary>
        private const int CONTRACT_SECTIONS_CUSTOM_FIELD = 303;
        private const int CONTRACT_ITEM_CUSTOM_FIELD = 304;

        /// <summary>
        /// Upper bound of the 1-based loop in AreCustomLogsTheSame, which queries
        /// JobCustomLogTable1 through JobCustomLogTable20.
        /// </summary>
        private const int NUMBEROFCUSTOMLOGTABLES = 20;

        /// <summary>
        /// Each member's ToString() is both the key into pjFilesToCreateDict and the abbreviation
        /// handed to FileLocationServices.GetDataFileLocation.
        /// </summary>
        private enum FileTypeToCreate
        {
            PJM,
            PJD,
            PJV,
            PJC,
            PJL,
            PJF
        }

        /// <summary>
        /// PrepareDestinationFolder rejects a move whose source and destination have the same
        /// value.
        /// </summary>
        public enum FolderType
        {
            CURRENT,
            ARCHIVE
        }

        /// <summary>
        /// Used only by ArePathsSame to choose how each path is turned into a UNC path before
        /// comparing.
        /// </summary>
        private enum PathTypes
        {
            LOCAL,
            SUBST,
            MAPPED,
            UNC
        }

        /// <summary>
        /// One shared interop instance, used to read and write company name, company id and data
        /// folder description, and to run the control file upgrade check.
        /// </summary>
        private static DataFolderClass dataFolderClass = new DataFolderClass();

        /// <summary>
        /// StringDictionary keys are case-insensitive; lookups always pass an enum name, so the
        /// case of the key does not matter here.
        /// </summary>
        private static StringDictionary pjFilesToCreateDict = new StringDictionary();

        /// <summary>
        /// Runs once before any member is used, so FileLocation and the accessibility checks can
        /// rely on all six entries being present.
        /// </summary>
        static Utilities()
        {
            pjFilesToCreateDict.Add(FileTypeToCreate.PJM.ToString(), "MASTER.PJM");
            pjFilesToCreateDict.Add(FileTypeToCreate.PJD.ToString(), "document.PJD");
            pjFilesToCreateDict.Add(FileTypeToCreate.PJV.ToString(), "view.PJV");
            pjFilesToCreateDict.Add(FileTypeToCreate.PJC.ToString(), "correspondence.PJC");
            pjFilesToCreateDict.Add(FileTypeToCreate.PJL.ToString(), "LOG.PJL");
            pjFilesToCreateDict.Add(FileTypeToCreate.PJF.ToString(), "FIELDREPORTS.PJF");
        }

        #region GetSourceFolderType

        /// <summary>
        /// Determine if the source folder in the working set is "Current" or "Archive".
        /// </summary>
        /// <param name="ws">Working Set which must contain a IMoveData with Source and Destination values.</param>
        public static FolderType GetSourceFolderType(WorkingSet ws)
        {
            // Throws when ws is null or lacks "IMoveData"; the cast below throws if that entry is
            // some other type.
            ValidateWorkingSet(ws);

            PJJobsMoveData pjMoveData = (PJJobsMoveData)ws.GetValue("IMoveData");
            DataAccessor pjmSource = new DataAccessor(pjMoveData.Source);
            // Only the first row of PJM_Settings is read, so the source must hold at least one
            // settings row.
            DataTable pjmSettings = pjmSource.GetDataTable("CRE_PJ_DbCommands", "PJM_Settings", ws);

            // SARCHIV false gives CURRENT and true gives ARCHIVE.
            if (!(bool)pjmSettings.Rows[0]["SARCHIV"])
            {
                return FolderType.CURRENT;
            }
            return FolderType.ARCHIVE;
        }

        #endregion

        #region GetDestinationFolderType

        /// <summary>
        /// Determine if the destination folder in the working set is "Current" or "Archive"; a folder without jobs data counts as "Archive".
        /// </summary>
        /// <param name="ws">Working Set which must contain a IMoveData with Source and Destination values.</param>
        public static FolderType GetDestinationFolderType(WorkingSet ws)
        {
            // Checks only what is on disk before opening a database connection, so an empty or
            // partly set-up folder never reaches the PJM_Settings query.
            ValidateWorkingSet(ws);

            PJJobsMoveData pjMoveData = (PJJobsMoveData)ws.GetValue("IMoveData");
            // A folder with no ts.ctl counts as archive, which makes a new folder the target of a
            // current-to-archive move.
            if (!Ts_ctlExistInDestination(pjMoveData))
            {
                return FolderType.ARCHIVE;
            }
            // FileExist resolves the PJM location through FileLocationServices, so an alternate
            // data path recorded for PJM is honoured.
            if (!(FileExist(pjMoveData.Destination, FileTypeToCreate.PJM)))
            {
                return FolderType.ARCHIVE;
            }
            DataAccessor pjmDest = new DataAccessor(pjMoveData.Destination);
            DataTable pjmSettings = pjmDest.GetDataTable("CRE_PJ_DbCommands", "PJM_Settings", ws);
            // Same SARCHIV test as the source; CopyPJMRecords sets this flag to 1 when it creates
            // the PJM.
            if (!(bool)pjmSettings.Rows[0]["SARCHIV"])
            {
                return FolderType.CURRENT;
            }
            return FolderType.ARCHIVE;
        }

        #endregion

        #region PrepareDestinationFolder

        /// <summary>
        /// Preocess destination folder to make it ready to move jobs.
        /// </summary>
        /// <param name="ws">Working Set which must contain a IMoveData with Source and Destination values.</param>
        public static void PrepareDestinationFolder(WorkingSet ws)
        {
            // Validated before the try, so a missing or null working set throws ArgumentException
            // directly instead of being wrapped in MoveJobsPreprocessingException.
            ValidateWorkingSet(ws);

            try
            {
                FolderType sourceFolderType = GetSourceFolderType(ws);
                FolderType destinationFolderType = GetDestinationFolderType(ws);

                // Example: source SARCHIV false and destination with no ts.ctl gives CURRENT and
                // ARCHIVE and continues; two CURRENT folders throw here, and the generic catch
                // below wraps that exception.
                if (sourceFolderType == destinationFolderType)
                {
                    throw new ArgumentException("Source folder and Destination folder can not both be Archive or both be Current");
                }
                // Runs first so later steps, several of which return early when the destination
                // has no ts.ctl, see the copied control file.
                PrepareTSCtlFile(ws, sourceFolderType, destinationFolderType);

                PJJobsMoveData pjMoveData = (PJJobsMoveData)ws.GetValue("IMoveData");
                // The opener works on the destination folder path with the move's credentials and
                // is shared by reference between both accessibility checks.
                PervasiveFileOpener pfo = new PervasiveFileOpener(pjMoveData.DestinationFolderPath, pjMoveData.UserName, pjMoveData.Password, false);
                if (pfo != null)
                {
                    // ABM and SBM are checked as optional with a lock test before PrepareABFiles
                    // can overwrite them.
                    if (!AreABFilesAccessible(ws, ref pfo, false, true))
                    {
                        throw new MoveJobsPJFilesAccessibilityException(pfo);
                    }
                }
                PrepareABFiles(ws, sourceFolderType, destinationFolderType);

                // Runs after the AB files are in place and before the second accessibility check,
                // which looks for MASTER.PJM and document.PJD among others.
                PreparePJFiles(ws, destinationFolderType);

                if (pfo != null)
                {
                    // Here PJM and PJD (and ABM, SBM) are required, since PreparePJFiles has just
                    // created any that the source has.
                    if (!AreMoveJobsFilesAccessible(ws, ref pfo, true))
                    {
                        throw new MoveJobsPJFilesAccessibilityException(pfo);
                    }
                }

                // The schema and log comparisons run last, when the destination files they query
                // exist.
                if (!AreCustomFieldsTheSame(ws))
                {
                    throw new MoveJobsCustomFieldsException("Custom fields in the source and destination folders are not the same");
                }

                if (!AreCustomLogsTheSame(ws))
                {
                    throw new MoveJobsCustomLogsException("Custom logs in the source and destination folders are not the same");
                }
            }
            catch (MoveJobsCustomFieldsException)
            {
                throw;
            }
            catch (MoveJobsCustomLogsException)
            {
                throw;
            }
            catch (MoveJobsPJFilesAccessibilityException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new MoveJobsPreprocessingException("Failed to prepare the destination folder for moving jobs", ex);
            }
            finally
            {
                // Runs on success and failure alike, reopening MASTER.PJM in the source folder as
                // ResetSourceConnection describes.
                ResetSourceConnection(ws);
            }
        }

        #endregion

        #region PrepareTSCtlFile

        /// <summary>
        /// Handles three cases: no destination ts.ctl means copy it and set the description if the
        /// working set carries "DataFolderDescription"; an existing one with a current-to-archive
        /// move means overwrite it from the source and restore the destination's company name,
        /// description and FileLocations rows; any other case leaves it untouched.
        /// </summary>
        private static void PrepareTSCtlFile(WorkingSet ws, FolderType sourceFolderType, FolderType destinationFolderType)
        {
            PJJobsMoveData pjMoveData = (PJJobsMoveData)ws.GetValue("IMoveData");
            if (!Ts_ctlExistInDestination(pjMoveData))
            {
                CopyFileAndFolderFromSourceToDestination(pjMoveData.SourceFolderPath, pjMoveData.DestinationFolderPath, CTL_FILE_NAME, CTL_FOLDER_NAME);
                if (ws.Contains("DataFolderDescription"))
                {
                    dataFolderClass.SetDataFolderDescription(pjMoveData.DestinationFolderPath, (string)ws.GetValue("DataFolderDescription"));
                }
            }
            else if ((sourceFolderType == FolderType.CURRENT) && (destinationFolderType == FolderType.ARCHIVE))
            {
                // These values and the FileLocations table are read before the copy, because the
                // copy replaces the control file they come from.
                string companyName = dataFolderClass.GetCompanyName(pjMoveData.DestinationFolderPath);
                string dataFolderDescription = dataFolderClass.GetDataFolderDescription(pjMoveData.DestinationFolderPath);
                DataTable originalTable = GetDestFileLocations(ws);
                CopyFileAndFolderFromSourceToDestination(pjMoveData.SourceFolderPath, pjMoveData.DestinationFolderPath, CTL_FILE_NAME, CTL_FOLDER_NAME);
                dataFolderClass.SetDataFolderDescription(pjMoveData.DestinationFolderPath, dataFolderDescription);
                string companyId;
                // The company id is read after the copy, so it comes from the new control file and
                // is paired with the old company name.
                dataFolderClass.GetCompanyId(pjMoveData.DestinationFolderPath, out companyId);
                dataFolderClass.SetCompanyName(pjMoveData.DestinationFolderPath, companyName, companyId);
                // Puts back the destination's own file location rows, which the copied control
                // file would otherwise replace.
                SetDestFileLocations(ws, originalTable);
            }
        }

        #endregion

        #region PrepareABFiles

        /// <summary>
        /// Only a current-to-archive move copies the address book files; the source copies
        /// overwrite any destination ones.
        /// </summary>
        private static void PrepareABFiles(WorkingSet ws, FolderType sourceFolderType, FolderType destinationFolderType)
        {
            if ((sourceFolderType == FolderType.CURRENT) && (destinationFolderType == FolderType.ARCHIVE))
            {
                PJJobsMoveData pjMoveData = (PJJobsMoveData)ws.GetValue("IMoveData");

                CopyFileAndFolderFromSourceToDestination(pjMoveData.SourceFolderPath, pjMoveData.DestinationFolderPath, ABM_FILE_NAME, ABM_FOLDER_NAME);

                CopyFileAndFolderFromSourceToDestination(pjMoveData.SourceFolderPath, pjMoveData.DestinationFolderPath, SBM_FILE_NAME, SBM_FOLDER_NAME);
            }
        }

        #endregion

        #region PreparePJFiles

        /// <summary>
        /// The PJM is built only for an archive destination lacking one; its settings, processing
        /// and key rows are then taken from the source.
        /// </summary>
        private static void PreparePJFiles(WorkingSet ws, FolderType destinationFolderType)
        {
            PJJobsMoveData pjMoveData = (PJJobsMoveData)ws.GetValue("IMoveData");

            if ((destinationFolderType == FolderType.ARCHIVE) && (!(FileExist(pjMoveData.Destination, FileTypeToCreate.PJM))))
            {
                CreateFileInDestinationIfInSource(ws, FileTypeToCreate.PJM);
                CopyPJMRecords(ws);
            }

            // Each remaining file is created only if the source has it and the destination does
            // not, so existing destination files are never recreated.
            CreateFileInDestinationIfInSource(ws, Utilities.FileTypeToCreate.PJD);

            CreateFileInDestinationIfInSource(ws, Utilities.FileTypeToCreate.PJV);

            CreateFileInDestinationIfInSource(ws, Utilities.FileTypeToCreate.PJC);

            CreateFileInDestinationIfInSource(ws, Utilities.FileTypeToCreate.PJL);

            CreateFileInDestinationIfInSource(ws, Utilities.FileTypeToCreate.PJF);
        }

        /// <summary>
        /// Both existence checks go through FileLocationServices, so each side's configured data
        /// path is used.
        /// </summary>
        private static void CreateFileInDestinationIfInSource(WorkingSet ws, FileTypeToCreate type)
        {
            PJJobsMoveData pjMoveData = (PJJobsMoveData)ws.GetValue("IMoveData");
            if ((!FileExist(pjMoveData.Destination, type)) && (FileExist(pjMoveData.Source, type)))
            {
                CreateFile(type, ws);
            }
        }

        #endregion

        #region ValidateSections

        /// <summary>
        /// Returns true without querying when the destination has no ts.ctl; otherwise checks
        /// sections 16 and 18, then 303 and 304 when "CN" is installed, stopping at the first
        /// mismatch.
        /// </summary>
        public static bool ValidateSections(WorkingSet ws)
        {
            ValidateWorkingSet(ws);

            PJJobsMoveData pjMoveData = (PJJobsMoveData)ws.GetValue("IMoveData");

            if (!Ts_ctlExistInDestination(pjMoveData))
            {
                return true;
            }

            if (!ValidateASection(pjMoveData, JOB_CUSTOM_FIELD))
            {
                return false;
            }

            if (!ValidateASection(pjMoveData, COST_CODE_CUSTOM_FIELD))
            {
                return false;
            }

            if (SageSI.ApplicationAccessor.IsApplicationInstalled("CN"))
            {
                if (!ValidateASection(pjMoveData, CONTRACT_SECTIONS_CUSTOM_FIELD))
                {
                    return false;
                }

                if (!ValidateASection(pjMoveData, CONTRACT_ITEM_CUSTOM_FIELD))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Rows are compared in the order returned, column by column, as strings. Example: both
        /// sides return 3 rows, and row 2 column 1 holds "A" in the source and "B" in the
        /// destination, so the result is false.
        /// </summary>
        private static bool ValidateASection(PJJobsMoveData pjMoveData, Int32 sectionNumber)
        {
            DataAccessor sourceAccessor = new DataAccessor(pjMoveData.Source);
            DataAccessor destAccessor = new DataAccessor(pjMoveData.Destination);
            // A new WorkingSet carrying only "@code" is used for both queries, not the caller's.
            WorkingSet ws = new WorkingSet();
            ws.AddValue("@code", sectionNumber);
            DataTable sourceTable = sourceAccessor.GetDataTable("CRE_PJ_DbCommands", "Sections", ws);
            DataTable destTable = destAccessor.GetDataTable("CRE_PJ_DbCommands", "Sections", ws);

            // Different row counts fail before any cell is compared.
            if (sourceTable.Rows.Count != destTable.Rows.Count)
            {
                return false;
            }

            for (int i = 0; i < sourceTable.Rows.Count; i++)
            {
                for (int j = 0; j < sourceTable.Columns.Count; j++)
                {
                    if (!(sourceTable.Rows[i][j].ToString().Equals(destTable.Rows[i][j].ToString())))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        #endregion

        #region GetDestFileLocations

        /// <summary>
        /// Read from the destination before its control file is replaced, so SetDestFileLocations
        /// can restore these rows afterwards.
        /// </summary>
        private static DataTable GetDestFileLocations(WorkingSet ws)
        {
            PJJobsMoveData pjMoveData = (PJJobsMoveData)ws.GetValue("IMoveData");
            DataAccessor pjdest = new DataAccessor(pjMoveData.Destination);
            DataTable fileLocationsTable = pjdest.GetDataTable("CRE_PJ_DbCommands", "FileLocations", ws);
            return fileLocationsTable;
        }

        #endregion

        #region SetDestFileLocations

        /// <summary>
        /// Rewrites the destination FileLocations in two updates: first every current row is marked
        /// deleted and sent, then the saved rows are imported, marked added and sent as inserts.
        /// </summary>
        private static void SetDestFileLocations(WorkingSet ws, DataTable originalTable)
        {
            PJJobsMoveData pjMoveData = (PJJobsMoveData)ws.GetValue("IMoveData");
            DataAccessor destAccessor = new DataAccessor(pjMoveData.Destination);
            DataTable modifiedTable = destAccessor.GetDataTable("CRE_PJ_DbCommands", "FileLocations", ws);
            foreach (DataRow rw in modifiedTable.Rows)
            {
                rw.Delete();
            }
            // The deletions are sent before the originals are imported so the insert pass does not
            // collide with existing rows.
            destAccessor.UpdateFromDataTable("CRE_PJ_DbCommands", "FileLocations", modifiedTable, ws);
            foreach (DataRow rw in originalTable.Rows)
            {
                modifiedTable.ImportRow(rw);
            }
            foreach (DataRow rw in modifiedTable.Rows)
            {
                // SetAdded forces an insert for each row regardless of the state ImportRow copied
                // from the saved table.
                rw.SetAdded();
            }
            destAccessor.UpdateFromDataTable("CRE_PJ_DbCommands", "FileLocations", modifiedTable, ws);
        }

        #endregion

        #region AreThereAlternatePJFileLocations

        /// <summary>
        /// Looks at the source folder's FileLocations with no control file check.
        /// </summary>
        public static bool AreThereAlternatePJFileLocationsInSource(WorkingSet ws)
        {
            ValidateWorkingSet(ws);

            return AreThereAlternatePJFileLocationsInConnection(ws, true);
        }

        public static bool AreThereAlternatePJFileLocationsInDestination(WorkingSet ws)
        {
            ValidateWorkingSet(ws);

            PJJobsMoveData pjMoveData = (PJJobsMoveData)ws.GetValue("IMoveData");
            // A destination without ts.ctl has no file locations to report, so it answers false
            // without querying.
            if (!Ts_ctlExistInDestination(pjMoveData))
            {
                return false;
            }

            return AreThereAlternatePJFileLocationsInConnection(ws, false);
        }

        /// <summary>
        /// True when any FileLocations row for PJC, PJD, PJF, PJL or PJM has a non-empty DATAPTH.
        /// Example: FILEABR "PJD" with a path gives true; "PJV" with a path is ignored.
        /// </summary>
        private static bool AreThereAlternatePJFileLocationsInConnection(WorkingSet ws, bool source)
        {
            StringCollection pjFiles = new StringCollection();
            pjFiles.AddRange(new string[] { "PJC", "PJD", "PJF", "PJL", "PJM" });
            PJJobsMoveData pjMoveData = (PJJobsMoveData)ws.GetValue("IMoveData");

            DataAccessor pjAccessor;
            if (source)
            {
                pjAccessor = new DataAccessor(pjMoveData.Source);
            }
            else
            {
                pjAccessor = new DataAccessor(pjMoveData.Destination);
            }
            DataTable fileLocationsTable = pjAccessor.GetDataTable("CRE_PJ_DbCommands", "FileLocations", ws);
            foreach (DataRow aRow in fileLocationsTable.Rows)
            {
                // StringCollection.Contains compares case-sensitively, so FILEABR must match the
                // upper-case abbreviations exactly.
                if (pjFiles.Contains(aRow["FILEABR"].ToString()) && (aRow["DATAPTH"].ToString().Length > 0))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region CopyPJMRecords

        /// <summary>
        /// Fills a newly created destination PJM from the source: PJM_Settings and PJM_Processing
        /// first rows are copied column by column, and every PJM_KeyFactory row is appended and
        /// inserted.
        /// </summary>
        private static void CopyPJMRecords(WorkingSet ws)
        {
            PJJobsMoveData pjMoveData = (PJJobsMoveData)ws.GetValue("IMoveData");
            DataAccessor destAccessor = new DataAccessor(pjMoveData.Destination);
            DataAccessor sourceAccessor = new DataAccessor(pjMoveData.Source);

            DataTable destTable = destAccessor.GetDataTable("CRE_PJ_DbCommands", "PJM_Settings", ws);
            DataTable sourceTable = sourceAccessor.GetDataTable("CRE_PJ_DbCommands", "PJM_Settings", ws);
            // Copies by column index, so both sides must return the same column order and at least
            // one row.
            for (int i = 0; i < destTable.Columns.Count; i++)
            {
                destTable.Rows[0][i] = sourceTable.Rows[0][i];
            }
            // Set after the column copy so it overrides the source's SARCHIV value, marking the
            // new destination as archive.
            destTable.Rows[0]["SARCHIV"] = 1;

            destAccessor.UpdateFromDataTable("CRE_PJ_DbCommands", "PJM_Settings", destTable, ws);

            destTable = destAccessor.GetDataTable("CRE_PJ_DbCommands", "PJM_Processing", ws);
            sourceTable = sourceAccessor.GetDataTable("CRE_PJ_DbCommands", "PJM_Processing", ws);
            for (int i = 0; i < destTable.Columns.Count; i++)
            {
                destTable.Rows[0][i] = sourceTable.Rows[0][i];
            }
            destAccessor.UpdateFromDataTable("CRE_PJ_DbCommands", "PJM_Processing", destTable, ws);

            destTable = destAccessor.GetDataTable("CRE_PJ_DbCommands", "PJM_KeyFactory", ws);
            sourceTable = sourceAccessor.GetDataTable("CRE_PJ_DbCommands", "PJM_KeyFactory", ws);
            // Source rows are imported into the destination table and then all rows in it are
            // marked added, so the update inserts them.
            foreach (DataRow rw in sourceTable.Rows)
            {
                destTable.ImportRow(rw);
            }
            foreach (DataRow rw in destTable.Rows)
            {
                rw.SetAdded();
            }
            destAccessor.UpdateFromDataTable("CRE_PJ_DbCommands", "PJM_KeyFactory", destTable, ws);
        }
        #endregion

        #region CopyFileAndFolderFromSourceToDestination

        /// <summary>
        /// Example: source "X:\Src" with "ts.ctl" and "PVData\ts_ctl" copies "X:\Src\ts.ctl" and
        /// the folder "X:\Src\PVData\ts_ctl" to the same relative places in the destination.
        /// </summary>
        private static void CopyFileAndFolderFromSourceToDestination(String sourceFolder, String destinationFolder, String fileName, String folderName)
        {
            string sourceFileSpec = Path.Combine(sourceFolder, fileName);
            string destFileSpec = Path.Combine(destinationFolder, fileName);
            string sourceFolderSpec = Path.Combine(sourceFolder, folderName);
            string destFolderSpec = Path.Combine(destinationFolder, folderName);

            // The file is overwritten if present; the folder is copied after it with the same
            // overwrite flag passed to CopyDirectory.
            File.Copy(sourceFileSpec, destFileSpec, true);
            Sage.IO.PathUtils.CopyDirectory(sourceFolderSpec, destFolderSpec, true);
        }
        #endregion

        #region CreateFile

        /// <summary>
        /// Maps a file type to a "Create" command name, e.g. PJL to "CreatePJL", and runs it
        /// against the destination with the caller's working set.
        /// </summary>
        private static void CreateFile(FileTypeToCreate type, WorkingSet ws)
        {
            PJJobsMoveData pjMoveData = (PJJobsMoveData)ws.GetValue("IMoveData");
            DataAccessor destAccessor = new DataAccessor(pjMoveData.Destination);

            string createStoredProcedure = String.Empty;

            switch (type)
            {
                case FileTypeToCreate.PJM:
                    createStoredProcedure = "CreatePJM";
                    break;
                case FileTypeToCreate.PJD:
                    createStoredProcedure = "CreatePJD";
                    break;
                case FileTypeToCreate.PJV:
                    createStoredProcedure = "CreatePJV";
                    break;
                case FileTypeToCreate.PJC:
                    createStoredProcedure = "CreatePJC";
                    break;
                case FileTypeToCreate.PJL:
                    createStoredProcedure = "CreatePJL";
                    break;
                case FileTypeToCreate.PJF:
                    createStoredProcedure = "CreatePJF";
                    break;
                // Reached only by a value outside the six declared members.
                default:
                    string error = type.ToString() + " is not a supported file type to create";
                    throw new ArgumentException(error, "ws");
            }

            destAccessor.ExecuteNonQueryCommand("CRE_PJ_DbCommands", createStoredProcedure, ws);
        }

        #endregion

        #region FileExistInDestination

        /// <summary>
        /// Checks the destination folder path itself, not a FileLocationServices location, since
        /// the control file lives at the folder root.
        /// </summary>
        public static bool Ts_ctlExistInDestination(PJJobsMoveData pjMoveData)
        {
            return (FileExistInDestination(pjMoveData, CTL_FILE_NAME));
        }


        public static bool ABM_ExistInDestination(PJJobsMoveData pjMoveData)
        {
            return (FileExistInDestination(pjMoveData, ABM_FILE_NAME));
        }
        #endregion

        /// <summary>
        /// Throws on a null move data argument; no database or service lookup is involved.
        /// </summary>
        private static bool FileExistInDestination(PJJobsMoveData pjMoveData, string fileName)
        {
            Sage.Diagnostics.ArgumentValidator.ValidateNonNullReference(pjMoveData, "Parameter : pjMoveData", "FileExistInDestination");

            FileInfo fi = new FileInfo(Path.Combine(pjMoveData.DestinationFolderPath, fileName));
            return (fi.Exists);
        }

        /// <summary>
        /// Unlike FileExistInDestination, the location comes from the folder's file location
        /// service.
        /// </summary>
        private static bool FileExist(IConnectionInfo folderConnection, FileTypeToCreate fileType)
        {
            FileInfo fi = new FileInfo(FileLocation(folderConnection, fileType));
            return (fi.Exists);
        }

        /// <summary>
        /// Example: PJD resolves GetDataFileLocation("PJD") and appends "document.PJD".
        /// </summary>
        private static string FileLocation(IConnectionInfo folderConnection, FileTypeToCreate fileType)
        {
            FileLocationServices fls = new FileLocationServices(folderConnection);
            return (Path.Combine(fls.GetDataFileLocation(fileType.ToString()), pjFilesToCreateDict[fileType.ToString()]));
        }

        /// <summary>
        /// Shared guard for the public entry points: rejects a null working set and one without
        /// "IMoveData".
        /// </summary>
        private static void ValidateWorkingSet(WorkingSet ws)
        {
            Sage.Diagnostics.ArgumentValidator.ValidateNonNullReference(ws, "Parameter : ws", "ValidateWorkingSet");
            if (!(ws.Contains("IMoveData")))
            {
                throw new ArgumentException("Working set does not contain IMoveData", "ws");
            }
        }

        #region AreCustomFieldsTheSame

        /// <summary>
        /// Passes when the destination has no ts.ctl or no PJM. Otherwise job custom fields must
        /// match, and the four document custom field schemas are compared only when both folders
        /// have a PJD file.
        /// </summary>
        public static bool AreCustomFieldsTheSame(WorkingSet ws)
        {
            ValidateWorkingSet(ws);

            PJJobsMoveData pjMoveData = (PJJobsMoveData)ws.GetValue("IMoveData");

            if (!Ts_ctlExistInDestination(pjMoveData))
            {
                return true;
            }
            if (!FileExist(pjMoveData.Destination, FileTypeToCreate.PJM))
            {
                return true;
            }
            if (!AreSchemasTheSame(ws, "JobCustomFieldsSchema"))
            {
                return false;
            }
            if ((FileExist(pjMoveData.Destination, FileTypeToCreate.PJD)) && (FileExist(pjMoveData.Source, FileTypeToCreate.PJD)))
            {
                if (!AreSchemasTheSame(ws, "MeetingMinutesCustomFieldsSchema"))
                {
                    return false;
                }
                if (!AreSchemasTheSame(ws, "RFICustomFieldsSchema"))
                {
                    return false;
                }
                if (!AreSchemasTheSame(ws, "SubmittalCustomFieldsSchema"))
                {
                    return false;
                }
                if (!AreSchemasTheSame(ws, "TransmittalCustomFieldsSchema"))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Matches when both tables have the same column count and every destination column name
        /// exists in the source; order and type are not compared. Example: {A,B} against {B,A}
        /// matches, {A,B} against {A,C} does not.
        /// </summary>
        private static bool AreSchemasTheSame(WorkingSet ws, string storedProcudure)
        {
            PJJobsMoveData pjMoveData = (PJJobsMoveData)ws.GetValue("IMoveData");
            DataAccessor destAccessor = new DataAccessor(pjMoveData.Destination);
            DataAccessor sourceAccessor = new DataAccessor(pjMoveData.Source);

            DataTable destTable = destAccessor.GetDataTable("CRE_PJ_DbCommands", storedProcudure, ws);
            DataTable sourceTable = sourceAccessor.GetDataTable("CRE_PJ_DbCommands", storedProcudure, ws);

            if (destTable.Columns.Count != sourceTable.Columns.Count)
            {
                return false;
            }
            foreach (DataColumn col in destTable.Columns)
            {
                if (!sourceTable.Columns.Contains(col.ColumnName))
                {
                    return false;
                }
            }
            return true;
        }
        #endregion

        #region AreCustomLogsTheSame
        /// <summary>
        /// Passes when the destination has no ts.ctl or no PJL; otherwise each numbered custom log
        /// table must have matching column names.
        /// </summary>
        public static bool AreCustomLogsTheSame(WorkingSet ws)
        {
            ValidateWorkingSet(ws);

            PJJobsMoveData pjMoveData = (PJJobsMoveData)ws.GetValue("IMoveData");

            if (!Ts_ctlExistInDestination(pjMoveData))
            {
                return true;
            }
            if (!FileExist(pjMoveData.Destination, FileTypeToCreate.PJL))
            {
                return true;
            }
            DataAccessor destAccessor = new DataAccessor(pjMoveData.Destination);
            DataAccessor sourceAccessor = new DataAccessor(pjMoveData.Source);

            DataTable destTable = null;
            DataTable sourceTable = null;
            // Example: i = 3 queries "JobCustomLogTable3" on both sides.
            for (int i = 1; i <= NUMBEROFCUSTOMLOGTABLES; i++)
            {
                String customLogTable = "JobCustomLogTable" + i.ToString();
                // The source query is not guarded, so its exceptions propagate to the caller.
                sourceTable = sourceAccessor.GetDataTable("CRE_PJ_DbCommands", customLogTable, ws);
                try
                {
                    destTable = destAccessor.GetDataTable("CRE_PJ_DbCommands", customLogTable, ws);
                }
                catch (DataException)
                {
                    return false;
                }

                if (destTable.Columns.Count != sourceTable.Columns.Count)
                {
                    return false;
                }
                foreach (DataColumn col in destTable.Columns)
                {
                    if (!sourceTable.Columns.Contains(col.ColumnName))
                    {
                        return false;
                    }
                }
            }

            return true;
        }
        #endregion

        #region AreABFilesAccessible
        // Determine whether the AB files in the destination connection are accessible.
        public static bool AreABFilesAccessible(WorkingSet ws,
                                                     ref PervasiveFileOpener pjFileOpener,
                                                     bool bRequired_ABM_SBM_Files,
                                                     bool bTestLock)
        {
            // Throws for a null opener; the working set check follows.
            Sage.Diagnostics.ArgumentValidator.ValidateNonNullReference(pjFileOpener, "pjFileOpener", "Utilities.AreABFilesAccessible");

            ValidateWorkingSet(ws);

            PJJobsMoveData pjMoveData = (PJJobsMoveData)ws.GetValue("IMoveData");

            // With no destination ts.ctl there are no AB files to test, so it passes.
            if (!Ts_ctlExistInDestination(pjMoveData))
            {
                return true;
            }

            if (pjFileOpener != null)
            {
                // Set the exclusive file mode
                pjFileOpener.SetExclusiveSharedFileMode(bTestLock);

                // Add file 
                pjFileOpener.AddDataFileToFileList(ABM_FILE_NAME);
                pjFileOpener.AddDataFileToFileList(SBM_FILE_NAME);

                bool retResult = true;
                // Get owner of the files
                if (bRequired_ABM_SBM_Files)
                {
                    // Required mode demands the files be accessible; optional mode uses the
                    // opener's optional check, which the caller selects for a folder that may lack
                    // them.
                    retResult = pjFileOpener.EnsureFileListAccessibility();
                }
                else
                {
                    retResult = pjFileOpener.EnsureOptionalFileListAccessibility();
                }
                if (retResult)
                {
                    // On success ABM and SBM are removed from the list so the shared opener can be
                    // reused for other files; on failure they stay listed.
                    pjFileOpener.RemoveDataFileFromFileList(ABM_FILE_NAME);
                    pjFileOpener.RemoveDataFileFromFileList(SBM_FILE_NAME);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        #endregion

        #region AreMoveJobsFilesAccessible
        // Determine whether the PJ files in the destination connection are accessible.
        public static bool AreMoveJobsFilesAccessible(WorkingSet ws,
                                                     ref PervasiveFileOpener pjFileOpener,
                                                     bool bRequired_PJM_PJD_ABM_SBM_Files)
        {
            // Checks ABM and SBM first with no lock test, then PJM and PJD under exclusive mode,
            // then the optional PJC, PJF and PJL files; true only when every stage passes.
            Sage.Diagnostics.ArgumentValidator.ValidateNonNullReference(pjFileOpener, "pjFileOpener", "Utilities.AreMoveJobsFilesAccessible");

            ValidateWorkingSet(ws);

            PJJobsMoveData pjMoveData = (PJJobsMoveData)ws.GetValue("IMoveData");

            if (!Ts_ctlExistInDestination(pjMoveData))
            {
                return true;
            }

            if (pjFileOpener != null)
            {
                // check ABM and SBM files
                if (AreABFilesAccessible(ws, ref pjFileOpener, bRequired_PJM_PJD_ABM_SBM_Files, false))
                {
                    // Set the exclusive file mode for lock
                    pjFileOpener.SetExclusiveSharedFileMode(true);

                    // Add files 
                    pjFileOpener.AddDataFileToFileList(pjFilesToCreateDict[FileTypeToCreate.PJM.ToString()]);
                    pjFileOpener.AddDataFileToFileList(pjFilesToCreateDict[FileTypeToCreate.PJD.ToString()]);

                    // When not required, PJM and PJD stay on the list and are tested together with
                    // the optional files below.
                    if (bRequired_PJM_PJD_ABM_SBM_Files)
                    {
                        // Get owner of the files
                        if (pjFileOpener.EnsureFileListAccessibility())
                        {
                            pjFileOpener.RemoveDataFileFromFileList(pjFilesToCreateDict[FileTypeToCreate.PJM.ToString()]);
                            pjFileOpener.RemoveDataFileFromFileList(pjFilesToCreateDict[FileTypeToCreate.PJD.ToString()]);
                        }
                        else
                        {
                            return false;
                        }
                    }

                    // add optional files PJC, PJF, PJL
                    pjFileOpener.AddDataFileToFileList(pjFilesToCreateDict[FileTypeToCreate.PJC.ToString()]);
                    pjFileOpener.AddDataFileToFileList(pjFilesToCreateDict[FileTypeToCreate.PJF.ToString()]);
                    pjFileOpener.AddDataFileToFileList(pjFilesToCreateDict[FileTypeToCreate.PJL.ToString()]);

                    if (pjFileOpener.EnsureOptionalFileListAccessibility())
                    {
                        return true;
                    }
                }
                else
                {
                    return false;
                }
            }
            // Reached when the optional file check fails.
            return false;
        }
        #endregion

        #region Write access test

        /// <summary>
        /// Proves write and delete rights by creating a randomly named subdirectory, writing
        /// "test.tmp" in it, and deleting the subdirectory. A missing directory throws
        /// ArgumentException; security or unauthorized-access failures return false; other IO
        /// errors propagate.
        /// </summary>
        public static bool DoesUserHaveAccessRights(string path)
        {
            Sage.Diagnostics.ArgumentValidator.ValidateNonEmptyString(path, "path", "PathUtils.DoesUserHaveAccessRights");

            DirectoryInfo di = null;

            try
            {
                di = new DirectoryInfo(path);
                if (!di.Exists)
                {
                    string msg = "Directory " + path + " does not exist";
                    throw new ArgumentException(msg);
                }

                // Try to create a sub directory - WRITE access
                DirectoryInfo tempDir = di.CreateSubdirectory(Path.GetRandomFileName());

                // Try to create a file in the sub directory - WRITE access
                FileInfo tempFile = new FileInfo(Path.Combine(tempDir.FullName, "test.tmp"));
                // FileMode.Create creates or truncates the file; closing it at once is enough for
                // the write test.
                FileStream fs = tempFile.Open(FileMode.Create, FileAccess.ReadWrite);
                fs.Close();

                // Delete the sub directory - DELETE access
                tempDir.Delete(true);
            }
            catch (System.Security.SecurityException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
            return true;
        }
        #endregion

        #region IsPervasiveOnDestination
        /// <param name="ws">Working Set which must contain a IMoveData</param>
        public static bool IsPervasiveOnDestination(WorkingSet ws)
        {
            // Records whether this call copied the control file, so only a file it added is
            // removed in the finally block.
            bool tsContolFileExistenceChanged = false;
            // The working set is not validated here, so a missing "IMoveData" surfaces from
            // GetValue or the cast.
            PJJobsMoveData pjMoveData = (PJJobsMoveData)ws.GetValue("IMoveData");

            if (!Ts_ctlExistInDestination(pjMoveData))
            {
                tsContolFileExistenceChanged = true;
                // With no control file the destination is tested with a temporary copy of the
                // source's.
                CopyFileAndFolderFromSourceToDestination(pjMoveData.SourceFolderPath, pjMoveData.DestinationFolderPath, CTL_FILE_NAME, CTL_FOLDER_NAME);
            }

            try
            {
                // The return value is ignored; only whether the call throws matters.
                dataFolderClass.ControlFileRequiresUpgrade(pjMoveData.DestinationFolderPath);
            }
            catch (System.Runtime.InteropServices.COMException cex)
            {
                // A COMException whose message contains "TS 2695" gives false; any other
                // COMException is rethrown.
                if (cex.Message.Contains("TS 2695"))
                {
                    return false;
                }
                else
                {
                    throw;
                }
            }
            finally
            {
                // Runs after the check whatever its outcome, removing the temporary ts.ctl, its
                // folder and an empty PVData; a control file that existed before this call is left
                // alone.
                if ((tsContolFileExistenceChanged) && (Ts_ctlExistInDestination(pjMoveData)))
                {
                    try
                    {
                        FileInfo deleteFile = new FileInfo(Path.Combine(pjMoveData.DestinationFolderPath, CTL_FILE_NAME));
                        deleteFile.Delete();

                        DirectoryInfo deleteDirectory = new DirectoryInfo(Path.Combine(pjMoveData.DestinationFolderPath, CTL_FOLDER_NAME));
                        deleteDirectory.Delete(true);

                        DirectoryInfo pvData = new DirectoryInfo(Path.Combine(pjMoveData.DestinationFolderPath, "PVData"));
                        pvData.Delete(false); // only removes the folder if it is empty
                    }
                    catch { }
                }
            }

            return true;
        }
        #endregion

        #region ResetSourceConnection
        /// <summary>
        /// Resets the connection string in the database, so that the host used will be SERVERENGINE. This is required so Jobs does not get confused
        /// when we do a restricted collapse, and delete jobs.
        /// </summary>
        /// <param name="ws">Working Set which must contain a IMoveData with Source and Destination values.</param>
        public static void ResetSourceConnection(WorkingSet ws)
        {
            // Opens MASTER.PJM in the source folder through a new opener; the accessibility result
            // is not used.
            ValidateWorkingSet(ws);
            PJJobsMoveData pjMoveData = (PJJobsMoveData)ws.GetValue("IMoveData");
            PervasiveFileOpener sourcePfo = new PervasiveFileOpener(pjMoveData.SourceFolderPath, pjMoveData.UserName, pjMoveData.Password, false);
            sourcePfo.EnsureSingleFileAccessibility(pjFilesToCreateDict[Utilities.FileTypeToCreate.PJM.ToString()]);
        }
        #endregion

        #region ArePathsSame
        /// <summary>
        /// This method evaluates 2 paths to determine if they point to the same path folder
        /// This comparison is done taking the possibility of sutsted drives, mapped drives and credential servers under consideration 
        /// </summary>
        public static bool ArePathsSame(string leftPath, string rightPath)
        {
            // Each path is classified as UNC, mapped, subst or local, tested in that order. Two
            // local paths or two UNC paths are compared as given; otherwise each non-UNC path is
            // converted to UNC first. Example: a local left path and a UNC right path convert only
            // the left one.
            Sage.Diagnostics.ArgumentValidator.ValidateNonEmptyString(leftPath, "leftPath", "PathUtils.ArePathsSame");
            Sage.Diagnostics.ArgumentValidator.ValidateNonEmptyString(rightPath, "rightPath", "PathUtils.ArePathsSame");

            PathTypes leftPathType = PathTypes.LOCAL;
            PathTypes rightPathType = PathTypes.LOCAL;

            if (PathUtils.IsPathUNC(leftPath))
            {
                leftPathType = PathTypes.UNC;
            }
            else if (PathUtils.IsPathMappedDrive(leftPath))
            {
                leftPathType = PathTypes.MAPPED;
            }
            else if (PathUtils.IsPathToSubstDrive(leftPath))
            {
                leftPathType = PathTypes.SUBST;
            }

            if (PathUtils.IsPathUNC(rightPath))
            {
                rightPathType = PathTypes.UNC;
            }
            else if (PathUtils.IsPathMappedDrive(rightPath))
            {
                rightPathType = PathTypes.MAPPED;
            }
            else if (PathUtils.IsPathToSubstDrive(rightPath))
            {
                rightPathType = PathTypes.SUBST;
            }

            if ((leftPathType != PathTypes.LOCAL) || (rightPathType != PathTypes.LOCAL))
            {
                if ((leftPathType != PathTypes.UNC) || (rightPathType != PathTypes.UNC))
                {
                    if (leftPathType == PathTypes.LOCAL)
                    {
                        leftPath = PathUtils.GetUNCPathForFilePath(leftPath);
                    }
                    else if (leftPathType == PathTypes.MAPPED)
                    {
                        leftPath = PathUtils.UNCPathFromMappedFolder(leftPath);
                    }
                    else if (leftPathType == PathTypes.SUBST)
                    {
                        // A subst drive is resolved to its underlying path, which is then
                        // converted like a local path.
                        leftPath = PathUtils.GetPathFromSubstDrive(leftPath);
                        leftPath = PathUtils.GetUNCPathForFilePath(leftPath);
                    }

                    if (rightPathType == PathTypes.LOCAL)
                    {
                        rightPath = PathUtils.GetUNCPathForFilePath(rightPath);
                    }
                    else if (rightPathType == PathTypes.MAPPED)
                    {
                        rightPath = PathUtils.UNCPathFromMappedFolder(rightPath);
                    }
                    else if (rightPathType == PathTypes.SUBST)
                    {
                        rightPath = PathUtils.GetPathFromSubstDrive(rightPath);
                        rightPath = PathUtils.GetUNCPathForFilePath(rightPath);
                    }
                }
            }

            // Both sides are upper-cased and compared with culture-sensitive CompareTo, so the
            // comparison ignores case.
            if (leftPath.ToUpper().CompareTo(rightPath.ToUpper()) == 0)
            {
                return true;
            }

            return false;
        }
        #endregion
    }
}
