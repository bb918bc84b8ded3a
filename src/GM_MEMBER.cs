/*
 * A text entry dialog with two uses: setMEMBER asks for the player name, and setHOST asks for a
 * table name and a comment. Btn_OK writes the text into sysInfo, saves it with SysSaveData and
 * removes the mode, so the caller reads the new values once the mode returns. Space or Escape also
 * close the dialog while Btn_OK is visible, but they write and save nothing.
 */
using System;
using UnityEngine;

public class GM_MEMBER : GameMode
{
    /// <summary>
    /// Set by whichever setter is called after the overlay opens; if neither is called it stays 0,
    /// the name mode.
    /// </summary>
    int mode;
    // 0 : MEMBER
    // 1 : HOST
    
    public GM_MEMBER() { UID = (int)eGAMEMODE.GM_MEMBER; }
    
    public override void OnStart()
    {
    }
    
    public override void OnUpdate() {
        if ( Input.GetKey( KeyCode.Space) && getSpr("Btn_OK").Info.Visible) RemoveMode();
        if ( Input.GetKey( KeyCode.Escape) && getSpr("Btn_OK").Info.Visible) RemoveMode();
    }
    
    public override void OnLClick(object obj) {
        Sprite spr = (Sprite)obj;
        switch( spr.Info.getName()) {
        case "Btn_OK":
            // Mode 0 stores only the name; mode 1 stores the table name and the comment.
            switch( mode)
            {
            case 0:
                gameMgr.sysInfo.UserName = getSpr( "EDIT_MEMBER").Info.Text;
                break;
            case 1:
                gameMgr.sysInfo.TableName = getSpr( "EDIT_MEMBER").Info.Text;
                gameMgr.sysInfo.TableExplain = getSpr( "EDIT_COMMENT").Info.Text;
                break;
            }
            ((TOHOPOLY)gameMgr).SysSaveData();
            RemoveMode();
            break;
        default:
            break;
        }
    }
    
    public void setMEMBER( string s)
    {
        mode = 0;
        getSpr( "TXT_MEMBER").Info.Text = "幻想入りする人の名前";
        getSpr( "TXT_MEMBER").Info.FontHeight = eFONTSIZE.FS_NORMAL;
        getSpr( "EDIT_MEMBER").Info.Text = s;
        getSpr( "EDIT_MEMBER").Info.FontHeight = eFONTSIZE.FS_NORMAL;
        getSpr( "BG_MEMBER").Info.Visible = true;
        getSpr( "TXT_MEMBER").Info.Visible = true;
        getSpr( "EDIT_MEMBER").Info.Visible = true;
        // The comment row is hidden, since a name needs only one field.
        getSpr( "BG_COMMENT").Info.Visible = false;
        getSpr( "TXT_COMMENT").Info.Visible = false;
        getSpr( "EDIT_COMMENT").Info.Visible = false;
    }
    public void setHOST()
    {
        mode =1;
        getSpr( "TXT_MEMBER").Info.Text = "この幻想郷に名前をつけてください";
        getSpr( "TXT_MEMBER").Info.FontHeight = eFONTSIZE.FS_NORMAL;
        // The table name starts as the user name followed by a fixed suffix, and the comment
        // starts empty.
        getSpr( "EDIT_MEMBER").Info.Text = gameMgr.sysInfo.UserName+"の幻想郷";
        getSpr( "EDIT_MEMBER").Info.FontHeight = eFONTSIZE.FS_NORMAL;
        getSpr( "TXT_COMMENT").Info.Text = "コメント";
        getSpr( "TXT_COMMENT").Info.FontHeight = eFONTSIZE.FS_NORMAL;
        getSpr( "EDIT_COMMENT").Info.Text = String.Empty;
        getSpr( "EDIT_COMMENT").Info.FontHeight = eFONTSIZE.FS_NORMAL;
        getSpr( "BG_MEMBER").Info.Visible = true;
        getSpr( "TXT_MEMBER").Info.Visible = true;
        getSpr( "EDIT_MEMBER").Info.Visible = true;
        getSpr( "BG_COMMENT").Info.Visible = true;
        getSpr( "TXT_COMMENT").Info.Visible = true;
        getSpr( "EDIT_COMMENT").Info.Visible = true;
    }
}
