/*
 * Shows a fixed dialog with the given caption, message and control label, growing the form when
 * the message wraps past its label's height. OK stays disabled until the text box holds text, and
 * UserInput then returns that text.
 */
using System;
using System.Windows.Forms;

namespace Sage.Environment.Verification.Internal
{
	partial class TextResponseForm : Form
	{
		public TextResponseForm(string promptCaption, string promptMessage, string controlLabel)
		{
			this.InitializeComponent();

			this.Text = promptCaption;
			this._messageLabel.Text = promptMessage;
			using (System.Drawing.Graphics graphics = _messageLabel.CreateGraphics())
			{
				System.Drawing.SizeF size = 
					graphics.MeasureString(_messageLabel.Text, _messageLabel.Font,
						_messageLabel.Width);
				// For example, a message measuring 60 pixels in a 40-pixel label adds 20 pixels to
				// the form.
				if (size.Height > _messageLabel.Height)
				{
					this.Height += Convert.ToInt32(size.Height) - _messageLabel.Height;
				}
			}
			_controlLabel.Text = controlLabel;
			// Only _textBox_TextChanged re-enables OK, once the text is non-empty.
			_okButton.Enabled = false;
		}

		public string UserInput
		{
			get
			{
				return this._textBox.Text;
			}
		}

		private void _textBox_TextChanged(object sender, EventArgs e)
		{
			_okButton.Enabled = String.IsNullOrEmpty(this._textBox.Text) == false;
		}
	}
}
