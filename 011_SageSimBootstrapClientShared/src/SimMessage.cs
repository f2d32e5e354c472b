/*
 * Passes text messages through a lock-guarded first-in-first-out queue: each assignment to Message
 * enqueues the value and raises MessageChanged, each read removes the oldest entry or gives null
 * when empty, and Flush discards pending entries.
 */
namespace Sage.Sim.BootstrapClient.Shared;
using System;
using System.Collections.Generic;
[Serializable]
public class SimMessage : MarshalByRefObject
{
    private readonly Queue<string> messageQueue = new();

    private readonly object queueLock = new();

    public string? Message
    {
        get
        {
            string? message = null;
            lock (queueLock)
            {
                if (messageQueue.Count > 0)
                {
                    message = messageQueue.Dequeue();
                }
            }

            return message;
        }

        set
        {
            lock (queueLock)
            {
                messageQueue.Enqueue(value);
            }

            // Raised after the lock is released, once per assignment, so each event corresponds to
            // one queued entry.
            MessageChanged?.Invoke(this, new EventArgs());
        }
    }

    public event EventHandler? MessageChanged;

    public void Flush()
    {
        lock (queueLock)
        {
            messageQueue.Clear();
        }
    }
}
