/*
 * UI constants: sprite kinds, button states, scrollbar parts, slider directions, mouse buttons,
 * and a small input struct.
 */
using UnityEngine;

// スプライトの種類
public enum eSpriteType
{
    ST_PLANE = 0,
    ST_BUTTON,
    ST_TEXT,
    ST_EDIT,
    ST_WINDOW,
    ST_VSCR,
    /// <summary>
    /// ST_MAX (6) counts the sprite kinds, and MS_MAX below (5) counts the mouse buttons.
    /// </summary>
    ST_MAX,
}

// ボタンの状態
public enum eButtonState
{
    NORMAL = 0,
    HOVERED,
    DOWN,
    DISABLED,
}

// スクロールバーの部品
public enum eCtrl
{
    BG = 0,
    Slider,
}

// スライダーの向き
public enum eSlider
{
    Horizontal = 0,
    Vertical,
}

// マウスボタン
public enum eMouseButtonStat
{
    MSL = 0,
    MSR,
    MSC,
    MSX1,
    MSX2,
    MS_MAX,
}

public struct strInput
{
    private Vector2 Pos;
    private SpriteInfo spr;
}
