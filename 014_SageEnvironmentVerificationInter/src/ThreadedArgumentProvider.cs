using System;
using System.Threading;
using System.Collections.ObjectModel;
using Sage.Environment.Verification.ObjectModel;

namespace Sage.Environment.Verification.Internal
{
    /// <summary>
    /// Type providing marshalling services over to an UI thread.
    /// </summary>
    internal sealed class ThreadedArgumentProvider : MarshalByRefObject, IArgumentProvider
    {
        /// <summary>
        /// Constructs an instance of this type that is to supply argument requests to the supplied type.
        /// </summary>
        /// <param name="argumentProvider"> An argument provider, other than this instance, that is to satisfy the algorithm of this instance. </param>
        public ThreadedArgumentProvider(IArgumentProvider argumentProvider)
        {
            _argumentProvider = argumentProvider;
            // Records the constructing thread. A cancelled request aborts this thread, not
            // necessarily the one that made the request, so the instance must be created on the
            // thread whose work is to stop.
            _thread = Thread.CurrentThread;
        }

        /// <summary>
        /// Obtains a lifetime service object to control the lifetime policy for this instance.
        /// </summary>
        /// <returns> Null always. </returns>
        public override object InitializeLifetimeService()
        {
            // A null lease keeps this remoted instance alive for the life of the process. With the
            // default lease, proxies held across the remoting boundary would stop working once the
            // lease expired.
            return null;
        }

        /// <summary>
        /// Requests that a string argument be obtained from that this instance represents.
        /// </summary>
        /// <param name="argumentName"> The well known name of the argument requested. </param>
        /// <param name="promptCaption"> Is to serve as the caption for any form of UI prompt that serves to obtain the argument. </param>
        /// <param name="promptMessage"> Is to serve as the informative message for any form of UI prompt that serves to obtain the argument. </param>
        /// <param name="controlLabel"> Is to serve as the label prompting entry of the argument. </param>
        /// <returns> Obtained argument string. </returns>
        /// <exception cref="ScanOperationCancelledException"> When a scan has been cancelled either by the user or via an internal algorithm. </exception>
        public string GetStringArgument(string argumentName, string promptCaption, string promptMessage, string controlLabel)
        {
            // Stays null when cancellation aborts a thread other than the caller, and the caller
            // then receives null. When the caller is the recorded thread, the abort is raised in
            // it and the return is never reached.
            string argument = null;
            try
            {
                argument = _argumentProvider.GetStringArgument(argumentName, promptCaption, promptMessage, controlLabel);
            }
            catch (ScanOperationCancelledException)
            {
                // if we get here then the specified argument is required and we don't have a value for it - abort the thread
                _thread.Abort();
            }
            return argument;
        }

        /// <summary>
        /// Requests that a string argument be obtained from that this instance represents.
        /// </summary>
        /// <param name="argumentName"> The well known name of the argument requested. </param>
        /// <param name="promptCaption"> Is to serve as the caption for any form of UI prompt that serves to obtain the argument. </param>
        /// <param name="promptMessage"> Is to serve as the informative message for any form of UI prompt that serves to obtain the argument. </param>
        /// <param name="controlLabel"> Is to serve as the label prompting entry of the argument. </param>
        /// <param name="choices"> Is the collection of expected choices of values. </param>
        /// <returns> Obtained argument string. </returns>
        /// <exception cref="ScanOperationCancelledException"> When a scan has been cancelled either by the user or via an internal algorithm. </exception>
        public string GetChoiceArgument(string argumentName, string promptCaption, string promptMessage, string controlLabel, string[] choices)
        {
            // Same cancellation rule as GetStringArgument: null is returned only when the aborted
            // thread is not the calling one.
            string argument = null;
            try
            {
                argument = _argumentProvider.GetChoiceArgument(argumentName, promptCaption, promptMessage, controlLabel, choices);
            }
            catch (ScanOperationCancelledException)
            {
                // if we get here then the specified argument is required and we don't have a value for it - abort the thread
                _thread.Abort();
            }
            return argument;
        }

        /// <summary>
        /// Requests that a Boolean argument be obtained from that this instance represents.
        /// </summary>
        /// <param name="argumentName"> The well known name of the argument requested. </param>
        /// <param name="promptCaption"> Is to serve as the caption for any form of UI prompt that serves to obtain the argument. </param>
        /// <param name="promptMessage"> Is to serve as the informative message for any form of UI prompt that serves to obtain the argument. </param>
        /// <returns> Obtained argument Boolean. </returns>
        /// <exception cref="ScanOperationCancelledException"> When a scan has been cancelled either by the user or via an internal algorithm. </exception>
        public bool GetBooleanArgument(string argumentName, string promptCaption, string promptMessage)
        {
            // On cancellation, a caller on a thread other than the recorded one receives false,
            // the same value as a declined answer.
            bool argument = false;
            try
            {
                argument = _argumentProvider.GetBooleanArgument(argumentName, promptCaption, promptMessage);
            }
            catch (ScanOperationCancelledException)
            {
                // if we get here then the specified argument is required and we don't have a value for it - abort the thread
                _thread.Abort();
            }
            return argument;
        }

        /// <summary>
        /// Adds supplemental arguments to the underlying <see cref = "IArgumentProvider" />.
        /// </summary>
        /// <param name = "arguments">A collection of supplemental arguments</param>
        public void AddSupplementalArguments(ReadOnlyCollection<string> arguments)
        {
            // Passed straight through without cancellation handling, so exceptions from the inner
            // provider reach the caller unchanged.
            _argumentProvider.AddSupplementalArguments(arguments);
        }

        /// <summary>
        /// Removes supplemental arguments from the underlying <see cref = "IArgumentProvider" />.
        /// </summary>
        /// <param name = "arguments">A collection of supplemental arguments</param>
        public void RemoveSupplementalArguments(ReadOnlyCollection<string> arguments)
        {
            _argumentProvider.RemoveSupplementalArguments(arguments);
        }

        private IArgumentProvider _argumentProvider;
        private Thread _thread;
    }
}
