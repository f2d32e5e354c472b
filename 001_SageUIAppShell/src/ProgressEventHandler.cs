using System.Windows.Forms;

namespace Sage.UI.AppShell
{
    /// <summary>
    /// This delegeate handles progress related events firing into the value status bar.
    /// </summary>
    public delegate void ProgressEventHandler(object sender, ProgressBarEventArgs arguments);
}
