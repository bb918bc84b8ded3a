/*
 * Shows a speech bubble near a point on the screen, then closes itself.
 */
using UnityEngine;
using System;

/* セリフ処理 */
public class GM_SRF : GameMode
{
	private Sprite spr;
	private float sTime;

	public GM_SRF ():base() {
		UID = (int)eGAMEMODE.GM_SRF;
	}

	public override void OnStart ()
	{
		sTime = Time.time;
		getSpr("FONT_H").Info.Text = " ";
		getSpr("FONT_H").Info.FontHeight = eFONTSIZE.FS_NORMAL;
	}

	public override void OnUpdate()
	{
		// spr stays null until setSrf has run, so the dialog is not closed before any bubble has
		// been shown.
		if (spr == null)
			return;

		// The 1.5 second limit counts from OnStart, not from the call to setSrf.
		if (Time.time - sTime > 1.5f)
			RemoveMode();
	}

	public void setSrf(int x, int y, string s) {
		// Points left of the screen's middle get the left bubble 100 to their right; other points
		// get the right bubble with its right edge at x.
		if (x < gameMgr.idWidth / 2) {
			spr = getSpr("Fuki_L");
			spr.Info.X = x + 100;
			spr.Info.Y = y;
			spr.Info.Visible = true;
			// Turns "<BR>" markers into line breaks.
			getSpr("FukiText_L").Info.Text = s.Replace("<BR>", "\r\n");
			getSpr("FukiText_L").Info.Visible = true;
			getSpr("FukiText_L").Info.FontHeight = eFONTSIZE.FS_SMALL;
			spr.updateChildPosition();
		} else {
			spr = getSpr("Fuki_R");
			spr.Info.X = x - spr.Info.Width;
			spr.Info.Y = y;
			spr.Info.Visible = true;
			getSpr("FukiText_R").Info.Text = s.Replace("<BR>", "\r\n");
			getSpr("FukiText_R").Info.Visible = true;
			getSpr("FukiText_R").Info.FontHeight = eFONTSIZE.FS_SMALL;
			spr.updateChildPosition();
		}
	}
}
