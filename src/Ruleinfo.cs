//要素数の定義
public enum eGB_Const
{
    /// <summary>
    /// MAX_ITEMTYPE = 18 matches the 18 members of eItem, None included.
    /// </summary>
    MAX_ITEM = 4,   // Itemの最大要素数
    MAX_MIKUJI = 12,
    MAX_STREET = 12,//同上
    MAX_ITEMTYPE = 18,
}

// ゲームデータの保存・表示
enum eGK_Const
{
    MAX_ITEM = 4,
}

// 一定値の定義
public enum eDefaultInfo
{
    MapWidth = 16,
    MapHeight = 9,
    StartPlace = 0,
}

enum eLOGO_STEP
{
    // ロゴ出す
    lsDISP_LOGO,
    lsWAIT_LOGO,
    lsERASE_LOGO,

    // 注意文出す
    lsDISP_WARNING,
    lsWAIT_WARNING,
    lsERASE_WARNING,

    // 映像流す
    lsPLAY_MOVIE,
    lsWAIT_MOVIE,

    lsQUIT_LOGO,
}


enum eLOGO_TIME
{
    /// <summary>
    /// All three times are 1000, so these members share one value and ToString on 1000 cannot tell
    /// them apart.
    /// </summary>
    LT_FADEIN = 1000,
    LT_WAIT = 1000,
    LT_FADEOUT = 1000,

}

// タイトルの種類
enum TTL_MODE
{
    FULL = 0,
    FULL_GAME,
    FREE,
    SYSTEM,
}

// チュートリアルの定数
enum eTUTORIAL_CONST
{
    PAGEMAX = 10,
}
