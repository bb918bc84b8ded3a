/*
 * A network lobby that tests NAT ability, lists the master server's hosts in four party panels,
 * and lets the player host, join, leave or start a table. OnUpdate polls the connection test until
 * it settles, redraws the panels whenever the host list has entries, and requests a new list every
 * 10 seconds. Hosting goes through the GM_MEMBER dialog; statMEM records why that dialog was
 * opened, and OnModeReturned starts and registers the server only in the hosting case.
 * tohopoly.EntriedParty holds the party joined or hosted, with null meaning none.
 */
using UnityEngine;

public class GM_LOBBY : GameMode
{
    /// <summary>
    /// Starts far in the past, so the first OnUpdate requests the host list at once.
    /// </summary>
    private float lastHostListRequest = -1000;
    /// <summary>
    /// Seconds between automatic host list requests.
    /// </summary>
    private float hostListRefreshTimeout = 10;

    private ConnectionTesterStatus connectionTestResult = ConnectionTesterStatus.Undetermined;
    private string testMessage = "Undetermined NAT capabilities";
    private bool doneTesting = false;
    private float timeoutHostList;
    /// <summary>
    /// Set by TestConnection and passed to Network.InitializeServer when hosting.
    /// </summary>
    private bool useNat = false;
    /// <summary>
    /// True while a NAT punchthrough test runs after a blocked public port; timer holds its
    /// deadline.
    /// </summary>
    private bool probingPublicIP = false;

    TOHOPOLY tohopoly;
    /// <summary>
    /// Why GM_MEMBER was overlaid: 1 for first-run name entry, 2 for hosting, 0 otherwise.
    /// </summary>
    int statMEM;
    
    float timer;

    public GM_LOBBY() { UID = (int)eGAMEMODE.GM_LOBBY; }

    public override void OnStart()
    {
        tohopoly = (TOHOPOLY)gameMgr;
        // Starts the connection test; OnUpdate keeps polling it through TestConnection.
        connectionTestResult = Network.TestConnection();
        
        // MasterServer のIPとポートを強制的にここで指定
        // server.cs または 簡易server.pyを
        // 事前に実行しておく
        if ( gameMgr.sysInfo.srvIP != string.Empty)
        {
            // When srvIP is empty, the master server address and port are left as they are.
            MasterServer.ipAddress = gameMgr.sysInfo.srvIP;
            MasterServer.port      = gameMgr.sysInfo.srvPort;
        }
        // 何故か同社するかをここに書いたため
        // 初回に起動した時にMasterServer.RegisterHostが
        // ストールするので下記を追加しました
        if ( gameMgr.sysInfo.UserName == string.Empty)
        {
            // With statMEM at 1, OnModeReturned only resets the flag when the name dialog closes.
            statMEM = 1;
            OverlapMode( eGAMEMODE.GM_MEMBER, true);
            ((GM_MEMBER)gameMgr.CurrentMode).setMEMBER( gameMgr.getUserID());
        }
    }

    public override void OnUpdate()
    {
        gameMgr.AdditionalMsg = Network.peerType.ToString();
        
        /// TestingNetwork
        if (!doneTesting)
            TestConnection();
        
        // Spaceキーが押下げられたか？ & 『メニューに戻る(BACK)』ボタンが表示中か
        if ( Input.GetKey( KeyCode.Space) && getSpr("Btn_BACK").Info.Visible)
        {
            ChangeMode( eGAMEMODE.GM_TITLEMENU);
            return;
        }
        
        //------- ListView
        if ( MasterServer.PollHostList().Length>0)
        {
            // Redrawn on every frame while the polled list has entries; an empty list leaves the
            // panels as they were.
            dispMatchTable();
        }
        
        // Example: a request at 25 s makes the next automatic one come after 35 s. Btn_REFRESH
        // also restarts this clock through RefreshHostList.
        if (Time.realtimeSinceStartup > lastHostListRequest + hostListRefreshTimeout)
            RefreshHostList();
        
    }

    public override void OnLClick(object obj)
    {
        Sprite spr = (Sprite)obj;
        Debug.Log( spr.Info.Name);
        switch( spr.Info.getName())
        {
            case "Btn_BACK":
                // Drops any connection and master server registration before going back to the
                // title.
                Network.Disconnect();
                MasterServer.UnregisterHost();
                ChangeMode( eGAMEMODE.GM_TITLEMENU);
                break;
            case "Btn_HOST":
                // When the name dialog closes it returns to OnModeReturned, where statMEM 2 starts
                // the server.
                statMEM = 2;
                OverlapMode( eGAMEMODE.GM_MEMBER, true);
                ((GM_MEMBER)gameMgr.CurrentMode).setHOST();
                break;
            case "Btn_REFRESH":
                   
                RefreshHostList();
                break;
            case "BTN_START":
                // ホストの場合
                if ( tohopoly.EntriedParty != null) {
                    // Four entries start at once. Fewer open a yes/no dialog, and OnModeReturned
                    // starts only on a value of 0.
                    if ( tohopoly.EntriedParty.Count == 4) {
                        // エントリが4組ならば
                        ShiftCharaSelect();
                    }else{
                        // ４人以下なら確認ダイアログ
                        OverlapMode( eGAMEMODE.GM_YSENODLG, true);
                        ((GM_YSENODLG)gameMgr.CurrentMode).setText( "４人揃っていません。<BR>残りはコンピューター担当で始めますか？");
                    }
                }
                break;
            case "Btn_Conn":
                // A U of 0 takes the connect branch; any other value takes the disconnect branch.
                if( spr.Info.U == 0)
                {
                    Debug.Log( "Btn_Conn");
                    // Example: a panel whose mode is two past PNL_SERVER1, with the scrollbar at
                    // 3, reads data[5].
                    HostData[] data = MasterServer.PollHostList();
                    
                    // The panel sprite's mode tells which slot was clicked: PNL_SERVER1 is index
                    // 0. The index into PollHostList adds the scroll offset, as dispMatchTable does.
                    int target = (int)spr._gm.thisMode - (int)eGAMEMODE.PNL_SERVER1 + (int)getSpr("Ctrl_VScrBar").Info.Value;
                    Debug.Log( "Network.player " + Network.player);
                    Debug.Log( "Host= " + data[target].gameName + " comm= " + data[target].comment + " num= " + data[target].connectedPlayers);
                    NetworkConnectionError err = Network.Connect(data[target]);
                    Debug.Log( "Network.player " + Network.player);
                    Debug.Log( "nce " + err);
                    // Not joined: no message, no entry, the panels stay as they are.
                    if ( err != NetworkConnectionError.NoError)
                        break;
                    Debug.Log( "Host= " + data[target].gameName + " comm= " + data[target].comment + " num= " + data[target].connectedPlayers);
                    // 他のクライアントに入室を知らせる
                    gameMgr.networkView.RPC( "AddMember", RPCMode.All, gameMgr.sysInfo.UserName);
                    
                    // The entry keeps the host data and its name, which dispMatchTable compares to
                    // keep only this party's panel connectable.
                    tohopoly.EntriedParty = new PartyEntry();
                    tohopoly.EntriedParty.PartyName = data[target].gameName;
                    tohopoly.EntriedParty.setComment( data[target].comment);
                    tohopoly.EntriedParty.data = data[target];
                    
                    ((GM_PARTYPNL)gameMgr.GetMode( eGAMEMODE.PNL_SERVER1)).setConn( false);
                    ((GM_PARTYPNL)gameMgr.GetMode( eGAMEMODE.PNL_SERVER2)).setConn( false);
                    ((GM_PARTYPNL)gameMgr.GetMode( eGAMEMODE.PNL_SERVER3)).setConn( false);
                    ((GM_PARTYPNL)gameMgr.GetMode( eGAMEMODE.PNL_SERVER4)).setConn( false);

                    ((GM_PARTYPNL)spr._gm).setConnDisConn( false);
                    // Hosting is blocked while joined; the disconnect branch enables it again.
                    getSpr("Btn_HOST").setEnabled( false);
                    // Pauses 2 s before asking for a fresh host list.
                    gameMgr.Wait( 2f);
                    RefreshHostList();
           }else{
                    Debug.Log( "Btn_DisConn");
                    // Disconnecting and unregistering together cover both a joined client and a
                    // host closing its table.
                    Network.Disconnect();
                    MasterServer.UnregisterHost();

                    ((GM_PARTYPNL)spr._gm).setConnDisConn( true);
                    ((GM_PARTYPNL)gameMgr.GetMode( eGAMEMODE.PNL_SERVER1)).setConn( true);
                    ((GM_PARTYPNL)gameMgr.GetMode( eGAMEMODE.PNL_SERVER2)).setConn( true);
                    ((GM_PARTYPNL)gameMgr.GetMode( eGAMEMODE.PNL_SERVER3)).setConn( true);
                    ((GM_PARTYPNL)gameMgr.GetMode( eGAMEMODE.PNL_SERVER4)).setConn( true);
                    getSpr("Btn_HOST").setEnabled( true);
                    // Out of the party: a host that closed its table can host again, not start it.
                    tohopoly.EntriedParty = null;
                    getSpr("Btn_HOST").Info.Visible = true;
                    getSpr("BTN_START").Info.Visible = false;
                }
                break;
        }
    }

    private void ShiftCharaSelect()
    {
        Debug.Log( "Shift CharaSel");
        // The character select overlay becomes the current mode, so it is switched to multiplayer
        // right after.
        OverlapMode( eGAMEMODE.GM_CHARASELECT, true);
        ((GM_CHARASELECT)gameMgr.CurrentMode).setMultiMode();
    }

    void RefreshHostList()
    {
        // The request completes later, so the poll below returns the list already cached, which
        // may be the previous one. OnUpdate redraws once the new list arrives.
        MasterServer.RequestHostList(tohopoly.gameName);
        lastHostListRequest = Time.realtimeSinceStartup;
        
        HostData[] data = MasterServer.PollHostList();
        for ( int i = 0; i < data.Length; i++)
        {
            Debug.Log( "Host= " + data[i].gameName + " comm= " + data[i].comment + " num= " + data[i].connectedPlayers);
        }
    }
    
    public override void OnModeReturned(object obj)
    {
        base.OnModeReturned( obj);
        // Which overlaid mode just closed decides the action.
        switch( gameMgr.returnValue.From) {
        case eGAMEMODE.GM_MEMBER:
            if ( statMEM == 2) {
                                
                // ホストが立ち上げるのはここからだ
                Debug.Log( "OnModeReturned GM_MEMBER-Btn_HOST");
                // Accepts up to 4 connections on srvPort, using NAT punchthrough if the connection
                // test set useNat.
                Network.InitializeServer(4, gameMgr.sysInfo.srvPort, useNat);
                
                // コメント欄に バージョンを埋め込んでおく
                string comment = gameMgr.buildVersion + " " + gameMgr.sysInfo.TableExplain;
                // Registered under the game type tohopoly.gameName, the same one RefreshHostList
                // asks for, so other lobbies list this table.
                MasterServer.RegisterHost(tohopoly.gameName,
                                          gameMgr.sysInfo.TableName,
                                          comment);
                // ボタンon.off
                getSpr("Btn_HOST").Info.Visible = false;
                getSpr("BTN_START").Info.Visible = true;
                // エントリを自分で作っておく
                tohopoly.EntriedParty = new PartyEntry();
                // The entry has no host data yet. dispMatchTable attaches it when a listed host's
                // name matches TableName.
                tohopoly.EntriedParty.PartyName = gameMgr.sysInfo.TableName;
                tohopoly.EntriedParty.setComment( comment);
                // 他のクライアントに入室を知らせる
                gameMgr.networkView.RPC( "AddMember", RPCMode.All, gameMgr.sysInfo.UserName);
                dispMatchTable();
            }
            // Reset on every GM_MEMBER return, whether for hosting or for the first-run name.
            statMEM    =0;
            break;
        case eGAMEMODE.GM_YSENODLG:
            // Only a return value of 0 starts; any other value stays in the lobby.
            if ( gameMgr.returnValue.Value == 0)
            {
                // YesNoと質問して押されたのが決定を表す0?
                ShiftCharaSelect();
            }
            break;
        }
        
    }

    public void setText(string t)
    {
        getSpr( "DLG_TEXT").Info.Text = t;
        getSpr( "DLG_TEXT").Info.FontHeight = eFONTSIZE.FS_NORMAL;
    }
    
    void dispMatchTable()
    {
        HostData[] data = MasterServer.PollHostList();
     
        // Example: 6 hosts give a MaxValue of 2, and a scroll value of 2 shows hosts 2 to 5. With
        // 3 hosts, MaxValue is 0 and count is 3.
        getSpr( "Ctrl_VScrBar").Info.MaxValue = (data.Length<4)?0:data.Length-4;
        int table = (int)getSpr("Ctrl_VScrBar").Info.Value;
        int count = (data.Length<4)?data.Length:4;
        
        // 前のエントリを掃除する
        for ( int i = 0; i < 4; i++)
        {
            // All four panels are hidden first, so slots with no host stay hidden.
            Sprite spr = getSpr( "Pnl_Server" + (i+1));
            GM_PARTYPNL pnl = ((GM_PARTYPNL)gameMgr.GetMode( spr.Info.egm));
            pnl.setVisibleAll( false);
        }
        
        for( int i = 0; i < count; i++)
        {
            // table is the scroll offset, so slot i shows host i+table.
            HostData wk = data[ i+table];
            // フィルタ
            //NAT必要なホストをリストから隠す
            if ( tohopoly.filterNATHosts&&wk.useNat)
            {
                // A skipped host leaves its slot hidden, and later hosts do not move up into it.
                continue;
            }
            // Pnl_Server1のモードごとに情報を設定する
            Sprite spr = getSpr( "Pnl_Server" + (i+1));
            // Each slot sprite names its panel mode through Info.egm.
            GM_PARTYPNL pnl = ((GM_PARTYPNL)gameMgr.GetMode( spr.Info.egm));
            PartyEntry wpe = new PartyEntry();
            wpe.PartyName = wk.gameName;
            wpe.data = wk;
            wpe.setComment( wk.comment);
            pnl.setText( wpe);
            pnl.setVisibleAll( true);
            // setText enables the button again: while in a party only its own panel connects.
            if ( Network.peerType != NetworkPeerType.Disconnected && tohopoly.EntriedParty.PartyName != wk.gameName)
                pnl.setConn( false);
            
            // 入室処理を行わないと本パネルの情報が設定されない
            // 入室人数が表示されないHostの情報を出さなければいけない
            // dataを追加した結果 エントリ情報がなくなることがある
            // エントリ情報なり得るdataをつくらないといけない
            if ( Network.isServer /*ホストである*/
                 && tohopoly.EntriedParty != null
                 /*エントリが存在し*/
                 && tohopoly.EntriedParty.data == null
                 /*エントリのdataがないならば*/
                 && tohopoly.EntriedParty.PartyName == wk.gameName
                 /*エントリの部屋名とホストのゲーム名が一致したならば*/)
            {
                // This matches only once per entry, because setting data makes the check fail on
                // later redraws. Every panel loses its connect button and this one switches to
                // disconnect, as on a client join.
                Debug.Log( "Host= " + wk.gameName + " comm= " + wk.comment + " num= " + wk.connectedPlayers);
                // エントリに対してdataを付け加える
                tohopoly.EntriedParty.data = wk;
                
                ((GM_PARTYPNL)gameMgr.GetMode( eGAMEMODE.PNL_SERVER1)).setConn( false);
                ((GM_PARTYPNL)gameMgr.GetMode( eGAMEMODE.PNL_SERVER2)).setConn( false);
                ((GM_PARTYPNL)gameMgr.GetMode( eGAMEMODE.PNL_SERVER3)).setConn( false);
                ((GM_PARTYPNL)gameMgr.GetMode( eGAMEMODE.PNL_SERVER4)).setConn( false);
                pnl.setConnDisConn( false);
                
            }
        }
    }

    /// <summary>
    /// Both failure callbacks only log the error.
    /// </summary>
    private void OnFailedToConnectToMasterServer(NetworkConnectionError info)
    {
        Debug.Log( info);
    }

    private void OnFailedToConnect(NetworkConnectionError info)
    {
        Debug.Log( info);
    }
        
    private void TestConnection()
    {
        // Start/Poll the connection test, report the results in a label and 
        // react to the results accordingly
        connectionTestResult = Network.TestConnection();
        switch (connectionTestResult)
        {
            case ConnectionTesterStatus.Error: 
                testMessage = "Problem determining NAT capabilities";
                doneTesting = true;
                break;
            // Undetermined means the test is still running, so OnUpdate calls again on the next
            // frame.
            case ConnectionTesterStatus.Undetermined: 
                testMessage = "Undetermined NAT capabilities";
                doneTesting = false;
                break;
            case ConnectionTesterStatus.PublicIPIsConnectable:
                testMessage = "Directly connectable public IP address.";
                useNat = false;
                doneTesting = true;
                break;
                // This case is a bit special as we now need to check if we can 
                // circumvent the blocking by using NAT punchthrough
            case ConnectionTesterStatus.PublicIPPortBlocked:
                testMessage = "Non-connectble public IP address (port " +
                              gameMgr.sysInfo.srvPort + " blocked), running a server is impossible.";
                useNat = false;
                // If no NAT punchthrough test has been performed on this public 
                // IP, force a test
                if (!probingPublicIP)
                {
                    Debug.Log ("Testing if firewall can be circumvented");
                    connectionTestResult = Network.TestConnectionNAT();
                    probingPublicIP = true;
                    // The punchthrough test gets 10 s. While the status stays blocked past that
                    // deadline, NAT is turned on and testing ends.
                    timer = Time.time + 10;
                }
                // NAT punchthrough test was performed but we still get blocked
                else if (Time.time > timer)
                {
                    probingPublicIP = false;        // reset
                    useNat = true;
                    doneTesting = true;
                }
                break;
            // doneTesting is left false here, so the test repeats on every frame.
            case ConnectionTesterStatus.PublicIPNoServerStarted:
                testMessage = "Public IP address but server not initialized, "
                    + "it must be started to check server accessibility. Restart "
                        + "connection test when ready.";
                break;
            case ConnectionTesterStatus.LimitedNATPunchthroughPortRestricted: 
                Debug.Log("LimitedNATPunchthroughPortRestricted");
                testMessage = "Limited NAT punchthrough capabilities. Cannot "
                    + "connect to all types of NAT servers.";
                useNat = true;
                doneTesting = true;
                break;
            case ConnectionTesterStatus.LimitedNATPunchthroughSymmetric: 
                Debug.Log("LimitedNATPunchthroughSymmetric");
                testMessage = "Limited NAT punchthrough capabilities. Cannot " +
                    "connect to all types of NAT servers. Running a server "+
                        "is ill adviced as not everyone can connect.";
                useNat = true;
                doneTesting = true;
                break;
            case ConnectionTesterStatus.NATpunchthroughAddressRestrictedCone: 
            case ConnectionTesterStatus.NATpunchthroughFullCone: 
                Debug.Log("NATpunchthroughAddressRestrictedCone || NATpunchthroughFullCone");
                testMessage = "NAT punchthrough capable. Can connect to all "+
                    "servers and receive connections from all clients. Enabling "+
                        "NAT punchthrough functionality.";
                useNat = true;
                doneTesting = true;
                break;
            default:
                // doneTesting is unchanged here, so polling goes on.
                testMessage = "Error in test routine, got " + connectionTestResult;
                break;
        }
        Debug.Log (connectionTestResult+" "+probingPublicIP+" "+doneTesting);
    }
    
}
