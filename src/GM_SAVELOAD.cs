/*
 * Shows the save and load screen: eight slots per page across four pages, so 32 save numbers, each
 * kept as a file "SaveNN" with a thumbnail "ThumbNN" under TohoSave in the persistent data folder.
 * The caller opens the screen and then calls setSaveLoadMode, which sets bSave and fills the page.
 * A slot click stores selslot, and Done opens a yes/no dialog and records in stat which question
 * was asked. OnModeReturned reads that answer and then saves or loads slot selslot + Page*8.
 * Loading into the game manager also rebuilds its value table and stacks from the lists in
 * GameInfo.
 */
using System;
using System.IO;
using UnityEngine;
using System.Xml.Serialization;

/* セーブ管理画面 */
public class GM_SAVELOAD : GameMode
{
	/// <summary>
	/// Index of the shown page, 0 to 3; the first save number on it is Page*8.
	/// </summary>
	private int Page;
	/// <summary>
	/// Zero-based slot on the current page, or -1 while nothing is chosen, in which case Done does
	/// nothing.
	/// </summary>
	private int selslot = -1;
	public string [] comment = new string[32];
	private bool bSave;
	public GameInfo gameInfo;

	/// <summary>
	/// Which question the yes/no dialog was opened with, so that OnModeReturned knows whether to
	/// load, save or overwrite.
	/// </summary>
	private eSaveStat stat;
	
	public GM_SAVELOAD (): base() {
		UID = (int)eGAMEMODE.GM_SAVELOAD;
	}

	public override void OnStart()
	{
		//ページ設定の復元
		Page = 0;

		string [] files = Directory.GetFiles(Application.persistentDataPath + "/TohoSave/");
		DateTime max = DateTime.MinValue;
		
		foreach(string f in files) {
			// Matches names ending in "/Save" plus two digits, which is seven characters; for
			// ".../TohoSave/Save13" the match index equals Length - 7.
			if (f.IndexOf ("/Save") == f.Length - 7) {
				DateTime dt = File.GetLastWriteTime(f);
				if (DateTime.Compare (max, dt) < 0) {
					max = dt;
					// The last two characters give the save number: "13" gives p = 13 and so Page
					// = 1, the page holding saves 8 to 15.
					int p = Int32.Parse( f.Substring (f.Length - 2, 2 ));
					if (0 <= p && p < 32)
						Page = p / 8;
				}
			}
		}

		// Marks the button of the page with the newest save as pressed; "Page1" stands for Page 0.
		getSpr("Page" + (Page+1)).Info.Toggled = true;
        getSpr("Page" + (Page + 1)).Info.ButtonStat = eButtonState.DOWN;
	}
	
	public override void OnUpdate()
	{
		// 前の画面に戻る
		if (Input.GetKey (KeyCode.Escape)) {
			if (getSpr("Back").Info.Visible) {
				gameMgr.PlaySe("se099", false);
				RemoveMode (0);
			}	
		}
	}

	public override void OnModeReturned(object obj)
	{
		base.OnModeReturned(obj);

		// A value of 0 from the dialog is taken as yes; any other answer leaves the selection as
		// it is.
		if (gameMgr.returnValue.From == eGAMEMODE.GM_YSENODLG) {
			if (gameMgr.returnValue.Value == 0) {
				switch(stat) {
				case eSaveStat.LOAD:
					// True loads into the game manager's GameInfo rather than into the preview
					// field.
					LoadData (selslot + Page*8, true);
					// The title menu starts the board only when the returned value is above 99,
					// and 100 + selslot (100 to 107) lands in that range.
					RemoveMode(100 + selslot);
					break;
				case eSaveStat.OVERWRITE:
					SaveData (selslot + Page*8);
					RemoveMode (0);
					break;
				case eSaveStat.SAVE:
					SaveData (selslot + Page*8);
					RemoveMode (0);
					break;
				}
			} else {
				// Closing the dialog enabled every sprite of this screen again, so the page is
				// set up again: in load mode the empty slots are disabled once more.
				UpdatePage();
			}
		}
	}

	public override void OnLClick (object obj)
	{
		Sprite spr = (Sprite)obj;

		// ボタン処理
		if (spr.Info.getName().IndexOf("Slot") == 0) {
			gameMgr.PlaySe("se099", false);
			// "Slot3" gives 3 and so selslot 2; together with Page 2 that is save number 2 + 16 =
			// 18.
			int sel = int.Parse( spr.Info.getName().Substring(4) );

			selslot = sel - 1;

			if ( selslot < 0 )
				return;

			// Clears every slot button so that only the clicked one stays toggled.
			for(int i=0; i<8; i++){
				getSpr("Slot" + (i+1)).Info.Toggled = false;
                getSpr("Slot" + (i + 1)).Info.ButtonStat = eButtonState.NORMAL;
			}
			
			spr.Info.Toggled = true;
			getSpr("Done").setEnabled(true);
		}

		if (spr.Info.getName().IndexOf("Page") == 0) {
			gameMgr.PlaySe("se099", false);
			// "Page1" to "Page4" give Page 0 to 3.
			int sel = int.Parse( spr.Info.getName().Substring(4) );
			Page = sel - 1;
			UpdatePage();
			// Done is disabled again after a page change, so a slot on the new page has to be
			// picked before it works.
			getSpr("Done").setEnabled(false);

			for(int i=0; i<4; i++){
				getSpr("Page" + (i+1)).Info.Toggled = false;
                getSpr("Page" + (i + 1)).Info.ButtonStat = eButtonState.NORMAL;
		    }
			
			spr.Info.Toggled = true;
		}
		
		if (spr.Info.getName() == "Done") {
			gameMgr.PlaySe("se099", false);
			if ( selslot < 0 )
				return;

			if (bSave) {
				// Asks "overwrite?" when the slot's file already exists and "save?" otherwise.
				if (isExistsSaveData(selslot+Page*8)) {
					OverlapMode(eGAMEMODE.GM_YSENODLG, true);
					((GM_YSENODLG)gameMgr.CurrentMode).setText("上書きしますか？");
					stat = eSaveStat.OVERWRITE;
				} else {
					OverlapMode(eGAMEMODE.GM_YSENODLG, true);
					((GM_YSENODLG)gameMgr.CurrentMode).setText("保存しますか？");
					stat = eSaveStat.SAVE;
				}
			} else {
				OverlapMode(eGAMEMODE.GM_YSENODLG, true);
				((GM_YSENODLG)gameMgr.CurrentMode).setText("ロードしますか？");
				stat = eSaveStat.LOAD;
			}
		}

		// 前の画面に戻る
		if (spr.Info.getName() == "Back") {
			gameMgr.PlaySe("se099", false);
			RemoveMode (0);
		}
	}

	//セーブデータがあるかどうか
	public bool isExistsSaveData(int n) {
		// Counts the files found; any count above zero means true.
		int c = 0;
		
		if (n<0) {
			// With a negative n all 32 save numbers are checked, so true means at least one save
			// exists.
			for (int i=0; i < 32; i++) {
				// D2 pads to two digits, so 5 becomes "Save05".
				string path = Application.persistentDataPath + "/TohoSave/Save" + i.ToString("D2");
				FileInfo fileinfo = new FileInfo(path);
		
				if (fileinfo.Exists)
					c++;
			}
		} else {
			string path = Application.persistentDataPath + "/TohoSave/Save" + n.ToString("D2");
			FileInfo fileinfo = new FileInfo(path);
	
			if (fileinfo.Exists)
				c++;		
		}
		
		if (c==0) return false;
		else return true;
	}
	
	public bool isExistsSaveData() {
		return isExistsSaveData (-1);
	}
	
	public void LoadData(int saveNum, bool tf) {
		string saveUrl = Application.persistentDataPath + "/TohoSave/Save" + saveNum.ToString ("D2");
		XmlSerializer serializer = new XmlSerializer (typeof(GameInfo));
		// FileMode.Open throws when the file is not there.
		FileStream fs = new FileStream (saveUrl, FileMode.Open);
		try {
			if (tf) {
				((TOHOPOLY)gameMgr).gi = (GameInfo)serializer.Deserialize (fs);
			} else {
				this.gameInfo = (GameInfo)serializer.Deserialize (fs);
			}
		} finally {
			fs.Close ();
		}
		
		// Only a real load rebuilds the manager's value table and the sub and switch stacks from
		// the list fields stored in GameInfo.
		if (tf) {
			gameMgr.ArrayListToHashTable (((TOHOPOLY)gameMgr).gi.valueTableKey, ((TOHOPOLY)gameMgr).gi.valueTableValue , ref  ((TOHOPOLY)gameMgr).valueTable);
			gameMgr.ArrayListToStack (((TOHOPOLY)gameMgr).gi.SubStack, ref ((TOHOPOLY)gameMgr).SubStack);
			gameMgr.ArrayListToStack (((TOHOPOLY)gameMgr).gi.SwitchStack, ref ((TOHOPOLY)gameMgr).SwitchStack);
		}
	}

	public void SaveData(int saveNum) {
		string SaveFileName = saveNum.ToString ("D2");

		// The value table and stacks are copied into GameInfo's list fields first, because only
		// GameInfo is written out.
		gameMgr.HashTableToArrayList (((TOHOPOLY)gameMgr).valueTable, ref ((TOHOPOLY)gameMgr).gi.valueTableKey, ref ((TOHOPOLY)gameMgr).gi.valueTableValue);
		gameMgr.StackToArrayList (((TOHOPOLY)gameMgr).SubStack, ref ((TOHOPOLY)gameMgr).gi.SubStack);
		gameMgr.StackToArrayList (((TOHOPOLY)gameMgr).SwitchStack, ref ((TOHOPOLY)gameMgr).gi.SwitchStack);
		gameMgr.HashTableToArrayList (((TOHOPOLY)gameMgr).valueTable, ref ((TOHOPOLY)gameMgr).gi.valueTableKey, ref ((TOHOPOLY)gameMgr).gi.valueTableValue);

		DateTime now = DateTime.Now;
		(((TOHOPOLY)gameMgr).gi).SaveComment = now.Year + "/" + now.Month + "/" + now.Day + " " + now.Hour.ToString("D2") + ":" +now.Minute.ToString("D2");
		
		string saveUrl = Application.persistentDataPath + "/TohoSave/Save" + saveNum.ToString ("D2");
		XmlSerializer serializer = new XmlSerializer (typeof(GameInfo));
		// FileMode.Create replaces an existing save with the same number.
		FileStream fs = new FileStream (saveUrl, FileMode.Create);
		serializer.Serialize (fs, ((TOHOPOLY)gameMgr).gi);
		fs.Close ();
		
		// サムネイル画像の保存
		string documentPath = Application.persistentDataPath;
		// The thumbnail is copied from the temp image with overwrite set to true, so it replaces
		// the old thumbnail of that slot.
		File.Copy (documentPath + "/TohoSave/temp.", Application.persistentDataPath + "/TohoSave/Thumb" + saveNum.ToString("D2") + ".", true);
	}
	
	// 選択ページの開きかえ
	public void UpdatePage() {
		for(int i=0; i< 8; i++ ) {
			// Fills slots 0 to 7 with save numbers Page*8 to Page*8+7.
			UpdateSlot(i, Page*8+i);
		}
		// Frees thumbnail textures that the slots no longer use.
		Resources.UnloadUnusedAssets();
	}
	
	public void UpdateSlot(int slotNum, int saveNum) {
		Sprite spr = getSpr("Slot" + (slotNum + 1));
		getSpr("Caption" + (slotNum + 1)).Info.Text = ((TOHOPOLY)gameMgr).langMsg[30].Japanese;	// Nothing Data
		// In load mode each slot starts disabled and is enabled only if its thumbnail exists, so
		// empty slots cannot be picked.
		if(!bSave) spr.setEnabled(false);

		string img = Application.persistentDataPath + "/TohoSave/Thumb" + saveNum.ToString("D2") + ".";
		// The thumbnail file decides whether the slot counts as used; the save itself is then read
		// only to show its SaveComment.
		if ( File.Exists( img )) {
			LoadData( saveNum, false );

			getSpr("Caption" + (slotNum + 1)).Info.Text = gameInfo.SaveComment;
			gameMgr.ChangeTextureEx( getSpr("Thumb" + (slotNum + 1)), img, spr.Info.Width, spr.Info.Height );
			getSpr("Slot" + (slotNum + 1)).setEnabled(true);
		} else {
			Sprite ss = getSpr("Thumb" + (slotNum + 1));
			gameMgr.ChangeTexture(getSpr("Thumb" + (slotNum + 1)), "NoData");
			ss.Info.UW = ss.Texture.width;
			ss.Info.VH = ss.Texture.height;
			// Stretches the whole NoData texture over the sprite; a 200-wide sprite with a
			// 100-wide texture gets scaleU = 2.
			ss.Info.scaleU = (float)ss.Info.Width / ss.Info.UW;
			ss.Info.scaleV =  (float)ss.Info.Height / ss.Info.VH;
		}
	}

	// 読み込みか保存かの切り替え
	public void setSaveLoadMode(bool bSaveLoad) {

		bSave = bSaveLoad;

		if (bSave) {
			// Picks the Done label for save or load through its horizontal texture offset, with
			// other offsets on Android.
			getSpr("Done").Info.U = 584;

			if (Application.platform == RuntimePlatform.Android) {
				getSpr ("Done").Info.U = 448;
			}
		} else {
			getSpr("Done").Info.U = 730;

			if (Application.platform == RuntimePlatform.Android) {
				getSpr ("Done").Info.U = 560;
			}
		}

		// UpdatePage depends on bSave, so this has to run after bSave has been set.
		UpdatePage();
		getSpr("Done").setEnabled(false);
	}
}
