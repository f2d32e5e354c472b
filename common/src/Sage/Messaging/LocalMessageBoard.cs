/*
 * Each response is built as an XML document: the descriptor gives the message id and the
 * MustHaveTarget flag, a copy of the id's targets comes from the TargetCache, and each target runs
 * inside its own try, so one that throws does not stop the rest. Failures gather in an Errors
 * element that is attached only when it has children. PostMessage wraps SendMessage in a delegate
 * that runs later and hands the response to the optional callback. CatalogMessageBoard uses the
 * same error codes, so both boards report failures alike.
 */
using System;
using System.Threading;
using System.Xml;

namespace Sage.Messaging
{
    /// <summary>
    /// Delivers messages to the targets registered in its TargetCache, in registration order.
    /// The response is a MessageResponse element with Status 'succeeded', or 'failed' with one
    /// Error per target that threw, or for a MustHaveTarget message that found no target.
    /// </summary>
    public class LocalMessageBoard : MarshalByRefObject, ILocalMessageBoard
    {
        public const string NoTargetErrorCode = "NoTarget";
        public const string TargetFailedErrorCode = "TargetFailed";

        private readonly TargetCache _targetCache = new TargetCache();

        public TargetCache TargetCache
        {
            get { return _targetCache; }
        }

        public string SendMessage(string xmlTypeDescriptor, object argument)
        {
            IMessageTypeDescriptorReader descriptor = new MessageTypeDescriptorReader(xmlTypeDescriptor);
            XmlDocument response = new XmlDocument();
            XmlElement root = response.CreateElement("MessageResponse");
            response.AppendChild(root);
            // Not yet attached, so a clean run returns just <MessageResponse Status="succeeded"/>.
            XmlElement errors = response.CreateElement("Errors");

            IMessageTarget[] targets = _targetCache.GetRunningTargets(descriptor.MessageId);
            // An id with no targets and no MustHaveTarget flag counts as succeeded.
            if (targets.Length == 0 && descriptor.MustHaveTarget)
            {
                AddError(errors, NoTargetErrorCode, String.Format("No target is registered for message {0}.", descriptor.MessageId));
            }
            foreach (IMessageTarget target in targets)
            {
                try
                {
                    target.ReceiveMessage(xmlTypeDescriptor, argument);
                }
                catch (Exception error)
                {
                    // Only the message goes into the response; the full exception goes to the log.
                    // With two targets where the second throws, the first has still run, and the
                    // result is one Error with Status 'failed'.
                    AddError(errors, TargetFailedErrorCode, error.Message);
                    Sage.Diagnostics.EventLogger.WriteMessage("LocalMessageBoard", String.Format("{0}: {1}", descriptor.MessageId, error), Sage.Diagnostics.MessageType.Error);
                }
            }

            root.SetAttribute("Status", errors.HasChildNodes ? "failed" : "succeeded");
            if (errors.HasChildNodes)
            {
                root.AppendChild(errors);
            }
            return response.OuterXml;
        }

        /// <summary>
        /// Posted from a thread with a synchronization context (a window's thread), the message is
        /// delivered later on that thread; otherwise on a pool thread.
        /// </summary>
        public void PostMessage(string xmlTypeDescriptor, object argument, MessageResponseCallback callback)
        {
            // Built on the caller's thread and then discarded, so any exception this constructor
            // raises reaches the caller and not the queued delivery.
            new MessageTypeDescriptorReader(xmlTypeDescriptor);
            SendOrPostCallback deliver = delegate
            {
                string response = SendMessage(xmlTypeDescriptor, argument);
                if (callback != null)
                {
                    callback(response);
                }
            };
            SynchronizationContext context = SynchronizationContext.Current;
            if (context != null)
            {
                context.Post(deliver, null);
            }
            else
            {
                ThreadPool.QueueUserWorkItem(new WaitCallback(deliver));
            }
        }

        /// <summary>
        /// A null lease keeps remoting proxies to this board from expiring.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        private static void AddError(XmlElement errors, string code, string message)
        {
            XmlElement error = errors.OwnerDocument.CreateElement("Error");
            error.SetAttribute("Code", code);
            error.SetAttribute("Message", message);
            errors.AppendChild(error);
        }
    }
}
