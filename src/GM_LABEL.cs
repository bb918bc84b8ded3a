/*
 * Plays a one-shot label. setLabel picks the win, lose or player sprite and its sound. OnUpdate,
 * timed from OnStart, fades the sprite in while sliding it to the center over 0.5 s, holds it 0.5
 * s while the sound plays once, then fades it out over 0.5 s and removes the mode.
 */
using UnityEngine;

public class GM_LABEL : GameMode
{
    Sprite DispSpr;
    float sTime;
    int cx; // 目的位置座標用 X
    int c0; // 画像初期位置座標用 X
    string seFile;
    bool bse=true;

    public GM_LABEL() { UID = (int)eGAMEMODE.GM_LABEL; }

    public override void OnStart()
    {
        sTime = Time.time;
    }

    public override void OnUpdate()
    {
        if ( DispSpr == null) return;
        float t = Time.time;
        // Example with c0 at 0 and cx at 300: at 0.25 s, alpha is 0.5 and X is 150.
        if ( t-sTime<0.5f)
        {
            DispSpr.Info.Alpha = (t-sTime)/0.5f;
            DispSpr.Info.X = (int)((cx-c0)*(t-sTime)/0.5f+c0);
        }else if ( t-sTime<1f)
        {
            DispSpr.Info.Alpha = 1;
            DispSpr.Info.X = cx;
            if ( bse)
            {
                gameMgr.PlaySe( seFile, false);
                bse = false;
            }
        }else if ( t-sTime<1.5f)
        {
            DispSpr.Info.Alpha = (1.5f-(t-sTime))/0.5f;
            // X falls linearly from cx at 1 s to 0 at 1.5 s, alongside the fade.
            DispSpr.Info.X = (int)(cx*(1.5f-(t-sTime))/0.5f);
        }else
        {
            RemoveMode();
        }
    }

    public void setLabel(int n)
    {
        switch( n)
        {
        case 0:
            DispSpr = getSpr( "WinLbl");
            c0 = DispSpr.Info.X;
            // Centers the sprite horizontally: a width of 800 and a 200-wide sprite give 300.
            cx = (gameMgr.idWidth-DispSpr.Info.Width)/2;
            seFile = "se097";
            break;
        case 1:
            DispSpr = getSpr( "LoseLbl");
            c0 = DispSpr.Info.X;
            cx = (gameMgr.idWidth-DispSpr.Info.Width)/2;
            seFile = "se096";
            break;
        case 2:
            DispSpr = getSpr( "PlyrLbl");
            c0 = DispSpr.Info.X;
            cx = (gameMgr.idWidth-DispSpr.Info.Width)/2;
            seFile = "se095";
            break;

        default :
            // Any other n leaves DispSpr null, so OnUpdate returns at once on every frame.
            return;
        }
        DispSpr.Info.Visible = true;
    }
}
