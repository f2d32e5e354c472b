namespace Sage.Messaging
{
    public static class MessageBoardFactory
    {
        /// <summary>
        /// A board that routes messages by the routing catalog in the given file.
        /// </summary>
        public static IMessageBoard CreateMessageBoardFromCatalogFile(string path)
        {
            return new CatalogMessageBoard(path);
        }
    }
}
