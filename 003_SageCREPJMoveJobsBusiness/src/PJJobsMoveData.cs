/*
 * Supplies a move engine with the connections, selected job rows and table layout for moving job
 * data from one data folder to another. Credentials and the source connection come from a session
 * object that is created on first use and kept for the object's life. The source connection is
 * fetched once, while the destination connection is rebuilt whenever the destination path changes.
 * The table layout is read from an XML resource embedded in the assembly. When RelatedTable is
 * set, that copy is trimmed down to the chain of tables linking the related table up to the job
 * table. The job validation agent reads Source from this object to check each job row against the
 * sending folder.
 */
using System;
using System.Xml;

using Sage.AOF;
using Sage.Business.CRE;

using Sage.Data.AOF;
using Sage.Data.CRE;

using System.Data;

namespace Sage.CRE.PJMoveJobsBusiness
{
    /// <summary>
    /// Business logic to move Project/Job data from a sending DataFolder to a receiving DataFolder.
    /// </summary>
    public class PJJobsMoveData : IMoveData
    {
        #region Fields

        //field variables for properties
        private string _destinationDataFolderPath = string.Empty;
        private string _command = string.Empty;
        /// <summary>
        /// Empty makes DatabaseInformation return the full table layout; any other value names the
        /// table whose chain up to the job table is kept.
        /// </summary>
        private string _relatedTable = string.Empty;

        /// <summary>
        /// Created on the first read of Session and then reused, so the credentials and the source
        /// connection all come from one session.
        /// </summary>
        private CRESession _creSession = null;
        /// <summary>
        /// Cached destination connection, rebuilt by Destination whenever its Database no longer
        /// matches _destinationDataFolderPath.
        /// </summary>
        private AccountingConnectionInfo _destinationConnection = null;
        /// <summary>
        /// Filled from the session on the first read of Source and never refreshed after that.
        /// </summary>
        private AccountingConnectionInfo _sourceConnection = null;
        
        /// <summary>
        /// Returned by both SelectedJobs and PrimaryTable, so the two properties give the same
        /// table instance.
        /// </summary>
        private DataTable _selectedJobs = null;

        #endregion

        #region Properties

        /// <summary>
        /// Changing this path makes the next read of Destination build a new connection for the new
        /// folder.
        /// </summary>
        public string DestinationFolderPath
        {
            get
            {
                return _destinationDataFolderPath;
            }
            set
            {
                _destinationDataFolderPath = value;
            }
        }

        public DataTable SelectedJobs
        {
            get
            {
                return _selectedJobs;
            }
            set
            {
                _selectedJobs = value;
            }
        }

        /// <summary>
        /// These three properties read through Session, so the first read of any of them creates
        /// the session.
        /// </summary>
        public string SourceFolderPath
        {
            get
            {
                return Session.CompanyDataFolder;
            }
        }

        public string Password
        {
            get
            {
                return Session.Password;
            }
        }

        public string UserName
        {
            get
            {
                return Session.UserName;
            }
        }

        /// <summary>
        /// Fetches the session from the factory on first use; every later read returns that same
        /// instance.
        /// </summary>
        private CRESession Session
        {
            get
            {
                if (_creSession == null)
                {
                    _creSession = CRESessionFactory.GetCRESession();
                }

                return _creSession;
            }
        }
        #endregion

        #region IMoveData Members

        public string RelatedTable
        {
            get
            {
                return _relatedTable;
            }
            set
            {
                _relatedTable = value;
            }
        }

        public string Command
        {
            get
            {
                return _command;
            }
            set
            {
                _command = value;
            }
        }

        /// <summary>
        /// Every read loads a fresh copy of the embedded layout, so trimming done for one
        /// RelatedTable never carries over into a later read.
        /// </summary>
        public System.Xml.XmlDocument DatabaseInformation
        {
            get
            {
                if (RelatedTable == string.Empty)
                {
                    XmlDocument originalDoc = new XmlDocument();
                    // The resource name is the assembly name followed by ".PJJobsMove.xml"; the
                    // trimmed branch below builds the same name.
                    using (System.IO.Stream stream = this.GetType().Assembly.GetManifestResourceStream(this.GetType().Assembly.GetName().Name + ".PJJobsMove.xml"))
                    {
                        originalDoc.Load(stream);
                    }

                    return originalDoc;
                }
                else
                {
                    string manifestResourceName = this.GetType().Assembly.GetName().Name + ".PJJobsMove.xml";
                    System.IO.Stream stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(manifestResourceName);
                    XmlTextReader reader = new XmlTextReader(stream);

                    XmlDocument xd = new XmlDocument();
                    xd.Load(reader);
                    reader.Close();

                    // The navigator comes from an XmlDocument, so it is editable and the
                    // DeleteSelf calls below remove nodes from xd itself.
                    System.Xml.XPath.XPathNavigator xn = xd.CreateNavigator();

                    XmlNamespaceManager nsmgr = new XmlNamespaceManager(xn.NameTable);
                    // Collects the IDs of tables on the chain from RelatedTable to the job table;
                    // only tables whose IDs end up here survive the pruning pass.
                    System.Collections.ArrayList validCollection = new System.Collections.ArrayList(); ;

                    // In split mode the two commitment tables are handled as a pair: when both
                    // appear as entries under the same parent, both entries are kept and both IDs
                    // must be found before the walk climbs.
                    bool isCommitmentParentChildSplit = false;
                    string commitmentParentID = "CommitmentCO_PJD_Record_24";
                    string commitmentChildID = "CommitmentCODetail_PJD_Record_25";

                    if (RelatedTable.Equals(commitmentParentID) || RelatedTable.Equals(commitmentChildID))
                    {
                        isCommitmentParentChildSplit = true;
                    }
                    
                    // Table elements are scanned in document order, one table per pass of the loop
                    // below.
                    System.Xml.XPath.XPathNodeIterator tableIterator = xn.Select("//MoveData/Database/Tables/Table");
                    bool continueLoop = true;
                    bool reloadIterator = false;
                    string currentSearchTable = RelatedTable;

                    // Each pass scans tables until one lists currentSearchTable as a related
                    // table, then climbs to that table and searches again from the start, so the
                    // walk ends when the job table is reached, or when no table lists
                    // currentSearchTable.
                    while (continueLoop)
                    {
                        // A match changes currentSearchTable, and deletions have changed the
                        // document, so the scan restarts from the first table.
                        if (reloadIterator)
                        {
                            tableIterator = xn.Select("//MoveData/Database/Tables/Table");
                            reloadIterator = false;
                        }

                        if ((tableIterator != null) && (tableIterator.MoveNext()))
                        {
                            // Each Table lists its children as RelatedTables/RelatedTable
                            // elements; a match here means this table is the parent of
                            // currentSearchTable.
                            System.Xml.XPath.XPathNodeIterator relationIterator = tableIterator.Current.Select("./RelatedTables/RelatedTable");

                            while (relationIterator.MoveNext())
                            {
                                System.Xml.XPath.XPathNavigator currentRelation = relationIterator.Current;
                                string currentRelatedTableID = currentRelation.GetAttribute("ID", nsmgr.DefaultNamespace);

                                if (currentRelatedTableID.Equals(currentSearchTable))
                                {
                                    if (!validCollection.Contains(currentRelatedTableID))
                                    {
                                        validCollection.Add(currentRelatedTableID);
                                    }

                                    reloadIterator = true;
                                    bool removeTheRest = false;
                                    System.Xml.XPath.XPathNodeIterator siblingsAbove;
                                    // Deletes the matched entry's earlier siblings one at a time,
                                    // reselecting after each DeleteSelf because the deletion
                                    // invalidates the iterator. In split mode it stops at the
                                    // other commitment table, leaving that entry and any siblings
                                    // beyond it in place.
                                    for (siblingsAbove = currentRelation.Select("./preceding-sibling::*"); siblingsAbove.Count > 0 && !removeTheRest; siblingsAbove = currentRelation.Select("./preceding-sibling::*"))
                                    {
                                        siblingsAbove.MoveNext();
                                        string attributeValue = siblingsAbove.Current.GetAttribute("ID", nsmgr.DefaultNamespace);

                                        if (isCommitmentParentChildSplit)
                                        {
                                            //don't delete the other related table
                                            if (attributeValue.Equals(commitmentParentID) || attributeValue.Equals(commitmentChildID))
                                            {
                                                removeTheRest = true;
                                                continue;
                                            }
                                        }
  
                                        siblingsAbove.Current.DeleteSelf();
                                    }

                                    bool removeTheRestBottom = false;
                                    System.Xml.XPath.XPathNodeIterator siblingsBelow;
                                    // Same pruning for the later siblings, so the parent keeps
                                    // only the entry on the chain, plus the other commitment entry
                                    // in split mode.
                                    for (siblingsBelow = currentRelation.Select("./following-sibling::*"); siblingsBelow.Count > 0 && !removeTheRestBottom; siblingsBelow = currentRelation.Select("./following-sibling::*"))
                                    {
                                        siblingsBelow.MoveNext();
                                        string attributeValue = siblingsBelow.Current.GetAttribute("ID", nsmgr.DefaultNamespace);

                                        if (isCommitmentParentChildSplit)
                                        {
                                            //don't delete the other related table
                                            if (attributeValue.Equals(commitmentParentID) || attributeValue.Equals(commitmentChildID))
                                            {
                                                removeTheRestBottom = true;
                                                continue;
                                            }
                                        }
                                        
                                        siblingsBelow.Current.DeleteSelf();
                                    }

                                    //handle the case where parent/child were split - later one assures parent exists if one side of the split chain leads to top otherwise don't include it
                                    if (removeTheRest || removeTheRestBottom)
                                    {
                                        // Example: searching commitmentParentID under a parent
                                        // that also lists commitmentChildID leaves only the parent
                                        // ID collected. The search switches to the child ID
                                        // without climbing, and the next pass finds and adds it.
                                        // With both collected, that pass climbs to the parent as
                                        // usual.
                                        if (!validCollection.Contains(commitmentParentID) || !validCollection.Contains(commitmentChildID))
                                        {
                                            if (currentSearchTable.Equals(commitmentParentID))
                                            {
                                                currentSearchTable = commitmentChildID;
                                            }
                                            else if (currentSearchTable.Equals(commitmentChildID))
                                            {
                                                currentSearchTable = commitmentParentID;
                                            }

                                            removeTheRest = false;
                                            removeTheRestBottom = false;
                                            break;
                                        }
                                    }
                                    
                                    // Two steps up: from the RelatedTable element to
                                    // RelatedTables, then to the owning Table element whose ID is
                                    // read next.
                                    currentRelation.MoveToParent();
                                    currentRelation.MoveToParent();

                                    string parentID = currentRelation.GetAttribute("ID", nsmgr.DefaultNamespace);
                                    // Reaching the job table ends the walk with it recorded. Any
                                    // other parent becomes the new search target and is recorded
                                    // on a later pass only if some table lists it, so a chain that
                                    // breaks before the job table leaves that parent out.
                                    if (parentID.Equals(this.TableID))
                                    {
                                        if (!validCollection.Contains(this.TableID))
                                        {
                                            validCollection.Add(this.TableID);
                                        }

                                        continueLoop = false;
                                        break;
                                    }
                                    else
                                    {
                                        continueLoop = true;
                                        currentSearchTable = parentID;
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // No table lists currentSearchTable: the chain ends there, and the job
                            // table chosen itself is its whole chain.
                            if (currentSearchTable.Equals(this.TableID))
                            {
                                validCollection.Add(this.TableID);
                            }
                            continueLoop = false;
                        }
                    }

                    //remove all relations that didn't lead back to chain
                    tableIterator = xn.Select("//MoveData/Database/Tables/Table");
                    // After each deletion the scan restarts from the first table, since the
                    // deletion invalidates the iterator. It stops early once the table count has
                    // fallen to the number of kept IDs; for example, 10 tables with 3 kept IDs
                    // means 7 deletions.
                    while (tableIterator.Count > validCollection.Count && tableIterator.MoveNext())
                    {
                        string tableID = tableIterator.Current.GetAttribute("ID", nsmgr.DefaultNamespace);
                        if (!validCollection.Contains(tableID))
                        {
                            tableIterator.Current.DeleteSelf();
                            tableIterator = xn.Select("//MoveData/Database/Tables/Table");
                        }
                    }

                    // Outside split mode the chosen table's own RelatedTables element is removed,
                    // so the trimmed layout lists no children under it; in split mode that element
                    // stays.
                    if (!isCommitmentParentChildSplit)
                    {
                        //delete relation from base table back
                        string currentSelectStatement = string.Format("//MoveData/Database/Tables/Table[@ID='{0}']", RelatedTable);
                        tableIterator = xn.Select(currentSelectStatement);
                        tableIterator.MoveNext();

                        string id = tableIterator.Current.GetAttribute("ID", nsmgr.DefaultNamespace);
                        System.Xml.XPath.XPathNodeIterator iterator = tableIterator.Current.Select("./RelatedTables");
                        if (iterator.Count == 1)
                        {
                            iterator.MoveNext();
                            iterator.Current.DeleteSelf();
                        }
                    }

                    return xd;
                }
            }
        }

        public IConnectionInfo Destination
        {
            get
            { 
                // Built on first use, or when DestinationFolderPath has changed since the last
                // build, with the session's user name and password; otherwise the cached
                // connection is returned as is.
                if ((_destinationConnection == null) || (!_destinationConnection.Database.Equals(_destinationDataFolderPath)))
                {
                    _destinationConnection = new AccountingConnectionInfo(_destinationDataFolderPath, Session.UserName, Session.Password);
                    // The license list and the compatibility-check flag are applied only when a
                    // new connection is built, never on cached reuse.
                    string[] licensesArray = { "59DD626A-CA03-4fdc-8947-80792C5B8309" };
                    _destinationConnection.ApplyLicenses(licensesArray);
                    _destinationConnection.SetFlag(ConnectionFlags.DoCompatibilityCheck, true);
                }

                return _destinationConnection;
            }
        }

        public string DestinationCommandType
        {
            get 
            {
                return "Both";
            }
        }

        public DataTable PrimaryTable
        {
            get 
            {
                return SelectedJobs;
            }
        }

        public IConnectionInfo Source
        {
            get 
            {
                if (_sourceConnection == null)
                {

                    // Taken from the session on the first read and kept, unlike Destination, which
                    // follows changes to its path.
                    _sourceConnection = Session.CompanyDataFolderConnection;
                }

                return _sourceConnection;
            }
        }

        public string SourceCommandType
        {
            get 
            {
                return "Both";
            }
        }

        /// <summary>
        /// Root of the chain walk in DatabaseInformation: the walk stops when a parent table has
        /// this ID.
        /// </summary>
        public string TableID
        {
            get 
            {
                return "PJ_Job_PJM_Record_1";
            }
        }

        public bool RejectDuplicateAndContinue
        {
            get
            {
                return true;
            }
        }

        #endregion

    }
}
