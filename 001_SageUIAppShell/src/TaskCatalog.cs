/*
 * Builds a task catalog from an XML file. The catalog has folders in document order, each with an
 * optional policy object and the task objects created from its Task nodes. Initialize does all of
 * the loading and must run before any query; otherwise the catalog is empty with an empty name. A
 * task's availability depends on its folder's policy. When that policy reports being applied, the
 * catalog raises TasksChanged so listeners can refresh.
 */
using System;
using System.Collections;
using System.Xml;
using Sage.Diagnostics;
using Sage.Reflection;
using Sage.Xml;

namespace Sage.UI.AppShell
{
    /// <summary>
    /// The tasks a shell can run, grouped in folders.
    /// </summary>
    public interface ICatalog
    {
        event EventHandler TasksChanged;
        string Name { get; }
        string[] FolderNames { get; }
        ITask[] TasksOfFolder(string folderName);

        /// <summary>
        /// Null when the catalog holds no task with this id.
        /// </summary>
        ITask FindTask(string taskId);

        /// <summary>
        /// False while the policy of the task's folder is false.
        /// </summary>
        bool IsTaskAvailable(ITask task);

        void Initialize(IAppShell appShell, string catalogFile);
    }

    /// <summary>
    /// A catalog read from an XML file: &lt;Catalog Name=""&gt;&lt;Folder Name=""&gt;[&lt;Policy
    /// Assembly="" Class=""/&gt;] &lt;Task .../&gt;...&lt;/Folder&gt;&lt;/Catalog&gt;. Each task node
    /// names its class by Assembly and Class; the task reads the rest of its node.
    /// </summary>
    public class XmlCatalog : ICatalog
    {
        /// <summary>
        /// Holds Folder entries in document order; FolderNames returns them in the same order.
        /// </summary>
        private readonly ArrayList _folders = new ArrayList();
        private string _name = String.Empty;

        public event EventHandler TasksChanged;

        private class Folder
        {
            public string Name;
            public BasicPolicy Policy;
            public readonly ArrayList Tasks = new ArrayList();
        }

        public string Name
        {
            get { return _name; }
        }

        public string[] FolderNames
        {
            get
            {
                string[] names = new string[_folders.Count];
                for (int i = 0; i < names.Length; i++)
                {
                    names[i] = ((Folder)_folders[i]).Name;
                }
                return names;
            }
        }

        public ITask[] TasksOfFolder(string folderName)
        {
            foreach (Folder folder in _folders)
            {
                if (folder.Name == folderName)
                {
                    // Returns a copy, so callers cannot change the folder's list.
                    return (ITask[])folder.Tasks.ToArray(typeof(ITask));
                }
            }
            // An unknown folder name gives an empty array, not null.
            return new ITask[0];
        }

        public ITask FindTask(string taskId)
        {
            Folder folder = FolderOf(taskId);
            // Two scans are made: one to find the folder, then one within it for the task.
            return folder == null ? null : TaskIn(folder, taskId);
        }

        public bool IsTaskAvailable(ITask task)
        {
            Folder folder = FolderOf(task.ID);
            // The task counts as available in these cases: it is in no folder, its folder has no
            // policy, or the policy does not implement ITaskFolderPolicy. Only a policy that does
            // implement it can hide the task.
            ITaskFolderPolicy policy = folder == null ? null : folder.Policy as ITaskFolderPolicy;
            return policy == null || policy.ValueForFolder;
        }

        public void Initialize(IAppShell appShell, string catalogFile)
        {
            XmlDocument document = new XmlDocument();
            // With no resolver, loading fetches no external resources, such as a DTD the file
            // refers to.
            document.XmlResolver = null;
            document.Load(catalogFile);
            XmlNode catalogNode = document.SelectSingleNode("/Catalog");
            if (catalogNode == null)
            {
                throw new InvalidOperationException(String.Format("The catalog file {0} holds no Catalog node.", catalogFile));
            }
            // The Name attribute is optional; without it, the catalog name stays empty.
            _name = XmlHelper.AttributeExists(catalogNode, "Name") ? XmlHelper.GetRequiredAttribute(catalogNode, "Name") : String.Empty;
            foreach (XmlNode folderNode in catalogNode.SelectNodes("Folder"))
            {
                Folder folder = new Folder();
                folder.Name = XmlHelper.GetRequiredAttribute(folderNode, "Name");
                XmlNode policyNode = folderNode.SelectSingleNode("Policy");
                if (policyNode != null)
                {
                    folder.Policy = CreatePolicy(appShell, policyNode);
                }
                foreach (XmlNode taskNode in folderNode.SelectNodes("Task"))
                {
                    // If a node does not produce an ITask, it is logged and skipped, and loading
                    // goes on with the next node.
                    ITask task = TypeFactory.CreateObject(taskNode) as ITask;
                    if (task == null)
                    {
                        EventLogger.WriteMessage("XmlCatalog", String.Format(Strings.ErrorOpeningApplicationWindowFormat, taskNode.OuterXml, "not a task"), MessageType.Error);
                        continue;
                    }
                    // The task gets its own node so it can read its remaining attributes and
                    // children.
                    task.Initialize(appShell, taskNode);
                    folder.Tasks.Add(task);
                }
                _folders.Add(folder);
            }
        }

        /// <summary>
        /// If the node does not produce a BasicPolicy, this throws, which aborts Initialize.
        /// Folders added before that point are kept.
        /// </summary>
        private BasicPolicy CreatePolicy(IAppShell appShell, XmlNode policyNode)
        {
            BasicPolicy policy = TypeFactory.CreateObject(policyNode) as BasicPolicy;
            if (policy == null)
            {
                throw new InvalidOperationException(String.Format("The policy {0} is no BasicPolicy.", policyNode.OuterXml));
            }
            // A policy node with children is initialised from its inner XML; an empty node uses
            // the plain initialiser.
            if (policyNode.HasChildNodes)
            {
                policy.DoInitializeFromXml(appShell, policyNode.InnerXml);
            }
            else
            {
                policy.DoInitialize(appShell);
            }
            // Connects each policy to the catalog, so applying any folder's policy raises
            // TasksChanged with this catalog as the sender.
            policy.PolicyApplied += delegate
            {
                if (TasksChanged != null)
                {
                    TasksChanged(this, EventArgs.Empty);
                }
            };
            return policy;
        }

        private Folder FolderOf(string taskId)
        {
            foreach (Folder folder in _folders)
            {
                // When the same id appears in several folders, the first folder in document order
                // wins.
                if (TaskIn(folder, taskId) != null)
                {
                    return folder;
                }
            }
            return null;
        }

        private static ITask TaskIn(Folder folder, string taskId)
        {
            foreach (ITask task in folder.Tasks)
            {
                if (task.ID == taskId)
                {
                    return task;
                }
            }
            return null;
        }
    }
}
