/*
 * Drives the lobby through a full Host for each test. The Lobby helper starts in GM_LOBBY and
 * first passes the GM_MEMBER name prompt, and Table registers made-up tables with MasterServer so
 * that Btn_REFRESH has something to list. A name suffix such as "#PNL_SERVER1" picks the copy of a
 * control that belongs to that server panel. The tests then check hosting, scrolling, joining a
 * full table, disconnecting and starting by looking at the network peer type, the entered party
 * and the state of the buttons.
 */
using UnityEngine;
using Xunit;

public class LobbyTests : HostTest
{
	/// <summary>Opens the lobby and enters the user name its first run asks for.</summary>
	void Lobby(string name)
	{
		Start("GM_LOBBY");
		Assert.Equal(eGAMEMODE.GM_MEMBER, H.Game.CurrentMode.thisMode);
		H.Click("EDIT_MEMBER");
		// Clears the seven characters of "default", which the asserted UserName shows must be gone
		// before the typed name counts.
		for (int i = 0; i < "default".Length; i++) H.Key("Backspace");
		H.Type(name);
		H.Click("Btn_OK");
		Assert.Equal(name, H.Game.sysInfo.UserName);
	}

	[Fact]
	public void NameEnteredTableHostedAndListed()
	{
		Lobby("Alice");
		H.Click("Btn_HOST");
		// Pressing host fills the table name from the user name, so "Alice" becomes the suggested
		// group text.
		Assert.Equal("Aliceの幻想郷", H.Find("EDIT_MEMBER").Info.Text);
		H.Click("EDIT_COMMENT");
		H.Type("hi");
		H.Click("Btn_OK");
		H.Wait(10);
		Assert.True(Network.isServer);
		Assert.Null(H.Find("Btn_HOST"));
		Assert.NotNull(H.Find("BTN_START"));
		Assert.Equal("Alice", H.Game.EntriedParty.Member[0]);
		Assert.Equal("Aliceの幻想郷", H.Find("GRP_TEXT").Info.Text);
		Assert.Equal("hi", H.Find("CMT_TEXT").Info.Text);
		// While the table is open, Btn_Conn's U is 128, and it goes back to 0 once the table is
		// closed or left.
		Assert.Equal(128, H.Find("Btn_Conn").Info.U);

		H.Click("Btn_Conn");	// closes the table: no party left to start
		H.Wait(0.5f);
		Assert.Null(H.Game.EntriedParty);
		Assert.Null(H.Find("BTN_START"));
		Assert.True(H.Find("Btn_HOST").Info.Enabled);
	}

	void Table(string name, int players = 1)
	{
		// gameType is set to the game's own gameName so that a refresh lists this table;
		// connectedPlayers against playerLimit 4 decides whether the table is full.
		HostData h = new HostData();
		h.gameType = H.Game.gameName;
		h.gameName = name;
		h.comment = "1.11 welcome";
		h.playerLimit = 4;
		h.connectedPlayers = players;
		MasterServer.Register(h);
	}

	[Fact]
	public void ScrolledPanelJoinsTheTableItShows()
	{
		Lobby("Bob");
		foreach (string n in new[] { "Mokou", "Keine", "Kaguya", "Eirin", "Reisen" }) Table(n);
		H.Click("Btn_REFRESH");
		// Value 1 shifts the list one row, so panel 1 shows the second registered table: Mokou
		// moves out and Keine is shown.
		H.Find("Ctrl_VScrBar").Info.Value = 1;	// the scroll bar one row down
		H.Frame();
		Assert.Equal("Keine", H.Find("GRP_TEXT#PNL_SERVER1").Info.Text);
		H.Click("Btn_Conn#PNL_SERVER1");
		Assert.Equal("Keine", H.Game.EntriedParty.PartyName);
	}

	[Fact]
	public void FullTableIsNotJoined()
	{
		Lobby("Bob");
		Table("Mokou", 4);
		H.Click("Btn_REFRESH");
		// With 4 of 4 players connected, the join is refused, and the state stays disconnected
		// with no party.
		H.Click("Btn_Conn#PNL_SERVER1");
		H.Wait(0.5f);
		Assert.Equal(NetworkPeerType.Disconnected, Network.peerType);
		Assert.Null(H.Game.EntriedParty);
		Assert.Equal(0, H.Find("Btn_Conn#PNL_SERVER1").Info.U);
		Assert.True(H.Find("Btn_HOST").Info.Enabled);
	}

	[Fact]
	public void JoinDisconnectAndStart()
	{
		Lobby("Bob");
		Table("Mokou");
		Table("Keine");
		H.Click("Btn_REFRESH");
		H.Click("Btn_Conn#PNL_SERVER1");
		H.Wait(0.5f);
		Assert.Equal(NetworkPeerType.Client, Network.peerType);
		Assert.Equal("Mokou", H.Game.EntriedParty.PartyName);
		Assert.Equal("Bob", H.Game.EntriedParty.Member[0]);
		Assert.Equal(128, H.Find("Btn_Conn#PNL_SERVER1").Info.U);
		Assert.True(H.Find("Btn_Conn#PNL_SERVER1").Info.Enabled);
		// While joined, the other panels' connect buttons are disabled; they come back only after
		// the disconnect.
		Assert.False(H.Find("Btn_Conn#PNL_SERVER2").Info.Enabled);

		H.Click("Btn_Conn#PNL_SERVER1");
		H.Wait(0.5f);
		Assert.Equal(NetworkPeerType.Disconnected, Network.peerType);
		Assert.Equal(0, H.Find("Btn_Conn#PNL_SERVER1").Info.U);
		Assert.True(H.Find("Btn_Conn#PNL_SERVER2").Info.Enabled);
		Assert.True(H.Find("Btn_HOST").Info.Enabled);

		H.Click("Btn_HOST");
		// Confirms hosting with the defaults, so BTN_START appears, and starting passes through a
		// yes/no dialog before character select.
		H.Click("Btn_OK");
		H.Click("BTN_START");
		Assert.Equal(eGAMEMODE.GM_YSENODLG, H.Game.CurrentMode.thisMode);
		H.Click("Btn_YES");
		Assert.Equal(eGAMEMODE.GM_CHARASELECT, H.Game.CurrentMode.thisMode);
	}
}
