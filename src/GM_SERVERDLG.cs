/*
 * Shows a server error dialog whose message is set through setText; the OK button or the Space key
 * closes it, and Space works only while OK is visible.
 */
using UnityEngine;

/* サーバのエラーダイログ */
public class GM_SERVERDLG : GameMode
{
	public GM_SERVERDLG():base() {
		UID = (int)eGAMEMODE.GM_SERVERDLG;
	}

	public override void OnStart()
	{
	}
	
	public override void OnUpdate()
	{
		//前の画面に戻る動作
		if (Input.GetKey (KeyCode.Space)) {
			if(getSpr("Btn_OK").Info.Visible) {
				RemoveMode();
			}
		}
	}

	public override void OnLClick (object obj)
	{
		Sprite spr = (Sprite)obj;
		
		switch(spr.Info.getName()) {
		case "Btn_OK":
			RemoveMode();
			break;
		}
	}

	public void setText (string t) {
		getSpr("DLG_TEXT").Info.Text = t;
		getSpr("DLG_TEXT").Info.FontHeight = eFONTSIZE.FS_NORMAL;
	}
}
