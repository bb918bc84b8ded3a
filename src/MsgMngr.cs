/*
 * Constants for save pages and slots, inline text commands, font sizes and effects, and packed
 * text-attribute flags.
 */
using UnityEngine;

public enum eSaveStat
{
    SAVE = 0,
    OVERWRITE,
    LOAD,
}

public enum eSaveConst
{
    MaxPage = 0x4,         //最大４ぺーじまで
    SlotInPage = 0x8,      //1ぺーじあたり8保存
    MaxSlot = 0x20,        //合計32保存
}

public enum eMLCommand
{
    MLCMD_NONE = -1,

    MLCMD_LF,
    MLCMD_FONT,
    MLCMD_BOLD,
    MLCMD_ITALIC,

    MLCMD_MAX,
}

// フォントの高さ
public enum eFONTHEIGHT
{
    SMALL = 12,
    NORMAL = 16,
    LARGE = 24,
    HUGE = 32,
}

// フォントサイズの種類
public enum eFONTSIZE
{
    FS_SMALL = 0,
    FS_NORMAL,
    FS_LARGE,
    FS_HUGE,
    FS_MAX,
}

// 文字の装飾
public enum eFontEffect
{
    NONE = 0,
    OUTLINE,
    SHADOW,
}

// 文字の属性
enum eTEXTATTRIBUTE
{
    /// <summary>
    /// Attributes share one int: bit 0 is line feed, mask 0x06 is style and mask 0x38 is size.
    /// TA_HUGE 0x18 is SMALL|LARGE, so mask before comparing; for example 0x1A &amp; 0x38 = 0x18 is
    /// huge, and 0x1A &amp; 0x06 = 0x02 is bold.
    /// </summary>
    TA_LINEFEED = 0x01,
    TAMASK_FEED = 0x01,
    TA_BOLD = 0x02,
    TA_ITALIC = 0x04,
    TAMASK_STYLE = 0x06,
    TA_SMALL = 0x08,
    TA_LARGE = 0x10,
    TA_HUGE = 0x18,
    TAMASK_SIZE = 0x38,
}
