/*
 * Checks startup and the title screen, plus GameMode dialogs and timers. Each call to Title builds
 * a new Host on the same data folder, so a second call sees what the first run saved. Another test
 * copies the resources without Movie and points Application at the copy for the run.
 */
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class StartTests : HostTest
{
	[Fact]
	public void StartReachesTitleAndKeepsSavedSettings()
	{
		Title();
		// Show returns a text dump of the screen, where each control appears as its name followed
		// by its sprite type.
		string screen = H.Show();
		foreach (string b in new[] { "NewGame", "LoadGame", "FreeGame", "Config", "Tutorial", "Exit" })
			Assert.Contains(b + " ST_BUTTON", screen);
		Assert.Contains("\"Ver 1.11\"", screen);
		// The first run fills Chara with 10 files and creates TohoSave.
		Assert.Equal(10, Directory.GetFiles(Path.Combine(Dir, "Chara")).Length);
		Assert.True(Directory.Exists(Path.Combine(Dir, "TohoSave")));

		H.Game.sysInfo.BGM_Volume = 7;
		H.Game.SysSaveData();
		// A new Host on the same Dir must read back the volume saved just before.
		Title();
		Assert.Equal(7, H.Game.sysInfo.BGM_Volume);
		Assert.Equal(0.5f, H.Game.waitTime);	// the first run's default wait time, saved
	}

	[Fact]
	public void StartWithoutMoviesReachesTitle()
	{
		// the game's resources without Movie/, as in a build that has no movies
		string assets = Path.Combine(Dir, "game", "Assets");
		foreach (string f in Directory.GetFiles(Path.Combine(Application.dataPath, "Resources"), "*", SearchOption.AllDirectories))
		{
			string rel = Path.GetRelativePath(Application.dataPath, f);
			// Skips every file under Resources/Movie.
			if (rel.StartsWith(Path.Combine("Resources", "Movie"))) continue;
			Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(assets, rel)));
			File.Copy(f, Path.Combine(assets, rel));
		}
		// Points the non-public static field data at the copy; the finally restores it so later
		// tests use the real resources.
		FieldInfo data = typeof(Application).GetField("data", BindingFlags.NonPublic | BindingFlags.Static);
		object was = data.GetValue(null);
		data.SetValue(null, assets);
		try { Title(); }
		finally { data.SetValue(null, was); }
	}

	[Fact]
	public void ExitAsksThenQuits()
	{
		Title();
		H.Click("Exit");
		Assert.Equal(eGAMEMODE.GM_OKDLG, H.Game.CurrentMode.thisMode);
		Assert.Equal("ゲームを終了します。", H.Find("DLG_TEXT").Info.Text);
		Assert.False(H.Quit);
		H.Click("Btn_OK");
		Assert.True(H.Quit);
	}
}

public class GameModeTests : HostTest
{
	[Fact]
	public void DialogReturnsItsValueAndReenablesParent()
	{
		Title();
		GameMode title = H.Game.CurrentMode;
		// Passing true disables the parent's sprites while the dialog is up; answering no returns
		// Value 1 from GM_YSENODLG and enables them again.
		title.OverlapMode(eGAMEMODE.GM_YSENODLG, true);
		Assert.False(title.getSpr("FreeGame").Info.Enabled);
		H.Click("Btn_NO");
		Assert.Equal(eGAMEMODE.GM_TITLEMENU, H.Game.CurrentMode.thisMode);
		Assert.Equal(eGAMEMODE.GM_YSENODLG, H.Game.returnValue.From);
		Assert.Equal(1, H.Game.returnValue.Value);
		Assert.True(title.getSpr("FreeGame").Info.Enabled);
		Assert.Null(H.Find("Btn_NO"));
	}

	[Fact]
	public void TimedTriggerFiresOnceWhenDue()
	{
		Title();
		int fired = 0;
		// Due after 1 s: none by 0.5 s, and exactly one by 2.5 s, so it does not fire again.
		H.Game.CurrentMode.addTrigList(1f, o => fired++);
		H.Wait(0.5f);
		Assert.Equal(0, fired);
		H.Wait(1f);
		H.Wait(1f);
		Assert.Equal(1, fired);
	}
}
