/*
 * Displays one message for reading. The caller pushes each part through write-only properties: the
 * From, To, Cc and Subject labels, the body lines and the recipient tooltips. The Close button is
 * the CancelButton, so Escape also closes the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace QuaviLor.Dashboard.EmailChecker
{
	/// <summary>
	/// Shows one received message. The To and Cc lines hold the header as sent; hovering them
	/// lists the recipients one per line.
	/// </summary>
	public class ViewMailForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label labelFromCaption;
		private System.Windows.Forms.Label labelToCaption;
		private System.Windows.Forms.Label labelCcCaption;
		private System.Windows.Forms.Label labelSubjectCaption;
		private System.Windows.Forms.Label labelFrom;
		private System.Windows.Forms.Label labelTo;
		private System.Windows.Forms.Label labelCc;
		private System.Windows.Forms.Label labelSubject;
		private System.Windows.Forms.TextBox textBoxBody;
		private System.Windows.Forms.Button buttonClose;
		private System.Windows.Forms.ToolTip toolTipLists;
		private System.ComponentModel.IContainer components;

		public string Subject
		{
			// The subject also becomes the window caption.
			set { labelSubject.Text = value; this.Text = value; }
		}
		public string From
		{
			set { labelFrom.Text = value; }
		}
		public string To
		{
			set { labelTo.Text = value; }
		}
		public string Cc
		{
			set { labelCc.Text = value; }
		}
		public string[] Body
		{
			// Each array element becomes one line of the read-only, unwrapped body box.
			set { textBoxBody.Lines = value; }
		}
		public string[] ToList
		{
			// The recipients are joined one per line, so {"a", "b"} shows as two lines when
			// hovering over the To line.
			set { toolTipLists.SetToolTip(labelTo, String.Join(Environment.NewLine, value)); }
		}
		public string[] CcList
		{
			set { toolTipLists.SetToolTip(labelCc, String.Join(Environment.NewLine, value)); }
		}

		public ViewMailForm()
		{
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			// components owns the ToolTip, so disposing it here releases the tooltip with the
			// form.
			if (disposing && components != null) components.Dispose();
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.labelFromCaption = new System.Windows.Forms.Label();
			this.labelToCaption = new System.Windows.Forms.Label();
			this.labelCcCaption = new System.Windows.Forms.Label();
			this.labelSubjectCaption = new System.Windows.Forms.Label();
			this.labelFrom = new System.Windows.Forms.Label();
			this.labelTo = new System.Windows.Forms.Label();
			this.labelCc = new System.Windows.Forms.Label();
			this.labelSubject = new System.Windows.Forms.Label();
			this.textBoxBody = new System.Windows.Forms.TextBox();
			this.buttonClose = new System.Windows.Forms.Button();
			this.toolTipLists = new System.Windows.Forms.ToolTip(this.components);
			this.SuspendLayout();
			// 
			// labelFromCaption
			// 
			this.labelFromCaption.Location = new System.Drawing.Point(8, 8);
			this.labelFromCaption.Name = "labelFromCaption";
			this.labelFromCaption.Size = new System.Drawing.Size(56, 16);
			this.labelFromCaption.Text = "From:";
			// 
			// labelToCaption
			// 
			this.labelToCaption.Location = new System.Drawing.Point(8, 26);
			this.labelToCaption.Name = "labelToCaption";
			this.labelToCaption.Size = new System.Drawing.Size(56, 16);
			this.labelToCaption.Text = "To:";
			// 
			// labelCcCaption
			// 
			this.labelCcCaption.Location = new System.Drawing.Point(8, 44);
			this.labelCcCaption.Name = "labelCcCaption";
			this.labelCcCaption.Size = new System.Drawing.Size(56, 16);
			this.labelCcCaption.Text = "Cc:";
			// 
			// labelSubjectCaption
			// 
			this.labelSubjectCaption.Location = new System.Drawing.Point(8, 62);
			this.labelSubjectCaption.Name = "labelSubjectCaption";
			this.labelSubjectCaption.Size = new System.Drawing.Size(56, 16);
			this.labelSubjectCaption.Text = "Subject:";
			// 
			// labelFrom
			// 
			this.labelFrom.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.labelFrom.Location = new System.Drawing.Point(64, 8);
			this.labelFrom.Name = "labelFrom";
			this.labelFrom.Size = new System.Drawing.Size(368, 16);
			this.labelFrom.UseMnemonic = false;
			// 
			// labelTo
			// 
			this.labelTo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.labelTo.Location = new System.Drawing.Point(64, 26);
			this.labelTo.Name = "labelTo";
			this.labelTo.Size = new System.Drawing.Size(368, 16);
			this.labelTo.UseMnemonic = false;
			// 
			// labelCc
			// 
			this.labelCc.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.labelCc.Location = new System.Drawing.Point(64, 44);
			this.labelCc.Name = "labelCc";
			this.labelCc.Size = new System.Drawing.Size(368, 16);
			this.labelCc.UseMnemonic = false;
			// 
			// labelSubject
			// 
			this.labelSubject.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.labelSubject.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
			this.labelSubject.Location = new System.Drawing.Point(64, 62);
			this.labelSubject.Name = "labelSubject";
			this.labelSubject.Size = new System.Drawing.Size(368, 16);
			this.labelSubject.UseMnemonic = false;
			// 
			// textBoxBody
			// 
			this.textBoxBody.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.textBoxBody.Location = new System.Drawing.Point(8, 86);
			this.textBoxBody.Multiline = true;
			this.textBoxBody.Name = "textBoxBody";
			this.textBoxBody.ReadOnly = true;
			this.textBoxBody.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.textBoxBody.Size = new System.Drawing.Size(424, 218);
			this.textBoxBody.WordWrap = false;
			// 
			// buttonClose
			// 
			this.buttonClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonClose.Location = new System.Drawing.Point(357, 312);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Size = new System.Drawing.Size(75, 23);
			this.buttonClose.Text = "Close";
			// 
			// ViewMailForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonClose;
			this.ClientSize = new System.Drawing.Size(440, 344);
			this.Controls.Add(this.labelFromCaption);
			this.Controls.Add(this.labelToCaption);
			this.Controls.Add(this.labelCcCaption);
			this.Controls.Add(this.labelSubjectCaption);
			this.Controls.Add(this.labelFrom);
			this.Controls.Add(this.labelTo);
			this.Controls.Add(this.labelCc);
			this.Controls.Add(this.labelSubject);
			this.Controls.Add(this.textBoxBody);
			this.Controls.Add(this.buttonClose);
			this.Name = "ViewMailForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
