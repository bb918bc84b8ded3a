using UnityEngine;

// デリゲートの定義
public delegate bool ScriptFunc( string argv );
