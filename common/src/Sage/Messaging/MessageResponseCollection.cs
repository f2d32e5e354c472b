/*
 * Parses a board's response XML once, in the constructor, and keeps the Message attribute of each
 * Error element in document order as MessageError objects; callers then read them through
 * ErrorCount and Errors.
 */
using System.Collections;
using System.Xml;

namespace Sage.Messaging
{
    /// <summary>
    /// One Error element of a message response.
    /// </summary>
    public class MessageError
    {
        private readonly string _message;

        public MessageError(string message)
        {
            _message = message;
        }

        public string Message
        {
            get { return _message; }
        }
    }

    /// <summary>
    /// Reads the MessageResponse elements of a board's response XML.
    /// </summary>
    public class MessageResponseCollection
    {
        private readonly MessageError[] _errors;

        public MessageResponseCollection(string xmlResponse)
        {
            // XML that is not well-formed makes LoadXml throw here. With the resolver cleared, no
            // external resources are fetched. A bare <MessageResponse Status='succeeded'/> gives
            // zero errors.
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.LoadXml(xmlResponse);
            ArrayList errors = new ArrayList();
            // The // prefix finds MessageResponse elements at any depth, so errors from every
            // response in the document are collected. An Error with no Message attribute gives an
            // empty string.
            foreach (XmlElement error in document.SelectNodes("//MessageResponse/Errors/Error"))
            {
                errors.Add(new MessageError(error.GetAttribute("Message")));
            }
            _errors = (MessageError[])errors.ToArray(typeof(MessageError));
        }

        public int ErrorCount
        {
            get { return _errors.Length; }
        }

        public MessageError[] Errors
        {
            get { return _errors; }
        }
    }
}
