using System.Collections;

namespace Sage.Messaging
{
    /// <summary>
    /// The running targets of a local board, by message id, in registration order. A target is
    /// held once per id however often it is added.
    /// </summary>
    public class TargetCache
    {
        private readonly Hashtable _targets = new Hashtable();

        public void AddRunningTarget(string messageId, IMessageTarget target)
        {
            Sage.Diagnostics.ArgumentValidator.ValidateNonEmptyString(messageId, "messageId", "TargetCache");
            Sage.Diagnostics.ArgumentValidator.ValidateNonNullReference(target, "target", "TargetCache");
            lock (_targets)
            {
                ArrayList list = (ArrayList)_targets[messageId];
                if (list == null)
                {
                    list = new ArrayList();
                    _targets.Add(messageId, list);
                }
                if (!list.Contains(target))
                {
                    list.Add(target);
                }
            }
        }

        public void RemoveRunningTarget(string messageId, IMessageTarget target)
        {
            lock (_targets)
            {
                ArrayList list = (ArrayList)_targets[messageId];
                if (list != null)
                {
                    list.Remove(target);
                    if (list.Count == 0)
                    {
                        _targets.Remove(messageId);
                    }
                }
            }
        }

        /// <summary>
        /// A copy, so targets may add or remove themselves while a message is delivered.
        /// </summary>
        public IMessageTarget[] GetRunningTargets(string messageId)
        {
            lock (_targets)
            {
                ArrayList list = (ArrayList)_targets[messageId];
                return list == null ? new IMessageTarget[0] : (IMessageTarget[])list.ToArray(typeof(IMessageTarget));
            }
        }
    }
}
