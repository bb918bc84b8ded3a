/*
 * Runs a Unity game by keeping a table of GameMode objects keyed by eGAMEMODE. Each frame it
 * passes Update and mouse input to the current mode, and it passes GUI drawing to a shared
 * GUISpriteManager (SM). Modes are registered, then switched, stacked as overlays, or initialised
 * as children, and all of these read and move nowGAMEMODE. Sprites are built from '#'-keyword text
 * or from XML, normalised, and recorded both in SM and in the owning mode's OwnerList. The class
 * also loops BGM, limits sound effects, saves screenshots as JPEG, checks a form post against a
 * SHA-1 digest, and reads platform identity strings.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using System.Security.Cryptography;

public class GameManager : MonoBehaviour {

	public int idWidth; // ID内座標最大値X
	public int idHeight; // ID内座標の最大値Y
	public int scrWidth; // 画面解像度幅
	public int scrHeight; // 画面解像度高さ
	/// <summary>
	/// AudioSources created by PlayBgm and PlayingBGM; StopBgm stops and empties it, and PlayingBGM
	/// searches it for a source named after the current BGM to reuse that source's clip.
	/// </summary>
	public ArrayList bgmObj = new ArrayList();
	/// <summary>
	/// Live sound-effect sources; PlaySe prunes destroyed entries and refuses to start a new effect
	/// once 10 remain.
	/// </summary>
	private ArrayList seObj = new ArrayList();
	public BGMInfo bgmInfo;
	public SysInfo sysInfo;
	public Font[] font;

	public bool LoadGame;
	public Texture2D samp;

	/// <summary>
	/// Callback signature for OnFormOK and OnFormNG, which receive the response text.
	/// </summary>
	public delegate void trig(object obj);

	public eGAMEMODE initGAMEMODE;
	/// <summary>
	/// Key of the mode that receives Update, input events and newly created sprites; OverlapMode,
	/// ChildMode and RemoveMode move it.
	/// </summary>
	protected eGAMEMODE nowGAMEMODE;

	protected float nowWheel=0;
	public Vector3 nowCursor;
	/// <summary>
	/// Bits 0, 1 and 2 hold the held state of Unity mouse buttons 0, 1 and 2, refreshed on each
	/// InputManager call.
	/// </summary>
	public BitArray MouseButtonStat=new BitArray((int)eMouseButtonStat.MS_MAX);

	public GUISpriteManager SM = new GUISpriteManager();

	public Sprite nowSprite;
	/// <summary>
	/// Sprite under the cursor on the previous frame, compared with nowSprite to fire OnMouseOut
	/// and OnMouseHover.
	/// </summary>
	private Sprite prevSprite;

	private Vector3 prevCursor;

	/// <summary>
	/// Sprite under the cursor when a button went down; a click fires only if the release happens
	/// over the same sprite, and left and right buttons share this field.
	/// </summary>
	private Sprite pressedSprite;
	private Vector3 pressedCursor;

	public Texture2D ScreenShot;
	private WWWForm form;
	private WWW www;
	public trig OnFormOK;
	public trig OnFormNG;
	public ReturnValue returnValue;
	public string AdditionalMsg;

	public ScriptCtrl scrCtrl = new ScriptCtrl();

	/// <summary>
	/// Screen pixels per ID unit horizontally, set in Start; for example, 1280 pixels over idWidth
	/// 640 gives 2.
	/// </summary>
	public float rateW
	{
		get
		{
			return this.SM.rateW;
		}
	}
	public float rateH
	{
		get
		{
			return this.SM.rateH;
		}
	}

	/// <summary>
	/// Maps eGAMEMODE to GameMode; a missing key yields null from the Hashtable, so the casts below
	/// give null and later member access throws.
	/// </summary>
	protected Hashtable modeTable = new Hashtable();

	private string formText=string.Empty;
	private string formActionURL = "http://registration.example/android/chkSeri.php"; 

	/// <summary>
	/// True in the editor or when the marker file exists in the working directory or in the
	/// persistent data path.
	/// </summary>
	public bool isDebugMode()
	{
		bool b=false;

		if(Application.isEditor) b=true;
		if(File.Exists("yuriyurarararayuruyuridaijiken.txt")) b=true;
		if(File.Exists(Application.persistentDataPath +"/yuriyurarararayuruyuridaijiken.txt")) b=true;

		return b;
	}

	/// <summary>
	/// Keys must be strings because the loop casts each one; the two new lists are parallel, so
	/// hKey[i] pairs with hVal[i].
	/// </summary>
	public void HashTableToArrayList(Hashtable ht,ref ArrayList hKey,ref ArrayList hVal)
    {
        hKey = new ArrayList();
        hVal = new ArrayList();
		foreach (string key in ht.Keys)
        {
            hKey.Add(key);
            hVal.Add(ht[key]);
        }

    }
    /// <summary>
    /// hVal needs at least hKey.Count entries; a repeated key keeps the value of its last
    /// occurrence.
    /// </summary>
    public void ArrayListToHashTable(ArrayList hKey,ArrayList hVal,ref Hashtable ht)
    {
        ht = new Hashtable();
        for (int i = 0; i < hKey.Count; i++)
        {
            ht[hKey[i]] = hVal[i];
        }
    }

    /// <summary>
    /// Pops every item (top first) into the list, then pushes the items back in reverse so the
    /// stack ends unchanged; with C on top of B on top of A, the list is [C,B,A] and C is on top
    /// again afterwards.
    /// </summary>
    public void StackToArrayList(Stack st, ref ArrayList hVal)
    {
        hVal = new ArrayList();
        int stcount = st.Count;
        for (int i = 0; i < stcount; i++)
        {
            hVal.Add(st.Pop());
        }
        for (int i = hVal.Count - 1; i >= 0; i--)
        {
            st.Push(hVal[i]);
        }

    }

    /// <summary>
    /// Pushes from the last element to the first so hVal[0] ends on top, which inverts
    /// StackToArrayList.
    /// </summary>
    public void ArrayListToStack(ArrayList hVal, ref Stack st)
    {
        st = new Stack();
        for (int i = hVal.Count - 1; i >= 0; i--)
        {
            st.Push(hVal[i]);
        }
    }

	/// <summary>
	/// Null if no mode is registered under nowGAMEMODE.
	/// </summary>
	public GameMode CurrentMode
	{
		get
		{
			return (GameMode)modeTable[nowGAMEMODE];
		}
	}

	public GameMode GetMode(eGAMEMODE mode)
	{
		return (GameMode)modeTable[mode];
	}

	public GameMode GetMode(string modename)
	{
                // Looks up by ModeName through getGAMEMODE; an unknown name resolves to the MAX_GM
                // key.
                return (GameMode)modeTable[getGAMEMODE(modename)];
	}

	void Awake()
	{
	}

	// Use this for initialization
	void Start () {
		// The subclass hooks run first so modes are registered before the initial mode's Init; the
		// scale rates and SM sizes are assigned only after that Init and after scrCtrl.Init.
		Debug.Log("GameManager.Start");
		ManagerOnStart();
		LoadGameData();

		nowGAMEMODE=initGAMEMODE;
		ChangeMode();

		scrCtrl.Init();

		scrWidth=Screen.width;
		scrHeight=Screen.height;

		// Float division, so for example a 1920x1080 screen with ID size 960x540 gives rates 2.0
		// and 2.0; an ID size of 0 gives Infinity.
		SM.rateW=(float)scrWidth / idWidth;
		SM.rateH=(float)scrHeight / idHeight;
		
		SM.idWidth=this.idWidth;
		SM.idHeight=this.idHeight;
		
		SM.ScreenRect=new Rect(0,0,idWidth,idHeight);
		Debug.Log("Screen = " +scrWidth +" x " +scrHeight);

		nowSprite=null;
		pressedSprite=null;

		LoadGame=false;

		SM.samp=samp;
		SM.font=font;

		scrCtrl.gameMgr=this;
		
		// MAX_GM marks that no overlay has returned yet; RemoveMode overwrites it.
		returnValue.From=eGAMEMODE.MAX_GM;
		returnValue.sprName=string.Empty;
	}
	
	protected virtual void ManagerOnStart()
	{
	}
	
	protected virtual void LoadGameData()
	{
	}
	
	/// <summary>
	/// ModeName is the text after the last '/', so "Text/Title" becomes "Title"; substr "#" plus
	/// the enum name is appended to sprite names by preCreateSprite so that names from different
	/// modes do not collide.
	/// </summary>
	protected void RegistMode(eGAMEMODE md,GameMode gm,string sprdef)
	{
		gm.sprDefFile=(TextAsset)Resources.Load(sprdef);
		gm.gameMgr=this;
		gm.thisMode=md;
		modeTable[md]=gm;
		gm.ModeName=sprdef.Substring(sprdef.LastIndexOf("/")+1);
		gm.substr="#"+md.ToString();
	}
	
	
	/// <summary>
	/// Scans the types of every loaded assembly and compares full or assembly-qualified names;
	/// returns null when nothing matches.
	/// </summary>
	public static Type GetTypeFromName(string name)
	{
		return GetTypeFromName(name, GetCurrentDomainAssembliesType());
	}
	
	public static Type GetTypeFromName(string name, IEnumerable<Type> types)
	{
		foreach(var eachType in types)
		{
			if(string.Equals(eachType.FullName, name) || string.Equals(eachType.AssemblyQualifiedName, name))
				return eachType;
		}
		
		return null;
	}
	
	public static IList<Type> GetCurrentDomainAssembliesType()
	{
		Assembly[] assemblies=AppDomain.CurrentDomain.GetAssemblies();
		
		var ret = new List<Type>();
		foreach(var eachAssm in assemblies)
			ret.AddRange(eachAssm.GetTypes());
		
		return ret;
	}
	
	public void CreateMode(string classname,string registName,string sprdef)
	{
		Debug.Log("classname " +classname);
		Debug.Log("registName " +registName);
		Debug.Log("sprdef " +sprdef);
		// For example, "gm_title" loses "gm_" and is looked up as "GM_TITLE", so the class name
		// must be upper-case after the prefix and must exist, otherwise Activator receives null.
		string  tmpclass=classname.Substring(3); // 先頭"GM_"の3文字を削除
		Type type =GetTypeFromName("GM_" +tmpclass.ToUpper());
		
		GameMode gm=(GameMode)Activator.CreateInstance(type);
		
		gm.sprDefFile=(TextAsset)Resources.Load(sprdef);
		gm.gameMgr=this;

		// registName, upper-cased, must name an eGAMEMODE member or Enum.Parse throws; the
		// remaining steps mirror RegistMode.
		eGAMEMODE md=(eGAMEMODE)Enum.Parse(Type.GetType("eGAMEMODE"),registName.ToUpper());
		gm.thisMode=md;
		modeTable[md]=gm;
		gm.ModeName=sprdef.Substring(sprdef.LastIndexOf("/")+1);
		gm.substr="#"+md.ToString();
	}
	
	/// <summary>
	/// Linear scan over every enum value that logs each registered ModeName; returns MAX_GM when no
	/// name matches.
	/// </summary>
	public eGAMEMODE getGAMEMODE(string name)
	{
		foreach (eGAMEMODE val in Enum.GetValues(typeof(eGAMEMODE)))
		{
			if (modeTable[val] != null) Debug.Log(((GameMode) modeTable[val]).ModeName);
			if (modeTable[val] != null && ((GameMode) modeTable[val]).ModeName == name)
			{
				return val;
			}
		}
		return eGAMEMODE.MAX_GM;
	}
	
	public eGAMEMODE SearchMode(string modename)
	{
		eGAMEMODE ret=eGAMEMODE.MAX_GM;
		
		// Enum.Parse throws on an unknown name; a name that parses but is not registered yields
		// MAX_GM.
		eGAMEMODE md=(eGAMEMODE)Enum.Parse(Type.GetType("eGAMEMODE"),modename.ToUpper());
		
		if (modeTable.ContainsKey(md) == true)
		ret = md;
		
		return ret;
	}
	
	// Update is called once per frame
	void Update () {
		// Input is processed before the mode's Update so the mode sees this frame's cursor and
		// events.
		InputManager();
		if (modeTable[nowGAMEMODE] != null)
			((GameMode)modeTable[nowGAMEMODE]).Update();
	}

	void OnGUI()
	{
		SM.DoGUI();
	}


	/// <summary>
	/// Re-initialises the current mode without clearing any sprites.
	/// </summary>
	public void ChangeMode()
	{
		((GameMode)modeTable[nowGAMEMODE]).Init();
	}

	public void ChangeMode(eGAMEMODE gm)
	{
		// Destroys textures and clears every sprite of every mode before switching, so nothing
		// from the old screen survives.
		SM.deleteTexture();

		SM.spr.Clear();
		SM.sprOrder.Clear();

		nowGAMEMODE=gm;
		((GameMode)modeTable[nowGAMEMODE]).Init();
	}

	/// <summary>
	/// The child inherits the current ZOrder and gets si as its placement; nowGAMEMODE is switched
	/// only around Init so sprites created during Init are attributed to the child, then restored.
	/// </summary>
	public void ChildMode(eGAMEMODE gm,SpriteInfo si)
	{
		((GameMode)modeTable[gm]).ZOrder=((GameMode)modeTable[nowGAMEMODE]).ZOrder;
		((GameMode)modeTable[gm]).ModeInf=si;
		
		eGAMEMODE oldmode=nowGAMEMODE;
		nowGAMEMODE=gm;
		((GameMode)modeTable[gm]).Init();
		nowGAMEMODE=oldmode;
	}
	
	public float OverlapMode(eGAMEMODE gm,int x,int y,bool isModal)
	{
		float ret=OverlapMode(gm,isModal);
		
		((GameMode)modeTable[nowGAMEMODE]).setModeOrigin(x,y);
		
		return ret;
	}
	
	/// <summary>
	/// The overlay sits one ZOrder above its parent, and preCreateSprite adds ZOrder*10000 to Z so
	/// its sprites draw above the parent's. Parent sprites are disabled through their Affiliation,
	/// parentMode records the way back, and the returned UID can be passed to ClearOverLapped.
	/// </summary>
	public float OverlapMode(eGAMEMODE gm,bool isModal)
	{
		int curz=((GameMode)modeTable[nowGAMEMODE]).ZOrder;
		
		((GameMode)modeTable[gm]).ZOrder=curz+1;
		
		// 親画面を無効化する
		foreach (Sprite spr in SM.spr.Values) {
			if(spr.Info.Affiliation==((GameMode)modeTable[nowGAMEMODE]).UID){
				spr.Info.Enabled=false;
			}
		}
		
		((GameMode)modeTable[gm]).parentMode=nowGAMEMODE;
		
		nowGAMEMODE=gm;
		((GameMode)modeTable[nowGAMEMODE]).Init();
		
		return ((GameMode)modeTable[nowGAMEMODE]).UID;
	}
	
	public void RemoveMode()
	{
		RemoveMode(true);
	}
	
	public void RemoveMode(bool tf)
	{
		// MAX_GM as parentMode marks a root mode, which is left untouched.
		if(((GameMode)modeTable[nowGAMEMODE]).parentMode!=eGAMEMODE.MAX_GM)
		{
			// Order matters: From is recorded and the overlay's sprites are deleted while
			// nowGAMEMODE still points at the overlay, and only then does control return to the
			// parent, whose sprites are re-enabled before OnModeReturned.
			returnValue.From=nowGAMEMODE;
			SM.DeleteByUID(((GameMode)modeTable[nowGAMEMODE]).UID,tf);
			nowGAMEMODE=((GameMode)modeTable[nowGAMEMODE]).parentMode;
			// 親画面を有効にする
			foreach (Sprite spr in SM.spr.Values) {
				if(spr.Info.Affiliation==((GameMode)modeTable[nowGAMEMODE]).UID)
				{
					spr.setEnabled(true);
				}
			}
			Debug.Log("Calling... OnModeReturned "+nowGAMEMODE);
			((GameMode)modeTable[nowGAMEMODE]).OnModeReturned(null);
		}
	}
	
	public void ClearOverLapped(float id)
	{
		SM.DeleteByUID(id,true);
	}
	
	public Sprite getSpr(string key)
	{
		return (Sprite)SM.spr[key];
	}
	
	public void ReloadTexture(string sprname,string filename)
	{
		SM.texCtrl.Reload(sprname,filename);
	}
	
	/// <summary>
	/// For example, cursor (400,300) at rates 2 and 2 maps to ID coordinates (200,150); z passes
	/// through unchanged.
	/// </summary>
	public Vector3 ScrXY_IdXY(Vector3 p)
	{
		return new Vector3(p.x/rateW, p.y/rateH, p.z);
	}

	public void ResetCursor()
	{
		prevCursor=nowCursor;
	}
	
	public void InputManager()
	{
		prevCursor=nowCursor;
		
		// Input.mousePosition has its origin at the bottom-left, so y is flipped to a top-left
		// origin; on a 720-pixel screen, y 100 becomes 620.
		nowCursor=Input.mousePosition;

		nowCursor.y=scrHeight-nowCursor.y;
		
		nowWheel=Input.GetAxis("Mouse ScrollWheel");
		
		prevSprite=nowSprite;
		// Hit-testing uses screen pixels, while the mode handlers receive ID coordinates through
		// ScrXY_IdXY.
		nowSprite=SM.GetTopSprite(nowCursor);
		
		MouseButtonStat[0]=Input.GetMouseButton(0);
		MouseButtonStat[1]=Input.GetMouseButton(1);
		MouseButtonStat[2]=Input.GetMouseButton(2);
				
		if(prevCursor!=nowCursor)
		{
			GameMode gm=((GameMode)modeTable[nowGAMEMODE]);
			gm.OnMouseMove(ScrXY_IdXY(nowCursor));
		}
		
		if(prevSprite!=nowSprite)
		{
			if(prevSprite!=null)
			{
				if(prevSprite.OnMouseOut!=null) prevSprite.OnMouseOut(prevSprite);
				// A toggled button returns to DOWN when the cursor leaves it, and any other sprite
				// returns to NORMAL.
				if(prevSprite.Info.Toggled==true) 
				{
					prevSprite.Info.ButtonStat=eButtonState.DOWN;
				}
				else
				{
					prevSprite.Info.ButtonStat=eButtonState.NORMAL;
				}
			}
			if(nowSprite!=null)
			{
				if(nowSprite.OnMouseHover!=null) nowSprite.OnMouseHover(nowSprite);
			}
		}
		
		if(nowSprite!=null)
		{
			SM.DebugLine="SprNum = " +SM.spr.Count +" NowSpr = " +nowSprite.Info.Name +"TexNum = " +SM.texCtrl.texlist.Count +" " +AdditionalMsg;
		}
		
		// A hovered button is set to HOVERED every frame, before the press and release handling
		// below can override that with DOWN or NORMAL.
		if( (nowSprite != null) && (nowSprite.Info.Type==eSpriteType.ST_BUTTON) ) nowSprite.Info.ButtonStat=eButtonState.HOVERED;
		
		if(Input.GetMouseButtonDown(0))
		{
			if(nowSprite!=null)
			{
				((GameMode)modeTable[nowGAMEMODE]).OnLButtonDown(nowSprite);
				pressedSprite=nowSprite;
				
				nowSprite.bDrag=true;
				nowSprite.DragPos=ScrXY_IdXY(nowCursor);
				
				if(nowSprite.Info.Type==eSpriteType.ST_BUTTON) nowSprite.Info.ButtonStat=eButtonState.DOWN;
			}
		}
		
		if(Input.GetMouseButtonUp(0))
		{
			if(nowSprite!=null)
			{
				((GameMode)modeTable[nowGAMEMODE]).OnLButtonUp(nowSprite);
				if(pressedSprite==nowSprite)
				{
					((GameMode)modeTable[nowGAMEMODE]).OnLClick(nowSprite);
				}

				SM.resetDrag();
				pressedSprite=null;
								
				if(nowSprite.Info.Type==eSpriteType.ST_BUTTON) nowSprite.Info.ButtonStat=eButtonState.NORMAL;
			}
		}
		
		// Right-button and wheel events reach the mode even when nowSprite is null.
		if(Input.GetMouseButtonDown(1))
		{
			((GameMode)modeTable[nowGAMEMODE]).OnRButtonDown(nowSprite);
			pressedSprite=nowSprite;
			
		}
		
		if(Input.GetMouseButtonUp(1))
		{
			((GameMode)modeTable[nowGAMEMODE]).OnRButtonUp(nowSprite);
			if(pressedSprite==nowSprite)
			{
				((GameMode)modeTable[nowGAMEMODE]).OnRClick(nowSprite);
			}
			
			pressedSprite=null;
		}
		
		// A negative axis value (scrolling toward the user) maps to OnWheelDown.
		if(nowWheel<0)
		{
			((GameMode)modeTable[nowGAMEMODE]).OnWheelDown(nowSprite);
		}
		if(nowWheel>0)
		{
			((GameMode)modeTable[nowGAMEMODE]).OnWheelUp(nowSprite);
		}
		
	}
	
	/// <summary>
	/// Reads lines of the form "#KEY sep value", where the value is the third space-separated
	/// token, so "#X = 120" sets X to 120. Lines not starting with '#' and unknown keys are
	/// ignored. Each #NAME after the first flushes the accumulated sprite, and the last one is
	/// flushed at the end if any known key was seen; int.Parse throws on a bad number.
	/// </summary>
	public void makeSprite(TextAsset defFile)
	{
		SpriteInfo spri=new SpriteInfo();
		spri.Clear();
		
		Sprite spr=new Sprite();
		
		StringReader sr=new StringReader(defFile.text);
		
		bool marked=false;
		string line;
		
		while((line = sr.ReadLine()) != null)
		{
			if(line.Length==0) continue;
			if(line[0] != '#') continue;
			string[] ar=line.Split(' ');
			
			switch(ar[0].ToUpper())
			{
			case "#NAME":
				if(marked==true)
				{
					spr.Info=spri;
					createNewSprite(spr);
					spri=new SpriteInfo();
					spri.Clear();
					spr=new Sprite();
				}
				spri.Name=ar[2].ToUpper();
				marked=true;
				break;
			case "#FILE":
				spri.File=ar[2].ToUpper();
				// The texture is registered as soon as #FILE is read, before the sprite exists.
				spr.Texture=SM.texCtrl.Add(spri.File);
				marked=true;
				break;
			case "#TYPE":
				if(ar[2].ToUpper()=="PLANE"){spri.Type=eSpriteType.ST_PLANE;}
				if(ar[2].ToUpper()=="BUTTON"){spri.Type=eSpriteType.ST_BUTTON;}
				if(ar[2].ToUpper()=="TEXT"){spri.Type=eSpriteType.ST_TEXT;}
				marked=true;
				break;
			case "#X":
				marked=true;
				spri.X=int.Parse(ar[2]);
				break;
			case "#Y":
				spri.Y=int.Parse(ar[2]);
				marked=true;
				break;
			case "#U":
				marked=true;
				spri.U=int.Parse(ar[2]);
				break;
			case "#V":
				spri.V=int.Parse(ar[2]);
				marked=true;
				break;
			case "#UW":
				spri.UW=int.Parse(ar[2]);
				marked=true;
				break;
			case "#VH":
				spri.VH=int.Parse(ar[2]);
				marked=true;
				break;
			case "#WIDTH":
				spri.Width=int.Parse(ar[2]);
				marked=true;
				break;
			case "#HEIGHT":
				spri.Height=int.Parse(ar[2]);
				marked=true;
				break;
			case "#COL":
				spri.Col=int.Parse(ar[2]);
				marked=true;
				break;
			case "#CELL":
				spri.Cell=int.Parse(ar[2]);
				marked=true;
				break;
			case "#VISIBLE":
				if(ar[2].ToUpper()=="FALSE"){spri.Visible=false;}
				if(ar[2].ToUpper()=="TRUE"){spri.Visible=true;}
				marked=true;
				break;
			}
		}
		
		spr.Info=spri;
		if(marked==true) createNewSprite(spr);
	}
	
	/// <summary>
	/// Mutates si in place. The name gets the mode suffix and Z gets ZOrder*10000, so Z 5 in ZOrder
	/// 2 becomes 20005. Parent "#CENTER" centres the sprite: idWidth 640 and Width 200 give X 220.
	/// Root sprites take the mode's ModeInf origin as rx and ry. nodelete marks a texture that was
	/// already loaded.
	/// </summary>
	public Sprite preCreateSprite(SpriteInfo si)
	{		

		GameMode gm=((GameMode)modeTable[nowGAMEMODE]);
		si.Name+=gm.substr;
		if(gm!=null)si.Z+=gm.ZOrder*10000;

		if(si.Parent=="#CENTER")
		{
			si.X=((idWidth-si.Width)/2);
			si.Y=((idHeight-si.Height)/2);
			si.Parent=string.Empty;
		}

		if(gm!=null && si.Parent==string.Empty)
		{
			si.rx = gm.ModeInf.X;
			si.ry = gm.ModeInf.Y;
		}

		if(si.Parent!=string.Empty) si.Parent+=gm.substr;
		
		Sprite spr=new Sprite();
		if(SM.texCtrl.texlist.ContainsKey(si.File)) spr.nodelete=true;
		spr.Texture=SM.texCtrl.Add(si.File);
		spr.Info=si;

		return spr;
	}
	
	/// <summary>
	/// Deserialises a SpriteInfo array under rootKey and creates each sprite in the current mode.
	/// It returns the SpriteInfo objects, not the Sprites.
	/// </summary>
	public ArrayList makeSpritefromXML(TextAsset defFile,string rootKey)
	{
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(defFile.text);
		XmlSerializer serializer = new XmlSerializer(typeof(SpriteInfo[]),new XmlRootAttribute(rootKey));

		SpriteInfo[] spris=serializer.Deserialize(new XmlNodeReader(doc)) as SpriteInfo[];

		ArrayList ret=new ArrayList();

		foreach (SpriteInfo spritmp in spris)
		{
			Sprite spr=preCreateSprite(spritmp);	
			
			spr._gm=((GameMode)modeTable[nowGAMEMODE]);			
			
			ret.Add(spritmp);
			createNewSprite(spr);
		}

		GameMode gm=((GameMode)modeTable[nowGAMEMODE]);

		// Children are linked only after every sprite exists, so parent order in the XML does not
		// matter; a parent name that is not found leaves the sprite unlinked.
		foreach (Sprite spr in gm.OwnerList)
		{
			if(spr.Info.Parent!=string.Empty && SM.spr.ContainsKey(spr.Info.Parent))
			{
				((Sprite)SM.spr[spr.Info.Parent]).ChildList.Add(spr);
			}
		}

		// Runs once per child, so a parent with n children recomputes positions n times.
		foreach (Sprite spr in gm.OwnerList)
		{
			if(spr.Info.Parent!=string.Empty && SM.spr.ContainsKey(spr.Info.Parent))
			{
				((Sprite)SM.spr[spr.Info.Parent]).updateChildPosition(gm.ModeInf.X,gm.ModeInf.Y);
			}
		}


		// Each ST_WINDOW entry creates a mode whose class comes from Window and whose definition
		// comes from "Text/"+Window, then initialises it as a child placed by that entry.
		foreach (SpriteInfo spritmp in spris)
		{
			if(spritmp.Type==eSpriteType.ST_WINDOW)
			{
			
				eGAMEMODE md=(eGAMEMODE)Enum.Parse(Type.GetType("eGAMEMODE"),spritmp.getName().ToUpper());

				CreateMode(spritmp.Window,spritmp.getName(),"Text/"+spritmp.Window);
                eGAMEMODE egm = SearchMode(spritmp.getName().ToUpper());
				ChildMode(egm,spritmp);
				spritmp.egm=egm;
				((GameMode)modeTable[egm]).Visible=spritmp.Visible;
			}
		}
		return ret;
	}
	
	/// <summary>
	/// Fills defaults: Col becomes 1, the source size UW/VH takes Width/Height, and the cell size
	/// takes the source size. Scale is Width/UW, so Width 200 over UW 100 gives 2.0. Affiliation is
	/// set to the mode's UID so OverlapMode and RemoveMode can find the sprite.
	/// </summary>
	public void createNewSprite(eGAMEMODE gm,Sprite spr)
	{
		if(spr.Info.Col==0) spr.Info.Col=1;
		
		if(spr.Info.UW==0) spr.Info.UW=spr.Info.Width;
		if(spr.Info.VH==0) spr.Info.VH=spr.Info.Height;
		
		spr.Info.scaleU=(float)spr.Info.Width / spr.Info.UW;
		spr.Info.scaleV=(float)spr.Info.Height / spr.Info.VH;
		
		if(spr.Info.CellWidth==0) spr.Info.CellWidth=spr.Info.UW;
		if(spr.Info.CellHeight==0) spr.Info.CellHeight=spr.Info.VH;
		
		spr.Info.Affiliation=((GameMode)modeTable[gm]).UID;
		
		SM.CreateSprite(spr);
		((GameMode)modeTable[gm]).OwnerList.Add(spr);

	}
	
	public void createNewSprite(Sprite spr)
	{
		createNewSprite(nowGAMEMODE,spr);
	}
	
	/// <summary>
	/// Removes the sprite only from the current mode's OwnerList; a sprite owned by another mode
	/// stays listed there.
	/// </summary>
	public void deleteSprite(Sprite spr)
	{
		((GameMode)modeTable[nowGAMEMODE]).OwnerList.Remove(spr);
		SM.DeleteSprite(spr.Info.Name);
	}
	
	public void setAlpha(float a)
	{
		SM.alpha=a;
	}

	/// <summary>
	/// Called repeatedly by InvokeRepeating. Each call spawns a new source that is destroyed after
	/// the clip length, so consecutive copies can overlap. Volume uses a 0 to 10 scale, so 7 gives
	/// 0.7.
	/// </summary>
	public void PlayingBGM()
	{
		AudioClip bgm = null;
		foreach(AudioSource source in bgmObj)
		{
			if(source!=null && source.name==bgmInfo.bgmname)
			{
				bgm=source.clip;
				break;
			}
		}
		if(bgm==null) bgm = Resources.Load("Sound/"+bgmInfo.bgmname,typeof(AudioClip)) as AudioClip;

		GameObject gmobj = new GameObject(bgmInfo.bgmname);
		gmobj.transform.position=transform.position;
		AudioSource audiosource = gmobj.AddComponent<AudioSource>();
		bgmObj.Add(audiosource);
		audiosource.clip=bgm;
		if (sysInfo == null)
		{
			Debug.Log("sysInfo is null");
		}
		audiosource.volume=sysInfo.BGM_Volume/10f;
		audiosource.Play();
		Destroy(gmobj,bgm.length);
	}

	public void PlayBgm()
	{
		AudioClip bgm = Resources.Load("Sound/"+bgmInfo.bgmname,typeof(AudioClip)) as AudioClip;
		
		GameObject gmobj = new GameObject(bgmInfo.bgmname);
		gmobj.transform.position=transform.position;
		AudioSource audiosource = gmobj.AddComponent<AudioSource>();
		audiosource.name = bgmInfo.bgmname;
		bgmObj.Add(audiosource);
		audiosource.clip=bgm;
		if (sysInfo == null)
		{
			Debug.Log("sysInfo is null");
		}
		audiosource.volume=sysInfo.BGM_Volume/10f;
		audiosource.Play();
		Destroy(gmobj,bgm.length);

		// For example, a 60 s clip with inTime 5 and outTime 0 gets outTime 60, and PlayingBGM
		// then starts at 60 s and repeats every 55 s.
		if(bgmInfo.outTime==0)bgmInfo.outTime=bgm.length;

		InvokeRepeating("PlayingBGM",bgmInfo.outTime,bgmInfo.outTime-bgmInfo.inTime);	
	}
	
	public void StopBgm()
	{
		foreach(AudioSource source in bgmObj)
		{
			if(source!=null)
			{
				source.Stop();
			}
		}
		bgmObj.Clear();
		// CancelInvoke with no argument cancels every Invoke on this component, including the BGM
		// repeats.
		CancelInvoke();
	}

	public void SetBGMVolume(int v)
	{
		foreach(AudioSource source in bgmObj)
		{
			if(source!=null)
			{
				// The volume comes from sysInfo.BGM_Volume, so that value must be updated before
				// this call.
				source.volume = sysInfo.BGM_Volume/10f;
			}
		}
	}

	public AudioSource PlaySe(string fname,bool loop=false)
	{
		AudioClip se = Resources.Load("Sound/"+fname,typeof(AudioClip)) as AudioClip;
		
		if(se==null) return null;
		GameObject gmobj = new GameObject(fname);
		gmobj.transform.position=transform.position;

		// Destroyed sources compare equal to null in Unity, so finished effects are pruned before
		// the 10-source limit is checked.
		foreach(AudioSource source in seObj.ToArray()) if(source==null) seObj.Remove(source);
		AudioSource[] sources=(AudioSource[])seObj.ToArray(typeof(AudioSource));
		if (sources.Length < 10) {
			AudioSource audiosource = gmobj.AddComponent<AudioSource>();
			seObj.Add(audiosource);
			audiosource.clip=se;
			audiosource.volume=sysInfo.SE_Volume/10f;
			audiosource.Play();
			Destroy(gmobj,se.length);
			return audiosource;
		}
		// The unused GameObject is destroyed when no clip plays, and null is returned in that case
		// and when the clip is missing.
		Destroy(gmobj);
		return null;
	}
	
	public void setMainTexture(Texture tex)
	{
		// Uses the Renderer, GUITexture and AudioSource components attached to this GameObject.
		renderer.material.mainTexture=tex;		
	}
	
	public void setMovieTexture(MovieTexture tex)
	{
		guiTexture.transform.position=new Vector3(0.5f,0.5f,0);
		audio.clip=tex.audioClip;
		guiTexture.texture=tex;
	}

	public void ChangeTexture(Sprite s,string newfile)
	{
		ReloadTexture(s.Info.File,newfile);
		// Reload keeps the texture under its old file key, so the sprite reads the new texture
		// from that key.
		s.Texture=(Texture2D)SM.texCtrl.texlist[s.Info.File];
	}

	public void ChangeTextureEx(Sprite s,string newfile,int w,int h)
	{
		SM.texCtrl.ReloadEx(s.Info.File,newfile,w,h);
		s.Texture=(Texture2D)SM.texCtrl.texlist[s.Info.File];
		
		s.Info.UW=s.Texture.width;
		s.Info.VH=s.Texture.height;

		s.Info.scaleU=(float)s.Info.Width / s.Info.UW;
		s.Info.scaleV=(float)s.Info.Height / s.Info.VH;
	}

	public void ChangeTextureTex(Sprite s,Texture2D tex,int w,int h)
	{
		SM.texCtrl.ReloadTex(s.Info.File,tex);
		s.Texture=(Texture2D)SM.texCtrl.texlist[s.Info.File];

		s.Info.UW=s.Info.Width;
		s.Info.VH=s.Info.Height;
	}

	public Coroutine CallCoroutine(IEnumerator routine)
	{
		return StartCoroutine(routine);
	}

	public void SaveScreenShotToMemory()
	{
		// The previous capture is destroyed first; ReadPixels copies from the current render
		// target at full screen size.
		if(ScreenShot!=null) Destroy(ScreenShot);
		ScreenShot=new Texture2D(scrWidth,scrHeight,TextureFormat.RGB24, false);
		ScreenShot.ReadPixels(new Rect(0,0,scrWidth,scrHeight), 0, 0);
		ScreenShot.Apply (); 
	}

	IEnumerator _SaveScreenShotToJpeg(string path)
	{
		SaveScreenShotToMemory();
		yield return new WaitForSeconds(0.1f);
		// Encodes at quality 75 and polls once per second until the encoder finishes, then writes
		// the bytes.
		JPGEncoder encoder = new JPGEncoder (ScreenShot , 75.0f );
		encoder.doEncoding();
		while ( !encoder.isDone ){
			yield return new WaitForSeconds(1f);
		}
		File.WriteAllBytes(path,encoder.GetBytes());
	}

	public void SaveScreenShotToJpeg(string path)
	{
		StartCoroutine(_SaveScreenShotToJpeg(path));
	}

	IEnumerator WaitForResponse()
	{
		yield return www;

		Debug.Log("res = " +www.text);
		// Registration succeeds only when the response body equals the lowercase SHA-1 hex of the
		// text that was sent.
		if(www.text==encodeSHA1(formText))
		{
			Debug.Log("Registered !");
			if(OnFormOK!=null) OnFormOK(www.text);
		}
		else
		{
			Debug.Log("Regist Error !!!");
			if(OnFormNG!=null) OnFormNG(www.text);
		}
	}
	/// <summary>
	/// Hashes the UTF-8 bytes into 40 lowercase hex characters.
	/// </summary>
	public string encodeSHA1(string s)
	{
		SHA1 sha1 = new SHA1Managed();
		
		byte[] bs = sha1.ComputeHash(System.Text.Encoding.UTF8.GetBytes(s));
		
		System.Text.StringBuilder result = new System.Text.StringBuilder();
		
		foreach (byte b in bs)
		{
			result.Append(b.ToString("x2"));
		}
		return result.ToString().ToLower();
	}

	public void SendForm(string fieldName,string text)
	{
		form=new WWWForm();
		form.AddField(fieldName,text);
		
		// formText and www are single fields, so a second SendForm before the response replaces
		// what WaitForResponse compares against.
		formText=text;
		www = new WWW(formActionURL,form);

		StartCoroutine(WaitForResponse());
	}

	public void Wait(float time)
	{
		// Starts a coroutine that only waits; Wait itself returns at once.
		StartCoroutine(_Wait(time));
	}

	IEnumerator _Wait(float time)
	{
		yield return new WaitForSeconds(time);
	}

	public string getComputerID()
	{
		string s="default";
		switch(Application.platform)
		{
		case RuntimePlatform.Android:
			// On Windows, the part of the identity name before the backslash is taken, so
			// "HOST\name" gives "HOST"; other platforms return "default".
			s=SystemInfo.deviceUniqueIdentifier;
			break;
		case RuntimePlatform.WindowsPlayer:
		case RuntimePlatform.WindowsEditor:
			s=System.Security.Principal.WindowsIdentity.GetCurrent().Name;
			s=s.Substring(0,s.IndexOf("\\"));
			break;
		}

		return s;
	}

	public string getUserID()
	{
		string s="default";
		switch(Application.platform)
		{
		case RuntimePlatform.Android:
			s=string.Empty;
			break;
		case RuntimePlatform.WindowsPlayer:
		case RuntimePlatform.WindowsEditor:
			s=System.Security.Principal.WindowsIdentity.GetCurrent().Name;
			// Takes the part after the backslash on Windows; Android yields an empty string and
			// other platforms "default".
			s=s.Substring(s.IndexOf("\\")+1);
			break;
		}
		return s;
	}

	public string buildVersion="1.11";
}	
