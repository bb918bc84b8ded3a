/*
 * A modal message box: setText fills DLG_TEXT, and clicking Btn_OK, or pressing Space or Escape
 * while it is visible, removes the mode without setting a return value.
 */
using UnityEngine;

public class GM_OKDLG : GameMode {
	public GM_OKDLG() {
		UID = (int)eGAMEMODE.GM_OKDLG;
	}

	public override void OnStart() {
	}

	public override void OnUpdate() {
		if (Input.GetKey(KeyCode.Space)) {
			if (getSpr("Btn_OK").Info.Visible) {
				RemoveMode();
			}
		}
		if (Input.GetKey(KeyCode.Escape)) {
			if (getSpr("Btn_OK").Info.Visible) {
				RemoveMode();
			}
		}
	}

	public override void OnLClick(object obj) {
		Sprite spr = (Sprite)obj;

		switch (spr.Info.getName()) {
		case "Btn_OK":
			RemoveMode();
			break;
		}
	}

	public void setText(string t) {
		getSpr("DLG_TEXT").Info.Text = t;
		getSpr("DLG_TEXT").Info.FontHeight = eFONTSIZE.FS_NORMAL;
	}
}
