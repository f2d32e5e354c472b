namespace Sage.Messaging
{
    /// <summary>
    /// Called with the response XML of a posted message once it has been delivered.
    /// </summary>
    public delegate void MessageResponseCallback(string xmlResponse);

    /// <summary>
    /// Delivers messages, named by the MessageId of their type descriptor, to their targets.
    /// </summary>
    public interface IMessageBoard
    {
        /// <summary>
        /// Delivers the message now and returns the MessageResponse XML.
        /// </summary>
        string SendMessage(string xmlTypeDescriptor, object argument);

        /// <summary>
        /// Queues the message and returns at once; the callback, when given, gets the response.
        /// </summary>
        void PostMessage(string xmlTypeDescriptor, object argument, MessageResponseCallback callback);
    }

    /// <summary>
    /// A board whose targets run in this process and are registered in its TargetCache.
    /// </summary>
    public interface ILocalMessageBoard : IMessageBoard
    {
        TargetCache TargetCache { get; }
    }
}
