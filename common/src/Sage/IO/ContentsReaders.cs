using System;
using System.Collections;
using System.IO;
using System.Xml;

namespace Sage.IO
{
    /// <summary>
    /// A source of XML documents, such as one file or the files of a folder.
    /// </summary>
    public interface IContentsReader
    {
        XmlDocument[] ReadContents();
    }

    /// <summary>
    /// Reads every *.xml file of a folder, in name order.
    /// </summary>
    public class FolderContentsReader : IContentsReader
    {
        private readonly string _folder;

        public FolderContentsReader(string folder)
        {
            _folder = folder;
        }

        public XmlDocument[] ReadContents()
        {
            string[] files = Directory.GetFiles(_folder, "*.xml");
            Array.Sort(files, StringComparer.OrdinalIgnoreCase);
            ArrayList documents = new ArrayList();
            foreach (string file in files)
            {
                documents.AddRange(new FileContentsReader(file).ReadContents());
            }
            return (XmlDocument[])documents.ToArray(typeof(XmlDocument));
        }
    }

    /// <summary>
    /// Reads one XML file.
    /// </summary>
    public class FileContentsReader : IContentsReader
    {
        private readonly string _file;

        public FileContentsReader(string file)
        {
            _file = file;
        }

        public XmlDocument[] ReadContents()
        {
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.Load(_file);
            return new XmlDocument[] { document };
        }
    }
}
