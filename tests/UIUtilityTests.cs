/*
 * Checks the layout size that UIUtility derives from the screen's width and height.
 */
using UnityEngine;
using Xunit;

public class UIUtilityTests
{
	[Fact]
	public void LayoutSizeFollowsTheScreenShape()
	{
		try {
			Screen.width = 1536; Screen.height = 2048;
			// On a 3:4 screen the layout is 1280 wide and 1920 high. On a 9:16 screen the width
			// stays 1280 and the height grows to 2272.
			Assert.Equal(1920, UIUtility.GetScreenHeight());
			Assert.Equal(1280, UIUtility.GetScreenWidth());
			Screen.width = 1080; Screen.height = 1920;
			Assert.Equal(2272, UIUtility.GetScreenHeight());
			Assert.Equal(1280, UIUtility.GetScreenWidth());
		} finally {
			// Leaves the screen at 1080 by 1920 even when an assertion fails, so later tests do
			// not inherit the 3:4 shape.
			Screen.width = 1080; Screen.height = 1920;
		}
	}
}
