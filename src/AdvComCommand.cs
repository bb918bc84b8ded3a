/*
 * Declares the adventure-script vocabulary: command kinds, run states, comparison and assignment
 * operators, trigger events, variable indexes, and plain structs for a script row, a return value,
 * a two-language message and a set of template lines; none of these types has methods.
 */
using UnityEngine;

public enum AdvCom
{
    MSG = 0,
    WAIT,
    SE,
}

// アドベンチャーの進行状態
public enum eAdvMode
{
    HALT = 0,
    PROCESS,
    DISPSTD,
    DISPSERIF,
    WAITTIME,
    WAITUSER,
}

// 比較・代入の種類
public enum eEquMode
{
    NONE = -1,
    START = 0,
    END,
    EQ,
    NOT_EQ,
    EQ_SMALL,
    EQ_LARGE,
    /// <summary>
    /// LET restarts numbering at 50, so the assignment kinds (50 to 52) sit apart from the
    /// comparison kinds (0 to 5) and from NONE (-1).
    /// </summary>
    LET = 50,
    SMALL,
    LARGE,
}

// スクリプトの起動条件
public enum eTrigger
{
    TRIG_TurnStart = 0,
    TRIG_Buy,
    TRIG_Pyramiding,
    TRIG_Paying,
    TRIG_Collidered,
    TRIG_Through,
    TRIG_Stop,
    TRIG_Dropout,
    TRIG_Win,
    TRIG_Lose,
}

// 整数変数
public enum eIntVar
{
    IsPyramided = 0,
    SumPayment,
    RoundNum,
    MaxAsset,
    MinAsset,
    /// <summary>
    /// PlayNum jumps to 100, while the earlier variables are numbered 0 to 4.
    /// </summary>
    PlayNum = 100,
}

// 実数変数
public enum eFloatVar
{
    MoveWait = 0,
}

public struct ReturnValue
{
    public eGAMEMODE From;
    public string sprName;
    public int Value;
    public int Value2;
};

public struct AdvSrfInfo
{
    public string Label;
    public string Com;
    public string Para;
    public string Std1;
    public string Std2;
    public string Std3;
    public string Talker;
    public string Msg;
};

public struct LangMsg
{
    public msg ID;
    public string Japanese;
    public string English;
};

public struct TmplSrfInfo
{
    public string START1;
    public string START2;
    public string BUY1;
    public string BUY2;
    public string NOTBUY1;
    public string NOTBUY2;
    public string PAID;
    public string LOSE;
    public string ITEMBUY;
    public string ITEMNOTBUY;
}
