/*
 * Holds a listed party's name, comment, version and up to four member names, and shows them in a
 * panel where setText enables the connect button according to the local user's place in the party.
 */
using System;
using UnityEngine;

public class PartyEntry {
	public string	PartyName;
	public string	Comment;
	public string	Version;
	public HostData	data;
	public string[] Member = new string[4];
	public PartyEntry() {
	}
	/// <summary>
	/// Splits at the first space, so "1.2 open room" gives Version "1.2" and Comment "open room";
	/// with no space, Substring gets a length of -1 and throws.
	/// </summary>
	public void setComment(string s) {
		string v = s.Substring(0, s.IndexOf(" "));
		string c = s.Substring(s.IndexOf(" ") + 1);
		Comment = c;
		Version = v;
	}
	/// <summary>
	/// Counts the filled slots, skipping null and empty names.
	/// </summary>
	public int Count {
		get {
			int n = 0;
			if (Member[0] != null && Member[0] != string.Empty)
				n++;
			if (Member[1] != null && Member[1] != string.Empty)
				n++;
			if (Member[2] != null && Member[2] != string.Empty)
				n++;
			if (Member[3] != null && Member[3] != string.Empty)
				n++;
			return n;
		}
	}
	/// <summary>
	/// Returns the last slot that holds s, or -1 if none does.
	/// </summary>
	public int isExist(string s) {
		int n = -1;
		for (int i = 0 ; i < 4 ; i++) {
			if (Member[i] == s) {
				n = i;
			}
		}
		return n;
	}
}

public class GM_PARTYPNL : GameMode {
	private PartyEntry partyInfo;

	public GM_PARTYPNL() {
		UID = (int)eGAMEMODE.GM_PARTYPNL;
	}

	public override void OnStart() {
	}

	public override void OnUpdate() {
		Debug.Log("GM_PARTYPNL OnUpdate");
	}

	public override void OnLClick(object obj) {
		Sprite spr = (Sprite)obj;

		switch (spr.Info.getName()) {
		case "Btn_OK":
			RemoveMode();
			break;
		}
	}

	public void setText(PartyEntry pe) {
		partyInfo = pe;
		Sprite spr = getSpr("GRP_TEXT");
		spr.Info.Text = pe.PartyName;
		getSpr("CMT_TEXT").Info.Text = pe.Comment;

		getSpr("USR1_TEXT").Info.Text = pe.Member[0];
		getSpr("USR2_TEXT").Info.Text = pe.Member[1];
		getSpr("USR3_TEXT").Info.Text = pe.Member[2];
		getSpr("USR4_TEXT").Info.Text = pe.Member[3];

		// n is the local user's slot, or -1 when the user is absent; connect is enabled for slot 0
		// with at least one other member, or for an outsider while a slot is free.
		int n = -1;
		for (int i = 0 ; i < 4 ; i++) {
			if (pe.Member[i] == gameMgr.sysInfo.UserName) {
				n = i;
			}
		}

		getSpr("Btn_Conn").setEnabled(false);
		if (pe.Count > 1 && n == 0) {
			getSpr("Btn_Conn").setEnabled(true);
		} else if (pe.Count < 4 && n == -1) {
			getSpr("Btn_Conn").setEnabled(true);
		}
	}

	public void setConn(bool tf) {
		getSpr("Btn_Conn").setEnabled(tf);
	}

	/// <summary>
	/// U selects the button image, offset 0 when tf is true and 128 otherwise; the button is
	/// enabled in both cases.
	/// </summary>
	public void setConnDisConn(bool tf) {
		Sprite spr = getSpr("Btn_Conn");
		if (tf) {
			spr.Info.U = 0;
		} else {
			spr.Info.U = 128;
		}
		spr.setEnabled(true);
	}
}
