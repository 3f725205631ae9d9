/*
 * Checks the pixel layout a CoolBar gives its items when built as a dock holding a slot holding a
 * bar. Each test reads the bounds of the items' controls and the bar's size once the dock has
 * finished its update.
 */
using System.Drawing;
using System.Windows.Forms;
using Dundas.Charting.WinControl.ToolBox;
using Xunit;

namespace Dundas.Olap.WinUIControls.Tests
{
	public class CoolBarLayoutTests
	{
		// The toolbar's strip: a dock holding a slot holding a bar, as OlapToolbar builds it.
		private static CoolBar NewToolbarStrip(bool gripper, params CoolBarItem[] items)
		{
			CoolBarDock dock = new CoolBarDock();
			CoolBarSlot slot = new CoolBarSlot();
			CoolBar bar = new CoolBar();
			dock.Slots.AddSlot(slot);
			slot.Bars.AddBar(bar);
			bar.ShowGripper = gripper;
			bar.BandVerticalMargins = gripper;
			bar.ImageList = new ImageList();
			bar.ImageList.Images.Add(new Bitmap(16, 16));
			dock.Width = 400;
			// Items are added inside a BeginUpdate/FinishUpdate pair, and every bound asserted
			// below is read after FinishUpdate has returned.
			dock.BeginUpdate();
			foreach (CoolBarItem item in items)
				bar.Buttons.Add(item);
			dock.FinishUpdate();
			return bar;
		}

		[Fact]
		public void ItemsStandLeftToRightCentredInABarAsTallAsTheTallest()
		{
			CoolBarButton button = new CoolBarButton("One", false, 0, true, CoolBarButtonStyle.Button);
			CoolBarSeparator separator = new CoolBarSeparator();
			CoolBarButton dropDown = new CoolBarButton("Two", false, 0, true, CoolBarButtonStyle.DropDown);
			CoolBar bar = NewToolbarStrip(false, button, separator, dropDown);

			// The plain button is 22 by 22 at the origin, so it sets the bar's height of 22.
			Assert.Equal(new Rectangle(0, 0, 22, 22), button.Control.Bounds);
			// The separator is 16 tall in a 22 tall bar, so it stands (22 - 16) / 2 = 3 down,
			// starting at x = 22 where the button ends.
			Assert.Equal(new Rectangle(22, 3, 5, 16), separator.Control.Bounds);
			Assert.Equal(new Rectangle(27, 0, 28, 22), dropDown.Control.Bounds);
			// The width 55 is the drop-down's left edge 27 (22 + 5) plus its width 28.
			Assert.Equal(new Size(55, 22), bar.Size);
			Assert.Equal(22, bar.Owner.Height);
		}

		[Fact]
		public void GripperAndMarginsMakeRoomBeforeAndAroundTheItems()
		{
			CoolBarSeparator separator = new CoolBarSeparator();
			CoolBar bar = NewToolbarStrip(true, separator);

			// With the gripper, items start at x = 7, and the margins put 2 above and 2 below a 16
			// tall item: 16 + 2 + 2 = 20 high and 7 + 5 = 12 wide.
			Assert.Equal(new Rectangle(7, 2, 5, 16), separator.Control.Bounds);
			Assert.Equal(new Size(12, 20), bar.Size);
		}
	}
}
