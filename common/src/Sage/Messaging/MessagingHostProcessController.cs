namespace Sage.Messaging
{
    /// <summary>
    /// Stand-in for the controller of the separate messaging host process, which is not rebuilt:
    /// Start brings up one process-wide local board that plays the host's part for this process.
    /// </summary>
    public static class MessagingHostProcessController
    {
        private static readonly object _lock = new object();
        private static LocalMessageBoard _hostBoard;

        /// <summary>
        /// Null until Start has run.
        /// </summary>
        public static LocalMessageBoard HostBoard
        {
            get { return _hostBoard; }
        }

        /// <summary>
        /// Starting again leaves the running host as it is.
        /// </summary>
        public static void Start()
        {
            lock (_lock)
            {
                if (_hostBoard == null)
                {
                    _hostBoard = new LocalMessageBoard();
                }
            }
        }
    }
}
