/*
 * Runs the title screen. It plays the title music and picks a button set, full or trial, and then
 * starts story play, free play, loading, config, the tutorial, the lobby or quitting. On Android
 * the buttons are split into submenus that ttlmode chooses, and setButtonVisible shows that set.
 * On other platforms one fixed set is shown. OnModeReturned reacts to the mode that closed:
 * character select, the save screen and the exit dialog.
 */
using System;
using UnityEngine;
using System.Collections;

/* ゲームTOP */
public class GM_TITLEMENU : GameMode
{
	private int stat;
	/// <summary>
	/// Chooses the button set on Android: the top menu, the game submenu or the system submenu.
	/// </summary>
	private TTL_MODE ttlmode;
	/// <summary>
	/// Set once the exit dialog closes; the next OnUpdate calls Application.Quit.
	/// </summary>
	private bool bQuit;
	private TOHOPOLY tohopoly;

	public GM_TITLEMENU () {
	}

	public override void OnStart()
	{
		Resources.UnloadUnusedAssets();
		tohopoly = (TOHOPOLY)gameMgr;
		Debug.Log("OnStart " + ModeName);

		gameMgr.bgmInfo.bgmname = "TOHO_BGM000";
		gameMgr.bgmInfo.inTime = 0;
		gameMgr.bgmInfo.outTime = 0;
		gameMgr.PlayBgm();


		getSpr("Version").Info.Text = "Ver " + gameMgr.buildVersion;

		// 製品版の中身
		if (((TOHOPOLY)gameMgr).isFullProduct ()) {
			ttlmode = TTL_MODE.FULL;
		} else {
			// 体験版の中身
			ttlmode = TTL_MODE.FREE;
		}

		setButtonVisible();
	}

	public override void OnUpdate()
	{
		if (bQuit) Application.Quit();
		// In the editor, F1 resets the system settings and achievements and saves them.
		if (Application.isEditor) {
			if (Input.GetKey (KeyCode.F1)) {
				((TOHOPOLY)gameMgr).sysInfo.BGM_Volume = 3;
				((TOHOPOLY)gameMgr).sysInfo.SE_Volume = 3;
				((TOHOPOLY)gameMgr).sysInfo.Language = eLangMsg.Japanese;
				((TOHOPOLY)gameMgr).sysInfo.floatVar[0] = 0.5f;
				((TOHOPOLY)gameMgr).sysInfo.intVar[0] = 5;
				((TOHOPOLY)gameMgr).sysInfo.srvIP = "Default Server";

				((TOHOPOLY)gameMgr).Achieve = new BitArray(64);

				((TOHOPOLY)gameMgr).SysSaveData();
				Debug.Log("SystemInfo Inited.");
			}
		} if (gameMgr.isDebugMode()) {
			if (Input.GetKey (KeyCode.F11)) {
				gameMgr.scrCtrl.setValue("debugmode", "1");
			}
			
			if (Input.GetKey (KeyCode.F12)) {
				// F12 sets achievement bits: with Left Shift held one group, without it bits 43
				// and 44.
				if (Input.GetKey (KeyCode.LeftShift)) {
					((TOHOPOLY)gameMgr).Achieve[4] = ((TOHOPOLY)gameMgr).Achieve[5] =((TOHOPOLY)gameMgr).Achieve[6] = ((TOHOPOLY)gameMgr).Achieve[7] = 
						((TOHOPOLY)gameMgr).Achieve[16] = ((TOHOPOLY)gameMgr).Achieve[17] = 
							((TOHOPOLY)gameMgr).Achieve[19] = ((TOHOPOLY)gameMgr).Achieve[20] = true;
				} else {
					((TOHOPOLY)gameMgr).Achieve[43] = ((TOHOPOLY)gameMgr).Achieve[44] = true;	
				}
			}
		}

		// Escape leaves a submenu for the top menu, but only while the back button is shown.
		if (Input.GetKey (KeyCode.Escape) && getSpr("ttlBack") != null && getSpr("ttlBack").Info.Visible) {
			if (((TOHOPOLY)gameMgr).isFullProduct ()) {
				ttlmode = TTL_MODE.FULL;
			} else {
				ttlmode = TTL_MODE.FREE;
			}
			
			setButtonVisible();
		}
	}

	public override void OnLClick (object obj)
	{
		Sprite spr = (Sprite)obj;

		Debug.Log (spr.Info.getName ());
		switch (spr.Info.getName ()) {
		case "NewGame":
			// On Android, New Game opens the game submenu; elsewhere it starts story mode right
			// away, as StoryPlay does.
			if(Application.platform == RuntimePlatform.Android) {
				ttlmode = TTL_MODE.FULL_GAME;
				setButtonVisible();
			}else {
				stat = 0;
				setAlphaAll (0.5f);
				((TOHOPOLY)gameMgr).LoadGameInfo ();
				gameMgr.LoadGame = false;
				gameMgr.PlaySe ("se099", false);
				((TOHOPOLY)gameMgr).gi.gameMode = 1;
				OverlapMode (eGAMEMODE.GM_CHARASELECT, true);
				((GM_CHARASELECT)gameMgr.CurrentMode).setStoryMode ();
			}
			break;
		case "StoryPlay":
			stat = 0;
			setAlphaAll (0.5f);
			((TOHOPOLY)gameMgr).LoadGameInfo ();
			gameMgr.LoadGame = false;
			gameMgr.PlaySe ("se099", false);
			((TOHOPOLY)gameMgr).gi.gameMode = 1;
			OverlapMode (eGAMEMODE.GM_CHARASELECT, true);
			((GM_CHARASELECT)gameMgr.CurrentMode).setStoryMode ();
			break;
		case "LoadGame":
			gameMgr.PlaySe ("se099", false);
			gameMgr.StopBgm ();
			// Opens the save screen in load mode; the music stopped here is restarted in
			// OnModeReturned unless a game was loaded.
			OverlapMode (eGAMEMODE.GM_SAVELOAD, true);
			((GM_SAVELOAD)gameMgr.CurrentMode).setSaveLoadMode (false);
			break;
		case "FreeGame":
			// Free play sets up like story play but leaves gi.gameMode and the story setting as
			// they are.
			stat = 1;
			setAlphaAll (0.5f);
			((TOHOPOLY)gameMgr).LoadGameInfo ();
			gameMgr.LoadGame = false;
			gameMgr.PlaySe ("se099", false);
			OverlapMode (eGAMEMODE.GM_CHARASELECT, true);
			break;
		case "Config":
			gameMgr.PlaySe ("se099", false);
			OverlapMode (eGAMEMODE.GM_CONFIG, true);
			break;
		case "Tutorial":
			gameMgr.PlaySe ("se099", false);
			gameMgr.StopBgm ();
			ChangeMode (eGAMEMODE.GM_TUTORIAL);
			break;
			
		case "Exit":
			gameMgr.PlaySe ("se099", false);
			OverlapMode (eGAMEMODE.GM_OKDLG, true);
			((GM_OKDLG)gameMgr.CurrentMode).setText ("ゲームを終了します。");
			break;
		case "MultiPlay":
			ChangeMode (eGAMEMODE.GM_LOBBY);
			break;
		case "System":
			ttlmode = TTL_MODE.SYSTEM;
			setButtonVisible();
			break;
		case "ttlBack":
			if (((TOHOPOLY)gameMgr).isFullProduct ()) {
				ttlmode = TTL_MODE.FULL;
			} else {
				ttlmode = TTL_MODE.FREE;
			}

			setButtonVisible();
			break;
		}
	}

	public override void OnModeReturned(object obj)
	{
		base.OnModeReturned(obj);

		switch (gameMgr.returnValue.From) {
		case eGAMEMODE.GM_OKDLG:
			Debug.Log ("Game Terminated.");
			bQuit = true;
			break;
		case eGAMEMODE.GM_CHARASELECT:
			setAlphaAll (1f);
			if (gameMgr.returnValue.Value == 0) {		// ゲーム開始
				Debug.Log ("BORAD WILL START");
				ChangeMode(eGAMEMODE.GM_GAMEBOARD);
			}
			break;
		case eGAMEMODE.GM_SAVELOAD:
			setAlphaAll (1f);
			// Values above 99 come from a confirmed load on the save screen, so the board starts
			// from the loaded data.
			if (gameMgr.returnValue.Value > 99) {
				gameMgr.LoadGame = true;
				Debug.Log ("BORAD WILL START");
				ChangeMode (eGAMEMODE.GM_GAMEBOARD);
			} else {
				gameMgr.bgmInfo.bgmname = "TOHO_BGM000";
				gameMgr.bgmInfo.inTime = 0;
				gameMgr.bgmInfo.outTime = 0;
				gameMgr.PlayBgm();
			}
			break;
		}
	}

	private void setButtonVisible() {
		// Hides every button first, then shows only the ones the current platform and ttlmode
		// need.
		getSpr("NewGame").Info.Visible = false;
		getSpr("LoadGame").Info.Visible = false;
		getSpr("FreeGame").Info.Visible = false;
		getSpr("Config").Info.Visible = false;
		getSpr("MultiPlay").Info.Visible = false;
		getSpr("Tutorial").Info.Visible = false;
		getSpr("Exit").Info.Visible = false;


		if (Application.platform == RuntimePlatform.Android) {
			getSpr("StoryPlay").Info.Visible = false;
			getSpr("System").Info.Visible = false;
			getSpr("ttlBack").Info.Visible = false;

			switch(ttlmode) {
			case TTL_MODE.FULL:
				getSpr("NewGame").Info.Visible = true;
				getSpr("LoadGame").Info.Visible = true;
				getSpr("System").Info.Visible = true;
				getSpr("Exit").Info.Visible = true;
				break;
			case TTL_MODE.FULL_GAME:
				// Story play is offered only when EnableStory has entries.
				getSpr("StoryPlay").Info.Visible = tohopoly.EnableStory.Count > 0;
				getSpr("FreeGame").Info.Visible = true;
				getSpr("MultiPlay").Info.Visible = false;
				getSpr("ttlBack").Info.Visible = true;
				break;
			case TTL_MODE.FREE:
				getSpr("FreeGame").Info.Visible = true;
				getSpr("System").Info.Visible = true;
				getSpr("Exit").Info.Visible = true;
				getSpr("FreeGame").Info.Visible = true;
				break;
			case TTL_MODE.SYSTEM:
				getSpr("Config").Info.Visible = true;
				getSpr("Tutorial").Info.Visible = true;
				getSpr("ttlBack").Info.Visible = true;
				break;
			}
		} else {
			getSpr("NewGame").Info.Visible = tohopoly.EnableStory.Count > 0;
			getSpr("LoadGame").Info.Visible = true;
			getSpr("FreeGame").Info.Visible = true;
			getSpr("Config").Info.Visible = true;
			getSpr("Tutorial").Info.Visible = true;
			getSpr("Exit").Info.Visible = true;
		}
	}
}
