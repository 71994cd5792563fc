using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using AxWMPLib;

namespace DorviVio.Dashboard.MediaPlayer
{
	/// <summary>
	/// Seek bar for the media player.
	/// </summary>
	public partial class ProgressBar : System.Windows.Forms.UserControl
	{
    private PictureBox pbGrey;
    private PictureBox pbGreen;
    private PictureBox pbButton;
    private AxWindowsMediaPlayer player;    
    private System.ComponentModel.Container components = null;
    private int m_Maximum = 1000;
    private int m_Value = 0;

    public ProgressBar()
    {
      // This call is required by the Windows.Forms Form Designer.
      InitializeComponent();
      
      // Allow a transparent background
      SetStyle(ControlStyles.SupportsTransparentBackColor, true);

      // Transparency
      this.BackColor = System.Drawing.Color.Transparent;
    }

    public ProgressBar(AxWindowsMediaPlayer wmp)
    {
      // This call is required by the Windows.Forms Form Designer.
      InitializeComponent();
      // The parameterless constructor leaves player null. Clicks then hit the catch and nothing
      // seeks.
      player = wmp;

      // Allow a transparent background
      SetStyle(ControlStyles.SupportsTransparentBackColor, true);

      // Transparency
      this.BackColor = System.Drawing.Color.Transparent;
    }

    public void ProgressBar_SizeChanged(Object sender, EventArgs e)
    {
    
    }

    public int Maximum
		{
      get { return m_Maximum; }
      set { m_Maximum = value; }
		}
        
    public int Value
		{
			get { return m_Value; }
			set 
			{
        // Stored without clamping. Only the drawing is clamped.
        m_Value = value;

				UpdateProgressBar();
			}
    }

    public void Generic_MouseUp(Object sender, MouseEventArgs e)
    {
      // With no current media, the exception is swallowed and nothing moves.
      try
      {
        int pos = Convert.ToInt32(player.Ctlcontrols.currentPosition / player.currentMedia.duration * 1000);
        // Maps the click to thousandths of the width; X is already relative to the bar (its track
        // starts at 0). For example, Width 200, X 100 gives 500.
        Value = Convert.ToInt32(Math.Floor((float)e.X / this.Width * 1000));
        // Value is read as thousandths of the duration, so 500 on a 200 s track seeks to 100 s.
        player.Ctlcontrols.currentPosition = player.currentMedia.duration * ( (float)Value / 1000) ;
      }
      catch (Exception) { }
    }

		private void UpdateProgressBar()
    {  
      // The thumb's left edge ranges from 0 to maxSize. For example, grey 200, button 10, Value
      // 500 of 1000 gives 95. Maximum must be non-zero.
      int maxSize = pbGrey.Width - pbButton.Width; 
      int newPos = System.Convert.ToInt32(maxSize * ((float)m_Value / (float)m_Maximum)); 
      if (newPos > maxSize)
        newPos = maxSize;
      if (newPos < 0 )
        newPos = 0;

      pbButton.Left = newPos; 
      // The green fill ends at the thumb's centre.
      pbGreen.Width = pbButton.Left + (pbButton.Width / 2);
		}

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if(disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }
  }
}
