/*
 * Tests the board features beyond plain moves: slips, the item shop and items, trades with a
 * computer partner and the history log. It also checks rules such as refused offers, sanctify
 * pricing and a player going out. BoardBase starts every test at the human's first command prompt
 * of a debug free game. It supplies helpers that read entries and areas, move pieces by area id,
 * force dice rolls and run frames until a condition holds. Tests set up state by writing to
 * entries and areas directly, then click sprites by name, press keys, and check the game's fields
 * and the texts shown.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>A free game in debug mode (forced dice) with entry 0 the human, on its first turn.</summary>
public abstract class BoardBase : HostTest
{
	/// <summary>
	/// Entries and areas are stored untyped, so these helpers cast them: e is the entry index and
	/// id the area id.
	/// </summary>
	protected PlayerInfo P(int e) { return (PlayerInfo)H.Game.gi.entryInfo[e]; }
	protected AreaInfo A(int id) { return (AreaInfo)H.Game.gi.areaInfo[id]; }
	/// <summary>
	/// The board is a grid 16 cells wide stored row by row, so a cell index is x + y * 16. A start
	/// at x 3, y 2 reads cell 35, and the value held there is the area id.
	/// </summary>
	protected int Home(int e) { return H.Game.Cell[P(e).StartX + P(e).StartY * 16]; }
	/// <summary>
	/// Sprite names pad the id to three digits, so area 7 is CellOwner007.
	/// </summary>
	protected static string Cell(int id) { return "CellOwner" + id.ToString("D3"); }
	protected string Text(string name) { return H.Find(name).Info.Text; }

	protected void Board()
	{
		// Debug mode is needed by Roll, whose digit key sets the dice. The check at the end makes
		// a broken setup fail here rather than inside a test.
		DebugMode();
		Title();
		foreach (string b in new[] { "FreeGame", "Btn_SEL", "Btn_Random", "Entry1", "Btn_Start" }) H.Click(b);
		H.Wait(2);
		Assert.Equal(eGameStatus.WaitCommand, H.Game.gi.stat);
	}

	protected void Place(int e, int area)
	{
		// Finds the first cell holding the area id and splits its index into x (index % 16) and y
		// (index / 16); index 37 gives x 5, y 2.
		int c = Array.IndexOf(H.Game.Cell, (short)area);
		P(e).X = (short)(c % 16); P(e).Y = (short)(c / 16);
		P(e).prevX = P(e).X; P(e).prevY = P(e).Y;
	}

	/// <summary>
	/// Only 0 to 9 have key names here, so n must be a single digit. The key is pressed before the
	/// dice button so that the roll comes out as n.
	/// </summary>
	protected void Roll(int n) { H.Key("Alpha" + n); H.Click("DiceBtn"); }

	/// <summary>The human rolls 3 and declines the land there, so the next player's turn begins.</summary>
	protected void PassFirstTurn()
	{
		Roll(3);
		WaitFor(() => Mode == eGAMEMODE.GM_YSENODLG);
		H.Click("Btn_NO");
	}

	/// <summary>Runs frames until the condition holds, answering No to the human's questions.</summary>
	protected void Until(Func<bool> done)
	{
		// Runs at most 6000 steps, each one click or one frame. The assert afterwards fails the
		// test if the condition was never met, so the loop cannot run forever.
		for (int i = 0; i < 6000 && !done(); i++)
			if (Mode == eGAMEMODE.GM_YSENODLG) H.Click("Btn_NO"); else H.Frame();
		Assert.True(done());
	}
}

public class BoardExtrasTests : BoardBase
{
	[Fact]
	public void SlipIsDrawnAndApplied()
	{
		Board();
		Place(0, 5);
		Roll(3);
		// From area 5, a roll of 3 leads to the slip mode.
		Until(() => Mode == eGAMEMODE.GM_MIKUJI);
		H.Key("F3");
		H.Drag("Tutu", 20, 30);
		Assert.Equal("中吉<BR>100パワーを授かりました。", Text("MjPopupMsg"));
		// Power is read after the slip text shows but before the closing click, because the 100 is
		// added only when Tutu is clicked again.
		int mp = P(0).MPower;
		H.Wait(1.2f);
		H.Click("Tutu");
		Assert.Equal(eGAMEMODE.GM_GAMEBOARD, Mode);
		Assert.Equal(mp + 100, P(0).MPower);
	}

	[Fact]
	public void ItemIsBoughtAndUsed()
	{
		Board();
		Place(0, 15);
		P(0).MPower = 300;
		Roll(3);
		Until(() => Mode == eGAMEMODE.GM_KORIN);
		Func<int, int> id = k => H.Find("ItemIcon" + k).Info.Cell;
		// Slots holding item 2 or 4 sort last, and OrderBy keeps ties in order. So this picks the
		// first slot with another item, or slot 1 if all four hold 2 or 4. Ids 2, 7, 4, 9 in slots
		// 1 to 4 pick slot 2.
		int slot = Enumerable.Range(1, 4).OrderBy(k => id(k) == 2 || id(k) == 4 ? 1 : 0).First();
		int item = id(slot), cost = int.Parse(Text("ItemCost" + slot));
		H.Click("ItemIcon" + slot);
		H.Click("Btn_OK");
		Assert.Equal(item, P(0).item[0]);
		Assert.Equal(300 - cost, P(0).MPower);
		Assert.NotNull(H.Find("Item1"));

		Until(() => Mode == eGAMEMODE.GM_ASKWHICH);
		H.Click("BtnUp");
		Until(() => H.Game.gi.nowTurn == 4 && Mode == eGAMEMODE.GM_GAMEBOARD && H.Game.gi.stat == eGameStatus.WaitCommand);
		PlayerInfo me = P(0);
		H.Click("Item1");
		Assert.Equal(0, me.item[0]);
		// What using the item did depends on its id. Ids 6 to 16 reserve a roll of id − 4, so item
		// 8 reserves 4. Id 5 puts the piece back on its start cell. Any other id is installed on
		// the area the piece last stood on.
		if (item >= 6 && item <= 16) Assert.Equal(item - 4, me.ReservedDice);
		else if (item == 5) Assert.Equal(me.StartX + me.StartY * 16, me.X + me.Y * 16);
		else Assert.Equal(item, A(H.Game.Cell[me.prevX + me.prevY * 16]).item);
	}

	[Fact]
	public void TradeMovesAreasAndPower()
	{
		Board();
		int mine = Home(0), other = 48;   // a cell clear of the score panels from every home
		A(other).Owner = P(1).ID;
		H.Click("ToolBtn1");
		H.Click("GIVE_1"); H.Click("Btn_OK"); H.Click(Cell(mine));
		H.Click("TAKE_1"); H.Click("Btn_OK"); H.Click(Cell(other));
		// Three GIVE_R clicks against one TAKE_R. The expected 998 and 1002 below mean a net 2
		// power moves from entry 0 to entry 1 along with the swap of areas.
		H.Click("GIVE_R"); H.Click("GIVE_R"); H.Click("GIVE_R"); H.Click("TAKE_R");
		Assert.Equal("3", Text("GIVE_PWR"));
		H.Click("BTN_OFFER");
		Assert.Equal("交渉成立しました。", Text("DLG_TEXT"));
		H.Click("Btn_OK");
		Assert.Equal(P(1).ID, A(mine).Owner);
		Assert.Equal(P(0).ID, A(other).Owner);
		Assert.Equal(998, P(0).MPower);
		Assert.Equal(1002, P(1).MPower);
	}

	[Fact]
	public void HistoryOpensWithTheLog()
	{
		Board();
		// Six lines are logged, and the view shows the last four. Btn_UP moves it back one line,
		// so it then starts at line1.
		for (int i = 0; i < 6; i++) H.Game.his.Add("line" + i + "\n");
		H.Key("Menu");
		H.Wait(0.2f);
		Assert.Equal(eGAMEMODE.GM_SYSDLG, Mode);
		H.Click("Btn_LOG");
		Assert.Equal(eGAMEMODE.GM_HISTORY, Mode);
		Assert.Equal("line2\nline3\nline4\nline5\n", Text("HIS_TEXT"));
		H.Click("Btn_UP");
		Assert.StartsWith("line1\n", Text("HIS_TEXT"));
		H.Click("Btn_BACK");
		Assert.Equal(eGAMEMODE.GM_GAMEBOARD, Mode);
	}
}

public class BoardExtrasRuleTests : BoardBase
{
	[Fact]
	public void UnaffordableItemCannotBeChosen()
	{
		Board();
		Place(0, 15);
		P(0).MPower = 49;
		Roll(3);
		Until(() => Mode == eGAMEMODE.GM_KORIN);
		// Each icon is disabled, and clicking it has no effect: no cursor appears and OK stays
		// disabled. Leaving the shop keeps the power and the empty item slot.
		for (int k = 1; k <= 4; k++)
		{
			Assert.False(H.Find("ItemIcon" + k).Info.Enabled);
			H.Click("ItemIcon" + k);
		}
		Assert.Null(H.Find("SelectCursor"));
		Assert.False(H.Find("Btn_OK").Info.Enabled);
		H.Click("Btn_Exit");
		Assert.NotEqual(eGAMEMODE.GM_KORIN, Mode);
		Assert.Equal(49, P(0).MPower);
		Assert.Equal(0, P(0).item[0]);
	}

	[Fact]
	public void RefusedOfferChangesNothing()
	{
		Board();
		// Joins the owners of all areas and then every entry's power into one string, so a single
		// comparison shows that neither changed.
		Func<string> board = () => string.Join(",", H.Game.gi.areaInfo.Cast<AreaInfo>().Select(a => a.Owner))
			+ string.Join(",", H.Game.gi.entryInfo.Cast<PlayerInfo>().Select(p => p.MPower));
		A(48).Owner = P(1).ID;
		string before = board();
		H.Click("ToolBtn1");
		H.Click("TAKE_1"); H.Click("Btn_OK"); H.Click(Cell(48));
		H.Click("GIVE_R"); H.Click("GIVE_R");   // Offer, disabled while nothing was given, is enabled again
		Assert.Equal("2", Text("GIVE_PWR"));
		H.Click("BTN_OFFER");
		Assert.Equal("交渉は成立しませんでした。", Text("DLG_TEXT"));
		H.Click("Btn_OK");
		// Reopening the trade and pressing BTN_NO ends it with the same refusal message.
		H.Click("ToolBtn1");
		H.Click("BTN_NO");
		Assert.Equal("交渉は成立しませんでした。", Text("DLG_TEXT"));
		H.Click("Btn_OK");
		Assert.Equal(before, board());
		Assert.Equal(eGameStatus.WaitCommand, H.Game.gi.stat);
	}

	[Fact]
	public void ComputerOfferIsAcceptedWithOk()
	{
		ComputerOffer();
		P(0).MPower = 0;   // a human with no power can still be offered a trade
		H.Click("Btn_OK");
		Assert.Equal(eGAMEMODE.GM_NEGO, Mode);
		// The human is answering an offer here, so no Offer button is shown.
		Assert.Null(H.Find("BTN_OFFER"));
		// The payment is read before accepting, so that its full credit can be checked afterwards.
		int pay = int.Parse(Text("TAKE_PWR")), mp = P(0).MPower;
		H.Click("BTN_OK");
		Assert.Equal("交渉成立しました。", Text("DLG_TEXT"));
		H.Click("Btn_OK");
		Assert.Equal(P(1).ID, A(14).Owner);
		// The human gets some other area in exchange for area 14.
		Assert.Contains(H.Game.gi.areaInfo.Cast<AreaInfo>(), a => a.Owner == P(0).ID);
		Assert.Equal(mp + pay, P(0).MPower);
	}

	[Fact]
	public void ComputerOfferIsAcceptedWithSpace()
	{
		ComputerOffer();
		H.Click("Btn_OK");
		H.Key("Space");
		Assert.Equal("交渉成立しました。", Text("DLG_TEXT"));
	}

	void ComputerOffer()
	{
		Board();
		H.Click("ToolBtn1"); H.Click("GIVE_R"); H.Click("BTN_NO"); H.Click("Btn_OK");
		// The computer owns everything but area 14, the human's only land, and wants it.
		foreach (AreaInfo a in H.Game.gi.areaInfo) if (a.Income >= 0) a.Owner = P(1).ID;
		A(14).Owner = P(0).ID;
		P(1).MPower = 500;
		Place(0, 1);
		Roll(4);
		Until(() => Mode == eGAMEMODE.GM_OKDLG && Text("DLG_TEXT") == "新しい交渉提案があります。");
	}

	[Fact]
	public void OfferIsJudgedByTheComputerPartner()
	{
		Board();
		// Lands of equal value: the human's home counts more only to the human, who owns part of
		// its region, so the partner gains nothing and refuses.
		int mine = Home(0), other = 48;
		A(other).Owner = P(1).ID;
		A(other).Income = A(mine).Income;
		H.Click("ToolBtn1");
		H.Click("GIVE_1"); H.Click("Btn_OK"); H.Click(Cell(mine));
		H.Click("TAKE_1"); H.Click("Btn_OK"); H.Click(Cell(other));
		H.Click("BTN_OFFER");
		Assert.Equal("交渉は成立しませんでした。", Text("DLG_TEXT"));
	}

	[Fact]
	public void SanctifyIsPricedOnTheChosenLand()
	{
		Board();
		Place(0, 5);
		Roll(3);
		Until(() => Mode == eGAMEMODE.GM_MIKUJI);
		H.Key("F5");
		H.Drag("Tutu", 20, 30);
		H.Wait(1.2f);
		H.Click("Tutu");
		Assert.Equal("地鎮する土地を選んでください。", Text("DLG_TEXT"));
		H.Click("Btn_OK");
		AreaInfo home = A(Home(0));
		// The price is the land's current value times the buy rate, cut to a short. With NowValue
		// 100 and BuyRate 1.5 it is 150, so the human first holds 75.
		short price = (short)(home.NowValue() * P(0).BuyRate);
		P(0).MPower = (short)(price / 2);
		// With half the price the click changes nothing: the power stays and the land's Value
		// stays 0. With 1000, the full price is paid and Value becomes the buyer's BuyPower.
		H.Click(Cell(home.ID));
		Assert.Equal(price / 2, P(0).MPower);
		Assert.Equal(0, home.Value);
		P(0).MPower = 1000;
		H.Click(Cell(home.ID));
		Assert.Equal(1000 - price, P(0).MPower);
		Assert.Equal(P(0).BuyPower, home.Value);
	}

	[Fact]
	public void PlayerWithNoLandIsOutWhenASlipTakesPower()
	{
		Board();
		PassFirstTurn();
		// The computer draws the slip by which every other player pays it 100; the human has 50
		// and no land.
		A(Home(0)).Owner = 0;
		P(0).Mana = 0; P(0).MPower = 50; P(0).Left = 0;
		Place(1, 5);
		// With AutoDice off, Alpha3 sets the computer's roll to 3 from area 5, the same move that
		// leads to the slip mode in the tests above.
		P(1).AutoDice = false;
		H.Key("Alpha3");
		WaitFor(() => Mode == eGAMEMODE.GM_MIKUJI);
		H.Key("F1");
		WaitFor(() => Mode == eGAMEMODE.GM_YSENODLG);
		Assert.Equal("ゲームオーバーです<BR>このゲームを最後まで見ますか？", Text("DLG_TEXT"));
		// Yes lets the game run on, so frames go until the human's alive flag drops while the
		// computer stays in.
		H.Click("Btn_YES");
		WaitFor(() => !P(0).alive);
		Assert.True(P(1).alive);
	}
}
