/*
 * Shows a check result's additional information as HTML inside a dialog with an embedded browser.
 * The caller assigns Result and then shows the form. The Load handler reads that stored result,
 * has HtmlRenderer build a full page using an ImageManager, and loads the page into the browser.
 * The close button is both the accept and the cancel button, so Enter and Escape also close the
 * dialog.
 */
using System;
using System.Windows.Forms;
using Sage.Environment.Verification.ObjectModel;

namespace Sage.Environment.Verification.Internal
{
    /// <summary>
    /// Presents a UI that can be used to present additional information that is available from a result.
    /// </summary>
    internal sealed class AdditionalInformationForm : Form
    {
        /// <summary>
        /// Constructs an instance of this type.
        /// </summary>
        public AdditionalInformationForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sets the result that is to supply additional information to display in this UI.
        /// </summary>
        public ISystemCheckResult Result
        {
            // The value is only stored here and is read in the Load handler, so it must be
            // assigned before the form is shown.
            set { _systemCheckResult = value; }
        }

        private void _closeButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void AdditionalInformationForm_Load(object sender, EventArgs e)
        {
            ImageManager imageManager = new ImageManager();
            HtmlRenderer htmlRenderer = new HtmlRenderer(imageManager, this);
            // Passing true asks the renderer for a page that includes its HTML head, because
            // DocumentText replaces the browser's whole document.
            _webBrowser.DocumentText = htmlRenderer.AdditionalInformationPage(_systemCheckResult, /* includeHtmlHead = */ true);
        }

        /// <summary>
        /// "Frees" and releases the resources associated with "this" object instance.
        /// &lt;p&gt;Called by all Dispose logic.&lt;/p&gt;
        /// </summary>
        /// <param name="disposing"> Whether to dispose of both managed and unmanaged (true) or only unmanaged (false) resources. </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AdditionalInformationForm));
            this._closeButton = new System.Windows.Forms.Button();
            this._webBrowser = new System.Windows.Forms.WebBrowser();
            this._webBrowserPanel = new System.Windows.Forms.Panel();
            this._webBrowserPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _closeButton
            // 
            resources.ApplyResources(this._closeButton, "_closeButton");
            this._closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._closeButton.Name = "_closeButton";
            this._closeButton.UseVisualStyleBackColor = true;
            this._closeButton.Click += new System.EventHandler(this._closeButton_Click);
            // 
            // _webBrowser
            // 
            this._webBrowser.AllowWebBrowserDrop = false;
            resources.ApplyResources(this._webBrowser, "_webBrowser");
            this._webBrowser.IsWebBrowserContextMenuEnabled = false;
            this._webBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this._webBrowser.Name = "_webBrowser";
            this._webBrowser.WebBrowserShortcutsEnabled = false;
            // 
            // _webBrowserPanel
            // 
            resources.ApplyResources(this._webBrowserPanel, "_webBrowserPanel");
            this._webBrowserPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._webBrowserPanel.Controls.Add(this._webBrowser);
            this._webBrowserPanel.Name = "_webBrowserPanel";
            // 
            // AdditionalInformationForm
            // 
            this.AcceptButton = this._closeButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._closeButton;
            this.Controls.Add(this._webBrowserPanel);
            this.Controls.Add(this._closeButton);
            this.MinimizeBox = false;
            this.Name = "AdditionalInformationForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.AdditionalInformationForm_Load);
            this._webBrowserPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private ISystemCheckResult _systemCheckResult;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button _closeButton;
        private System.Windows.Forms.WebBrowser _webBrowser;
        private System.Windows.Forms.Panel _webBrowserPanel;
    }
}
