namespace DorviVio.Dashboard.MediaPlayer
{
	public partial class ProgressBar
	{
		/// <summary>
		/// The grey track across the bar, the green fill from its left end and the thumb, each a
		/// flat colour. A click on the track or the fill seeks.
		/// </summary>
		private void InitializeComponent()
		{
			this.pbGrey = new System.Windows.Forms.PictureBox();
			this.pbGreen = new System.Windows.Forms.PictureBox();
			this.pbButton = new System.Windows.Forms.PictureBox();
			this.SuspendLayout();
			// 
			// pbGrey
			// 
			this.pbGrey.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.pbGrey.BackColor = System.Drawing.Color.Gray;
			this.pbGrey.Location = new System.Drawing.Point(0, 3);
			this.pbGrey.Name = "pbGrey";
			this.pbGrey.Size = new System.Drawing.Size(112, 5);
			this.pbGrey.TabStop = false;
			this.pbGrey.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Generic_MouseUp);
			// 
			// pbGreen
			// 
			this.pbGreen.BackColor = System.Drawing.Color.LimeGreen;
			this.pbGreen.Location = new System.Drawing.Point(0, 3);
			this.pbGreen.Name = "pbGreen";
			this.pbGreen.Size = new System.Drawing.Size(0, 5);
			this.pbGreen.TabStop = false;
			this.pbGreen.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Generic_MouseUp);
			// 
			// pbButton
			// 
			this.pbButton.BackColor = System.Drawing.Color.WhiteSmoke;
			this.pbButton.Location = new System.Drawing.Point(0, 0);
			this.pbButton.Name = "pbButton";
			this.pbButton.Size = new System.Drawing.Size(7, 11);
			this.pbButton.TabStop = false;
			// 
			// ProgressBar
			// 
			this.Controls.Add(this.pbButton);
			this.Controls.Add(this.pbGreen);
			this.Controls.Add(this.pbGrey);
			this.Name = "ProgressBar";
			this.Size = new System.Drawing.Size(112, 11);
			this.SizeChanged += new System.EventHandler(this.ProgressBar_SizeChanged);
			this.ResumeLayout(false);
		}
	}
}
