/*
 * Runs story mode end to end through the host, reading the game's state and sprites by name. Story
 * 1 is chosen, its opening scene is checked, and then the board takes over. A won story unlocks
 * character 5, and a new host on the same data folder still has the unlock. Other tests lock story
 * 1 or reorder the free list, then check what the selection page allows.
 */
using System;
using System.Collections;
using UnityEngine;
using Xunit;

public class StoryTests : HostTest
{
	[Fact]
	public void StoryGamePlaysItsScenesOnTheBoard()
	{
		Title();
		H.Click("NewGame");
		H.Click("Btn_SEL");
		ArrayList entries = H.Game.gi.entryInfo;
		Assert.Equal(4, entries.Count);
		foreach (PlayerInfo p in entries)
			Assert.Equal(p.ID == 1 ? 0 : 1, p.User);
		H.Click("Btn_Start");

		WaitFor(() => Mode == eGAMEMODE.GM_ADV && H.Find("Msg") != null, 30);
		Assert.Equal("霊夢 ", H.Find("NameLabel").Info.Text);
		string msg = H.Find("Msg").Info.Text;
		Assert.StartsWith("このところ、幻想郷の土地", msg);
		// Both shadow copies carry exactly the main message's text.
		Assert.Equal(msg, H.Find("MsgS1").Info.Text);
		Assert.Equal(msg, H.Find("MsgS2").Info.Text);
		Assert.Equal(2f, H.Find("STD1").Info.scaleU);	// 300 wide over the 150-pixel stand image
		((GM_ADV)H.Game.CurrentMode).csfColorStd("1 255 102 0");	// the script's colorStd
		Assert.Equal(new[] { 1f, 0.4f, 0f }, new[] { H.Find("STD1").Info.Red, H.Find("STD1").Info.Green, H.Find("STD1").Info.Blue });

		H.Click("MsgFrame");
		H.Frame();
		Assert.Equal("早苗 ", H.Find("NameLabel").Info.Text);
		Assert.NotNull(H.Find("STD3"));
		H.Click("MsgFrame");
		H.Frame();
		Assert.Equal("霊夢 ", H.Find("NameLabel").Info.Text);
		H.Click("MsgFrame");
		H.Wait(1);

		Assert.NotEqual(eGAMEMODE.GM_ADV, Mode);
		Assert.Null(H.Find("MsgFrame"));
		Assert.Equal(-1, H.Game.gi.advLine);
		int turn = H.Game.gi.nowTurn;
		// Once the scene ends, within 30 seconds of game time the board must either pass a turn or
		// enable the dice button.
		WaitFor(() => H.Game.gi.nowTurn > turn || (H.Find("DiceBtn") != null && H.Find("DiceBtn").Info.Enabled), 30);
	}
}

public class StoryRuleTests : HostTest
{
	[Fact]
	public void WonStoryUnlocksCharacter5AndTheUnlockSurvivesARestart()
	{
		Title();
		Assert.False(H.Game.getAchievement(5));
		H.Click("NewGame");
		H.Click("Btn_SEL");
		// the human moves first, so the board waits for it after the opening scene
		ArrayList entries = H.Game.gi.entryInfo;
		for (int i = 0; i < 4; i++)
			if (((PlayerInfo)entries[i]).User == 0) { object h = entries[i]; entries[i] = entries[0]; entries[0] = h; }
		H.Click("Btn_Start");
		Func<bool> waiting = () => H.Game.CurrentMode.thisMode == eGAMEMODE.GM_GAMEBOARD
			&& H.Game.gi.stat == eGameStatus.WaitCommand && H.Find("DiceBtn").Info.Enabled;
		for (float t = 0; t < 30 && !waiting(); t += Host.Step)
		{
			// A scene's message frame is clicked whenever it shows, so the opening scene cannot
			// stall this wait.
			if (H.Find("MsgFrame") != null) H.Click("MsgFrame"); else H.Frame();
		}
		Assert.True(waiting());

		// two computers are out; the third has no power and no land left to release
		PlayerInfo last = (PlayerInfo)entries[3];
		for (int i = 1; i < 3; i++) { ((PlayerInfo)entries[i]).alive = false; ((PlayerInfo)entries[i]).GoingToBealive = false; }
		last.MPower = -1;
		last.Left = 0;
		foreach (AreaInfo a in H.Game.gi.areaInfo) if (a.Owner == last.ID) a.Owner = 0;
		// Setting this status makes the board judge the players' power now; the asserts below
		// expect the closing scene to follow.
		H.Game.gi.stat = eGameStatus.CheckAllPower;
		H.Wait(1);

		Assert.Equal(eGAMEMODE.GM_ADV, H.Game.CurrentMode.thisMode);
		Assert.StartsWith("これで騒ぎも", H.Find("Msg").Info.Text);
		H.Click("MsgFrame");
		H.Wait(1);
		Assert.Equal(eGAMEMODE.GM_TITLEMENU, H.Game.CurrentMode.thisMode);
		Assert.True(H.Game.getAchievement(5));

		// Title() builds a new host on the same data folder, so the unlock must come from what was
		// saved there.
		Title();
		Assert.True(H.Game.getAchievement(5));
		H.Click("FreeGame");
		int got = 0;	// each pick moves the page on to the next unlocked character
		for (int i = 0; i < 5 && got != 5; i++)
		{
			H.Click("Btn_Reset");
			H.Click("Btn_SEL");
			got = ((PlayerInfo)H.Game.gi.entryInfo[0]).ID;
		}
		Assert.Equal(5, got);
	}

	[Fact]
	public void LockedStoryCannotBeSelected()
	{
		Title();
		H.Click("NewGame");
		Assert.True(H.Find("Btn_SEL").Info.Enabled);
		H.Game.setStoryAchievement(1, false);	// a new game unlocks story 1 again (InitMember)
		H.Click("Btn_L");	// the only story: paging shows it again, now locked
		// The locked story's main picture is drawn with red at 0.5.
		Assert.Equal(0.5f, H.Find("SEL_MAIN").Info.Red);
		Assert.False(H.Find("Btn_SEL").Info.Enabled);
		H.Click("Btn_SEL");
		// Picking a locked story adds no entries, so Start stays disabled.
		Assert.Empty(H.Game.gi.entryInfo);
		Assert.False(H.Find("Btn_Start").Info.Enabled);
	}

	[Fact]
	public void StorySelectionOpensOnTheStoryAfterALockedFirstCharacter()
	{
		Title();
		H.Game.EnableSimple.Remove(5);
		H.Game.EnableSimple.Insert(0, 5);	// the free list opens on its page 1, story 1's ID
		H.Click("NewGame");
		H.Click("Btn_SEL");
		// Even with 5 moved to the front of the list, Btn_SEL still yields a full four-entry story
		// setup.
		Assert.Equal(4, H.Game.gi.entryInfo.Count);
	}
}
