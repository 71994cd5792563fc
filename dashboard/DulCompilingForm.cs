using System;

namespace QuaviLor.Dashboard
{
	/// <summary>
	/// Shown while a .dul component is compiled.
	/// </summary>
	public class DulCompilingForm : QuaviLor.Dashboard.UI.PleaseWaitForm
	{
		public string ComponentName
		{
			set { label1.Text = "Compiling " + value + ", please wait..."; }
		}
	}
}
