using System;
using System.Collections;
using System.Windows.Forms;
using QuaviLor.Dashboard.Themer;
using QuaviLor.Dashboard.UI;

namespace QuaviLor.Dashboard
{
	/// <summary>
	/// Holds the unpinned components' container and scrolls it when it is taller than the space
	/// between the pinned ones.
	/// </summary>
	public class OuterComponentContainer : System.Windows.Forms.UserControl
	{
		private QuaviLor.Dashboard.ComponentContainer componentContainer1;
		private System.ComponentModel.Container components = null;

		public SplashScreen MainSplash { set { componentContainer1.MainSplash = value; } }

		public OuterComponentContainer()
		{
			InitializeComponent();
		}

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

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.componentContainer1 = new QuaviLor.Dashboard.ComponentContainer();
			this.SuspendLayout();
			// 
			// componentContainer1
			// 
			this.componentContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.componentContainer1.Location = new System.Drawing.Point(0, 0);
			this.componentContainer1.Name = "componentContainer1";
			this.componentContainer1.Size = new System.Drawing.Size(156, 0);
			this.componentContainer1.TabIndex = 0;
			this.componentContainer1.ComponentSetChanged += new QuaviLor.Dashboard.ComponentContainer.ComponentSetChangedHandler(this.CheckControlHeight);
			this.componentContainer1.ScrollWheel += new QuaviLor.Dashboard.ComponentContainer.ScrollWheelHandler(this.componentContainer1_ScrollWheel);
			// 
			// OuterComponentContainer
			// 
			this.Controls.Add(this.componentContainer1);
			this.Name = "OuterComponentContainer";
			this.Size = new System.Drawing.Size(156, 352);
			this.Resize += new System.EventHandler(this.OuterComponentContainer_Resize);
			this.ResumeLayout(false);

		}
		#endregion

		public ArrayList LoadApp()
		{
			return componentContainer1.LoadApp();
		}

		public AssemblyIgnoreLoad LoadSingleComponent(string DLLPath)
		{
			return componentContainer1.LoadSingleComponent(DLLPath);
		}

		public void AddComponent(object objComponent)
		{
			componentContainer1.AddComponent(objComponent, true);
		}

		public void RemoveSingleComponent(string DLL)
		{
			componentContainer1.RemoveSingleComponent(DLL);
		}

		public void PinComponent(object objComponent, string strLocation)
		{
			((MainForm)this.Parent).PinComponent(objComponent, strLocation);
		}

		/// <summary>
		/// Keeps the unpinned stack's top between 0 and the point where its bottom meets this
		/// control's bottom, so it scrolls only when it overflows.
		/// </summary>
		public void CheckControlHeight()
		{
			if (componentContainer1.Top < Height - componentContainer1.Height)
				componentContainer1.Top = Height - componentContainer1.Height;
			if (componentContainer1.Top > 0)
				componentContainer1.Top = 0;
		}

		private void componentContainer1_ScrollWheel(int nDelta)
		{
			// One wheel notch (120) scrolls 20 pixels.
			componentContainer1.Top += nDelta / 6;
			CheckControlHeight();
		}

		private void OuterComponentContainer_Resize(object sender, System.EventArgs e)
		{
			CheckControlHeight();
		}

		public void SuspendAllComponents()
		{
			componentContainer1.SuspendAllComponents();
		}

		public void ResumeAllComponents()
		{
			componentContainer1.ResumeAllComponents();
		}

		public void ClosingAllComponents()
		{
			componentContainer1.ClosingAllComponents();
		}

		public void ChangeTheme(string strTheme)
		{
			componentContainer1.ChangeTheme(strTheme);
			this.BackgroundImage = componentContainer1.CurrentTheme.V2MainBackground;
		}
	}
}
