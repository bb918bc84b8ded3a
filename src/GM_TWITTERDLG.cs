/*
 * Runs a dialog that links a Twitter account by PIN in two network steps. Clicks only set a
 * pending step number, and OnUpdate starts that step's coroutine through gameMgr on the next
 * frame. Clicking the account text fetches a request token; its callback stores the token and
 * opens the authorization page. Pressing OK then trades that token and the typed PIN for an access
 * token, which is copied into gameMgr.sysInfo and saved. OnStart reads those saved fields back
 * into m_AccessTokenResponse when the dialog opens.
 */
using UnityEngine;

public class GM_TWITTERDLG : GameMode
{
	private Twitter.RequestTokenResponse m_RequestTokenResponse;
	private Twitter.AccessTokenResponse m_AccessTokenResponse;

    public string CONSUMER_KEY = "YOUR_CONSUMER_KEY";
    public string CONSUMER_SECRET = "YOUR_CONSUMER_SECRET";

	/// <summary>
	/// Pending step set by OnLClick: 0 none, 1 request token, 2 access token. OnUpdate runs it once
	/// and resets it to 0, so each click starts at most one call.
	/// </summary>
	int trigCrtStat = 0;

	// コンストラクタ
	public GM_TWITTERDLG() {
		UID = (int)eGAMEMODE.GM_TWITTERDLG;
	}

	// 初期化
	public override void OnStart() {

		// 説明テキスト
		getSpr("DLG_ACOUNT").Info.Text = ((TOHOPOLY)gameMgr).langMsg[44].Japanese;
		getSpr("DLG_ACOUNT").Info.FontHeight = eFONTSIZE.FS_NORMAL;

		// 説明テキスト
		getSpr("DLG_PIN").Info.Text = ((TOHOPOLY)gameMgr).langMsg[45].Japanese;
		getSpr("DLG_PIN").Info.FontHeight = eFONTSIZE.FS_NORMAL;

		// 説明テキスト
		getSpr("EDIT_PIN").Info.Text = "";
		getSpr("EDIT_PIN").Info.FontHeight = eFONTSIZE.FS_NORMAL;

		LoadTwitterUserInfo();
	}

	// キー入力
	public override void OnUpdate() {

		// スペースキー押下された
		if (Input.GetKey(KeyCode.Space)) {
			// GetKey is true on every frame the key is held, but the dialog is removed on the
			// first of those frames, and only while OK is visible.
			if( getSpr("Btn_OK").Info.Visible == true ) {
				RemoveMode();
			}
		}

		if (trigCrtStat > 0)
		{
			switch (trigCrtStat)
			{
				case 1:
					gameMgr.CallCoroutine (Twitter.API.GetRequestToken (CONSUMER_KEY, CONSUMER_SECRET, new Twitter.RequestTokenCallback (this.OnRequestTokenCallback)));
					break;

				case 2:
					// Needs a successful request-token step first, because the token comes from
					// m_RequestTokenResponse; before it, OK does nothing.
					if (this.m_RequestTokenResponse == null)
						break;
					// The PIN is whatever text EDIT_PIN holds on this frame; the callback, not
					// this line, stores the result.
					gameMgr.CallCoroutine (Twitter.API.GetAccessToken (CONSUMER_KEY, CONSUMER_SECRET, this.m_RequestTokenResponse.Token, getSpr ("EDIT_PIN").Info.Text, new Twitter.AccessTokenCallback (this.OnAccessTokenCallback)));
					break;

			}
			// Reset even when case 2 skipped for lack of a request token, so OK must be clicked
			// again after the first step succeeds.
			trigCrtStat = 0;
		}
		
	}

	// スプライトクリック
	public override void OnLClick(object obj) {

		Sprite spr = (Sprite)obj;

		switch (spr.Info.getName()) {
			case "DLG_ACOUNT":
				trigCrtStat = 1;

				break;
			case "Btn_OK":
				trigCrtStat = 2;

				break;
		}
	}

	// テキスト設定
	public void setText(string t) {
		getSpr("DLG_TEXT").Info.Text = t;
		getSpr("DLG_TEXT").Info.FontHeight = eFONTSIZE.FS_NORMAL;
	}

	private void LoadTwitterUserInfo()
	{
		// A fresh response is filled from saved system info even when fields are empty; only the
		// log below needs all four values to be set.
		this.m_AccessTokenResponse = new Twitter.AccessTokenResponse();
		
		this.m_AccessTokenResponse.UserId = gameMgr.sysInfo.twUserId;
		this.m_AccessTokenResponse.ScreenName = gameMgr.sysInfo.twScreenName;
		this.m_AccessTokenResponse.Token = gameMgr.sysInfo.twToken;
		this.m_AccessTokenResponse.TokenSecret = gameMgr.sysInfo.twTokenSecret;
		
		if (!string.IsNullOrEmpty(this.m_AccessTokenResponse.UserId) &&
			!string.IsNullOrEmpty(this.m_AccessTokenResponse.ScreenName) &&
			!string.IsNullOrEmpty(this.m_AccessTokenResponse.Token) &&
			!string.IsNullOrEmpty(this.m_AccessTokenResponse.TokenSecret))
		{
			string log = "LoadTwitterUserInfo - succeeded";
			log += "\n    UserId : " + this.m_AccessTokenResponse.UserId;
			log += "\n    ScreenName : " + this.m_AccessTokenResponse.ScreenName;
			Debug.Log(log);
		}
	}

	private void OnRequestTokenCallback(bool success, Twitter.RequestTokenResponse response)
	{
		if (success)
		{
			string log = "OnRequestTokenCallback - succeeded";
			Debug.Log(log);
			
			this.m_RequestTokenResponse = response;
			// The token is stored before the page opens because the later OK step reads it from
			// m_RequestTokenResponse.
			Twitter.API.OpenAuthorizationPage(response.Token);
		}
		else
		{
			Debug.Log("OnRequestTokenCallback - failed.");
		}
	}
	
	private void OnAccessTokenCallback(bool success, Twitter.AccessTokenResponse response)
	{
		if (success)
		{
			string log = "OnAccessTokenCallback - succeeded";
			log += "\n    UserId : " + response.UserId;
			log += "\n    ScreenName : " + response.ScreenName;
			Debug.Log(log);
			
			// AccessToken取得成功
			this.m_AccessTokenResponse = response;
			
			// Saved with SysSaveData after these writes, so LoadTwitterUserInfo finds the four
			// values the next time the dialog opens.
			gameMgr.sysInfo.twUserId = response.UserId;
			gameMgr.sysInfo.twScreenName = response.ScreenName;
			gameMgr.sysInfo.twToken = response.Token;
			gameMgr.sysInfo.twTokenSecret = response.TokenSecret;
			
			((TOHOPOLY)gameMgr).SysSaveData();
		}
		else
		{
			Debug.Log("OnAccessTokenCallback - failed.");
		}
	}
	
	private void OnPostTweet(bool success)
	{
		Debug.Log("OnPostTweet - " + (success ? "succedded." : "failed."));
	}
}
