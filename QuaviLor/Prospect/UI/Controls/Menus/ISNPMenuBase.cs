using System.Drawing;
using System.Windows.Forms;

namespace QuaviLor.Prospect.UI.Controls.Menus
{
	/// <summary>
	/// What an owner-drawn MELLANOMenuItem reads from the menu it belongs to.
	/// </summary>
	public interface ISNPMenuBase
	{
		Control Parent { get; set; }
		Font Font { get; }
		Color SideColor { get; }
		Color GradientEndColor { get; }
		Bitmap bmpActiveBackground { get; }
	}
}
