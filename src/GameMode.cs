/*
 * Holds one screen's state for the game manager. Init clears the sprite and trigger lists, has the
 * manager build sprites from the definition file, then calls OnStart. Update calls OnUpdate and
 * then fires each trigger whose time has come. By default, mouse handlers pass the event on to the
 * sprite's own delegate. The mode-change helpers forward to gameMgr, some of them first storing a
 * return value in it.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Base of every screen (GM_*): owns the sprites built from its definition, passes input on to
/// the clicked sprite's handlers, and fires timed triggers.
/// </summary>
public class GameMode
{
	public GameManager gameMgr;
	public TextAsset sprDefFile;
	public eGAMEMODE thisMode;
	public string ModeName;
	public string substr;
	public float UID;
	public int ZOrder;
	public SpriteInfo ModeInf = new SpriteInfo();
	public ArrayList OwnerList = new ArrayList();
	public eGAMEMODE parentMode = eGAMEMODE.MAX_GM;

	class TrigEntry
	{
		public float time;
		public GameManager.trig func;
	}
	ArrayList trigList = new ArrayList();

	public GameMode()
	{
	}

	public bool Visible
	{
		set
		{
			// This property can only be set: it marks each owned sprite's mode flag, which Host
			// checks together with the sprite's own Visible.
			foreach (Sprite s in OwnerList) s.ModeVisible = value;
		}
	}

	public void Init()
	{
		OwnerList.Clear();
		trigList.Clear();
		// Without a definition file no sprites are built, but OnStart still runs.
		if (sprDefFile != null) gameMgr.makeSpritefromXML(sprDefFile, ModeName);
		OnStart();
	}

	public void Update()
	{
		OnUpdate();
		// The loop runs over a copy so a trigger may add or remove triggers. The Contains check
		// skips one removed earlier in this pass, and each entry is removed before it runs, so it
		// fires once.
		foreach (TrigEntry t in new ArrayList(trigList))
		{
			if (t.time <= Time.time && trigList.Contains(t))
			{
				trigList.Remove(t);
				t.func(this);
			}
		}
	}

	public virtual void OnStart() {}
	public virtual void OnUpdate() {}

	public virtual void OnLClick(object obj)
	{
		// The button handlers below share one pattern: a non-Sprite object makes the cast throw,
		// while null or a missing delegate does nothing.
		Sprite s = (Sprite)obj;
		if (s != null && s.OnLClick != null) s.OnLClick(s);
	}
	public virtual void OnRClick(object obj)
	{
		Sprite s = (Sprite)obj;
		if (s != null && s.OnRClick != null) s.OnRClick(s);
	}
	public virtual void OnLButtonDown(object obj)
	{
		Sprite s = (Sprite)obj;
		if (s != null && s.OnLButtonDown != null) s.OnLButtonDown(s);
	}
	public virtual void OnLButtonUp(object obj)
	{
		Sprite s = (Sprite)obj;
		if (s != null && s.OnLButtonUp != null) s.OnLButtonUp(s);
	}
	public virtual void OnRButtonDown(object obj)
	{
		Sprite s = (Sprite)obj;
		if (s != null && s.OnRButtonDown != null) s.OnRButtonDown(s);
	}
	public virtual void OnRButtonUp(object obj)
	{
		Sprite s = (Sprite)obj;
		if (s != null && s.OnRButtonUp != null) s.OnRButtonUp(s);
	}
	public virtual void OnWheelUp(object obj) {}
	public virtual void OnWheelDown(object obj) {}
	public virtual void OnMouseMove(object obj)
	{
		// Every owned sprite with a move handler gets the event, not only the one under the
		// pointer, and receives obj rather than itself; the copy lets handlers change OwnerList.
		foreach (Sprite s in new ArrayList(OwnerList))
		{
			if (s.OnMouseMove != null) s.OnMouseMove(obj);
		}
	}
	public virtual void OnModeReturned(object obj) {}

	public Sprite getSpr(string name)
	{
		// The name is looked up with this mode's substr appended.
		return (Sprite)gameMgr.SM.spr[name + substr];
	}

	public void ChangeMode(eGAMEMODE m)
	{
		gameMgr.ChangeMode(m);
	}

	public float OverlapMode(eGAMEMODE m, bool modal)
	{
		return gameMgr.OverlapMode(m, modal);
	}

	public float OverlapMode(eGAMEMODE m, int x, int y, bool modal)
	{
		return gameMgr.OverlapMode(m, x, y, modal);
	}

	public void RemoveMode()
	{
		gameMgr.RemoveMode();
	}

	public void RemoveMode(int v)
	{
		gameMgr.returnValue.Value = v;
		gameMgr.RemoveMode();
	}

	public void ResumeMode()
	{
		// This differs from RemoveMode only in passing false to the manager's RemoveMode.
		gameMgr.RemoveMode(false);
	}

	public void ResumeMode(int v)
	{
		gameMgr.returnValue.Value = v;
		gameMgr.RemoveMode(false);
	}

	public void setModeOrigin(int x, int y)
	{
		ModeInf.X = x;
		ModeInf.Y = y;
		foreach (Sprite s in OwnerList)
		{
			// Sprites with a parent name are skipped; only those without one are given the new
			// origin.
			if (s.Info.Parent != string.Empty) continue;
			s.updateChildPosition(x, y);
		}
	}

	public void setAlphaAll(float a)
	{
		foreach (Sprite s in OwnerList) s.Info.Alpha = a;
	}

	public void setVisibleAll(bool tf)
	{
		foreach (Sprite s in OwnerList) s.Info.Visible = tf;
	}

	public void RegistCtrl(Ctrl ctrl)
	{
		ctrl.setSpr(gameMgr.SM.spr);
		ctrl.setSM(gameMgr.SM);
	}

	public void addTrigList(float seconds, GameManager.trig t)
	{
		TrigEntry e = new TrigEntry();
		// The trigger stores an absolute time: 2 seconds added at time 10 fires on the first
		// Update at or after 12.
		e.time = Time.time + seconds;
		e.func = t;
		trigList.Add(e);
	}

	public bool isTrigExist(GameManager.trig t)
	{
		foreach (TrigEntry e in trigList)
		{
			// Delegates are compared by equality, so the same method on the same target matches
			// even through a different delegate instance.
			if (e.func == t) return true;
		}
		return false;
	}
}
