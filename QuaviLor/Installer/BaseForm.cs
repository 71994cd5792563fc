/*
 * Base installer window whose paint handler draws the shared chrome: a white header band, an
 * etched divider under it, and an embossed footer caption with its own etched rule. Result is a
 * public field holding the window's WindowResult.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace QuaviLor.Installer
{
	/// <summary>
	/// Summary description for BaseForm.
	/// </summary>
	public partial class BaseForm : System.Windows.Forms.Form
	{
        protected System.Windows.Forms.Label label1;
        protected System.Windows.Forms.Label label2;
        private System.Windows.Forms.PictureBox pictureBox1;
        protected System.Windows.Forms.Button button1;
        public WindowResult Result;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public BaseForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        private void BaseForm_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            Pen pHighlight = new Pen(Color.Silver, 1);
            Pen pShadow = new Pen(Color.White, 1);

            SolidBrush sWhite = new SolidBrush(Color.White);
            SolidBrush sSilver = new SolidBrush(Color.Silver);
            Font fnt = new Font("Microsoft Sans Serif", 8.25F);


            // Silver at y=63 over white at y=64 gives an etched line. The white fill covers rows 0
            // to 62 only, so it does not paint over the line.
            e.Graphics.DrawLine(pHighlight,new PointF(0,63),new PointF(this.Width,63));
            e.Graphics.DrawLine(pShadow,new PointF(0,64),new PointF(this.Width,64));

            e.Graphics.FillRectangle(sWhite,0,0,this.Width,63);

            // Drawing the text in white one pixel below the silver copy gives it an embossed look.
            e.Graphics.DrawString("MELLANO Software Install",fnt,sWhite,new PointF(8,304));
            e.Graphics.DrawString("MELLANO Software Install",fnt,sSilver,new PointF(8,303));

            // The footer rule runs from x=115 to 20 pixels short of the form width, using the same
            // silver-over-white pixel pair as the header line.
            e.Graphics.DrawLine(pHighlight,new PointF(115,310),new PointF(this.Width-20,310));
            e.Graphics.DrawLine(pShadow,new PointF(115,311),new PointF(this.Width-20,311));

            // The pens, brushes and font are created on every paint, so they are released here
            // each time.
            pHighlight.Dispose();
            pShadow.Dispose();
            sWhite.Dispose();
            sSilver.Dispose();
            fnt.Dispose();
        }
	}
}
