/*
 * Runs save and load round trips on a debug free game. Board reaches a waiting board, Change(k)
 * alters turn, player, area and script state by amounts that depend on k, and State flattens all
 * of that into one string. Each test takes State before saving, changes the game, loads, and
 * compares the strings. Slot n is written to file index n−1, so slot 3 gives Save02 and Thumb02.
 */
using System.IO;
using System.Text;
using Xunit;

public abstract class SaveLoadBase : HostTest
{
	/// <summary>
	/// Returns null when no entry has User 0.
	/// </summary>
	protected PlayerInfo Human() { foreach (PlayerInfo p in H.Game.gi.entryInfo) if (p.User == 0) return p; return null; }

	/// <summary>A free game in debug mode, entry 0 the human, waiting for its command.</summary>
	protected void Board()
	{
		DebugMode();
		Title();
		// Free game, select, random characters, entry 1, start: the click order the menus need to
		// reach the board.
		H.Click("FreeGame"); H.Click("Btn_SEL"); H.Click("Btn_Random"); H.Click("Entry1"); H.Click("Btn_Start");
		Ready();
	}

	/// <summary>Runs until the human may open the system menu.</summary>
	protected void Ready()
	{
		// Polls at most 100 times at 0.25 s, so up to 25 s of game time, until the board waits for
		// a command and Btn_Title exists.
		for (int i = 0; i < 100 && !(Mode == eGAMEMODE.GM_GAMEBOARD && H.Game.gi.stat == eGameStatus.WaitCommand && H.Find("Btn_Title") != null); i++) H.Wait(0.25f);
		Assert.NotNull(H.Find("Btn_Title"));
	}

	/// <summary>Sets turn, the human's place, power and items, an owner and script state (entry 0 keeps the turn).</summary>
	protected void Change(int k)
	{
		GameInfo gi = H.Game.gi;
		gi.nowTurn = (short)(4 * k);
		// For example, Change(2) sets nowTurn to 8, lowers MPower by 20, sets item[2] to 2, gives
		// area 12 to the human with Value 2, sets flag=2 and pushes 2.
		Human().X += 1; Human().MPower -= (short)(10 * k); Human().item[k % 4] = k;
		((AreaInfo)gi.areaInfo[10 + k]).Owner = Human().ID; ((AreaInfo)gi.areaInfo[10 + k]).Value = (short)k;
		H.Game.valueTable["flag"] = k;
		H.Game.SubStack.Push(k);
	}

	/// <summary>Turn, players, owners and script state.</summary>
	protected string State()
	{
		GameInfo gi = H.Game.gi;
		// The string holds every field that Change touches, so two saves of the same state give
		// equal strings and any change shows up.
		StringBuilder s = new StringBuilder("turn " + gi.nowTurn + " line " + gi.advLine);
		foreach (PlayerInfo p in gi.entryInfo) s.Append(" | " + p.ID + " " + p.User + " " + p.X + "," + p.Y + " " + p.MPower + " " + string.Join(",", p.item));
		foreach (AreaInfo a in gi.areaInfo) s.Append(" " + a.Owner + "/" + a.Value);
		foreach (object k in H.Game.valueTable.Keys) s.Append(" " + k + "=" + H.Game.valueTable[k]);
		return s.Append(" " + string.Join(",", H.Game.SubStack.ToArray())).ToString();
	}

	/// <summary>Opens the board's system menu and picks Btn_SAVE or Btn_LOAD.</summary>
	protected void Menu(string button)
	{
		H.Click("Btn_Title");
		H.Wait(0.2f);
		Assert.Equal(eGAMEMODE.GM_SYSDLG, Mode);
		// Opening the system dialog writes the temp. save file, which the assertion requires.
		Assert.True(File.Exists(Path.Combine(Dir, "TohoSave", "temp.")));
		H.Click(button);
		Assert.Equal(eGAMEMODE.GM_SAVELOAD, Mode);
	}

	/// <summary>Chooses the slot, Done, and checks the question.</summary>
	protected void Ask(int slot, string question)
	{
		H.Click("Slot" + slot);
		H.Click("Done");
		Assert.Equal(question, H.Find("DLG_TEXT").Info.Text);
	}
}

public class SaveLoadTests : SaveLoadBase
{
	[Fact]
	public void SavedGameLoadsFromTitle()
	{
		Board();
		Change(1);
		string saved = State();
		Menu("Btn_SAVE");
		// In save mode, Caption3 shows langMsg[30]; when loading from the title it shows something
		// else.
		Assert.Equal(H.Game.langMsg[30].Japanese, H.Find("Caption3").Info.Text);
		Ask(3, "保存しますか？");
		H.Click("Btn_YES");
		Assert.Equal(eGAMEMODE.GM_GAMEBOARD, Mode);
		Assert.True(File.Exists(Path.Combine(Dir, "TohoSave", "Save02")));
		Assert.True(File.Exists(Path.Combine(Dir, "TohoSave", "Thumb02.")));

		Change(2);
		Assert.NotEqual(saved, State());
		// Back to the title through the system menu: Btn_TITLE, then confirm.
		H.Click("Btn_Title"); H.Wait(0.2f); H.Click("Btn_TITLE"); H.Click("Btn_YES"); H.Wait(1);
		Assert.Equal(eGAMEMODE.GM_TITLEMENU, Mode);

		H.Click("LoadGame");
		Assert.Equal(eGAMEMODE.GM_SAVELOAD, Mode);
		Assert.NotEqual(H.Game.langMsg[30].Japanese, H.Find("Caption3").Info.Text);
		// A filled slot loads its thumbnail, here a 1024-wide texture.
		Assert.Equal(1024, H.Find("Thumb3").Texture.width);
		Ask(3, "ロードしますか？");
		H.Click("Btn_YES");
		H.Wait(0.5f);
		Assert.Equal(eGAMEMODE.GM_GAMEBOARD, Mode);
		Assert.Equal(saved, State());
	}

	/// <summary>The rules the jobs rest on.</summary>
	public class Rules : SaveLoadBase
	{
		[Fact]
		public void OverwritingUsedSlotAsksFirst()
		{
			Board();
			Menu("Btn_SAVE");
			Ask(1, "保存しますか？");
			H.Click("Btn_YES");
			// Keeps the first contents so the test can prove that refusing an overwrite leaves the
			// file untouched.
			string file = Path.Combine(Dir, "TohoSave", "Save00"), first = File.ReadAllText(file);
			Human().MPower += 100;

			Menu("Btn_SAVE");
			Ask(1, "上書きしますか？");
			// Answering no returns to the slot list, not to the board, so Done can be pressed
			// again.
			H.Click("Btn_NO");
			Assert.Equal(eGAMEMODE.GM_SAVELOAD, Mode);
			Assert.Equal(first, File.ReadAllText(file));
			H.Click("Done");
			H.Click("Btn_YES");
			// The save file is text with an MPower element, so the raised power must appear in it
			// after overwriting.
			Assert.Contains("<MPower>" + Human().MPower + "</MPower>", File.ReadAllText(file));
		}

		[Fact]
		public void EmptySlotCannotBeChosenForLoading()
		{
			Board();
			Menu("Btn_SAVE");
			Ask(2, "保存しますか？");
			H.Click("Btn_YES");

			Menu("Btn_LOAD");
			// Slot 1 was never saved, so it stays disabled when loading, both before and after a
			// cancelled load, and clicking it does not toggle it.
			Assert.False(H.Find("Slot1").Info.Enabled);
			Ask(2, "ロードしますか？");
			H.Click("Btn_NO");
			Assert.False(H.Find("Slot1").Info.Enabled);
			Assert.True(H.Find("Slot2").Info.Enabled);
			H.Click("Slot1");
			Assert.False(H.Find("Slot1").Info.Toggled);
			Assert.True(H.Find("Slot2").Info.Toggled);
		}

		[Fact]
		public void EmptyLogScrollsDown()
		{
			Board();
			H.Click("Btn_Title");
			H.Wait(0.2f);
			H.Click("Btn_LOG");
			Assert.Equal(eGAMEMODE.GM_HISTORY, Mode);
			H.Click("Btn_DOWN");
			// Scrolling an empty history must not log a script error.
			Assert.Empty(UnityEngine.Engine.Errors);
			H.Click("Btn_BACK");
			Assert.Equal(eGAMEMODE.GM_GAMEBOARD, Mode);
		}

		[Fact]
		public void LoadFromBoardMenuRestoresInPlace()
		{
			Board();
			Change(1);
			string saved = State();
			Menu("Btn_SAVE");
			Ask(1, "保存しますか？");
			H.Click("Btn_YES");
			Change(2);
			Assert.NotEqual(saved, State());

			// The Menu key opens the system menu directly, as a second way in besides Btn_Title.
			H.Key("Menu");
			H.Wait(0.2f);
			H.Click("Btn_LOAD");
			Ask(1, "ロードしますか？");
			H.Click("Btn_YES");
			Assert.Equal(eGAMEMODE.GM_GAMEBOARD, Mode);
			Assert.Equal(saved, State());

			// The human's purchase is charged to the loaded human.
			int power = Human().MPower;
			H.Key("F11");
			// Finds the first item icon the shop has enabled.
			int n = 1;
			while (!H.Find("ItemIcon" + n).Info.Enabled) n++;	// the shop key gives 100 to spend
			H.Click("ItemIcon" + n);
			int cost = int.Parse(H.Find("ItemCost" + n).Info.Text);
			H.Click("Btn_OK");
			Assert.Equal(power - cost, Human().MPower);
			Assert.NotEqual(0, Human().item[0]);
		}

		[Fact]
		public void NestedGosubsKeepTheirOrderThroughSaveAndLoad()
		{
			Board();
			Change(1);
			Change(2);
			// SwitchStack is not part of State, so both adds its top-first order ("b,a"); it is
			// checked right after saving and again after loading.
			H.Game.SwitchStack.Push("a"); H.Game.SwitchStack.Push("b");
			System.Func<string> both = () => State() + " " + string.Join(",", H.Game.SwitchStack.ToArray());
			string saved = both();
			Menu("Btn_SAVE");
			Ask(1, "保存しますか？");
			H.Click("Btn_YES");
			Assert.Equal(saved, both());
			Change(3);

			Menu("Btn_LOAD");
			Ask(1, "ロードしますか？");
			H.Click("Btn_YES");
			Assert.Equal(saved, both());
		}
	}
}
