/*
 * Runs the board screen of a property game: it lays out the track and assigns home cells, then
 * drives every turn through a status machine kept in tohopoly.gi.stat. OnUpdate calls calcStatus
 * once per frame, and calcStatus dispatches on that status to turn preparation, command wait,
 * step-by-step movement, pushing, and the purchase or toll on landing. Dialogs, dice, shop,
 * lottery and script scenes are opened with OverlapMode, and their results come back through
 * OnModeReturned, which sets the next status. Computer players decide purchases, branches, items,
 * land releases and trades with the COM_ and Think_ helpers, which compare values from
 * evalLandValue, evalAssetValue and the StreetOcpy table. All shared state lives in GI's player
 * and area lists, and the current player is always entry GI.nowTurn modulo the entry count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.IO;
using UnityEngine;
using TohoPolyEnum;

/// <summary>
/// ゲーム盤面
/// </summary>
public class GM_GAMEBOARD : GameMode
{
    public ArrayList sprCell = new ArrayList();

    /// <summary>
    /// The game manager cast to TOHOPOLY. OnStart assigns it first, and GI, isStory and the turn
    /// status in gi.stat are all read through it.
    /// </summary>
    private TOHOPOLY tohopoly;

    // マップの原点
    private const int CELL_LEFT = 96;
    /// <summary>
    /// Cell (ix, iy) is drawn at X = CELL_LEFT + ix * CELL_H_MGN - iy * CELL_LEFTBACK and Y =
    /// CELL_TOP + iy * CELL_V_MGN, so each row sits 50 px left of the row above it. CreateMapCell,
    /// setMapLocation, drawEffect, setPosCharaSpr and the dynamic sprite helpers all repeat this
    /// formula, so a layout change has to be made in all of them.
    /// </summary>
    private const int CELL_TOP = -40;
    // 土地の長さのサイズ
    private const int LAND_H = 64;
    /// <summary>
    /// These are offsets inside a cell. The ground image and value text sit LAND_V below the cell's
    /// top and roughly LAND_H to the right of its left edge, and LAND_H is also the side length of
    /// an item icon.
    /// </summary>
    private const int LAND_V = 120;
    // 一マスのサイズ
    private const int CELL_WIDTH = 256;
    /// <summary>
    /// Size of a CellOwner sprite. Half of each value gives the cell centre used by setMapLocation
    /// and the character anchor used in setPosCharaSpr.
    /// </summary>
    private const int CELL_HEIGHT = 160;

    // 一マス左に行く時の左のオフセット
    private const int CELL_LEFTBACK = 50;

    // 横のマスの間隔
    private const int CELL_H_MGN = 122;
    // 縦のマスの間隔
    private const int CELL_V_MGN = 122;

    // キャラクタの横、縦
    private const int CHARA_WIDTH = 100;
    /// <summary>
    /// CHARA_WIDTH centres a character sprite on its cell in setPosCharaSpr, and COM_ItemShop uses
    /// it to place the speech bubble.
    /// </summary>
    private const int CHARA_HEIGHT = 120;

    /// <summary>
    /// Set to GameWin or GameLose just before the result label opens. When GM_LABEL closes,
    /// OnModeReturned returns to the title only for these two values, and then resets this field to
    /// PrepareTurn.
    /// </summary>
    private eGameStatus resultStat;

    private int curLand = -1;

    /// <summary>
    /// The entry whose User is LOCALPLAYER, found in OnStart and again in LoadGameOperate. The shop
    /// purchase, the hidden-owner display and the game-over check act on this entry rather than on
    /// the player whose turn it is.
    /// </summary>
    private PlayerInfo userPlayer;
    /// <summary>
    /// Area ID clicked on the board during SelectRelease. It is kept until the yes/no dialog
    /// returns under AskRelease.
    /// </summary>
    private int releaseAreaId;
    /// <summary>
    /// Records which flow asked the user to release land: 0 for a toll on the user's own landing, 1
    /// for a push, 2 for CheckAllPower. AskRelease uses it to choose the status to resume. When it
    /// is not 0, the refund goes to the living local player instead of the turn's player.
    /// </summary>
    private int ReleaseMode;

    // 押し出し番号
    private int PushChara;

    // シナリオラベル名
    private string AdvLabel;

    // ポップアップを常に表示するかのフラグ
    private bool alwaysPopup = false;

    // 常に表示するテキスト
    private string alwaysText;

    // Systemダイアログへ飛ぶためのフラグ
    private int bTrigSysCfg;

    // 各アイテムのプレイヤー使用料
    private int[] ItemCost = new int[] { 50, 100, 100, 50, 200, 50, 50, 50, 50, 50, 50, 50, 50, 50, 50, 50, 50, 150 };

    // チート
    private int cheatDice = -1;

    // 地震用地域番号
    private int Earthquake;

    // エリア選択モード
    // 0 : 自分
    // 1 : Player側
    // 2 : Com側
    private int AreaSelectMode;

    /// <summary>
    /// Negotiation state shared by the board, GM_NEGO and the COM helpers. trd1 and trd2 are chara
    /// IDs, trdA1 and trdA2 are lists of area IDs, and trdMP1 and trdMP2 are power amounts. Trade
    /// gives trdA1's areas and trdMP1 power from trd1 to trd2, and trdA2's areas and trdMP2 power
    /// from trd2 to trd1. On the board, AreaSelectMode 1 adds clicked areas to trdA1 and mode 2
    /// adds them to trdA2.
    /// </summary>
    private int trd1;
    private int trdMP1;
    private int trd2;
    private int trdMP2;
    private ArrayList trdA1;
    private ArrayList trdA2;

    // コンピュータ同士のトレード発生か
    private bool bComTraded = false;

    // 待ち後に切り替えるステータスと時刻
    private eGameStatus waitStat;
    /// <summary>
    /// WaitStat stores an absolute Time.time deadline in seconds here. The Wait case of calcStatus
    /// switches to waitStat once Time.time passes it.
    /// </summary>
    private float waitTime;

    // 各キャラクタの地域占有度
    private float[,] StreetOcpy = new float[4, 13];

    /// <summary>
    /// ゲーム基本情報取得
    /// </summary>
    private GameInfo GI { get { return tohopoly.gi; } }

    /// <summary>
    /// ストーリーモードか
    /// </summary>
    private bool isStory { get { return tohopoly.gi.gameMode == 1; } }

	/// <summary>
	/// 初期化
	/// </summary>
    public override void OnStart()
    {
        // GI and isStory both dereference tohopoly, so this assignment has to come before anything
        // else in OnStart.
        tohopoly = (TOHOPOLY)gameMgr;

        // メモリ上のテクスチャを一旦解放しておく
        Resources.UnloadUnusedAssets();

        // A new game builds all board state in this branch. A loaded game already has that state
        // in gi, so the else branch only finds the local player, and LoadGameOperate, called
        // further down, redraws the board from it.
        if (!gameMgr.LoadGame)
        {
            // ステータス初期化
            tohopoly.gi.nowTurn = 0;

            // ADVオペレーション行
            tohopoly.gi.advLine = -1;

            // PrepareTurn is the entry state of calcStatus's machine; on the first frame it sets
            // up turn 0's player.
            tohopoly.gi.stat = eGameStatus.PrepareTurn;

            getSpr("FONT").Info.Text = " ";
            getSpr("FONT").Info.FontHeight = eFONTSIZE.FS_HUGE;
            
            // 御籤金額を初期化
            tohopoly.gi.mikujiCost = new ArrayList();
            // Adds one counter per lottery outcome, each starting at 0. OnModeReturned raises an
            // outcome's counter every time that outcome fires, and the amount it moves is counter
            // × 100, so repeated draws of the same outcome grow larger.
            for (int i = 0; i < (int)eGB_Const.MAX_MIKUJI; i++)
            {
                GI.mikujiCost.Add(0);
            }

            // アイテムの値段を入れるリストを作成
            tohopoly.gi.itemCost = new ArrayList();
            // Sets the starting shop prices, copied from ItemCost by item id. Each purchase adds
            // the base step from ItemCost to the entry in gi.itemCost. This reads ItemCost up to
            // index MAX_ITEMTYPE - 1, so MAX_ITEMTYPE must not exceed its 18 entries.
            for (int i = 0; i < (int)eGB_Const.MAX_ITEMTYPE; i++)
            {
                GI.itemCost.Add(ItemCost[i]);
            }

            // 地域情報を移す
            GI.areaInfo.Clear();
            // Copies the area definition references into gi.areaInfo; the next loop then sets
            // every area's Value (upgrade level) to 0, so modifying an area through gi later also
            // modifies the definition object.
            for (int i = 0; i < tohopoly.areaInfo.Length; i++)
            {
                GI.areaInfo.Add(tohopoly.areaInfo[i]);
            }

            // 地域の所有者を初期化
            for (int i = 0; i < GI.areaInfo.Count; i++)
            {
                ((AreaInfo)GI.areaInfo[i]).Value = 0;
            }

            // キャラの初期位置を決める
            ArrayList nowrest = new ArrayList();
            // A non-negative entry j of tohopoly.Cell is an index into areaInfo, and j itself
            // gives the map position x = j % MapWidth, y = j / MapWidth. On entry, an area's Owner
            // holds a mask of players allowed to start there, with bit (ID - 1) for each. This
            // pass reduces that mask to one owning ID, or to 0.
            for (int j = 0; j < tohopoly.Cell.Length; j++)
            {
                if (tohopoly.Cell[j] != -1)
                {
                    bool bFindOwner = false;
                    int nowCell = tohopoly.Cell[j];
                    AreaInfo areainfo = (AreaInfo)GI.areaInfo[nowCell];
                    // mapx and mapy are filled only here. thinkNoOwner's callers, BuildItem and
                    // every drawEffect call made at an area's position read them later.
                    areainfo.mapx = j % (int)eDefaultInfo.MapWidth;
                    areainfo.mapy = j / (int)eDefaultInfo.MapWidth;

                    for (int i = 0; i < GI.entryInfo.Count; i++)
                    {
                        PlayerInfo info = (PlayerInfo)GI.entryInfo[i];
                        // Sets the usable dice count to the full count and clears the forced stop.
                        // This runs once per board cell, but always writes the same values.
                        info.DiceUseNum = info.DiceNum;
                        info.ForcedStop = false;

                        // ユーザを探す
                        if (info.User == (int)ePLAYERTYPE.LOCALPLAYER)
                        {
                            tohopoly.gi.userID = info.ID;
                            userPlayer = info;
                        }

                        // Shift binds more loosely than subtraction, so this is 1 << (ID - 1); ID
                        // 3 tests bit 4.
                        int charaBit = 1 << info.ID - 1;

                        if ((areainfo.Owner & charaBit) != 0)
                        {
                            // 28672 equals 0x7000, the marker OR-ed in below when a player claims
                            // the cell. Below it the cell is still unclaimed and the first
                            // matching player takes it. At or above it, a later matching player is
                            // queued in nowrest and placed on another cell after the scan.
                            if (areainfo.Owner < 28672)
                            {
                                bFindOwner = true;
                                Debug.Log("Owner's area" + areainfo.Name + " charaID " + info.ID);
                                // 本拠地
                                info.IncomePoint = areainfo.ID;
                                // 位置を決める
                                info.X = (short)(j % (int)eDefaultInfo.MapWidth);
                                info.Y = (short)(j / (int)eDefaultInfo.MapWidth);
                                info.StartX = info.X;
                                info.StartY = info.Y;
                                // 持ち主をマークする
                                areainfo.Owner = info.ID;
                                // The marker makes any further match in this inner loop fail the
                                // test above. The mask after the loop strips it again, keeping
                                // only the claimer's ID.
                                areainfo.Owner |= 0x7000;
                                areainfo.invisible = info.InvisiArea;
                                Debug.Log("Chara set pos = " + info.X + " " + info.Y);
                            }
                            else
                            {
                                // Stores the entry index and area index, so the deferred player
                                // can be placed once every cell has been scanned.
                                nowrest.Add(new Pair(i, nowCell));
                            }
                        }
                    }

                    // 本拠地判定されなかったエリアは消す
                    areainfo.Owner &= 0xfff;
                    // The 0xfff mask keeps the claimer's ID. If no player claimed this cell,
                    // leftover candidate bits would read as an owner, so they are cleared and the
                    // area starts unowned.
                    if (!bFindOwner)
                    {
                        if (areainfo.Owner > 0)
                        {
                            ((AreaInfo)GI.areaInfo[nowCell]).Owner = 0;
                        }
                    }
                }
            }

            // 重なっているキャラがいたら次に近いところに配置
            foreach (Pair pair in nowrest)
            {
                // This runs after the full scan, so every claimed home is already marked when
                // getNextNoOwner looks for a free cell. A negative IncomePoint means the player
                // got no home in the scan.
                PlayerInfo info = (PlayerInfo)GI.entryInfo[pair.Value1];

                if (info.IncomePoint < 0)
                {
                    // Follows the track from the contested cell to the first unowned area whose
                    // Income is not negative. If none is found, the player is left without a home
                    // and keeps their previous position.
                    AreaInfo nextOwner = getNextNoOwner(pair.Value2);
                    if (nextOwner == null)
                    {
                        continue;
                    }
                    Debug.Log("next Owner's area" + nextOwner.Name + " charaID " + info.ID);

                    info.IncomePoint = nextOwner.ID;

                    // 位置を決める
                    info.X = (short)nextOwner.mapx;
                    info.Y = (short)nextOwner.mapy;
                    info.StartX = info.X;
                    info.StartY = info.Y;

                    // 持ち主をマークする
                    nextOwner.Owner = info.ID;
                    // Owner gets the plain ID here. The marker was only needed during the scan
                    // above.
                    nextOwner.invisible = info.InvisiArea;

                    Debug.Log("Chara set next pos = " + info.X + " " + info.Y);
                }
            }
        }
        else
        {
            // ユーザを探す
            for (int i = 0; i < GI.entryInfo.Count; i++)
            {
                // For a loaded game, only userID and userPlayer are set here; all other player and
                // area state is already in gi.
                PlayerInfo info = (PlayerInfo)GI.entryInfo[i];
                if (info.User == (int)ePLAYERTYPE.LOCALPLAYER)
                {
                    tohopoly.gi.userID = info.ID;
                    userPlayer = info;
                }
            }
        }

        // ストーリーか
        if (isStory)
        {
            // Story mode loads the script file for the local character before any trigger is
            // checked.
            LoadScn();
        }

        // タイトルボタン無効化
        getSpr("Btn_Title").setEnabled(false);
        // Hidden at the start. waitCommand shows it again whenever the local player is waiting for
        // a command.
        getSpr("Btn_Title").Info.Visible = false;

        // ポイント表示を消しつつ、
        // エントリー番号をキー番号にして画像を表示する。
        for (int i = 0; i < GI.entryInfo.Count; i++)
        {
            // Texture slot CharaTip + 1-based entry number is loaded from the file named by the
            // chara ID. For example, if entry 0 is chara 7, slot CharaTip001 holds
            // CharaTip007.png. CreateMapCell and updateCell use these entry-numbered slots for
            // owner flags.
            int plid = ((PlayerInfo)GI.entryInfo[i]).ID;
            int cid = i + 1;
            Debug.Log("キャラ由来テクスチャ " + i + " : " + cid);
            string texname = "CharaTip" + (i + 1).ToString("D3");
            tohopoly._ReloadTexture(plid, texname, "CharaTip" + plid.ToString("D3") + ".png");
            getSpr("Chara" + (i + 1)).Texture = (Texture2D)gameMgr.SM.texCtrl.texlist[texname];

            // スコアパネルのテクスチャも入れるためにキャラIDを明示的に探す
            for (int j = 0; j < GI.entryInfo.Count; j++)
            {
                if (((PlayerInfo)GI.entryInfo[j]).ID == plid)
                {
                    // Finds the entry with this chara ID again, so the score panel shows the same
                    // entry-numbered texture as the character sprite.
                    getSpr("ScorePanel" + (j + 1)).Texture = (Texture2D)gameMgr.SM.texCtrl.texlist[texname];
                }
            }
        }

        // 持ち金が1万以上かの判定
        for (int i = 0; i < GI.entryInfo.Count; i++)
        {
            // Recomputes every player's Mana (total land value) from owned areas. Home cells were
            // assigned above without touching it.
            evalPlayerAsset(((PlayerInfo)GI.entryInfo[i]).ID);
        }

        // アイテムにマウスを乗せた時のイベント設定
        for (int i = 1; i <= (int)eGB_Const.MAX_ITEM; i++)
        {
            // Item1 to ItemN all share the same hover handlers, which move the ItemCur highlight
            // over the hovered slot.
            getSpr("Item" + i).OnMouseHover = ItemOnMouseHover;
            getSpr("Item" + i).OnMouseOut = ItemOnMouseOut;
        }

        // 盤面作成
        BuildScreen();

        // アイテム配置
        BuildItem();

        // スコアを更新
        updateScore();

        // ロードされて始まった場合はオペレーションを復元
        if (gameMgr.LoadGame)
        {
            // Runs after BuildScreen, because it redraws every CellOwner and CellValue sprite and
            // restores item sprites, and those sprites must exist first.
            LoadGameOperate();
        }

        // ダイス操作と交渉はターン開始まで無効にしておく
        getSpr("DiceBtn").setEnabled(false);
        // Both buttons stay disabled until waitCommand enables them for the local player.
        getSpr("ToolBtn1").setEnabled(false);

        getSpr("Map").OnMouseMove = MapOnMouseMove;

        // BGM停止
        gameMgr.StopBgm();

        // 再生するBGMを決める
        if ((GI.userID < tohopoly.BGM.Length) && tohopoly.BGM[GI.userID].isExist())
        {
            // The BGM index is the local player's chara ID. An ID past the end of the list, or an
            // entry with no track, falls back to the last entry.
            gameMgr.bgmInfo = tohopoly.BGM[GI.userID];
        }
        else
        {
            // 無ければ最後のBGMを再生
            gameMgr.bgmInfo = tohopoly.BGM[tohopoly.BGM.Length - 1];
        }

        // フェードインのタイミングを調整する
        gameMgr.bgmInfo.inTime = 0.0f;
        gameMgr.bgmInfo.outTime = 0.0f;
        gameMgr.PlayBgm();

        // StreetOcpy has to be filled before the first turn, because setFlags, evalAssetValue and
        // isComplete read it before any purchase or trade calls evalStreet again.
        evalStreet();

    }// void OnStart()

    /// <summary>
    /// 毎フレーム処理
    /// </summary>
    public override void OnUpdate()
    {
        // A click on Btn_Title or the Menu key sets this to 1. This pass raises it to 2, and the
        // next pass resets it and opens the system dialog, so the dialog opens one frame after the
        // screenshot request.
        if (bTrigSysCfg > 0)
        {
            if (bTrigSysCfg > 1)
            {
                bTrigSysCfg = 0;
                OverlapMode(eGAMEMODE.GM_SYSDLG, true);
            }
            bTrigSysCfg++;
        }

        // ゲームのステータス管理

        calcStatus();

        // Shows the current status name through gameMgr.AdditionalMsg.
        gameMgr.AdditionalMsg = "stat:" + tohopoly.gi.stat;

        // キャラの位置を決める
        for (int i = 0; i < GI.entryInfo.Count; i++)
        {
            // Character sprites are positioned only through setPosCharaSpr, from each player's X
            // and Y, every frame. Game logic therefore only changes coordinates, and a move made
            // in calcStatus is drawn in the same frame.
            setPosCharaSpr(i);
        }


        // ポップアップを常に表示するフラグがONならポップアップを常に表示
        // 土地のポップアップでなければ非表示
        if (alwaysPopup)
        {
            // While a board selection is pending (alwaysPopup), the popup stays visible. Otherwise
            // it is hidden whenever the cursor is over a sprite whose name does not contain
            // "Cell", so the text written by CellOnHover stays up only while a cell is hovered.
            getSpr("Popup").Info.Visible = true;
            getSpr("PopupMsg").Info.Visible = true;
        }
        else
        {
            if ((gameMgr.nowSprite != null) && (gameMgr.nowSprite.Info.Name.IndexOf("Cell") < 0))
            {
                getSpr("Popup").Info.Visible = false;
                getSpr("PopupMsg").Info.Visible = false;
            }
        }

        // ダイス出目を決める
        if (gameMgr.isDebugMode())
        {
            // キーボードで数値を入れて、指定の出目を出す
            if (Input.GetKey("2"))
            {
                // Only when gameMgr.isDebugMode() is true: holding a digit key stores that total
                // in cheatDice for the next roll, with 0 meaning 10. GetKey is true on every frame
                // the key is held.
                cheatDice = 2;
            }
            if (Input.GetKey("3"))
            {
                cheatDice = 3;
            }
            if (Input.GetKey("4"))
            {
                cheatDice = 4;
            }
            if (Input.GetKey("5"))
            {
                cheatDice = 5;
            }
            if (Input.GetKey("6"))
            {
                cheatDice = 6;
            }
            if (Input.GetKey("7"))
            {
                cheatDice = 7;
            }
            if (Input.GetKey("8"))
            {
                cheatDice = 8;
            }
            if (Input.GetKey("9"))
            {
                cheatDice = 9;
            }
            if (Input.GetKey("0"))
            {
                cheatDice = 10;
            }

            // アイテムを無理やり入手
            if (Input.GetKey(KeyCode.F1))
            {
                ((PlayerInfo)GI.entryInfo[GI.nowTurn % GI.entryInfo.Count]).item[0] = 1;
            }
            // F1 to F6 overwrite item slot 0 of the turn's player with item 1, 2, 3, 4, 5 or 17.
            if (Input.GetKey(KeyCode.F2))
            {
                ((PlayerInfo)GI.entryInfo[GI.nowTurn % GI.entryInfo.Count]).item[0] = 2;
            }
            if (Input.GetKey(KeyCode.F3))
            {
                ((PlayerInfo)GI.entryInfo[GI.nowTurn % GI.entryInfo.Count]).item[0] = 3;
            }
            if (Input.GetKey(KeyCode.F4))
            {
                ((PlayerInfo)GI.entryInfo[GI.nowTurn % GI.entryInfo.Count]).item[0] = 4;
            }
            if (Input.GetKey(KeyCode.F5))
            {
                ((PlayerInfo)GI.entryInfo[GI.nowTurn % GI.entryInfo.Count]).item[0] = 5;
            }
            if (Input.GetKey(KeyCode.F6))
            {
                ((PlayerInfo)GI.entryInfo[GI.nowTurn % GI.entryInfo.Count]).item[0] = 17;
            }

            // パワーを無理やり変更
            if (Input.GetKey(KeyCode.F12))
            {
                ((PlayerInfo)GI.entryInfo[GI.nowTurn % GI.entryInfo.Count]).MPower = 0;
            }
            // Keypad plus and minus change the turn's player's power by 10 on every frame they are
            // held, and F12 sets it to 0.
            if (Input.GetKey(KeyCode.KeypadPlus))
            {
                ((PlayerInfo)GI.entryInfo[GI.nowTurn % GI.entryInfo.Count]).MPower += 10;
            }
            if (Input.GetKey(KeyCode.KeypadMinus))
            {
                ((PlayerInfo)GI.entryInfo[GI.nowTurn % GI.entryInfo.Count]).MPower -= 10;
            }

            // 香霖堂へ行く
            if (Input.GetKey(KeyCode.F11))
            {
                // F11 opens the shop overlay showing 100 power, without going through the ItemShop
                // status.
                OverlapMode(eGAMEMODE.GM_KORIN, true);
                ((GM_KORIN)gameMgr.CurrentMode).setMPower(100);
            }
        }
        

        // ダイスショートカットキー
        if ((Input.GetKey(KeyCode.Space)) && (getSpr("DiceBtn").Info.Visible))
        {
            // Space acts like the dice button whenever the button is visible; DiceBtnFunc itself
            // does nothing unless the status is WaitCommand.
            DiceBtnFunc(GI.nowTurn % GI.entryInfo.Count);
        }

        // タイトルへ戻るショートカットキー
        if (Input.GetKey(KeyCode.Menu)) 
        {
            if (getSpr("Btn_Title").Info.Visible)
            {
                // Same steps as clicking Btn_Title: save a screenshot, wait half a second, then
                // let bTrigSysCfg open the system dialog. On Android the path prefix is empty, so
                // the file path starts at /TohoSave.
                string path = Application.persistentDataPath;
                if (Application.platform == RuntimePlatform.Android)
                {
                    path = string.Empty;
                }
                Debug.Log(path);
                Application.CaptureScreenshot(path + "/TohoSave/temp.",1);
                gameMgr.Wait(0.5f);
                bTrigSysCfg = 1;
            } 
        }

        // マップのスクロール キーボードショートカット
        if (getSpr("DiceBtn").Info.Visible)
        {
            // Ctrl with an arrow key scrolls the map 32 px per frame. Up adds 32 to Y, Right
            // subtracts 32 from X, and so on. The result is clamped so X stays between idWidth
            // minus the map width and 0; for example, a 2000 px wide map on a 1280 px screen keeps
            // X between -720 and 0.
            if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
            {
                Vector3 dir = Vector3.zero;
                if (Input.GetKey(KeyCode.UpArrow))
                {
                    dir.y = 32;
                }
                if (Input.GetKey(KeyCode.RightArrow))
                {
                    dir.x = -32;
                }
                if (Input.GetKey(KeyCode.DownArrow))
                {
                    dir.y = -32;
                }
                if (Input.GetKey(KeyCode.LeftArrow))
                {
                    dir.x = 32;
                }
                Sprite map = getSpr("Map");
                int nx = map.Info.X + (int)dir.x;
                int ny = map.Info.Y + (int)dir.y;
                if (0 < nx)
                {
                    nx = 0;
                }
                if (nx < -(getSpr("Map").Info.Width - gameMgr.idWidth))
                {
                    nx = gameMgr.idWidth - getSpr("Map").Info.Width;
                }

                if (0 < ny)
                {
                    ny = 0;
                }
                if (ny < -(getSpr("Map").Info.Height - gameMgr.idHeight))
                {
                    ny = gameMgr.idHeight - getSpr("Map").Info.Height;
                }
                map.Info.X = nx;
                map.Info.Y = ny;
                map.updateChildPosition();
            }
        }
    }

    /// <summary>
    /// ダイスロールモードへ切り替え
    /// </summary>
    public void DiceBtnFunc(int plturn)
    {
        // Acts only in WaitCommand. The forced total passed to setCheat is chosen in this order of
        // precedence: debug cheatDice first, then a reserved talisman roll, then with AutoDice a
        // CheckRoute distance. setCheat(-1) leaves the dice free.
        if (tohopoly.gi.stat == eGameStatus.WaitCommand)
        {
            OverlapMode(eGAMEMODE.GM_ROLLDICE, true);

            // The title button is hidden as soon as a roll starts, so the system menu cannot open
            // mid-move.
            getSpr("Btn_Title").setEnabled(false);
            getSpr("Btn_Title").Info.Visible = false;

            // ダイス数設定
            PlayerInfo p = (PlayerInfo)GI.entryInfo[plturn];
            Debug.Log("Ply Dice num = " + p.DiceNum);
            ((GM_ROLLDICE)gameMgr.CurrentMode).setDiceNum(p.DiceUseNum);

            // イカサマ予約がなければ、ルートチェック
            if (p.ReservedDice < 0)
            {
                // AutoDice asks CheckRoute for a distance that lands on an unowned cell, or -1
                // when none is in reach.
                if (p.AutoDice)
                {
                    ((GM_ROLLDICE)gameMgr.CurrentMode).setCheat(CheckRoute(p.X, p.Y));
                }
                else
                {
                    ((GM_ROLLDICE)gameMgr.CurrentMode).setCheat(-1);
                }
            }
            else
            {
                // 予約してあったら採用して消す
                ((GM_ROLLDICE)gameMgr.CurrentMode).setCheat(p.ReservedDice);
                // A reservation is used once and cleared as soon as it is passed to the dice.
                p.ReservedDice = -1;
            }

            // イカサマボタン
            if (cheatDice > 0)
            {
                ((GM_ROLLDICE)gameMgr.CurrentMode).setCheat(cheatDice);
                // The debug total is used once, and it overrides both the reservation and the
                // route.
                cheatDice = -1;
            }
        }
    }

    /// <summary>
    /// ボタンクリック時の処理
    /// </summary>
    public override void OnLClick(object obj)
    {
        Sprite sprleft = (Sprite)obj;
        Debug.Log(sprleft.Info.Name);
        int plturn = GI.nowTurn % GI.entryInfo.Count;

        // The click is dispatched on the sprite's fixed name. Item1 to Item4 map to item slots 0
        // to 3, from the digit after "Item".
        switch (sprleft.Info.getName())
        {
            case "DiceBtn":
                // ダイス開始
                DiceBtnFunc(plturn);
                break;
            
            case "Btn_Title":
                // Saves a screenshot to TohoSave/temp. under persistentDataPath (with no prefix on
                // Android). Setting bTrigSysCfg to 1 then opens the system dialog on a later
                // frame.
                string path = Application.persistentDataPath;
                if (Application.platform == RuntimePlatform.Android)
                {
                    path = string.Empty;
                }
                Application.CaptureScreenshot(path + "/TohoSave/temp.",1);
                bTrigSysCfg = 1;
                break;
            case "Item1":
            case "Item2":
            case "Item3":
            case "Item4":
                ItemOnLClick(plturn, int.Parse(sprleft.Info.getName().Substring(4)) - 1);
                break;
            case "PopupBtn":
                // Ends a board selection without choosing. From a negotiation pick (AreaSelectMode
                // not 0), it reopens GM_NEGO with the current proposal. From a sanctify pick, it
                // skips straight to the power check.
                getSpr("PopupBtn").Info.Visible = false;
                alwaysPopup = false;
                // 交渉の土地選択からの場合は交渉画面へ戻る
                if (AreaSelectMode != 0)
                {
                    tohopoly.gi.stat = eGameStatus.NegoOpen;
                    OverlapMode(eGAMEMODE.GM_NEGO, true);
                    // トレード要求発生中であれば、追加マークがつけられてるようにする
                    ((GM_NEGO)gameMgr.CurrentMode).setPropose(trd1, trdA1, trdMP1, trd2, trdA2, trdMP2);
                }
                else
                {
                    tohopoly.gi.stat = eGameStatus.CheckAllPower;
                    updateScore();
                }
                break;
            case "ToolBtn1":
                // Starts a negotiation from the board. The turn's player is trd1, the partner trd2
                // is still 0, and both area lists and amounts are empty. The partner is fixed
                // later by the first area picked on the other side.
                tohopoly.gi.stat = eGameStatus.NegoOpen;
                
                OverlapMode(eGAMEMODE.GM_NEGO, true);
                trd1 = ((PlayerInfo)GI.entryInfo[plturn]).ID;
                trdA1 = new ArrayList();
                trdMP1 = 0;
                // 盤面からの場合は、Trd2が自動で判定される
                trd2 = 0;
                trdA2 = new ArrayList();
                trdMP2 = 0;
                ((GM_NEGO)gameMgr.CurrentMode).ClearTradeInfo();
                ((GM_NEGO)gameMgr.CurrentMode).setPropose(trd1, trdA1, trdMP1, trd2, trdA2, trdMP2);
                break;
        }

        // セルのオーナーで押されたケース
        if (sprleft.Info.Name.IndexOf("CellOwner") == 0)
        {
            // 解放する時
            if (tohopoly.gi.stat == eGameStatus.SelectRelease)
            {
                // Cell flag names are "CellOwner" plus a 3-digit area ID. "CellOwner" has 9
                // characters, so Substring(9, 3) gives the ID: "CellOwner012" gives 12.
                int resId = int.Parse(sprleft.Info.getName().Substring(9, 3));
                AreaInfo areainfo = (AreaInfo)GI.areaInfo[resId];

                // Only areas owned by the local player can be chosen for release. The choice is
                // confirmed in GM_YSENODLG and applied under AskRelease.
                if (areainfo.Owner == GI.userID)
                {
                    tohopoly.gi.stat = eGameStatus.AskRelease;
                    alwaysPopup = true;
                    releaseAreaId = resId;

                    OverlapMode(eGAMEMODE.GM_YSENODLG, true);
                    ((GM_YSENODLG)gameMgr.CurrentMode).setText("この土地を開放しますか？");
                }
            }


            // 地鎮・交渉の土地選択で押された時
            if (tohopoly.gi.stat == eGameStatus.SelectArea)
            {
                // 地鎮
                if (AreaSelectMode == 0)
                {
                    int resId = int.Parse(sprleft.Info.getName().Substring(9, 3));
                    AreaInfo areainfo = (AreaInfo)GI.areaInfo[resId];


                    // Sanctifying requires the user's own cell and a level below 6, and more
                    // power than the clicked cell's price, as isEnoughMPower asks on purchase.
                    if ((areainfo.Owner == GI.userID) && (areainfo.Value < 6))
                    {
                        // Cost is NowValue × BuyRate, taken before Value is raised by BuyPower.
                        // For example, NowValue 120 with BuyRate 2 costs 240, so MPower must be at
                        // least 241.
                        int ply = GI.nowTurn % GI.entryInfo.Count;
                        if (areainfo.NowValue() * ((PlayerInfo)GI.entryInfo[ply]).BuyRate < ((PlayerInfo)GI.entryInfo[ply]).MPower)
                        {
                            PlayerInfo info = (PlayerInfo)GI.entryInfo[ply];
                            info.MPower -= (short)(areainfo.NowValue() * info.BuyRate);
                            areainfo.Value += info.BuyPower;

                            // Mana is recomputed for the owner because NowValue changed with
                            // Value.
                            evalPlayerAsset(areainfo.Owner);

                            getSpr("PopupBtn").Info.Visible = false;
                            drawEffect(areainfo.mapx, areainfo.mapy, 1);
                            updateCell(areainfo.ID);
                            // Moves on to CheckAllPower, which ends the turn once every living
                            // player has non-negative power.
                            tohopoly.gi.stat = eGameStatus.CheckAllPower;
                            alwaysPopup = false;
                            updateScore();
                        }
                    }
                }
                else
                {
                    // A negotiation pick. Each list holds at most 5 area IDs with no repeats, and
                    // a clicked area is accepted only if it belongs to that side's player. A click
                    // that is rejected leaves the board in SelectArea.
                    int resId = int.Parse(sprleft.Info.getName().Substring(9, 3));
                    AreaInfo areainfo = (AreaInfo)GI.areaInfo[resId];
                    bool bFound = false;

                    if (areainfo.Owner != 0)
                    {
                        // 今の交渉キャラ
                        int nowpl = trd1;

                        if (AreaSelectMode == 2)
                        {
                            // 初回にCom側が決定
                            if (trd2 == 0)
                            {
                                // On the other side, the first clicked owned area fixes trd2 to
                                // that area's owner, so every later pick on that side must belong
                                // to the same player.
                                trd2 = areainfo.Owner;
                            }
                            nowpl = trd2;
                        }

                        // 相手が未定
                        if (nowpl == 0)
                        {
                            // When nowpl is still 0, any area not owned by the turn's player is
                            // accepted.
                            PlayerInfo thisply = ((PlayerInfo)GI.entryInfo[plturn]);

                            // 他人の土地しか押せない
                            if (areainfo.Owner != thisply.ID)
                            {
                                if ((AreaSelectMode == 1) && (trdA1.Count < 5) && (!isContainValue(trdA1, areainfo.ID)))
                                {
                                    trdA1.Add((int)areainfo.ID);
                                    bFound = true;
                                }
                                if ((AreaSelectMode == 2) && (trdA2.Count < 5) && (!isContainValue(trdA2, areainfo.ID)))
                                {
                                    trdA2.Add((int)areainfo.ID);
                                    bFound = true;
                                }
                            }
                        }
                        else
                        {
                            // 当事者の土地しか押せない
                            if (areainfo.Owner == nowpl)
                            {
                                if ((AreaSelectMode == 1) && (trdA1.Count < 5) && (!isContainValue(trdA1, areainfo.ID)))
                                {
                                    trdA1.Add((int)areainfo.ID);
                                    bFound = true;
                                }
                                if ((AreaSelectMode == 2) && (trdA2.Count < 5) && (!isContainValue(trdA2, areainfo.ID)))
                                {
                                    trdA2.Add((int)areainfo.ID);
                                    bFound = true;
                                }
                            }
                        }

                        // After an accepted pick, the board goes back to GM_NEGO showing the
                        // updated lists.
                        if (bFound)
                        {
                            alwaysPopup = false;
                            tohopoly.gi.stat = eGameStatus.NegoOpen;
                            OverlapMode(eGAMEMODE.GM_NEGO, true);
                            // 追加マークがつけられてるようにする
                            ((GM_NEGO)gameMgr.CurrentMode).setPropose(trd1, trdA1, trdMP1, trd2, trdA2, trdMP2);
                        }
                    }
                }
            }

            // 地域ブレイク物による破壊
            if (tohopoly.gi.stat == eGameStatus.SelectStreet)
            {
                int resId = int.Parse(sprleft.Info.getName().Substring(9, 3));
                AreaInfo areainfo = (AreaInfo)GI.areaInfo[resId];

                // Affiliation 0 is not a street and cannot be chosen. The street number waits in
                // Earthquake until the yes/no dialog returns under AskingEarthquake. The street's
                // display name is read from langMsg at index Earthquake + 31.
                if (areainfo.Affiliation > 0)
                {
                    Earthquake = areainfo.Affiliation;
                    tohopoly.gi.stat = eGameStatus.AskingEarthquake;

                    // 地域の名前を抜き出す
                    OverlapMode(eGAMEMODE.GM_YSENODLG, true);
                    string areaname = tohopoly.langMsg[(Earthquake + 31)].Japanese;
                    ((GM_YSENODLG)gameMgr.CurrentMode).setText(areaname + "でよろしいですか？");
                }
            }

        } // セルが押されたケース
    } // void OnLClick

    /// <summary>
    /// Waitにモードを変え、指定時間経過後、次のモードへ切り替え
    /// </summary>
    /// <param name="nextStat">待ち後に切り替えるモード</param>
    /// <param name="wtime">待ち時間</param>
    public void WaitStat(eGameStatus nextStat, float wtime)
    {
        // Time.time is in seconds, so WaitStat(EndTurn, 0.5f) ends the turn half a second after
        // the call.
        waitTime = Time.time + wtime;
        waitStat = nextStat;
        tohopoly.gi.stat = eGameStatus.Wait;
    }

    /// <summary>
    /// ゲームのメインステートメント
    /// </summary>
    void calcStatus()
    {
        // エフェクト表示中は何もしない
        if (getSpr("Effect01").Info.Visible)
        {
            // While Effect01 is visible nothing advances, so each drawEffect holds the turn
            // machine until that sprite is hidden again.
            return;
        }

        // プレイヤーのNo
        int plturn = GI.nowTurn % GI.entryInfo.Count;

        // ターン数表示
        getSpr("TurnText").Info.Text = (GI.nowTurn / GI.entryInfo.Count + 1).ToString();

        // プレイヤー情報
        PlayerInfo info = (PlayerInfo)GI.entryInfo[plturn];

        // エリア情報
        AreaInfo areainfo = getAreaInfo(info.X, info.Y);

        // A resting player spends each of their turns here: Rest drops by one and the turn ends
        // with no input. Rest 2 set by another player skips two turns. Rest 2 set by a trap during
        // the mover's own turn ends that move on the next frame and skips one more turn. The tint
        // applied when rest began is cleared when Rest reaches 0.
        if (info.Rest > 0)
        {
            info.Rest--;
            if (info.Rest == 0)
            {
                getSpr("Chara" + (plturn + 1)).Info.setColor(new Color(1, 1, 1));
            }
            endTurn();
            return;
        }

        // A player already out is skipped by advancing nowTurn without touching stat, so the next
        // living player continues from the same status.
        if (info.alive)
        {
            switch (tohopoly.gi.stat)
            {
                // prepareTurn itself sets WaitCommand for the local player, and a COMPUTER1 player
                // gets it here. If the story script has a TRIG_TurnStart label, either status is
                // replaced by AdvPrepareTurn so the script runs first.
                case eGameStatus.PrepareTurn:

                    // ACT入力できるようになるまで
                    prepareTurn(plturn);
                    if (info.User == (int)ePLAYERTYPE.COMPUTER1)
                    {
                        tohopoly.gi.stat = eGameStatus.WaitCommand;
                    }
                    if (isStory && isFiredTrigger(eTrigger.TRIG_TurnStart))
                    {
                        tohopoly.gi.stat = eGameStatus.AdvPrepareTurn;
                    }
                    break;

                // setFlags writes the script variables, GM_ADV is opened at the label named after
                // the trigger, and the following status is set straight away.
                case eGameStatus.AdvPrepareTurn:
                    // フラグをたてる
                    setFlags(eTrigger.TRIG_TurnStart);

                    // ラベルチェック
                    OverlapMode(eGAMEMODE.GM_ADV, true);
                    ((GM_ADV)gameMgr.CurrentMode).SetScrCtrl(gameMgr.scrCtrl);
                    ((GM_ADV)gameMgr.CurrentMode).JumpLabel(eTrigger.TRIG_TurnStart.ToString()); 
                    
                    tohopoly.gi.stat = eGameStatus.WaitCommand;
                    break;

                case eGameStatus.WaitCommand:
                    // コマンド入力待ち
                    waitCommand(plturn);
                    break;

                case eGameStatus.Progress:
                    progress(plturn);
                    break;

                case eGameStatus.AfterProgress:
                    afterProgress(plturn);
                    break;

                case eGameStatus.AfterLose:
                    afterLose(false);
                    break;

                case eGameStatus.AskingPurchase:
                    askingPurchase(plturn);
                    break;

                case eGameStatus.CheckPushing:
                    checkPushing();
                    break;

                case eGameStatus.EndTurn:
                    endTurn();
                    break;

                // Shows the win label. resultStat tells OnModeReturned to go back to the title when the
                // label closes.
                case eGameStatus.WinLabel:
                    resultStat = eGameStatus.GameWin;
                    OverlapMode(eGAMEMODE.GM_LABEL, true);
                    ((GM_LABEL)gameMgr.CurrentMode).setLabel(0);
                    break;

                // Every Adv status follows the same pattern: setFlags, then open GM_ADV at the
                // trigger's label, then set the status that follows the event. Win goes to
                // WinLabel, lose to AfterLose, purchase to EndTurn, trade to WaitCommand, paid
                // toll to EndTurn, passing to AfterProgress, stop to AskingPurchase, and drop-out
                // to EndTurn.
                case eGameStatus.AdvWin:
                    setFlags(eTrigger.TRIG_Win);
                    OverlapMode(eGAMEMODE.GM_ADV, true);
                    ((GM_ADV)gameMgr.CurrentMode).SetScrCtrl(gameMgr.scrCtrl);
                    ((GM_ADV)gameMgr.CurrentMode).JumpLabel(getLabelName(eTrigger.TRIG_Win));
                    
                    tohopoly.gi.stat = eGameStatus.WinLabel;
                    break;

                case eGameStatus.AdvLose:
                    setFlags(eTrigger.TRIG_Lose);
                    OverlapMode(eGAMEMODE.GM_ADV, true);
                    ((GM_ADV)gameMgr.CurrentMode).SetScrCtrl(gameMgr.scrCtrl);
                    ((GM_ADV)gameMgr.CurrentMode).JumpLabel(getLabelName(eTrigger.TRIG_Lose));
                    
                    tohopoly.gi.stat = eGameStatus.AfterLose;
                    break;

                case eGameStatus.AdvPurchased:
                    setFlags(eTrigger.TRIG_Buy);
                    OverlapMode(eGAMEMODE.GM_ADV, true);
                    ((GM_ADV)gameMgr.CurrentMode).SetScrCtrl(gameMgr.scrCtrl);
                    ((GM_ADV)gameMgr.CurrentMode).JumpLabel(getLabelName(eTrigger.TRIG_Buy));
                    
                    tohopoly.gi.stat = eGameStatus.EndTurn;
                    break;

                case eGameStatus.AdvTrade:
                    setFlags(eTrigger.TRIG_Buy);
                    OverlapMode(eGAMEMODE.GM_ADV, true);
                    ((GM_ADV)gameMgr.CurrentMode).SetScrCtrl(gameMgr.scrCtrl);
                    ((GM_ADV)gameMgr.CurrentMode).JumpLabel(getLabelName(eTrigger.TRIG_Buy));
                    
                    tohopoly.gi.stat = eGameStatus.WaitCommand;
                    break;

                case eGameStatus.AdvPaid:
                    setFlags(eTrigger.TRIG_Paying);
                    OverlapMode(eGAMEMODE.GM_ADV, true);
                    ((GM_ADV)gameMgr.CurrentMode).SetScrCtrl(gameMgr.scrCtrl);
                    ((GM_ADV)gameMgr.CurrentMode).JumpLabel(getLabelName(eTrigger.TRIG_Paying));
                    
                    tohopoly.gi.stat = eGameStatus.EndTurn;
                    break;

                case eGameStatus.AdvProgressing:
                    setFlags(eTrigger.TRIG_Through);
                    OverlapMode(eGAMEMODE.GM_ADV, true);
                    ((GM_ADV)gameMgr.CurrentMode).SetScrCtrl(gameMgr.scrCtrl);
                    ((GM_ADV)gameMgr.CurrentMode).JumpLabel(getLabelName(eTrigger.TRIG_Through));
                    
                    tohopoly.gi.stat = eGameStatus.AfterProgress;
                    break;

                case eGameStatus.AdvStopped:
                    setFlags(eTrigger.TRIG_Stop);
                    OverlapMode(eGAMEMODE.GM_ADV, true);
                    ((GM_ADV)gameMgr.CurrentMode).SetScrCtrl(gameMgr.scrCtrl);
                    ((GM_ADV)gameMgr.CurrentMode).JumpLabel(getLabelName(eTrigger.TRIG_Stop));
                    
                    Debug.Log("AdvStopped");
                    tohopoly.gi.stat = eGameStatus.AskingPurchase;
                    break;

                case eGameStatus.AdvDroppedout:
                    setFlags(eTrigger.TRIG_Dropout);
                    OverlapMode(eGAMEMODE.GM_ADV, true);
                    ((GM_ADV)gameMgr.CurrentMode).SetScrCtrl(gameMgr.scrCtrl);
                    ((GM_ADV)gameMgr.CurrentMode).JumpLabel(getLabelName(eTrigger.TRIG_Dropout));
                    
                    tohopoly.gi.stat = eGameStatus.EndTurn;
                    break;

                // Stays in Wait until the deadline set by WaitStat has passed, then switches to
                // the stored status.
                case eGameStatus.Wait:
                    if (Time.time > waitTime)
                    {
                        tohopoly.gi.stat = waitStat;
                    }
                    break;

                // cnt2 counts living players. cnt counts those with non-negative power or those a
                // computer release dealt with. The turn ends only when the two counts match. A
                // substitute refills power to 100 but is not counted, so the check runs again on
                // the next frame and then passes. A local player in debt switches stat to a
                // dialog, which stops this case from repeating until that dialog returns.
                case eGameStatus.CheckAllPower:
                    Debug.Log("case eGameStatus.CheckAllPower:");
                    int cnt = 0;
                    int cnt2 = 0;

                    for (int i = 0; i < GI.entryInfo.Count; i++)
                    {
                        PlayerInfo pinfo = (PlayerInfo)GI.entryInfo[i];

                        // 生存者数
                        if (!pinfo.alive)
                        {
                            continue;
                        }
                        cnt2++;

                        // A player in debt uses a substitute (Left) first, then land release, then
                        // retirement.
                        if (pinfo.MPower < 0)
                        {
                            // 身代わり下宿が効く
                            if (pinfo.Left > 0)
                            {
                                drawEffect(pinfo.X, pinfo.Y, 0);
                                pinfo.Left--;
                                pinfo.MPower = 100;
                            }
                            else
                            {
                                // 手持ちの土地を開放できるか
                                if ((pinfo.User == (int)ePLAYERTYPE.LOCALPLAYER) && (pinfo.Mana > 0))
                                {
                                    tohopoly.gi.stat = eGameStatus.MsgReleaseAllCheck;
                                    OverlapMode(eGAMEMODE.GM_OKDLG, true);
                                    ((GM_OKDLG)gameMgr.CurrentMode).setText("パワーが足りません。<BR>土地を開放してパワーを補充してください。");
                                }
                                else if (pinfo.User == (int)ePLAYERTYPE.LOCALPLAYER)
                                {
                                    // 手持ちの土地を開放できないので、リタイアか
                                    if (isStory)
                                    {
                                        tohopoly.gi.stat = eGameStatus.AdvLose;
                                    }
                                    else
                                    {
                                        tohopoly.gi.stat = eGameStatus.AskGameOver;
                                        OverlapMode(eGAMEMODE.GM_YSENODLG, true);
                                        ((GM_YSENODLG)gameMgr.CurrentMode).setText("ゲームオーバーです<BR>このゲームを最後まで見ますか？");
                                    }
                                }
                                else
                                {
                                    // 土地を開放よん
                                    Debug.Log("CheckAllPower 開放 " + pinfo.ID);
                                    // A computer in debt releases land at once. COM_Release may
                                    // also call Defeated when nothing is left to release.
                                    COM_Release(i);
                                    cnt++;
                                }
                            }
                        }
                        else
                        {
                            cnt++;
                        }
                    }
                    updateScore();

                    // If any player's debt is still pending, the turn stays open.
                    if (cnt == cnt2)
                    {
                        endTurn();
                    }
                    break;
            }

        }
        else
        {
            // ターン進行
            tohopoly.gi.nowTurn++;
        }
    }// void calcStatus()

    /// <summary>
    /// 手番の開始時の処理
    /// </summary>
    /// <param name="ply"></param>
    void prepareTurn(int ply)
    {
        // bPaid and CancelAbility last for one turn only, and the map is centred on the player
        // whose turn starts.
        PlayerInfo pinfo = (PlayerInfo)GI.entryInfo[ply];
        pinfo.bPaid = false;
        pinfo.CancelAbility = false;
        setMapLocation(pinfo.X, pinfo.Y);

        // ラベル表示
        if (pinfo.User == (int)ePLAYERTYPE.LOCALPLAYER)
        {
            // Label 2 opens for the local player, who goes straight to WaitCommand. bComTraded
            // below is reset on every turn, so each computer turn can send the user at most one
            // offer.
            OverlapMode(eGAMEMODE.GM_LABEL, true);
            ((GM_LABEL)gameMgr.CurrentMode).setLabel(2);
            tohopoly.gi.stat = eGameStatus.WaitCommand;
        }

        // トレードフラグ
        bComTraded = false;
    }

    /// <summary>
    /// 手番の入力待ち処理
    /// </summary>
    /// <param name="ply"></param>
    void waitCommand(int ply)
    {
        getSpr("TurnInfo").Info.Visible = false;

        // プレイヤー情報
        PlayerInfo pinfo = (PlayerInfo)GI.entryInfo[ply];

        // Runs on every frame of the local player's wait, so the title, dice and negotiation
        // buttons are enabled again after anything that disabled them.
        if (pinfo.User == (int)ePLAYERTYPE.LOCALPLAYER)
        {
            // ユーザのターン
            getSpr("Btn_Title").setEnabled(true);
            getSpr("Btn_Title").Info.Visible = true;

            // ダイス
            getSpr("DiceBtn").setEnabled(true);

            // 交渉
            getSpr("ToolBtn1").setEnabled(true);
        }
        else if (((PlayerInfo)GI.entryInfo[ply]).User == (int)ePLAYERTYPE.COMPUTER1)
        {
            // コンピュータのターン
            bool bQuit = true;

            // COM_ThinkStartTrade is called before bComTraded is tested, so each call overwrites
            // the trd fields with a new proposal. When trd1 is the user, the offer is announced
            // through NegoMsgOffer and an OK dialog, bQuit stays false, and no roll is made in
            // this call.
            if (COM_ThinkStartTrade(pinfo.ID) && (!bComTraded))
            {
                // The proposal wants an area the user owns, so the user is asked instead of
                // deciding automatically.
                if (trd1 == userPlayer.ID)
                {
                    tohopoly.gi.stat = eGameStatus.NegoMsgOffer;
                    OverlapMode(eGAMEMODE.GM_OKDLG, true);
                    ((GM_OKDLG)gameMgr.CurrentMode).setText("新しい交渉提案があります。");

                    bQuit = false;
                    bComTraded = true;
                }
                else
                {
                    // COM同士のトレードを行うか
                    int val = COM_ThinkTrade(ply);
                    // In a deal between two computers, COM_ThinkTrade judges it for the current
                    // computer, which is trd2 and the proposer. Trade runs at once when it returns
                    // 1; there is no dialog, and the roll follows in the same call.
                    Debug.Log("COM同士トレード (0=no,1=OK) nn = " + val);
                    switch (val)
                    {
                        case 1:
                            Trade();
                            for (int i = 0; i < GI.entryInfo.Count; i++)
                            {
                                evalPlayerAsset(((PlayerInfo)GI.entryInfo[i]).ID);
                            }
                            break;
                        default:
                            break;
                    }
                }
            }

            // ユーザへの提案が無ければダイスを振る
            if (bQuit)
            {
                // アイテムを使用する
                COM_ItemUse(ply);

                // Computers use their items before rolling, and then roll at once with no button.
                OverlapMode(eGAMEMODE.GM_ROLLDICE, true);

                // ダイス数設定
                Debug.Log("Com Dice num = " + pinfo.DiceNum);
                ((GM_ROLLDICE)gameMgr.CurrentMode).setDiceNum(pinfo.DiceUseNum);

                // For a computer, AutoDice takes the CheckRoute distance; otherwise the debug
                // cheatDice is used if set. A reserved talisman roll is applied last and overrides
                // both. DiceBtnFunc uses a different order, in which cheatDice wins.
                if (pinfo.AutoDice)
                {
                    ((GM_ROLLDICE)gameMgr.CurrentMode).setCheat(CheckRoute(pinfo.X, pinfo.Y));
                }
                else
                {
                    ((GM_ROLLDICE)gameMgr.CurrentMode).setCheat(-1);
                    if (cheatDice > 0)
                    {
                        ((GM_ROLLDICE)gameMgr.CurrentMode).setCheat(cheatDice);
                        cheatDice = -1;
                    }
                }
                // 予約してあったら採用して消す
                if (pinfo.ReservedDice >= 0)
                {
                    ((GM_ROLLDICE)gameMgr.CurrentMode).setCheat(pinfo.ReservedDice);
                    pinfo.ReservedDice = -1;
                }
            }
        }// COM手番の場合
    }

    /// <summary>
    /// AfterLose calls this with false: it shows label 1 and records GameLose, so closing the label
    /// returns to the title. With true it only sets Progress.
    /// </summary>
    void afterLose(bool tf)
    {
        if (tf)
        {
            tohopoly.gi.stat = eGameStatus.Progress;
        }
        else
        {
            resultStat = eGameStatus.GameLose;
            OverlapMode(eGAMEMODE.GM_LABEL, true);
            ((GM_LABEL)gameMgr.CurrentMode).setLabel(1);
        }
    }

    /// <summary>
    /// Runs between steps of a move. A mover with ForceRest and no CancelAbility makes every other
    /// living player on the same cell rest for two turns and tints them cyan. Movement then resumes
    /// with Progress.
    /// </summary>
    void afterProgress(int ply)
    {
        Debug.Log("afterProgress " + ply);
        // 再度同期
        PlayerInfo info = (PlayerInfo)GI.entryInfo[ply];

        // 移動後の押し出し制限効果
        if (info.ForceRest)
        {
            if (!info.CancelAbility)
            {
                for (int i = 0; i < GI.entryInfo.Count; i++)
                {
                    // 同タイルかどうか
                    PlayerInfo pinfo = (PlayerInfo)GI.entryInfo[i];
                    if (info == pinfo)
                    {
                        continue;
                    }
                    if ((info.X == pinfo.X) && (info.Y == pinfo.Y) && (pinfo.alive))
                    {
                        pinfo.Rest = 2;
                        getSpr("Chara" + (i + 1)).Info.setColor(new Color(0, 1, 1));
                        gameMgr.PlaySe("se107");
                    }
                }
            }
        }

        tohopoly.gi.stat = eGameStatus.Progress;
    }

    /// <summary>
    /// Moves one step per call, paced so that SPEED / 10 seconds pass after tmpTime; for example,
    /// SPEED 5 waits 0.5 s. Holding left Ctrl skips the wait. tmpTime is set by progressOneStep and
    /// when the dice return.
    /// </summary>
    void progress(int ply)
    {
        PlayerInfo info = (PlayerInfo)GI.entryInfo[ply];

        // Ctrlキーが押されていなければ、ウェイトをかける
        if (!Input.GetKey(KeyCode.LeftControl))
        {
            if (Time.time < info.tmpTime + (gameMgr.sysInfo.SPEED / 10.0f))
            {
                return;
            }
        }

        Debug.Log("stat:progress " + ply + " step " + info.step + " wait " + gameMgr.sysInfo.SPEED);

        if (info.step > 0)
        {
            // 残り歩数を表示
            getSpr("StepNum").Info.Visible = true;
            // StepNum displays the remaining steps through its cell index step - 1, so 3 steps
            // left shows cell 2.
            getSpr("StepNum").Info.Cell = info.step - 1;

            // 分岐で止まっても香霖堂のチェックをしたいので、
            // 分岐判定を変数へ返してもらう。
            bool stp = progressOneStep(ply);

            // インカムチェック
            if (!stp)
            {
                // Home income is counted only when progressOneStep returns false, that is after a
                // move from a single-direction cell.
                checkIncomePoint(ply);
            }
            // トラップチェック
            checkTrap(ply);

            // If step reaches 0 here, the status stays Progress and the next call takes the else
            // branch below to check pushing. A stop trap sets step to 1, so it reaches 0 on this
            // line.
            info.step--;
            if (info.step > 0)
            {
                // With steps left, story mode can run the TRIG_Through script; otherwise
                // AfterProgress applies ForceRest before the next step.
                if (isStory && isFiredTrigger(eTrigger.TRIG_Through))
                {
                    tohopoly.gi.stat = eGameStatus.AdvProgressing;
                }
                else
                {
                    tohopoly.gi.stat = eGameStatus.AfterProgress;
                }
            }

            // 途中に香霖堂があったら、止まる
            AreaInfo info2 = getAreaInfo(info.X, info.Y);
            // Income -1 marks the item shop. The local player stops to shop on passing. A computer
            // buys only when more than one step is left, because the final landing is handled by
            // askingPurchase. A branch step has not moved yet, so the shop is not opened again.
            if (info2.Income == -1 && !stp)
            {
                Debug.Log("progress内での香霖堂 step = " + info.step);
                if (info.User == (int)ePLAYERTYPE.LOCALPLAYER)
                {
                    tohopoly.gi.stat = eGameStatus.ItemShop;
                    OverlapMode(eGAMEMODE.GM_KORIN, true);
                    ((GM_KORIN)gameMgr.CurrentMode).setMPower(userPlayer.MPower);
                }
                else
                {
                    if (info.step > 1)
                    {
                        // 最後に止まった時は、香霖堂だからと言って買ってはいけない
                        COM_ItemShop(ply);
                        updateScore();
                    }
                }
            }
        }
        else
        {
            // 残り歩数を隠す
            getSpr("StepNum").Info.Visible = false;
            // The push check starts with the mover. checkPushing replaces PushChara as the chain
            // of pushes moves on.
            tohopoly.gi.stat = eGameStatus.CheckPushing;
            PushChara = ply;
        }// info.step
    }// progress

    /// <summary>
    /// Runs once per frame in CheckPushing and finds the first other living player on PushChara's
    /// cell. If there is none, the landing is handled: AskingPurchase, or AdvStopped for a story
    /// stop label, always for the turn's player. If the occupant has Reflect, PushChara itself is
    /// pushed back. Otherwise the occupant is pushed and becomes PushChara, so a chain of pushes is
    /// followed one per frame until a cell holds one player.
    /// </summary>
    void checkPushing()
    {
        // プレイヤー情報
        PlayerInfo pinfo = (PlayerInfo)GI.entryInfo[PushChara];

        // 重なっているキャラ
        int pushed = -1;
        for (int i = 0; i < GI.entryInfo.Count; i++)
        {
            PlayerInfo info = (PlayerInfo)GI.entryInfo[i];
            if (info == pinfo)
            {
                continue;
            }
            if (!info.alive)
            {
                continue;
            }

            // 同じマスにいるキャラか
            if ((info.X == pinfo.X) && (info.Y == pinfo.Y))
            {
                pushed = i;
                break;
            }
        }
        if (pushed >= 0)
        {
            PlayerInfo pushedinfo = (PlayerInfo)GI.entryInfo[pushed];
            // 反撃か
            if (pushedinfo.Reflect)
            {
                // 押し戻し
                Pushing(PushChara);
            }
            else
            {
                // 押し出し
                Pushing(pushed);

                // 押し出したキャラにチェンジ
                PushChara = pushed;
            }
        }
        else
        {
            // トリガチェック
            if (isStory && isFiredTrigger(eTrigger.TRIG_Stop))
            {
                tohopoly.gi.stat = eGameStatus.AdvStopped;
            }
            else
            {
                Debug.Log("CheckPush トリガチェック");
                tohopoly.gi.stat = eGameStatus.AskingPurchase;
            }
        }
    }

    /// <summary>
    /// 押し出し
    /// </summary>
    /// <param name="ply"></param>
    void Pushing(int ply)
    {
        // Moves one player one cell along the Dir of the cell they stand on. When the pushed
        // player is not the turn's player, landing on an area owned by someone else costs a toll,
        // unless the new cell's occupant has Reflect.
        PlayerInfo info = (PlayerInfo)GI.entryInfo[ply];

        AreaInfo areainfo = getAreaInfo(info.X, info.Y);

        // 押し出し効果音
        gameMgr.PlaySe("se002");

        // 動作前の座標をキープ ※香霖堂の効果で必要
        info.prevX = info.X;
        info.prevY = info.Y;

        // エリアの方向に押し出される
        switch (areainfo.Dir)
        {
            case (int)eDir.DIR_LEFT:
                info.X--;
                break;
            case (int)eDir.DIR_UP:
                info.Y++;
                break;
            case (int)eDir.DIR_RIGHT:
                info.X++;
                break;
            case (int)eDir.DIR_DOWN:
                info.Y--;
                break;
            default:
                // At a branch, Dir holds several direction bits. Each set bit is one equally
                // likely choice, so DOWN|RIGHT gives each direction a 50% chance.
                ArrayList als = new ArrayList();
                if ((areainfo.Dir & (int)eDir.DIR_DOWN) > 0)
                {
                    als.Add((int)eDir.DIR_DOWN);
                }
                if ((areainfo.Dir & (int)eDir.DIR_RIGHT) > 0)
                {
                    als.Add((int)eDir.DIR_RIGHT);
                }
                if ((areainfo.Dir & (int)eDir.DIR_UP) > 0)
                {
                    als.Add((int)eDir.DIR_UP);
                }
                if ((areainfo.Dir & (int)eDir.DIR_LEFT) > 0)
                {
                    als.Add((int)eDir.DIR_LEFT);
                }
                int rnd = UnityEngine.Random.Range(0, als.Count);

                switch ((int)als[rnd])
                {
                    case (int)eDir.DIR_LEFT:
                        info.X--;
                        break;
                    case (int)eDir.DIR_UP:
                        info.Y++;
                        break;
                    case (int)eDir.DIR_RIGHT:
                        info.X++;
                        break;
                    case (int)eDir.DIR_DOWN:
                        info.Y--;
                        break;
                }
                break;
        }// switch

        // When the pushed player is the turn's player, which happens when a Reflect pushes the
        // mover back, no toll is charged.
        int plturn = GI.nowTurn % GI.entryInfo.Count;
        if (ply == plturn)
        {
            return;
        }

        // The first other living player on the new cell; if that player has Reflect, the function
        // returns without charging the toll.
        int occupant = -1;
        for (int i = 0; i < GI.entryInfo.Count; i++)
        {
            PlayerInfo info2 = (PlayerInfo)GI.entryInfo[i];
            if (info2 == info)
            {
                continue;
            }
            if (!info2.alive)
            {
                continue;
            }

            // 同じマスにいるキャラか
            if ((info2.X == info.X) && (info2.Y == info.Y))
            {
                occupant = i;
                break;
            }
        }

        // 反射はここで判定しておかないと、そのまま踏んだとき
        // アクションが発生してしまう。
        if (occupant != -1)
        {
            PlayerInfo occupantInfo = (PlayerInfo)GI.entryInfo[occupant];
            if (occupantInfo.Reflect)
            {
                return;
            }
        }



        // 押し出した先の地域のオーナーにパワーを取られる
        areainfo = getAreaInfo(info.X, info.Y);
        // A toll is due only on an area owned by another player. Example: OutgoCost 300 with
        // PayLimit 200 charges 200 and shows effect 5. A PayLimit of 0 means no cap.
        if ((areainfo.Owner != ((PlayerInfo)GI.entryInfo[ply]).ID) &&
            (areainfo.Owner != 0))
        {
            Debug.Log("押し出しポイントロスト");
            ((PlayerInfo)GI.entryInfo[ply]).bPaid = true;

            // パワーロストエフェクト
            drawEffect(info.X, info.Y, 2);

            // 通行料
            int pw = OutgoCost(ply);

            // 制限かかるかどうか
            if ((info.PayLimit > 0) && (pw > info.PayLimit))
            {
                pw = info.PayLimit;
                drawEffect(info.X, info.Y, 5);
            }

            // The particles fly from the pushed player's cell towards the position of the area's
            // owner.
            PlayerInfo balancer = getPlayerFromCharaID(areainfo.Owner);

            drawPowerParticle(info.X, info.Y, balancer.X, balancer.Y, pw);

            info.MPower -= (short)pw;

            updateScore();

            // Debt is handled in the same order as a landing toll: a substitute restores 100
            // power. If the player owns land, the local player is sent to a release dialog
            // (MsgReleaseByPushing) and a computer releases at once. If the player owns no land,
            // they are out.
            if (info.MPower < 0)
            {
                // 身代わり下宿が効く
                if (info.Left > 0)
                {
                    drawEffect(info.X, info.Y, 0);
                    info.Left--;
                    info.MPower = 100;
                }
                else
                {
                    if (info.Mana > 0)
                    {
                        // 手持ちの土地を開放できるか
                        if (info.User == (int)ePLAYERTYPE.LOCALPLAYER)
                        {
                            tohopoly.gi.stat = eGameStatus.MsgReleaseByPushing;
                            OverlapMode(eGAMEMODE.GM_OKDLG, true);
                            ((GM_OKDLG)gameMgr.CurrentMode).setText("パワーが足りません。<BR>土地を開放してパワーを補充してください。");
                        }
                        else
                        {
                            // 土地を開放よん
                            COM_Release(ply);
                        }
                    }
                    else
                    {
                        // 手持ちの土地を開放できないので、リタイアか
                        if (info.User == (int)ePLAYERTYPE.LOCALPLAYER)
                        {
                            if (isStory)
                            {
                                tohopoly.gi.stat = eGameStatus.AdvLose;
                            }
                            else
                            {
                                tohopoly.gi.stat = eGameStatus.AskGameOver;
                                OverlapMode(eGAMEMODE.GM_YSENODLG, true);
                                ((GM_YSENODLG)gameMgr.CurrentMode).setText("ゲームオーバーです<BR>このゲームを最後まで見ますか？");
                            }
                        }
                        else
                        {
                            Defeated(ply);
                            updateScore();
                        }
                    }
                }
            }
            else
            {
                updateScore();
            }
        }
    }// void Pushing(int ply)

    /// <summary>
    /// Idからコンポーネント取得
    /// </summary>
    /// <param name="ID"></param>
    /// <returns></returns>
    private PlayerInfo getPlayerFromCharaID(int ID)
    {
        // Linear search of the entries by chara ID. It returns null when no entry matches.
        foreach (PlayerInfo pinfo in GI.entryInfo)
        {
            if (pinfo.ID == ID)
            {
                return pinfo;
            }
        }
        return null;
    }

    /// <summary>
    /// 支払のチェック
    /// </summary>
    /// <param name="ply"></param>
    /// <returns></returns>
    bool isEnoughMPower(int ply)
    {
        // Checks affordability for the cell the player stands on. The comparison is strict:
        // NowValue 100 with BuyRate 1 needs MPower of at least 101, and exactly 100 is refused.
        PlayerInfo info = (PlayerInfo)GI.entryInfo[ply];
        AreaInfo areainfo = getAreaInfo(
            ((PlayerInfo)GI.entryInfo[ply]).X,
            ((PlayerInfo)GI.entryInfo[ply]).Y);
        Debug.Log("isEnoughMana " + areainfo.NowValue() + " " + info.MPower);
        return areainfo.NowValue() * info.BuyRate < info.MPower;
    }

    /// <summary>
    /// 買取金額を求める
    /// </summary>
    /// <param name="ply"></param>
    /// <returns></returns>
    int PurchaseCost(int ply)
    {
        int cost = 0;

        return cost;
    }

    /// <summary>
    /// 通行金額を求める
    /// </summary>
    /// <param name="ply"></param>
    /// <returns></returns>
    int OutgoCost(int ply)
    {
        // Toll = evalLandValue × PayRate, truncated. A land worth 80 in a group fully owned by one
        // player counts 400, and PayRate 1 charges 400.
        PlayerInfo info = (PlayerInfo)GI.entryInfo[ply];
        AreaInfo areainfo = getAreaInfo(info.X, info.Y);

        int cost = (int)(evalLandValue((int)(areainfo.ID), true) * info.PayRate);

        return cost;
    }

    /// <summary>
    /// 地上げ
    /// </summary>
    /// <param name="ply"></param>
    void ForceWinkle(int ply)
    {
        // Charges another OutgoCost for the current cell, then clears the cell's owner and upgrade
        // level and recomputes the previous owner's Mana. askingPurchase and the AskForceWinkle
        // answer call it after the toll itself has been paid.
        Debug.Log("地上げ");

        PlayerInfo info = (PlayerInfo)GI.entryInfo[ply];
        AreaInfo areainfo = getAreaInfo(info.X, info.Y);

        drawEffect(info.X, info.Y, 1);
        gameMgr.PlaySe("se109");

        info.MPower -= (short)(OutgoCost(ply));

        int pid = areainfo.Owner;
        areainfo.Owner = 0;
        areainfo.Value = 0;

        evalPlayerAsset(pid);

        updateCell(areainfo.ID);
    }

    /// <summary>
    /// 購入
    /// </summary>
    /// <param name="ply"></param>
    void Purchase(int ply)
    {
        // Buys or upgrades the cell the player stands on, charging NowValue × BuyRate.
        Debug.Log("購入");

        // プレイヤー情報
        PlayerInfo info = (PlayerInfo)GI.entryInfo[ply];

        // A player with InvisiArea buys without the effect, unless that player is the local user.
        if ((!info.InvisiArea) || (info == userPlayer))
        {
            drawEffect(info.X, info.Y, 1);
        }

        // エリア情報
        AreaInfo areainfo = getAreaInfo(info.X, info.Y);

        // Cost uses NowValue before any change to Value, and Mana gains that same amount.
        info.MPower -= (short)(areainfo.NowValue() * info.BuyRate);
        info.Mana += areainfo.NowValue();
        // Owner still holds the previous owner here. On an empty area it is 0 and Value is left as
        // it is. On the buyer's own area, Value rises by BuyPower, capped at 6; for example, Value
        // 5 with BuyPower 2 ends at 6.
        if ((areainfo.Owner != 0) && (areainfo.Value < 6))
        {
            areainfo.Value += info.BuyPower;
            if (areainfo.Value > 6)
            {
                areainfo.Value = 6;
            }
            evalPlayerAsset(areainfo.Owner);
        }
        areainfo.invisible = info.InvisiArea;
        // For an empty area this call receives 0. When no entry has that ID it does nothing, so
        // the Mana increase above stands. For an own area it recomputes the buyer's Mana from
        // scratch.
        evalPlayerAsset(areainfo.Owner);
        areainfo.Owner = info.ID;
        updateCell(areainfo.ID);

        if (isStory)
        {
            // Story scripts read ownership from the variable "Own" + area name.
            gameMgr.scrCtrl.setValue("Own" + areainfo.Name, info.ID.ToString());
        }

        updateScore();

        // Ownership changed, so the street occupancy table is rebuilt.
        evalStreet();
    }

    /// <summary>
    /// 買取を聴く
    /// </summary>
    /// <param name="ply"></param>
    void askingPurchase(int ply)
    {
        // Handles the landing cell of the turn's player. A negative Income marks special cells.
        // Otherwise, an empty area can be bought, the player's own area can be upgraded while
        // Value is below 6, and another player's area charges a toll.
        int nowCell = (((PlayerInfo)GI.entryInfo[ply]).X + ((PlayerInfo)GI.entryInfo[ply]).Y * (int)eDefaultInfo.MapWidth);
        AreaInfo areainfo = getAreaInfo(((PlayerInfo)GI.entryInfo[ply]).X, ((PlayerInfo)GI.entryInfo[ply]).Y);
        PlayerInfo info = (PlayerInfo)GI.entryInfo[ply];
        Debug.Log("askingPurchase " + areainfo.Name + " " + areainfo.Owner + " user:" + info.User);

        // 御籤と香霖堂は別枠
        if (areainfo.Income < 0)
        {
            // Income -2 and -8 open the lottery in modes 0 and 1, with automatic play for a
            // computer. Income -1 is the item shop.
            if (areainfo.Income < -1)
            {
                OverlapMode(eGAMEMODE.GM_MIKUJI, true);
                if (areainfo.Income == -8)
                {
                    ((GM_MIKUJI)gameMgr.CurrentMode).setMikujiMode(1);
                }
                if (areainfo.Income == -2)
                {
                    ((GM_MIKUJI)gameMgr.CurrentMode).setMikujiMode(0);
                }
                if (info.User == (int)ePLAYERTYPE.COMPUTER1)
                {
                    ((GM_MIKUJI)gameMgr.CurrentMode).setAuto(true);
                }
            }// 御籤
            else
            {
                Debug.Log("askingPurchase内での香霖堂 step = " + info.step);
                // The local player gets the shop screen. A computer shops by itself and the turn
                // ends at once.
                if (areainfo.Income == -1)
                {
                    if (info.User == (int)ePLAYERTYPE.LOCALPLAYER)
                    {
                        tohopoly.gi.stat = eGameStatus.ItemShop;
                        OverlapMode(eGAMEMODE.GM_KORIN, true);
                        ((GM_KORIN)gameMgr.CurrentMode).setMPower(userPlayer.MPower);
                    }
                    else
                    {
                        // 香霖堂
                        COM_ItemShop(ply);
                        endTurn();
                        updateScore();
                    }
                }
            }// 香霖堂
            return;
        }// 御籤や香霖堂
        else
        {
            // 土地が空いているか
            if (areainfo.Owner == 0)
            {
                // ForcedStop, set by stop trap 1, blocks buying on this landing even when the
                // player can afford it.
                if (isEnoughMPower(ply) && (!info.ForcedStop))
                {
                    // 実行するかどうか聞く
                    if (info.User == (int)ePLAYERTYPE.LOCALPLAYER)
                    {
                        tohopoly.gi.stat = eGameStatus.AskFirst;
                        OverlapMode(eGAMEMODE.GM_YSENODLG, true);
                        ((GM_YSENODLG)gameMgr.CurrentMode).setText("この土地にパワーを使いますか？");
                    }
                    else
                    {
                        // パワー使用
                        COM_Purchase(ply);
                        // After a computer purchase, the turn ends half a second later through
                        // Wait.
                        WaitStat(eGameStatus.EndTurn, 0.5f);
                    }
                }
                else
                {
                    endTurn();
                }
            }
            else
            {
                // 自分の所有地か
                if (areainfo.Owner == ((PlayerInfo)GI.entryInfo[ply]).ID)
                {
                    // An own area can be raised again only while Value is below 6 and only with
                    // enough power.
                    if ((areainfo.Value < 6) && (isEnoughMPower(ply)) && (!info.ForcedStop))
                    {
                        // 実行するかどうか聞く
                        if (info.User == (int)ePLAYERTYPE.LOCALPLAYER)
                        {
                            tohopoly.gi.stat = eGameStatus.AskSecond;
                            OverlapMode(eGAMEMODE.GM_YSENODLG, true);
                            ((GM_YSENODLG)gameMgr.CurrentMode).setText("さらにパワーを使いますか？");
                        }
                        else
                        {
                            // パワー使用
                            COM_Purchase(ply);
                            WaitStat(eGameStatus.EndTurn, 0.5f);
                        }
                    }
                    else
                    {
                        endTurn();
                    }
                }
                else
                {
                    // お守り所持のチェック
                    int charmSlot = isHavingItem(ply, 2);
                    // Holding item 2 skips the whole toll and uses up the item. isHavingItem
                    // returns the last slot that holds it.
                    if (charmSlot >= 0)
                    {
                        Debug.Log("お守り発動");
                        drawEffect(info.X, info.Y, 0);
                        DeleteItem(info, charmSlot);

                        endTurn();
                    }
                    else
                    {
                        Debug.Log("ポイントロスト");
                        int payment = 0;

                        // 他人の所有地
                        info.bPaid = true;

                        // パワーロストエフェクト
                        drawEffect(info.X, info.Y, 2);

                        // 通行料
                        payment = OutgoCost(ply);

                        // 制限かかるかどうか
                        if ((info.PayLimit > 0) && (payment > info.PayLimit))
                        {
                            // Example: a toll of 500 with PayLimit 300 charges 300 and shows
                            // effect 5.
                            payment = info.PayLimit;
                            drawEffect(info.X, info.Y, 5);
                        }

                        PlayerInfo balancer = getPlayerFromCharaID(areainfo.Owner);

                        Debug.Log("所有者：" + areainfo.Owner + " x: " + balancer.X + " Y:" + balancer.Y);

                        drawPowerParticle(info.X, info.Y, balancer.X, balancer.Y, payment);

                        // The toll goes to the owner's entry, found through getEntryIDFromCharaID.
                        // The owner is credited before the payer is debited.
                        int balancerPlayer = tohopoly.getEntryIDFromCharaID(areainfo.Owner);
                        ((PlayerInfo)GI.entryInfo[balancerPlayer]).MPower += (short)payment;
                        info.MPower -= (short)payment;
                        updateScore();

                        // When the payer is in debt, a substitute resets power to 100. Otherwise
                        // owned land (Mana > 0) must be released; otherwise the player is out. The
                        // local player gets dialogs, while a computer acts at once.
                        if (info.MPower < 0)
                        {
                            // 身代わり下宿が効く
                            if (info.Left > 0)
                            {
                                drawEffect(info.X, info.Y, 0);
                                info.Left--;
                                info.MPower = 100;
                                updateScore();
                                endTurn();
                            }
                            else
                            {
                                // 手持ちの土地を開放できるか
                                if (info.Mana > 0)
                                {
                                    if (info.User == (int)ePLAYERTYPE.LOCALPLAYER)
                                    {
                                        tohopoly.gi.stat = eGameStatus.MsgRelease;
                                        OverlapMode(eGAMEMODE.GM_OKDLG, true);
                                        ((GM_OKDLG)gameMgr.CurrentMode).setText("パワーが足りません。<BR>土地を開放してパワーを補充してください。");
                                    }
                                    else
                                    {
                                        // 土地を開放よん
                                        COM_Release(ply);
                                        endTurn();
                                    }
                                }
                                else
                                {
                                    // 手持ちが0になったら、
                                    // リタイア確認
                                    if (info.User == (int)ePLAYERTYPE.LOCALPLAYER)
                                    {
                                        // 手持ちの土地を開放できないので、リタイアか
                                        if (isStory)
                                        {
                                            tohopoly.gi.stat = eGameStatus.AdvLose;
                                        }
                                        else
                                        {
                                            tohopoly.gi.stat = eGameStatus.AskGameOver;
                                            OverlapMode(eGAMEMODE.GM_YSENODLG, true);
                                            ((GM_YSENODLG)gameMgr.CurrentMode).setText("ゲームオーバーです。<BR>このゲームを最後まで見ますか？");
                                        }
                                    }
                                    else
                                    {
                                        // Defeated returns true when it has decided the game, and
                                        // has then already set the status, so endTurn is skipped.
                                        if (!Defeated(ply))
                                        {
                                            endTurn();
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // 地上げ権利がある時
                            if ((info.ForceWinkle) && (info.MPower > payment))
                            {
                                // Forced clearance is offered only to a ForceWinkle player whose
                                // power left after the toll still exceeds that toll. The local
                                // player is asked, while a computer always clears the area.
                                if (info.User == (int)ePLAYERTYPE.LOCALPLAYER)
                                {
                                    tohopoly.gi.stat = eGameStatus.AskForceWinkle;
                                    OverlapMode(eGAMEMODE.GM_YSENODLG, true);
                                    ((GM_YSENODLG)gameMgr.CurrentMode).setText("さらに " + payment + " パワーを使って、<BR>この土地を空白地にしますか？");
                                }
                                else
                                {
                                    // 空白地に戻す
                                    ForceWinkle(ply);
                                    updateScore();
                                    endTurn();
                                }
                            }
                            else
                            {
                                if (info.User == (int)ePLAYERTYPE.COMPUTER1)
                                {
                                    // キャラの顔を吹きだしに
                                    int cid = tohopoly.getEntryIDFromCharaID(info.ID);
                                    if (cid < 0)
                                    {
                                        return;
                                    }
                                    cid++;
                                    Sprite charaSpr = getSpr("Chara" + cid);
                                    // Range(0, 4) returns 0 to 3, so the comment bubble appears on
                                    // one paid toll in four.
                                    int nn = UnityEngine.Random.Range(0, 4);
                                    if (nn == 0)
                                    {
                                        OverlapMode(eGAMEMODE.GM_SRF, true);
                                        ((GM_SRF)gameMgr.CurrentMode).setSrf(charaSpr.Info.rx + charaSpr.Info.X, charaSpr.Info.ry + charaSpr.Info.Y, tohopoly.TmplSrf[info.ID - 1].PAID); 
                                    }
                                }
                                updateScore();
                                endTurn();
                            }
                        }// まだ生き残る
                    }// お守り判定
                }
            }
        }// 土地情報チェック
        // ForcedStop applies only to the landing in which it was set.
        info.ForcedStop = false;

    }// void askingPurchase()

    /// <summary>
    /// ターンエンド
    /// </summary>
    void endTurn()
    {
        // Defeated may have just set a win or drop-out status. Returning here keeps that status
        // instead of starting the next turn.
        if (tohopoly.gi.stat == eGameStatus.AdvWin)
        {
            return;
        }
        if (tohopoly.gi.stat == eGameStatus.AdvDroppedout)
        {
            return;
        }
        if (tohopoly.gi.stat == eGameStatus.WinLabel)
        {
            return;
        }
        int plturn = GI.nowTurn % GI.entryInfo.Count;
        PlayerInfo info = (PlayerInfo)GI.entryInfo[plturn];

        // In story mode, a paid toll first plays the TRIG_Paying script (AdvPaid). That case then
        // sets EndTurn, so endTurn runs again with bPaid false and advances.
        if (isStory && info.bPaid)
        {
            info.bPaid = false;
            tohopoly.gi.stat = eGameStatus.AdvPaid;
        }
        else
        {
            // 脱落判定のキャラ情報を、実際のバイタリティに反映
            foreach (PlayerInfo pinfo in GI.entryInfo)
            {
                // Drop-outs decided during the turn (GoingToBealive false) take effect only now. A
                // defeated player stays on the board, and in the turn order, until the turn ends.
                pinfo.alive = pinfo.GoingToBealive;
            }

            // ターン進行
            tohopoly.gi.nowTurn++;
            tohopoly.gi.stat = eGameStatus.PrepareTurn;
        }
    }

    /// <summary>
    /// Area情報を取得。
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <returns></returns>
    AreaInfo getAreaInfo(int x, int y)
    {
        // Converts map coordinates to a Cell index and returns the area there, or null for a cell
        // with no area. Most callers use the result without a null check, so they must pass a
        // position on the track.
        int c = x + y * (int)eDefaultInfo.MapWidth;
        if ((0 > tohopoly.Cell[c]) || (tohopoly.Cell[c] >= GI.areaInfo.Count))
        {
            Debug.Log("getAreaInfo error x=" + x + " y=" + y);
            return null;
        }
        return (AreaInfo)GI.areaInfo[tohopoly.Cell[c]];
    }

    /// <summary>
    /// キャラを一歩進める
    /// </summary>
    /// <param name="ply"></param>
    bool progressOneStep(int ply)
    {
        // Moves the player one cell. A single-direction cell moves the player at once and returns
        // false. A branch returns true: the local player gets GM_ASKWHICH at that cell and is
        // moved when it returns, while a computer picks a direction with COM_Which and moves now.
        bool bLocked = false;
        AreaInfo info = getAreaInfo(((PlayerInfo)GI.entryInfo[ply]).X, ((PlayerInfo)GI.entryInfo[ply]).Y);

        Debug.Log("area = " + info.Name + " " + info.Dir);
        PlayerInfo pinfo = (PlayerInfo)GI.entryInfo[ply];

        // tmpTime marks this step, so progress waits the configured delay before the next one.
        pinfo.tmpTime = Time.time;

        // 動作前座標をキープ ※ 香霖堂の内容判定で使う
        pinfo.prevX = pinfo.X;
        pinfo.prevY = pinfo.Y;

        // DIR_UP increases Y and DIR_DOWN decreases it. Every mover in this class uses the same
        // convention.
        switch (info.Dir)
        {
            case (int)eDir.DIR_LEFT:
                pinfo.X--;
                gameMgr.PlaySe("SE001");
                break;
            case (int)eDir.DIR_UP:
                pinfo.Y++;
                gameMgr.PlaySe("SE001");
                break;
            case (int)eDir.DIR_RIGHT:
                pinfo.X++;
                gameMgr.PlaySe("SE001");
                break;
            case (int)eDir.DIR_DOWN:
                pinfo.Y--;
                gameMgr.PlaySe("SE001");
                break;
            default:
                bLocked = true;

                if (pinfo.User == (int)ePLAYERTYPE.LOCALPLAYER)
                {
                    // ユーザは選択させる
                    setMapLocation(pinfo.X, pinfo.Y);
                    Sprite curSpr = getSpr("CellOwner" + info.ID.ToString("D3"));
                    Debug.Log("nowCell=" + info.ID + " s " + (curSpr.Info.rx + curSpr.Info.X) + " " + (curSpr.Info.ry + curSpr.Info.Y));
                    OverlapMode(eGAMEMODE.GM_ASKWHICH, (curSpr.Info.rx + curSpr.Info.X), (curSpr.Info.ry + curSpr.Info.Y), true);
                    // The branch dialog shows only the directions whose bits are set in this
                    // cell's Dir.
                    bool bDown = (info.Dir & (int)eDir.DIR_DOWN) > 0;
                    bool bRight = (info.Dir & (int)eDir.DIR_RIGHT) > 0;
                    bool bUp = (info.Dir & (int)eDir.DIR_UP) > 0;
                    bool bLeft = (info.Dir & (int)eDir.DIR_LEFT) > 0;
                    ((GM_ASKWHICH)gameMgr.CurrentMode).setOrigin(curSpr);
                    ((GM_ASKWHICH)gameMgr.CurrentMode).setMap(getSpr("Map"));
                    ((GM_ASKWHICH)gameMgr.CurrentMode).setDir( bDown, bRight, bUp, bLeft );
                }
                else
                {
                    // コンピュータは自動進行
                    int which = COM_Which(info.ID, pinfo.step);

                    // At the area with ID 22, charas 2, 8 and 6 take a fixed direction whenever
                    // their power is below the highest NowValue on the board.
                    if (info.ID == 22)
                    {
                        int maxValue = 0;

                        foreach (AreaInfo ainfo in GI.areaInfo)
                        {
                            int val = ainfo.NowValue();

                            if (maxValue < val)
                            {
                                maxValue = val;
                            }
                        }

                        // 手持ちが最高地価より少ない時は決まった道を選ぶ
                        if (pinfo.ID == 2 && pinfo.MPower < maxValue) which = (int)eDir.DIR_RIGHT;
                        if (pinfo.ID == 8 && pinfo.MPower < maxValue) which = (int)eDir.DIR_LEFT;
                        if (pinfo.ID == 6 && pinfo.MPower < maxValue) which = (int)eDir.DIR_LEFT;
                    }

                    switch (which)
                    {
                        case (int)eDir.DIR_LEFT:
                            pinfo.X--;
                            gameMgr.PlaySe("SE001");
                            break;
                        case (int)eDir.DIR_UP:
                            pinfo.Y++;
                            gameMgr.PlaySe("SE001");
                            break;
                        case (int)eDir.DIR_RIGHT:
                            pinfo.X++;
                            gameMgr.PlaySe("SE001");
                            break;
                        case (int)eDir.DIR_DOWN:
                            pinfo.Y--;
                            gameMgr.PlaySe("SE001");
                            break;
                    }
                }
                break;
        }// switch
        // The map recentres on the player after every step.
        setMapLocation(pinfo.X, pinfo.Y);

        return bLocked;
    }

    /// <summary>
    /// 文字列を中央よせにして、桁調整する
    /// </summary>
    /// <param name="s"></param>
    /// <param name="n"></param>
    /// <returns></returns>
    string Centering(string s, int n)
    {
        string result = s;
        // Pads on the right by half the free width, then right-aligns in the width n. For "SHOP"
        // with n = 8 the result is "  SHOP  ".
        for (int i = 0; i < (n - s.Length) / 2; result += " ", i++) ;
        return string.Format("{0," + n + "}", result);
    }

    /// <summary>
    /// 地価を文字列で取得
    /// </summary>
    /// <param name="aid"></param>
    /// <returns></returns>
    string getLandValueText(int aid)
    {
        // Area values are shown as numbers. Income -2 and -8 cells show text, and every other
        // negative Income shows SHOP.
        string res = "SHOP";
        AreaInfo info = (AreaInfo)GI.areaInfo[aid];
        // 地価判定
        if (info.Income >= 0)
        {
            res = evalLandValue(aid).ToString();
        }
        else
        {
            // 御籤
            if (info.Income == -2)
            {
                res = "LUCKY!";
            }
            // 不幸
            if (info.Income == -8)
            {
                res = "ACCIDENT";
            }
        }
        return res;
    }

    /// <summary>
    /// 地価の算出
    /// </summary>
    /// <param name="aid"></param>
    /// <returns></returns>
    int evalLandValue(int aid)
    {
        return evalLandValue(aid, false);
    }

    /// <summary>
    /// 地価の算出
    /// </summary>
    /// <param name="aid"></param>
    /// <param name="paying">支払い時はtrue</param>
    /// <returns></returns>
    int evalLandValue(int aid, bool paying)
    {
        // Applies a ×5 bonus when every area sharing this area's Landatr belongs to the same
        // non-zero owner. Example: three areas of group 2, each with NowValue 40 and all owned by
        // ID 3, are each worth 200.
        AreaInfo areainfo = (AreaInfo)GI.areaInfo[aid];
        int totalCount = 0;
        int ownCount = 0;
        float n = 1.0f;
        
        // 独占リゾートの判定
        foreach (AreaInfo info in GI.areaInfo)
        {
            if (info.Landatr == areainfo.Landatr)
            {
                totalCount++;
                if ((info.Owner == areainfo.Owner) && (info.Owner != 0))
                {
                    ownCount++;
                }
            }
        }
        // The area itself is counted, so an unowned area never qualifies: ownCount stays 0 while
        // totalCount is at least 1.
        if (ownCount == totalCount)
        {
            // 独占リゾート
            n = 5.0f;
        }
        
        return (int)(areainfo.NowValue() * n);
    }

    /// <summary>
    /// 地価が独占かどうかを判定
    /// </summary>
    /// <param name="aid"></param>
    /// <returns></returns>
    bool isMonopolized(int aid)
    {
        // Same group test as evalLandValue, returning the result as a bool; updateCell uses it to
        // refresh the values of the whole group.
        bool ret = false;
        AreaInfo areainfo = (AreaInfo)GI.areaInfo[aid];
        int totalCount = 0;
        int ownCount = 0;

        // 独占リゾートの判定
        foreach (AreaInfo info in GI.areaInfo)
        {
            if (info.Landatr == areainfo.Landatr)
            {
                totalCount++;
                if ((info.Owner == areainfo.Owner) && (info.Owner != 0))
                {
                    ownCount++;
                }
            }
        }
        if (ownCount == totalCount)
        {
            // 独占リゾート
            ret = true;
        }
        return ret;
    }

    /// <summary>
    /// プレイヤーIDを指定して、土地の値段を集計して、手持ちマナに入れる
    /// </summary>
    /// <param name="pid"></param>
    void evalPlayerAsset(int pid)
    {
        // Mana is the sum of NowValue over every area owned by this chara ID. An ID with no entry
        // leaves everything unchanged.
        PlayerInfo info = null;
        foreach (PlayerInfo pinfo in GI.entryInfo)
        {
            if (pinfo.ID == pid)
            {
                info = pinfo;
                break;
            }
        }
        if (info == null)
        {
            return;
        }
        // Mana is rebuilt from zero, so calling this twice gives the same result.
        info.Mana = 0;
        foreach (AreaInfo ainfo in GI.areaInfo)
        {
            if (ainfo.Owner == pid)
            {
                info.Mana += ainfo.NowValue();
            }
        }
    }

    /// <summary>
    /// 脱落判定をする
    /// </summary>
    /// <param name="ply"></param>
    bool Defeated(int ply)
    {
        // Marks the entry as out through GoingToBealive. alive stays true until endTurn copies the
        // flag over. It returns true only when the counts below decide the game, and in that case
        // the status, or the lose label, has already been set.
        bool ret = false;
        PlayerInfo info = (PlayerInfo)GI.entryInfo[ply];

        // 脱落エフェクト
        drawEffect(info.X, info.Y, 4);
        gameMgr.PlaySe("SE004");
        drawEffect(info.X, info.Y, 4);

        // 脱落判定をして、まだ生きてたらステータスを残す。
        info.GoingToBealive = false;

        Debug.Log("脱落ID:" + info.ID);

        // 脱落トリガチェック
        if (isStory && isFiredTrigger(eTrigger.TRIG_Dropout))
        {
            // A story drop-out label sets AdvDroppedout, which endTurn leaves in place until the
            // script has run.
            tohopoly.gi.stat = eGameStatus.AdvDroppedout;
        }

        // 脱落判定
        int droppedComp = 0;
        int droppedAll = 0;
        foreach (PlayerInfo pinfo in GI.entryInfo)
        {
            // Counts drop-outs, not survivors. Three computers out means the
            // user wins. Three of any players out means the user loses, and this is checked
            // second. Both assume four entries.
            if ((!pinfo.alive) || (!pinfo.GoingToBealive))
            {
                if (pinfo.User != (int)ePLAYERTYPE.LOCALPLAYER)
                {
                    droppedComp++;
                }
            }
            if ((!pinfo.alive) || (!pinfo.GoingToBealive))
            {
                droppedAll++;
            }
        }
        if (droppedComp == 3)
        {
            // 主人公勝利
            if (isStory)
            {
                tohopoly.gi.stat = eGameStatus.AdvWin;
            }
            else
            {
                tohopoly.gi.stat = eGameStatus.WinLabel;
            }
            ret = true;
        }
        else if (droppedAll == 3)
        {
            // 主人公敗者
            // イベント発生
            if (isStory)
            {
                tohopoly.gi.stat = eGameStatus.AdvLose;
            }
            else
            {
                // システムの処理
                resultStat = eGameStatus.GameLose;
                OverlapMode(eGAMEMODE.GM_LABEL, true);
                ((GM_LABEL)gameMgr.CurrentMode).setLabel(1);
            }
            ret = true;
        }
        return ret;
    }

    /// <summary>
    /// タイルに設置物がないかを調べて、トラップなら反応。
    /// </summary>
    /// <param name="ply"></param>
    void checkTrap(int ply)
    {
        // Checks a trap on the cell just entered. It runs on every step, including the landing
        // step.
        PlayerInfo info = (PlayerInfo)GI.entryInfo[ply];

        // トラップボックスがあるか
        AreaInfo areaInfo = getAreaInfo(info.X, info.Y);

        // お守りを持っていた時
        int charmSlot = isHavingItem(ply, 4);
        // Holding item 4 removes any trap on this cell without effect, and the held item is used
        // up.
        if ((areaInfo.item > 0) && (charmSlot >= 0))
        {
            drawEffect(info.X, info.Y, 0);
            DeleteItem(info, charmSlot);
            areaInfo.item = 0;
            DeleteDynamicSprite(info.X, info.Y);
        }
        else
        {
            switch (areaInfo.item)
            {
                // Trap 1 sets step to 1, and progress then lowers it to 0, so the player stops on
                // this cell. ForcedStop then blocks buying there.
                case 1:
                    // 止まる
                    info.step = 1;
                    info.ForcedStop = true;

                    getSpr("StepNum").Info.Visible = false;
                    areaInfo.item = 0;
                    DeleteDynamicSprite(info.X, info.Y);
                    break;
                // Trap 3 sets Rest 2. The next frame's Rest check in calcStatus ends this move,
                // and one more turn is skipped after it.
                case 3:
                    // 休み
                    info.Rest = 2;
                    areaInfo.item = 0;
                    getSpr("StepNum").Info.Visible = false;
                    DeleteDynamicSprite(info.X, info.Y);
                    break;
                // Trap 17 lowers the dice used on the next roll. DiceNum 2 becomes 1 die for one
                // roll; the dice return then restores DiceUseNum. With DiceNum 1 it reaches 0, and
                // the player rests instead.
                case 17:
                    // 使えるダイス数を減らし、無くなったら休み
                    info.DiceUseNum--;
                    if (info.DiceUseNum <= 0)
                    {
                        info.Rest = 2;
                        info.DiceUseNum = info.DiceNum;
                        getSpr("StepNum").Info.Visible = false;
                    }
                    areaInfo.item = 0;
                    DeleteDynamicSprite(info.X, info.Y);
                    break;
            }
        }
    }

    /// <summary>
    /// インカムポイントにいないかをチェック
    /// </summary>
    /// <param name="ply"></param>
    void checkIncomePoint(int ply)
    {
        // Passing or landing on the player's home area pays 100 × IncomeRate; for example,
        // IncomeRate 2 gives 200.
        PlayerInfo pinfo = (PlayerInfo)GI.entryInfo[ply];
        AreaInfo areainfo = getAreaInfo(pinfo.X, pinfo.Y);

        Debug.Log("インカムチェック P" + pinfo.ID + "(" + ply + "/ icp:" + pinfo.IncomePoint + ") " + areainfo.Name + " aid:" + areainfo.ID);

        if (areainfo.ID == pinfo.IncomePoint)
        {
            // 本拠地を通過したらパワーを得る
            pinfo.MPower += (short)(100.0f * pinfo.IncomeRate);
            drawEffect(pinfo.X, pinfo.Y, 0);
            updateScore();
        }
    }

    /// <summary>
    /// 歩数分の地域を抽出。未所有地を探す。
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <returns></returns>
    int CheckRoute(int x, int y)
    {
        // Walks ahead from the current cell, with i being the distance. Each unowned cell at
        // distance 2 to 12 is recorded, and the walk stops after the first branch or stop cell.
        // Example: unowned cells at 3 and 5 before a branch at 7 return 3 or 5 with equal chance.
        // With no candidates the result is -1, which leaves the dice free.
        ArrayList noOwner = new ArrayList();
        for (int i = 0; i < 13; i++)
        {
            AreaInfo ainfo = getAreaInfo(x, y);
            if ((1 < i) && (ainfo.Owner == 0))
            {
                Debug.Log("[" + noOwner.Count + "]=" + i);
                noOwner.Add(i);
            }
            // 方向によって、x yの値を書き換える
            if (ainfo.Dir == (int)eDir.DIR_LEFT) x--;
            else if (ainfo.Dir == (int)eDir.DIR_UP) y++;
            else if (ainfo.Dir == (int)eDir.DIR_RIGHT) x++;
            else if (ainfo.Dir == (int)eDir.DIR_DOWN) y--;
            else break;
        }
        int roll = -1;
        if (noOwner.Count > 0)
        {
            int rs = UnityEngine.Random.Range(0, noOwner.Count);
            Debug.Log("r=" + rs);
            roll = int.Parse(noOwner[rs].ToString());
        }
        return roll;
    }

    /// <summary>
    /// 盤面を作る
    /// </summary>
    void BuildScreen()
    {
        // Creates the three cell sprites for every non-negative Cell entry. x and y come from the
        // index; for example, with a width of 10, index 35 is x 5, y 3.
        for (int i = 0; i < tohopoly.Cell.Length; i++)
        {
            if (tohopoly.Cell[i] >= 0)
            {
                int no = tohopoly.Cell[i];
                int ix = i % (int)eDefaultInfo.MapWidth;
                int iy = i / (int)eDefaultInfo.MapWidth;
                Debug.Log("ix : " + ix + " iy : " + iy);

                CreateMapCell(no, ix, iy);
            }
        }
    }

    /// <summary>
    /// アイテムを作る
    /// </summary>
    void BuildItem()
    {
        // Re-creates an icon for every area whose item field is set, without the placement sound.
        foreach (AreaInfo ainfo in GI.areaInfo)
        {
            if (ainfo.item > 0)
            {
                InstallItem(ainfo.mapx, ainfo.mapy, ainfo.item, false);
            }
        }
    }

    /// <summary>
    /// 指定座標を中心に盤面がスクロールするように調整
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    void setMapLocation(int x, int y)
    {
        // Pixel centre of cell (x, y). For (6, 3): cellx = 96 + 732 - 150 + 64 + 128 = 870 and
        // celly = -40 + 366 + 120 + 80 = 526. On a 1280 × 720 screen the map offset is (-230,
        // -166).
        int cellx = CELL_LEFT + x * CELL_H_MGN - y * CELL_LEFTBACK + LAND_H + (CELL_WIDTH / 2);
        int celly = CELL_TOP + y * CELL_V_MGN + LAND_V + (CELL_HEIGHT / 2);

        // この座標をスクリーンの中心にもってくる
        int nx = (gameMgr.idWidth / 2) - cellx;
        int ny = (gameMgr.idHeight / 2) - celly;

        // The offset is clamped so the map never shows past its edges; for example, a cell near
        // the top left gives a positive offset, which is clamped to 0.
        if (0 < nx)
        {
            nx = 0;
        }
        if (nx < -(getSpr("Map").Info.Width - gameMgr.idWidth))
        {
            nx = gameMgr.idWidth - getSpr("Map").Info.Width;
        }

        if (0 < ny)
        {
            ny = 0;
        }
        if (ny < -(getSpr("Map").Info.Height - gameMgr.idHeight))
        {
            ny = gameMgr.idHeight - getSpr("Map").Info.Height;
        }
        getSpr("Map").Info.X = nx;
        getSpr("Map").Info.Y = ny;
        getSpr("Map").updateChildPosition();

    }// void setMapLocation(int x,int y)

    /// <summary>
    /// エフェクトを描く
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    void drawEffect(int x, int y, int no)
    {
        // エフェクト
        Sprite sprEffct = getSpr("Effect01");
        // Places the single shared Effect01 sprite over the cell and restarts its 16-frame
        // animation. Only one effect shows at a time, so a later call replaces an earlier one.
        sprEffct.Info.X = CELL_LEFT + x * CELL_H_MGN - y * CELL_LEFTBACK + LAND_H;
        sprEffct.Info.Y = CELL_TOP + y * CELL_V_MGN + (LAND_H / 2);
        sprEffct.Info.Visible = true;
        sprEffct.Info.AnimPos = 0;
        sprEffct.Info.AnimCount = 16;
        sprEffct.Info.AnimSpeed = 0;
        if (no == 5) sprEffct.Info.AnimSpeed *= 4;
        sprEffct._animetime = Time.time;

        // テクスチャを再度読み込む
        string texname = "Effect" + no.ToString("D2");
        Debug.Log(texname);
        // Texture "Effect" + two-digit number is loaded into the Effect01 slot; for example, no 2
        // loads Effect02. Both the named sprite and its draw-order entry get the new texture.
        gameMgr.ReloadTexture("Effect01", texname);
        sprEffct.Texture = (Texture2D)gameMgr.SM.texCtrl.texlist["Effect01"];
        ((Sprite)gameMgr.SM.sprOrder[gameMgr.SM.MakeSprOrderName(getSpr("Effect01"))]).Texture = (Texture2D)gameMgr.SM.texCtrl.texlist["Effect01"];

        // The sound is numbered 200 + no, so effect 2 plays SE202.
        gameMgr.PlaySe("SE" + (200 + no).ToString("D3"));
    }

    /// <summary>
    /// マップセルを再描写
    /// </summary>
    void drawAllMapCell()
    {
        for (int i = 0; i < (int)eDefaultInfo.MapWidth; i++)
        {
            for (int j = 0; j < (int)eDefaultInfo.MapHeight; j++)
            {
                drawMapCell(i, j);
            }
        }
    }

    /// <summary>
    /// マップセルを再描写
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    void drawMapCell(int x, int y)
    {
        int no = tohopoly.Cell[x + y * (int)eDefaultInfo.MapWidth];
        if (no != -1)
        {
            drawMapCell(no);
        }
    }

    /// <summary>
    /// マップセルを再描写
    /// </summary>
    void drawMapCell(int no)
    {
    }

    /// <summary>
    /// マップセルを作る。
    /// </summary>
    void CreateMapCell(int no, int ix, int iy)
    {
        Sprite spr;

        // 旗
        SpriteInfo info = new SpriteInfo();
        // The flag sprite carries the area ID in its name ("CellOwner" + 3 digits). OnLClick and
        // CellOnHover parse the ID back from that name.
        info.Name = "CellOwner" + no.ToString("D3");
        info.Type = eSpriteType.ST_PLANE;
        info.Parent = "Map";
        info.File = "Owner";
        info.Width = CELL_WIDTH;
        info.Height = CELL_HEIGHT;
        info.X = CELL_LEFT + ix * CELL_H_MGN - iy * CELL_LEFTBACK;
        info.Y = CELL_TOP + iy * CELL_V_MGN;
        // Draw order: ground at 100 + ID, flag at 200 + ID, value text at 600 + ID, item and
        // particle sprites from 8000 upward.
        info.Z = 200 + no;
        info.Col = 4;
        info.Cell = 0;
        info.Visible = true;
        info.Enabled = true;
        // Pixel-checked, so clicks and hover on the transparent part of the flag image pass
        // through.
        info.PixelCheck = true;
        spr = gameMgr.preCreateSprite(info);
        spr.OnLButtonDown = CellOnLButton;
        spr.OnMouseHover = CellOnHover;
        spr.OnMouseOut = CellOnMouseOut;
        gameMgr.createNewSprite(spr);
        getSpr("Map").ChildList.Add(spr);

        // An owned area shows the owner's entry-numbered CharaTip texture. A hidden area
        // (invisible) shows the plain Owner texture unless the local player has InvisiArea.
        if (((AreaInfo)GI.areaInfo[no]).Owner != 0)
        {
            AreaInfo areainfo = (AreaInfo)GI.areaInfo[no];
            PlayerInfo pinfo = (PlayerInfo)GI.entryInfo[tohopoly.getEntryIDFromCharaID(areainfo.Owner)];
            int ownNo = tohopoly.getEntryIDFromCharaID(areainfo.Owner) + 1;
            string texname = "CharaTip" + ownNo.ToString("D3");
            if (areainfo.invisible && !userPlayer.InvisiArea)
            {
                texname = "Owner";
            }
            if (areainfo.Owner == 0)
            {
                texname = "Owner";
            }
            spr.Texture = (Texture2D)gameMgr.SM.texCtrl.texlist[texname];
        }

        // 地面画像
        info = new SpriteInfo();
        // The ground sprite's cell index is the area's Landatr, in a 3-column sheet.
        info.Name = "CellLand" + no.ToString("D3");
        info.Type = eSpriteType.ST_PLANE;
        info.Parent = "Map";
        info.File = "Land";
        info.Width = 138;
        info.Height = LAND_H - 22;
        info.X = CELL_LEFT + ix * CELL_H_MGN - iy * CELL_LEFTBACK + LAND_H - 28;
        info.Y = CELL_TOP + iy * CELL_V_MGN + LAND_V;
        info.Z = 100 + no;
        info.Col = 3;
        // Clicking the ground or the value text starts a map drag, the same as clicking the flag.
        info.Cell = ((AreaInfo)GI.areaInfo[no]).Landatr;
        info.Visible = true;
        info.Enabled = true;
        spr = gameMgr.preCreateSprite(info);
        spr.OnLButtonDown = CellOnLButton;
        gameMgr.createNewSprite(spr);
        getSpr("Map").ChildList.Add(spr);

        info = new SpriteInfo();
        info.Name = "CellValue" + no.ToString("D3");
        info.Type = eSpriteType.ST_TEXT;
        info.Parent = "Map";
        info.Width = 128;
        info.Height = 40;
        info.X = CELL_LEFT + ix * CELL_H_MGN - iy * CELL_LEFTBACK + LAND_H - 16;
        info.Y = CELL_TOP + iy * CELL_V_MGN + LAND_V + 6;
        info.Z = 600 + no;
        info.Visible = true;
        info.Enabled = true;
        // The value text is centred to 8 characters; for example, 120 becomes "   120  ".
        info.Text = Centering(getLandValueText(no), 8);
        info.Alpha = 1.0f;
        info.Red = 0.0f;
        info.Green = 0.0f;
        info.Blue = 0.0f;
        info.FontEffect = eFontEffect.OUTLINE;
        info.FontHeight = eFONTSIZE.FS_NORMAL;
        spr = gameMgr.preCreateSprite(info);
        spr.OnLButtonDown = CellOnLButton;
        gameMgr.createNewSprite(spr);
        getSpr("Map").ChildList.Add(spr);
    }

    /// <summary>
    /// マスの判定管理
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public bool CellOnHover(object obj)
    {
        // リザルト画面では、ポップアップを表示しない。
        if ((!getSpr("Btn_Title").Info.Visible) &&
            (tohopoly.gi.stat != eGameStatus.SelectRelease)) return true;

        // Hover text appears only when Btn_Title is visible, which is during the local player's
        // command wait, or during SelectRelease.
        getSpr("Popup").Info.Visible = true;
        getSpr("PopupMsg").Info.Visible = true;

        if (((Sprite)obj).Info.getName().IndexOf("CellOwner") >= 0)
        {
            int resId = int.Parse(((Sprite)obj).Info.getName().Substring(9, 3));
            AreaInfo areainfo = (AreaInfo)GI.areaInfo[resId];
            // The text is the area name, its value text, and, for an owned area that is not hidden
            // from the user, the owner's name from playerInfo indexed by chara ID - 1.
            string txt = areainfo.Name + "        マナ：" + getLandValueText(areainfo.ID);
            if (areainfo.Owner > 0)
            {
                if (!areainfo.invisible || userPlayer.InvisiArea)
                {
                    txt += " " + tohopoly.playerInfo[areainfo.Owner - 1].CharaName;
                }
            }
            getSpr("PopupMsg").Info.FontHeight = eFONTSIZE.FS_LARGE;
            getSpr("PopupMsg").Info.Text = txt;
        }
        return true;
    }

    /// <summary>
    /// マスから離れた時の判定
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public bool CellOnMouseOut(object obj)
    {
        // During MsgRelease the popup stays visible after the cursor leaves a cell. Otherwise it
        // hides unless alwaysPopup is set.
        if (tohopoly.gi.stat == eGameStatus.MsgRelease)
        {
            getSpr("Popup").Info.Visible = true;
            getSpr("PopupMsg").Info.Visible = true;
            getSpr("PopupMsg").Info.FontHeight = eFONTSIZE.FS_LARGE;
        }
        else
        {
            if (!alwaysPopup)
            {
                getSpr("Popup").Info.Visible = false;
                getSpr("PopupMsg").Info.Visible = false;
            }
        }
        return true;
    }

    /// <summary>
    /// ポインティングデバイスが押されたタイル
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public bool CellOnLButton(object obj)
    {
        // マップのスクロールを開始する
        getSpr("Map").bDrag = true;
        // Any click on a cell sprite starts a map drag from the cursor's position; MapOnMouseMove
        // applies it.
        getSpr("Map").DragPos = gameMgr.ScrXY_IdXY(gameMgr.nowCursor);

        return true;
    }

    /// <summary>
    /// ドラッグ中のマウスイベント処理
    /// </summary>
    public bool MapOnMouseMove(object obj)
    {
        Sprite spr = getSpr("Map");

        // ドラッグ中なら、スクロールを行う
        if (spr.bDrag)
        {
            // Moves the map by the cursor's movement since the last event, clamps it the same way
            // as setMapLocation, and saves the new cursor position as the next reference.
            Vector3 curpos = ((Vector3)obj) - spr.DragPos;

            int nx = spr.Info.X + (int)curpos.x;
            int ny = spr.Info.Y + (int)curpos.y;

            if (0 < nx)
            {
                nx = 0;
            }
            if (nx < -(getSpr("Map").Info.Width - gameMgr.idWidth))
            {
                nx = gameMgr.idWidth - getSpr("Map").Info.Width;
            }

            if (0 < ny)
            {
                ny = 0;
            }
            if (ny < -(getSpr("Map").Info.Height - gameMgr.idHeight))
            {
                ny = gameMgr.idHeight - getSpr("Map").Info.Height;
            }
            spr.Info.X = nx;
            spr.Info.Y = ny;
            spr.DragPos = (Vector3)obj;
            spr.updateChildPosition();
        }

        return true;
    }

    /// <summary>
    /// パーティクルをすべて削除
    /// </summary>
    private void ParticleDeleteAll()
    {
        // Resets the particle counter, then removes from both sprite tables every key in which
        // "DynSpr" appears after the first character, also taking those sprites out of the map's
        // children and OwnerList. Keys are collected first, because a Hashtable cannot be modified
        // while it is being enumerated.
        DynSprNo = 0;
        ArrayList als = new ArrayList();
        // sprリストを削除
        foreach (string s in gameMgr.SM.spr.Keys)
        {
            if (s.IndexOf("DynSpr") > 0)
            {
                als.Add(s);
            }
        }
        foreach (string n in als)
        {
            gameMgr.SM.spr.Remove(n);
        }

        // sprOrderリストを削除
        als = new ArrayList();
        foreach (string s in gameMgr.SM.sprOrder.Keys)
        {
            if (s.IndexOf("DynSpr") > 0)
            {
                als.Add(s);
            }
        }
        foreach (string n in als)
        {
            getSpr("Map").ChildList.Remove(gameMgr.SM.sprOrder[n]);
            OwnerList.Remove(gameMgr.SM.sprOrder[n]);
            gameMgr.SM.sprOrder.Remove(n);
        }
    }

    /// <summary>
    /// パワー移動のエフェクトを描く
    /// </summary>
    /// <param name="x">元のx</param>
    /// <param name="y">元のy</param>
    /// <param name="dx">先のx</param>
    /// <param name="dy">先のy</param>
    /// <param name="pow">パワー</param>
    void drawPowerParticle(int x, int y, int dx, int dy, int pow)
    {
        ParticleDeleteAll();

        // One large particle per 100 power and one small one per remaining 10. For example, 250
        // gives 2 large and 5 small, while 9 gives none.
        int big = pow / 100;
        int little = (pow % 100) / 10;

        for (int i = 0; i < big; i++)
        {
            CreateDynamicSprite(x, y, dx, dy, "Power2", 24, 24);
        }
        for (int i = 0; i < little; i++)
        {
            CreateDynamicSprite(x, y, dx, dy, "Power1", 12, 12);
        }
    }

    /// <summary>
    /// パワー移動のための動的スプライトを描く
    /// </summary>
    void CreateDynamicSprite(int x, int y, int dx, int dy, string texname, int w, int h)
    {
        SpriteInfo info = new SpriteInfo();
        // Particle names are DynSpr0, DynSpr1 and so on, and ParticleDeleteAll resets the counter.
        info.Name = "DynSpr" + DynSprNo;
        DynSprNo++;
        info.Type = eSpriteType.ST_PLANE;
        info.Parent = "Map";
        info.File = texname;
        info.Width = w;
        info.Height = h;
        info.X = CELL_LEFT + x * CELL_H_MGN - y * CELL_LEFTBACK + LAND_H + CELL_LEFTBACK;
        info.Y = CELL_TOP + y * CELL_V_MGN + (LAND_H / 2) + 60;
        info.Z = 8000 + DynSprNo;
        info.Visible = true;
        info.Enabled = true;

        Sprite sp = gameMgr.preCreateSprite(info);
        // The particle starts over the source cell and travels to the same offset over the
        // destination cell, with 2.0f passed as the third setParticle argument.
        sp.setParticle(CELL_LEFT + dx * CELL_H_MGN - dy * CELL_LEFTBACK + LAND_H + CELL_LEFTBACK, CELL_TOP + dy * CELL_V_MGN + (LAND_H / 2) + 60, 2.0f);
        gameMgr.createNewSprite(sp);
        getSpr("Map").ChildList.Add(sp);
        getSpr("Map").updateChildPosition();
    }

    int DynSprNo = 0;

    /// <summary>
    /// アイテムの動的スプライトを描く
    /// </summary>
    public void CreateDynamicSprite(int x, int y, int n)
    {
        // A negative item number removes the icon instead. Icons are named by position, so cell
        // (3, 7) is "ItemSpr0307". The 8-column sheet cell is the item id.
        if (n >= 0)
        {
            SpriteInfo info = new SpriteInfo();
            info.Name = "ItemSpr" + x.ToString("D2") + y.ToString("D2");
            info.Type = eSpriteType.ST_PLANE;
            info.Parent = "Map";
            info.File = "Item";
            info.Width = LAND_H;
            info.Height = LAND_H;
            info.Col = 8;
            info.Cell = n;
            info.X = CELL_LEFT + x * CELL_H_MGN - y * CELL_LEFTBACK + (CELL_WIDTH / 2) - ((LAND_H / 2));
            info.Y = CELL_TOP + y * CELL_V_MGN + LAND_H - 16;
            info.Z = 8000 + x + y * (int)eDefaultInfo.MapWidth;
            info.Visible = true;
            info.Enabled = true;

            Sprite sp = gameMgr.preCreateSprite(info);
            info.Z = 8000 + x + (y * (int)eDefaultInfo.MapWidth);
            info.Z = info.Z + (ZOrder * 10000);
            gameMgr.createNewSprite(eGAMEMODE.GM_GAMEBOARD, sp);
            sp.Info.Affiliation = UID;
            getSpr("Map").ChildList.Add(sp);
            getSpr("Map").updateChildPosition();
        }
        else
        {
            DeleteDynamicSprite(x, y);
        }
    }

    /// <summary>
    /// アイテムの動的スプライトを削除
    /// </summary>
    public void DeleteDynamicSprite(int x, int y)
    {
        // Looks up the icon by the same position name used when it was created, then detaches and
        // deletes it.
        Sprite sp = getSpr("ItemSpr" + x.ToString("D2") + y.ToString("D2"));
        getSpr("Map").ChildList.Remove(sp);
        getSpr("Map").updateChildPosition();
        gameMgr.deleteSprite(sp);
    }

    /// <summary>
    /// 地域名を指定してアイテムの動的スプライトを生成
    /// </summary>
    public void CreateDynamicItem(string areaname, int n)
    {
        // Uses the first area whose Name matches; if none matches, nothing is created.
        foreach (AreaInfo info in GI.areaInfo)
        {
            if (info.Name == areaname)
            {
                CreateDynamicSprite(info.mapx, info.mapy, n);
                break;
            }
        }
    }

    /// <summary>
    /// アイテムにマウスを乗せた時
    /// </summary>
    public bool ItemOnMouseHover(object obj)
    {
        // Moves the ItemCur highlight over a visible item slot.
        Sprite spr = (Sprite)obj;
        if (spr.Info.Visible)
        {
            getSpr("ItemCur").Info.Visible = true;
            getSpr("ItemCur").Info.X = spr.Info.X;
        }
        return true;
    }

    /// <summary>
    /// アイテムからマウスを出した時
    /// </summary>
    public bool ItemOnMouseOut(object obj)
    {
        getSpr("ItemCur").Info.Visible = false;
        return true;
    }

    /// <summary>
    /// アイテムがクリックされた時
    /// </summary>
    public bool ItemOnLClick(int ply, int n)
    {
        // プレイヤー情報
        PlayerInfo info = (PlayerInfo)GI.entryInfo[ply];

        // ユーザのアクション入力待ちの場合のみ、処理がある
        if (tohopoly.gi.stat == eGameStatus.WaitCommand)
        {
            // Items work only while the turn's player waits for a command. Items 2 and 4 are not
            // handled here; askingPurchase and checkTrap use them passively.
            int i = info.item[n];
            switch (i)
            {
                // 陰陽玉
                // お神酒
                // 神隠し
                case 1:
                case 3:
                case 17:
                    // 設置マークがあったら設置できない
                    AreaInfo areainfo = getAreaInfo(info.prevX, info.prevY);
                    if (areainfo.item == 0)
                    {
                        InstallItem(info.prevX, info.prevY, i);
                        drawEffect(info.prevX, info.prevY, 1);

                        // アイテム削除
                        DeleteItem(info, n);
                    }
                    break;
                // 天狗の羽
                case 5:
                    // Item 5 returns the player to the start cell. The turn then skips the roll
                    // and goes straight to the push check and landing there.
                    info.X = info.StartX;
                    info.Y = info.StartY;
                    drawEffect(info.X, info.Y, 2);

                    // アイテム削除
                    DeleteItem(info, n);

                    tohopoly.gi.stat = eGameStatus.CheckPushing;
                    PushChara = ply;
                    break;
                // お札（出目予約）
                case 6:
                case 7:
                case 8:
                case 9:
                case 10:
                case 11:
                case 12:
                case 13:
                case 14:
                case 15:
                case 16:
                    // A talisman reserves the roll i - 4, so item 6 reserves 2 and item 16
                    // reserves 12. The reservation is applied at the next roll.
                    info.ReservedDice = i - 6 + 2;
                    drawEffect(info.X, info.Y, 2);

                    // アイテム削除
                    DeleteItem(info, n);
                    break;
            }
        }
        return true;
    }

    /// <summary>
    /// アイテム設置
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <param name="n"></param>
    public void InstallItem(int x, int y, int n)
    {
        // The two-argument overload plays the placement sound. BuildItem uses the four-argument
        // form with se false.
        InstallItem(x, y, n, true);
    }

    /// <summary>
    /// アイテム設置
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <param name="n"></param>
    public void InstallItem(int x, int y, int n, bool se)
    {
        Debug.Log("InstallItem x:" + x + " y:" + y + " n:" + n);
        // The area's item field drives trap checks, and the icon is only its display. Both are set
        // here.
        AreaInfo areainfo = getAreaInfo(x, y);
        areainfo.item = n;
        CreateDynamicSprite(x, y, n);
        if (se)
        {
            gameMgr.PlaySe("se011");
        }
    }

    /// <summary>
    /// アイテム削除
    /// </summary>
    public void DeleteItem(PlayerInfo p, int n)
    {
        // Clears slot n, then shifts the next item down into each empty slot, in one pass over
        // slots 0 to 2. Example: removing slot 1 from [a, b, c, d] gives [a, c, d, 0]. Slot 3 is
        // read, so the item array needs at least four entries.
        p.item[n] = 0;

        // アイテムを詰める
        for (int m = 0; m < 3; m++)
        {
            if (p.item[m] == 0)
            {
                p.item[m] = p.item[m + 1];
                p.item[m + 1] = 0;
            }
        }

        updateItem();
    }

    /// <summary>
    /// キャラクタを正しい位置に持ってくる
    /// </summary>
    /// <param name="no"></param>
    void setPosCharaSpr(int no)
    {
        // Entry no is drawn as sprite Chara(no + 1). A living player is placed on their cell, and
        // a player who is out is hidden.
        PlayerInfo info = (PlayerInfo)GI.entryInfo[no];
        Sprite spr = getSpr("Chara" + (no + 1));

        // 現在手番か否か
        int plturn = GI.nowTurn % GI.entryInfo.Count;
        // The current player bobs at full height, and the others at 0.4 of it.
        float n = 0.4f;
        if (plturn == no)
        {
            n = 1.0f;
        }

        if (info.alive)
        {
            spr.Info.Visible = true;
            if (info.Rest == 0)
            {
                info.degree += 10;
                if (info.degree > 360)
                {
                    info.degree -= 360;
                }
                spr.Info.X = CELL_LEFT + info.X * CELL_H_MGN - info.Y * CELL_LEFTBACK + (CELL_WIDTH / 2) - (CHARA_WIDTH / 2);
                // degree advances 10 per frame and wraps past 360, for a 36-frame bob cycle. The
                // offset is sin(degree) × 8 × n, truncated; at 90° the current player is raised 8
                // px and the others 3 px.
                spr.Info.Y = CELL_TOP + info.Y * CELL_V_MGN + (CELL_HEIGHT / 4) + ((short)(Mathf.Sin(0.017453292f * info.degree) * 8.0f * n)) - 40;
            }
            else
            {
                // 休み中は揺らさない
                spr.Info.X = CELL_LEFT + info.X * CELL_H_MGN - info.Y * CELL_LEFTBACK + (CELL_WIDTH / 2) - (CHARA_WIDTH / 2);
                // A resting player does not bob and sits 16 px lower.
                spr.Info.Y = CELL_TOP + info.Y * CELL_V_MGN + (CELL_HEIGHT / 4) + 16 - 40;
            }
        }
        else
        {
            spr.Info.Visible = false;
        }
    }

    /// <summary>
    /// 指定セルの値段、持ち主表示を再描写
    /// </summary>
    /// <param name="no"></param>
    void updateCell(int no)
    {
        Debug.Log("updateCell " + no);
        Sprite sp;
        string texname;

        // Redraws one area's flag and value text from its Owner, Value and invisible fields. Every
        // change of ownership or level must call this.
        sp = getSpr("CellOwner" + no.ToString("D3"));
        AreaInfo areainfo = (AreaInfo)GI.areaInfo[no];
        texname = "Owner";
        bool bHidden = false;
        if (areainfo.Owner != 0)
        {
            PlayerInfo pinfo = (PlayerInfo)GI.entryInfo[tohopoly.getEntryIDFromCharaID(areainfo.Owner)];
            int ownNo = tohopoly.getEntryIDFromCharaID(areainfo.Owner) + 1;
            texname = "CharaTip" + ownNo.ToString("D3");
            // The owner is hidden when the area is invisible and the local player lacks
            // InvisiArea.
            bHidden = areainfo.invisible && !userPlayer.InvisiArea;
            if (bHidden)
            {
                texname = "Owner";
            }
        }

        if (texname == "Owner")
        {
            texname = "Owner";
        }

        Debug.Log("texname : " + texname);
        sp.Texture = (Texture2D)gameMgr.SM.texCtrl.texlist[texname];
        if (sp.Texture == null)
        {
            Debug.Log(sp.Info.Name + " Texture is null (@updateCell)");
            gameMgr.ReloadTexture(sp.Info.getName(), texname);
        }

        sp = getSpr("CellValue" + no.ToString("D3"));
        sp.Info.Text = Centering(getLandValueText(no), 8);
        if (bHidden)
        {
            // A hidden area shows Income × 5 in place of its real value; for example, Income 20
            // shows 100.
            sp.Info.Text = Centering((areainfo.Income * 5).ToString(), 8);
        }

        // 独占リゾートが発生したケース
        if (isMonopolized(no))
        {
            // When the group is fully owned, every other area in the group is refreshed too,
            // because evalLandValue now gives each of them the ×5 bonus.
            foreach (AreaInfo ainfo in GI.areaInfo)
            {
                if (((AreaInfo)GI.areaInfo[no]).Landatr == ainfo.Landatr && (ainfo.ID != no))
                {
                    sp = getSpr("CellValue" + ainfo.ID.ToString("D3"));
                    sp.Info.Text = Centering(getLandValueText(ainfo.ID), 8);
                    if (bHidden)
                    {
                        sp.Info.Text = Centering((ainfo.Income * 5).ToString(), 8);
                    }
                }
            }
        }
    }

    /// <summary>
    /// スコア更新
    /// </summary>
    void updateScore()
    {
        for (int i = 0; i < Math.Min(GI.entryInfo.Count, 4); i++)
        {
            // At most four score panels, spaced 201 px apart, so panel 4 starts at x 603.
            getSpr("ScorePanel" + (i + 1)).Info.X = i * 201;
            getSpr("ScorePanel" + (i + 1)).Info.Y = 0;
            getSpr("ScorePanel" + (i + 1)).Info.Enabled = true;
            getSpr("ScorePanel" + (i + 1)).Info.Visible = true;
            getSpr("Score" + (i + 1)).Info.Enabled = true;
            getSpr("Score" + (i + 1)).Info.Visible = true;
            getSpr("Score" + (i + 1)).Info.FontHeight = eFONTSIZE.FS_NORMAL;
            getSpr("Score" + (i + 1)).Info.Text = ((PlayerInfo)GI.entryInfo[i]).MPower.ToString();

            getSpr("Mana" + (i + 1)).Info.Enabled = true;
            getSpr("Mana" + (i + 1)).Info.Visible = true;
            getSpr("Mana" + (i + 1)).Info.FontHeight = eFONTSIZE.FS_NORMAL;
            getSpr("Mana" + (i + 1)).Info.Text = ((PlayerInfo)GI.entryInfo[i]).Mana.ToString();

            // 保留星表示のクリア
            for (int j = 0; j < 2; j++)
            {
                getSpr("Star" + (i + 1) + "_" + (j + 1)).Info.Visible = false;
            }
            // 保留星をアピール
            for (int j = 0; j < Math.Min(((PlayerInfo)GI.entryInfo[i]).Left, (short)2); j++)
            {
                // The number of stars shown is Left (the substitute count), up to a maximum of 2.
                getSpr("Star" + (i + 1) + "_" + (j + 1)).Info.Visible = true;
            }
            getSpr("ScorePanel" + (i + 1)).updateChildPosition();
        }

        updateItem();
    }

    /// <summary>
    /// アイテムを更新
    /// </summary>
    void updateItem()
    {
        // ユーザのアイテム
        PlayerInfo upinfo = null;
        // Uses the first entry whose User is LOCALPLAYER. Item sprite i shows that player's slot
        // i, with the item id as the sheet cell, and empty slots are hidden.
        for (int n = 0; n < GI.entryInfo.Count; n++)
        {
            upinfo = (PlayerInfo)GI.entryInfo[n];
            if (upinfo.User == (int)ePLAYERTYPE.LOCALPLAYER)
            {
                break;
            }
        }
        if (upinfo != null)
        {
            for (int i = 0; i < (int)eGB_Const.MAX_ITEM; i++)
            {
                if (upinfo.item[i] > 0)
                {
                    getSpr("Item" + (i + 1)).setEnabled(true);
                    getSpr("Item" + (i + 1)).Info.Visible = true;
                    getSpr("Item" + (i + 1)).Info.Cell = upinfo.item[i];
                }
                else
                {
                    getSpr("Item" + (i + 1)).Info.Visible = false;
                }
            }
        }
    }

    /// <summary>
    /// ストーリーシナリオ読み込み
    /// </summary>
    public void LoadScn()
    {
        // ファイル名
        string file = "TOHO" + tohopoly.gi.userID.ToString("D3") + ".TXT";

        // ファイルを読み込む
        gameMgr.scrCtrl.loadScenario(tohopoly.getEncodedFileName(tohopoly.gi.userID), file);
    }

    /// <summary>
    /// ストーリーに使用する各トリガが発生したかをチェック
    /// </summary>
    /// <param name="trig"></param>
    bool isFiredTrigger(eTrigger trig)
    {
        // プレイヤーのNo
        int plturn = GI.nowTurn % GI.entryInfo.Count;

        // プレイヤー情報
        PlayerInfo info = (PlayerInfo)GI.entryInfo[plturn];

        // エリア情報
        AreaInfo areainfo = getAreaInfo(info.X, info.Y);

        // A trigger fires when the loaded script has a label named after the enum value, such as
        // TRIG_Stop.
        return gameMgr.scrCtrl.isJumpable(trig.ToString());
    }

    /// <summary>
    /// ストーリーに使用する各トリガのラベル名を返す
    /// </summary>
    /// <param name="trig"></param>
    string getLabelName(eTrigger trig)
    {
        // プレイヤーのNo
        int plturn = GI.nowTurn % GI.entryInfo.Count;

        // プレイヤー情報
        PlayerInfo info = (PlayerInfo)GI.entryInfo[plturn];

        // エリア情報
        AreaInfo areainfo = getAreaInfo(info.X, info.Y);

        // The label to jump to is the enum's name.
        return trig.ToString();
    }

    /// <summary>
    /// ストーリーのフラグを立てる
    /// </summary>
    public void setFlags(eTrigger trig)
    {
        // Writes the turn's context into script variables before a story label runs. Outside story
        // mode it does nothing.
        if (!isStory)
        {
            return;
        }

        // Turn
        int nTurn = GI.nowTurn / GI.entryInfo.Count;

        // 手番のプレイヤ
        int tn = GI.nowTurn % GI.entryInfo.Count;

        // プレイヤー情報
        PlayerInfo info = (PlayerInfo)GI.entryInfo[tn];

        // エリア情報
        AreaInfo areainfo = getAreaInfo(info.X, info.Y);

        // スクリプト変数に書き込む
        gameMgr.scrCtrl.setValue("Chara", info.ID.ToString());
        // Area is the ID of the turn player's cell, and Turn counts full rounds: with 4 entries,
        // nowTurn 9 is round 2.
        gameMgr.scrCtrl.setValue("Area", areainfo.ID.ToString());
        gameMgr.scrCtrl.setValue("Turn", nTurn.ToString());
        gameMgr.scrCtrl.setValue("plturn", tn.ToString());
        gameMgr.scrCtrl.setValue("trig", trig.ToString());
        // 0～99の乱数
        gameMgr.scrCtrl.setValue("Rand100", UnityEngine.Random.Range(0, 100).ToString());
        Debug.Log("Chara " + info.ID + " Area " + areainfo.ID + " Turn " + nTurn + " plturn " + tn + " trig " + trig);

        // キャラの位置をスクリプト変数に割り当てる
        for (int ply = 0; ply < GI.entryInfo.Count; ply++)
        {
            PlayerInfo tinfo = (PlayerInfo)GI.entryInfo[ply];
            AreaInfo ainfo = getAreaInfo(tinfo.X, tinfo.Y);
            string posName = string.Empty;
            // Chara IDs 1 to 14 each map to a fixed variable name ending in "Pos".
            switch (tinfo.ID)
            {
                case 1:
                    posName = "ReimuPos";
                    break;
                case 2:
                    posName = "SanaePos";
                    break;
                case 3:
                    posName = "AyaPos";
                    break;
                case 4:
                    posName = "SakuyaPos";
                    break;
                case 5:
                    posName = "RemiriaPos";
                    break;
                case 6:
                    posName = "YoumuPos";
                    break;
                case 7:
                    posName = "MarisaPos";
                    break;
                case 8:
                    posName = "TenkoPos";
                    break;
                case 9:
                    posName = "CirnoPos";
                    break;
                case 10:
                    posName = "AlicePos";
                    break;
                case 11:
                    posName = "UdongePos";
                    break;
                case 12:
                    posName = "FlanPos";
                    break;
                case 13:
                    posName = "NitoriPos";
                    break;
                case 14:
                    posName = "MokouPos";
                    break;
                default:
                    break;
            }
            // Each such variable holds the character's area ID, or -1 once the character is out.
            if (tinfo.alive)
            {
                gameMgr.scrCtrl.setValue(posName, ainfo.ID.ToString());
            }
            else
            {
                // 載ってない時は、-1 にしておく
                gameMgr.scrCtrl.setValue(posName, "-1");
            }
        }

        // 地域による占有状況フラグをたてる
        for (int i = 0; i <= 12; i++)
        {
            // STREETn is the chara ID of the entry that owns every area of street n, or "0" when
            // no entry does.
            gameMgr.scrCtrl.setValue("STREET" + i.ToString(), "0");
            for (int ip = 0; ip < 4; ip++)
            {
                if (StreetOcpy[ip, i] > 0.99f)
                {
                    // 地域の所有者が各キャラクタ情報と対応しているはず
                    gameMgr.scrCtrl.setValue("STREET" + i.ToString(), ((PlayerInfo)GI.entryInfo[ip]).ID.ToString());
                }
            }
        }


    }

    /// <summary>
    /// コンピュータ購入処理
    /// </summary>
    /// <param name="ply"></param>
    void COM_Purchase(int ply)
    {
        Debug.Log("COM購入");
        PlayerInfo pinfo = (PlayerInfo)GI.entryInfo[ply];

        // pid becomes the 1-based sprite number of this chara's entry. If the chara has no entry,
        // nothing is done.
        int pid = tohopoly.getEntryIDFromCharaID(pinfo.ID);
        if (pid < 0)
        {
            return;
        }
        pid++;
        // Think_Purchase decides whether to buy, using this chara's fixed rule.
        if (Think_Purchase(ply))
        {
            Purchase(ply);

            // 買い取り時の発言
            Sprite charaSpr = getSpr("Chara" + pid);
            // Range(0, 4): 0 and 1 show one of two lines, so a comment appears on half of the
            // purchases.
            int nn = UnityEngine.Random.Range(0, 4);
            if (nn == 0)
            {
                OverlapMode(eGAMEMODE.GM_SRF, true);
                ((GM_SRF)gameMgr.CurrentMode).setSrf(charaSpr.Info.rx + charaSpr.Info.X, charaSpr.Info.ry + charaSpr.Info.Y, tohopoly.TmplSrf[pinfo.ID - 1].BUY1);
                Debug.Log("BUY1 (" + pinfo.ID + ") " + tohopoly.TmplSrf[pinfo.ID - 1].BUY1);
            }
            if (nn == 1)
            {
                OverlapMode(eGAMEMODE.GM_SRF, true);
                ((GM_SRF)gameMgr.CurrentMode).setSrf(charaSpr.Info.rx + charaSpr.Info.X, charaSpr.Info.ry + charaSpr.Info.Y, tohopoly.TmplSrf[pinfo.ID - 1].BUY2);
                Debug.Log("BUY2 (" + pinfo.ID + ") " + tohopoly.TmplSrf[pinfo.ID - 1].BUY2);
            }
        }
        else
        {
            // 買わなかった時の発言
            Sprite charaSpr = getSpr("Chara" + pid);
            int nn = UnityEngine.Random.Range(0, 4);
            if (nn == 0)
            {
                OverlapMode(eGAMEMODE.GM_SRF, true);
                ((GM_SRF)gameMgr.CurrentMode).setSrf(charaSpr.Info.rx + charaSpr.Info.X, charaSpr.Info.ry + charaSpr.Info.Y, tohopoly.TmplSrf[pinfo.ID - 1].NOTBUY1);
                Debug.Log("NOBUY1 (" + pinfo.ID + ") " + tohopoly.TmplSrf[pinfo.ID - 1].NOTBUY1);
            }
            if (nn == 1)
            {
                OverlapMode(eGAMEMODE.GM_SRF, true);
                ((GM_SRF)gameMgr.CurrentMode).setSrf(charaSpr.Info.rx + charaSpr.Info.X, charaSpr.Info.ry + charaSpr.Info.Y, tohopoly.TmplSrf[pinfo.ID - 1].NOTBUY2);
                Debug.Log("NOBUY2 (" + pinfo.ID + ") " + tohopoly.TmplSrf[pinfo.ID - 1].NOTBUY2);
            }
        }
    }

    /// <summary>
    /// コンピュータ開放処理
    /// </summary>
    /// <param name="ply"></param>
    void COM_Release(int ply)
    {
        Debug.Log("COM開放");
        PlayerInfo pinfo = (PlayerInfo)GI.entryInfo[ply];

        // Releases one area per pass until power is non-negative, or calls Defeated when there is
        // nothing left to release.
        while (pinfo.MPower < 0)
        {
            // Think_Release picks the owned area with the highest evalLandValue; in story mode, an
            // area of street 12 is picked first.
            int aid = Think_Release(pinfo.ID);
            Debug.Log("Think_Release : " + aid);
            drawEffect(pinfo.X, pinfo.Y, 3);

            // 他に開放する地域がないので、脱落判定
            if (aid == -1)
            {
                Debug.Log("開放できる土地なし");
                Defeated(ply);
                updateScore();
                break;
            }

            AreaInfo areainfo = (AreaInfo)GI.areaInfo[aid];

            areainfo.Owner = 0;
            if (isStory)
            {
                gameMgr.scrCtrl.setValue("Own" + areainfo.Name, "0");
            }

            // The refund is half of NowValue, truncated, taken before Value is reset. For example,
            // power -120 with a 151-value area gains 75 and reaches -45, so the loop runs again.
            short add = (short)(areainfo.NowValue() / 2.0f);
            pinfo.MPower += add;
            areainfo.Value = 0;

            evalPlayerAsset(pinfo.ID);

            // 土地を更新
            updateCell(areainfo.ID);
            updateScore();
        }
    }

    /// <summary>
    /// コンピュータ方向思考処理
    /// </summary>
    /// <param name="aid"></param>
    /// <param name="step"></param>
    int COM_Which(int aid, int step)
    {
        AreaInfo ainfo = (AreaInfo)GI.areaInfo[aid];

        // Collects the allowed directions at this branch cell, in down, right, up, left order.
        ArrayList adir = new ArrayList();
        if ((ainfo.Dir & (int)eDir.DIR_DOWN) > 0)
        {
            adir.Add((int)eDir.DIR_DOWN);
        }
        if ((ainfo.Dir & (int)eDir.DIR_RIGHT) > 0)
        {
            adir.Add((int)eDir.DIR_RIGHT);
        }
        if ((ainfo.Dir & (int)eDir.DIR_UP) > 0)
        {
            adir.Add((int)eDir.DIR_UP);
        }
        if ((ainfo.Dir & (int)eDir.DIR_LEFT) > 0)
        {
            adir.Add((int)eDir.DIR_LEFT);
        }

        // This random pick stands only when the cell has a single allowed direction.
        int rnd = UnityEngine.Random.Range(0, adir.Count);
        int dirdat = int.Parse(adir[rnd].ToString());

        // With several directions, thinkDirection compares where each path ends after the
        // remaining steps, and its Value1 is the first move.
        if (adir.Count > 1)
        {
            // ステップ数分で、一番安い場所へ行く
            Pair p = thinkDirection(ainfo.mapx, ainfo.mapy, step);
            dirdat = p.Value1;
        }
        return dirdat;

    }

    Pair thinkDirection(int x, int y, int step)
    {
        Debug.Log("thinkDirection");

        Pair ret = new Pair();

        AreaInfo ainfo = getAreaInfo(x, y);
        // Recursive look-ahead: it returns in Value2 the cost at the cell where the steps run out,
        // and in Value1 the first direction taken. With 3 steps it compares the cells three moves
        // ahead along every path, and it visits each path separately.
        if (step == 0)
        {
            // Landing on an unowned or hidden area costs 0; any other area costs its NowValue.
            ret.Value2 = (ainfo.Owner == 0) || (ainfo.invisible) ? 0 : ainfo.NowValue();
        }
        else
        {

            // 4方向のCostを見る
            Pair[] p = new Pair[4];
            for (int i = 0; i < 4; i++)
            {
                p[i] = new Pair();
            }
            // 下へ移動するとき
            if ((ainfo.Dir & (int)eDir.DIR_DOWN) != 0)
            {
                // Each deeper call returns its own direction in Value1, which is overwritten here
                // with this level's direction, so the top level gets the first move.
                p[0] = thinkDirection(x, y - 1, step - 1);
                p[0].Value1 = (int)eDir.DIR_DOWN;
            }// 右へ移動するとき
            if ((ainfo.Dir & (int)eDir.DIR_RIGHT) != 0)
            {
                p[1] = thinkDirection(x + 1, y, step - 1);
                p[1].Value1 = (int)eDir.DIR_RIGHT;
            }// 上へ移動するとき
            if ((ainfo.Dir & (int)eDir.DIR_UP) != 0)
            {
                p[2] = thinkDirection(x, y + 1, step - 1);
                p[2].Value1 = (int)eDir.DIR_UP;
            }// 左へ移動するとき
            if ((ainfo.Dir & (int)eDir.DIR_LEFT) != 0)
            {
                p[3] = thinkDirection(x - 1, y, step - 1);
                p[3].Value1 = (int)eDir.DIR_LEFT;
            }

            // Each direction replaces ret only when its cost is strictly lower than ret's, checked
            // in down, right, up, left order.
            for (int i = 0; i < 4; i++)
            {
                if (p[i].Value2 < ret.Value2)
                {
                    ret = p[i];
                }
            }
        }
        return ret;
    }

    int _thinkDirection(int fromID, int step)
    {
        Debug.Log("thinkDirection");

        AreaInfo info = (AreaInfo)GI.areaInfo[fromID];

        int[,] map = new int[(int)eDefaultInfo.MapWidth, (int)eDefaultInfo.MapHeight];
        for (int i = 0; i < (int)eDefaultInfo.MapWidth; i++)
        {
            for (int j = 0; j < (int)eDefaultInfo.MapHeight; j++)
            {
                map[i, j] = -1;
            }
        }

        Debug.Log("step " + step);

        // 地図からサーチする
        // 起動エリアに、起動ステップを書き出す
        map[info.mapx, info.mapy] = step;

        // エリア全てから検索
        for (int i = 0; i < step; i++)
        {
            // マスから調べる
            for (int j = 0; j < (int)eDefaultInfo.MapHeight; j++)
            {
                for (int k = 0; k < (int)eDefaultInfo.MapWidth; k++)
                {
                    if (map[k, j] > 0)
                    {
                        AreaInfo ninfo = getAreaInfo(k, j);
                        if (ninfo != null)
                        {
                            if ((ninfo.Dir & (int)eDir.DIR_DOWN) > 0)
                            {
                                if (map[k, j - 1] == -1)
                                {
                                    map[k, j - 1] = map[k, j] - 1;
                                }
                            }
                            if ((ninfo.Dir & (int)eDir.DIR_RIGHT) > 0)
                            {
                                if (map[k + 1, j] == -1)
                                {
                                    map[k + 1, j] = map[k, j] - 1;
                                }
                            }
                            if ((ninfo.Dir & (int)eDir.DIR_UP) > 0)
                            {
                                if (map[k, j + 1] == -1)
                                {
                                    map[k, j + 1] = map[k, j] - 1;
                                }
                            }
                            if ((ninfo.Dir & (int)eDir.DIR_LEFT) > 0)
                            {
                                if (map[k - 1, j] == -1)
                                {
                                    map[k - 1, j] = map[k, j] - 1;
                                }
                            }
                        }
                    }
                }
            }
        }

        // デバッグ表示
        string maps = String.Empty;
        for (int j = 0; j < (int)eDefaultInfo.MapHeight; j++)
        {
            maps = String.Empty;
            for (int k = 0; k < (int)eDefaultInfo.MapWidth; k++)
            {
                maps += map[k, j] + " ";
            }
            Debug.Log(maps);
        }

        // マップを再チェック
        int targetCost = int.MaxValue;
        int targetx = -1;
        int targety = -1;

        // 購入と思考する
        for (int i = 0; i < (int)eDefaultInfo.MapWidth; i++)
        {
            for (int j = 0; j < (int)eDefaultInfo.MapHeight; j++)
            {
                if (map[i, j] == 0)
                {
                    AreaInfo ninfo = getAreaInfo(i, j);
                    int cost = ninfo.NowValue();
                    // 未所有地はコスト0
                    if (ninfo.Owner == 0) cost = 0;
                    if (cost < targetCost)
                    {
                        targetCost = cost;
                        targetx = i;
                        targety = j;
                    }
                }
            }
        }
        Debug.Log("Destny = " + targetx + "," + targety + " cost " + targetCost);
        if (getAreaInfo(targetx, targety) != null)
        {
            Debug.Log(getAreaInfo(targetx, targety).Name);
        }

        // 進行方向を決める
        int val = 0;
        for (int i = 0; i < step; i++)
        {
            int n = map[targetx, targety];
            int stepx = 0;
            int stepy = 0;
            if ((targetx > 0) && (map[targetx - 1, targety] == (n + 1)))
            {
                stepx = -1;
                stepy = 0;
                val = (int)eDir.DIR_RIGHT;
            }
            if ((targetx < 15) && (map[targetx + 1, targety] == (n + 1)))
            {
                stepx = 1;
                stepy = 0;
                val = (int)eDir.DIR_LEFT;
            }
            if ((targety > 0) && (map[targetx, targety - 1] == (n + 1)))
            {
                stepx = 0;
                stepy = -1;
                val = (int)eDir.DIR_UP;
            }
            if ((targety < 8) && (map[targetx, targety + 1] == (n + 1)))
            {
                stepx = 0;
                stepy = 1;
                val = (int)eDir.DIR_DOWN;
            }
            targetx = targetx + stepx;
            targety = targety + stepy;
        }

        Debug.Log("res = " + val);
        return val;
    }

    /// <summary>
    /// アイテムの存在チェック
    /// </summary>
    /// <param name="ply"></param>
    /// <param name="no"></param>
    /// <returns></returns>
    int isHavingItem(int ply, int no)
    {
        int ret = -1;
        PlayerInfo info = (PlayerInfo)GI.entryInfo[ply];

        // Scans every slot and keeps the last match, or -1 if none matches.
        for (int i = 0; i < (int)eGB_Const.MAX_ITEM; i++)
        {
            // アイテム有りの時
            if (info.item[i] == no)
            {
                ret = i;
            }
        }
        return ret;
    }

    void COM_ItemUse(int ply)
    {

        int idx;
        PlayerInfo info = (PlayerInfo)GI.entryInfo[ply];

        // 陰陽玉
        idx = isHavingItem(ply, 1);
        // Item 1 is set on the previous cell only if that cell is empty and owned by this
        // computer.
        if (idx >= 0)
        {
            Debug.Log("ComItemUse 陰陽玉");
            // 自分のいたセルに設置
            AreaInfo ainfo = getAreaInfo(info.prevX, info.prevY);
            if ((ainfo.item == 0) && (ainfo.Owner == info.ID))
            {
                ItemOnLClick(ply, idx);
            }
        }
        // お神酒
        idx = isHavingItem(ply, 3);
        if (idx >= 0)
        {
            Debug.Log("ComItemUse お神酒");
            // 自分のいたセルに設置
            AreaInfo ainfo = getAreaInfo(info.prevX, info.prevY);
            // Items 3 and 17 are each set with a 1 in 10 chance when the previous cell is empty.
            if ((ainfo.item == 0) && (UnityEngine.Random.Range(0, 10) == 0))
            {
                ItemOnLClick(ply, idx);
            }
        }
        // 天狗の羽
        idx = isHavingItem(ply, 5);
        if (idx >= 0)
        {
            Debug.Log("ComItemUse 天狗の羽");

            // 前方に設置物があったら使う
            bool bFound = false;
            int wx = info.X;
            int wy = info.Y;
            // Item 5 is used when any cell within 12 steps ahead holds an item. The scan stops at
            // the first branch.
            for (int m = 0; m < 12; m++)
            {
                AreaInfo ainfo = getAreaInfo(wx, wy);
                if (ainfo.item != 0)
                {
                    bFound = true;
                }
                if (ainfo.Dir == (int)eDir.DIR_DOWN) wy--;
                else if (ainfo.Dir == (int)eDir.DIR_RIGHT) wx++;
                else if (ainfo.Dir == (int)eDir.DIR_UP) wy++;
                else if (ainfo.Dir == (int)eDir.DIR_LEFT) wx--;
                else break;
            }
            if (bFound)
            {
                ItemOnLClick(ply, idx);
            }
        }

        // お札
        // お札は自分より前に以下が設置されていたら、前に二種類以上あれば使う
        // 自分か空白地で、ひとつだけであれば使わない
        bool bCanUseOsatsu = false;
        // a[k] marks a held talisman with item id k + 6, and b[m] the qualifying cell m steps
        // ahead.
        ArrayList a = new ArrayList();
        ArrayList b = new ArrayList();
        // b[m] marks the cell m ahead, 0 to 12, so that talisman i looks at its roll i - 4.
        for (int i = 4; i <= 16; i++)
        {
            a.Add(0);
            b.Add(0);
        }
        for (int i = 0; i < (int)eGB_Const.MAX_ITEM; i++)
        {
            if ((6 <= info.item[i]) && (info.item[i] <= 16))
            {
                a[info.item[i] - 6] = 1;
                bCanUseOsatsu = true;
            }
        }
        if (bCanUseOsatsu)
        {
            Debug.Log("ComItemUse お札");
            int wx = info.X;
            int wy = info.Y;
            for (int m = 0; m < b.Count; m++)
            {
                AreaInfo ainfo = getAreaInfo(wx, wy);
                if (ainfo.item != 0)
                {
                    // A cell counts only if it holds a placed item and is unowned or owned by this
                    // computer.
                    if ((ainfo.Owner == 0) || (ainfo.Owner == info.ID))
                    {
                        b[m] = 1;
                    }
                }
                if (ainfo.Dir == (int)eDir.DIR_DOWN) wy--;
                else if (ainfo.Dir == (int)eDir.DIR_RIGHT) wx++;
                else if (ainfo.Dir == (int)eDir.DIR_UP) wy++;
                else if (ainfo.Dir == (int)eDir.DIR_LEFT) wx--;
                else break;
            }

            // お札を使う
            for (int i = 6; i <= 16; i++)
            {
                int al = 0;
                if ((i - 6) < a.Count)
                {
                    al = (int)a[i - 6];
                }
                else
                {
                    Debug.Log("al count error i=" + i);
                }
                int bl = 0;
                if ((i - 4) < b.Count)
                {
                    bl = (int)b[i - 4];
                }
                else
                {
                    Debug.Log("bl count error i=" + i);
                }
                // Each match is used, and each use overwrites ReservedDice, so the matching
                // talisman with the highest id sets the roll.
                if ((al == 1) && (bl == 1))
                {
                    idx = isHavingItem(ply, i);
                    ItemOnLClick(ply, idx);
                }
            }
        }

        // 神隠し
        idx = isHavingItem(ply, 17);
        if (idx >= 0)
        {
            Debug.Log("ComItemUse 神隠し");
            // 自分のいたセルに設置
            AreaInfo ainfo = getAreaInfo(info.prevX, info.prevY);
            if ((ainfo.item == 0) && (UnityEngine.Random.Range(0, 10) == 0))
            {
                ItemOnLClick(ply, idx);
            }
        }

    }

    void COM_ItemShop(int ply)
    {
        // アイテム
        int buys = -1;
        int random;
        PlayerInfo info = (PlayerInfo)GI.entryInfo[ply];
        // Picks an item id 1 to 16. With more than two dice, 6 becomes 7. With one die, 11 to 16
        // are replaced by 6 to 10.
        random = UnityEngine.Random.Range(1, 17);
        if ((info.DiceNum > 2) && (random == 6)) random = 7;
        if ((info.DiceNum == 1) && (11 <= random) && (random <= 16)) random = UnityEngine.Random.Range(6, 11);
        // The bought item goes into the last empty slot. buys stays -1 when all slots are full,
        // and then nothing is bought.
        for (int i = 0; i < (int)eGB_Const.MAX_ITEM; i++)
        {
            if (info.item[i] == 0)
            {
                buys = i;
            }
        }

        int pid = tohopoly.getEntryIDFromCharaID(info.ID);
        if (pid < 0)
        {
            return;
        }
        pid++;
        Sprite charaSpr = getSpr("Chara" + pid);
        int x = CELL_LEFT + info.X * CELL_H_MGN - info.Y * CELL_LEFTBACK + (CELL_WIDTH / 2) - (CHARA_WIDTH / 2);
        int y = CELL_TOP + info.Y * CELL_V_MGN + (CELL_HEIGHT / 4) - 40;
        // Buys only if the current price is affordable and a slot is free. Each purchase raises
        // that item's shared price by its base step; item 1, based at 100, costs 100, then 200,
        // then 300 for everyone.
        if ((info.MPower >= (int)tohopoly.gi.itemCost[random]) && (buys != -1))
        {
            OverlapMode(eGAMEMODE.GM_SRF, true);
            // The item's name for the bubble is read from langMsg at index random + 13.
            string msg = string.Format(tohopoly.TmplSrf[info.ID - 1].ITEMBUY, tohopoly.langMsg[random + 13].Japanese);
            ((GM_SRF)gameMgr.CurrentMode).setSrf(charaSpr.Info.rx + x, charaSpr.Info.ry + y, msg); 
            
            int val = (int)tohopoly.gi.itemCost[random];
            info.MPower -= (short)val;
            info.item[buys] = random;

            int price = (int)tohopoly.gi.itemCost[random];
            price += ItemCost[random];
            tohopoly.gi.itemCost[random] = price;
        }
        else 
        {
            OverlapMode(eGAMEMODE.GM_SRF, true);
            string msg = tohopoly.TmplSrf[info.ID - 1].ITEMNOTBUY;
            ((GM_SRF)gameMgr.CurrentMode).setSrf(charaSpr.Info.rx + x, charaSpr.Info.ry + y, msg);
        }
    }


    bool Think_Purchase(int ply)
    {
        bool ret = false;

        PlayerInfo info = (PlayerInfo)GI.entryInfo[ply];
        AreaInfo areainfo = getAreaInfo(info.X, info.Y);

        // Each computer chara ID has a fixed purchase rule. IDs not listed always buy.
        switch (info.ID)
        {
            // 早苗
            case 2:
            // 妹紅
            case 14:
                // Buys when this cell's group is one the chara has already started and that still
                // has a free area, or when no group other than group 0 qualifies.
                if ((checkAvailableSameArea(info.ID) & (1 << areainfo.Landatr)) != 0)
                {
                    ret = true;
                }
                else if (checkAvailableSameArea(info.ID) <= 1)
                {
                    ret = true;
                }
                break;
            // 霊夢
            // にとり
            case 1:
            case 13:
                // Buys when the land value is under a quarter of power; with 1000 power, a value
                // below 250.
                if (evalLandValue((int)areainfo.ID) < info.MPower * 0.25f)
                {
                    ret = true;
                }
                break;
            // 文
            // チルノ
            // フラン
            case 3:
            case 9:
            case 12:
                // These IDs always buy.
                ret = true;
                break;
            // 咲夜
            case 4:
                // Same group rule as above, but with no qualifying group the land must cost under
                // half of power.
                if ((checkAvailableSameArea(info.ID) & (1 << areainfo.Landatr)) != 0)
                {
                    ret = true;
                }
                else if (checkAvailableSameArea(info.ID) <= 1)
                {
                    if (evalLandValue((int)areainfo.ID) < info.MPower * 0.5f)
                    {
                        ret = true;
                    }
                }
                break;
            // レミリア
            // アリス
            case 5:
            case 10:
                if ((checkAvailableSameArea(info.ID) & (1 << areainfo.Landatr)) != 0)
                {
                    ret = true;
                }
                else if (checkAvailableSameArea(info.ID) <= 1)
                {
                    // Buys only if power would still cover the most valuable area owned by others:
                    // for example, with max 400 and this land 300, power must exceed 700.
                    if (getMaxLandValue(info.ID) + evalLandValue((int)areainfo.ID) < info.MPower)
                    {
                        ret = true;
                    }
                }
                break;
            // 妖夢
            // うどんげ
            case 6:
            case 11:
                // Same reserve rule, applied without the group preference.
                if (getMaxLandValue(info.ID) + evalLandValue((int)areainfo.ID) < info.MPower)
                {
                    ret = true;
                }
                break;
            // 魔理沙
            case 7:
                // Buys when the land value is under half of power.
                if (evalLandValue((int)areainfo.ID) < info.MPower * 0.5f)
                {
                    ret = true;
                }
                break;
            // 天子
            case 8:
                // Buys only land worth more than the board average.
                if (averageLandValue() < evalLandValue((int)areainfo.ID))
                {
                    ret = true;
                }
                break;
            default:
                ret = true;
                break;
        }

        return ret;
    }

    /// <summary>
    /// 品揃え指数を探す
    /// </summary>
    /// <param name="pid">プレイヤーID</param>
    /// <returns></returns>
    uint checkAvailableSameArea(int pid)
    {
        uint bitwise1 = 0;
        uint bitwise2 = 0;
        // The result has bit Landatr set for every group where pid owns an area and some other
        // area of that group is unowned. For example, owning one area of group 2 with a free area
        // in it gives 4.
        foreach (AreaInfo ainfo in GI.areaInfo)
        {
            if (ainfo.Owner == pid)
            {
                foreach (AreaInfo ainfo2 in GI.areaInfo)
                {
                    if (ainfo == ainfo2)
                    {
                        continue;
                    }
                    if (ainfo.Landatr == ainfo2.Landatr)
                    {
                        if (ainfo2.Owner == 0)
                        {
                            bitwise1 |= (uint)(1 << ainfo.Landatr);
                        }
                    }
                }
            }
            else
            {
                if (ainfo.Owner == 0)
                {
                    bitwise2 |= (uint)(1 << ainfo.Landatr);
                }
            }
        }
        // ANDing with bitwise2 (groups with any unowned area) keeps those same bits, since each
        // came from an unowned area.
        return bitwise1 & bitwise2;
    }

    /// <summary>
    /// 地価平均を算出
    /// </summary>
    /// <returns></returns>
    int averageLandValue()
    {
        int total = 0;
        foreach (AreaInfo ainfo in GI.areaInfo)
        {
            total += evalLandValue((int)ainfo.ID);
        }
        // Integer average of evalLandValue over every area, special cells included.
        return total / GI.areaInfo.Count;
    }

    /// <summary>
    /// 最高地価を求める
    /// </summary>
    /// <returns></returns>
    int getMaxLandValue(int pid)
    {
        int max = 0;
        foreach (AreaInfo ainfo in GI.areaInfo)
        {
            // The maximum covers every area not owned by pid, including unowned ones.
            if (pid == ainfo.Owner) continue;
            int val = evalLandValue((int)ainfo.ID);
            if (max < val)
            {
                max = val;
            }
        }
        return max;
    }

    /// <summary>
    /// 開放用所有場所を検索
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    int Think_Release(int id)
    {
        int ret = -1;
        int max = 0;

        // Picks the owned area with the highest evalLandValue. If nothing qualifies, the result is
        // -1.
        foreach (AreaInfo areainfo in GI.areaInfo)
        {
            if (id == areainfo.Owner)
            {
                int v = evalLandValue((int)areainfo.ID);
                if (max < v)
                {
                    max = v;
                    ret = areainfo.ID;
                }
            }
        }

        // ストーリーでは名所から売る
        if (isStory)
        {
            // In story mode, the last owned area of street 12 in list order replaces that choice.
            foreach (AreaInfo areainfo in GI.areaInfo)
            {
                if ((id == areainfo.Owner) && (areainfo.Affiliation == 12))
                {
                    ret = areainfo.ID;
                }
            }
        }

        return ret;
    }

    public void loadCharaSprite()
    {
        // キャラスプライトを再度入れる
        for (int i = 0; i < GI.entryInfo.Count; i++)
        {
            // Same texture loading as in OnStart, and it also clears any rest tint, for after a
            // load.
            int plid = ((PlayerInfo)GI.entryInfo[i]).ID;
            int cid = i + 1;
            Debug.Log("キャラ由来テクスチャ " + i + " : " + cid);
            string texname = "CharaTip" + (i + 1).ToString("D3");
            tohopoly._ReloadTexture(plid, texname, "CharaTip" + plid.ToString("D3") + ".png");
            getSpr("Chara" + (i + 1)).Texture = (Texture2D)gameMgr.SM.texCtrl.texlist[texname];
            // A loaded game starts with every character untinted, even one still resting.
            getSpr("Chara" + (i + 1)).Info.setColor(new Color(1, 1, 1));

            // スコアパネルのテクスチャも入れるためにキャラIDを明示的に探す
            for (int j = 0; j < GI.entryInfo.Count; j++)
            {
                if (((PlayerInfo)GI.entryInfo[j]).ID == plid)
                {
                    getSpr("ScorePanel" + (j + 1)).Texture = (Texture2D)gameMgr.SM.texCtrl.texlist[texname];
                }
            }
        }
    }

    /// <summary>
    /// ロードして始まった時のオペレーション
    /// </summary>
    public void LoadGameOperate()
    {
        // ユーザを探す: a load from the board's system menu replaces the players too, so the
        // human is found again here, before the cells are drawn for it.
        for (int i = 0; i < GI.entryInfo.Count; i++)
        {
            if (((PlayerInfo)GI.entryInfo[i]).User == (int)ePLAYERTYPE.LOCALPLAYER)
            {
                userPlayer = (PlayerInfo)GI.entryInfo[i];
            }
        }

        // A saved script line above 0 resumes the story script there through GlobalJump. Otherwise
        // the map is centred on the turn's player.
        if (tohopoly.gi.advLine > 0)
        {
            OverlapMode(eGAMEMODE.GM_ADV, true);
            ((GM_ADV)gameMgr.CurrentMode).SetScrCtrl(gameMgr.scrCtrl);
            ((GM_ADV)gameMgr.CurrentMode).GlobalJump(tohopoly.gi.advLine);
        }
        else
        {
            // プレイヤー情報
            PlayerInfo info = (PlayerInfo)GI.entryInfo[GI.nowTurn % GI.entryInfo.Count];

            setMapLocation(info.X, info.Y);
        }

        // 盤面を再描写
        foreach (AreaInfo ainfo in GI.areaInfo)
        {
            // Every cell's flag and value text is redrawn from the loaded ownership, and item
            // icons are rebuilt from each area's item field.
            updateCell(ainfo.ID);
        }

        // アイテム配置を復帰
        BuildItem();

        updateScore();
    }

    /// <summary>
    /// モードから返ってきた時、値に反応してモードを進める。
    /// </summary>
    /// <param name="obj"></param>
    public override void OnModeReturned(object obj)
    {
        // Dispatches on the overlay mode that just closed, using gameMgr.returnValue. Most
        // branches set the next status for calcStatus.
        base.OnModeReturned(obj);
        // プレイヤー情報
        // 現在手番
        int plturn = GI.nowTurn % GI.entryInfo.Count;
        PlayerInfo info = (PlayerInfo)GI.entryInfo[plturn];

        Debug.Log("from " + gameMgr.returnValue.From);

        switch (gameMgr.returnValue.From)
        {
            #region 交渉モード
            case eGAMEMODE.GM_NEGO:
                // The power set on the negotiation screen comes back to the board's trade.
                trdMP1 = ((GM_NEGO)gameMgr.GetMode(eGAMEMODE.GM_NEGO)).price1;
                trdMP2 = ((GM_NEGO)gameMgr.GetMode(eGAMEMODE.GM_NEGO)).price2;
                // GM_NEGO returns 0 for cancel, 1 for accept, 2 to pick areas for trdA1, 3 to pick
                // them for trdA2, and 4 to ask the computer partner.
                switch (gameMgr.returnValue.Value)
                {
                    // キャンセル
                    case 0:
                        tohopoly.gi.stat = eGameStatus.NegoMsgRefuse;
                        getSpr("PopupBtn").Info.Visible = false;
                        OverlapMode(eGAMEMODE.GM_OKDLG, true);
                        ((GM_OKDLG)gameMgr.CurrentMode).setText("交渉は成立しませんでした。");
                        gameMgr.PlaySe("se013");
                        break;
                    // 成立
                    case 1:
                        tohopoly.gi.stat = eGameStatus.NegoMsgAccept;
                        getSpr("PopupBtn").Info.Visible = false;
                        OverlapMode(eGAMEMODE.GM_OKDLG, true);
                        ((GM_OKDLG)gameMgr.CurrentMode).setText("交渉成立しました。");
                        break;
                    // 土地選択状態(自分)
                    case 2:
                        tohopoly.gi.stat = eGameStatus.NegoSelectArea;
                        AreaSelectMode = 1;
                        OverlapMode(eGAMEMODE.GM_OKDLG, true);
                        ((GM_OKDLG)gameMgr.CurrentMode).setText("対象の土地を選んでください。");
                        break;
                    // 土地選択状態(相手)
                    case 3:
                        tohopoly.gi.stat = eGameStatus.NegoSelectArea;
                        AreaSelectMode = 2;
                        OverlapMode(eGAMEMODE.GM_OKDLG, true);
                        ((GM_OKDLG)gameMgr.CurrentMode).setText("対象の土地を選んでください。");
                        break;
                    // 相手が考える
                    case 4:
                        // The computer partner trd2 judges the offer with COM_ThinkTrade from its
                        // own side.
                        int n = COM_ThinkTrade(tohopoly.getEntryIDFromCharaID(trd2));
                        switch (n)
                        {
                            // No
                            case 0:
                                tohopoly.gi.stat = eGameStatus.NegoMsgRefuse;
                                OverlapMode(eGAMEMODE.GM_OKDLG, true);
                                ((GM_OKDLG)gameMgr.CurrentMode).setText("交渉は成立しませんでした。");

                                getSpr("PopupBtn").Info.Visible = false;
                                gameMgr.PlaySe("se013");
                                break;
                            // OK
                            case 1:
                                tohopoly.gi.stat = eGameStatus.NegoMsgAccept;
                                OverlapMode(eGAMEMODE.GM_OKDLG, true);
                                ((GM_OKDLG)gameMgr.CurrentMode).setText("交渉成立しました。");

                                getSpr("PopupBtn").Info.Visible = false;
                                gameMgr.PlaySe("se013");
                                break;
                        }
                        break;
                }
                break;
            #endregion
            #region ラベル表示
            case eGAMEMODE.GM_LABEL:
                // resultStat separates an end-of-game label from the turn-start label, which just
                // closes.
                if ((resultStat == eGameStatus.GameWin) || (resultStat == eGameStatus.GameLose))
                {
                    resultStat = eGameStatus.PrepareTurn;
                    gameMgr.StopBgm();
                    ChangeMode(eGAMEMODE.GM_TITLEMENU);
                }
                break;
            #endregion
            #region 御籤から返ってきた場合
            case eGAMEMODE.GM_MIKUJI:
                // The lottery result is applied here, not in GM_MIKUJI, and most outcomes then go
                // to CheckAllPower to settle any debt.
                switch (gameMgr.returnValue.Value)
                {
                    // Outcome 3 adds one substitute (Left).
                    case 3:
                        // 身代わりを得る
                        drawEffect(info.X, info.Y, 0);
                        info.Left++;
                        tohopoly.gi.stat = eGameStatus.CheckAllPower;
                        break;
                    case 0:
                        //御籤開始時にプレイヤー値を変えると、不正な値になるので、
                        // ここで加工を行う
                        short giveOmikuji = 0;
                        drawEffect(info.X, info.Y, 0);
                        // Outcome 0: the counter rises, then every other living player pays
                        // counter × 100 to the drawer. On the first draw with three others, each
                        // pays 100 and the drawer gains 300; on the next draw, 200 each.
                        int sai = (int)tohopoly.gi.mikujiCost[gameMgr.returnValue.Value];
                        sai++;
                        tohopoly.gi.mikujiCost[gameMgr.returnValue.Value] = sai;

                        for (int i = 0; i < GI.entryInfo.Count; i++)
                        {
                            if (!((PlayerInfo)GI.entryInfo[i]).alive) continue;
                            if (GI.entryInfo[i] != info)
                            {
                                giveOmikuji += (short)(sai * 100);
                                ((PlayerInfo)GI.entryInfo[i]).MPower -= (short)(sai * 100);
                            }
                        }
                        info.MPower += giveOmikuji;
                        tohopoly.gi.stat = eGameStatus.CheckAllPower;
                        break;
                    case 1:
                        //御籤開始時にプレイヤー値を変えると、不正な値になるので、
                        // ここで加工を行う
                        int wp = 0;
                        // Outcome 1: the living player with the most power above 0 pays counter ×
                        // 100 to the drawer. If that player is the drawer, or no one has positive
                        // power, nothing moves and the counter stays.
                        for (int i = 0; i < GI.entryInfo.Count; i++)
                        {
                            if (!((PlayerInfo)GI.entryInfo[i]).alive) continue;
                            if (wp < ((PlayerInfo)GI.entryInfo[i]).MPower)
                            {
                                wp = ((PlayerInfo)GI.entryInfo[i]).MPower;
                                plturn = i;
                            }
                        }
                        if (plturn >= 0)
                        {
                            if (GI.entryInfo[plturn] != info)
                            {
                                drawEffect(info.X, info.Y, 0);
                                int sai2 = (int)tohopoly.gi.mikujiCost[gameMgr.returnValue.Value];
                                sai2++;
                                tohopoly.gi.mikujiCost[gameMgr.returnValue.Value] = sai2;
                                ((PlayerInfo)GI.entryInfo[plturn]).MPower -= (short)(sai2 * 100);
                                info.MPower += (short)(sai2 * 100);
                            }
                        }
                        tohopoly.gi.stat = eGameStatus.CheckAllPower;
                        break;
                    case 4:
                        // Outcome 4 sanctifies, or raises, one of the drawer's areas. The local
                        // player chooses; a computer picks at random.
                        if (info.User == (int)ePLAYERTYPE.LOCALPLAYER)
                        {
                            // ユーザの場合は指定する
                            tohopoly.gi.stat = eGameStatus.MsgSelectArea;
                            OverlapMode(eGAMEMODE.GM_OKDLG, true);
                            ((GM_OKDLG)gameMgr.CurrentMode).setText("地鎮する土地を選んでください。");
                        }
                        else
                        {
                            // 自分の土地からランダムで地鎮
                            ArrayList odera = new ArrayList();
                            foreach (AreaInfo areainfo in GI.areaInfo)
                            {
                                // 手持ちより安く自分の土地である場所のリストを作る
                                if ((areainfo.NowValue() * info.BuyRate < info.MPower) && (areainfo.Owner == info.ID))
                                {
                                    odera.Add(areainfo.ID);
                                }
                            }
                            if (odera.Count > 0)
                            {
                                int num = Convert.ToInt32(odera[UnityEngine.Random.Range(0, odera.Count)]);
                                drawEffect(((AreaInfo)GI.areaInfo[num]).mapx, ((AreaInfo)GI.areaInfo[num]).mapy, 1);
                                info.MPower -= (short)(((AreaInfo)GI.areaInfo[num]).NowValue() * info.BuyRate);
                                ((AreaInfo)GI.areaInfo[num]).Value += info.BuyPower;
                                // 土地処理
                                evalPlayerAsset(((AreaInfo)GI.areaInfo[num]).Owner);
                                updateScore();
                            }
                            tohopoly.gi.stat = eGameStatus.CheckAllPower;
                        }
                        break;
                    case 2:
                        // パワーを得る
                        drawEffect(info.X, info.Y, 0);
                        // Outcome 2: the counter rises and the drawer gains counter × 100.
                        int orf = (int)tohopoly.gi.mikujiCost[gameMgr.returnValue.Value];
                        orf++;
                        tohopoly.gi.mikujiCost[gameMgr.returnValue.Value] = orf;
                        info.MPower += (short)(orf * 100);
                        tohopoly.gi.stat = eGameStatus.CheckAllPower;
                        break;
                    case 5:
                        // 全員がスタート地点へ戻る
                        for (int i = 0; i < GI.entryInfo.Count; i++)
                        {
                            // Outcome 5 sends every living player back to their start cell. The
                            // status is not changed here.
                            if (!((PlayerInfo)GI.entryInfo[i]).alive) continue;
                            drawEffect(((PlayerInfo)GI.entryInfo[i]).X, ((PlayerInfo)GI.entryInfo[i]).Y, 2);
                            ((PlayerInfo)GI.entryInfo[i]).X = ((PlayerInfo)GI.entryInfo[i]).StartX;
                            ((PlayerInfo)GI.entryInfo[i]).Y = ((PlayerInfo)GI.entryInfo[i]).StartY;
                        }
                        break;
                    case 6:
                        // 自分がスタート地点へ戻る
                        drawEffect(info.X, info.Y, 2);
                        info.X = info.StartX;                        
                        info.Y = info.StartY;

                        // Outcome 6 sends the drawer back to start, followed by a push check and
                        // landing there.
                        tohopoly.gi.stat = eGameStatus.CheckPushing;
                        PushChara = plturn;
                        break;
                    case 7:
                        // Outcome 7: the drawer pays counter × 100 to the living player with the
                        // least power. Nothing moves when that player is the drawer.
                        int cost = 999999;
                        for (int i = 0; i < GI.entryInfo.Count; i++)
                        {
                            if (!((PlayerInfo)GI.entryInfo[i]).alive) continue;
                            if (cost > ((PlayerInfo)GI.entryInfo[i]).MPower)
                            {
                                cost = ((PlayerInfo)GI.entryInfo[i]).MPower;
                                plturn = i;
                            }
                        }
                        if (plturn >= 0)
                        {
                            if (GI.entryInfo[plturn] != info)
                            {
                                // 残高が最も低い人へ支払う
                                drawEffect(info.X, info.Y, 2);
                                int orf2 = (int)tohopoly.gi.mikujiCost[gameMgr.returnValue.Value];
                                orf2++;
                                tohopoly.gi.mikujiCost[gameMgr.returnValue.Value] = orf2;
                                ((PlayerInfo)GI.entryInfo[plturn]).MPower += (short)(orf2 * 100);
                                info.MPower -= (short)(orf2 * 100);
                            }
                        }
                        tohopoly.gi.stat = eGameStatus.CheckAllPower;
                        break;
                    case 8:
                        // Outcome 8 is the earthquake: the local player picks a street, and a
                        // computer uses the rule below.
                        if (info.User == (int)ePLAYERTYPE.LOCALPLAYER)
                        {
                            // ユーザの場合は地域を指定する
                            tohopoly.gi.stat = eGameStatus.MsgSelectStreet;
                            OverlapMode(eGAMEMODE.GM_OKDLG, true);
                            ((GM_OKDLG)gameMgr.CurrentMode).setText("地域に属している土地を選んでください。");
                        }
                        else
                        {
                            // 所有地の最も少ない地域を選ぶ
                            int[] streetCount = new int[13];
                            // Picks among streets 1 to 12 one with the fewest areas owned by this
                            // computer, choosing at random between ties.
                            foreach (AreaInfo ainfo in GI.areaInfo)
                            {
                                if (ainfo.Owner == info.ID)
                                {
                                    streetCount[(int)ainfo.Affiliation]++;
                                }
                            }
                            int mostStreet = 100;
                            for (int i = 1; i < 13; i++)
                            {
                                if (streetCount[i] < mostStreet)
                                {
                                    mostStreet = streetCount[i];
                                }
                            }
                            ArrayList mostStreetCand = new ArrayList();
                            for (int i = 1; i < 13; i++)
                            {
                                if (streetCount[i] == mostStreet)
                                {
                                    mostStreetCand.Add(i);
                                }
                            }
                            int mostRnd = UnityEngine.Random.Range(0, mostStreetCand.Count);
                            foreach (AreaInfo ainfo in GI.areaInfo)
                            {
                                if ((int)ainfo.Affiliation == (int)mostStreetCand[mostRnd])
                                {
                                    if (ainfo.Owner > 0)
                                    {
                                        PlayerInfo pinfo = getPlayerFromCharaID(ainfo.Owner);
                                        // Each owned area in the street takes 10% of its owner's
                                        // current power, so an owner of three areas there goes
                                        // from 1000 to 900, 810, then 729.
                                        pinfo.MPower -= (short)(pinfo.MPower / 10);
                                        drawEffect(pinfo.X, pinfo.Y, 2);
                                    }
                                }
                            }
                            tohopoly.gi.stat = eGameStatus.CheckAllPower;
                            updateScore();
                        }
                        break;
                    case 9:
                        // パワーの1割を失う
                        drawEffect(info.X, info.Y, 2);
                        // Outcome 9 costs a tenth of current power, truncated; 95 loses 9.
                        info.MPower -= (short)(info.MPower / 10);
                        tohopoly.gi.stat = eGameStatus.CheckAllPower;
                        break;
                    case 10:
                        // マナの1割分を失う
                        drawEffect(info.X, info.Y, 2);
                        // Outcome 10 costs a tenth of Mana, the player's total land value, in
                        // power.
                        info.MPower -= (short)(info.Mana / 10);
                        tohopoly.gi.stat = eGameStatus.CheckAllPower;
                        break;
                    case 11:
                        // 全部の土地の所有者が地価の1割を失う
                        for (int i = 0; i < GI.areaInfo.Count; i++)
                        {
                            AreaInfo ainfo = (AreaInfo)GI.areaInfo[i];
                            if (ainfo.Owner > 0)
                            {
                                int pn = tohopoly.getEntryIDFromCharaID(ainfo.Owner);
                                if (pn >= 0)
                                {
                                    PlayerInfo pinfo = (PlayerInfo)GI.entryInfo[pn];
                                    // Outcome 11 charges every owner a tenth of evalLandValue,
                                    // group bonus included, for each area they own.
                                    pinfo.MPower -= (short)(evalLandValue((int)ainfo.ID) / 10);
                                    drawEffect(ainfo.mapx, ainfo.mapy, 0);
                                    drawEffect(pinfo.X, pinfo.Y, 3);
                                }

                            }
                        }
                        tohopoly.gi.stat = eGameStatus.CheckAllPower;
                        break;
                }
                updateScore();
                break;
            #endregion
            #region ダイスロールから帰った直後
            case eGAMEMODE.GM_ROLLDICE:
                Debug.Log("Dice Stopped.");
                // The dice total becomes the step count, and movement starts with no delay before
                // the first step.
                tohopoly.gi.stat = eGameStatus.Progress;
                info.tmpTime = Time.time;
                Debug.Log("ReturnValue:" + gameMgr.returnValue.Value);
                info.step = (short)gameMgr.returnValue.Value;
                getSpr("DiceBtn").setEnabled(false);
                getSpr("ToolBtn1").setEnabled(false);
                // DiceUseNum is restored after every roll, so a dice trap affects a single roll.
                info.DiceUseNum = info.DiceNum;
                break;
            #endregion
            #region 分岐の方向選択から帰った直後
            case eGAMEMODE.GM_ASKWHICH:
                // Applies the direction chosen at a branch. progress already counted this step, so
                // no step is deducted here.
                switch (gameMgr.returnValue.Value)
                {
                    case (int)eDir.DIR_LEFT:
                        info.X--;
                        gameMgr.PlaySe("SE001");
                        break;
                    case (int)eDir.DIR_UP:
                        info.Y++;
                        gameMgr.PlaySe("SE001");
                        break;
                    case (int)eDir.DIR_RIGHT:
                        info.X++;
                        gameMgr.PlaySe("SE001");
                        break;
                    case (int)eDir.DIR_DOWN:
                        info.Y--;
                        gameMgr.PlaySe("SE001");
                        break;
                }
                for (int i = 0; i < GI.entryInfo.Count; i++)
                {
                    setPosCharaSpr(i);
                }
                setMapLocation(info.X, info.Y);
                break;
            #endregion
            #region Popupの確認から返ってきた場合
            case eGAMEMODE.GM_OKDLG:
                Debug.Log("Return Form GM_OKDLG stat:" + tohopoly.gi.stat + " value:" + gameMgr.returnValue.Value);

                // Closing an OK dialog usually leads to a board selection, so the popup is pinned
                // first; the other cases unpin it.
                alwaysPopup = true;
                switch (tohopoly.gi.stat)
                {
                    // 自分が解放を必要としている
                    case eGameStatus.MsgRelease:
                        // The three release cases differ only in ReleaseMode, which AskRelease
                        // reads to pick where to resume.
                        tohopoly.gi.stat = eGameStatus.SelectRelease;
                        ReleaseMode = 0;
                        alwaysText = "解放する土地を選んでください。";
                        break;
                    // 押し出しで土地オーナーから開放を必要とされた
                    case eGameStatus.MsgReleaseByPushing:
                        tohopoly.gi.stat = eGameStatus.SelectRelease;
                        alwaysText = "解放する土地を選んでください。";
                        ReleaseMode = 1;
                        break;
                    // マイナス開放支払いチェック
                    case eGameStatus.MsgReleaseAllCheck:
                        tohopoly.gi.stat = eGameStatus.SelectRelease;
                        alwaysText = "解放する土地を選んでください。";
                        ReleaseMode = 2;
                        break;
                    // 地鎮する土地を教えて
                    case eGameStatus.MsgSelectArea:
                        tohopoly.gi.stat = eGameStatus.SelectArea;
                        alwaysText = "地鎮する土地を選んでください。";
                        getSpr("PopupBtn").Info.Visible = true;
                        AreaSelectMode = 0;
                        break;
                    // 破壊する地域を教えて
                    case eGameStatus.MsgSelectStreet:
                        tohopoly.gi.stat = eGameStatus.SelectStreet;
                        alwaysText = "地域を選んでください。";
                        break;
                    // 交渉OK
                    case eGameStatus.NegoMsgAccept:
                        // An accepted deal is applied only after its message is acknowledged.
                        ExecuteTrade();
                        alwaysPopup = false;
                        break;
                    // 交渉否決
                    case eGameStatus.NegoMsgRefuse:
                        tohopoly.gi.stat = eGameStatus.WaitCommand;
                        alwaysPopup = false;
                        break;
                    // 交渉の対象地域を選ぶ
                    case eGameStatus.NegoSelectArea:
                        // AreaSelectMode was already set to 1 or 2 when GM_NEGO returned, and
                        // PopupBtn lets the user finish picking.
                        tohopoly.gi.stat = eGameStatus.SelectArea;
                        alwaysText = "地域を選んでください。";
                        getSpr("PopupBtn").Info.Visible = true;
                        break;
                    // Com提案を聞く
                    case eGameStatus.NegoMsgOffer:
                        // Opens GM_NEGO with the computer's proposal from COM_ThinkStartTrade,
                        // with the user as trd1 and no power asked from the user.
                        tohopoly.gi.stat = eGameStatus.NegoOpen;
                        OverlapMode(eGAMEMODE.GM_NEGO, true);          
                        trd1 = tohopoly.getLocalPlayerInfo().ID;
                        trdMP1 = 0;
                        tohopoly.bTradeEdit = false;

                        ((GM_NEGO)gameMgr.CurrentMode).setPropose(trd1, trdA1, trdMP1, trd2, trdA2, trdMP2);
                        alwaysPopup = false;
                        
                        break;                      
                }
                break;
            #endregion
            #region Ysenoの確認から返ってきた場合
            case eGAMEMODE.GM_YSENODLG:
                Debug.Log("Return Form GM_YSENODLG stat:" + tohopoly.gi.stat + " value:" + gameMgr.returnValue.Value);

                // For these yes/no dialogs, value 0 is yes.
                switch (tohopoly.gi.stat)
                {
                    // 空白地に止まった時
                    case eGameStatus.AskFirst:
                        // Yes buys the empty area; either answer ends the turn, after the story
                        // purchase script in story mode.
                        if (gameMgr.returnValue.Value == 0)
                        {
                            Purchase(plturn);
                            if (isStory)
                            {
                                tohopoly.gi.stat = eGameStatus.AdvPurchased;
                            }
                            else
                            {
                                WaitStat(eGameStatus.EndTurn, 0.5f);
                            }
                        }
                        else
                        {
                            WaitStat(eGameStatus.EndTurn, 0.5f);
                        }
                        break;
                    // 自分の土地に止まった時
                    case eGameStatus.AskSecond:
                        // Yes charges NowValue × BuyRate and raises Value by BuyPower, the same
                        // cost as in Purchase.
                        if (gameMgr.returnValue.Value == 0)
                        {
                            Debug.Log("買い増し");
                            // プレイヤーのパワー算出
                            drawEffect(info.X, info.Y, 1);
                            AreaInfo ainfo = getAreaInfo(info.X, info.Y);
                            info.MPower -= (short)(ainfo.NowValue() * info.BuyRate);

                            // エリアパワー算出
                            ainfo.Value += info.BuyPower;

                            // 土地処理
                            evalPlayerAsset(ainfo.Owner);
                            ainfo.Owner = info.ID;

                            updateCell(ainfo.ID);

                            updateScore();
                            if (isStory)
                            {
                                tohopoly.gi.stat = eGameStatus.AdvPurchased;
                            }
                            else
                            {
                                WaitStat(eGameStatus.EndTurn, 0.5f);
                            }
                        }
                        else
                        {
                            WaitStat(eGameStatus.EndTurn, 0.5f);
                        }
                        break;
                    // 土地を解放する時
                    case eGameStatus.AskRelease:
                        if (gameMgr.returnValue.Value == 0)
                        {
                            // Yes releases the chosen area and refunds half of its NowValue.
                            AreaInfo ainfo = (AreaInfo)GI.areaInfo[releaseAreaId];
                            ainfo.Owner = 0;

                            if (isStory)
                            {
                                gameMgr.scrCtrl.setValue("Own" + ainfo.Name, "0");
                            }

                            // 手番以外で開放する時は、ユーザを対象にする
                            if (ReleaseMode != 0)
                            {
                                // Outside the user's own landing, the refund and the debt check
                                // apply to the living local player.
                                for (int i = 0; i < GI.entryInfo.Count; i++)
                                {
                                    PlayerInfo ui = (PlayerInfo)GI.entryInfo[i];
                                    if (ui.alive && (ui.User == (int)ePLAYERTYPE.LOCALPLAYER))
                                    {
                                        info = ui;
                                        break;
                                    }
                                }
                            }
                            drawEffect(info.X, info.Y, 3);

                            // The refund is half of NowValue, truncated, taken before Value is
                            // cleared; a 151-value area returns 75.
                            short add = (short)(ainfo.NowValue() / 2.0f);
                            info.MPower += add;
                            ainfo.Value = 0;

                            evalPlayerAsset(info.ID);

                            updateCell(ainfo.ID);

                            Debug.Log("needMana=" + info.MPower + " add:" + add);
                            alwaysPopup = false;
                            updateScore();
                            // Once out of debt, ReleaseMode 0 ends the turn, 1 resumes the push
                            // check, and 2 re-runs CheckAllPower.
                            if (info.MPower >= 0)
                            {
                                alwaysPopup = false;
                                if (ReleaseMode == 0)
                                {
                                    WaitStat(eGameStatus.EndTurn, 0.5f);
                                }
                                else if (ReleaseMode == 1)
                                {
                                    tohopoly.gi.stat = eGameStatus.CheckPushing;
                                }
                                else if (ReleaseMode == 2)
                                {
                                    tohopoly.gi.stat = eGameStatus.CheckAllPower;
                                }
                            }
                            else
                            {
                                Debug.Log("まだ足りない stat=" + tohopoly.gi.stat);
                                // Still in debt: another release is asked for while land remains.
                                // With no land left, the player loses in story mode or is asked
                                // about game over.
                                int odera = 0;
                                foreach (AreaInfo ainfo2 in GI.areaInfo)
                                {
                                    if (ainfo2.Owner == info.ID)
                                    {
                                        odera++;
                                    }
                                }
                                if (odera > 0)
                                {
                                    tohopoly.gi.stat = eGameStatus.SelectRelease;
                                }
                                else
                                {

                                    if (isStory)
                                    {
                                        tohopoly.gi.stat = eGameStatus.AdvLose;
                                    }
                                    else
                                    {
                                        tohopoly.gi.stat = eGameStatus.AskGameOver;
                                        OverlapMode(eGAMEMODE.GM_YSENODLG, true);
                                        ((GM_YSENODLG)gameMgr.CurrentMode).setText("ゲームオーバーです<BR>このゲームを最後まで見ますか？");
                                    }
                                }
                            }
                        }
                        else
                        {
                            // No returns to the area choice; a release cannot be skipped while in
                            // debt.
                            tohopoly.gi.stat = eGameStatus.SelectRelease;
                        }
                        break;
                    // ゲームオーバーをすることを決断した
                    case eGameStatus.AskGameOver:
                        if (gameMgr.returnValue.Value == 0)
                        {
                            // The local player may be out in another player's turn.
                            if (!Defeated(GI.entryInfo.IndexOf(userPlayer)))
                            {
                                endTurn();
                            }
                        }
                        else
                        {
                            // Any other answer leaves the game: LoadGame is cleared and the title
                            // menu opens.
                            gameMgr.LoadGame = false;
                            gameMgr.StopBgm();
                            ChangeMode(eGAMEMODE.GM_TITLEMENU);
                        }
                        break;
                    // 中断する成否判定
                    case eGameStatus.AskReturnTitle:
                        // Yes abandons the game and returns to the title; no resumes the command
                        // wait.
                        if (gameMgr.returnValue.Value == 0)
                        {
                            gameMgr.LoadGame = false;
                            gameMgr.StopBgm();
                            ChangeMode(eGAMEMODE.GM_TITLEMENU);
                        }
                        else
                        {
                            tohopoly.gi.stat = eGameStatus.WaitCommand;
                        }
                        break;
                    // 地震発動
                    case eGameStatus.AskingEarthquake:
                        if (gameMgr.returnValue.Value == 0)
                        {
                            // Yes hits every owned area in the chosen street, as in the computer
                            // earthquake; no returns to the street choice.
                            foreach (AreaInfo ainfo in GI.areaInfo)
                            {
                                if (ainfo.Affiliation == Earthquake)
                                {
                                    if (ainfo.Owner > 0)
                                    {
                                        PlayerInfo pinfo = getPlayerFromCharaID(ainfo.Owner);
                                        pinfo.MPower -= (short)(pinfo.MPower / 10);
                                        drawEffect(pinfo.X, pinfo.Y, 2);
                                    }
                                }
                            }
                            alwaysPopup = false;
                            tohopoly.gi.stat = eGameStatus.CheckAllPower;
                            updateScore();
                        }
                        else
                        {
                            tohopoly.gi.stat = eGameStatus.SelectStreet;
                        }
                        break;
                    // 地上げの場合
                    case eGameStatus.AskForceWinkle:
                        // Yes clears the owner's area at the cost of another toll, then settles
                        // power. No just ends the turn.
                        if (gameMgr.returnValue.Value == 0)
                        {
                            ForceWinkle(plturn);
                            tohopoly.gi.stat = eGameStatus.CheckAllPower;
                            updateScore();
                        }
                        else
                        {
                            updateScore();
                            endTurn();
                        }
                        break;
                }
                break;

            #endregion
            #region 香霖堂から返ってきた場合
            // The shop returns the bought item id, or 0 when nothing was bought.
            case eGAMEMODE.GM_KORIN:
                // 何かを買った
                if (gameMgr.returnValue.Value > 0)
                {
                    // アイテム番号
                    int n = gameMgr.returnValue.Value;
                    // The price paid is the current shared price for that item id, read as text
                    // and parsed.
                    ArrayList aln = tohopoly.gi.itemCost;
                    userPlayer.MPower -= (short)(int.Parse(aln[n].ToString()));

                    // 買ったアイテムを空いている場所へ置く
                    for (int i = 0; i < (int)eGB_Const.MAX_ITEM; i++)
                    {
                        // The user's item goes into the first empty slot.
                        if (userPlayer.item[i] == 0)
                        {
                            userPlayer.item[i] = n;
                            Debug.Log("item[" + i + "]" + n);
                            break;
                        }
                    }

                    // The shared price of the item then rises by its base step, the same as for
                    // computer purchases.
                    int price = (int)tohopoly.gi.itemCost[n];
                    price += ItemCost[n];
                    tohopoly.gi.itemCost[n] = price;
                }
                // If the shop was reached mid-move, movement continues; otherwise the turn ends.
                if (info.step == 0)
                {
                    tohopoly.gi.stat = eGameStatus.EndTurn;
                }
                else
                {
                    tohopoly.gi.stat = eGameStatus.Progress;
                }
                updateScore();
                break;
            #endregion
            #region システムから帰ってきた場合
            case eGAMEMODE.GM_SYSDLG:
                // The system dialog has closed, so the trigger is cleared and the choice is
                // routed.
                bTrigSysCfg = 0;
                switch (gameMgr.returnValue.Value)
                {
                    //ロード画面へ行く
                    case (int)eParam.INT_LOAD:
                        OverlapMode(eGAMEMODE.GM_SAVELOAD, true);
                        ((GM_SAVELOAD)gameMgr.CurrentMode).setSaveLoadMode(false);
                        break;
                    //セーブ画面へ行く
                    case (int)eParam.INT_SAVE:
                        OverlapMode(eGAMEMODE.GM_SAVELOAD, true);
                        ((GM_SAVELOAD)gameMgr.CurrentMode).setSaveLoadMode(true);
                        break;
                    //コンフィギュレーション画面へ行く
                    case (int)eParam.INT_CONFIG:
                        OverlapMode(eGAMEMODE.GM_CONFIG, true);
                        break;
                    //アドバイザーを見る
                    case (int)eParam.INT_EXPLAIN:
                        break;
                    //中断してタイトルへ
                    case (int)eParam.INT_HALT:
                        tohopoly.gi.stat = eGameStatus.AskReturnTitle;
                        OverlapMode(eGAMEMODE.GM_YSENODLG, true);
                        ((GM_YSENODLG)gameMgr.CurrentMode).setText("ゲームを中断しますか？");
                        break;
                    case (int)eParam.INT_HISTORY:
                        OverlapMode(eGAMEMODE.GM_HISTORY, true);
                        ((GM_HISTORY)gameMgr.CurrentMode).setHistory(tohopoly.his);
                        break;
                }
                break;
            #endregion
            #region セーブ・ロード画面から帰ってきた場合
            case eGAMEMODE.GM_SAVELOAD:
                // Values above 99 come back after a load. Character textures are reloaded and the
                // board is redrawn from the loaded state.
                if (gameMgr.returnValue.Value > 99)
                {
                    int tt = gameMgr.returnValue.Value - 100;
                    loadCharaSprite();

                    LoadGameOperate();
                }
                break;
            #endregion
            #region ストーリーから帰ってきた
            case eGAMEMODE.GM_ADV:
                // 異変解決でタイトルへ
                if (gameMgr.returnValue.Value == 5)
                {
                    gameMgr.LoadGame = false;
                    gameMgr.StopBgm();
                    ChangeMode(eGAMEMODE.GM_TITLEMENU);
                }
                else
                {
                    // Values above 99 are handled as after a load, the same as from GM_SAVELOAD.
                    if (gameMgr.returnValue.Value > 99)
                    {
                        int tt = gameMgr.returnValue.Value - 100;
                        loadCharaSprite();
                        LoadGameOperate();
                    }
                }
                break;
            #endregion
        }
    }// void OnModeReturned(Object obj)

    /// <summary>
    /// 交渉成立時のトレード実行
    /// </summary>
    void ExecuteTrade()
    {
        // Applies the agreed trade, then recomputes every player's Mana, because land changed
        // hands.
        Trade();
        for (int i = 0; i < GI.entryInfo.Count; i++)
        {
            evalPlayerAsset(((PlayerInfo)GI.entryInfo[i]).ID);
        }
        // In story mode a non-zero return value runs the trade script; otherwise the command wait
        // resumes after half a second.
        if (isStory && (gameMgr.returnValue.Value != 0))
        {
            tohopoly.gi.stat = eGameStatus.AdvTrade;
        }
        else
        {
            WaitStat(eGameStatus.WaitCommand, 0.5f);
        }
    }

    /// <summary>
    /// 土地とパワーを交換する
    /// </summary>
    public void Trade()
    {
        // Both parties are looked up by chara ID, so trd1 and trd2 must both belong to entries.
        PlayerInfo p1 = (PlayerInfo)GI.entryInfo[tohopoly.getEntryIDFromCharaID(trd1)];
        PlayerInfo p2 = (PlayerInfo)GI.entryInfo[tohopoly.getEntryIDFromCharaID(trd2)];

        // trd1の土地はtrd2へ
        foreach (int aid in trdA1)
        {
            // Each moved area keeps its Value and only changes Owner.
            AreaInfo ainfo = (AreaInfo)GI.areaInfo[aid];
            ainfo.Owner = p2.ID;
            updateCell(ainfo.ID);
            drawEffect(((AreaInfo)GI.areaInfo[(int)ainfo.ID]).mapx, ((AreaInfo)GI.areaInfo[(int)ainfo.ID]).mapy, 1);
        }
        // trd2の土地はtrd1へ
        foreach (int aid in trdA2)
        {
            AreaInfo ainfo = (AreaInfo)GI.areaInfo[aid];
            ainfo.Owner = p1.ID;
            updateCell(ainfo.ID);
            drawEffect(((AreaInfo)GI.areaInfo[(int)ainfo.ID]).mapx, ((AreaInfo)GI.areaInfo[(int)ainfo.ID]).mapy, 1);
        }

        // パワーのやり取り
        p1.MPower -= (short)trdMP1;
        // Both amounts are applied: for example, trdMP1 100 and trdMP2 300 leave p1 up 200 and p2
        // down 200.
        p2.MPower += (short)trdMP1;
        p2.MPower -= (short)trdMP2;
        p1.MPower += (short)trdMP2;

        updateScore();
        // Occupancy is rebuilt, because ownership changed.
        evalStreet();
        gameMgr.PlaySe("se012");
    }

    /// <summary>
    /// 盤面の各値を調べて、地域ごとの独占度を調べる
    /// </summary>
    private void evalStreet()
    {
        // 初期化
        for (int i = 0; i < 4; i++)
        {
            // StreetOcpy[entry, street] becomes the fraction of the street's areas owned by that
            // entry; for example, 3 of 4 areas gives 0.75.
            for (int j = 0; j <= 12; j++)
            {
                StreetOcpy[i, j] = 0.0f;
            }
        }
        // Maps chara IDs 0 to 35 to entry indexes. IDs with no entry keep 0.
        int[] conv = new int[36];
        for (int i = 0; i < 36; i++)
        {
            int ePly = tohopoly.getEntryIDFromCharaID(i);
            if (ePly >= 0)
            {
                conv[i] = ePly;
            }
        }

        // 各地域の総数
        int[] ttl = new int[13];

        // 占有率解析
        foreach (AreaInfo ainfo in GI.areaInfo)
        {
            // Tallies owned areas per entry and street, and all areas per street.
            if (ainfo.Owner != 0)
            {
                StreetOcpy[conv[ainfo.Owner], (int)ainfo.Affiliation]++;
            }
            ttl[(int)ainfo.Affiliation]++;
        }

        // 地域の無いものは、発生しないので0にする
        for (int i = 0; i < 4; i++)
        {
            for (int j = 0; j <= 12; j++)
            {
                if (ttl[j] > 0)
                {
                    // Streets with no areas keep 0, which avoids dividing by zero.
                    StreetOcpy[i, j] = StreetOcpy[i, j] / ttl[j];
                }
                else
                {
                    StreetOcpy[i, j] = 0.0f;
                }
            }
        }

        for (int i = 0; i <= 12; i++)
        {
            Debug.Log("[" + i + " ] 0:" + StreetOcpy[0, i] + " 1:" + StreetOcpy[1, i] + " 2:" + StreetOcpy[2, i] + " 3:" + StreetOcpy[3, i]);
        }
    }

    /// <summary>
    /// コンピュータが、提案を受けるか
    /// </summary>
    /// <param name="ply"></param>
    int COM_ThinkTrade(int ply)
    {
        // Judges a deal from trd2's side: what trd2 receives (trdA1's areas plus trdMP1) against
        // what it gives (trdA2's areas plus trdMP2). Power counts at one tenth and areas at their
        // evalAssetValue for the judging entry. It returns 1 only when receiving is worth strictly
        // more.
        int ret = 0;

        int sum1 = 0;
        int sum2 = 0;

        Debug.Log("提案に対しての思考");

        // 受け取る資産と提供する資産を評価する
        PlayerInfo pinfo;
        pinfo = (PlayerInfo)GI.entryInfo[ply];
        // Example: receiving areas worth 300 and giving areas worth 200 plus 500 power compares
        // 300 with 250, which returns 1.
        foreach (int ar in trdA1)
        {
            sum1 += evalAssetValue(pinfo.ID, ar);
        }
        sum1 += trdMP1 / 10;
        Debug.Log("受取資産評価 = " + sum1);

        foreach (int ar in trdA2)
        {
            sum2 += evalAssetValue(pinfo.ID, ar);
        }
        sum2 += trdMP2 / 10;
        Debug.Log("提供資産評価 = " + sum2);

        // A tie is refused.
        if (sum1 > sum2)
        {
            ret = 1;
        }
        else
        {
            ret = 0;
        }

        return ret;
    }

    /// <summary>
    ///  COMからトレードを開始させるか
    /// </summary>
    /// <param name="cid"></param>
    /// <returns></returns>
    bool COM_ThinkStartTrade(int cid)
    {
        // Builds a proposal from computer cid (trd2): it wants one area from another player
        // (trdA1) and offers power (trdMP2) plus one of its own areas (trdA2). It returns true
        // only when a matching area to give was found.
        trd2 = cid;
        trdA2 = new ArrayList();    // 逆指定だと取引成立になってしまうため。

        Debug.Log("COMからトレードを行うかどうかの思考");
        // 盤面を調べてやりたいことを探す
        trdA1 = SearchAsset(cid);

        // The owner of the wanted area becomes the partner trd1.
        if (trdA1.Count > 0)
        {
            // その価値の所有者が相手になる
            int val = (int)trdA1[0];
            trd1 = ((AreaInfo)tohopoly.gi.areaInfo[val]).Owner;
        }

        // 取引成立させたい価値を現在の所有者へ渡すための価値を考える
        int sum = 0;
        // The wanted area's worth to cid, from evalAssetValue.
        foreach (int arID in trdA1)
        {
            // このタイルを手に入れた時に価値がどのぐらい総資産にはねかえるか
            sum += evalAssetValue(cid, arID);
        }

        // The offer is weighted at 0.8 of that worth, or 1.2 when the deal would complete a street
        // for cid.
        float weight = 0.8f;
        // 地域のラインが揃ってたらアップ
        if (isComplete(cid, trdA1))
        {
            weight = 1.2f;
        }

        // 手持ちのパワーからその分を拠出する
        trdMP2 = 0;
        PlayerInfo info = tohopoly.getPlayerInfoFromCid(cid);
        // Offers 40% to 60% of current power, rounded down to a multiple of 10; for example, 1000
        // power and a draw of 0.1 offer 500.
        double pval = (info.MPower * (0.4 + UnityEngine.Random.Range(0.0f, 0.2f)));
        trdMP2 = (int)(pval / 10);
        // The area to give is then sought at the weighted worth minus a tenth of the power
        // offered; for example, worth 300 at 0.8 minus 50 targets 190.
        trdMP2 *= 10;

        // 取引成立させたい価値を渡す相手の準備
        trdA2 = SearchPrice(cid, (int)(sum * weight) - (trdMP2 / 10));

        // 取引成立させたい価値が取得できてるか。
        return trdA2.Count > 0;
    }

    bool isComplete(int cid, ArrayList aids)
    {
        bool sw = false;
        // Entry index of cid, used to read its current occupancy.
        int plturn = tohopoly.getEntryIDFromCharaID(cid);
        float[] afterOcpy = new float[13];
        for (int i = 0; i <= 12; i++)
        {
            afterOcpy[i] = 0.0f;
        }
        // 各地域の総数
        int[] total = new int[13];

        // 占有率解析
        foreach (AreaInfo ainfo in GI.areaInfo)
        {

            // Counts each street's areas as they would stand after the deal: owned by cid now, or
            // in aids.
            if ((ainfo.Owner == cid) || (aids.Contains(ainfo.ID)))
            {
                afterOcpy[(int)ainfo.Affiliation]++;
            }
            total[(int)ainfo.Affiliation]++;
        }
        // 地域の無いものは、発生しないので0にする
        for (int i = 0; i <= 12; i++)
        {
            if (total[i] > 0)
            {
                afterOcpy[i] = afterOcpy[i] / total[i];
                // True when a street would be fully owned after the deal but is not fully owned
                // now.
                if ((afterOcpy[i] > 0.99f) && (StreetOcpy[plturn, i] < 1.0f))
                {
                    // 取引後に地域が揃う
                    sw = true;
                }
            }
            else
            {
                afterOcpy[i] = 0.0f;
            }
        }
        return sw;
    }

    /// <summary>
    /// 出せるものを探す
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    ArrayList SearchPrice(int cid, int value)
    {
        ArrayList prcs = new ArrayList();
        // The target is raised to at least 10, and candidates must lie strictly between 90% and
        // 110% of it; a target of 100 accepts about 91 to 109.
        if (value < 10)
        {
            value = 10;
        }
        int smaller = (int)(value * 0.9f);
        int bigger = (int)(value * 1.1f);

        // 本拠地は含めない
        int entryID = tohopoly.getEntryIDFromCharaID(cid);
        PlayerInfo mine = (PlayerInfo)GI.entryInfo[entryID];

        // 自分の所有している場所を探す
        Debug.Log("提供範囲 " + smaller + " ～ " + bigger);
        foreach (AreaInfo info in GI.areaInfo)
        {
            // cid's home area is never offered.
            if ((info.Owner == cid) && (info.ID != mine.IncomePoint))
            {
                int assetValue = evalAssetValue(cid, info.ID);
                if ((smaller < assetValue) && (assetValue < bigger))
                {
                    prcs.Add((int)info.ID);
                    Debug.Log("提供リスト " + info.Name);
                }
            }
        }

        // 候補からひとつ選ぶ
        if (prcs.Count > 0)
        {
            // Returns a list of one randomly chosen candidate, or an empty list when there is
            // none.
            int ranS = (int)prcs[UnityEngine.Random.Range(0, prcs.Count)];
            prcs.Clear();
            prcs.Add(ranS);
        }
        else
        {
            Debug.Log("提供リストがありません");
        }// prcs.Count
        return prcs;
    }// ArrayList SearchPrice(int cid, int value)

    /// <summary>
    /// 欲しいものを探す
    /// </summary>
    /// <param name="cid"></param>
    /// <returns></returns>
    ArrayList SearchAsset(int cid)
    {
        ArrayList articles = new ArrayList();
        // Looks only at areas owned by other players.
        int entryID = tohopoly.getEntryIDFromCharaID(cid);
        PlayerInfo cinfo = (PlayerInfo)GI.entryInfo[entryID];

        // どの土地が必要かチェック
        ArrayList weights = new ArrayList();

        Debug.Log(cinfo.CharaName + "が欲しい土地");
        // 他人の所有地の価値を調べる
        foreach (AreaInfo ainfo in GI.areaInfo)
        {
            if (ainfo.Owner != 0 && ainfo.Owner != cid)
            {
                int ikey = evalAssetValue(cid, ainfo.ID);

                weights.Add(new Pair(ikey, (int)ainfo.ID));
                Debug.Log("追加 キー " + ikey + " = " + ainfo.ID + " : " + ainfo.Name);
            }
        }

        // 買い取りリスト
        ArrayList buys = new ArrayList();

        // 手持ちの半分より価値の低いものを候補にする
        foreach (Pair pair in weights)
        {
            // An area is a candidate if its worth to cid is below half of cid's power; one
            // candidate is picked at random.
            if (pair.Value1 < (cinfo.MPower * 0.5f))
            {
                Debug.Log("買収候補 " + pair.Value2);
                buys.Add(pair.Value2);
            }
        }

        // 交渉は一種類のみとしている。
        if (buys.Count > 0)
        {
            // 今ほしいもの
            articles.Add((int)buys[UnityEngine.Random.Range(0, buys.Count)]);
        }
        // An empty list means nothing is wanted, and COM_ThinkStartTrade then skips setting trd1.
        return articles;
    }

    /// <summary>
    /// 他人の土地を価値ごとにまとめる。
    /// </summary>
    /// <param name="cid"></param>
    /// <returns></returns>
    Hashtable evalNecessity(int cid)
    {
        Hashtable cands = new Hashtable();

        // 必要性から探し出す
        foreach (AreaInfo ainfo in GI.areaInfo)
        {
            if (ainfo.Owner != 0 && ainfo.Owner != cid)
            {
                int assetValue = evalAssetValue(cid, ainfo.ID);
                if (cands.ContainsKey(assetValue))
                {
                    Debug.Log("既存追加 キー " + assetValue + " = " + ainfo.ID);
                    ((ArrayList)cands[assetValue]).Add(ainfo.ID);
                }
                else
                {
                    Debug.Log("新規追加 キー " + assetValue + " = " + ainfo.ID);
                    cands[assetValue] = new ArrayList();
                    ((ArrayList)cands[assetValue]).Add(ainfo.ID);
                }
            }
        }
        return cands;
    }

    /// <summary>
    /// キャラクタにとっての土地の資産価値を算出する
    /// </summary>
    int evalAssetValue(int cid, int aid)
    {
        // Worth of area aid to chara cid: NowValue, ×5 when cid's entry already owns the whole
        // street, then × (1 + occupancy) × BuyRate / IncomeRate.
        int value = 0;
        AreaInfo info = (AreaInfo)GI.areaInfo[aid];
        int entNo = tohopoly.getEntryIDFromCharaID(cid);
        PlayerInfo p = (PlayerInfo)GI.entryInfo[entNo];

        value = info.NowValue();

        // 地域の占有率から、倍率をかける
        float val = StreetOcpy[entNo, info.Affiliation];
        // Example: NowValue 100 at occupancy 0.5 with both rates 1 is worth 150. A fully owned
        // street gives 100 × 5 × 2 = 1000.
        if (val > 0.99f)
        {
            value *= 5;
        }

        value = (int)(value * (1.0f + val) * p.BuyRate / p.IncomeRate);

        Debug.Log("エリア : " + info.Name + " 価値 = " + value + " 占有度 " + val);

        return value;
    }

    /// <summary>
    /// リストに値が含まれるか
    /// </summary>
    private bool isContainValue(ArrayList al, int v)
    {
        // Compares each boxed int in the list with v.
        foreach (int n in al)
        {
            if (n == v)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 指定エリアから進んだ先の、次の未所有地を探す
    /// </summary>
    private AreaInfo getNextNoOwner(int cellno)
    {
        // Starts from an area ID and returns the first free area along the track, or null when
        // none is found.
        AreaInfo ainfo = (AreaInfo)GI.areaInfo[cellno];
        int aid = thinkNoOwner(ainfo.mapx, ainfo.mapy);
        if (aid < 0)
        {
            return null;
        }
        return (AreaInfo)GI.areaInfo[aid];
    }

    /// <summary>
    /// 進行方向をたどって未所有地のエリアIDを返す
    /// </summary>
    private int thinkNoOwner(int x, int y)
    {
        Debug.Log("thinkNoOwner");
        // Depth-first walk along the track: the first area that is unowned and has a non-negative
        // Income is returned.
        int ret = -1;
        AreaInfo ainfo = getAreaInfo(x, y);
        // Special cells with negative Income are never chosen as a home.
        if ((ainfo.Owner == 0) && (ainfo.Income >= 0))
        {
            ret = ainfo.ID;
        }
        else
        {
            // Directions are tried in down, right, up, left order, and a found ID stops the
            // remaining ones.
            if (((ainfo.Dir & (int)eDir.DIR_DOWN) != 0) && (ret < 0))
            {
                ret = thinkNoOwner(x, y - 1);
            }
            if (((ainfo.Dir & (int)eDir.DIR_RIGHT) != 0) && (ret < 0))
            {
                ret = thinkNoOwner(x + 1, y);
            }
            if (((ainfo.Dir & (int)eDir.DIR_UP) != 0) && (ret < 0))
            {
                ret = thinkNoOwner(x, y + 1);
            }
            if (((ainfo.Dir & (int)eDir.DIR_LEFT) != 0) && (ret < 0))
            {
                ret = thinkNoOwner(x - 1, y);
            }
        }
        return ret;
    }
}
