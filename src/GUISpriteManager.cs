/*
 * Keeps a set of named sprites and draws them with Unity's immediate-mode GUI, scaling design
 * coordinates by rateW and rateH. Every sprite is held twice: spr maps its name to it for lookup,
 * and sprOrder keys it by zero-padded Z plus name so iteration runs back to front. DoGUI walks
 * sprOrder upward each call, advancing auto-moves and frame animations as it draws, while
 * GetTopSprite walks it downward to find the front-most sprite under a point. Registering and
 * deleting must touch both collections together, and texture entries in texCtrl's list are dropped
 * separately.
 */
using System.Collections;
using UnityEngine;
using System.IO;

public class GUISpriteManager {
    public float rateW;
    public float rateH;
    public int idWidth;
    public int idHeight;
    public float alpha = 1.0f;
	public Hashtable spr = new Hashtable();
	public SortedList sprOrder = new SortedList();
    public Texture2D samp;
    public Font[] font;
    /// <summary>
    /// Font pixel sizes indexed by the font-size enum; ST_EDIT sprites read their size from here.
    /// </summary>
    public int[] fontHeight = new int[(int)eFONTSIZE.FS_MAX];
    public string DebugLine = null;
    public Rect ScreenRect;
	
	public TextureCtrl texCtrl = new TextureCtrl();
	
	public GUISpriteManager() 
	{
		alpha = 1f;

        fontHeight[0] = (int)eFONTHEIGHT.SMALL;
        fontHeight[1] = (int)eFONTHEIGHT.NORMAL;
        fontHeight[2] = (int)eFONTHEIGHT.LARGE;
        fontHeight[3] = (int)eFONTHEIGHT.HUGE;
    }
	
	/// <summary>
	/// Z is padded to six digits so that, for Z from 0 to 999999, string order follows Z: Z 12 and
	/// name "btn" give "000012btn", which sorts before "000100a". Removal rebuilds this key from
	/// the current Z, so Z must not change while a sprite is registered.
	/// </summary>
	public string MakeSprOrderName(Sprite s){
		return s.Info.Z.ToString("000000") + s.Info.Name;
	}
	
	/// <summary>
	/// A name already in spr is replaced there; the return value is always -1.
	/// </summary>
	public int CreateSprite(Sprite si)
	{
		spr[si.Info.Name] = si;
		sprOrder[MakeSprOrderName( si )] = si;
		return -1;
	}
	
	public Sprite DuplicateSprite(Sprite si, string newName)
	{
		// A new sprite with a copy of the info and the same texture; the one passed in is kept.
		Sprite rslt_spr = new Sprite();

		rslt_spr.Info = new SpriteInfo();
		// Each public field value is copied across, so fields of reference type end up shared by
		// both sprites.
		foreach(System.Reflection.FieldInfo f in typeof(SpriteInfo).GetFields()) f.SetValue(rslt_spr.Info, f.GetValue(si.Info));
		rslt_spr.Texture = si.Texture;
		rslt_spr.Info.Name = newName;
		
		// スプライトの登録
		CreateSprite( rslt_spr );
		
		return rslt_spr;
	}
	
	/// <summary>
	/// Comparisons are strict, so rectangles that only share an edge do not overlap.
	/// </summary>
	public bool OverlapRect(Rect Rect1, Rect Rect2) {
		return Rect1.xMin < Rect2.xMax && Rect1.xMax > Rect2.xMin && 
	    		Rect1.yMin < Rect2.yMax && Rect1.yMax > Rect2.yMin;
	}
	
	
	public void DoGUI() {
		
		// sprOrder iterates in ascending key order, so lower Z is drawn first and later sprites
		// cover it.
		foreach(Sprite si in sprOrder.Values){
			if(!si.Info.Visible)
				continue;

			// モードレスであれば表示しない
			if(!si.ModeVisible)
				continue;
			
			if(si.bAutoMove){
				if(si.Info.X != si.dx || si.Info.Y != si.dy){

					// Rate is the fraction of LifeTime elapsed since DerivedTime; with LifeTime 2
					// and one second gone it is 0.5, and the step below is half of vec plus half
					// the remaining distance.
					float Rate = (Time.time - si.DerivedTime) / si.LifeTime;
					if(Rate < 1.0f){
					
						// Y travels in the vector's z component; the int casts truncate, so a step
						// under one pixel adds nothing that frame.
						Vector3 v2 = new Vector3((float)(si.dx - si.Info.X) , 0 , (float)(si.dy - si.Info.Y));
						Vector3 v1 = si.vec * (1.0f - Rate) + (v2 * Rate);
						si.Info.X += (int)v1.x;
						si.Info.Y += (int)v1.z;
					}
					else{
						si.Info.X = si.dx;
						si.Info.Y = si.dy;						
					}
				}else{
					// Reaching the destination ends the move; bVanish hides the sprite at that
					// moment.
					si.bAutoMove = false;
					if(si.bVanish)
						si.Info.Visible = false;
				}
			}

			int rx = si.Info.rx + si.Info.X;
			int ry = si.Info.ry + si.Info.Y;
			// Off-screen sprites are skipped only while AnimCount is zero, so an animating sprite
			// keeps advancing its frames out of view.
			if(!OverlapRect(new Rect(rx, ry, si.Info.Width,si.Info.Height), ScreenRect) && si.Info.AnimCount == 0)
				continue;
			
			Color col;
			float now;
			
			switch (si.Info.Type) {
			case eSpriteType.ST_PLANE:
				GUI.BeginGroup(new Rect(rx * rateW, ry * rateH, si.Info.Width * rateW, si.Info.Height * rateH));
				col = new Color(si.Info.Red,si.Info.Green,si.Info.Blue,si.Info.Alpha * alpha);
				GUI.color = col;
				if(si.Texture == null){
					Debug.Log(si.Info.Name + " Texture is null");
				} else {
					// The group clips to one cell, and the texture is shifted left and up so the
					// chosen cell (Cell plus AnimPos, row by row across Col columns) lands at the origin.
					GUI.DrawTexture(new Rect(-(si.Info.U + ((si.Info.Cell + si.Info.AnimPos) % si.Info.Col) * si.Info.CellWidth ) * rateW * si.Info.scaleU,
					                         -(si.Info.V + ((si.Info.Cell + si.Info.AnimPos) / si.Info.Col) * si.Info.CellHeight ) * rateH * si.Info.scaleV,
					                         si.Texture.width  * rateW * si.Info.scaleU,
					                         si.Texture.height * rateH * si.Info.scaleV), si.Texture);
				}

				GUI.EndGroup();
				now = Time.time;
				// A frame steps once AnimSpeed seconds have passed since the last step; the last
				// frame either wraps to 0 when looped or ends the animation by zeroing AnimCount
				// and hiding the sprite.
				if(si.Info.AnimCount > 0 && (now - si._animetime) > si.Info.AnimSpeed) {
					si._animetime = now;
					if(si.Info.AnimPos < si.Info.AnimCount - 1) {
						si.Info.AnimPos += 1;
					} else if (si.Info.AnimLooped){
						si.Info.AnimPos = 0;
					} else {
						si.Info.AnimCount = 0;
						si.Info.Visible = false;
					}
				}
				break;
				
			case eSpriteType.ST_BUTTON:
				// ButtonStat picks the cell directly, with no Cell offset: with Col 3, state 4
				// draws column 1 of row 1.
				int bno = (int)si.Info.ButtonStat;
				GUI.BeginGroup( new Rect( rx * rateW , ry * rateH , si.Info.Width *rateW, si.Info.Height *rateH));


				col = new Color(si.Info.Red,si.Info.Green,si.Info.Blue,si.Info.Alpha * alpha);
				GUI.color = col;
				if(si.Texture != null)
					GUI.DrawTexture(new Rect(-(si.Info.U + (bno % si.Info.Col) * si.Info.CellWidth ) * rateW * si.Info.scaleU , 
					                         -(si.Info.V + (bno / si.Info.Col) * si.Info.CellHeight) * rateH * si.Info.scaleV ,
					                         si.Texture.width  * rateW * si.Info.scaleU, 
					                         si.Texture.height * rateH * si.Info.scaleV), si.Texture);
				GUI.EndGroup();
				break;

			case eSpriteType.ST_TEXT:
                GUILayout.BeginArea(new Rect(rx * rateW , ry * rateH , si.Info.Width *rateW, si.Info.Height *rateH));
                TextDraw text = new TextDraw(si.Info.Text, font, si.Info.FontHeight, si.Info.Red, si.Info.Green, si.Info.Blue, (si.Info.Alpha * alpha));
                GUILayout.EndArea();
                break;

            case eSpriteType.ST_EDIT:
                GUILayout.BeginArea(new Rect(rx * rateW, ry * rateH, si.Info.Width * rateW, si.Info.Height * rateH));
                GUIStyle style = new GUIStyle();
                style.fontSize = fontHeight[(int)si.Info.FontHeight];
                // The text field's result is written back on every call, which is how typed text
                // persists.
                si.Info.Text = GUI.TextField(new Rect(0, 0, si.Info.Width * rateW, si.Info.Height * rateH), si.Info.Text, style);
                GUILayout.EndArea();
                break;


            case eSpriteType.ST_VSCR:
                 GUILayout.BeginArea(new Rect( rx * rateW , ry * rateH , si.Info.Width * rateW , si.Info.Height * rateH ) );
                 // MaxValue is passed as the top value, so the slider's maximum sits at the top;
                 // the result is stored back into Value.
                 si.Info.Value = GUI.VerticalSlider(new Rect (0 , 0, si.Info.Width * rateW , si.Info.Height * rateH) , si.Info.Value,si.Info.MaxValue,si.Info.MinValue);
                GUILayout.EndArea();
				
                break;


            }
        }
        
        // デバック表示
        if (Application.isEditor){
        	// In the editor only, DebugLine is shown in a 40-pixel box across the top, drawn after
        	// every sprite so it stays in front.
        	GUI.skin.font = font[1];
			GUI.Box(new Rect(0,0, Screen.width,40), DebugLine);
        }
    }
	
	/// <summary>
	/// Returns the highest-Z sprite under a screen point that is enabled, visible and not set to
	/// pass input through, or null when none is hit.
	/// </summary>
	public Sprite GetTopSprite(Vector3 pos){
		Sprite rslt_spr = null;
		for(int i = sprOrder.Count - 1; i >= 0  ; i--){
			Sprite si = (Sprite)sprOrder.GetByIndex(i);			

			if(si.Info.Enabled == false || si.Info.Visible == false || si.Info.thruInput == true)
				continue;

			// The point is brought into design coordinates: with rateW 2, a screen x of 300
			// becomes 150.
			float px = pos.x / rateW;
			float py = pos.y / rateH;

			// Bounds are half-open, so a point exactly on the right or bottom edge misses.
			if(si.Info.rx + si.Info.X <= px && px < si.Info.rx + si.Info.X + si.Info.Width && 
			   si.Info.ry + si.Info.Y <= py &&  py < si.Info.ry + si.Info.Y + si.Info.Height){
				//ピクセルチェック
				if(si.Info.PixelCheck == true){
					int sx = (int)px - (si.Info.rx + si.Info.X); //idx №毎のスプライトのX座標
					int sy = (int)py - (si.Info.ry + si.Info.Y); //idx №毎のスプライトのY座標
					// This samples the texel drawn at the sprite-local point: the U/V and cell offset
					// and the scale as in DoGUI, with the texture's rows running up from the bottom;
					// pixels that are not fully opaque let the hit fall through to sprites behind.
					int cell = si.Info.Type == eSpriteType.ST_BUTTON ? (int)si.Info.ButtonStat : si.Info.Cell + si.Info.AnimPos;
					int tx = si.Info.U + (cell % si.Info.Col) * si.Info.CellWidth + (int)(sx / si.Info.scaleU);
					int ty = si.Info.V + (cell / si.Info.Col) * si.Info.CellHeight + (int)(sy / si.Info.scaleV);
					// GetPixel needs the texture to be readable on the CPU.
					Color col = si.Texture.GetPixel(tx, si.Texture.height - 1 - ty);
					if(col.a < 1.0f){
						continue;
					}
				}
				rslt_spr = si;
				break;
			}
		}
		return rslt_spr;
	}

	/// <summary>
	/// Removes every sprite whose Affiliation equals id; tf says whether their texture entries are
	/// released too.
	/// </summary>
	public void DeleteByUID( float id,bool tf){
		ArrayList list = new ArrayList();
        // A sprite marked nodelete shares a texture loaded before it, so only that texture is kept;
        // the sprite leaves both lists like the others.
        foreach(Sprite s2 in spr.Values){
            if(s2.Info.Affiliation == id){
				if(tf == true && s2.nodelete == false){
					deleteTexture(s2);
				}
				list.Add(s2.Info.Name);
            }
        }
        // Names are gathered first and removed afterwards because a Hashtable cannot be changed
        // while it is being enumerated.
        foreach(string name in list){
            spr.Remove(name);
        }
		
        list.Clear();
        // sprOrder is keyed differently, so its keys are rebuilt from Z and name in a second pass.
        foreach(Sprite s2 in sprOrder.Values){
            if(s2.Info.Affiliation == id){
                list.Add(MakeSprOrderName(s2));
            }
        }
        foreach(string name in list){
            sprOrder.Remove(name);
        }
        // Forcing a collection and then unloading unused assets lets textures that are no longer
        // referenced be freed.
        System.GC.Collect();
        Resources.UnloadUnusedAssets();

	}

    public void DeleteSprite( string sname){
        // The break right after Remove is needed, because continuing to enumerate a changed
        // collection throws.
        foreach(Sprite s2 in spr.Values){
            if(s2.Info.Name == sname){
                spr.Remove(s2.Info.Name);
                break;
            }
        }

        foreach(Sprite s2 in sprOrder.Values){
            if(s2.Info.Name == sname){
                sprOrder.Remove(MakeSprOrderName(s2));
                break;
            }
        }
    }
	
	public void resetDrag(){
		foreach(Sprite s2 in sprOrder.Values){
			s2.bDrag = false;
		}
    }
	
	/// <summary>
	/// Drops the texture entry of every sprite in spr from texCtrl's list; the sprites themselves
	/// stay registered.
	/// </summary>
	public void deleteTexture(){

		foreach(Sprite s2 in spr.Values){
			Debug.Log(" del " + s2.Info.File);
			texCtrl.texlist[s2.Info.File] = null;
			texCtrl.texlist.Remove(s2.Info.File);
        }
        System.GC.Collect();
        Resources.UnloadUnusedAssets();
	}


    public void deleteTexture(Sprite s) {
        Debug.Log(" detele " + s.Info.File);
        texCtrl.texlist[s.Info.File] = null;
        texCtrl.texlist.Remove(s.Info.File);
    }
}
