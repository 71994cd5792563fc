/*
 * Measures and draws owner-drawn menu items through a subclass that exposes the protected
 * OnMeasureItem and OnDrawItem. The theory runs once with a context menu and once with a main
 * menu, both reached through ISNPMenuBase. Sizes and colours must come from the menu's Font,
 * SideColor and GradientEndColor and from its parent's BackColor.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using QuaviLor.Prospect.UI.Controls.Menus;
using Xunit;

namespace Dashboard.Tests.Lib
{
	/// <summary>
	/// The owner-drawn MELLANO items measured and drawn from what their menu (either kind) gives.
	/// </summary>
	public class MenuTests
	{
		class Item : MELLANOMenuItem
		{
			public Item(ISNPMenuBase parent, string Text, bool TopLevel) : base(parent, Text, TopLevel) { }

			public MeasureItemEventArgs Measure(Graphics g)
			{
				// Index 0 is passed because the item's sizes come from the menu, not from the
				// index.
				MeasureItemEventArgs e = new MeasureItemEventArgs(g, 0);
				OnMeasureItem(e);
				return e;
			}

			public Bitmap Draw(DrawItemState state)
			{
				// 100x20 matches the normal item height that Measure returns.
				Bitmap bmp = new Bitmap(100, 20);
				using (Graphics g = Graphics.FromImage(bmp))
					OnDrawItem(new DrawItemEventArgs(g, SystemFonts.MenuFont, new Rectangle(0, 0, 100, 20), 0, state));
				return bmp;
			}
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void ItemsMeasureAndDrawFromTheirMenu(bool bContext)
		{
			Control owner = new Control();
			owner.BackColor = Color.Yellow;
			ISNPMenuBase menu;
			if (bContext)
				menu = new MELLANOContextMenu(owner) { Font = new Font("Tahoma", 8), SideColor = Color.Blue, GradientEndColor = Color.Green };
			else
				menu = new MELLANOMainMenu(owner) { Font = new Font("Tahoma", 8), SideColor = Color.Blue, GradientEndColor = Color.Green };
			Assert.Same(owner, menu.Parent);

			Item item = new Item(menu, "Open", false);
			Item sep = new Item(menu, "-", false);
			Item top = new Item(menu, "File", true);
			using (Bitmap b = new Bitmap(1, 1))
			using (Graphics g = Graphics.FromImage(b))
			{
				MeasureItemEventArgs e = item.Measure(g);
				// A normal item is 20 high and 25 wider than its text. A separator ("-") is 3
				// high. A top-level item adds only 10 to its text width.
				Assert.Equal(20, e.ItemHeight);
				Assert.Equal(Convert.ToInt32(g.MeasureString("Open", menu.Font).Width + 25), e.ItemWidth);
				Assert.Equal(3, sep.Measure(g).ItemHeight);
				Assert.Equal(Convert.ToInt32(g.MeasureString("File", menu.Font).Width + 10), top.Measure(g).ItemWidth);
			}

			// Plain: the side stripe on white; selected: the menu's highlight bitmap
			Bitmap plain = item.Draw(DrawItemState.None);
			Assert.Equal(Color.Blue.ToArgb(), plain.GetPixel(5, 10).ToArgb());
			Assert.Equal(Color.White.ToArgb(), plain.GetPixel(95, 2).ToArgb());
			Color c = item.Draw(DrawItemState.Selected | DrawItemState.NoAccelerator).GetPixel(5, 10);
			Color h = menu.bmpActiveBackground.GetPixel(5, 10);
			// Only green and blue are compared, within 8, so small colour shifts between the
			// highlight bitmap and the drawn item still pass.
			Assert.True(Math.Abs(c.G - h.G) < 8 && Math.Abs(c.B - h.B) < 8, c + " " + h);
			Assert.Equal(Color.Blue.ToArgb(), sep.Draw(DrawItemState.None).GetPixel(5, 1).ToArgb());

			// Top level: the owner's colour, or the gradient end colour when selected
			Assert.Equal(Color.Yellow.ToArgb(), top.Draw(DrawItemState.None).GetPixel(3, 3).ToArgb());
			Assert.Equal(Color.Green.ToArgb(), top.Draw(DrawItemState.Selected | DrawItemState.NoAccelerator).GetPixel(3, 3).ToArgb());
			// Giving the menu a new parent changes the colour of the next draw, so the owner's
			// colour is read when drawing, not kept from before.
			menu.Parent = new Control() { BackColor = Color.Red };
			Assert.Equal(Color.Red.ToArgb(), top.Draw(DrawItemState.None).GetPixel(3, 3).ToArgb());
		}
	}
}
