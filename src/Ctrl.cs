/*
 * Base class for GUI controls built from sprites: it holds the control's bounds, the sprite table
 * and the sprite manager set from outside, the enabled and visible flags, and an OnChange
 * callback. Subclasses override RegistSpr to bind named sprites to a role, and override the
 * virtual scene and mouse hooks, which do nothing here.
 */
using UnityEngine;
using System.Collections;
using TohoPolyEnum;

public class Ctrl {
	public delegate void _OnChange(object obj);
	public int Left;
	public int Top;
	public int Width;
	public int Height;
	/// <summary>
	/// Maps each registered sprite name to its eCtrl role; a later registration under the same name
	/// overwrites the earlier role.
	/// </summary>
	public Hashtable parts = new Hashtable ();
	/// <summary>
	/// Lookup table from sprite name to Sprite, filled by setSpr; subclasses read it in RegistSpr,
	/// so setSpr must come first.
	/// </summary>
	protected Hashtable spr;
	protected GUISpriteManager SM;
	public bool Enabled;
	public bool Visible;
	public _OnChange OnChange;
	
	public Ctrl () {
		Enabled = true;
		Visible = true;
	}
	
	/// <summary>
	/// A control counts as active only when it is both enabled and visible.
	/// </summary>
	public bool isActive(){ return Enabled && Visible; }
	
	//Hashtableをそのまま貰ってくるだけ
	public void setSpr ( Hashtable s )
	{
		spr = s;
	}
	public void setSM( GUISpriteManager sm )
	{
		SM = sm;
	}
	
	public virtual void RegistSpr ( string sname, eCtrl usage )
	{
		parts [sname] = usage;
	}

	//必要なら描画時に起動してもらう
	public virtual void DoUpdate() {
	}
	
	///////////////////////////////////////////////////
	//各シーンを継承して書くメソッド・

	//フェードアウト時に呼び出される。画面の消えない部分書くのに使う
	public virtual void OnFade()
	{
	}
	
	//シーン起動時に呼び出される。
	public virtual void OnStart()
	{
	}
	
	//画面が更新されるたび呼び出される
	public virtual void OnUpdate()
	{
	}
	
	///////////////////////////////////////////////////

	//マウス左ボタンが押されしとSpriteから呼び出し
	public virtual void OnLButtonDown(object obj)
	{
	}
	public virtual void OnLButtonUp(object obj)
	{
	}
	public virtual void OnRButtonDown(object obj)
	{
	}
	public virtual void OnRButtonUp(object obj)
	{
	}
	public virtual void OnLClick(object obj)
	{
	}
	public virtual void OnRClick(object obj)
	{
	}
	public virtual void OnDrag(object obj)
	{
	}
	public virtual void OnDrop(object obj)
	{
	}
	public virtual void OnWheelUp(object obj)
	{
	}
	public virtual void OnWheelDown(object obj)
	{
	}
	public virtual void OnTouch(object obj)
	{
	}
}
