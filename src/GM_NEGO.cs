/*
 * Shows a trade proposal between two players, lets the user change the power each side puts in,
 * and closes with a code in returnValue for the caller to act on. initPropose blanks both panels,
 * and then setPropose fills the area slots for each side, reads each player's maximum power and
 * sets the buttons. The arrow buttons move price1 and price2 one step at a time, set the shared
 * tohopoly.bTradeEdit flag and recompute whether OK or OFFER is shown. ClearTradeInfo empties the
 * area lists and prices between proposals.
 */
using UnityEngine;
using System;
using System.Collections;

public class GM_NEGO : GameMode {
	private TOHOPOLY	tohopoly;

	bool	bProposed;
	int		pl1, pl2, givMax, takMax;
	/// <summary>
	/// Power each side puts in, price1 for the giving side and price2 for the taking side; the
	/// arrow buttons keep each between 0 and givMax or takMax.
	/// </summary>
	public int	price1, price2;
	/// <summary>
	/// Area IDs listed on each side; isEnabledTrade counts them.
	/// </summary>
	ArrayList	araID1 = new ArrayList();
    ArrayList	araID2 = new ArrayList();

	public GM_NEGO() {
		UID = (int)eGAMEMODE.GM_NEGO;
	}

	public override void OnStart() {
		tohopoly = (TOHOPOLY)gameMgr;
	}

	public override void OnUpdate() {
		// These keys act only while OK is shown: Space accepts with 1 and Escape declines with 0.
		if (Input.GetKey(KeyCode.Space)) {
			if (getSpr("BTN_OK").Info.Visible) {
				gameMgr.returnValue.Value = 1;
				RemoveMode();
			}
		}
		if (Input.GetKey(KeyCode.Escape)) {
			if (getSpr("BTN_OK").Info.Visible) {
				gameMgr.returnValue.Value = 0;
				RemoveMode();
			}
		}
	}

	public override void OnLClick(object obj) {
		Sprite spr = (Sprite)obj;

		Debug.Log(spr.Info.getName());

		// Return codes are 0 decline, 1 accept, 2 edit the giving areas, 3 edit the taking areas
		// and 4 send the offer; both area edits also mark the trade as edited.
		switch (spr.Info.getName()) {
		case "BTN_NO":
			gameMgr.returnValue.Value = 0;
			RemoveMode();
			break;
		case "BTN_OK":
			gameMgr.returnValue.Value = 1;
			RemoveMode();
			break;
		case "GIVE_1":
			tohopoly.bTradeEdit = true;
			gameMgr.returnValue.Value = 2;
			RemoveMode();
			break;
		case "TAKE_1":
			tohopoly.bTradeEdit = true;
			gameMgr.returnValue.Value = 3;
			RemoveMode();
			break;
		case "BTN_OFFER":
			gameMgr.returnValue.Value = 4;
			RemoveMode();
			break;
		case "TAKE_L":
			if (0 < price2) {
				price2--;
				// The bar width is a percentage of the side's maximum, so 3 of 12 gives 25.
				getSpr("TAKE_PWRBAR").Info.Width = 100 * price2 / takMax; 
				getSpr("TAKE_PWR").Info.Text = price2.ToString();
				tohopoly.bTradeEdit = true;
				updateButtonState();
			}
			break;
		case "TAKE_R":
			if (price2 < takMax) {
				price2++;
				getSpr("TAKE_PWRBAR").Info.Width = 100 * price2 / takMax; 
				getSpr("TAKE_PWR").Info.Text = price2.ToString();
				tohopoly.bTradeEdit = true;
				updateButtonState();
			}
			break;
		case "GIVE_L":
			if (0 < price1) {
				price1--;
				getSpr("GIVE_PWRBAR").Info.Width = 100 * price1 / givMax; 
				getSpr("GIVE_PWR").Info.Text = price1.ToString();
				tohopoly.bTradeEdit = true;
				updateButtonState();
			}
			break;
		case "GIVE_R":
			if (price1 < givMax) {
				price1++;
				getSpr("GIVE_PWRBAR").Info.Width = 100 * price1 / givMax; 
				getSpr("GIVE_PWR").Info.Text = price1.ToString();
				tohopoly.bTradeEdit = true;
				updateButtonState();
			}
			break;
		}
	}

	/// <summary>
	/// With a valid trade, an unedited proposal shows OK so it can be accepted, and an edited one
	/// shows an enabled OFFER; an invalid trade shows OFFER disabled and hides OK.
	/// </summary>
	void updateButtonState() {
		if (isEnabledTrade()) {
			if (!tohopoly.bTradeEdit) {
				getSpr("BTN_OFFER").Info.Visible = false;
				getSpr("BTN_OK").Info.Visible = true;
			} else {
				getSpr("BTN_OFFER").Info.Visible = true;
				getSpr("BTN_OFFER").setEnabled(true);
				getSpr("BTN_OK").Info.Visible = false;
			}
		} else {
			getSpr("BTN_OFFER").Info.Visible = true;
			getSpr("BTN_OFFER").setEnabled(false);
			getSpr("BTN_OK").Info.Visible = false;
		}
	}

	/// <summary>
	/// Resets both panels to the empty state before a proposal is shown: texts cleared, bars
	/// hidden, side buttons and OK enabled, OFFER and NO disabled.
	/// </summary>
	public void initPropose() {
		bProposed = false;

		getSpr("GIVE_OWNER").Info.Visible = false;
		getSpr("GIVE_LAND").Info.Visible = false;
		getSpr("GIVE_VAL").Info.Visible = false;
		getSpr("GIVE_TXT").Info.Text	= string.Empty;
		getSpr("GIVE_PWRBAR").Info.Visible	= false;
		getSpr("GIVE_PWRBG").Info.Visible 	= true;
		getSpr("GIVE_PWR").Info.Visible		= false;

		getSpr("TAKE_OWNER").Info.Visible = false;
		getSpr("TAKE_LAND").Info.Visible = false;
		getSpr("TAKE_VAL").Info.Visible = false;
		getSpr("TAKE_TXT").Info.Text	= string.Empty;
		getSpr("TAKE_PWRBAR").Info.Visible	= false;
		getSpr("TAKE_PWRBG").Info.Visible 	= true;
		getSpr("TAKE_PWR").Info.Visible		= false;

		getSpr("TAKE_BTN").setEnabled(true);
		getSpr("GIVE_BTN").setEnabled(true);
		getSpr("BTN_OFFER").setEnabled(false);
		getSpr("BTN_NO").setEnabled(false);
		getSpr("BTN_OK").setEnabled(true);
	}

	public void setPropose(int giv, ArrayList givAraID, int givMP, int tak, ArrayList takAraID, int takMP) {
		Sprite spr;
		int cnt;
		string name;

		bProposed = true;

		price1  = givMP;

		pl1 = tohopoly.getEntryIDFromCharaID(giv);
		// araID1 is replaced only when the list is non-empty; an empty list leaves the earlier
		// areas in place until ClearTradeInfo runs.
		if (givAraID.Count > 0) {
			cnt = 0;
			araID1 = new ArrayList();
			// Fills slots from 1 onward and stops once cnt passes 4, so at most five areas are
			// listed.
			foreach (int araID in givAraID) {
				if (cnt > 4)
					break;
				araID1.Add(araID);
				AreaInfo ai = (AreaInfo)tohopoly.gi.areaInfo[araID];
				Debug.Log("aid=" + araID);
				int entID = tohopoly.getEntryIDFromCharaID(ai.Owner) + 1;
				Debug.Log("eid=" + entID);
				spr	= getSpr("GIVE_OWNER" + (cnt+1));
				// The owner's chip texture is named from the 1-based entry number in three digits,
				// so entry 0 gives CharaTip001.
				spr.Texture = (Texture2D)gameMgr.SM.texCtrl.texlist["CharaTip" + entID.ToString("D3")];
				spr.setScale(0.5f, 0.5f);
				spr.Info.Visible = true;
				getSpr("GIVE_LAND" + (cnt+1)).Info.Cell = ai.Landatr;
				getSpr("GIVE_LAND" + (cnt+1)).Info.Visible = true;
				getSpr("GIVE_VAL" + (cnt+1)).Info.Text = ai.NowValue().ToString();
				getSpr("GIVE_VAL" + (cnt+1)).Info.Visible = true;
				getSpr("GIVE_VAL" + (cnt+1)).Info.setColor(new Color(0, 0, 0));
				getSpr("GIVE_NAME" + (cnt+1)).Info.Text = Common.ShortenString(ai.Name, 5);
				getSpr("GIVE_NAME" + (cnt+1)).Info.Visible = true;
				getSpr("GIVE_NAME" + (cnt+1)).Info.FontHeight = eFONTSIZE.FS_SMALL;
				cnt++;
			}
			// With fewer than four areas the add button moves to the X of the next free slot;
			// otherwise it is hidden.
			if (cnt < 4) {
				getSpr("GIVE_1").Info.X = getSpr("GIVE_LAND" + (cnt+1)).Info.X;
				getSpr("GIVE_1").Info.Visible = true;
			} else {
				getSpr("GIVE_1").Info.Visible = false;
			}
		}

		// The power controls appear only when getEntryIDFromCharaID gives a non-negative entry for
		// the giver.
		if (pl1 >= 0) {
			name = "パワー";
			getSpr("GIVE_TXT").Info.Text = name;
			getSpr("GIVE_TXT").Info.setColor(new Color(0, 0, 0));
			getSpr("GIVE_TXT").Info.Visible = true;
			givMax = tohopoly.getPlayerInfo(pl1).MPower;
			// A player with no power shows an empty bar.
			getSpr("GIVE_PWRBAR").Info.Width	= (givMax == 0) ? 0 : (100 * givMP / givMax); 
			getSpr("GIVE_PWRBAR").Info.Visible	= true;
			getSpr("GIVE_PWRBG").Info.Visible 	= true;
			getSpr("GIVE_PWR").Info.Text		= givMP.ToString();
			getSpr("GIVE_PWR").Info.Visible		= true;
			getSpr("GIVE_PWR").Info.setColor(new Color(1, 1, 1));
		}

		price2  = takMP;

		pl2 = tohopoly.getEntryIDFromCharaID(tak);
		// Same steps as the giving side, for the taking player, except that the owner chip is not
		// rescaled.
		if (takAraID.Count > 0) {
			cnt = 0;
			araID2 = new ArrayList();
			foreach (int araID in takAraID) {
				if (cnt > 4)
					break;
				araID2.Add(araID);
				AreaInfo ai = (AreaInfo)tohopoly.gi.areaInfo[araID];
				Debug.Log("aid=" + araID);
				int entID = tohopoly.getEntryIDFromCharaID(ai.Owner) + 1;
				Debug.Log("eid=" + entID);
				getSpr("TAKE_OWNER" + (cnt+1)).Texture = (Texture2D)gameMgr.SM.texCtrl.texlist["CharaTip" + entID.ToString("D3")];
				getSpr("TAKE_OWNER" + (cnt+1)).Info.Visible = true;
				getSpr("TAKE_LAND" + (cnt+1)).Info.Cell = ai.Landatr;
				getSpr("TAKE_LAND" + (cnt+1)).Info.Visible = true;
				getSpr("TAKE_VAL" + (cnt+1)).Info.Text = ai.NowValue().ToString();
				getSpr("TAKE_VAL" + (cnt+1)).Info.Visible = true;
				getSpr("TAKE_VAL" + (cnt+1)).Info.setColor(new Color(0, 0, 0));
				getSpr("TAKE_NAME" + (cnt+1)).Info.Text = Common.ShortenString(ai.Name, 5);
				getSpr("TAKE_NAME" + (cnt+1)).Info.Visible = true;
				getSpr("TAKE_NAME" + (cnt+1)).Info.FontHeight = eFONTSIZE.FS_SMALL;
				cnt++;
			}
			if (cnt < 4) {
				getSpr("TAKE_1").Info.X = getSpr("TAKE_LAND" + (cnt+1).ToString()).Info.X;
				getSpr("TAKE_1").Info.Visible = true;
			} else {
				getSpr("TAKE_1").Info.Visible = false;
			}
		}

		if (pl2 >= 0) {
			name = "パワー";
			getSpr("TAKE_TXT").Info.Text = name;
			getSpr("TAKE_TXT").Info.setColor(new Color(0, 0, 0));
			getSpr("TAKE_TXT").Info.Visible = true;
			takMax = tohopoly.getPlayerInfo(pl2).MPower;
			getSpr("TAKE_PWRBAR").Info.Width	= (takMax == 0) ? 0 : (100 * takMP / takMax); 
			getSpr("TAKE_PWRBAR").Info.Visible	= true;
			getSpr("TAKE_PWRBG").Info.Visible 	= true;
			getSpr("TAKE_PWR").Info.Text		= takMP.ToString();
			getSpr("TAKE_PWR").Info.Visible		= true;
			getSpr("TAKE_PWR").Info.setColor(new Color(1, 1, 1));
		}

		// NO is enabled only once a proposal is present, and updateButtonState then picks OK or
		// OFFER from the new areas and prices.
		getSpr("BTN_NO").setEnabled(true);
		updateButtonState();

		getSpr("GIVE_EXP").Info.Text = "取引するエリア：";
		getSpr("GIVE_EXP").Info.setColor(new Color(0, 0, 0));
		getSpr("GIVE_EXP").Info.Visible = true;
		getSpr("TAKE_EXP").Info.Text = "相手のエリア：";
		getSpr("TAKE_EXP").Info.setColor(new Color(0, 0, 0));
		getSpr("TAKE_EXP").Info.Visible = true;
	}

	/// <summary>
	/// A trade is valid when at least one area is listed in total and each side offers an area or
	/// some power: side 1 with one area against side 2 with only 5 power is valid, but two sides
	/// offering only power are not.
	/// </summary>
	bool isEnabledTrade() {
		bool take = araID1.Count > 0 || price1 > 0;
		bool give = araID2.Count > 0 || price2 > 0;
		Debug.Log("条件エリア数 " + (araID1.Count + araID2.Count) + " Take " + take + " Give " + give);
		if (araID1.Count + araID2.Count > 0 && take && give) {
			return true;
		} else {
			return false;
		}
	}

	/// <summary>
	/// Clears the areas, the prices and takMax so the next proposal and isEnabledTrade start empty.
	/// </summary>
	public void ClearTradeInfo() {
        araID1	= new ArrayList();
        araID2	= new ArrayList();
        price1	= 0;
        price2	= 0;
        takMax	= 0;
	}
}
