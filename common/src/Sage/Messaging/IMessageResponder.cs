namespace Sage.Messaging
{
    /// <summary>
    /// A target that a routing catalog names: it answers each message with its own MessageResponse
    /// XML.
    /// </summary>
    public interface IMessageResponder
    {
        string ReceiveMessage(string xmlTypeDescriptor, object argument);
    }
}
