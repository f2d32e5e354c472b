// Stand-in for the document-management (DM) module's business layer and security manager behind 012: the
// document manager of a data folder and user, the security cache and the security-migration wizard. The DM
// servers are not here, so there is no vault to connect to and no document security to migrate.
using System;
using System.Drawing;
using System.Windows.Forms;
using Sage.STO.DMCommon;

namespace Sage.STO.DMBusiness
{
    public class DocumentManager : IDisposable
    {
        private delegate void ConnectionCacheWorker(string dataFolder, string userId);

        /// <summary>
        /// Raised by Make with the work of updating the connection cache; a handler runs it (for example behind
        /// a progress display). With no handler Make runs it itself.
        /// </summary>
        public static event EventHandler<WorkerHandlerEventArgs> ConnectionCacheUpdate;

        public static DocumentManager Make(string dataFolder, string userId, string password)
        {
            ConnectionCacheWorker worker = UpdateConnectionCache;
            EventHandler<WorkerHandlerEventArgs> handler = ConnectionCacheUpdate;
            if (handler != null)
            {
                handler(null, new WorkerEventArgs(worker, new object[] { dataFolder, userId }));
            }
            else
            {
                worker(dataFolder, userId);
            }
            return new DocumentManager();
        }

        /// <summary>
        /// No DM server is here to connect to, so there is no connection to cache.
        /// </summary>
        private static void UpdateConnectionCache(string dataFolder, string userId)
        {
        }

        public void Dispose()
        {
        }
    }
}

namespace Sage.STO.DMSecurityManager
{
    using Sage.STO.DMBusiness;

    /// <summary>
    /// The user's DM rights are not cached by the stand-in, so Flush has nothing to drop.
    /// </summary>
    public static class SageSecurityCache
    {
        public static void Flush()
        {
        }
    }

    /// <summary>
    /// The security-migration wizard: a welcome page, then a page that migrates the security of the document
    /// manager's vault on Finish (there is none to migrate here). Cancel or Finish closes it; between the
    /// two pages it refuses to be closed from outside.
    /// </summary>
    public class DmSecurityMigrationWizard : Form
    {
        private readonly Label _page = new Label();
        private readonly Button _back = new Button();
        private readonly Button _next = new Button();
        private readonly string[] _pages;
        private int _pageIndex;

        public DmSecurityMigrationWizard(DocumentManager documentManager)
        {
            _pages = new string[]
            {
                "This wizard moves the document security of the document vault to the Sage security settings.",
                "The document security will be migrated when you click Finish."
            };
            Text = "Security Migration Wizard";
            ClientSize = new Size(480, 260);
            Label title = new Label();
            title.Text = Text;
            title.Font = new Font(Font.FontFamily, 12f, FontStyle.Bold);
            title.Dock = DockStyle.Top;
            title.Height = 40;
            _page.Dock = DockStyle.Fill;
            _page.Padding = new Padding(8);
            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.FlowDirection = FlowDirection.RightToLeft;
            buttons.Dock = DockStyle.Bottom;
            buttons.Height = 36;
            Button cancel = new Button();
            cancel.Text = "Cancel";
            cancel.Click += delegate { Close(); };
            _next.Click += delegate { Next(); };
            _back.Text = "< Back";
            _back.Click += delegate { _pageIndex = 0; ShowPage(); };
            buttons.Controls.AddRange(new Control[] { cancel, _next, _back });
            Controls.Add(_page);
            Controls.Add(buttons);
            Controls.Add(title);
            ShowPage();
        }

        public bool CanClose()
        {
            return _pageIndex == 0;
        }

        public bool CanHide()
        {
            return true;
        }

        /// <summary>
        /// The Next button: the next page, or Finish on the last one.
        /// </summary>
        public void Next()
        {
            if (_pageIndex == _pages.Length - 1)
            {
                Close();
                return;
            }
            _pageIndex++;
            ShowPage();
        }

        private void ShowPage()
        {
            _page.Text = _pages[_pageIndex];
            _back.Enabled = _pageIndex > 0;
            _next.Text = _pageIndex == _pages.Length - 1 ? "Finish" : "Next >";
        }
    }
}
