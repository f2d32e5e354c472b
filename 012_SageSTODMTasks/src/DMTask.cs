/*
 * Runs a document-management task one at a time across all instances, asking the DM service to
 * start it before its window first opens. When the window is not yet among the shell's content
 * windows, a TaskStart message carrying the task id is sent. An error in the reply is shown and
 * stops execution; otherwise the task is registered in the active task registry and the base task
 * runs. FormContentWindow later unregisters it and sends the matching TaskExit message.
 */
using System;
using System.Diagnostics;
using Sage.UI.AppShell;
using System.Windows.Forms;
using Sage.Messaging;
using Sage.Xml;

namespace Sage.STO.DMTasks
{
    public class DMTask : DMBaseTask
    {
        /// <summary>
        /// Static, so it guards every DMTask instance. A call that arrives while another is running
        /// returns at once, including one pumped by a message box or by DoEvents.
        /// </summary>
        private static bool _dmTaskExecuting;

        public DMTask()
            : base()
        {
        }

        protected override void ExecuteTask(ITaskReference outerTask) {

            if (!_dmTaskExecuting) {
                _dmTaskExecuting = true;

                try {
                    bool task_success = true;

                    // A window that is already open skips the start handshake and goes straight to
                    // base execution.
                    if (false == _appshell.ContentWindows.Contains(_contentWindow.ID)) {
                        IMessageTypeDescriptor startTaskDescriptor = new MessageTypeDescriptor("DocumentManagement.TaskStart");
                        startTaskDescriptor.ExtendedXml = "<Task Id='" + _ID + "'/>";
                        string responseXml = _appshell.LocalMessageBoard.SendMessage(startTaskDescriptor.Xml, null);

                        MessageResponseCollection taskStartResponse = new MessageResponseCollection(responseXml);
                        if (0 < taskStartResponse.ErrorCount) {
                            // Only the first error is shown. A message containing that TCP error
                            // text gets the restart prompt; any other message is unescaped and
                            // shown as is.
                            if (taskStartResponse.Errors[0].Message.Contains("TCP error code 10061:")) {
                                MessageBox.Show(Resources.DMTasks.msgRestartIIS, Resources.DMTasks.msgAppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                            else {
                                Sage.STO.DMPresentation.Utils.CommonUIFunctions.DMMessageBox((Control)_appshell, XmlStringEscape.UnEscape(taskStartResponse.Errors[0].Message), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }

                            task_success = false;
                        }

                        if (task_success) {
                            // Register the task in the active task registry
                            lock (ActiveTaskRegistry) {
                                ActiveTaskRegistry.Register(this, ProcessId);
                            }
                        }
                    }

                    if (task_success) {
                        base.ExecuteTask(outerTask);
                    }

                    Application.DoEvents();
                }
                finally {
                    // Resetting the flag in finally means a throwing start or execution does not
                    // block later runs.
                    _dmTaskExecuting = false;
                }
            }
        }
    }
}
