using System;
using System.Reflection;
using Sage.Diagnostics;

namespace Sage.Messaging
{
    /// <summary>
    /// Hands the messages that reach this process through the messaging host (its process-wide
    /// board) to methods named by string. The method takes (string xmlTypeDescriptor, object
    /// argument) and may be private, also in a base class of the target.
    /// </summary>
    public static class LocalMessageDispatcher
    {
        private delegate void MessageTargetDelegate(string xmlTypeDescriptor, object argument);

        private class DelegateTarget : IMessageTarget
        {
            private readonly MessageTargetDelegate _method;

            public DelegateTarget(MessageTargetDelegate method)
            {
                _method = method;
            }

            public void ReceiveMessage(string xmlTypeDescriptor, object argument)
            {
                _method(xmlTypeDescriptor, argument);
            }
        }

        /// <summary>
        /// Starts the messaging host when it is not running yet.
        /// </summary>
        public static void RegisterMessageTargetDelegate(string messageId, object target, string methodName)
        {
            ArgumentValidator.ValidateNonEmptyString(messageId, "messageId", "LocalMessageDispatcher");
            ArgumentValidator.ValidateNonNullReference(target, "target", "LocalMessageDispatcher");
            ArgumentValidator.ValidateNonEmptyString(methodName, "methodName", "LocalMessageDispatcher");
            MethodInfo method = null;
            for (Type type = target.GetType(); method == null && type != null; type = type.BaseType)
            {
                method = type.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, new Type[] { typeof(string), typeof(object) }, null);
            }
            if (method == null)
            {
                throw new ArgumentException(String.Format("{0} has no method {1}(string, object).", target.GetType().FullName, methodName), "methodName");
            }
            MessagingHostProcessController.Start();
            MessageTargetDelegate handler = (MessageTargetDelegate)Delegate.CreateDelegate(typeof(MessageTargetDelegate), target, method);
            MessagingHostProcessController.HostBoard.TargetCache.AddRunningTarget(messageId, new DelegateTarget(handler));
        }
    }
}
