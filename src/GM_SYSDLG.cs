/*
 * Shows the system menu and closes it with a code in returnValue.Value: 1 for load, 2 for save, 3
 * for config, 4 for back, 5 for title and 6 for log.
 */
using UnityEngine;

/* システムメニュー（はさむアレ） */
public class GM_SYSDLG : GameMode
{
	public GM_SYSDLG ():base() {
		UID = (int)eGAMEMODE.GM_SYSDLG;
	}

	public override void OnStart ()
	{
	}

	public override void OnUpdate()
	{
		// Runs every frame, so while gi.gameMode is 0 and debug mode is off, load, save and log
		// stay disabled.
		if (((TOHOPOLY)gameMgr).gi.gameMode == 0 && !gameMgr.isDebugMode()) {
			getSpr("Btn_LOAD").setEnabled(false);
			getSpr("Btn_SAVE").setEnabled(false);
			getSpr("Btn_LOG").setEnabled(false);
		}

		//前の画面に戻る動作
		if (Input.GetKey (KeyCode.Escape)) {
			if(getSpr("Btn_BACK").Info.Visible) {
				// Escape gives the same result as the back button.
				gameMgr.returnValue.Value = 4;
				RemoveMode();
			}
		}
	}

	public override void OnLClick (object obj)
	{
		Sprite spr = (Sprite)obj;

		Debug.Log(spr.Info.Name);
		switch(spr.Info.getName()) {
		case "Btn_LOAD":
			gameMgr.returnValue.Value = 1;
			RemoveMode();
			break;
		case "Btn_SAVE":
			gameMgr.returnValue.Value = 2;
			RemoveMode();
			break;
		case "Btn_CONFIG":
			gameMgr.returnValue.Value = 3;
			RemoveMode();
			break;
		case "Btn_BACK":
			gameMgr.returnValue.Value = 4;
			RemoveMode();
			break;
		case "Btn_TITLE":
			gameMgr.returnValue.Value = 5;
			RemoveMode();
			break;
		case "Btn_LOG":
			gameMgr.returnValue.Value = 6;
			RemoveMode();
			break;
		}
	}
}
