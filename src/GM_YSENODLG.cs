/*
 * Shows a yes/no dialog that writes 0 for yes or 1 for no into gameMgr.returnValue and removes
 * itself. The choice is made by clicking a button, or by arrow keys followed by Space.
 */
using UnityEngine;

public class GM_YSENODLG : GameMode
{
	/// <summary>
	/// Keyboard choice: -1 none, 0 yes, 1 no. Any mouse move resets it to -1 and both buttons to
	/// NORMAL.
	/// </summary>
	int cursor = -1;

	// コンストラクタ
	public GM_YSENODLG() {
		UID = (int)eGAMEMODE.GM_YSENODLG;
	}

	// 初期化
	public override void OnStart() {
	}

	// マウス移動
	public override void OnMouseMove(object obj) {

		base.OnMouseMove( obj );

		if (cursor >= 0) {
			getSpr("Btn_YES").Info.ButtonStat = eButtonState.NORMAL;
			getSpr("Btn_NO").Info.ButtonStat = eButtonState.NORMAL;
			cursor = -1;
		}
	}

	// キー入力
	public override void OnUpdate() {

		// デフォルトは非選択状態
		if ((cursor == -1 && getSpr("Btn_YES").Info.ButtonStat == eButtonState.NORMAL && getSpr("Btn_NO").Info.ButtonStat == eButtonState.NORMAL) || cursor != -1) {

			// 左キー押下された
			if (Input.GetKey(KeyCode.LeftArrow)) {
				// The enclosing test lets the arrows act only when the mouse hovers neither
				// button, or when a key has already made a choice.
				if (getSpr("Btn_YES").Info.Visible == true) {
					getSpr("Btn_YES").Info.ButtonStat = eButtonState.HOVERED;
					getSpr("Btn_NO").Info.ButtonStat = eButtonState.NORMAL;
					cursor = 0;
				}
			}

			// 右キー押下された
			if (Input.GetKey(KeyCode.RightArrow)) {
				if (getSpr("Btn_NO").Info.Visible == true) {
					getSpr("Btn_NO").Info.ButtonStat = eButtonState.HOVERED;
					getSpr("Btn_YES").Info.ButtonStat = eButtonState.NORMAL;
					cursor = 1;
				}
			}
			
		}

		// スペースキー押下された
		if( Input.GetKey(KeyCode.Space) && cursor >= 0) {
			// Space confirms only after an arrow key has set cursor, and it returns the same 0 or
			// 1 as a click.
			gameMgr.returnValue.Value = cursor;
			RemoveMode();
		}
	}

	// スプライトクリック
	public override void OnLClick(object obj) {

		Sprite spr = (Sprite)obj;

		switch (spr.Info.getName()) {
			case "Btn_YES":
				gameMgr.returnValue.Value = 0;
				RemoveMode();
				break;
			case "Btn_NO":
				gameMgr.returnValue.Value = 1;
				RemoveMode();
				break;
		}
	}

	// テキスト設定
	public void setText(string t) {
		getSpr("DLG_TEXT").Info.Text = t;
		getSpr("DLG_TEXT").Info.FontHeight = eFONTSIZE.FS_NORMAL;
	}
}
