using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml;
using Sage.Environment.Verification.ObjectModel;

namespace Sage.Environment.Verification
{
    /// <summary>
    /// Lists the system check assemblies named by SVConfiguration.xml, the configuration beside this library.
    /// </summary>
    public sealed class SystemCheckAssemblyCandidateProvider : IAssemblyCandidateProvider
    {
        public const string ConfigurationFileName = "SVConfiguration.xml";

        public ReadOnlyCollection<string> GetAssemblyCandidates()
        {
            List<string> candidates = new List<string>();
            string folder = Path.GetDirectoryName(typeof(SystemCheckAssemblyCandidateProvider).Assembly.Location);
            string configurationFile = Path.Combine(folder, ConfigurationFileName);
            if (File.Exists(configurationFile))
            {
                XmlDocument document = new XmlDocument();
                document.XmlResolver = null;
                document.Load(configurationFile);
                foreach (XmlNode node in document.SelectNodes("/SystemVerifierConfiguration/SystemCheckAssembly"))
                {
                    string candidate = node.InnerText.Trim();
                    // A path is taken relative to this folder; anything else is an assembly display name.
                    string path = Path.Combine(folder, candidate);
                    candidates.Add(File.Exists(path) ? Path.GetFullPath(path) : candidate);
                }
            }
            return candidates.AsReadOnly();
        }
    }
}
