/*
 * Screen modes for a board game built on a shared GameMode base. Each class reacts to per-frame
 * updates and sprite clicks, and most hand a result back by setting gameMgr.returnValue.Value
 * before calling RemoveMode. GM_ASKWHICH blinks up to four direction buttons, scrolls the board
 * map with Ctrl+arrow keys and returns a direction code. GM_CHARASELECT fills the shared GameInfo
 * entry list with up to four cloned PlayerInfo records, in free or story play. GM_CONFIG binds
 * four sliders to system settings and saves them on exit, GM_COMMPNL is a text panel that can be
 * closed, and sprCellInfo groups three sprites for a board cell.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Xml.Serialization;

//------------------------------------------------------------//
// 選択待機ゲームモード
//------------------------------------------------------------//
public class GM_ASKWHICH : GameMode
{
	//------------------------------------------------------------//
	private const int BLINKTIME = 250;
	//------------------------------------------------------------//
	Sprite orgs;
	/// <summary>
	/// Set through setMap. OnUpdate reads its position and size only while Ctrl is held, so it has
	/// to be assigned before the player can press Ctrl in this mode.
	/// </summary>
	Sprite spmap;

	public GM_ASKWHICH()
	{
		UID = (int)eGAMEMODE.GM_ASKWHICH;	// ユニークID
	}


	//------------------------------------------------------------//
	//------------------------------------------------------------//
	public override void OnStart()
	{
	}


	//------------------------------------------------------------//
	public override void OnUpdate()
	{
		base.OnUpdate();

		// Blink timing: milliseconds are split into 250 ms steps and mm cycles 0..3. Buttons show
		// for three steps (750 ms) and hide for one. For example, at 1.6 s, jikan is 1600, cc is 6
		// and mm is 2, so the buttons are visible.
		int jikan = (int)(Time.time*1000F);
		int cc = jikan / BLINKTIME;
		int mm = cc%4;
		if(mm!=0){
			// 点滅
			foreach( Sprite s in OwnerList ){
				// Only enabled buttons are reshown, so a button turned off by setDir stays hidden.
				// The hide branch below does not check Enabled. Buttons that are not in the NORMAL
				// state are left as they are in both branches.
				if(s.Info.Enabled && s.Info.ButtonStat==eButtonState.NORMAL){
					s.Info.Visible = true;
				}
			}
		} else {
			foreach( Sprite s in OwnerList ){
				if(s.Info.ButtonStat==eButtonState.NORMAL){
					s.Info.Visible = false;
				}
			}
		}

		if( Input.GetMouseButtonDown(0) ){
			// A press with no sprite under the cursor resets the cursor and passes a null cell
			// click on to the board mode.
			if(gameMgr.nowSprite==null){
				gameMgr.ResetCursor();
				((GM_GAMEBOARD)gameMgr.GetMode(eGAMEMODE.GM_GAMEBOARD)).CellOnLButton(null);
			}
		}
		if( Input.GetMouseButtonUp(0) ){
			// Releasing the button ends any drag that the sprite manager is tracking.
			gameMgr.SM.resetDrag();
		}

		if( Input.GetKey(KeyCode.RightControl) || Input.GetKey(KeyCode.LeftControl) ){
			Vector3 mv = Vector3.zero;
			// Each arrow key shifts the map by 32 units, with the horizontal shift opposite to the
			// arrow. When opposite keys are held together, Down overrides Up and Left overrides
			// Right, because they are assigned later.
			if(Input.GetKey(KeyCode.UpArrow)){ mv.y = 32; }
			if(Input.GetKey(KeyCode.RightArrow)){ mv.x = -32; }
			if(Input.GetKey(KeyCode.DownArrow)){ mv.y = -32; }
			if(Input.GetKey(KeyCode.LeftArrow)){ mv.x = 32; }
			int x2 = spmap.Info.X + (int)mv.x;
			int y2 = spmap.Info.Y + (int)mv.y;
			// X is clamped to the range [idWidth - Width, 0] so no gap opens at either edge. For
			// example, with a map Width of 1280 and an idWidth of 800, x2 stays between -480 and
			// 0. Y is clamped the same way using the heights.
			if(0<x2){ x2 = 0; }
			if(x2 < -(spmap.Info.Width-gameMgr.idWidth)){ x2 = gameMgr.idWidth-spmap.Info.Width; }
			if(0<y2){ y2 = 0; }
			if(y2 < -(spmap.Info.Height-gameMgr.idHeight)){ y2 = gameMgr.idHeight-spmap.Info.Height; }
			spmap.Info.X = x2;
			spmap.Info.Y = y2;
			// Children of the map are repositioned so that they follow the new map position.
			spmap.updateChildPosition(0,0);

			// The mode origin is recomputed from the origin sprite's rx+X and ry+Y after the
			// scroll, as in OnMouseMove.
			setModeOrigin(orgs.Info.rx + orgs.Info.X, orgs.Info.ry + orgs.Info.Y);
		} else {
			// Without Ctrl, a held arrow picks a direction only while its button is visible. A
			// NORMAL-state button is hidden during one blink step in four, so a key held in that
			// step waits for the next visible step. The codes are Up 8, Right 4, Down 2 and Left
			// 1.
			if(Input.GetKey(KeyCode.UpArrow) && getSpr("BtnUp").Info.Visible){
				gameMgr.returnValue.Value = 8;
				RemoveMode();
			}
			if(Input.GetKey(KeyCode.RightArrow) && getSpr("BtnRight").Info.Visible){
				gameMgr.returnValue.Value = 4;
				RemoveMode();
			}
			if(Input.GetKey(KeyCode.DownArrow) && getSpr("BtnDown").Info.Visible){
				gameMgr.returnValue.Value = 2;
				RemoveMode();
			}
			if(Input.GetKey(KeyCode.LeftArrow) && getSpr("BtnLeft").Info.Visible){
				gameMgr.returnValue.Value = 1;
				RemoveMode();
			}
		}
	}

	//------------------------------------------------------------//
	public override void OnMouseMove(System.Object obj)
	{
		// Hover handling goes to the board mode first, then the origin is refreshed from the
		// origin sprite.
		base.OnMouseMove(obj);

		((GM_GAMEBOARD)gameMgr.GetMode(eGAMEMODE.GM_GAMEBOARD)).MapOnMouseMove(obj);
		setModeOrigin(orgs.Info.rx + orgs.Info.X, orgs.Info.ry + orgs.Info.Y);
	}
	public void setOrigin( Sprite s )
	{
		orgs = s;
	}
	public void setMap( Sprite s )
	{
		spmap = s;
	}
	/// <summary>
	/// Both enables and shows each direction button. A disallowed button is disabled, so the blink
	/// loop in OnUpdate never makes it visible again.
	/// </summary>
	public void setDir(bool ue, bool migi, bool shita, bool hidari )
	{
		getSpr("BtnUp").setEnabled(ue);
		getSpr("BtnRight").setEnabled(migi);
		getSpr("BtnDown").setEnabled(shita);
		getSpr("BtnLeft").setEnabled(hidari);
		getSpr("BtnUp").Info.Visible = ue;
		getSpr("BtnRight").Info.Visible = migi;
		getSpr("BtnDown").Info.Visible = shita;
		getSpr("BtnLeft").Info.Visible = hidari;
	}


	//------------------------------------------------------------//
	public override void OnLClick(System.Object obj)
	{
		// The mode is removed on any click. Only the four direction button names write a code (Up
		// 8, Left 1, Right 4, Down 2), so a click on any other sprite leaves returnValue as it
		// was.
		Sprite sp = (Sprite)obj;
		Debug.Log(sp.Info.Name);
		switch( sp.Info.getName() )
		{
			case "BtnUp":		gameMgr.returnValue.Value	= 8; break;
			case "BtnLeft":		gameMgr.returnValue.Value	= 1; break;
			case "BtnRight":	gameMgr.returnValue.Value	= 4; break;
			case "BtnDown":		gameMgr.returnValue.Value	= 2; break;
		}
		RemoveMode();
	}
}


//------------------------------------------------------------//
// エリア表示用ゲームモード
//------------------------------------------------------------//
public class GM_BROWSEAREA : GameMode
{
	public GM_BROWSEAREA()
	{
	}
	//------------------------------------------------------------//
	//------------------------------------------------------------//
	public override void OnStart()
	{
	}
	//------------------------------------------------------------//
	public override void OnUpdate()
	{
	}
}


//------------------------------------------------------------//
// キャラ選択ゲームモード
//------------------------------------------------------------//
public class GM_CHARASELECT : GameMode
{
	/// <summary>
	/// Page indexes for the centre, left and right portraits. They index EnableSimple in free play
	/// and EnableStory in story mode, so their meaning changes with gi.gameMode.
	/// </summary>
	int nowPage,nowLPage,nowRPage;
	TOHOPOLY tohopoly;
	public GM_CHARASELECT()
	{
		UID = (int)eGAMEMODE.GM_CHARASELECT;	// ユニークID
	}
	GameInfo GI{
		get{
			return ((TOHOPOLY)gameMgr).gi;
		}
	}
	/// <summary>
	/// True only when gi.gameMode is 1. setStoryMode sets that value and OnStart resets it to 0.
	/// </summary>
	private bool isStoryMode{
		get{
			bool ret = false;
			if( ((TOHOPOLY)gameMgr).gi.gameMode == 1 ) ret = true;
			return ret;
		}
	}

	//------------------------------------------------------------//
	//------------------------------------------------------------//
	public override void OnStart()
	{
		// OnStart forces free play and empties the entry list. It then moves nowPage from 0 to a
		// usable page before the neighbours are taken, because getLeftChara and getRightChara step
		// from nowPage.
		tohopoly = (TOHOPOLY)gameMgr;
		nowPage = 0;
		((TOHOPOLY)gameMgr).gi.gameMode = 0;
		GI.entryInfo.Clear();

		nowPage = getMainChara();
		nowLPage = getLeftChara();
		nowRPage = getRightChara();

		updateBG();
		// Start stays disabled until selection is complete. The branch below instead hides Reset
		// and SEL and enables Start immediately.
		getSpr("Btn_Start").setEnabled(false);

		// 体験版の仕様変更
		if( !((TOHOPOLY)gameMgr).isFullProduct() ){
			getSpr("Btn_Reset").Info.Visible = false;
			getSpr("Btn_SEL").Info.Visible = false;
			getSpr("Btn_Start").setEnabled(true);
		}
	}
	//------------------------------------------------------------//
	public override void OnUpdate()
	{
		// Escape acts like Btn_Back while that button is shown: it clears the entries and returns
		// 1.
		if( Input.GetKey(KeyCode.Escape) && getSpr("Btn_Back").Info.Visible ){
			gameMgr.PlaySe("se099");
			GI.entryInfo.Clear();
			gameMgr.returnValue.Value = 1;
			RemoveMode();
		}
	}

	//------------------------------------------------------------//
	public void setStoryMode()
	{
		// Story mode locks Start, Random and Reset, and leaves only SEL available until a story
		// roster has been picked.
		Debug.Log("Story Mode");
		getSpr("Btn_Start").setEnabled(false);
		getSpr("Btn_Random").setEnabled(false);
		getSpr("Btn_Reset").setEnabled(false);
		getSpr("Btn_SEL").setEnabled(true);
		tohopoly.gi.gameMode = 1;

		// OnStart left nowPage on the free list; story pages index EnableStory, so start from 0.
		nowPage = 0;
		nowPage = getMainChara();
		nowLPage = getLeftChara();
		nowRPage = getRightChara();

		updateBG();

	}
	public void setMultiMode()
	{
	}


	/// <summary>
	/// Turns the page index into a character ID through the active list, then checks the story
	/// achievement for that ID.
	/// </summary>
	private bool isAchieved(int n)
	{
		int no = getIndex2CharaID(n);
		return tohopoly.getStoryAchievement(no);
	}
	//------------------------------------------------------------//
	public override void OnLClick(System.Object obj)
	{
		Sprite sp = (Sprite)obj;
		Debug.Log(sp.Info.Name);
		// With debug mode on, holding Tab while clicking re-enables SEL.
		if( tohopoly.isDebugMode() && Input.GetKey(KeyCode.Tab) )
		{
			getSpr("Btn_SEL").setEnabled(true);
		}
		switch( sp.Info.getName() )
		{
			case "Btn_L":
			{
				gameMgr.PlaySe("se099");
				// Btn_L moves the centre to the next page (getLeftChara uses _getNextChara or
				// _getNextEntried), then recomputes both neighbours from the new centre.
				nowPage = getLeftChara();
				nowLPage = getLeftChara();
				nowRPage = getRightChara();
				
				
				// In free play, SEL is disabled for a character that is already entered. In story
				// mode, a story without the achievement is drawn at half brightness and SEL is
				// disabled.
				if(!isStoryMode){
					if( isAlreadyEntried(nowPage) ){
						getSpr("Btn_SEL").setEnabled(false);
					} else {
						getSpr("Btn_SEL").setEnabled(true);
					}
				} else {
					if( isAchieved(nowPage) ){
						getSpr("SEL_MAIN").Info.setColor(new Color(1f,1f,1f));
						getSpr("Btn_SEL").setEnabled(true);
					} else {
						getSpr("SEL_MAIN").Info.setColor(new Color(0.5f,0.5f,0.5f));
						getSpr("Btn_SEL").setEnabled(false);
					}
					
				}
				updateBG();
			}break;
			case "Btn_R":
			{
				gameMgr.PlaySe("se099");
				// Btn_R mirrors Btn_L, stepping to the previous page.
				nowPage = getRightChara();
				nowLPage = getLeftChara();
				nowRPage = getRightChara();
				if(!isStoryMode){
					if( isAlreadyEntried(nowPage) ){
						getSpr("Btn_SEL").setEnabled(false);
					} else {
						getSpr("Btn_SEL").setEnabled(true);
					}
				} else {
					if( isAchieved(nowPage) ){
						getSpr("SEL_MAIN").Info.setColor(new Color(1f,1f,1f));
						getSpr("Btn_SEL").setEnabled(true);
					} else {
						getSpr("SEL_MAIN").Info.setColor(new Color(0.5f,0.5f,0.5f));
						getSpr("Btn_SEL").setEnabled(false);
					}
				}
				updateBG();
			}break;
			case "Btn_SEL":
			{
				gameMgr.PlaySe("se099");
				// In story mode SEL builds the whole roster from the centred story and then allows
				// Start.
				if(isStoryMode){
					chooseStoryCharaAtRandom(nowPage);
					getSpr("Btn_Start").setEnabled(true);
				} else {
					// Free play adds one entry per click, up to four. The first entry becomes the
					// user's player (User 0) and later entries get User 1.
					if(GI.entryInfo.Count<4){
						PlayerInfo p = new PlayerInfo();
						// EnableSimple holds 1-based character IDs while playerInfo is 0-based,
						// hence the no-1.
						int no = (int)tohopoly.EnableSimple[nowPage];
						// The template is deep-cloned before the flags, owner and a random
						// starting degree of 0..359 are set on it. The int Range excludes 360.
						p = ((TOHOPOLY)gameMgr).playerInfo[no-1].DeepClone();
						p.alive = true;
						p.GoingToBealive = true;
						if(GI.entryInfo.Count==0){
							p.User = 0;
						} else {
							p.User = 1;
						}
						p.degree = (short)UnityEngine.Random.Range(0, 360);
						Debug.Log("entryInfo.Add " + p.CharaName);
						GI.entryInfo.Add( p );
						// After an entry is added, getMainChara moves the centre away from that
						// character because it is now entered.
						nowPage = getMainChara();
						nowLPage = getLeftChara();
						nowRPage = getRightChara();
						updateBG();
					}
				}
				updateWaku();
				// At four entries, free play also disables SEL. Start becomes available in either
				// mode.
				if(GI.entryInfo.Count==4){
					if( !isStoryMode ){
						getSpr("Btn_SEL").setEnabled(false);	
					}
					getSpr("Btn_Start").setEnabled(true);
				}
			}break;
			case "Btn_Random":
			{
				gameMgr.PlaySe("se099");
				// The trial build clears the list first, so Random always builds a full new roster
				// there.
				if( !((TOHOPOLY)gameMgr).isFullProduct()){	// 体験版リセット
					GI.entryInfo.Clear();
				}

				// Remaining slots up to four are filled with random unlocked characters that have
				// not been entered. Each pick is added before the next call, so there are no
				// duplicates. A result of -1 means none are left and that slot is skipped.
				for( int i=GI.entryInfo.Count;i<4;i++ ){
					int n = chooseCharaAtRandom();
					if(n>=0){
						PlayerInfo p = new PlayerInfo();
						p = ((TOHOPOLY)gameMgr).playerInfo[n].DeepClone();
						p.alive = true;
						p.GoingToBealive = true;
						p.User = 1;
						p.degree = (short)UnityEngine.Random.Range(0, 360);
						Debug.Log("entryInfo.Add " + p.CharaName);
						GI.entryInfo.Add( p );
					}
				}
				// entryInfo holds fewer than four players when too few characters are unlocked.
				for(int i=0;i<GI.entryInfo.Count;i++){
					((PlayerInfo)GI.entryInfo[i]).User = 1;
				}
				((PlayerInfo)GI.entryInfo[UnityEngine.Random.Range(0, GI.entryInfo.Count)]).User = 0;
				
				// 体験版
				if( !((TOHOPOLY)gameMgr).isFullProduct()){
					// The trial build then overrides the owners: the entry with ID 1, if present,
					// becomes the user's player.
					for(int i=0;i<GI.entryInfo.Count;i++){
						((PlayerInfo)GI.entryInfo[i]).User = 1;
						if(((PlayerInfo)GI.entryInfo[i]).ID==1){
							((PlayerInfo)GI.entryInfo[i]).User = 0;
						}
					}
				}

				if( !isStoryMode )
				{
					getSpr("Btn_SEL").setEnabled(false);	
				}
				getSpr("Btn_Start").setEnabled(true);
				updateWaku();
			}break;
			case "Btn_Start":
				gameMgr.PlaySe("se099");
				// Start returns 0. Back and Escape return 1 after clearing the entries.
				gameMgr.returnValue.Value = 0;
				RemoveMode();
			break;
			case "Btn_Back":
			{
				gameMgr.PlaySe("se099");
				GI.entryInfo.Clear();
				gameMgr.returnValue.Value = 1;
				RemoveMode();
			}break;
			case "Btn_Reset":
			{
				gameMgr.PlaySe("se099");
				GI.entryInfo.Clear();
				// Reset empties the roster, reopens SEL, locks Start, hides the player label and
				// redraws both the slots and the portraits.
				getSpr("Btn_SEL").setEnabled(true);
				getSpr("Btn_Start").setEnabled(false);
				getSpr("PlayerLabel").Info.Visible=false;
				updateWaku();
				updateBG();
			}break;
			case "Entry1":
			case "Entry2":
			case "Entry3":
			case "Entry4":
			{
				if(!isStoryMode){
					gameMgr.PlaySe("se099");
					for(int i=0;i<GI.entryInfo.Count;i++){
						((PlayerInfo)GI.entryInfo[i]).User = 1;
					}
					// The slot index comes from the clicked sprite's Z offset from Entry1, so the
					// Entry sprites need consecutive Z values in slot order. For example, Entry1
					// at Z 10 and Entry3 at Z 12 give index 2. The clicked entry then becomes the
					// user's player.
					int no = sp.Info.Z - getSpr("Entry1").Info.Z;
					((PlayerInfo)GI.entryInfo[no]).User = 0;
					updateWaku();
				}
			}break;
		}
	}

	/// <summary>
	/// Reads story.txt from the story character's packed file. The text is split into lines of
	/// 1-based character IDs, up to four are turned into entries, and the roster is redrawn.
	/// </summary>
	private void chooseStoryCharaAtRandom(int no)
	{
		int n = -1;
		// A page outside EnableStory leaves the entry list untouched.
		if( no < tohopoly.EnableStory.Count  ){
			n = (int)tohopoly.EnableStory[no];
			
			byte[] bin = GZipStorage.UnPack(tohopoly.getEncodedFileName(n),"story.txt");
			string text = System.Text.Encoding.UTF8.GetString(bin);
			string[] choose = text.Split('\n');
			
			// Each of the first min(length, 4) lines is swapped with a random position in that
			// same range. Lines past the fourth never take part, and their order is what gets
			// shuffled.
			for( int i=0;i<(choose.Length<4?choose.Length:4);i++ ){
				int r = UnityEngine.Random.Range(0,(choose.Length<4?choose.Length:4));
				string bak = choose[i];
				choose[i] = choose[r];
				choose[r] = bak;
			}

			GI.entryInfo.Clear();

			for(int i=0;i<(choose.Length<4?choose.Length:4);i++){
				PlayerInfo p = new PlayerInfo();

				// Each taken line is trimmed and parsed, then 1 is subtracted for the 0-based
				// playerInfo index. An empty or non-numeric line among them makes int.Parse throw.
				int r = int.Parse(choose[i].Trim())-1;
				
				Debug.Log("ストーリー Entry = " + r);

				p = tohopoly.playerInfo[r].DeepClone();
				p.alive = true;
				p.GoingToBealive = true;
				p.degree = (short)UnityEngine.Random.Range(0, 360);
				Debug.Log("entryInfo.Add " + p.CharaName);
				GI.entryInfo.Add(p);

				// The entry whose ID equals the story character n becomes the user's player and
				// all others get User 1. If no line names n, no entry has User 0.
				if( p.ID == n ) p.User = 0;
				else p.User = 1;
			}
			updateBG();
			updateWaku();
		}
	}
	/// <summary>
	/// Collects the page indexes of unlocked characters that are not entered, shuffles them and
	/// takes the first. It returns that character's 0-based playerInfo index; for example,
	/// EnableSimple[n] = 5 gives 4.
	/// </summary>
	private int chooseCharaAtRandom()
	{
		int n = -1;
		ArrayList rndList = new ArrayList();
		for(int i=0;i<tohopoly.EnableSimple.Count;i++){
			int no = (int)tohopoly.EnableSimple[i];
			if( tohopoly.getAchievement(no) && !isAlreadyEntried(i) ){	// アンロック済みで、まだエントリーしていないなら
				rndList.Add(i);
			}
		}
		// Each position is swapped with a random position anywhere in the list.
		for(int i=0;i<rndList.Count;i++){
			int r = UnityEngine.Random.Range(0,rndList.Count);
			int bak = (int)rndList[i];
			rndList[i] = rndList[r];
			rndList[r] = bak;
		}
		if(rndList.Count>0){
			n = (int)rndList[0];
		}
		// n stays -1 when no unlocked, unentered character is left; -1 is then returned, and the
		// caller's n>=0 check skips the slot.
		if(n<0){ return -1; }
		return (int)tohopoly.EnableSimple[n]-1;
	}
	/// <summary>
	/// Compares each entry's ID with the character ID at page idx of the active list, so the result
	/// depends on isStoryMode.
	/// </summary>
	private bool isAlreadyEntried(int idx)
	{
		for(int i=0;i<GI.entryInfo.Count;i++){
			if(((PlayerInfo)GI.entryInfo[i]).ID == getIndex2CharaID(idx)){
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Wraps around EnableStory. With three stories, the next of 2 is 0, and _getPrevEntried gives
	/// 2 for 0.
	/// </summary>
	public int _getNextEntried(int n)
	{
		n++;
		if(tohopoly.EnableStory.Count<=n){n=0;}
		Debug.Log("getNextEntried " + n );
		return n;
	}
	public int _getPrevEntried(int n)
	{
		n--;
		if(0>n){n=tohopoly.EnableStory.Count-1;}
		Debug.Log("getPrevEntried " + n );
		return n;
	}

	/// <summary>
	/// Scans forward with wrap-around for the next page whose character is unlocked. The last step
	/// (i equal to Count) lands back on n itself, and if nothing is unlocked n is returned
	/// unchanged. Entered characters are not skipped here.
	/// </summary>
	public int _getNextChara(int n)
	{
		for( int i=1; i<=tohopoly.EnableSimple.Count;i++ ){
			int idx = n + i;
			if(idx>=tohopoly.EnableSimple.Count){ idx -= tohopoly.EnableSimple.Count; }
			if( tohopoly.getAchievement( (int)tohopoly.EnableSimple[idx])){
				n = idx;
				Debug.Log("getNextChara " + n );
				break;
			}
		}
		return n;
	}
	public int _getPrevChara(int n)
	{
		// Scans backward only Count-1 steps, so the loop never lands on n. If no other page is
		// unlocked, n is still returned.
		for( int i=1; i<tohopoly.EnableSimple.Count;i++ ){
			int idx = n - i;
			if(0>idx){ idx += tohopoly.EnableSimple.Count; }
			if( tohopoly.getAchievement( (int)tohopoly.EnableSimple[idx])){
				n = idx;
				Debug.Log("getPrevChara " + nowPage );
				break;
			}
		}
		return n;
	}
	/// <summary>
	/// Maps a page index to a character ID through EnableSimple or EnableStory according to the
	/// mode. An index outside the active list throws from the ArrayList indexer.
	/// </summary>
	public int getIndex2CharaID(int idx)
	{
		int no = 0;
		if(!isStoryMode){
			no = (int)tohopoly.EnableSimple[idx];
		}else{
			no = (int)tohopoly.EnableStory[idx];
		}
		return no;
	}
	/// <summary>
	/// Loads the three portraits into fixed texture keys: CharaSel01 for the centre, CharaSel01B
	/// for the left and CharaSel02B for the right. File names are CharaSel plus the two-digit ID,
	/// with B for side portraits and m for a character already entered in free play. For example,
	/// an entered ID 7 on the left gives CharaSel07Bm.png.
	/// </summary>
	public void updateBG()
	{
		int no = getIndex2CharaID(nowPage);
		
		string fnameImg = "CharaSel" + no.ToString("D2");
		Debug.Log(fnameImg);
		if( !isStoryMode && isAlreadyEntried(nowPage)){ fnameImg += "m"; }
		tohopoly.ReloadTexture( no , "CharaSel01", fnameImg + ".png" );
		Sprite sp = getSpr("SEL_MAIN");
		sp.Texture = (Texture2D)gameMgr.SM.texCtrl.texlist["CharaSel01"];
		sp.Info.UW = sp.Texture.width;
		sp.Info.VH = sp.Texture.height;
		// UV scale equals sprite size divided by texture size, so the whole texture fills the
		// sprite. For example, a 256-wide sprite with a 512-wide texture gives scaleU 0.5.
		sp.Info.scaleU = (float)sp.Info.Width/sp.Info.UW;
		sp.Info.scaleV = (float)sp.Info.Height/sp.Info.VH;
		Debug.Log("uw " + sp.Info.UW + " vh " + sp.Info.VH + " scU " + sp.Info.scaleU + " scV " + sp.Info.scaleV);

		no = getIndex2CharaID(nowLPage);
		fnameImg = "CharaSel" + no.ToString("D2") + "B";
		Debug.Log(fnameImg);
		if( !isStoryMode && isAlreadyEntried(nowLPage)){ fnameImg += "m"; }
		tohopoly.ReloadTexture( no , "CharaSel01B", fnameImg + ".png" );
		sp = getSpr("SEL_L");
		sp.Texture = (Texture2D)gameMgr.SM.texCtrl.texlist["CharaSel01B"];
		sp.Info.UW = sp.Texture.width;
		sp.Info.VH = sp.Texture.height;
		sp.Info.scaleU = (float)sp.Info.Width/sp.Info.UW;
		sp.Info.scaleV = (float)sp.Info.Height/sp.Info.VH;

		no = getIndex2CharaID(nowRPage);
		fnameImg = "CharaSel" + no.ToString("D2") + "B";
		Debug.Log(fnameImg);
		if( !isStoryMode && isAlreadyEntried(nowRPage)){ fnameImg += "m"; }
		tohopoly.ReloadTexture( no , "CharaSel02B", fnameImg + ".png" );
		sp = getSpr("SEL_R");
		sp.Texture = (Texture2D)gameMgr.SM.texCtrl.texlist["CharaSel02B"];
		sp.Info.UW = sp.Texture.width;
		sp.Info.VH = sp.Texture.height;
		sp.Info.scaleU = (float)sp.Info.Width/sp.Info.UW;
		sp.Info.scaleV = (float)sp.Info.Height/sp.Info.VH;
	}
	/// <summary>
	/// Hides and disables all four slots, then shows one slot per entry. Each shown slot uses a
	/// chip texture loaded under the slot key CharaTip001..004 from CharaTip plus the three-digit
	/// ID. PlayerLabel moves to the X of the User 0 entry but is not hidden here, so without such
	/// an entry it keeps its last state.
	/// </summary>
	public void updateWaku()
	{
		Debug.Log("updateWaku " + GI.entryInfo.Count );
		for(int i=0;i<GI.entryInfo.Count;i++){
			Debug.Log( ((PlayerInfo)GI.entryInfo[i]).ID );
		}
		for(int i=0;i<4;i++){
			Sprite sp = getSpr("Entry"+(i+1));
			sp.Info.Visible = false;
			sp.setEnabled(false);
		}
		for(int i=0;i<GI.entryInfo.Count;i++){
			
			Sprite sp = getSpr("Entry"+(i+1));

			int n = ((PlayerInfo)GI.entryInfo[i]).ID;
			tohopoly._ReloadTexture( n , "CharaTip"+(i+1).ToString("D3"), "CharaTip" + n.ToString("D3") + ".png" );
			sp.Texture = (Texture2D)gameMgr.SM.texCtrl.texlist["CharaTip"+(i+1).ToString("D3")];

			sp.Info.Visible = true;
			sp.setEnabled(true);
			if( ((PlayerInfo)GI.entryInfo[i]).User==0 ){
				Sprite sp2 = getSpr("PlayerLabel");
				sp2.Info.X = sp.Info.X;
				sp2.Info.Visible = true;
				sp2.setEnabled(true);
			}
		}
	}
	//------------------------------------------------------------//
	private bool checkCharaUnlocked(int n)
	{
		bool ret = false;
		// n is a page index, turned into a character ID before the achievement check.
		if( tohopoly.getAchievement( getIndex2CharaID(n) ) ) ret = true;
		return ret;
	}
	/// <summary>
	/// True when n equals any value stored in EnableStory.
	/// </summary>
	private bool checkCharaHasStory(int n)
	{
		bool ret = false;
		foreach( int s in tohopoly.EnableStory ){
			if( s == n ){
				ret = true;
				break;
			}
		}
		return ret;
	}

	/// <summary>
	/// In free play nowPage is kept if its character is unlocked and not entered; otherwise it
	/// moves to the next unlocked page, which may still be entered. In story mode it advances one
	/// page when checkCharaHasStory fails.
	/// </summary>
	private int getMainChara()
	{
		int cpage = nowPage;
		if(!isStoryMode){
			Debug.Log("SIMPLE PLAY");
			if( !checkCharaUnlocked(nowPage) || isAlreadyEntried(nowPage)){
				cpage = _getNextChara(cpage);
			}
		}else{
			Debug.Log("STORY PLAY");
			if( !checkCharaHasStory(nowPage) ){
				cpage = _getNextEntried(nowPage);
			}
		}
		return cpage;
	}
	/// <summary>
	/// The left portrait shows the next page and the right portrait the previous one. Btn_L and
	/// Btn_R step the same way.
	/// </summary>
	private int getLeftChara()
	{
		int cpage = nowPage;
		if(!isStoryMode){
			cpage = _getNextChara(cpage);
		}else{
			cpage = _getNextEntried(cpage);
		}
		return cpage;
	}
	private int getRightChara()
	{
		int cpage = nowPage;
		if(!isStoryMode){
			cpage = _getPrevChara(cpage);
		}else{
			cpage = _getPrevEntried(cpage);
		}
		return cpage;
	}

}

//------------------------------------------------------------//
// コンフィグゲームモード
//------------------------------------------------------------//
public class GM_CONFIG : GameMode
{
	/// <summary>
	/// Each slider is tied to one sysInfo setting through its OnChange callback.
	/// </summary>
	private CtrlSlider sliderBGM = new CtrlSlider();
	private CtrlSlider sliderSE = new CtrlSlider();
	private CtrlSlider sliderSPEED = new CtrlSlider();
	private CtrlSlider sliderAUTO = new CtrlSlider();

	private bool bChrno=false;
	/// <summary>
	/// Holds the Time.time of a press on the Chirno sprite, or -1 when no press is being timed.
	/// </summary>
	private float startChrno=-1;

	public GM_CONFIG()
	{
		UID = (int)eGAMEMODE.GM_CONFIG;	// ユニークID
	}

	//------------------------------------------------------------//
	//------------------------------------------------------------//
	public override void OnStart()
	{
		// Every slider is set up in the same order: register it, bind its background and knob
		// sprites, seed its value from sysInfo, call Init, and only then attach OnChange.
		RegistCtrl(sliderBGM);
		Debug.Log("OnStart:"+getSpr("SliderBG_BGM").Info.Name);
		sliderBGM.RegistSpr( getSpr("SliderBG_BGM").Info.Name, eCtrl.BG );
		sliderBGM.RegistSpr( getSpr("Slider_BGM").Info.Name, eCtrl.Slider );
		sliderBGM.value = gameMgr.sysInfo.BGM_Volume;
		sliderBGM.Init();
		sliderBGM.OnChange = BGMonChange;

		RegistCtrl(sliderSE);
		sliderSE.RegistSpr( getSpr("SliderBG_SE").Info.Name, eCtrl.BG );
		sliderSE.RegistSpr( getSpr("Slider_SE").Info.Name, eCtrl.Slider );
		sliderSE.value = gameMgr.sysInfo.SE_Volume;
		sliderSE.Init();
		sliderSE.OnChange = SEonChange;

		RegistCtrl(sliderSPEED);
		sliderSPEED.RegistSpr( getSpr("SliderBG_SPEED").Info.Name, eCtrl.BG );
		sliderSPEED.RegistSpr( getSpr("Slider_SPEED").Info.Name, eCtrl.Slider );
		sliderSPEED.value = gameMgr.sysInfo.SPEED;
		sliderSPEED.Init();
		sliderSPEED.OnChange = SPEEDonChange;
		
		RegistCtrl(sliderAUTO);
		sliderAUTO.RegistSpr( getSpr("SliderBG_AUTO").Info.Name, eCtrl.BG );
		sliderAUTO.RegistSpr( getSpr("Slider_AUTO").Info.Name, eCtrl.Slider );
		sliderAUTO.value = gameMgr.sysInfo.AUTOSPEED;
		sliderAUTO.Init();
		sliderAUTO.OnChange = AUTOonChange;


		// The labels are set to black, and their texts come from the Japanese field of langMsg
		// entries 48 to 54.
		getSpr("Lbl_BGM").Info.Red = 0f;getSpr("Lbl_BGM").Info.Green = 0f;getSpr("Lbl_BGM").Info.Blue = 0f;
		getSpr("Lbl_BGM").Info.Text = ((TOHOPOLY)gameMgr).langMsg[48].Japanese;
		getSpr("Lbl_SE").Info.Red = 0f;getSpr("Lbl_SE").Info.Green = 0f;getSpr("Lbl_SE").Info.Blue = 0f;
		getSpr("Lbl_SE").Info.Text = ((TOHOPOLY)gameMgr).langMsg[49].Japanese;
		getSpr("Lbl_SPEED").Info.Red = 0f;getSpr("Lbl_SPEED").Info.Green = 0f;getSpr("Lbl_SPEED").Info.Blue = 0f;
		getSpr("Lbl_SPEED").Info.Text = ((TOHOPOLY)gameMgr).langMsg[50].Japanese;
		getSpr("Lbl_AUTO").Info.Red = 0f;getSpr("Lbl_AUTO").Info.Green = 0f;getSpr("Lbl_AUTO").Info.Blue = 0f;
		getSpr("Lbl_AUTO").Info.Text = ((TOHOPOLY)gameMgr).langMsg[51].Japanese;
		
		getSpr("Lbl_TWITTER").Info.Red = 0f;getSpr("Lbl_TWITTER").Info.Green = 0f;getSpr("Lbl_TWITTER").Info.Blue = 0f;
		getSpr("Lbl_TWITTER").Info.Text = ((TOHOPOLY)gameMgr).langMsg[52].Japanese;
		getSpr("Lbl_TWITTER").Info.FontHeight = eFONTSIZE.FS_LARGE;
		getSpr("Lbl_SERVER").Info.Red = 0f;getSpr("Lbl_SERVER").Info.Green = 0f;getSpr("Lbl_SERVER").Info.Blue = 0f;
		getSpr("Lbl_SERVER").Info.Text = ((TOHOPOLY)gameMgr).langMsg[53].Japanese;
		getSpr("Lbl_SERVER").Info.FontHeight = eFONTSIZE.FS_LARGE;
		getSpr("Lbl_MSG").Info.Red = 0f;getSpr("Lbl_MSG").Info.Green = 0f;getSpr("Lbl_MSG").Info.Blue = 0f;
		getSpr("Lbl_MSG").Info.Text = ((TOHOPOLY)gameMgr).langMsg[54].Japanese;
		getSpr("Lbl_MSG").Info.FontHeight = eFONTSIZE.FS_LARGE;

		// The Chirno sprite is hidden in the full product unless debug mode is on, so the long
		// press can only be reached in the trial build or in debug mode.
		if( ((TOHOPOLY)gameMgr).isFullProduct() && !((TOHOPOLY)gameMgr).isDebugMode())
		{
			getSpr("Chirno").Info.Visible = false;

		}
	}
	//------------------------------------------------------------//
	public override void OnUpdate()
	{
		float n = Time.time;
		// Holding Chirno for over a second plays a sound and overlays GM_REDIST. startChrno is
		// reset to -1 before the overlay so it cannot fire again on the next frame.
		if( startChrno > 0 && n - startChrno > 1f)
		{
			gameMgr.PlaySe("SE004");
			startChrno = -1;
			OverlapMode(eGAMEMODE.GM_REDIST,true);
		}
		// Escape saves and closes the mode the same way Btn_OK does.
		if( Input.GetKey(KeyCode.Escape) && getSpr("Btn_OK").Info.Visible ){
			((TOHOPOLY)gameMgr).SysSaveData();
			gameMgr.PlaySe("se099");
			RemoveMode();
		}
	}

	//------------------------------------------------------------//
	public override void OnLClick(System.Object obj)
	{
		Sprite sp = (Sprite)obj;
		switch( sp.Info.getName() )
		{
			case "Btn_OK":
				((TOHOPOLY)gameMgr).SysSaveData();
				gameMgr.PlaySe("se099");
				RemoveMode();
			break;
		}
	}

	/// <summary>
	/// Any button release ends dragging on all four sliders and the timing of a Chirno press.
	/// </summary>
	public override void OnLButtonUp(System.Object obj)
	{
		Sprite sp = (Sprite)obj;
		startChrno = -1;
		sliderBGM.SliderOnButtonUp(null);
		sliderSE.SliderOnButtonUp(null);
		sliderSPEED.SliderOnButtonUp(null);
		sliderAUTO.SliderOnButtonUp(null);
	}
	public override void OnLButtonDown(System.Object obj)
	{
		Sprite sp = (Sprite)obj;
		// Pressing Chirno starts the hold timer. Every slider whose knob was not pressed ends its
		// drag, so only the pressed slider can keep moving.
		if( getSpr("Chirno") == sp ){
			startChrno = Time.time;
		}
		
		if( sp != getSpr("Slider_BGM") ){
			sliderBGM.SliderOnButtonUp(null);
		}
		if( sp != getSpr("Slider_SE") ){
			sliderSE.SliderOnButtonUp(null);
		}
		if( sp != getSpr("Slider_SPEED") ){
			sliderSPEED.SliderOnButtonUp(null);
		}
		if( sp != getSpr("Slider_AUTO") ){
			sliderAUTO.SliderOnButtonUp(null);
		}
		base.OnLButtonDown(obj);
	}

	private void BGMonChange( System.Object obj )
	{
		// The BGM change is also applied to playback at once. The other three callbacks only store
		// the value, truncated to short.
		gameMgr.sysInfo.BGM_Volume = (short)sliderBGM.value;
		gameMgr.SetBGMVolume(sliderBGM.value);
	}
	private void SEonChange( System.Object obj )
	{
		gameMgr.sysInfo.SE_Volume = (short)sliderSE.value;
	}
	private void AUTOonChange( System.Object obj )
	{
		gameMgr.sysInfo.AUTOSPEED = (short)sliderAUTO.value;
	}
	private void SPEEDonChange( System.Object obj )
	{
		gameMgr.sysInfo.SPEED = (short)sliderSPEED.value;
	}
	public override void OnModeReturned(System.Object obj)
	{
		base.OnModeReturned(obj);
		// A return from GM_OKDLG is recognised but nothing is done with it.
		eGAMEMODE from = gameMgr.returnValue.From;
		switch( from )
		{
			case eGAMEMODE.GM_OKDLG:
			break;
		}
	}
}

//------------------------------------------------------------//
// 画面表示用共通のモードクラス
//------------------------------------------------------------//
public class GM_COMMPNL : GameMode
{
	public GM_COMMPNL()
	{
		UID = (int)eGAMEMODE.GM_COMMPNL;	// ユニークID
	}

	//------------------------------------------------------------//
	//------------------------------------------------------------//
	public override void OnStart()
	{
	}
	//------------------------------------------------------------//
	public override void OnUpdate()
	{
		// Escape or Btn_OK removes the panel without setting a return value.
		if( Input.GetKey(KeyCode.Escape) ){
			RemoveMode();
		}
	}

	//------------------------------------------------------------//
	public override void OnLClick(System.Object obj)
	{
		Sprite sp = (Sprite)obj;
		switch( sp.Info.getName() )
		{
			case "Btn_OK":	RemoveMode(); break;
		}
	}

	//------------------------------------------------------------//
	public void setText( string t )
	{
		// Replaces the dialog text and resets the text to the normal font size.
		getSpr("DLG_TEXT").Info.Text = t;
		getSpr("DLG_TEXT").Info.FontHeight = eFONTSIZE.FS_NORMAL;
	}
}

//------------------------------------------------------------//
// 入場セリフ表示用モードクラス
//------------------------------------------------------------//
public class GM_DISPSERIF : GameMode
{
	public GM_DISPSERIF()
	{
	}
	//------------------------------------------------------------//
	public override void OnStart()
	{
	}
	//------------------------------------------------------------//
	public override void OnUpdate()
	{
	}
}




//------------------------------------------------------------//
public class sprCellInfo
{
	public Sprite LandAtr;		// 土地属性アイコン
	public Sprite OwnerAtr;		// 所有者属性アイコン
	public Sprite Price;		// 土地ラベル
	public sprCellInfo()
	{
	}
}
