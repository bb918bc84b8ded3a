using UnityEngine;

// ゲームの状態
public enum eGAMEMODE
{
    // ロゴ画面
    GM_LOGO,
    // タイトルメニュー
    GM_TITLEMENU,
    // キャラクター選択
    GM_CHARASELECT,
    // 盤面
    GM_GAMEBOARD,
    // サイコロを振る演出
    GM_ROLLDICE,
    // ｾｰﾌﾞ･ﾛｰﾄﾞ画面
    GM_SAVELOAD,
    // ｺﾝﾌｨｸﾞ(CONFIG)
    GM_CONFIG,
    // ﾁｭｰﾄﾘｱﾙ
    GM_TUTORIAL,
    // AdventureMode
    GM_ADV,
    /// <summary>
    /// Values are implicit; adding a mode above GM_BROWSEAREA moves it off the 13 noted below.
    /// </summary>
    GM_ASKPURCHASE,
    GM_ASKWHICH,
    GM_DISPSERIF,
    // おみくじ
    GM_MIKUJI,
    // ステータス画面（13）
    GM_BROWSEAREA,
    GM_YSENODLG,
    GM_OKDLG,
    GM_LABEL,
    GM_SRF,

    GM_KORIN,               // 小輪システム
    GM_SYSDLG,
    GM_HISTORY,

    GM_REDIST,              // 再分配中
    GM_TWITTERDLG,          // ｏＡｕｔｈ
    GM_SERVERDLG,           // サーバ指定ダイアログ

    GM_LOBBY,               // ロビー
    GM_COMMPNL,               // 交信パネル
    GM_PARTYPNL,            // パーティパネル
    GM_MEMBER,              // メンバー一覧

    GM_NEGO,                // 交渉中

    PNL_SERVER1,            // サーバーステータスパネル
    PNL_SERVER2,            // サーバーステータスパネル
    PNL_SERVER3,            // サーバーステータスパネル
    PNL_SERVER4,            // サーバーステータスパネル


    /// <summary>
    /// MAX_GM is 33, the number of modes before it.
    /// </summary>
    MAX_GM,                 // ゲームモード 要素数
    /// <summary>
    /// GM_USR shares 33, so user-defined modes are numbered from MAX_GM upward.
    /// </summary>
    GM_USR = MAX_GM,        // ユーザ定義のゲームモード

}
