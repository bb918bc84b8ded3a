/*
 * Tests the config screen: the sound sliders are saved, shown again after a restart and kept on
 * their track. The code entry opened from the screen in debug mode and the tutorial pages are
 * tested too. ConfigBase opens the code entry the same way for each test that needs it.
 */
using System.IO;
using Xunit;

public abstract class ConfigBase : HostTest
{
	/// <summary>Title, Config in debug mode, Chirno held: the code entry.</summary>
	protected void OpenEntry()
	{
		DebugMode();
		Title();
		H.Click("Config");
		H.Click("Chirno", 1.2f);
		Assert.Equal(eGAMEMODE.GM_REDIST, Mode);
	}
}

public class ConfigTests : ConfigBase
{
	[Fact]
	public void DraggedSliderIsSavedAndShownAfterRestart()
	{
		Title();
		H.Click("Config");
		int before = H.Game.sysInfo.BGM_Volume;
		// Volume runs from 0 to 10, and dragging the knob 80 pixels right must raise it.
		H.Drag("Slider_BGM", 80, 0);
		int after = H.Game.sysInfo.BGM_Volume;
		Assert.True(after > before);
		H.Click("Btn_OK");
		Assert.Equal(eGAMEMODE.GM_TITLEMENU, Mode);

		Title();
		Assert.Equal(after, H.Game.sysInfo.BGM_Volume);
		H.Click("Config");
		Sprite bg = H.Find("SliderBG_BGM"), knob = H.Find("Slider_BGM");
		// The knob's left edge is placed by the volume across the free width of the track. A track
		// at 100 that is 220 wide, a knob 20 wide and volume 5 give 100 + 200 * 5 / 10 = 200.
		Assert.Equal(bg.Info.X + (bg.Info.Width - knob.Info.Width) * after / 10, knob.Info.X);
		H.Key("Escape");
		Assert.Equal(eGAMEMODE.GM_TITLEMENU, Mode);
	}

	[Fact]
	public void CodeIsRefusedAndEntryCloses()
	{
		OpenEntry();
		H.Click("DLG_SERIAL");
		// There is no network here and the licence request always fails, so any typed code is
		// refused.
		H.Type("ABCD-1234");
		H.Click("Btn_ICEOK");
		H.Wait(0.5f);
		Assert.Equal(eGAMEMODE.GM_OKDLG, Mode);
		Assert.Equal("コードが違うようです……", H.Find("DLG_TEXT").Info.Text);
		H.Click("Btn_OK");
		Assert.Equal(eGAMEMODE.GM_CONFIG, Mode);
		Assert.Null(H.Find("Btn_ICEOK"));
	}

	[Fact]
	public void TutorialPagesForwardAndBackToTitle()
	{
		Title();
		H.Click("Tutorial");
		GM_TUTORIAL t = (GM_TUTORIAL)H.Game.CurrentMode;
		Assert.Null(H.Find("Btn_Back"));
		// Page 9 is the last: nine Next clicks reach it, and there the Next button is gone.
		for (int i = 0; i < 9; i++) H.Click("Btn_Next");
		Assert.Equal(9, t.NowPage);
		Assert.Null(H.Find("Btn_Next"));
		H.Click("Btn_Back");
		Assert.Equal(8, t.NowPage);
		Assert.NotNull(H.Find("Btn_Next"));
		H.Click("Btn_Title");
		Assert.Equal(eGAMEMODE.GM_TITLEMENU, Mode);
	}

	/// <summary>The rules the jobs rest on.</summary>
	public class Rules : ConfigBase
	{
		[Fact]
		public void EmptyCodeClosesWithoutPosting()
		{
			OpenEntry();
			// With nothing typed, the entry closes straight back to config, with no refusal
			// dialog.
			H.Click("Btn_ICEOK");
			H.Wait(0.5f);
			Assert.Equal(eGAMEMODE.GM_CONFIG, Mode);
			Assert.Null(H.Find("Btn_ICEOK"));
		}

		[Fact]
		public void KnobDraggedPastItsTrackStaysOnIt()
		{
			Title();
			H.Click("Config");
			Sprite bg = H.Find("SliderBG_SE"), knob = H.Find("Slider_SE");
			// Drags far past either end are clamped: the knob stops at the track's ends and the
			// volume at 10 or 0.
			H.Drag("Slider_SE", 2000, 0);
			Assert.Equal(bg.Info.X + bg.Info.Width - knob.Info.Width, knob.Info.X);
			Assert.Equal(10, H.Game.sysInfo.SE_Volume);
			H.Drag("Slider_SE", -2000, 0);
			Assert.Equal(bg.Info.X, knob.Info.X);
			Assert.Equal(0, H.Game.sysInfo.SE_Volume);
		}
	}
}
