using UnityEngine;
using TohoPolyEnum;

/// <summary>
/// Slider control that maps an integer value in [min, max] to a knob position along a horizontal or
/// vertical track. RegistSpr takes the track bounds from the BG sprite and hooks the knob sprite's
/// mouse handlers; Init then computes the track ends from those bounds and the knob size. Dragging
/// moves the knob, DoUpdate recomputes value from its position and snaps the knob back onto that
/// value, and OnChange fires when value changes.
/// </summary>
public class CtrlSlider : Ctrl {

	public int min;
	public int max;
	public int value;
	public eSlider Dir ;
	/// <summary>
	/// Track ends in screen coordinates along the slider axis; both stay 0 until Init runs.
	/// </summary>
	int minPos;
	int maxPos;
	public int SliderWidth;
	public int SliderHeight;
	public Sprite Slider;
	/// <summary>
	/// True while the knob is being dragged, between its button-down and button-up or until the
	/// left button is no longer held.
	/// </summary>
	bool bDrag;
	
	public CtrlSlider()
	{
		min = 0;
		max = 10;
		value = 5;
		Dir = eSlider.Horizontal;
		minPos = 0;
		maxPos = 0;
		bDrag = false;
	}
	
	public override void RegistSpr ( string sname, eCtrl usage ) {
		base.RegistSpr ( sname, usage );
		
		Debug.Log("RegistSpr "+sname);
			
		switch ( usage ) {
		case eCtrl.BG:
			// The BG sprite's rectangle becomes the control's bounds, which Init uses to set the
			// track ends.
			Left = ((Sprite)(spr [sname])).Info.X;
			Top = ((Sprite)(spr [sname])).Info.Y;
			Width = ((Sprite)(spr [sname])).Info.Width;
			Height = ((Sprite)(spr [sname])).Info.Height;
			break;
		case eCtrl.Slider:
			SliderWidth = ((Sprite)(spr[sname])).Info.Width;
			SliderHeight = ((Sprite)(spr[sname])).Info.Height;
			
			// Keeps the knob sprite and routes its mouse events here, so SM and spr must already
			// hold it before registration.
			Slider = (Sprite)(spr[sname]);
			
			Debug.Log("RegistSlider "+sname);
			((Sprite)(spr[sname])).OnLButtonDown = SliderOnButtonDown;
			((Sprite)(spr[sname])).OnLButtonUp = SliderOnButtonUp;
			((Sprite)(spr[sname])).OnMouseMove = SliderOnMouseMove;
			break;
		}
	}
	
	public bool SliderOnButtonDown( object obj )
	{
		Debug.Log("SliderOnButtonDown "+Slider.Info.Name);
		bDrag = true;
		return true;
	}
	
	public bool SliderOnButtonUp( object obj )
	{
		bDrag = false;
		return true;
	}
	
	public bool SliderOnMouseMove( object obj )
	{
		// Clears dragging when the left button is no longer held, even if the button-up arrived
		// somewhere other than the knob.
		if( !Input.GetMouseButton(0))
		{
			bDrag = false;
		}
		if(bDrag)
		{
			// The event object is a Vector3 pointer position, offset by the knob's rx and ry
			// before clamping.
			Vector3 pos = (Vector3)obj;
			float x = pos.x - Slider.Info.rx;
			float y = pos.y - Slider.Info.ry;
			
			if( Dir == eSlider.Horizontal ){
				// Positions are clamped to the track ends, and value is recomputed from the
				// knob's place, an end included.
				if(x <= minPos){
					Slider.Info.X = minPos;
				}else if(maxPos < x){
					Slider.Info.X = maxPos;
				}else{
					Slider.Info.X = (int)x;
				}
			}else{
				if(y <= minPos){
					Slider.Info.Y = minPos;
				}else if(maxPos < y){
					Slider.Info.Y = maxPos;
				}else{
					Slider.Info.Y = (int)y;
				}
			}
			DoUpdate ();
		}
		
		return true;
	}
	
	public void Init(  )
	{
		if(Dir == eSlider.Horizontal)
		{
			this.minPos = Left;
			// The knob's left edge can travel from Left to the right end minus its own width, e.g.
			// Left 100, Width 200, SliderWidth 20 gives a track of 100..280.
			this.maxPos = Left + Width - SliderWidth;
		}else{
			this.minPos = Top;
			this.maxPos = Top + Height - SliderHeight;
		}
		
		UpdateSlider ();
		
	}
	public void setValue( int v )
	{
		value = v;
		UpdateSlider ();
	}
	public void UpdateSlider()
	{
		if( Dir == eSlider.Horizontal ){
			if(this.min != this.max){
				// Linear mapping from value to knob position, skipped when min equals max to avoid
				// dividing by zero; with a 100..280 track and min 0, max 10, value 5 gives X = 100
				// + 180*5/10 = 190.
				Slider.Info.X = (int)(this.Left + (float)((this.maxPos - this.minPos) * (this.value - this.min)) / (this.max - this.min));
			}
		}else{
			if(this.min != this.max){
				Slider.Info.Y = (int)(this.Top + (float)((this.maxPos - this.minPos) * (this.value - this.min)) / (this.max - this.min));
			}
		}
	}
	public void UpdateValue ()
	{
		int old_value = value;
		if( Dir == eSlider.Horizontal ){
			if(this.minPos != this.maxPos){
				// Inverse mapping, truncated toward zero: X=190 on a 100..280 track with 0..10
				// gives (90/180)*10 = 5; X=195 gives 5.25, which also becomes 5.
				value = (int)((float)(Slider.Info.X - this.minPos) / (this.maxPos - this.minPos) * (this.max - this.min)) + this.min;
			}
		}else{
			if(this.minPos != this.maxPos){
				value = (int)((float)(Slider.Info.Y - this.minPos) / (this.maxPos - this.minPos) * (this.max - this.min)) + this.min;
			}
		}
		// OnChange is called with null and only when the integer value actually differs.
		if ( old_value != value && OnChange != null) {
			OnChange (null);
		}
	}
	public override void DoUpdate ()
	{
		// Value must be derived first, so the knob is then snapped to the exact position of that
		// integer value.
		UpdateValue();
		UpdateSlider();
	}
}
