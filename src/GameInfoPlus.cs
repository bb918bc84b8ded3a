/*
 * Defines the game-flow states and GameInfo, a serializable snapshot of turn, user, mode, script
 * line, status and several ArrayLists; the XML attributes tell XmlSerializer the element types of
 * the player and area lists.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Xml.Serialization;

// ゲームの進行状態
public enum eGameStatus
{
    PrepareTurn = 0,
    ScriptProcess,
    WaitCommand,
    Progress,
    DiceRoll,
    AskingWhich,
    AskingPurchase,
    AskingForSale,
    AskingEarthquake,
    Browsing,
    SelectRelease,
    CheckPushing,
    EndTurn,
    AskFirst,
    AskSecond,
    AskRelease,
    AskReturnTitle,
    AskGameOver,
    MsgRelease,
    MsgReleaseByPushing,
    MsgReleaseAllCheck,
    MsgSelectArea,
    MsgSelectStreet,
    AdvPrepareTurn,
    AdvProgressing,
    AdvStopped,
    AdvCollisioned,
    AdvPurchased,
    AdvPyramided,
    AdvPaid,
    AdvDroppedout,
    AdvWin,
    Wait,
    WaitEffect,
    CheckAllPower,
    SelectArea,
    SelectStreet,
    ItemShop,
    WinLabel,
    GameWin,
    GameLose,
    AskForceWinkle,
    NegoOpen,
    NegoSelectArea,
    NegoMsgOffer,
    NegoMsgAccept,
    NegoMsgRefuse,
    NegoSelecting,
    AdvTrade,
    AfterProgress,
    AdvLose,
    AfterLose,
}

/// <summary>
/// GameInfo is a struct, so copying it copies the numbers and status, but the ArrayList fields
/// still point at the same lists; a default instance has stat PrepareTurn (0) and null lists.
/// </summary>
[Serializable]
public struct GameInfo
{
    public int nowTurn;
    public int userID;
    public int gameMode;
    public int advLine;
    public eGameStatus stat;

    [XmlArrayItem(typeof(PlayerInfo))]
    public ArrayList entryInfo;

    [XmlArrayItem(typeof(AreaInfo))]
    public ArrayList areaInfo;
    public ArrayList valueTableKey;
    public ArrayList valueTableValue;
    public ArrayList mikujiCost;
    public ArrayList itemCost;
    public ArrayList SubStack;
    public ArrayList SwitchStack;

    public string SaveComment;

}
