using System.Collections;
using System.Xml;

namespace Sage.Messaging
{
    /// <summary>
    /// One Error element of a message response.
    /// </summary>
    public class MessageError
    {
        private readonly string _code;
        private readonly string _message;

        public MessageError(string code, string message)
        {
            _code = code;
            _message = message;
        }

        public string Code
        {
            get { return _code; }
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
        private readonly int _count;

        public MessageResponseCollection(string xmlResponse)
        {
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.LoadXml(xmlResponse);
            _count = document.SelectNodes("//MessageResponse").Count;
            ArrayList errors = new ArrayList();
            foreach (XmlElement error in document.SelectNodes("//MessageResponse/Errors/Error"))
            {
                errors.Add(new MessageError(error.GetAttribute("Code"), error.GetAttribute("Message")));
            }
            _errors = (MessageError[])errors.ToArray(typeof(MessageError));
        }

        public int Count
        {
            get { return _count; }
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
