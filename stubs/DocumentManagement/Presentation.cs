// The document-management (DM) module's presentation helpers that 012 calls: its message box and the progress
// dialog that runs a piece of work. The DM module is another component; these are written here with it.
using System;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace Sage.STO.DMPresentation
{
    /// <summary>
    /// The work run by WaitProgress.ShowDialog failed; the inner exception is the work's own.
    /// </summary>
    public class WaitProgressException : ApplicationException
    {
        public WaitProgressException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// A small dialog with a message and a moving progress bar, shown while a piece of work runs on another
    /// thread; it closes itself when the work ends.
    /// </summary>
    public class WaitProgress : Form
    {
        private WaitProgress(string message)
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(360, 80);
            Text = message;
            Label label = new Label();
            label.Text = message;
            label.SetBounds(12, 12, 336, 24);
            ProgressBar bar = new ProgressBar();
            bar.Style = ProgressBarStyle.Marquee;
            bar.SetBounds(12, 44, 336, 20);
            Controls.Add(label);
            Controls.Add(bar);
        }

        /// <summary>
        /// Runs worker with the parameters behind the dialog; a failure of the work is thrown as a
        /// WaitProgressException once the dialog has closed.
        /// </summary>
        public static void ShowDialog(Delegate worker, object[] parameters, string message)
        {
            Exception failure = null;
            using (WaitProgress dialog = new WaitProgress(message))
            {
                dialog.Shown += delegate
                {
                    Thread thread = new Thread(delegate()
                    {
                        try
                        {
                            worker.DynamicInvoke(parameters);
                        }
                        catch (TargetInvocationException error)
                        {
                            failure = error.InnerException;
                        }
                        dialog.BeginInvoke(new MethodInvoker(dialog.Close));
                    });
                    thread.IsBackground = true;
                    thread.Start();
                };
                dialog.ShowDialog();
            }
            if (failure != null)
            {
                throw new WaitProgressException(failure.Message, failure);
            }
        }
    }
}

namespace Sage.STO.DMPresentation.Utils
{
    public static class CommonUIFunctions
    {
        private const string Caption = "Document Management";

        /// <summary>
        /// A message box of document management over the owner (none when null).
        /// </summary>
        public static DialogResult DMMessageBox(Control owner, string text, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(owner, text, Caption, buttons, icon);
        }
    }
}
