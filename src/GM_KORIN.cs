/*
 * A shop mode that draws four different items at random from ids 1 to 17 and shows each one's
 * icon, description cell and cost. setMPower then disables any item costing more than the given
 * power. Hovering an affordable item moves ItemCursor onto it, and clicking an item moves
 * SelectCursor there and enables Btn_OK. OK returns the chosen item id through
 * gameMgr.returnValue, while Btn_Exit or Escape return 0. setMPower reads itemList, so it must
 * follow OnStart.
 */
using System;
using System.Collections;
using UnityEngine;

public class GM_KORIN : GameMode
{
	public GM_KORIN() { UID = (int)eGAMEMODE.GM_KORIN; }

    /// <summary>
    /// 1-based slot of the clicked item, read by Btn_OK as itemList[selindex-1]. Btn_OK stays
    /// disabled until a click sets it.
    /// </summary>
    int selindex = -1;
    int[] itemList = new int[4];
    /// <summary>
    /// Maps an item id to the cell of its description text.
    /// </summary>
    int[] itemText = new int[18];

    /// <summary>
    /// Power set by setMPower; hover compares item costs against it.
    /// </summary>
    int MPower;

    public override void OnStart()
	{
        ArrayList itemLot = new ArrayList();
        for ( int i = 0; i < 18; i++)
        {
            itemLot.Add( i);
        }
        //----------------------
        // アイテムを乱数で選ぶ
        //----------------------
        for ( int i = 0; i < 4; i++)
        {
            // With a lower bound of 1, position 0 is never drawn. Only positions 1 and up are ever
            // removed, so that position always holds item 0 and item 0 is never offered. Removing
            // each pick keeps the four items distinct: 17 choices, then 16, 15 and 14.
            int num = UnityEngine.Random.Range( 1, itemLot.Count);
            itemList[ i] = (int)itemLot[ num];
            itemLot.RemoveAt( num);
            Debug.Log( "ItemSet:" + itemList[ i]);
        }
        //------------------
        // テキスト表示分け
        //------------------
        itemText[ 1] = 0;
        // Ids 1 to 5 each have their own text cell, ids 6 to 16 share cell 5, and id 17 uses cell
        // 6.
        itemText[ 2] = 1;
        itemText[ 3] = 2;
        itemText[ 4] = 3;
        itemText[ 5] = 4;
        for ( int i = 6; i <= 16; i++)
        {
            itemText[ i] = 5;
        }
        itemText[ 17] = 6;
        
        getSpr( "ItemIcon1").Info.Cell = itemList[ 0];
        getSpr( "ItemIcon2").Info.Cell = itemList[ 1];
        getSpr( "ItemIcon3").Info.Cell = itemList[ 2];
        getSpr( "ItemIcon4").Info.Cell = itemList[ 3];

        getSpr( "ItemText1").Info.Cell = itemText[ itemList[ 0]];
        getSpr( "ItemText2").Info.Cell = itemText[ itemList[ 1]];
        getSpr( "ItemText3").Info.Cell = itemText[ itemList[ 2]];
        getSpr( "ItemText4").Info.Cell = itemText[ itemList[ 3]];
        
        // Costs come from gi.itemCost, indexed by item id.
        getSpr( "ItemCost1").Info.Text = ((TOHOPOLY)gameMgr).gi.itemCost[ itemList[ 0]].ToString();
        getSpr( "ItemCost2").Info.Text = ((TOHOPOLY)gameMgr).gi.itemCost[ itemList[ 1]].ToString();
        getSpr( "ItemCost3").Info.Text = ((TOHOPOLY)gameMgr).gi.itemCost[ itemList[ 2]].ToString();
        getSpr( "ItemCost4").Info.Text = ((TOHOPOLY)gameMgr).gi.itemCost[ itemList[ 3]].ToString();
        getSpr( "ItemCost1").Info.FontHeight = eFONTSIZE.FS_NORMAL;
        getSpr( "ItemCost2").Info.FontHeight = eFONTSIZE.FS_NORMAL;
        getSpr( "ItemCost3").Info.FontHeight = eFONTSIZE.FS_NORMAL;
        getSpr( "ItemCost4").Info.FontHeight = eFONTSIZE.FS_NORMAL;

        getSpr( "ItemIcon1").OnMouseHover = ItemOnHover;
        getSpr( "ItemIcon2").OnMouseHover = ItemOnHover;
        getSpr( "ItemIcon3").OnMouseHover = ItemOnHover;
        getSpr( "ItemIcon4").OnMouseHover = ItemOnHover;
        getSpr( "ItemText1").OnMouseHover = ItemOnHover;
        getSpr( "ItemText2").OnMouseHover = ItemOnHover;
        getSpr( "ItemText3").OnMouseHover = ItemOnHover;
        getSpr( "ItemText4").OnMouseHover = ItemOnHover;

        getSpr("Btn_OK").setEnabled( false);
    }

    public override void OnUpdate()
	{
        if ( Input.GetKey( KeyCode.Escape) && getSpr("Btn_Exit").Info.Visible)
        {
            gameMgr.returnValue.Value = 0;
            RemoveMode();
        }
    }

    public override void OnLClick(object obj)
	{
        Sprite spr = (Sprite)obj;
        Debug.Log( spr.Info.Name);
        switch( spr.Info.getName())
        {
            case "Btn_OK":
                // selindex is at least 1 here, because only an item click enables Btn_OK.
                gameMgr.returnValue.Value = itemList[ selindex-1];
                RemoveMode();
                break;
            case "Btn_Exit":
                gameMgr.returnValue.Value = 0;
                RemoveMode();
                break;
            default:
                break;
        }
        
        // Catches every sprite whose name begins with Item. The digit after the 8-character prefix
        // is the slot, so ItemText3 gives 3.
        if ( spr.Info.Name.IndexOf( "Item") == 0)
        {
            // Btn_OKの有効化と
            // カーソル位置の移動
            int index = int.Parse( spr.Info.getName().Substring( 8));
            getSpr("SelectCursor").Info.Visible = true;
            getSpr("SelectCursor").Info.X = getSpr("ItemIcon"+index).Info.X;
            getSpr("SelectCursor").Info.Y = getSpr("ItemIcon"+index).Info.Y;
            selindex = index;
            getSpr("Btn_OK").setEnabled( true);
        }
    }
    public bool ItemOnHover( object obj)
    {
        // ItemIconXとItemTextXに
        // OnMouseHoverを設定している
        Sprite spr = (Sprite)obj;
        // ItemIcon2 and ItemText2 both give slot 2, and the cost is then looked up through
        // itemList[slot-1].
        int index = int.Parse( spr.Info.getName().Substring( 8));
        ArrayList itemCost = ((TOHOPOLY)gameMgr).gi.itemCost;
        // The cursor moves only when MPower covers the cost; otherwise it stays where it was.
        if ( MPower >= (int)itemCost[ itemList[ index - 1]])
        {
            getSpr("ItemCursor").Info.Visible = true;
            getSpr("ItemCursor").Info.X = getSpr("ItemIcon"+index).Info.X;
            getSpr("ItemCursor").Info.Y = getSpr("ItemIcon"+index).Info.Y;
        }
        return true;
    }
    public void setMPower( int mp)
    {
        MPower = mp;
        getSpr("Power").Info.Text = MPower.ToString();
        getSpr("Power").Info.FontHeight = eFONTSIZE.FS_NORMAL;
        // An item that costs more than mp, such as cost 300 with mp 250, has its icon and text
        // disabled. Cheaper items are left as they were, so a later call with more power does not
        // enable them again.
        for ( int i = 0; i < 4; i++)
        {
            ArrayList itemCost = ((TOHOPOLY)gameMgr).gi.itemCost;
            string val = itemCost[ itemList[ i]].ToString();
            if ( int.Parse( val) > mp)
            {
                // 読み込んだ購入予定アイテムと
                // 所持金の額からアイコンを
                // 押せなくする
                Debug.Log( "Item:" + itemList[ i] + "cost=" +val);
                getSpr( "ItemIcon"+(i+1)).setEnabled( false);
                getSpr( "ItemText"+(i+1)).setEnabled( false);
            }
        }
    }
}
