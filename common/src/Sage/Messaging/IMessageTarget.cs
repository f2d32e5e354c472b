namespace Sage.Messaging
{
    /// <summary>
    /// Receives the messages of the ids it is registered for in a board's TargetCache.
    /// </summary>
    public interface IMessageTarget
    {
        void ReceiveMessage(string xmlTypeDescriptor, object argument);
    }
}
