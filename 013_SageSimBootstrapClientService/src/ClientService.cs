#region Using statements

using System;
using System.ComponentModel;
using System.Configuration;
using System.ServiceProcess;
using System.Threading;
using System.Diagnostics;
using Sage.Sim.BootstrapClient.Logic;
using Sage.Sim.BootstrapClient.Shared;

#endregion

namespace Sage.Sim.BootstrapClient.Service
{
    /// <summary>
    /// WindowsService for SimClient that maintains updating itself
    /// </summary>
    public class ClientService : ServiceBase
    {
        /// <summary>
        /// Default timer interval for polling for update server
        /// </summary>
        private const int DefaultTimerInterval = 10000;
        /// <summary>
        /// Minimum timer interval allowed by config settings for the client
        /// </summary>
        private const int MinimumTimerInterval = 2000;
        /// <summary>
        /// Default Service Name in installation classes
        /// </summary>
        private const string DefaultClientServiceName = "SimClientService";
        /// <summary>
        /// Description of service
        /// </summary>
        private const string DefaultDescription = "Manages installation and updates for Sage applications";
        
        /// <summary>
        /// System timer for scheduling Update checks
        /// </summary>
        private System.Threading.Timer _updatesTimer;
        /// <summary>
        /// Remote message object used to report progress
        /// </summary>
        private SimMessage _message;
        private int _timerInterval;
        /// <summary>
        /// Set by OnStop and cleared by OnStart, so a run that is under way when the service stops
        /// does not restart the timer.
        /// </summary>
        private bool _stopped;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
    
        /// <summary>
        /// Initializes a new instance of the service
        /// </summary>
        public ClientService()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
            // The config setting is read only here, once per service instance.
            TimerInterval = InitialTimerInterval;
        }

        /// <summary>
        /// Polling time to check for server updates - initial setting from app/web.config
        /// </summary>
        private static int InitialTimerInterval
        {
            get
            {
                var timerInterval = DefaultTimerInterval;
                var configSetting = ConfigurationSettings.AppSettings["UpdateInterval_seconds"];

                // When the setting is missing or empty, the default of 10000 is used.
                if (!string.IsNullOrEmpty(configSetting))
                {
                    if (int.TryParse(configSetting, out timerInterval))
                    {
                        // Parsed values below the minimum are raised to it. For example, "5" gives
                        // 2000, while "30000" is kept.
                        if (timerInterval < MinimumTimerInterval)
                        {
                            timerInterval = MinimumTimerInterval;
                        }
                    }
                    else
                    {
                        // A failed TryParse sets timerInterval to 0, so the default has to be
                        // restored here. For example, "abc" gives 10000.
                        timerInterval = DefaultTimerInterval;
                    }
                }
                return timerInterval;
            }
        }
        
        /// <summary>
        /// Gets the name of the client service.
        /// </summary>
        /// <value>The name of the client service.</value>
        public static string ClientServiceName
        {
            get { return DefaultClientServiceName; }
        }

        /// <summary>
        /// Gets the client service description.
        /// </summary>
        /// <value>The client service description.</value>
        public static string ClientServiceDescription
        {
            get { return DefaultDescription; }
        }

        /// <summary>
        /// Gets or sets the interval of the timer.
        /// </summary>
        /// <value>The timer interval.</value>
        public int TimerInterval
        {
            get { return _timerInterval; }
            set { _timerInterval = value; }
        }

        /// <summary>
        /// When implemented in a derived class, executes when a Start command is sent to the service by the Service Control Manager (SCM) or when the operating system starts (for a service that starts automatically). Specifies actions to take when the service starts.
        /// </summary>
        /// <param name="args">Data passed by the start command.</param>
        protected override void OnStart(string[] args)
        {
            _stopped = false;
            // OnStart can run again after OnStop, so an existing timer is rescheduled rather than
            // replaced by a second one.
            if (_updatesTimer == null)
            {
                // The interval is used both as the first delay and as the period, in milliseconds.
                _updatesTimer = new System.Threading.Timer(ClientTimerCallback, null, TimerInterval, TimerInterval);
            }
            else
            {
                _updatesTimer.Change(TimerInterval, TimerInterval);
            }
        }
 
        /// <summary>
        /// When implemented in a derived class, executes when a Stop command is sent to the service by the Service Control Manager (SCM). Specifies actions to take when a service stops running.
        /// </summary>
        protected override void OnStop()
        {
            if (_updatesTimer != null)
            {
                lock (_updatesTimer)
                {
                    _stopped = true;
                    _updatesTimer.Change(Timeout.Infinite, Timeout.Infinite);
                }
            }
        }

        /// <summary>
        /// Callback for when the update check timer interval elapses
        /// </summary>
        /// <param name="state">object passed via the Timer (null)</param>
        private void ClientTimerCallback(object state)
        {
            // The timer is suspended for the whole check, download and install, so a slow run
            // cannot overlap with the next tick. The timer restarts only when the callback reaches
            // its end while the service has not been stopped.
            _updatesTimer.Change(Timeout.Infinite, Timeout.Infinite);

            string clientMessage;
            var continueToNext = Client.IsUpdateAvailable(out clientMessage);

            SendSimMessage(clientMessage);

            // Each step runs only if the previous one returned true. Its message is sent whether
            // it succeeded or not.
            if (continueToNext)
            {
                continueToNext = Client.DownloadUpdate(out clientMessage);

                SendSimMessage(clientMessage);
                
                if (continueToNext)
                {
                    // Install is the last step, so its result only decides which message is
                    // reported.
                    Client.Install(out clientMessage);

                    SendSimMessage(clientMessage);
                }
            }

            lock (_updatesTimer)
            {
                if (!_stopped)
                {
                    _updatesTimer.Change(TimerInterval, TimerInterval);
                }
            }
        }

        /// <summary>
        /// Sends a timestamped message to the remote message listener, if available
        /// </summary>
        /// <param name="messageContent">The message text</param>
        private void SendSimMessage(string messageContent)
        {
            // The proxy to the listener is created on first use, and again after any failed send.
            if (_message == null)
            {
                try
                {
                    _message = (SimMessage)Activator.GetObject(typeof(SimMessage), "ipc://localhost:9090/RemoteSimMessage");
                }
                catch (Exception ex)
                {
                    Debug.WriteLine("No message available:" + ex.Message);
                }
            }

            if (_message != null)
            {
                try
                {
                    // Each message is prefixed with the local time followed by " - ".
                    _message.Message = DateTime.Now + " - " + messageContent;
                }
                catch (Exception ex)
                {
                    Debug.WriteLine("No message available:" + ex.Message);
                    // Dropping the proxy makes the next message try to connect again. A missing
                    // listener never interrupts the update cycle.
                    _message = null;
                }
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            if( disposing && components != null )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Designer method for ClientService setup and initialization.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            ServiceName = "Service1";
        }
    }

}
