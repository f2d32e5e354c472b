using System;
using System.Collections;
using System.Configuration.Install;
using System.IO;
using System.Reflection;
using System.Text;

namespace Sage.LinkedSourceCodeFiles
{
    /// <summary>
    /// Runs an installer's own step in a new application domain whose base is the folder of the
    /// step's assembly, so that the assemblies it uses load from beside it, whichever program
    /// hosts the installer.
    /// </summary>
    internal static class IsolatedAppDomainInstallMethodHelper
    {
        /// <summary>
        /// The installer's base step (such as Installer.Commit), run after the isolated one.
        /// </summary>
        public delegate void InstallerMethodCallback(IDictionary savedState);

        /// <summary>
        /// Creates implementationType (a MarshalByRefObject with a public constructor) in a new
        /// domain, calls its public method methodName(TextWriter log, IDictionary parameters,
        /// IDictionary savedState) there, unloads the domain, then calls callback with savedState.
        /// The log writer hands each line to context.LogMessage. A null domainSetup takes the
        /// folder of implementationType's assembly as the application base.
        /// </summary>
        public static void ExecuteInstallerMethod(InstallContext context, IDictionary savedState, Type implementationType,
            string methodName, AppDomainSetup domainSetup, InstallerMethodCallback callback)
        {
            if (domainSetup == null)
            {
                domainSetup = new AppDomainSetup();
                domainSetup.ApplicationBase = Path.GetDirectoryName(implementationType.Assembly.Location);
            }

            // Mono's installutil hands its installers no context: no parameters and no log then.
            Hashtable parameters = new Hashtable();
            TextWriter log = TextWriter.Null;
            if (context != null)
            {
                foreach (DictionaryEntry parameter in context.Parameters)
                {
                    parameters[parameter.Key] = parameter.Value;
                }
                log = new InstallContextWriter(context);
            }

            AppDomain domain = AppDomain.CreateDomain(implementationType.FullName, null, domainSetup);
            try
            {
                object implementation = domain.CreateInstanceAndUnwrap(implementationType.Assembly.FullName, implementationType.FullName);
                implementationType.InvokeMember(methodName, BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance,
                    null, implementation, new object[] { log, parameters, savedState });
            }
            finally
            {
                log.Flush();
                AppDomain.Unload(domain);
            }
            callback(savedState);
        }

        /// <summary>
        /// Writes each line to the install context's log. Being a MarshalByRefObject, it is called
        /// from the isolated domain in the installer's own.
        /// </summary>
        private sealed class InstallContextWriter : TextWriter
        {
            private readonly InstallContext _context;
            private readonly StringBuilder _line = new StringBuilder();

            public InstallContextWriter(InstallContext context)
            {
                _context = context;
            }

            public override Encoding Encoding
            {
                get { return Encoding.Unicode; }
            }

            public override void Write(char value)
            {
                if (value == '\n')
                {
                    _context.LogMessage(_line.ToString());
                    _line.Length = 0;
                }
                else if (value != '\r')
                {
                    _line.Append(value);
                }
            }

            public override void Flush()
            {
                if (_line.Length > 0)
                {
                    Write('\n');
                }
            }
        }
    }
}
