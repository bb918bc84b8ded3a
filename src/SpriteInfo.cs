/*
 * Holds one sprite's layout, texture cell, color, button, animation, blink, value and font fields.
 * Clear sets the defaults that every new instance starts from.
 */
using UnityEngine;
using System;

public class SpriteInfo
{
	public string Name;

	public string File;

	public string Text;

    public string Window;

    public eSpriteType Type;

	public int X;
	public int Y;
	public int Z;

    public int U;
    public int V;

    public int UW;
    public int VH;

    public int Width;
    public int Height;

    public int Col;
    public int CellWidth;
    public int CellHeight;

    public int Cell;
    public float scaleU;
    public float scaleV;

    public float Alpha;
    public float Red;
    public float Green;
    public float Blue;

	public float Affiliation;

	public bool PixelCheck;
	public bool thruInput;
	public bool Enabled;
	public bool Visible;
	public bool Toggled;
	public bool AlphaBlending;

	public bool Blinking;
	public bool Blinked;
	public float blinkSpan;
	

    public string Parent;

    /// <summary>
    /// Origin inherited from the parent, set by Sprite.updateChildPosition; this sprite passes rx+X
    /// and ry+Y on to its own children.
    /// </summary>
    public int rx;
	public int ry;

    public int AnimPos;
    public int AnimCount;
	public float AnimSpeed;
	public bool AnimLooped;

	public eButtonState ButtonStat;

	public eGAMEMODE egm;

	public float Value;
	public float MinValue;
	public float MaxValue;
	public float Speed;

	public eFONTSIZE FontHeight;
	public float m_starttime;
	public int m_nowCount;

	public eFontEffect FontEffect;

	/// <summary>
	/// Strips the suffix after the last '#': "Btn_OK#3" gives "Btn_OK". A name without '#',
	/// including the empty default, is returned as it is.
	/// </summary>
	public string getName() {
		int i = Name.LastIndexOf("#");
		return i < 0 ? Name : Name.Substring(0,i);
	}

	/// <summary>
	/// Copies the channels one by one, each in the 0 to 1 range used by UnityEngine.Color.
	/// </summary>
	public void setColor(Color c) {
		Alpha = c.a;
		Red = c.r;
		Green = c.g;
		Blue = c.b;
	}

	public SpriteInfo()
	{
		Clear();
	}

	/// <summary>
	/// Resets to an invisible plain sprite that is opaque white, with scale 1 and one column. Z,
	/// Enabled, Blinked, blinkSpan, the Value range and the font fields are not touched, so a
	/// reused instance keeps them.
	/// </summary>
	public void Clear()
	{
		Name = string.Empty;
		Text = string.Empty;
		File = string.Empty;
		Parent = string.Empty;
		Window = string.Empty;

		Type = eSpriteType.ST_PLANE;

		X=0;
		Y=0;
		U=0;
		V=0;
		UW=0;
		VH=0;
		Width=0;
		Height=0;
		// Col starts at 1, so a sprite without a cell sheet counts as a single column.
		Col=1;
		Cell = 0;
		CellWidth = 0;
		CellHeight = 0;

		Alpha = 1.0f;
		Red = 1.0f;
		Green = 1.0f;
		Blue = 1.0f;

		scaleU = 1.0f;
		scaleV = 1.0f;

		AlphaBlending = false;

		Blinking = false;
		Visible = false;
		PixelCheck = false;
		thruInput = false;

		rx = 0;
		ry = 0;

		AnimCount = 0;
		AnimLooped = false;
		AnimPos = 0;
		AnimSpeed = 0.0f;

		egm = eGAMEMODE.MAX_GM;

		Affiliation = 0.0f;

		ButtonStat = eButtonState.NORMAL;

		Toggled = false;
	}
}
