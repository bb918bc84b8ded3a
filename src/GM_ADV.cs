/*
 * Game mode that plays an adventure script through a ScriptCtrl, drawing names, dialogue and
 * standing pictures as script commands. SetScrCtrl attaches the script and, through Init,
 * registers the commands and named constants it uses. Each OnUpdate steps through actMode: PROCESS
 * runs the script, WAITTIME waits for a deadline, and WAITUSER waits for a click, auto mode, skip
 * mode or the Ctrl key. When the script finishes, on a debug-mode Escape, at an ending, or after
 * certain overlay dialogs return, the mode resets skip and auto mode and resumes its parent mode.
 * The message log is written to the TOHOPOLY history as lines are shown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TohoPolyEnum;

public class GM_ADV : GameMode
{
	static Dictionary<string, int> ah;

	TOHOPOLY tohopoly;
	ScriptCtrl scrCtrl;
	/// <summary>
	/// Current playback state; a newly created mode starts in the enum's default value until a jump
	/// or a command changes it.
	/// </summary>
	eAdvMode  actMode;
	/// <summary>
	/// Time.time deadline for the WAITTIME state; -1 means no wait is pending.
	/// </summary>
	float reactTime = -1f;
	/// <summary>
	/// While true, every WAITUSER stop is passed at once, the same as holding Ctrl.
	/// </summary>
	bool skipMode = false ;
	/// <summary>
	/// Time.time at which auto mode will next advance; any value of 0 or less means auto mode is
	/// off.
	/// </summary>
	float autoMode = -1f ;
	/// <summary>
	/// Frame counter that delays opening the system dialog: 0 is idle and 1 is requested.
	/// </summary>
	int bTrigSysCfg;
	/// <summary>
	/// Set once any message has been shown, so a separator is added to the history only when the
	/// script produced text.
	/// </summary>
	bool bHistoried;
	
	public GM_ADV()
	{
		UID = (int)eGAMEMODE.GM_ADV;
	}
	
	public override void OnStart ()
	{
		tohopoly = (TOHOPOLY)gameMgr;
		// The name and message sprites are each drawn three times, once for the text and twice for
		// its shadows, so all copies get the same font size.
		getSpr("NameLabel").Info.FontHeight =  eFONTSIZE.FS_LARGE ;
		getSpr("NameLabelS1").Info.FontHeight =  eFONTSIZE.FS_LARGE ;
		getSpr("NameLabelS2").Info.FontHeight =  eFONTSIZE.FS_LARGE ;
		getSpr("Msg").Info.FontHeight =  eFONTSIZE.FS_LARGE ;
		getSpr("MsgS1").Info.FontHeight =  eFONTSIZE.FS_LARGE ;
		getSpr("MsgS2").Info.FontHeight =  eFONTSIZE.FS_LARGE ;
		bHistoried = false ;
	}
	
	public override void OnUpdate ()
	{
		// A request set to 1 becomes 2 on the next update, and on the update after that the dialog
		// opens; this gives the screenshot requested just before time to be captured before the
		// dialog covers the screen.
		if(bTrigSysCfg > 0 ){
			if(bTrigSysCfg > 1){
				bTrigSysCfg = 0;
				OverlapMode( eGAMEMODE.GM_SYSDLG, true );
			}
			bTrigSysCfg++;
		}
		
		switch(actMode)
		{
		case eAdvMode.PROCESS : 
			((TOHOPOLY)gameMgr).gi.advLine = scrCtrl.globalLine;
			// While the script is running, gi.advLine follows its current global line; a false
			// return means the script has ended.
			if(scrCtrl.execute()){
				//WAITが入ると携帯で落ちる…
			}else{
				if(bHistoried){
					string str = "－－－－－－－－－－－－－－－－－－－－－－－－－－－－－\r\n\r\n";
					((TOHOPOLY)gameMgr).his.Add(str);
				}
				// When the script ends, advLine is set to -1 and the mode returns 0 to the mode it
				// resumes.
				gameMgr.returnValue.Value = 0;
				((TOHOPOLY)gameMgr).gi.advLine = -1;
				skipMode = false;
				autoMode = -1f;
				ResumeMode();
			}
			break;
		case eAdvMode.WAITTIME : 
			if(Time.time > reactTime){
				reactTime = -1f;
				actMode = eAdvMode.PROCESS;
			}
			break;
		}
		
		// Auto mode only advances from a click stop and then schedules the next advance; for
		// example, an AUTOSPEED of 8 means 8*0.25 = 2 seconds.
		if( autoMode > 0f && Time.time > autoMode && actMode ==  eAdvMode.WAITUSER )
		{
			actMode = eAdvMode.PROCESS;
			autoMode = Time.time + gameMgr.sysInfo.AUTOSPEED * 0.25f;
		}
		
		if( Input.GetMouseButtonUp(0) )
		{
			// A release over a button is ignored here so that pressing a UI button does not also
			// advance the text.
			if(gameMgr.nowSprite == null || gameMgr.nowSprite.Info.Type != eSpriteType.ST_BUTTON )
			{
				if(actMode == eAdvMode.WAITUSER){
					if(getSpr("MsgFrame").Info.Visible){
						// A manual click cancels both skip and auto mode and untoggles the auto
						// button.
						actMode = eAdvMode.PROCESS;
						skipMode = false;
						autoMode = -1f;
						getSpr("AutoBtn").Info.Toggled = false;
					}else{
						//非表示設定になってる場合は、表示に
						showMsgWindow(true);
					}
				}
			}
		}
		// Holding Ctrl or having skipMode set passes a click stop on every frame.
		if( Input.GetKey ( KeyCode.LeftControl ) || skipMode ) {
			if(actMode ==  eAdvMode.WAITUSER){
				actMode = eAdvMode.PROCESS;
			}
		}
		if( Input.GetKey ( KeyCode.Menu ) ){
			if (getSpr ("SysBtn").Info.Visible) {
				string uri = Application.persistentDataPath;
				// On Android the path prefix is empty, so the capture name begins at /TohoSave.
				if( Application.platform == RuntimePlatform.Android ) {
					uri = string.Empty;
				}
				Debug.Log (uri);
				Application.CaptureScreenshot(uri+"/TohoSave/temp.", 1);
				gameMgr.Wait(0.5f);
				bTrigSysCfg = 1;
			}
		}
		// AndroidのESCK
		if( Input.GetKey ( KeyCode.Escape ) &&
			getSpr("SysBtn").Info.Visible &&
			tohopoly.isDebugMode() ){
			// In debug mode Escape leaves the script at once with the same reset as a normal end,
			// but no history separator is added.
			gameMgr.returnValue.Value = 0;
			((TOHOPOLY)gameMgr).gi.advLine = -1;
			skipMode = false;
			autoMode = -1f;
			ResumeMode();
		}
	}
	
	public override void OnLClick (object obj)
	{
		Sprite s = (Sprite)obj;
		Debug.Log("OnLClick : "+s.Info.Name);
		switch ( s.Info.getName() ) {
		case "BackBtn":
			// OverlapMode makes the history mode current, so the cast to GM_HISTORY is valid only
			// after this call.
			OverlapMode(eGAMEMODE.GM_HISTORY, true);
			((GM_HISTORY)gameMgr.CurrentMode).setHistory(((TOHOPOLY)gameMgr).his);
			break;
		case "SkipBtn":
			skipMode = true;
			break;
		case "AutoBtn":
			// Turns on auto mode with the first advance one delay from now; a later click turns it
			// off again.
			autoMode = Time.time + gameMgr.sysInfo.AUTOSPEED * 0.25f;
			s.Info.Toggled = true;
			break;
		case "SysBtn":
			string uri = Application.persistentDataPath;
			if( Application.platform == RuntimePlatform.Android ) {
				uri = string.Empty;
			}
			// The second argument to CaptureScreenshot is the size multiplier; the dialog itself
			// is opened through bTrigSysCfg in OnUpdate.
			Application.CaptureScreenshot(uri+"/TohoSave/temp.", 1);
			gameMgr.Wait(1f);
			bTrigSysCfg = 1;
			break;
		case "CloseBtn":
			//メッセージ非表示
			if ( actMode ==  eAdvMode.WAITUSER ){
				showMsgWindow(false);
			}
			break;
		}
	}
	public override void OnModeReturned (object obj)
	{
		base.OnModeReturned (obj);
		// Codes 1 to 6 from the system dialog open the matching overlay; each is cast after
		// OverlapMode so that CurrentMode is the new dialog. Code 4 does nothing here.
		if ( gameMgr.returnValue.From == eGAMEMODE.GM_SYSDLG ) {
			bTrigSysCfg = 0;
			switch ( gameMgr.returnValue.Value ) {
			case 1:		//LOAD
				OverlapMode( eGAMEMODE.GM_SAVELOAD, true);
				((GM_SAVELOAD)(gameMgr.CurrentMode)).setSaveLoadMode( false );
				break;
			case 2:		//SAVE
				OverlapMode( eGAMEMODE.GM_SAVELOAD, true);
				((GM_SAVELOAD)(gameMgr.CurrentMode)).setSaveLoadMode( true );
				break;
			case 3:		//CONFIG
				OverlapMode( eGAMEMODE.GM_CONFIG, true );
				break;
			case 4:		//TITLE
				break;
			case 5:		//中断
				OverlapMode( eGAMEMODE.GM_YSENODLG, true );
				((GM_YSENODLG)gameMgr.CurrentMode).setText("ゲームを中断しますか？");
				break;
			case 6:		//履歴
				OverlapMode(eGAMEMODE.GM_HISTORY, true);
				((GM_HISTORY)gameMgr.CurrentMode).setHistory(((TOHOPOLY)gameMgr).his);
				break;
			}
		}
		// A save/load result above 99 ends this script and resumes the parent mode.
		if ( gameMgr.returnValue.From == eGAMEMODE.GM_SAVELOAD && gameMgr.returnValue.Value > 99 ) {
			skipMode = false;
			autoMode = -1f;
			ResumeMode();
		}
		// A result of 0 from the suspend prompt ends the script, resumes with 5, and clears
		// advLine afterwards.
		if ( gameMgr.returnValue.From == eGAMEMODE.GM_YSENODLG && gameMgr.returnValue.Value == 0 ) {
			skipMode = false;
			autoMode = -1f;
			ResumeMode(5);
			((TOHOPOLY)gameMgr).gi.advLine = -1;
		}
		
	}
	public void JumpLabel(string label)
	{
		// Forces PROCESS so that the jump takes effect on the next update even while waiting for
		// time or a click.
		scrCtrl.Jump(label);
		actMode = eAdvMode.PROCESS;
	}
	public void GlobalJump(int line)
	{
		scrCtrl.GlobalJump(line);
		actMode = eAdvMode.PROCESS;
	}
	/// <summary>
	/// Must be called before any update reaches PROCESS, since OnUpdate uses scrCtrl; it registers
	/// the commands and starts advLine at 0.
	/// </summary>
	public void SetScrCtrl(ScriptCtrl scr)
	{
		scrCtrl = scr;
		Init ();
		((TOHOPOLY)gameMgr).gi.advLine = 0;
	}
	
	public void Init()
	{
		//---------------------------------------------------
		// Scriptの各コマンドを登録する
		//---------------------------------------------------
		scrCtrl.addFunc("log", csfAddLine);				//デバッグ用
		// Each script command name is bound to a csf method that receives the rest of the line as
		// a single string.
		scrCtrl.addFunc("logValue", csfAddLineValue);
		scrCtrl.addFunc("dispStd", csfDispStd);
		scrCtrl.addFunc("dispName", csfDispName);
		scrCtrl.addFunc("dispSerif", csfDispSerif);
		scrCtrl.addFunc("playSe", csfDispSe);
		scrCtrl.addFunc("wait", csfWait);
		scrCtrl.addFunc("waitClick", csfWaitClick);
		scrCtrl.addFunc("ending", csfWinGame);
		scrCtrl.addFunc("setAreaInfo", csfSetAreaInfo);
		scrCtrl.addFunc("colorStd", csfColorStd);
		scrCtrl.addFunc("CancelAbility", csfCancelAbility);
						
		//マス目ＩＤ
		//現在のマスの定義は、別Scriptに記述
		scrCtrl.setValue("博麗神社","0");
		// Named constants, stored as strings, let scripts write names where numbers are expected;
		// the commands resolve them through scrCtrl.getValue, so an area name here maps to its
		// board index.
		scrCtrl.setValue("ミズナラの木","1");
		scrCtrl.setValue("守矢神社の分社","2");
		scrCtrl.setValue("東の鳥居","3");
		scrCtrl.setValue("人間の里","4");
		scrCtrl.setValue("龍神の石像","5");
		scrCtrl.setValue("寺子屋","6");
		scrCtrl.setValue("道具屋霧雨店","7");
		scrCtrl.setValue("太陽の畑","8");
		scrCtrl.setValue("夢幻館","9");
		scrCtrl.setValue("永遠亭",    "10");
		scrCtrl.setValue("迷いの竹林","11");
		scrCtrl.setValue("永遠亭の廊下","12");
		scrCtrl.setValue("兎の棲み家","13");
		scrCtrl.setValue("魔理沙の家","14");
		scrCtrl.setValue("人形の森","15");
		scrCtrl.setValue("アリス邸","16");
		scrCtrl.setValue("茸の森","17");
		scrCtrl.setValue("果てしない大木","18");
		scrCtrl.setValue("再思の道","19");
		scrCtrl.setValue("無縁塚","20");
		scrCtrl.setValue("白玉楼",    "21");
		scrCtrl.setValue("賽の河原","22");
		scrCtrl.setValue("三途の川",  "23");
		scrCtrl.setValue("白玉楼階段","24");
		scrCtrl.setValue("西行妖",    "25");
		scrCtrl.setValue("有頂天",    "26");
		scrCtrl.setValue("要石",  "27");
		scrCtrl.setValue("玄雲海","28");
		scrCtrl.setValue("妖怪の山",  "29");
		scrCtrl.setValue("九天の滝",  "30");
		scrCtrl.setValue("天狗の住処","31");
		scrCtrl.setValue("未踏の渓谷","32");
		scrCtrl.setValue("玄武の沢",  "33");
		scrCtrl.setValue("間欠泉地下センター","34");
		scrCtrl.setValue("妖怪の山の麓","35");
		scrCtrl.setValue("守矢神社本殿","36");
		scrCtrl.setValue("社務所",    "37");
		scrCtrl.setValue("風神の湖",  "38");
		scrCtrl.setValue("守矢神社",  "39");
		scrCtrl.setValue("紅魔館",    "40");
		scrCtrl.setValue("レミリアの居室","41");
		scrCtrl.setValue("大図書館",  "42");
		scrCtrl.setValue("霧の湖",    "43");
		scrCtrl.setValue("香霖堂",    "44");
		scrCtrl.setValue("裏山",  "45");
		scrCtrl.setValue("無名の丘",  "46");
		scrCtrl.setValue("妖怪獣道",  "47");
		scrCtrl.setValue("空き地",    "48");
		scrCtrl.setValue("マヨヒガ",  "49");
		scrCtrl.setValue("紫の桜",    "50");
		scrCtrl.setValue("幻草原",    "51");
		scrCtrl.setValue("中有の道",  "52");
		scrCtrl.setValue("大蝦蟇の池",    "53");
		
		// Position names give the standing-picture layer, so "left" selects the STD2 sprite.
		scrCtrl.setValue("center","1");
		scrCtrl.setValue("left","2");
		scrCtrl.setValue("right","3");
		
		// Character names resolve to the cid values used by the ending and CancelAbility commands.
		scrCtrl.setValue("霊夢"  ,"1");
		scrCtrl.setValue("早苗"  ,"2");
		scrCtrl.setValue("文"    ,"3");
		scrCtrl.setValue("咲夜"  ,"4");
		scrCtrl.setValue("レミリア","5");
		scrCtrl.setValue("妖夢"  ,"6");
		scrCtrl.setValue("魔理沙","7");
		scrCtrl.setValue("天子"  ,"8");
		scrCtrl.setValue("チルノ","9");
		scrCtrl.setValue("アリス","10");
		scrCtrl.setValue("うどんげ","11");
		scrCtrl.setValue("フラン","12");
		scrCtrl.setValue("にとり","13");
		scrCtrl.setValue("妹紅","14");
	}
	
	public void DrawTalker( string text )
	{
		Sprite n1,n2,n3;
		n1 = getSpr ("NameLabel");
		n2 = getSpr ("NameLabelS1");
		n3 = getSpr ("NameLabelS2");
		
		//スプライトは、セットされてる物だけ描画
		//影があるので影分は文字列を調整する
		if ( n1 == null )
			return;
		// Only the main label is checked for null, so the two shadow sprites must exist whenever
		// it does.
		n1.Info.Text = text;
		n2.Info.Text = text; //つなげて１文にする
		n3.Info.Text = text; //つなげて１文にする
		// An empty name hides all three copies, which removes the speaker label for narration.
		if ( text.Length == 0 ) {
			n1.Info.Visible = false;
			n2.Info.Visible = false;
			n3.Info.Visible = false;
		} else {
			n1.Info.Visible = true;
			n2.Info.Visible = true;
			n3.Info.Visible = true;
		}
	}
	
	public void DrawMessage( string text )
	{
		// Marks that text was shown, so the end of the script appends a history separator.
		bHistoried = true;
		Sprite n1,n2,n3;
		n1 = getSpr ("Msg");
		n2 = getSpr ("MsgS1");
		n3 = getSpr ("MsgS2");
		
		//スプライトは、セットされてる物だけ描画
		if ( n1 == null )
			return;
		n1.Info.Text = text;
		n2.Info.Text = text;			//つなげて１文にする
		n3.Info.Text = text;			//つなげて１文にする
		// The history entry pairs the current name label with this message and turns <BR> into
		// line breaks; it is added even when the text is empty.
		string buf = getSpr ("NameLabel").Info.Text+"\r\n"+getSpr ("Msg").Info.Text+"\r\n\r\n";
		buf = buf.Replace("<BR>", "\r\n");
		((TOHOPOLY)gameMgr).his.Add( buf );
		
		if ( text.Length == 0 )
		{
			// An empty message hides the whole message window and its buttons; any other text
			// shows them.
			showMsgWindow(false);
		}else{
			//show
			showMsgWindow(true);
		}
	}
	
	public void DrawStand( string fname, int layer, int alpha ){
		//通常スプライトが遅いので立ち絵スプライトを使って置き換える
		//デフォルトは通常レイヤ以前に設定済みなので、それを取得して入れ替える
		string nmstd = "STD"+layer;
		// Layer 2, for example, uses sprite "STD2" and texture slot "000_STD002".
		string tex = "000_STD"+layer.ToString("000");
		Sprite sp = getSpr ( nmstd );
		if ( sp == null )
			return;
		
		if ( fname.Length == 0 ) {
			sp.Info.Visible = false;
			return;
		}
		
		// The file name must start with three digits or int.Parse throws; this check comes before
		// the texture is reloaded.
		int charaNo = int.Parse (fname.Substring (0, 3));
		gameMgr.ReloadTexture (tex, fname);
		sp.Texture = (Texture2D)gameMgr.SM.texCtrl.texlist [ tex ];
		sp.Info.UW = sp.Texture.width;
		sp.Info.VH = sp.Texture.height;
		// The scale fits the loaded texture into the sprite's fixed rectangle, e.g. a 512-wide
		// sprite with a 1024-wide texture gives 0.5.
		sp.Info.scaleU = (float)sp.Info.Width / sp.Info.UW;
		sp.Info.scaleV = (float)sp.Info.Height / sp.Info.VH;
		sp.Info.Visible = true;
		// Alpha is a percentage applied equally to red, green and blue, so 50 draws the picture at
		// half brightness and does not make it transparent.
		sp.Info.Red = alpha / (float)100;
		sp.Info.Blue = alpha / (float)100;
		sp.Info.Green = alpha / (float)100;
	}
	
	public void ColorStand( int layer,  int r,  int g,  int b )
	{
		string nmstd = "STD"+layer;
		string tex = "000_STD"+layer.ToString("000");
		Sprite sp = getSpr ( nmstd );
		if ( sp == null )
			return;
		// Channels are given as 0..255 and stored as 0..1, e.g. 128 becomes about 0.502.
		sp.Info.Red = r / 255f;
		sp.Info.Green = g / 255f;
		sp.Info.Blue = b / 255f;
	}
	
	public void showMsgWindow( bool tf )
	{
		getSpr ("MsgFrame").Info.Visible = tf;
		getSpr ("BackBtn").Info.Visible = tf;
		getSpr ("SkipBtn").Info.Visible = tf;
		getSpr ("AutoBtn").Info.Visible = tf;
		getSpr ("SysBtn").Info.Visible = tf;
		getSpr ("CloseBtn").Info.Visible = tf;
		getSpr ("NameLabel").Info.Visible = tf;
		getSpr ("NameLabelS1").Info.Visible = tf;
		getSpr ("NameLabelS2").Info.Visible = tf;
		getSpr ("Msg").Info.Visible = tf;
		getSpr ("MsgS1").Info.Visible = tf;
		getSpr ("MsgS2").Info.Visible = tf;
		// The buttons are also disabled while hidden, so they cannot be clicked when they are not
		// visible.
		getSpr ("BackBtn").setEnabled(tf);
		getSpr ("SkipBtn").setEnabled(tf);
		getSpr ("AutoBtn").setEnabled(tf);
		getSpr ("SysBtn").setEnabled(tf);
		getSpr ("CloseBtn").setEnabled(tf);
	}
	
	//---------------------------------------------------
	// 各コマンド
	//---------------------------------------------------
	
	public bool csfAddLine( string argv ) //デバッグ用
	{
		Debug.Log(  argv );
		return false;
	}
	public bool csfAddLineValue( string argv ) //デバッグ用
	{
		Debug.Log(  scrCtrl.getValue( argv) );
		return false;
	}
	
	public bool csfColorStd( string argv )
	{
		// Splitting on single spaces leaves empty tokens for repeated spaces; these are skipped,
		// so the four arguments are layer, red, green and blue in that order.
		string[] se = argv.Split(' ');
		ArrayList ar = new ArrayList ();
		foreach(string s in se ){
			if(s.Length != 0)
			{
				ar.Add(s);
			}
		}
		
		//変数から数値に変換する
		int layer = int.Parse(scrCtrl.getValue((string)ar[0]));
		int r = int.Parse(scrCtrl.getValue((string)ar[1]));
		int g = int.Parse(scrCtrl.getValue((string)ar[2]));
		int b = int.Parse(scrCtrl.getValue((string)ar[3]));
		
		ColorStand( layer, r, g, b );
		
		return false;
	}
	
	public bool csfDispStd( string argv )
	{
		string[] se = argv.Split(' ');
		ArrayList ar = new ArrayList ();
		foreach(string s in se ){
			if(s.Length != 0)
			{
				ar.Add(s);
			}
		}
		
		//変数から数値に変換する
		int layer = int.Parse(scrCtrl.getValue((string)ar[0]));
		// The file name is taken literally, while layer and alpha are resolved as script values.
		string fname = (string)(ar[1]);
		int alpha = int.Parse(scrCtrl.getValue((string)ar[2]));
		
		DrawStand( fname, layer, alpha );
		
		return false;
	}
	
	public bool csfDispName( string argv )
	{
		DrawTalker( argv );
		
		return false;
	}
	
	public bool csfDispSerif( string argv )
	{
		DrawMessage( argv );
		
		return false;
	}
	
	public bool csfDispSe( string argv )
	{
		gameMgr.PlaySe( argv.Trim () , false );
		
		return false;
	}
	
	public bool csfWait( string argv )
	{
		actMode = eAdvMode.WAITTIME;
		// The argument is a number of seconds, e.g. "1.5" resumes the script 1.5 seconds from now.
		reactTime = Time.time + float.Parse(argv);
		
		return false;
	}
	
	public bool csfWaitClick( string argv )
	{
		// This is the only command that puts the mode into WAITUSER, the state that a click, auto,
		// skip or Ctrl releases.
		actMode = eAdvMode.WAITUSER;
		return true;
	}
	
	public bool csfWinGame( string argv )
	{
		string[] se = argv.Split(' ');
		ArrayList ar = new ArrayList ();
		foreach(string s in se ){
			if(s.Length != 0)
			{
				// The tokens are lowercased before lookup, which has no effect on Japanese names.
				ar.Add(s.ToLower());
			}
		}
		
		//変数から数値に変換する
		int cid = int.Parse(scrCtrl.getValue((string)ar[0]));
		PlayerInfo p = tohopoly.getPlayerInfoFromCid( cid );
		
		// A nonzero Open or StoryOpen unlocks that achievement, and the system data is saved
		// before the mode is left.
		if( p.Open != 0 ) {
			tohopoly.setAchievement( p.Open,true );
			Debug.Log("Extra Chara Open = "+p.Open);
		}
		if( p.StoryOpen != 0 ) {
			tohopoly.setStoryAchievement( p.StoryOpen,true );
			Debug.Log("Extra Chara Open = "+p.Open);
		}
		
		tohopoly.SysSaveData ();
		// An ending resumes the parent mode with return value 5.
		gameMgr.returnValue.Value = 5;
		((TOHOPOLY)gameMgr).gi.advLine = -1;
		skipMode = false;
		autoMode = -1f;
		ResumeMode();
		return true;
	}
	public bool csfCancelAbility( string argv )
	{
		string[] se = argv.Split(' ');
		ArrayList ar = new ArrayList ();
		foreach(string s in se ){
			if(s.Length != 0)
			{
				ar.Add(s.ToLower());
			}
		}
		
		//変数から数値に変換する
		int cid = int.Parse(scrCtrl.getValue((string)ar[0]));
		PlayerInfo p = tohopoly.getPlayerInfoFromCid( cid );

		// An unknown cid is ignored here.
		if( p != null ) {
			p.CancelAbility = true;
		}

		return true;
	}

	//拡張コマンド
	public bool csfSetAreaInfo( string argv )
	{
		// Arguments are an area name, a field ("dir" or "item") and a number, e.g. "博麗神社 item 3";
		// every area whose name matches is updated.
		string[] se = argv.Split(' ');
		ArrayList ar = new ArrayList ();
		foreach(string s in se ){
			if(s.Length != 0)
			{
				ar.Add(s.ToLower());
			}
		}
		foreach( AreaInfo area in ((TOHOPOLY)gameMgr).gi.areaInfo ){
			if( area.Name == (string)ar[0] ){
				string work = ((string)ar[1]);

				if( work == "dir" ){
					// The number is cast to a byte without a check, so values above 255 wrap, e.g.
					// 300 becomes 44.
					area.Dir = (byte)int.Parse((string)ar[2]);
				}
				
				if( work == "item" ){
					// Setting an item also asks the parent mode, which must be a GM_GAMEBOARD, to
					// create that item on the board.
					area.item = int.Parse((string)ar[2]);
					((GM_GAMEBOARD)gameMgr.GetMode(parentMode)).CreateDynamicItem( (string)ar[0], area.item );
				}
			}
		}
		return false;
	}
}
