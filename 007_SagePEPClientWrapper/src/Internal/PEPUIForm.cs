using System;
using System.Windows.Forms;
using System.Xml;

namespace Sage.PEP.ClientWrapper.Internal
{
    /// <summary>
    /// Shows what the product experience program collects for a product and lets the user opt out
    /// of the program or back into it.
    /// </summary>
    internal partial class PEPUIForm : Form
    {
        private readonly PEPEngine engine = new PEPEngine();

        public PEPUIForm(string product)
        {
            InitializeComponent();
            Text = string.Format(Text, product);
            introLabel.Text = string.Format(introLabel.Text, product);

            engine.GetPEPSettings();
            foreach (XmlNode node in engine.GetPEPData(product).DocumentElement.ChildNodes)
            {
                dataListView.Items.Add(new ListViewItem(new string[] { node.Name, node.InnerText }));
            }
            optOutCheckBox.Checked = engine.GetCustomerOptOut();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            engine.SetCustomerOptOut(optOutCheckBox.Checked);
            Close();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
