/*
 * Asks for a code: an empty entry closes the dialog, the exact text "simple mode" calls
 * resetFullProduct, and any other text is sent as a SERI form on the next update. The form
 * callbacks open GM_OKDLG with a result message, and once that dialog returns this mode closes
 * too.
 */
using System;
using UnityEngine;

public class GM_REDIST : GameMode {
	bool bSendForm;

	public GM_REDIST() {
		UID = 21;
	}

	public override void OnStart() {
		getSpr("DLG_SERIAL").Info.FontHeight = eFONTSIZE.FS_NORMAL;
		getSpr("DLG_TEXT").Info.Text = "コードを入力して下さい";
		getSpr("DLG_TEXT").Info.FontHeight = eFONTSIZE.FS_NORMAL;
		gameMgr.OnFormOK = OnRedistOK;
		gameMgr.OnFormNG = OnRedistNG;
	}

	public override void OnUpdate() {
		if (Input.GetKey(KeyCode.Space)) {
			if (getSpr("Btn_ICEOK").Info.Visible) {
				RemoveMode();
			}
		}
		// A click only raises bSendForm; the send happens here, once per click, with surrounding
		// spaces trimmed.
		if (bSendForm) {
			bSendForm = false;
			gameMgr.SendForm("SERI", getSpr("DLG_SERIAL").Info.Text.Trim());
		}
	}

	public override void OnLClick(object obj) {
		Sprite spr = (Sprite)obj;

		switch (spr.Info.getName()) {
		case "Btn_ICEOK":
			if (getSpr("DLG_SERIAL").Info.Text == string.Empty) {
				RemoveMode();
			} else if (getSpr("DLG_SERIAL").Info.Text == "simple mode") {
				((TOHOPOLY)gameMgr).resetFullProduct();
				RemoveMode();
			} else {
				bSendForm = true;
			}
			break;
		}
	}

	public override void OnModeReturned(object obj) {
		base.OnModeReturned(obj);
		eGAMEMODE f = gameMgr.returnValue.From;
		switch(f) {
		case eGAMEMODE.GM_OKDLG:
			RemoveMode();
			break;
		}
	}

	public void OnRedistOK(object obj) {
		Debug.Log("Registered Call back !");
		// The cast below needs the dialog just overlapped to be gameMgr.CurrentMode.
		OverlapMode(eGAMEMODE.GM_OKDLG, true);
		((GM_OKDLG)gameMgr.CurrentMode).setText("フルバージョンになりました");
		((TOHOPOLY)gameMgr).setFullProduct();
	}

	public void OnRedistNG(object obj) {
		Debug.Log("Regist Error Call back !!!");
		OverlapMode(eGAMEMODE.GM_OKDLG, true);
		((GM_OKDLG)gameMgr.CurrentMode).setText("コードが違うようです……");
	}
}
