/*
 * Registers the game's screen modes with their sprite resources, keeps system settings and 64
 * achievement flags in PlayerPrefs, and loads the player, area, message, surface-template and BGM
 * XML tables from Resources. At start it copies bundled character archives into the Chara folder,
 * replacing older versions, and builds the lists of available characters from the installed files.
 * addPlayerInfo then extends the player and template tables with entries read from those archives,
 * so EnableChara must already be filled when it runs. Lookup helpers map character IDs to entries
 * in gi.entryInfo for networked play.
 */
using UnityEngine;
using System.Collections;
using System.Xml;
using System.Xml.Serialization;


public class TOHOPOLY  : NetGameManager {
    public GameInfo gi = new GameInfo();
    public PlayerInfo[] playerInfo;
    public AreaInfo[] areaInfo;
    public float waitTime;
    public LangMsg[] langMsg;
    public TmplSrfInfo[] TmplSrf;
    public BGMInfo[] BGM;
    public Hashtable valueTable = new Hashtable();
    public Stack SubStack = new Stack();
    public Stack SwitchStack = new Stack();
    public bool bTradeEdit = false;
    /// <summary>
    /// Sixty-four flags indexed by eAcheive values; they are saved as two ints in
    /// sysInfo.Achievement, 32 bits each.
    /// </summary>
    public BitArray Achieve = new BitArray(64);
	public short[] Cell = new short[]{
		-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,
		-1,-1,-1,-1,-1,-1,-1,21,25,27,26,
		28,29,30,-1,-1,34,35,41,40,-1,
		-1,-1,24,-1,-1,-1,-1,-1,31,32,
		53,33,-1,-1,42,43,-1,-1,23,22,
		52,37,36,38,39,-1,-1,-1,-1,-1,
		-1,1,-1,-1,-1,51,-1,-1,-1,-1,
		-1,-1,4,5,48,47,2,0,-1,-1,
		-1,50,-1,-1,-1,-1,-1,7,6,-1,
		-1,-1,-1,3,-1,-1,-1,20,-1,-1,
		17,16,15,44,-1,-1,-1,-1,-1,45,
		-1,-1,-1,19,49,18,14,-1,-1,13,
		10,12,11,46,9,8,-1,-1,-1,-1,
		-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,
		-1,-1,-1,-1
	};
	public ArrayList his = new ArrayList();
	public string gameName = "TOHOPOLY_QUELLING_OF_LOTUS_REALM";
	public int gamePort = 25002;

    /// <summary>
    /// IDs of characters whose plain archive is installed; filled by installBundleCharaData and
    /// read by addPlayerInfo.
    /// </summary>
    public ArrayList EnableChara = new ArrayList();
    /// <summary>
    /// Subset of EnableChara whose archive contains a story.txt entry.
    /// </summary>
    public ArrayList EnableStory = new ArrayList();
    public ArrayList EnableSimple = new ArrayList();


    /// <summary>
    /// Creates the gi lists up front so later code can add to them without null checks; the target
    /// resolution is fixed at 1024x576.
    /// </summary>
    TOHOPOLY()
    {
        this.idWidth = 1024;
        this.idHeight = 576;
        gi.areaInfo = new ArrayList();
        gi.mikujiCost = new ArrayList();
        gi.itemCost = new ArrayList();
        gi.valueTableKey = new ArrayList();
        gi.valueTableValue = new ArrayList();
        gi.SubStack = new ArrayList();
        gi.SwitchStack = new ArrayList();        
    }

    protected override void ManagerOnStart()
    {
        // Each mode is paired with the Resources path of its sprite data.
        this.RegistMode(eGAMEMODE.GM_LOGO, new GM_LOGO(), "Text/sprLogo");
        this.RegistMode(eGAMEMODE.GM_TITLEMENU, new GM_TITLEMENU(), "Text/sprTitleMenu");
        this.RegistMode(eGAMEMODE.GM_CHARASELECT, new GM_CHARASELECT(), "Text/sprCharaSelect");
        this.RegistMode(eGAMEMODE.GM_GAMEBOARD, new GM_GAMEBOARD(), "Text/sprGameBoard");
        this.RegistMode(eGAMEMODE.GM_ROLLDICE, new GM_ROLLDICE(), "Text/sprRollDice");
        this.RegistMode(eGAMEMODE.GM_SAVELOAD, new GM_SAVELOAD(), "Text/sprSaveLoad");
        this.RegistMode(eGAMEMODE.GM_CONFIG, new GM_CONFIG(), "Text/sprConfig");
        this.RegistMode(eGAMEMODE.GM_TUTORIAL, new GM_TUTORIAL(), "Text/sprTutorial");
        this.RegistMode(eGAMEMODE.GM_ADV, new GM_ADV(), "Text/sprAdv");
        this.RegistMode(eGAMEMODE.GM_ASKPURCHASE, new GM_ASKPURCHASE(), "Text/sprAskPurchase");
        this.RegistMode(eGAMEMODE.GM_ASKWHICH, new GM_ASKWHICH(), "Text/sprAskWhich");
        this.RegistMode(eGAMEMODE.GM_DISPSERIF, new GM_DISPSERIF(), "Text/sprDispSerif");
        this.RegistMode(eGAMEMODE.GM_MIKUJI, new GM_MIKUJI(), "Text/sprMikuji");
        this.RegistMode(eGAMEMODE.GM_BROWSEAREA, new GM_BROWSEAREA(), "Text/sprBrowseArea");
        this.RegistMode(eGAMEMODE.GM_YSENODLG, new GM_YSENODLG(), "Text/sprYesNoDlg");
        this.RegistMode(eGAMEMODE.GM_OKDLG, new GM_OKDLG(), "Text/sprOkDlg");
        this.RegistMode(eGAMEMODE.GM_LABEL, new GM_LABEL(), "Text/sprLabel");
        this.RegistMode(eGAMEMODE.GM_SRF, new GM_SRF(), "Text/sprSrf");
        this.RegistMode(eGAMEMODE.GM_KORIN, new GM_KORIN(), "Text/sprKorin");
        this.RegistMode(eGAMEMODE.GM_SYSDLG, new GM_SYSDLG(), "Text/sprSysDlg");
        this.RegistMode(eGAMEMODE.GM_HISTORY, new GM_HISTORY(), "Text/sprHistory");
        this.RegistMode(eGAMEMODE.GM_REDIST, new GM_REDIST(), "Text/sprRedist");
        this.RegistMode(eGAMEMODE.GM_NEGO, new GM_NEGO(), "Text/sprNego");

        // The Chara folder must exist before installBundleCharaData below writes archive copies
        // into it.
        if (!System.IO.Directory.Exists(Application.persistentDataPath+"/TohoSave/"))
        {        
            System.IO.Directory.CreateDirectory(Application.persistentDataPath+"/TohoSave/");
        }
        if (!System.IO.Directory.Exists(Application.persistentDataPath + "/Chara/"))
        {
            System.IO.Directory.CreateDirectory(Application.persistentDataPath + "/Chara/");
        }

        this.RegistMode(eGAMEMODE.GM_TWITTERDLG, new GM_TWITTERDLG(), "Text/sprTwitterDlg");
        this.RegistMode(eGAMEMODE.GM_SERVERDLG, new GM_SERVERDLG(), "Text/sprServerDlg");

        // Online Mode
        this.RegistMode(eGAMEMODE.GM_LOBBY, new GM_LOBBY(), "Text/sprLobby");
        this.RegistMode(eGAMEMODE.GM_COMMPNL, new GM_COMMPNL(), "Text/sprCommPnl");
        this.RegistMode(eGAMEMODE.GM_MEMBER, new GM_MEMBER(), "Text/sprMember");

        // Reset here so networked entries start empty before the lookup helpers use them.
        gi.entryInfo = new ArrayList();
        installBundleCharaData();
    }

    /// <summary>
    /// Writes first-run defaults and saves them at once, so the reads in SysLoadData that follow
    /// find real values.
    /// </summary>
    public void InitSysData()
    {
        sysInfo.BGM_Volume = 3;
        sysInfo.SE_Volume = 3;
        sysInfo.Language = eLangMsg.Japanese;
        // waitTime mirrors floatVar[0]; both are set so the in-memory value and the saved slot
        // agree.
        waitTime = sysInfo.floatVar[0] = 0.5f;
        sysInfo.intVar[0] = 5;

        // Bits 0 to 3 set means the first saved Achievement int becomes 1+2+4+8 = 15 and the
        // second stays 0.
        Achieve = new BitArray(64);
        Achieve[0] = true;
        Achieve[1] = true;
        Achieve[2] = true;
        Achieve[3] = true;
        sysInfo.srvPort = this.gamePort;
        SysSaveData();

        Debug.Log("SystemInfo Inited.");
    }

    protected override void LoadGameData()
    {
        SysLoadData();
        LoadGameInfo();
    }

    public void SysLoadData()
    {
        // A missing "initialized" key marks a first run: all prefs are wiped and defaults written
        // before anything is read.
        if (!PlayerPrefs.HasKey("initialized"))
        {
            PlayerPrefs.DeleteAll();
            PlayerPrefs.SetInt("initialized", 1);
            InitSysData();
        }

        sysInfo.ProductLevel       = PlayerPrefs.GetString("ProductLevel");
        sysInfo.BGM_Volume         = (short)PlayerPrefs.GetInt("BGM_Volume");
        sysInfo.SE_Volume          = (short)PlayerPrefs.GetInt("SE_Volume");
        sysInfo.SPEED              = (short)PlayerPrefs.GetInt("SPEED");
        sysInfo.AUTOSPEED          = (short)PlayerPrefs.GetInt("AUTOSPEED");
        sysInfo.Language           = (eLangMsg)PlayerPrefs.GetInt("Language");

        // Two ints hold the 64 achievement bits, matching the BitArray(64) size used elsewhere.
        for (int i = 0; i < 2; ++i)
        {
            sysInfo.Achievement[i] = PlayerPrefs.GetInt("Achievement_" + i);
        }

        for (int i = 0; i < 256; ++i)
        {
            sysInfo.intVar[i]      = (short)PlayerPrefs.GetInt("intVar_" + i);
        }

        for (int i = 0; i < 256; ++i)
        {
            sysInfo.floatVar[i]      = PlayerPrefs.GetFloat("floatVar_" + i);
        }

        // Restores waitTime from the slot SysSaveData writes it to.
        waitTime = sysInfo.floatVar[0];

        // BitArray(int[]) turns the two ints back into 64 flags, low bit of the first int first.
        Achieve = new BitArray(sysInfo.Achievement);
    }

    public void SysSaveData()
    {
        // waitTime and Achieve are copied into sysInfo first so the writes below save their
        // current values.
        sysInfo.floatVar[0] = waitTime;
        // CopyTo packs the 64 bits into the first two ints of sysInfo.Achievement, which must hold
        // at least two elements.
        Achieve.CopyTo(sysInfo.Achievement, 0);
        PlayerPrefs.SetString("ProductLevel", sysInfo.ProductLevel);
        PlayerPrefs.SetInt("BGM_Volume", sysInfo.BGM_Volume);
        PlayerPrefs.SetInt("SE_Volume", sysInfo.SE_Volume);
        PlayerPrefs.SetInt("SPEED", sysInfo.SPEED);
        PlayerPrefs.SetInt("AUTOSPEED", sysInfo.AUTOSPEED);
        PlayerPrefs.SetInt("Language", (int)sysInfo.Language);

        for (int i = 0; i < 2; ++i)
        {
            PlayerPrefs.SetInt("Achievement_"+i, sysInfo.Achievement[i]);
        }

        for (int i = 0; i < 256; ++i)
        {
            PlayerPrefs.SetInt("intVar_" + i, (int)sysInfo.intVar[i]);
        }

        for (int i = 0; i < 256; ++i)
        {
            PlayerPrefs.SetFloat("floatVar_" + i, sysInfo.floatVar[i]);
        }

        PlayerPrefs.Save();
    }

    /// <summary>
    /// Each table is an XML TextAsset whose root element name must match the XmlRootAttribute
    /// given; the parsed arrays replace the fields wholesale.
    /// </summary>
    public void LoadGameInfo()
    {
        TextAsset xml = (TextAsset)Resources.Load("Text/Player");

        XmlDocument doc = new XmlDocument();
        doc.LoadXml(xml.text);

        XmlSerializer serializer = new XmlSerializer(typeof(PlayerInfo[]), new XmlRootAttribute("Player"));
        playerInfo = serializer.Deserialize(new XmlNodeReader(doc)) as PlayerInfo[];

        xml = (TextAsset)Resources.Load("Text/Area");
        doc = new XmlDocument();
        doc.LoadXml(xml.text);

        serializer = new XmlSerializer(typeof(AreaInfo[]), new XmlRootAttribute("Area"));
        areaInfo = serializer.Deserialize(new XmlNodeReader(doc)) as AreaInfo[];

        xml = (TextAsset)Resources.Load("Text/Lang");
        doc = new XmlDocument();
        doc.LoadXml(xml.text);
        serializer = new XmlSerializer(typeof(LangMsg[]), new XmlRootAttribute("Lang"));
        langMsg = serializer.Deserialize(new XmlNodeReader(doc)) as LangMsg[];

        xml = (TextAsset)Resources.Load("Text/Tmpl_Srf");
        doc = new XmlDocument();
        doc.LoadXml(xml.text);
        serializer = new XmlSerializer(typeof(TmplSrfInfo[]), new XmlRootAttribute("Tmpl_Srf"));
        TmplSrf = serializer.Deserialize(new XmlNodeReader(doc)) as TmplSrfInfo[];

        xml = (TextAsset)Resources.Load("Text/BGM");
        doc = new XmlDocument();
        doc.LoadXml(xml.text);
        serializer = new XmlSerializer(typeof(BGMInfo[]), new XmlRootAttribute("BGM"));
        BGM = serializer.Deserialize(new XmlNodeReader(doc)) as BGMInfo[];

        // Runs after the base tables load because it grows playerInfo and TmplSrf with archive
        // entries beyond their lengths.
        addPlayerInfo();
        
    }

    public bool isFullProduct()
    {

    setFullProduct();
    bool state = false;
		string laststr = sysInfo.getProductLevel();
		if (laststr == "TOHOPOLY_FULLPRODUCT") {
						state = true;
		}
		return state;
    }
    public void setFullProduct()
    {
        sysInfo.setProductLevel("TOHOPOLY_FULLPRODUCT");
    }
    public void resetFullProduct()
    {
        sysInfo.setProductLevel(string.Empty);
    }
	/// <summary>
	/// Returns the version byte of the installed archive for character no, or -1 if no file exists;
	/// nn = 1 checks the underscore-prefixed variant.
	/// </summary>
	public int checkProductChara( int no, int nn ){
		int res = -1;

        string cid = getComputerID();

        string chpath = Application.persistentDataPath + "/Chara/";
        // The file name is the four-digit ID encrypted with the computer ID, e.g. 7 becomes the
        // encrypted form of "0007" plus ".nzs", so the same character gets different names on
        // different machines.
        string enfile = Encrypt.EncryptHexString( no.ToString("D4"), cid ) + ".nzs";
        if ( nn == 1 ) {
          enfile = Encrypt.EncryptHexString( "_" + no.ToString("D4"), cid ) + ".nzs";
        }

        if (System.IO.File.Exists(chpath + enfile)) {
            res = getArchiveVersion(chpath+enfile);
        }

		return res;
	}

    /// <summary>
    /// True only when the plain archive exists and contains a story.txt entry.
    /// </summary>
    public bool checkStoryChara(int no )
    {
        bool state = false;

        string cid = getComputerID();
        string chpath = Application.persistentDataPath + "/Chara/";
        string enfile = Encrypt.EncryptHexString(no.ToString("D4"), cid) + ".nzs";

        if (System.IO.File.Exists(chpath + enfile) &&
            GZipStorage.isExist(chpath+enfile, "story.txt"))
        {
            state = true;
        }

        return state;
    }

    /// <summary>
    /// Full path of a character's plain archive; ReloadTexture reads textures from this file.
    /// </summary>
    public string getEncodedFileName(int no )
    {
        string cid = getComputerID();
        string chpath = Application.persistentDataPath + "/Chara/";
        string enfile = Encrypt.EncryptHexString(no.ToString("D4"), cid) + ".nzs";

        Debug.Log(no+" = "+enfile);

        return chpath + enfile;
    }

    /// <summary>
    /// Full path of the underscore-prefixed archive, from which addPlayerInfo reads playerinfo.xml
    /// and Tmpl_Srf.xml.
    /// </summary>
    public string _getEncodedFileName(int no)
    {
        string cid = getComputerID();
        string chpath = Application.persistentDataPath + "/Chara/";
        string enfile = Encrypt.EncryptHexString("_"+no.ToString("D4"), cid) + ".nzs";

        Debug.Log(no + " = " + enfile);

        return chpath + enfile;
    }


	/// <summary>
	/// Overwrites the installed plain archive with the bundled "Chara/CharaNNN" resource, where NNN
	/// is three digits, e.g. 7 gives Chara007.
	/// </summary>
	public void copyCharaData( int no ) {
	
		string cid = getComputerID();
		string chpath = Application.persistentDataPath+"/Chara/";
		string enfile = Encrypt.EncryptHexString( no.ToString("D4"), cid )+".nzs";

		Debug.Log(chpath+enfile);
		TextAsset ta = (TextAsset)Resources.Load( "Chara/Chara"+no.ToString("D3") );
		// A missing resource or a failed write both raise inside this try and are only logged,
		// leaving any existing file as it was.
		try {
		System.IO.File.WriteAllBytes( chpath + enfile, ta.bytes );
		} catch( System.Exception ex ) {
			Debug.Log( "Chara data write error "+ex.Message );
		}
	}

    public void _copyCharaData( int no ) {

        string cid = getComputerID();
        string chpath = Application.persistentDataPath+"/Chara/";
        string enfile = Encrypt.EncryptHexString( "_"+no.ToString("D4"), cid )+".nzs";
        
        Debug.Log( chpath + enfile );
        TextAsset ta = (TextAsset)Resources.Load( "Chara/_Chara"+no.ToString("D3") );
        try {
            System.IO.File.WriteAllBytes( chpath + enfile, ta.bytes );
        } catch( System.Exception ex ) {
            Debug.Log( "Chara data write error "+ex.Message );
        }
    }

    /// <summary>
    /// Reads the first 16 bytes and returns byte 12 as a version from 0 to 255; bundled versions
    /// are read from the same offset, so the two compare directly.
    /// </summary>
    private int getArchiveVersion(string fname )
    {
        System.IO.FileStream cfs = new System.IO.FileStream(fname, System.IO.FileMode.Open, System.IO.FileAccess.Read);

        byte[] b = new byte[16];
        cfs.Read(b, 0, 16);
        cfs.Dispose();

        return (int)b[12];
    }

	/// <summary>
	/// Maps each character ID from 1 to 35 that has a bundled resource to its version byte as a
	/// string; nn = 1 looks up the "_Chara" resources instead.
	/// </summary>
	private Hashtable getBundleChara( int nn ) {
		Hashtable res = new Hashtable();
		for( int no=1 ; no < 36 ; no++ ) {
          string filename = "Chara/Chara"+no.ToString("D3");
          if ( nn == 1 ) {
              filename = "Chara/_Chara"+no.ToString("D3");
          }
			TextAsset ta = (TextAsset)Resources.Load( filename );
			if ( ta != null ) {
				res[no.ToString()] = ta.bytes[12].ToString();
			} 
		}
		return res;
	}
	/// <summary>
	/// Same ID-to-version map as getBundleChara but for files already in the Chara folder; versions
	/// are strings so both maps can be parsed the same way.
	/// </summary>
	private Hashtable getInstallChara( int nn ) {
		Hashtable res = new Hashtable();
		for( int no=1 ; no < 36 ; no++ ) {
		  int ver = checkProductChara(no,nn);
			if ( ver >= 0 ) {
				res[no.ToString()] = ver.ToString();
			} 
		}
		return res;
	}



	public void installBundleCharaData() {

		Hashtable bundleChara = getBundleChara(0);
		Debug.Log( "bundleChara num = "+bundleChara.Count );
		Hashtable installedChara = getInstallChara(0);
		Debug.Log( "installedChara num = "+installedChara.Count );
        
		Hashtable _bundleChara = getBundleChara(1);
		Debug.Log( "_bundleChara num = "+_bundleChara.Count );
		Hashtable _installedChara = getInstallChara(1);
		Debug.Log( "_installedChara num = "+_installedChara.Count );

		
		// For each ID, a bundled archive is copied when none is installed or when its version is
		// higher, e.g. bundled 3 over installed 2 is replaced, while 2 over 3 is kept; the plain
		// and underscore sets are handled independently.
		for( int n = 1 ; n < 36 ; n++ ) {
			if ( bundleChara.ContainsKey(n.ToString()) && (!installedChara.ContainsKey(n.ToString()))) {
				copyCharaData( n );
				Debug.Log( "Chara Copied... "+n );
			}
			else if ( bundleChara.ContainsKey(n.ToString()) && installedChara.ContainsKey(n.ToString()) ) {
				int bver = int.Parse((string)bundleChara[n.ToString()]);
				int iver = int.Parse((string)installedChara[n.ToString()]);
				if ( bver > iver ) {
					copyCharaData( n );
					Debug.Log( "Chara Updated... "+n );		
				}
			}
            if ( _bundleChara.ContainsKey(n.ToString()) && (!_installedChara.ContainsKey(n.ToString()))) {
                _copyCharaData( n );
                Debug.Log( "_Chara Copied... "+n );
            }
            else if ( _bundleChara.ContainsKey(n.ToString()) && _installedChara.ContainsKey(n.ToString()) ) {
                int bver = int.Parse((string)_bundleChara[n.ToString()]);
                int iver = int.Parse((string)_installedChara[n.ToString()]);
                if ( bver > iver ) {
                    _copyCharaData( n );
                    Debug.Log( "_Chara Updated... "+n );		
                }
            }
		}

        // read installedChara
        EnableChara = new ArrayList();
        // The installed set is scanned again so copies made in the loop above are included.
        foreach (string key in this.getInstallChara(0).Keys)
        {
            EnableChara.Add(int.Parse(key));
        }
		Debug.Log( "EnableChara num = "+EnableChara.Count );
        // EnableStory and EnableSimple are appended to and not cleared here, so each call adds to
        // what is already there.
        foreach( int cid in EnableChara)
        {
            if (checkStoryChara(cid))
            {
                EnableStory.Add(cid);
            }
            EnableSimple.Add(cid);
        }
		Debug.Log( "EnableStory num = "+EnableStory.Count );
		Debug.Log( "EnableSimple num = "+EnableSimple.Count );
	}

	/// <summary>
	/// playerInfo and TmplSrf are indexed by ID minus one, so both arrays are grown to the highest
	/// enabled ID first; with EnableChara {3, 40} and 35 entries, playerInfo grows to 40 and slot
	/// 39 is filled from archive 40.
	/// </summary>
	public void addPlayerInfo() {
        int max = 0;
		foreach( int p in EnableChara ) {
           if ( max < p ) {
              max = p;
           }
        }
        // Only grows; when EnableChara is empty max stays 0 and nothing changes.
        if ( max > playerInfo.Length ) {
        PlayerInfo [] pi = new PlayerInfo[max];
        System.Array.Copy( playerInfo, pi, playerInfo.Length );
        playerInfo = pi;
        }

		foreach( int p in EnableChara ) {
		    // Only empty slots are filled, so entries from Text/Player are kept and only IDs
		    // beyond it come from archives.
		    if ( playerInfo[p-1] == null ) {
				
				Debug.Log( "read playerinfo.xml = "+p );

                byte [] o = GZipStorage.UnPack( this._getEncodedFileName( p ), "playerinfo.xml" );
                string xml = System.Text.Encoding.UTF8.GetString(o);
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xml);
                XmlSerializer serializer = new XmlSerializer(typeof(PlayerInfo[]), new XmlRootAttribute("Player"));
                PlayerInfo [] pj = serializer.Deserialize(new XmlNodeReader(doc)) as PlayerInfo[];
                
                // Only the first PlayerInfo in the archive's playerinfo.xml is used.
                playerInfo[p-1] = pj[0];
		    }
			// Characters flagged InitMember get both their enable flag and their story flag set.
			if ( playerInfo[p-1].InitMember ) {
               setAchievement( p, true );
               setStoryAchievement( p, true );
				Debug.Log( "InitMember = "+p );
			}
		}

        if ( max > TmplSrf.Length ) {
        TmplSrfInfo [] ts = new TmplSrfInfo[max];
        System.Array.Copy( TmplSrf, ts, TmplSrf.Length );
        TmplSrf = ts;
        }

		foreach( int p in EnableChara ) {
		    // A slot whose BUY1 is null is filled from the first entry of the archive's
		    // Tmpl_Srf.xml.
		    if ( TmplSrf[p-1].BUY1 == null ) {
                
                Debug.Log( "read TmplSrf.xml = "+p );

                byte [] o = GZipStorage.UnPack( this._getEncodedFileName( p ), "Tmpl_Srf.xml" );
                string xml = System.Text.Encoding.UTF8.GetString(o);
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xml);
                XmlSerializer serializer = new XmlSerializer(typeof(TmplSrfInfo[]), new XmlRootAttribute("Tmpl_Srf"));
                TmplSrfInfo [] tj = serializer.Deserialize(new XmlNodeReader(doc)) as TmplSrfInfo[];
                
                TmplSrf[p-1] = tj[0];
            }
        }

	}
	/// <summary>
	/// Each line of Text/startchara must be a 1-based character number that fits the 64 flags, e.g.
	/// "5" sets Achieve[4]; a line that is not a number makes int.Parse throw.
	/// </summary>
	public void checkStartChara() {
		TextAsset ta1 = (TextAsset)Resources.Load("Text/startchara");
		string[] scd = ta1.text.Split('\n');
		foreach( string s in scd ) {
			string ss=s.Trim();
			int no = int.Parse(ss) - 1;
			Achieve[no]=true;
		}	
	}


    /// <summary>
    /// Reloads a sprite's texture from an entry named filename inside the character's plain
    /// archive.
    /// </summary>
    public void ReloadTexture(int no, string sprname, string filename )
    {
        SM.texCtrl.Reload(sprname, this.getEncodedFileName(no), filename);
    }

    /// <summary>
    /// Same as ReloadTexture but reads from the underscore-prefixed archive.
    /// </summary>
    public void _ReloadTexture(int no, string sprname, string filename)
    {
        SM.texCtrl.Reload(sprname, this._getEncodedFileName(no), filename);
    }

	public void loadAudio(int no, string filename) {
        AudioClip clip = Resources.Load("Sound/" + bgmInfo.bgmname, typeof(AudioClip)) as AudioClip;
		GameObject obj = new GameObject (bgmInfo.bgmname);
		obj.transform.position = transform.position;
		AudioSource audios = obj.AddComponent<AudioSource> ();
		audios.name = bgmInfo.bgmname;
		bgmObj.Add (audios);
		audios.clip = clip;
        if ( sysInfo == null ) {
            Debug.Log( "sysInfo is null" );
        }
		audios.volume = (sysInfo.BGM_Volume) / 10f;
		audios.Play();
		// The object and its AudioSource are destroyed one clip length after starting.
		Destroy(obj,clip.length);//再生後にゲームオブジェクトを破棄
        // An outTime of 0 means loop from the end of the clip.
        if ( bgmInfo.outTime == 0.0f ) {
			bgmInfo.outTime = clip.length;
		}
		//ループ処理
        InvokeRepeating("PlayingBGM", bgmInfo.outTime, bgmInfo.outTime-bgmInfo.inTime);

	}

    // Network Game function

    public int getEntryIDFromCharaID(int cid)
    {
        // Linear search returning the index of the first entry with a matching ID, or -1 when none
        // matches.
        int eid = -1;
        for (int i = 0; i < gi.entryInfo.Count; ++i)
        {
            if (((PlayerInfo)gi.entryInfo[i]).ID == cid)
            {
                eid = i;
                break;
            }
        }
        return eid;
    }

    /// <summary>
    /// No range check: an eid outside gi.entryInfo makes the ArrayList indexer throw
    /// ArgumentOutOfRangeException.
    /// </summary>
    public PlayerInfo getPlayerInfo( int eid ) {
        return (PlayerInfo)gi.entryInfo[eid];
    }

    public PlayerInfo getPlayerInfoFromCid(int cid )
    {
        int eid = getEntryIDFromCharaID(cid);
        if (eid >= 0)
        {
            return (PlayerInfo)gi.entryInfo[eid];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Returns the first entry whose User is 0, or null when there is none.
    /// </summary>
    public PlayerInfo getLocalPlayerInfo()
    {
        for (int i = 0; i < gi.entryInfo.Count; ++i)
        {
            if (((PlayerInfo)gi.entryInfo[i]).User == 0)
            {
                return (PlayerInfo)gi.entryInfo[i];
            }
        }
        return null;
    }

    public bool getAchievement(int cid) {
        // The enum member is found by name, e.g. cid 12 parses "EnableChara12"; an ID with no such
        // member makes Enum.Parse throw ArgumentException.
        eAcheive a = (eAcheive)(System.Enum.Parse(typeof(eAcheive),"EnableChara"+cid));
        return Achieve[(int)a];
    }
    public void setAchievement(int cid,bool v) {
        eAcheive a = (eAcheive)(System.Enum.Parse(typeof(eAcheive),"EnableChara"+cid));
        Achieve[(int)a] = v;
    }
    public bool getStoryAchievement(int cid) {
        // Same lookup scheme with the "StoryOpen" prefix, so story flags sit at their own eAcheive
        // values within the same 64 bits.
        eAcheive a = (eAcheive)(System.Enum.Parse(typeof(eAcheive),"StoryOpen"+cid));
        return Achieve[(int)a];
    }
    public void setStoryAchievement(int cid,bool v) {
        eAcheive a = (eAcheive)(System.Enum.Parse(typeof(eAcheive),"StoryOpen"+cid));
        Achieve[(int)a] = v;
    }

}
