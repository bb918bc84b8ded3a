/*
 * Runs a fortune draw: the player drags the Tutu sprite, or auto mode shakes it, and then Lottery
 * picks a result cell for Moji, shows its message and moves Bou to Y 200, which OnUpdate reads as
 * the sign to return that cell and close. setMikujiMode clears bLot and picks the result range of
 * 0 to 5 or 6 to 11. setAuto must be called after OnStart, because OnStart resets bAuto to false.
 */
using UnityEngine;
using System;

public class GM_MIKUJI : GameMode {
	/// <summary>
	/// Offset added to every result, 0 or 6, set by setMikujiMode.
	/// </summary>
	private int MikujiMode;

	bool bAuto;
	bool bLot;
	float _Start;
	float _Start0;
	int _Cheat = -1;

	public GM_MIKUJI() {
		UID = (int)eGAMEMODE.GM_MIKUJI;
	}

	public override void OnStart() {
		getSpr("Tutu").OnMouseMove = TutuOnMouseMove;
		getSpr("Tutu").OnLButtonUp = TutuOnLButtonUp;
		getSpr("Tutu").updateChildPosition();
		_Start = Time.time;
		bAuto = false;
	}

	public override void OnUpdate()
	{
		float t = Time.time;
		if (gameMgr.isDebugMode())
		{
			if (Input.GetKeyDown(KeyCode.F1)) { _Cheat = 0; }
			if (Input.GetKeyDown(KeyCode.F2)) { _Cheat = 1; }
			if (Input.GetKeyDown(KeyCode.F3)) { _Cheat = 2; }
			if (Input.GetKeyDown(KeyCode.F4)) { _Cheat = 3; }
			if (Input.GetKeyDown(KeyCode.F5)) { _Cheat = 4; }
			if (Input.GetKeyDown(KeyCode.F6)) { _Cheat = 5; }
		}
		// Only Lottery moves Bou to Y 200, so this waits for a finished draw; a click returns the
		// result after 1 second, auto mode after 2.
		if (getSpr("Bou").Info.Y == 200)
		{
			if ((Input.GetMouseButtonUp(0) && t - _Start0 > 1.0f) || (bAuto && t - _Start0 > 2.0f))
			{
				gameMgr.returnValue.Value = getSpr("Moji").Info.Cell;
				RemoveMode();
			}
		}
		if (bAuto)
		{
			// For the first second after OnStart, each frame has a 1 in 10 chance to jolt Tutu by
			// -5 to 5 pixels on each axis.
			if (t - _Start < 1.0f)
			{
				if (UnityEngine.Random.Range(0, 10) == 0)
				{
					Sprite tt = getSpr("Tutu");
					if (tt != null)
					{
						int tx = tt.Info.X + UnityEngine.Random.Range(-5, 6);
						int ty = tt.Info.Y + UnityEngine.Random.Range(-5, 6);
						tt.Info.X = tx;
						tt.Info.Y = ty;
						tt.updateChildPosition();
						gameMgr.PlaySe("SE010", false);
					}
				}
			}
			else if (!bLot)
			{
				bLot = true;
				Lottery();
			}
		}
		else
		{
			// Space skips the shake and returns at once, drawing first if no draw has run yet.
			if (Input.GetKey(KeyCode.Space))
			{
				if (!bLot) { Lottery(); }
				gameMgr.returnValue.Value = getSpr("Moji").Info.Cell;
				RemoveMode();
			}
		}
	}

	public bool TutuOnMouseMove(object obj) {
		if (!bAuto) {
			Sprite tt = getSpr("Tutu");
			if (tt.bDrag) {
				Vector3 diff = ((Vector3)obj) - tt.DragPos;
				int tx = tt.Info.X + (int)diff.x;
				int ty = tt.Info.Y + (int)diff.y;
				tt.Info.X = tx;
				tt.Info.Y = ty;
				tt.DragPos = (Vector3)obj;
				tt.updateChildPosition();
				if (UnityEngine.Random.Range(0, 10) == 0) {
					gameMgr.PlaySe("SE010", false);
				}
			}
		}
		return true;
	}

	public bool TutuOnLButtonUp(object obj) {
		if (!bLot) {
			Lottery();
		}
		return true;
	}

	private void Lottery() {
		bLot = true;

		// Example: in mode 6 a random 3 gives n = 9; in debug mode the F1 to F6 keys replace the
		// random 0 to 5.
		int n = UnityEngine.Random.Range(0, 6) + MikujiMode;
		if (_Cheat >= 0)
		{
			n = _Cheat + MikujiMode;
		}

		Sprite spr = getSpr("Moji");
		spr.Info.Cell = n;

		Debug.Log("n = " + n + " L: " + ((TOHOPOLY)gameMgr).langMsg.Length);
		Debug.Log(((TOHOPOLY)gameMgr).langMsg[n + 1].Japanese);

		spr = getSpr("Bou");
		spr.Info.X = -64;
		spr.Info.Y = 200;
		spr.updateChildPosition();

		getSpr("MjPopup").Info.Visible = true;
		getSpr("MjPopupMsg").Info.Visible = true;

		// The message is formatted with (mikujiCost[n] + 1) * 100, so a cost of 2 shows 300; the
		// text for result n sits at langMsg[n + 1].
		int l = (int)((TOHOPOLY)gameMgr).gi.mikujiCost[n];
		l++;
		string sMes = string.Format(((TOHOPOLY)gameMgr).langMsg[n + 1].Japanese, l * 100);
		getSpr("MjPopupMsg").Info.Text = sMes;
		getSpr("MjPopupMsg").Info.FontHeight = eFONTSIZE.FS_LARGE;
		
		_Start0 = Time.time;
		Debug.Log("Lottery END");
	}

	public void setMikujiMode(int n) {
		bLot = false;
		if (n == 0) {
			MikujiMode = 0;
		} else {
			MikujiMode = 6;
		}
	}

	public void setAuto(bool tf) {
		bAuto = tf;
	}
}
