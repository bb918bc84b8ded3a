/*
 * Shows a scrollable history: setHistory stores the list, and UpdateHistory writes every entry
 * from nowLine to the end into HIS_TEXT. Scrolling moves nowLine one line at a time. The up and
 * down buttons do this, and so does a drag on the text: its vertical length becomes a speed that
 * OnUpdate spends at one line per frame.
 */
using System;
using System.Collections;
using UnityEngine;


public class GM_HISTORY : GameMode
{
    /// <summary>
    /// Entries are cast to string on display. setHistory must run before any scroll, because DoUp
    /// and DoDown redraw from this list.
    /// </summary>
    ArrayList his; 
    /// <summary>
    /// Index of the first entry shown; entries before it are hidden.
    /// </summary>
    int nowLine;
    /// <summary>
    /// Amount of accel.y spent per line scrolled, and the threshold at or below which a drag stops.
    /// </summary>
    float decay = 2f;
    Vector3 accel;
    Vector3 posStart;
    public GM_HISTORY() { UID = (int)eGAMEMODE.GM_HISTORY; }

    public override void OnStart()
    {
        getSpr("HIS_TEXT").Info.FontHeight = eFONTSIZE.FS_LARGE;
        getSpr("HIS_TEXT").OnLButtonDown   = OnBGButtonDown;
        getSpr("HIS_TEXT").OnLButtonUp     = OnBGButtonUp;
    }

    public override void OnUpdate()
    {
        if ( Input.GetKey( KeyCode.Escape) && getSpr("Btn_BACK").Info.Visible) RemoveMode();
        if( Input.GetKey( KeyCode.F9) && gameMgr.isDebugMode())
            Debug.Log( getSpr("HIS_TEXT").Info.Text);
        // Example: a drag of -60 in y gives accel.y of -6. That scrolls up on two frames (-6 to
        // -4, then -2) and stops once the magnitude is 2.
        if ( accel.magnitude > decay) {
            if ( accel.y < 0) { DoUp(); accel.y += decay;}
            else              { DoDown(); accel.y -= decay;}
        }
    }

    public override void OnLClick(object obj)
    {
        Sprite spr = (Sprite)obj;
        switch( spr.Info.getName()) {
        case "Btn_UP":
            {
                DoUp();
                break;
            }
        case "Btn_DOWN":
            {
                DoDown();
                break;
            }
        case "Btn_BACK":
            RemoveMode();
            break;
        default:
            break;
        }
    }
    
    public bool OnBGButtonDown(object obj)
    {
        posStart = gameMgr.nowCursor;
        return true;
    }

    public bool OnBGButtonUp(object obj)
    {
        accel = gameMgr.nowCursor - posStart;
        accel.x = 0;
        accel.z = 0;
        // Only the vertical part of the drag is kept, divided by 10, as the speed.
        accel /= 10;
        return true;
    }
    
    public void setHistory( ArrayList al)
    {
        his = al;
        // Starts with the last four entries in view: 10 entries give nowLine 6, and 3 entries give
        // 0.
        nowLine = Math.Max( 0, al.Count - 4);
        UpdateHistory();
    }
    
    void DoUp()
    {
            nowLine--;
            if ( nowLine <  0     ) {
                nowLine = 0;
                accel   = Vector3.zero;
            }
            UpdateHistory();
    }
    
    void DoDown()
    {
            nowLine++;
            // The last entry always stays visible, so nowLine tops out at Count-1, or 0 on an
            // empty list.
            if ( nowLine >= his.Count) {
                nowLine = Math.Max( 0, his.Count - 1);
                accel = Vector3.zero;
            }
            UpdateHistory();
    }

    void UpdateHistory()
    {
        getSpr("HIS_TEXT").Info.Text = String.Empty;
        for( int i = nowLine; i < his.Count; i++) {
            getSpr("HIS_TEXT").Info.Text += (string)his[i];
        }
    }
}
