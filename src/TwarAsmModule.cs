using UnityEngine;

// デリゲートの定義
public delegate bool ScriptFunc( string argv );

// アーカイブレコード情報の構造体
public struct TRec
{
    public string   fname;  // ファイル名
    public int      size;   // ファイルのサイズ
    /// <summary>
    /// Both int, so an entry past 2,147,483,647 bytes cannot be described.
    /// </summary>
    public int      offset; // オフセット
};
