using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Security.Permissions;
using System.Security;
using System.Threading;
using Sage.Environment.Verification.ObjectModel;

namespace Sage.Environment.Verification.Internal
{
	/// <summary>
	/// A RemoteHost object will attempt to "connect" to a separate process (another instance of this SSV executable).
	/// If a connection can be established, the parent process will request that the child process load an ISystemCheck object
	/// from a user-specified type provider and run the system check.  When the system check is complete, the child process
	/// will close its connection to the parent process and will exit after running the system check.  When a RemoteHost object
	/// attempts to connect to another process, it waits for the other process to finish running the system check.  But the RemoteHost object
	/// does not delete the child process when this occurs (even in the exception case).  This way, the child process can
	/// continue running a ISystemCheck which it typically does when its elevating application calls RemoteHost.
	/// </summary>
	internal sealed class RemoteHost
	{
		/// <summary>
		/// The session id names the server port and both mutexes, so it must equal the id the
		/// launching process generated, or the two processes never find each other.
		/// </summary>
		public RemoteHost(string sessionId)
		{
			_sessionId = sessionId;
		}

		/// <summary>
		/// Publishes the given ISystemCheck on the remote host (this process) so that
		/// the client process can execute it.
		/// </summary>
		/// <param name="systemCheck">The ISystemCheck object to execute.</param>
		public void ExecuteSystemCheck(ISystemCheck systemCheck)
		{
			// The client channel is registered first and torn down last, and the session's server
			// channel sits inside it, so both are unregistered even when publishing or waiting
			// throws.
			IpcClientChannel channelToHost = SetUpClientChannel();
			try
			{
				IpcServerChannel channel = SetUpServerChannelForSessionId(_sessionId);
				// Publishing must come before the ready signal, because the launching process
				// calls Execute on the proxy as soon as it sees the ready mutex.
				try
				{
					// Publish ISystemCheck so that it can be remoted from the client.
					PublishObject(systemCheck as MarshalByRefObject);

					// Signal to the client that we are ready to start system check execution.
					NotifyRemoteHostReady();

					// Wait for the client to tell us that it is responsible for our termination.
					WaitForClientNoLongerRunning();

					// Perform our termination.
					NotifyRemoteHostExit();
					// Reached only after the launching process has released its ClientRunning
					// mutex, which it does after Execute on the proxy has returned.
					UnPublishObject(systemCheck as MarshalByRefObject);
				}
				finally
				{
					TearDownChannel(channel);
				}
			}
			finally
			{
				TearDownChannel(channelToHost);
			}
		}

		/// <summary>
		/// Loads the problem fixer identified by the given type name and publishes it
		/// on the remote host (this process) so that the client process can execute it.
		/// </summary>
		/// <param name="problemFixerTypeName">The string which uniquely identifies the problem fixer.</param>
		public void ExecuteProblemFixer(string problemFixerTypeName)
		{
			// Load the problem fixer from its type name.
			string[] typeProviderLoadInfo = problemFixerTypeName.Split(new char[] { ',' }, 2);
			IProblemFixer problemFixer = Activator.CreateInstance(typeProviderLoadInfo[1].Trim(), typeProviderLoadInfo[0].Trim()).Unwrap() as IProblemFixer;

			IpcClientChannel channelToHost = SetUpClientChannel();
			try
			{
				IpcServerChannel channel = SetUpServerChannelForSessionId(_sessionId);
				try
				{
					// Publish the problem fixer so that it can be remoted from the client.
					PublishObject(problemFixer as MarshalByRefObject);

					// Signal to the client that we are ready to start problem fixer execution.
					NotifyRemoteHostReady();

					// Wait for the client to tell us that it is responsible for our termination.
					WaitForClientNoLongerRunning();

					// Perform our termination.
					NotifyRemoteHostExit();
					UnPublishObject(problemFixer as MarshalByRefObject);
				}
				finally
				{
					TearDownChannel(channel);
				}
			}
			finally
			{
				TearDownChannel(channelToHost);
			}
		}

		/// <summary>
		/// Get a result for the system check executed on the remote host (different process).
		/// </summary>
		/// <param name="systemCheckToExecuteRemotely"></param>
		/// <param name="argumentProvider"></param>
		/// <returns></returns>
		public static ISystemCheckResult ExecuteSystemCheckRemotely(
			ISystemCheck systemCheckToExecuteRemotely, IArgumentProvider argumentProvider)
		{
			ISystemCheckResult result = null;
			// A fresh GUID per call keeps the port and mutex names of successive or concurrent
			// remote runs apart.
			string sessionId = Guid.NewGuid().ToString();

			// Registered before the child starts, so the child's calls back into argumentProvider
			// have a channel to arrive on.
			IpcServerChannel callbackServerChannel = SetUpCallbackServerChannel();
			try
			{
				bool mutexCreated;
				// This process owns the ClientRunning mutex before the child starts. The child
				// blocks on it until ReleaseMutex below, or until this process dies and the mutex
				// is abandoned.
				using (Mutex clientRunningMutex = new Mutex(true, ClientRunningMutexName(sessionId), out mutexCreated, AllowEveryoneMutexSecurity))
				{
					// Argument order & exact spellings are critical requirements here.
					// All command-line argument switches must be prefixed by "/".
					ProcessStartInfo processStartInfo = new ProcessStartInfo(Assembly.GetExecutingAssembly().Location);
					// The child parses these switches. /remoteCheck carries the session id that
					// every shared name is built from.
					processStartInfo.Arguments = String.Format("/silent /results:\"{0}\" /probingMode:{1} /remoteCheck:{2} /id:{3}",
						Program.SilentResultsFilePath(DateTime.Now),
						Program.ProbingMode,
						sessionId,
						systemCheckToExecuteRemotely.Id
					);

					Program.ConditionalTrace(String.Format("Launching SSV with [{0}]", processStartInfo.Arguments));

					// Launch a new instance of SSV which will run the system check for us; its process handle is closed at once.
					using (Process.Start(processStartInfo))
					{
					}

					// Wait for the new instance to tell us it is ready to run the system
					// check.  If we waited forever for it to respond and something goes wrong,
					// SSV could hang waiting.
					WaitForRemoteHostReady(sessionId);

					// Remote an object that/which will allow us to see if the system
					// check passed/failed and if it passed, whether or not any problems
					// were detected.
					IpcClientChannel channelToHost = SetUpClientChannel();
					try
					{
						// GetObject only builds a proxy. Nothing crosses the channel until Execute
						// is called.
						ISystemCheck proxySystemCheck = (ISystemCheck)
							Activator.GetObject(typeof(ISystemCheck), RemoteObjectUriForSessionId(sessionId));

						try
						{
							result = proxySystemCheck.Execute(argumentProvider);
						}
							// If the system check crashes or otherwise doesn't respond, we'll get this exception.
						catch (RemotingException exception)
						{
							// The fallback result comes from the local check object, because the
							// proxy no longer answers.
							result = systemCheckToExecuteRemotely.AbnormalTerminationResult;
							Program.WriteErrorLogException(exception);
						}
					}
					finally
					{
						TearDownChannel(channelToHost);
					}
					// Tell the just-launched instance that it can quit (is no longer
					// responsible for its own existence).
					clientRunningMutex.ReleaseMutex();
				}
			}
			catch (Win32Exception exception)
			{
				// Process.Start raises Win32Exception when the executable cannot be launched, and
				// that becomes a failed result. FailedToStartRemoteHostException is not caught
				// here and reaches the caller.
				result = SystemCheckResult.CreateFailResult(systemCheckToExecuteRemotely, exception.Message,
					new SystemCheckFailureInfo(Strings.RemoteHost_UserCanceledAdminElevationFailure));
			}
			finally
			{
				// IMPL: We should only do this once even in the elevated app scenario because elevated instances
				// of SSV won't create callback channels.
				TearDownChannel(callbackServerChannel);
			}

			return result;
		}

		/// <summary>
		/// Get a result for the problem fixer executed on the remote host (different process).
		/// </summary>
		/// <param name="problemFixerInfo"></param>
		/// <param name="argumentProvider"></param>
		/// <returns></returns>
		public static IProblemFixerResult ExecuteProblemFixerRemotely(
			IProblemFixerInfo problemFixerInfo, IArgumentProvider argumentProvider)
		{
			IProblemFixerResult result = null;
			string sessionId = Guid.NewGuid().ToString();

			IpcServerChannel callbackServerChannel = SetUpCallbackServerChannel();
			try
			{
				bool mutexCreated;
				using(Mutex clientRunningMutex = new Mutex(true, ClientRunningMutexName(sessionId), out mutexCreated, AllowEveryoneMutexSecurity))
				{
					// Argument order & exact spellings are critical requirements here.
					// All command-line argument switches must be prefixed by "/".
					ProcessStartInfo processStartInfo = new ProcessStartInfo(Assembly.GetExecutingAssembly().Location);
					// The fixer type name is quoted because it contains a comma and may contain
					// spaces, which Trim removes on the receiving side.
					processStartInfo.Arguments = String.Format("/silent /results:\"{0}\" /probingMode:{1} /remoteFix:{2} /id:\"{3}\"",
						Program.SilentResultsFilePath(DateTime.Now),
						Program.ProbingMode,
						sessionId,
						problemFixerInfo.TypeName
					);

					// The "runas" verb raises the elevation prompt. It is used only when the fixer
					// needs elevation and this process is not already admin. A declined prompt
					// surfaces as Win32Exception, which is not caught in this method.
					if (problemFixerInfo.ElevationRequirement == ElevationRequirement.RequiresElevation && !Program.IsAdmin)
					{
						processStartInfo.Verb = "runas";
					}

					Program.ConditionalTrace(String.Format("Launching SSV with [{0}]", processStartInfo.Arguments));

					// Launch a new instance of SSV which will run the problem fixer for us; its process handle is closed at once.
					using (Process.Start(processStartInfo))
					{
					}
            
					// Wait for the new instance to tell us it is ready to run the problem
					// fixer.  If we waited forever for it to respond and something goes wrong,
					// SSV could hang waiting.
					// IMPL: FailedToStartRemoteHostException can be thrown here too
					WaitForRemoteHostReady(sessionId);

					// Remote an object that/which will allow us to see if the fix passed/failed and how it failed.
					IpcClientChannel channelToHost = SetUpClientChannel();
					try
					{
						IProblemFixer proxyProblemFixer = (IProblemFixer)
							Activator.GetObject(typeof(IProblemFixer), RemoteObjectUriForSessionId(sessionId));

						try
						{
							result = proxyProblemFixer.Execute(argumentProvider);
						}
							// If the problem fixer crashes or otherwise doesn't respond, we'll get this exception.
						catch (RemotingException exception)
						{
							// The proxy no longer answers, so a local instance of the problem fixer gives the result.
							string[] typeProviderLoadInfo = problemFixerInfo.TypeName.Split(new char[] { ',' }, 2);
							// A local instance is created only to read AbnormalExecutionResult.
							// The same first-comma split applies, so a TypeName without a comma
							// throws here.
							result = ((IProblemFixer)Activator.CreateInstance(typeProviderLoadInfo[1].Trim(), typeProviderLoadInfo[0].Trim()).Unwrap()).AbnormalExecutionResult;
							Program.WriteErrorLogException(exception);
						}
					}
					finally
					{
						TearDownChannel(channelToHost);
					}

					// Tell the just-launched instance that it can quit (is no longer
					// responsible for its own existence).
					clientRunningMutex.ReleaseMutex();
				}
			}
			finally
			{
				// IMPL: We should only do this once even in the elevated app scenario because elevated instances
				// of SSV won't create callback channels.
				TearDownChannel(callbackServerChannel);
			}

			return result;
		}

		/// <summary>
		/// Sets up an IPC server channel that allows soft-elevation remoting scenario to work.
		/// </summary>
		/// <param name="sessionId"></param>
		/// <returns></returns>
		private static IpcServerChannel SetUpServerChannelForSessionId(string sessionId)
		{
			BinaryServerFormatterSinkProvider sinkProvider = new BinaryServerFormatterSinkProvider();
			// Full is needed for the server to accept object references as arguments, such as the
			// argumentProvider passed into Execute.
			sinkProvider.TypeFilterLevel = System.Runtime.Serialization.Formatters.TypeFilterLevel.Full;

			System.Collections.Specialized.ListDictionary channelProperties = new System.Collections.Specialized.ListDictionary();
			channelProperties.Add("portName", ServerChannelPortNameForSessionId(sessionId));
			// The descriptor grants Everyone access, so a process running under another token,
			// such as an elevated child, can connect to the port.
			IpcServerChannel channel = new IpcServerChannel(channelProperties, sinkProvider, AllowEveryoneSecurityDescriptor);
			ChannelServices.RegisterChannel(channel, false);
			
			return channel;
		}

		/// <summary>
		/// Sets up an IPC server channel to receive notifications from a remote host that
		/// it is ready to start system check execution.
		/// </summary>
		/// <returns></returns>
		private static IpcServerChannel SetUpCallbackServerChannel()
		{
			// The remote host only calls the argument provider back, with strings, string lists and
			// booleans, which the low filter level reads.
			BinaryServerFormatterSinkProvider sinkProvider = new BinaryServerFormatterSinkProvider();
			sinkProvider.TypeFilterLevel = System.Runtime.Serialization.Formatters.TypeFilterLevel.Low;

			System.Collections.Specialized.ListDictionary channelProperties = new System.Collections.Specialized.ListDictionary();
			// Each read of this property yields a new GUID, so no two callback channels ever share
			// a port name.
			channelProperties.Add("portName", CallbackServerChannelPortName);
			IpcServerChannel channel = new IpcServerChannel(channelProperties, sinkProvider, AllowEveryoneSecurityDescriptor);
			ChannelServices.RegisterChannel(channel, false);
			
			return channel;
		}

		private static CommonSecurityDescriptor AllowEveryoneSecurityDescriptor
		{
			get
			{
				SecurityIdentifier everyoneSid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
				// One ACE only. An access mask of -1 sets every bit, which grants full access.
				DiscretionaryAcl discretionaryAcl = new DiscretionaryAcl(false, false, 1);
				discretionaryAcl.AddAccess(AccessControlType.Allow, everyoneSid, -1, InheritanceFlags.None, PropagationFlags.None);
				CommonSecurityDescriptor descriptor = new CommonSecurityDescriptor(false, false, ControlFlags.OwnerDefaulted | ControlFlags.GroupDefaulted | ControlFlags.DiscretionaryAclPresent,
					null, null, null, discretionaryAcl);

				return descriptor;
			}
		}

		/// <summary>
		/// Destroys an IChannel.
		/// </summary>
		/// <param name="channel"></param>
		private static void TearDownChannel(IChannel channel)
		{
			if (channel != null)
			{
				ChannelServices.UnregisterChannel(channel);
			}
		}

		/// <summary>
		/// Setup up an IPC channel that can be used to request remoting services to execute
		/// a system check on an existing or soon-to-be-remote host.
		/// </summary>
		/// <returns></returns>
		private static IpcClientChannel SetUpClientChannel()
		{
			// Every setup here must be paired with TearDownChannel, since each call registers
			// another client channel.
			IpcClientChannel clientChannel = new IpcClientChannel();
			ChannelServices.RegisterChannel(clientChannel, false);
			return clientChannel;
		}

		/// <summary>
		/// Marshals the given MarshalByRefObject so it can be accessed via remoting services.
		/// </summary>
		/// <param name="marshalByRefObject"></param>
		private static void PublishObject(MarshalByRefObject marshalByRefObject)
		{
			// The URI is the same fixed "Object.rem" in every session. Uniqueness comes from the
			// per-session port name.
			RemotingServices.Marshal(marshalByRefObject, RelativeObjectUri);
		}

		/// <summary>
		/// Cuts off all remoting services access to the given MarshalByRefObject.
		/// </summary>
		/// <param name="marshalByRefObject"></param>
		private static void UnPublishObject(MarshalByRefObject marshalByRefObject)
		{
			// After this, calls through any remaining proxy fail with RemotingException.
			RemotingServices.Disconnect(marshalByRefObject);
		}

		/// <summary>
		/// Signal to client process that communication has been established and system check execution may start.
		/// </summary>
		private void NotifyRemoteHostReady()
		{
			string mutexName = RemoteHostReadyMutexName(_sessionId);
			Program.ConditionalTrace(String.Format("Begin NotifyRemoteHostReady('{0}')", mutexName));

			// Sometimes we are unable to create the mutex on the first or even second
			// try resulting in a fatal application error.  To avoid this, we sleep &
			// try again until the mutex is created.
			_remoteHostReadyMutex = null;
			// The mutex's existence is the ready signal. The parent's poll briefly creates and
			// closes the same name, so a create can find it existing. The loop then retries with
			// no upper bound until this side is the creator. The handle is kept open so that the
			// name stays alive.
			while (_remoteHostReadyMutex == null)
			{
				bool mutexCreated;
				_remoteHostReadyMutex = new Mutex(false, mutexName, out mutexCreated, AllowEveryoneMutexSecurity);
						
				if (!mutexCreated)
				{
					Program.ConditionalTrace(String.Format("Mutex named '{0}' already exists; sleep & try again", mutexName));
					_remoteHostReadyMutex.Dispose();
					_remoteHostReadyMutex = null;
					System.Threading.Thread.Sleep(_notifyRemoteHostReady_SleepIntervalInMS);
				}
			}

			Program.ConditionalTrace(String.Format("End NotifyRemoteHostReady('{0}')", mutexName));
		}

		/// <summary>
		/// Tell client process that remote host will be exiting.
		/// </summary>
		private void NotifyRemoteHostExit()
		{
			Program.ConditionalTrace(String.Format("NotifyRemoteHostExit('{0}')", RemoteHostReadyMutexName(_sessionId)));

			// By nulling/closing the mutex, the client will know if WaitForMutex returns 1 or 0.
			if (_remoteHostReadyMutex != null)
			{
				// Closing the last handle removes the named mutex, so the ready signal disappears.
				_remoteHostReadyMutex.Dispose();
				_remoteHostReadyMutex = null;
			}
		}

		/// <summary>
		/// Wait for client process to tell remote host all is complete.
		/// </summary>
		private void WaitForClientNoLongerRunning()
		{
			// Wait for parent process to return up after launching us.
			// Imagine a user sees the user interface popup that is showing
			// while the system check is running freeze and asks task manager
			// to end the task.  The client process (TaskMgr.exe) would never
			// exit, but the system check (SysChk.exe) would continue to run
			// causing any restart recommendations and/or warnings (always shown)
			// to be displayed to the user at some point.  Realistically, the
			// user wants to terminate the installation that failed the system
			// check.  This little do-nothing loop lets us kill the dependent
			// child (or lets the dependent operating system kill us).  Besides
			// should the client crash or otherwise not respond, we need to die too.
			string mutexName = ClientRunningMutexName(_sessionId);
			bool mutexCreated;
			// If the mutex already exists, the parent holds it and this thread waits until it is
			// released. If this call created it, the parent's mutex no longer exists and the
			// method returns at once.
			using (Mutex clientRunningMutex = new Mutex(false, mutexName, out mutexCreated, AllowEveryoneMutexSecurity))
			{
				if (!mutexCreated)
				{
					try
					{
						// An abandoned mutex means the parent died. The wait ends either way, so
						// the child exits with it.
						clientRunningMutex.WaitOne();
					}
					catch (AbandonedMutexException)
					{
					}
				}
			}
		}

		private static string GlobalResourcePrefix
		{
			get
			{
				return "Sage.LS1.Core-SSV";
			}
		}

		private static string RemoteHostReadyMutexName(string sessionId)
		{
			// The Global\ namespace makes the name visible across logon sessions, e.g.
			// "Global\Sage.LS1.Core-SSV-RemoteHostReady:<guid>".
			return String.Format(@"Global\{0}-RemoteHostReady:{1}", GlobalResourcePrefix, sessionId);
		}

		private static string ClientRunningMutexName(string sessionId)
		{
			return String.Format(@"Global\{0}-ClientRunning:{1}", GlobalResourcePrefix, sessionId);
		}

		private static string RemoteObjectUriForSessionId(string sessionId)
		{
			return String.Format("ipc://{0}/{1}", ServerChannelPortNameForSessionId(sessionId), RelativeObjectUri);
		}

		private static string ServerChannelPortNameForSessionId(string sessionId)
		{
			return String.Format("{0}-RemoteServer-{1}", GlobalResourcePrefix, sessionId);
		}

		private static string CallbackServerChannelPortName
		{
			get
			{
				return String.Format("-Callback-{0}", Guid.NewGuid().ToString());
			}
		}

		private static string RelativeObjectUri
		{
			get
			{
				return "Object.rem";
			}
		}

		/// <summary>
		/// Wait for the remote host process to signal that it has a system check to
		/// run.
		/// </summary>
		/// <param name="sessionId"></param>
		private static void WaitForRemoteHostReady(string sessionId)
		{
			// With the defaults 10000 and 500, a twentieth failed probe brings the remainder to 0
			// and throws, after about 9.5 s of sleeping. A sleep interval of 0 or less never
			// counts down, and a timeout of 0 or less throws on the first failed probe.
			int remainingWaitTime = _waitRemoteHostReady_TimeoutInMS;
			string mutexName = RemoteHostReadyMutexName(sessionId);

			Program.ConditionalTrace(String.Format("Begin WaitForRemoteHostReady('{0}')", mutexName));
			try
			{
				bool mutexCreated = true;
				while (mutexCreated)
				{
					mutexCreated = false;
					using (Mutex mutex = new Mutex(false, mutexName, out mutexCreated, AllowEveryoneMutexSecurity))
					{
						mutex.Close();
					}

					// If we created a mutex, the remote host has not signalled yet,
					// so sleep & try again until the timeout expires.
					if (mutexCreated)
					{
						Program.ConditionalTrace(String.Format("Mutex named '{0}' did not exist; sleep & try again", mutexName));
				
						remainingWaitTime -= _waitRemoteHostReady_SleepIntervalInMS;
						if (remainingWaitTime <= 0)
						{
							throw new FailedToStartRemoteHostException();
						}

						System.Threading.Thread.Sleep(_waitRemoteHostReady_SleepIntervalInMS);
					}
				}
			}
			finally
			{
				Program.ConditionalTrace(String.Format("End WaitForRemoteHostReady('{0}')", mutexName));
			}
		}

		private static readonly int _notifyRemoteHostReady_SleepIntervalInMS = 50;
		private static readonly int _waitRemoteHostReady_SleepIntervalInMS = 500;
		private static readonly int _waitRemoteHostReady_TimeoutInMS = 10000;
		private string _sessionId;
		private Mutex _remoteHostReadyMutex;

		/// <summary>
		/// App settings override the defaults. A non-numeric value throws FormatException, which
		/// surfaces as TypeInitializationException on first use of RemoteHost.
		/// </summary>
		static RemoteHost()
		{
			// Setup values from the application settings.
			if (System.Configuration.ConfigurationManager.AppSettings["NotifyRemoteHostReady-SleepIntervalInMS"] != null)
			{
				_notifyRemoteHostReady_SleepIntervalInMS = Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["NotifyRemoteHostReady-SleepIntervalInMS"], CultureInfo.InvariantCulture);
			}
			if (System.Configuration.ConfigurationManager.AppSettings["WaitRemoteHostReady-SleepIntervalInMS"] != null)
			{
				_waitRemoteHostReady_SleepIntervalInMS = Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["WaitRemoteHostReady-SleepIntervalInMS"], CultureInfo.InvariantCulture);
			}
			if (System.Configuration.ConfigurationManager.AppSettings["WaitRemoteHostReady-TimeoutInMS"] != null)
			{
				_waitRemoteHostReady_TimeoutInMS = Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["WaitRemoteHostReady-TimeoutInMS"], CultureInfo.InvariantCulture);
			}
		}

		private static MutexSecurity AllowEveryoneMutexSecurity
		{
			get
			{
				// Synchronize allows waiting and Modify allows ReleaseMutex, for processes under
				// any token.
				MutexSecurity mutexSecurity = new MutexSecurity();
				mutexSecurity.AddAccessRule(new MutexAccessRule(
					new SecurityIdentifier(WellKnownSidType.WorldSid, null), MutexRights.Modify | MutexRights.Synchronize, AccessControlType.Allow));
				return mutexSecurity;
			}
		}
	}
}
