using System;
using System.Collections;
using System.Reflection;
using System.Security;
using System.Threading;
using System.Xml;

namespace Sage.Messaging
{
    /// <summary>
    /// Delivers each message to the target that its routing catalog names for the message id:
    /// &lt;RoutingCatalog&gt;&lt;Route MessageId='id' Target='type, assembly'/&gt;&lt;/RoutingCatalog&gt;.
    /// A target type is created on its first message and kept for the life of the board, and
    /// its MessageResponse XML is the response. A target that throws, or a MustHaveTarget message
    /// with no route, gives a 'failed' response with one Error, as on the local board.
    /// </summary>
    public class CatalogMessageBoard : IMessageBoard
    {
        private readonly Hashtable _routes = new Hashtable();
        private readonly Hashtable _targets = new Hashtable();

        public CatalogMessageBoard(string catalogPath)
        {
            XmlDocument catalog = new XmlDocument();
            catalog.XmlResolver = null;
            catalog.Load(catalogPath);
            foreach (XmlElement route in catalog.SelectNodes("/RoutingCatalog/Route"))
            {
                _routes[route.GetAttribute("MessageId")] = route.GetAttribute("Target");
            }
        }

        public string SendMessage(string xmlTypeDescriptor, object argument)
        {
            IMessageTypeDescriptorReader descriptor = new MessageTypeDescriptorReader(xmlTypeDescriptor);
            string targetName = (string)_routes[descriptor.MessageId];
            if (targetName == null)
            {
                return descriptor.MustHaveTarget
                    ? Failed(LocalMessageBoard.NoTargetErrorCode, String.Format("No target is registered for message {0}.", descriptor.MessageId))
                    : "<MessageResponse Status='succeeded'/>";
            }
            try
            {
                IMessageResponder target;
                lock (_targets)
                {
                    target = (IMessageResponder)_targets[targetName];
                    if (target == null)
                    {
                        target = (IMessageResponder)Activator.CreateInstance(Type.GetType(targetName, true));
                        _targets[targetName] = target;
                    }
                }
                return target.ReceiveMessage(xmlTypeDescriptor, argument);
            }
            catch (Exception error)
            {
                // A target whose constructor throws is reported with that exception's message.
                return Failed(LocalMessageBoard.TargetFailedErrorCode, (error is TargetInvocationException ? error.InnerException : error).Message);
            }
        }

        public void PostMessage(string xmlTypeDescriptor, object argument, MessageResponseCallback callback)
        {
            ThreadPool.QueueUserWorkItem(delegate
            {
                string response = SendMessage(xmlTypeDescriptor, argument);
                if (callback != null)
                {
                    callback(response);
                }
            });
        }

        private static string Failed(string code, string message)
        {
            return String.Format("<MessageResponse Status='failed'><Errors><Error Code='{0}' Message='{1}'/></Errors></MessageResponse>", code, SecurityElement.Escape(message));
        }
    }
}
