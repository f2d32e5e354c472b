using System;
using System.Collections;
using System.Configuration.Install;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Security;
using System.Security.Policy;
using System.Security.Permissions;
using System.Xml.XPath;
using System.Xml.Xsl;

using Sage.Configuration;
using Sage.Diagnostics;
using Sage.Desktop;

using Sage.LinkedSourceCodeFiles;


namespace Sage.Applications.Desktop
{
	/// <summary>
	/// DesktopInstaller hosts functions to be invoked from the Installer command line tool.
	/// </summary>
	[RunInstaller(true)]
	public class DesktopInstaller : Installer
	{
		private System.ComponentModel.Container components;

		/// <summary>
		/// DesktopInstaller constructor.
		/// </summary>
		public DesktopInstaller()
		{
			// This call is required by the Designer.
			InitializeComponent();
		}
    
		/// <summary>
		/// Overriden to release any installer-hosting resources.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
		#endregion

		/// <summary>
		/// Overriden to provide customization to Commit behavior.
		/// </summary>
		/// <param name="savedState">Flags and global variables shared between installer commands.</param>
		public override void Commit(IDictionary savedState)
		{
			// The install step is named by string, so renaming BeforeCommit in
			// DesktopInstallerImpl must be matched here. base.Commit is handed over as the
			// callback.
			IsolatedAppDomainInstallMethodHelper.ExecuteInstallerMethod(Context, savedState, typeof(DesktopInstallerImpl),
				"BeforeCommit", null, new IsolatedAppDomainInstallMethodHelper.InstallerMethodCallback( base.Commit ) );
		}

		/// <summary>
		/// Overriden to provide customization to Uninstall behavior.
		/// </summary>
		/// <param name="savedState">Flags and global variables shared between installer commands.</param>
		public override void Uninstall(IDictionary savedState)
		{
			// As with Commit, BeforeUninstall is named by string and must match the method in
			// DesktopInstallerImpl.
			IsolatedAppDomainInstallMethodHelper.ExecuteInstallerMethod( Context, savedState, typeof(DesktopInstallerImpl),
				"BeforeUninstall", null, new IsolatedAppDomainInstallMethodHelper.InstallerMethodCallback( base.Uninstall ) );
		}
	}


	/// <summary>
	/// Helper class that performs operations necessary during a 
	/// Desktop install or uninstall.
	/// </summary>
	[Serializable()]
	internal sealed class DesktopInstallerImpl : System.MarshalByRefObject
	{
		const string CODEGROUP_NAME = "Sage_CRE_Strong_Name";
		/// <summary>
		/// A group counts as this one only when both name and localized description match. A
		/// changed description leaves an existing group unrecognised, and a second one gets added.
		/// </summary>
		readonly string CODEGROUP_DESCRIPTION = Strings.CodeGroupGrantsFullTrust;

		public DesktopInstallerImpl()
		{
		}

		public void BeforeCommit(System.IO.TextWriter installContextLogWriter, System.Collections.IDictionary installContextParameters, System.Collections.IDictionary stateSaver)
		{
			AddSageCRECodeGroup();
			RegisterDesktop();
            RegisterComponents();
		}

		public void BeforeUninstall(System.IO.TextWriter installContextLogWriter, System.Collections.IDictionary installContextParameters, System.Collections.IDictionary savedState)
		{
			UnRegisterDesktop();
            UnRegisterComponents();
		}

		#region Code Group Private Members

		/// <summary>
		/// Returns the enclosing assembly's public key.
		/// </summary>
		private byte[] PublicKey
		{
			get
			{
                return System.Reflection.Assembly.GetExecutingAssembly().GetName().GetPublicKey();
            }
		}

		// returns null if not found
		private PolicyLevel FindPolicy(string name)
		{
			// can't just use GetNamedPolicyLevel()s... if levels don't exist, it generates exceptions!?!
			IEnumerator levels = SecurityManager.PolicyHierarchy();
			// Levels are matched by label. This returns null when no level carries that label.
			while ( levels.MoveNext() )
			{
				PolicyLevel pl = (PolicyLevel)levels.Current;
				if (pl.Label == name)
					return pl;
			}
			return null;
		}

		// returns null if not found
		private CodeGroup FindSageCodeGroup(PolicyLevel policy)
		{
			if (policy == null)
				return null;
            // Only direct children of the root group are searched.
            foreach(CodeGroup group in policy.RootCodeGroup.Children)
            {
                if (group.Name == CODEGROUP_NAME && group.Description == CODEGROUP_DESCRIPTION)
                {
                    return group;
                }
            }
            return null;
		}

		private void RemoveSageCRECodeGroup()
		{
			PolicyLevel policy = FindPolicy("Machine");
			if (policy != null)
			{
				CodeGroup group = FindSageCodeGroup(policy);
				if (group != null)
				{
					policy.RootCodeGroup.RemoveChild(group);
					// Persists the removal; otherwise it is lost when the process ends.
					SecurityManager.SavePolicy();
				}
			}
		}

		private void AddSageCRECodeGroup()
		{
			PolicyLevel policy = FindPolicy("Machine");
			// The group is added only once. A repeat commit finds it and changes nothing.
			if (policy != null && FindSageCodeGroup(policy) == null)
			{
				// FullTrust is granted to every assembly signed with this assembly's public key.
				// The null name and version in the membership condition match any name and
				// version.
				PermissionSet permset = new NamedPermissionSet("FullTrust"); //getting full trust

				// create a 'membership condition' for our strong name
				StrongNamePublicKeyBlob key = new StrongNamePublicKeyBlob(this.PublicKey);
				IMembershipCondition mship = new StrongNameMembershipCondition(key, null, null);

				// construct a policy statement with these attributes
				PolicyStatement statement = new PolicyStatement(permset);

				// Create a UnionCodeGroup 
				CodeGroup group = new UnionCodeGroup(mship, statement);

				// Set Properties on the code group
				group.Description = CODEGROUP_DESCRIPTION;
				group.Name = CODEGROUP_NAME;

				// add the newly created codegroup to the machine root code group and save
				policy.RootCodeGroup.AddChild(group);
				// Without SavePolicy the new group would exist only in memory.
				SecurityManager.SavePolicy();
			}
		}

		#endregion


		#region Installation and Registration Private Members

		private void RegisterDesktop()
		{
			DesktopRegistrar.RegisterDesktop(DesktopKey);
		}

		private void UnRegisterDesktop()
		{
			DesktopRegistrar.UnregisterDesktop(DesktopKey);
		}

		private String DesktopKey
		{
			get
			{
				Version version = AssemblyConfigurationFileVersion.GetVersion(Assembly.GetExecutingAssembly());
                return String.Format(Strings.CommonDesktopVersionFormat, version.Major, version.Minor, version.Build);
			}
		}

        private void RegisterComponents()
        {
            // The instance exists only to obtain its Type, because registration takes a type.
            Sage.UI.AppShell.AppShellInstanceProxy proxy = new Sage.UI.AppShell.AppShellInstanceProxy();
            Sage.UI.AppShell.AppShellInstanceProxy.RegisterFunction(proxy.GetType());
        }

        private void UnRegisterComponents()
        {
            Sage.UI.AppShell.AppShellInstanceProxy proxy = new Sage.UI.AppShell.AppShellInstanceProxy();
            Sage.UI.AppShell.AppShellInstanceProxy.UnregisterFunction(proxy.GetType());
        }

		#endregion
	}
}
