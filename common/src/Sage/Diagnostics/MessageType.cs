namespace Sage.Diagnostics
{
    /// <summary>
    /// Severity of a message written through EventLogger.
    /// </summary>
    public enum MessageType
    {
        Error,
        Warning,
        Information
    }
}
