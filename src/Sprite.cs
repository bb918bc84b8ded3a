/*
 * Pairs a texture with its SpriteInfo and holds the sprite's input callbacks together with its
 * drag, particle and child-position state.
 */
using UnityEngine;
using System;
using System.Collections;

public class Sprite
{
	public SpriteInfo Info;

	public Texture2D Texture;

	public delegate bool _OnClick(object obj);
	public delegate bool _OnMouseHover(object obj);
	public delegate bool _OnMouseMove(object obj);
	public delegate bool _OnMouseOut(object obj);
	public delegate bool _OnButtonDown(object obj);
	public delegate bool _OnButtonUp(object obj);

	public delegate void trig(object obj);

	public bool getEnabled() {
		return Info.Enabled;
	}

	/// <summary>
	/// For button sprites, enabling also sets the visual state: NORMAL when on, DISABLED when off.
	/// Other types only change Enabled.
	/// </summary>
	public void setEnabled(bool tf) {
		Info.Enabled = tf;
		if (Info.Type == eSpriteType.ST_BUTTON) {
			if (tf) {
				Info.ButtonStat = eButtonState.NORMAL;
			} else {
				Info.ButtonStat = eButtonState.DISABLED;
			}
		}
	}

	public bool bDrag;
	public Vector3 DragPos;


	public float _animetime;

	public bool bAutoMove;
	public int dx, dy;
	public Vector3 vec;
	public float LifeTime = 1.0f;
	public float DerivedTime;
	public bool bVanish;
	public bool ModeVisible;

	[NonSerialized]
	public GameMode _gm;

	public bool nodelete;

	public Sprite() {
		ModeVisible = true;
	}

	/// <summary>
	/// Starts automatic motion: it records the start time, lifetime and vanish flag. It also picks
	/// a direction of length 100 by turning the right vector about the Y axis by a whole number of
	/// degrees from 0 to 359.
	/// </summary>
	public void setParticle( int _dx, int _dy, float life ) {

		bAutoMove = true;
		DerivedTime = Time.time;
		LifeTime = life;
		vec = Quaternion.Euler( 0, UnityEngine.Random.Range( 0, 360 ), 0 ) * Vector3.right * 100.0f;
		Debug.Log("vec =" + vec);
		bVanish = true;
		dx = _dx;
		dy = _dy;
	}

	public ArrayList ChildList = new ArrayList();

	/// <summary>
	/// Stores the parent's origin in rx and ry, then passes this sprite's own origin, rx+X and
	/// ry+Y, down to its children. For example, a parent with origin 0,0 and X 10 gives its child
	/// rx 10; a grandchild under a child with X 5 gets 15.
	/// </summary>
	public void updateChildPosition( int _x, int _y ) {
		Info.rx = _x;
		Info.ry = _y;
		foreach(Sprite chl in ChildList) {
			chl.updateChildPosition( Info.rx + Info.X, Info.ry + Info.Y );
		}
	}
	
	/// <summary>
	/// Pushes the stored origin down again without changing rx or ry, for use after X or Y has
	/// changed.
	/// </summary>
	public void updateChildPosition() {
		foreach(Sprite chl in ChildList) {
			chl.updateChildPosition( Info.rx + Info.X, Info.ry + Info.Y );
		}
	}
	
	public bool isActive() {
		return Info.Enabled & Info.Visible;
	}

	public void setScale( int w, int h ) {
		Info.UW = w;
		Info.VH = h;
		// The scale is the source size over the drawn size: Width 64 drawn with UW 32 gives 2.0.
		Info.scaleU = (float)Info.Width / Info.UW;
		Info.scaleV = (float)Info.Height / Info.VH;
	}
	public void setScale(float w, float h)
	{
		// The factors multiply the texture's own size and are truncated to int, so a 100-pixel
		// texture at 0.5 gives UW 50. Texture must be set first.
		Info.UW = (int)(Texture.width * w);
		Info.VH = (int)(Texture.height * h);
		Info.scaleU = (float)Info.Width / Info.UW;
		Info.scaleV = (float)Info.Height / Info.VH;
	}
	

	public _OnClick OnLClick;
	public _OnClick OnRClick;
	public _OnMouseHover OnMouseHover;
	public _OnMouseOut OnMouseOut;
	public _OnButtonDown OnLButtonDown;
	public _OnButtonUp OnLButtonUp;
	public _OnButtonDown OnRButtonDown;
	public _OnButtonUp OnRButtonUp;
	public _OnMouseMove OnMouseMove;
	public trig OnBlinked;
}
