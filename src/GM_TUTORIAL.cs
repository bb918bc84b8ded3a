using UnityEngine;

/* チュートリアル(ユーザーガイド)表示 */
public class GM_TUTORIAL : GameMode
{
	/// <summary>
	/// Prefix of the image names; the trial version shows TTFR001 to TTFR009 and the full version
	/// TUTO001 to TUTO010.
	/// </summary>
	private string prefix = "TTFR";
	/// <summary>
	/// Zero-based page index; the image shown is NowPage + 1.
	/// </summary>
	public int NowPage;
	private int PageMax = 9;

	public GM_TUTORIAL()
	{
	}

	public override void OnStart () {
		NowPage = 0;

		if (((TOHOPOLY)gameMgr).isFullProduct ()) {
			prefix = "TUTO";
			PageMax = 10;
		}

		ChangeTutorialBG (1);
	}

	public override void OnUpdate () {
		if (Input.GetKey (KeyCode.Escape)) {
			if(getSpr("Btn_Title").Info.Visible) {
                ChangeMode(eGAMEMODE.GM_TITLEMENU);
			}	
		}
	}

	// チュートリアル背景画像の処理
	// 第一引数はページ数
	private void ChangeTutorialBG(int page) {
		// Ignores page numbers outside 1 to PageMax; full version page 4 loads "TUTO004" into the
		// texture slot TUTO001.
		if (page > 0 && page <= (PageMax)) {
			gameMgr.ReloadTexture("TUTO001", prefix + page.ToString("D3"));
			getSpr("TUTO_BG").Texture = (Texture2D)gameMgr.SM.texCtrl.texlist["TUTO001"];
		}
	}

	// ボタンの状態を確認処理
	// これから先のページへ行けるかどうかの確認
	private void CheckButtonState () {
		// The last index is PageMax - 1, 8 in the trial and 9 in the full version. There Next is
		// hidden, and on page 8 of the full version both buttons stay.
		switch(NowPage) {
		case 0:
			getSpr("Btn_Back").setEnabled(false);
			getSpr("Btn_Next").setEnabled(true);
			getSpr("Btn_Next").Info.Visible = true;
			getSpr("Btn_Back").Info.Visible = false;
			break;
		case 8:
			if (NowPage == PageMax-1) {
				getSpr("Btn_Back").setEnabled(true);
				getSpr("Btn_Next").setEnabled(false);
				
				getSpr("Btn_Back").Info.Visible = true;
				getSpr("Btn_Next").Info.Visible = false;
			} else {
				getSpr("Btn_Back").setEnabled(true);
				getSpr("Btn_Next").setEnabled(true);

				getSpr("Btn_Back").Info.Visible = true;
				getSpr("Btn_Next").Info.Visible = true;
			}

			break;
		case 9:
			if (NowPage == PageMax-1) {
				getSpr("Btn_Back").setEnabled(true);
				getSpr("Btn_Next").setEnabled(false);
			
				getSpr("Btn_Back").Info.Visible = true;
				getSpr("Btn_Next").Info.Visible = false;
			}

			break;

		default:
			getSpr("Btn_Back").setEnabled(true);
			getSpr("Btn_Next").setEnabled(true);

			getSpr("Btn_Back").Info.Visible = true;
			getSpr("Btn_Next").Info.Visible = true;
			break;
		}
	}

	public override void OnLClick (object obj)
	{
		Sprite spr = (Sprite)obj;

		Debug.Log ("OnLClick : " + spr.Info.Name);

		switch (spr.Info.getName ()) {
		case "Btn_Next":
			// Steps forward only below the last index, so Next never moves past PageMax - 1.
			if(NowPage < PageMax-1) {
				NowPage++;

				gameMgr.PlaySe("se099", false);
				ChangeTutorialBG(NowPage+1);
				CheckButtonState();
			}
			break;
		case "Btn_Back":
			if(NowPage > 0) {
				NowPage--;
				gameMgr.PlaySe("se099", false);
				ChangeTutorialBG(NowPage+1);
				CheckButtonState();
			}
			break;
		case "Btn_Title":
			ChangeMode(eGAMEMODE.GM_TITLEMENU);
			break;
		}
	}
}
