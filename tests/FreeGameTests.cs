/*
 * Tests plain free-game play: moving and buying, tolls, branches, computer turns and items, the
 * last player winning, character selection and the dice. FreeGameTest adds to BoardBase a lookup
 * of the area a piece stands on. It also adds Ahead, which walks the track by each area's
 * direction to predict where a roll lands. Tests set rolls with digit keys, with AutoDice off for
 * a computer. They then wait for the turn or mode to change and compare positions, owners and
 * power.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>A free game whose first entry is the human, with the dice chosen by the debug keys.</summary>
public abstract class FreeGameTest : BoardBase
{
	/// <summary>
	/// A piece's area is the id stored in its cell, at index x + y * 16.
	/// </summary>
	protected int AreaOf(PlayerInfo p) { return H.Game.Cell[p.X + p.Y * 16]; }

	// The area `steps` moves along the track from `id`, with no branch on the way.
	protected int Ahead(int id, int steps)
	{
		for (int i = 0; i < steps; i++)
		{
			int c = Array.IndexOf(H.Game.Cell, (short)id), x = c % 16, y = c / 16;
			// Dir 1 steps left, 2 down, 4 right, and any other value up; from index 37 (x 5, y 2),
			// a Dir of 4 leads to index 38.
			switch ((int)A(id).Dir) { case 1: x--; break; case 2: y++; break; case 4: x++; break; default: y--; break; }
			id = H.Game.Cell[x + y * 16];
		}
		return id;
	}
}

public class FreeGameTests : FreeGameTest
{
	[Fact]
	public void HumanRollMovesThePieceAndBuysFreeLand()
	{
		Board();
		PlayerInfo me = P(0);
		Assert.Equal(0, me.User);
		int home = AreaOf(me);
		Assert.Equal(me.IncomePoint, home);
		Assert.Equal(me.ID, A(home).Owner);
		int power = me.MPower;
		Roll(3);
		WaitFor(() => Mode == eGAMEMODE.GM_YSENODLG);
		int land = AreaOf(me);
		// The piece lands three areas ahead along the track, and the land becomes the human's only
		// after Yes.
		Assert.Equal(Ahead(home, 3), land);
		H.Click("Btn_YES");
		Assert.Equal(me.ID, A(land).Owner);
		Assert.True(me.MPower < power);
	}

}

public class FreeGameRules : FreeGameTest
{
	[Fact]
	public void ComputerMovesAndBuysOnItsOwn()
	{
		Board();
		PassFirstTurn();
		PlayerInfo com = P(1);
		// With AutoDice off, the computer's roll is set by Alpha3 like the human's; frames then
		// run until nowTurn reaches 2.
		com.AutoDice = false;
		int target = Ahead(com.IncomePoint, 3);
		H.Key("Alpha3");
		WaitFor(() => H.Game.gi.nowTurn == 2);
		Assert.Equal(target, AreaOf(com));
		Assert.Equal(com.ID, A(target).Owner);
	}

	[Fact]
	public void ComputerTalismanReservesTheRollToAnItem()
	{
		Board();
		PassFirstTurn();
		PlayerInfo com = P(1);
		Place(1, 10);
		AreaInfo target = A(Ahead(10, 4));
		((GM_GAMEBOARD)H.Game.GetMode(eGAMEMODE.GM_GAMEBOARD)).InstallItem(target.mapx, target.mapy, 1);
		com.item[0] = 8;   // the talisman that reserves a roll of 4
		WaitFor(() => H.Game.gi.nowTurn == 2);
		Assert.Equal(0, com.item[0]);
		Assert.Equal(target.ID, AreaOf(com));
		Assert.Equal(-1, com.ReservedDice);   // used up by that roll
	}

	[Fact]
	public void ComputerQuakeChargesTheOwners()
	{
		Board();
		PassFirstTurn();
		Place(1, 51);
		P(1).AutoDice = false;
		P(1).DiceUseNum = 2;	// two dice, so that any character can roll the 2 to the accident slip cell
		H.Key("Alpha2");
		WaitFor(() => Mode == eGAMEMODE.GM_MIKUJI);
		// Every land is the third player's, so any region the quake picks is charged to it.
		foreach (AreaInfo a in H.Game.gi.areaInfo) if (a.Income >= 0) a.Owner = P(2).ID;
		// Power is read only after every land belongs to entry 2, so any change afterwards comes
		// from the quake slip.
		int drawer = P(1).MPower, owner = P(2).MPower;
		H.Key("F3");
		WaitFor(() => Mode == eGAMEMODE.GM_GAMEBOARD);
		Assert.Equal(drawer, P(1).MPower);
		Assert.True(P(2).MPower < owner);
	}

	[Fact]
	public void BranchMovesAlongTheChosenArrow()
	{
		Board();
		// The loops find the area one step before 22 and the one before that. A roll of 3 from
		// start therefore has its last step leave 22, where the arrows are asked for.
		int before = 0, start = 0;
		while (Ahead(before, 1) != 22) before++;
		while (Ahead(start, 1) != before) start++;
		Place(0, start);
		Roll(3);
		WaitFor(() => Mode == eGAMEMODE.GM_ASKWHICH && H.Find("BtnRight") != null);
		Assert.True(H.Game.CurrentMode.getSpr("BtnDown").Info.Enabled);
		Assert.False(H.Game.CurrentMode.getSpr("BtnUp").Info.Enabled);
		Assert.False(H.Game.CurrentMode.getSpr("BtnLeft").Info.Enabled);
		H.Click("BtnRight");
		// Right from 22 is the next cell in the same row, at index + 1.
		int c = Array.IndexOf(H.Game.Cell, (short)22);
		Assert.Equal(H.Game.Cell[c + 1], AreaOf(P(0)));
	}

	[Fact]
	public void TollGoesToTheOwner()
	{
		Board();
		PlayerInfo me = P(0), owner = P(1);
		A(Ahead(me.IncomePoint, 3)).Owner = owner.ID;
		int mine = me.MPower, theirs = owner.MPower;
		Roll(3);
		// Whatever the human loses to the toll, the owner must gain exactly.
		WaitFor(() => me.MPower != mine);
		Assert.True(me.MPower < mine);
		Assert.Equal(mine - me.MPower, owner.MPower - theirs);
	}

	[Fact]
	public void LastPlayerLeftWinsAndReturnsToTitle()
	{
		Board();
		// Only entries 0 and 3 stay in. Entry 3 has no land, power, Mana or Left, and a roll of 3
		// puts it on a land of the human's worth 6, after which the human must win.
		P(1).GoingToBealive = P(1).alive = false;
		P(2).GoingToBealive = P(2).alive = false;
		PlayerInfo last = P(3);
		A(last.IncomePoint).Owner = 0;
		A(Ahead(last.IncomePoint, 3)).Owner = P(0).ID;
		A(Ahead(last.IncomePoint, 3)).Value = 6;
		last.MPower = 0;
		last.Mana = 0;
		last.Left = 0;
		last.AutoDice = false;
		PassFirstTurn();
		H.Key("Alpha3");
		// The win label has settled once its X is (1024 − 512) / 2 = 256; the game then goes back
		// to the title.
		WaitFor(() => H.Find("WinLbl") != null && H.Find("WinLbl").Info.X == (1024 - 512) / 2);
		WaitFor(() => Mode == eGAMEMODE.GM_TITLEMENU);
	}

	[Fact]
	public void SelectionOpensOnAnUnlockedCharacter()
	{
		Title();
		// Character 5 is put first in EnableSimple, yet the selection must open on a character
		// whose achievement is set.
		H.Game.EnableSimple.Remove(5);
		H.Game.EnableSimple.Insert(0, 5);
		H.Click("FreeGame");
		H.Click("Btn_SEL");
		Assert.NotEqual(5, P(0).ID);
		Assert.True(H.Game.getAchievement(P(0).ID));
	}

	[Fact]
	public void RandomFillsOnlyWithTheUnlockedCharacters()
	{
		Title();
		// With character 4 locked, Random still fills three entries, exactly one of them the
		// human, and Start is enabled.
		H.Game.setAchievement(4, false);
		H.Click("FreeGame");
		H.Click("Btn_Random");
		Assert.Equal(3, H.Game.gi.entryInfo.Count);
		Assert.Single(H.Game.gi.entryInfo.Cast<PlayerInfo>(), p => p.User == 0);
		Assert.True(H.Find("Btn_Start").Info.Enabled);
	}

	[Fact]
	public void DieThatHitsAStoppedDieStillSettlesOnAFace()
	{
		Board();
		P(0).DiceUseNum = 2;
		Roll(7);
		// The dice velocities are a private field of the roll mode, read by reflection so that die
		// 2 can be stopped.
		var v = (UnityEngine.Vector3[])typeof(GM_ROLLDICE).GetField("v", System.Reflection.BindingFlags.NonPublic
			| System.Reflection.BindingFlags.Instance).GetValue(H.Game.CurrentMode);
		// die 2 has stopped right where the still fast die 1 goes next
		Sprite d1 = H.Find("Dice1"), d2 = H.Find("Dice2");
		v[1] = UnityEngine.Vector3.zero;
		d2.Info.X = d1.Info.X + (int)v[0].x;
		d2.Info.Y = d1.Info.Y + (int)v[0].z;
		H.Wait(1.5f);
		Assert.Equal(eGAMEMODE.GM_ROLLDICE, Mode);
		// Cell is the face less one, so two faces summing to 7 give cells summing to 5.
		Assert.Equal(7, d1.Info.Cell + d2.Info.Cell + 2);
	}
}
