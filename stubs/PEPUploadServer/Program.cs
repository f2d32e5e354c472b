// Stand-in for the PEP upload server (another program, not part of this project). It listens over HTTP on
// 127.0.0.1 and stores the body of every POST it receives as a numbered file in a folder.
// Usage: mono PEPUploadServer.exe [prefix, default http://127.0.0.1:8765/pep/] [folder, default ./PEPUploads]
using System;
using System.IO;
using System.Net;

namespace PEPUploadServer
{
    internal static class Program
    {
        static void Main(string[] arguments)
        {
            string prefix = arguments.Length > 0 ? arguments[0] : "http://127.0.0.1:8765/pep/";
            string folder = Path.GetFullPath(arguments.Length > 1 ? arguments[1] : "PEPUploads");
            Directory.CreateDirectory(folder);

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("Listening on {0}, storing uploads in {1}", prefix, folder);

            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                if (context.Request.HttpMethod == "POST")
                {
                    string path = Path.Combine(folder, string.Format("upload-{0}.xml", Directory.GetFiles(folder).Length + 1));
                    using (FileStream file = File.Create(path))
                    {
                        context.Request.InputStream.CopyTo(file);
                    }
                    Console.WriteLine("Stored {0}", path);
                    context.Response.StatusCode = 200;
                }
                else
                {
                    context.Response.StatusCode = 405;
                }
                context.Response.Close();
            }
        }
    }
}
