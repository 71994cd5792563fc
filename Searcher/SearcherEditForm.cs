/*
 * Modal dialog that edits one Search entry's name and two URL parts in place. The caller sets
 * FormSearch, which copies the entry into the three text boxes, then shows the dialog. On closing
 * with OK the text is written back into that same object, so the caller sees the change through
 * its own reference. The preferences form keeps one instance and reuses it for both editing and
 * creating entries.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Belravan.Dashboard.Searcher
{
	public class SearcherEditForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Set only through FormSearch; OnClosed assumes it is not null.
		/// </summary>
		private Search editSearch;
		
		private System.Windows.Forms.Label labelName = new Label();
		private System.Windows.Forms.TextBox textBoxName = new TextBox();
		private System.Windows.Forms.Label labelUrlPart1 = new Label();
		private System.Windows.Forms.TextBox textBoxUrlPart1 = new TextBox();
		private System.Windows.Forms.Label labelUrlPart2 = new Label();
		private System.Windows.Forms.TextBox textBoxUrlPart2 = new TextBox();
		private System.Windows.Forms.Button buttonOK = new Button();
		private System.Windows.Forms.Button buttonCancel = new Button();

		public SearcherEditForm()
		{
			// labelName
			labelName.Location = new Point(8, 12);
			labelName.Size = new Size(56, 16);
			labelName.Name = "labelName";
			labelName.Text = "Name:";
			labelName.FlatStyle = FlatStyle.System;

			// textBoxName
			textBoxName.Location = new Point(68, 8);
			textBoxName.Size = new Size(224, 20);
			textBoxName.Name = "textBoxName";

			// labelUrlPart1
			labelUrlPart1.Location = new Point(8, 40);
			labelUrlPart1.Size = new Size(56, 16);
			labelUrlPart1.Name = "labelUrlPart1";
			labelUrlPart1.Text = "Url Part 1:";
			labelUrlPart1.FlatStyle = FlatStyle.System;

			// textBoxUrlPart1
			textBoxUrlPart1.Location = new Point(68, 36);
			textBoxUrlPart1.Size = new Size(224, 20);
			textBoxUrlPart1.Name = "textBoxUrlPart1";

			// labelUrlPart2
			labelUrlPart2.Location = new Point(8, 68);
			labelUrlPart2.Size = new Size(56, 16);
			labelUrlPart2.Name = "labelUrlPart2";
			labelUrlPart2.Text = "Url Part 2:";
			labelUrlPart2.FlatStyle = FlatStyle.System;

			// textBoxUrlPart2
			textBoxUrlPart2.Location = new Point(68, 64);
			textBoxUrlPart2.Size = new Size(224, 20);
			textBoxUrlPart2.Name = "textBoxUrlPart2";

			// buttonOK
			buttonOK.Location = new Point(128, 92);
			buttonOK.Size = new Size(80, 24);
			buttonOK.Name = "buttonOK";
			buttonOK.Text = "OK";
			// Clicking closes the modal dialog with this result, which OnClosed checks before
			// saving.
			buttonOK.DialogResult = DialogResult.OK;
			buttonOK.FlatStyle = FlatStyle.System;

			// buttonCancel
			buttonCancel.Location = new Point(212, 92);
			buttonCancel.Size = new Size(80, 24);
			buttonCancel.Name = "buttonCancel";
			buttonCancel.Text = "Cancel";
			buttonCancel.DialogResult = DialogResult.Cancel;
			buttonCancel.FlatStyle = FlatStyle.System;

			// SearcherEditForm
			this.AutoScaleBaseSize = new Size(5, 13);
			this.ClientSize = new Size(298, 121);
			this.Name = "SearcherEditForm";
			this.Text = "Edit Search";
			this.MinimizeBox = false;
			this.MaximizeBox = false;
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.TopMost = true;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			// Enter triggers OK and Esc triggers Cancel.
			this.AcceptButton = buttonOK;
			this.CancelButton = buttonCancel;

			this.Controls.Add(labelName);
			this.Controls.Add(textBoxName);
			this.Controls.Add(labelUrlPart1);
			this.Controls.Add(textBoxUrlPart1);
			this.Controls.Add(textBoxUrlPart2);
			this.Controls.Add(labelUrlPart2);
			this.Controls.Add(buttonOK);
			this.Controls.Add(buttonCancel);
		}

		
		internal Search FormSearch
		{
			// Must be set before ShowDialog, since it loads the text boxes immediately; the form
			// does not read the object again until OnClosed.
			set
			{
				editSearch = value;

				textBoxName.Text = editSearch.name;
				textBoxUrlPart1.Text = editSearch.urlpart1;
				textBoxUrlPart2.Text = editSearch.urlpart2;
			}
		}


		protected override void OnClosed(EventArgs e)
		{
			// Cancel, Esc or the close box leaves the entry untouched; only OK copies the edited
			// text back. A form shown with ShowDialog is hidden, not disposed, on close, so it can
			// be shown again.
			if (this.DialogResult == DialogResult.OK)
			{
				editSearch.name = textBoxName.Text;
				editSearch.urlpart1 = textBoxUrlPart1.Text;
				editSearch.urlpart2 = textBoxUrlPart2.Text;
			}

			base.OnClosed (e);
		}


	}
}
