/*
 * Runs a line-based scenario script. Lines are stored under keys made of a label and a zero-padded
 * line number, and are executed by index. Each line is dispatched by its first word to a
 * registered handler. Init must run first to register the built-in commands, and gameMgr must be a
 * TOHOPOLY, whose variable table and gosub and switch stacks this class resets and uses. if, else
 * and case blocks work by skipping lines forward.
 */
using UnityEngine;
using System.Collections;


public class ScriptCtrl {
	
	public GameManager gameMgr;

	/// <summary>
	/// Kept sorted by key, so lines run grouped by label in sorted label order, not file order.
	/// Running past a label's last line continues into the next label.
	/// </summary>
	private SortedList			 scrData = new SortedList();						//スクリプトシナリオデータ
	private Hashtable			scrFunc = new Hashtable();
	
	
	private int					localLine;										//ローカルの行番号
	/// <summary>
	/// Index of the next line to run; anything outside 0..Count-1 counts as finished.
	/// </summary>
	public int					globalLine;										//グローバルの行番号

	private string				nowLabel = "main";								//現在参照しているラベル
	private string				addLabel = string.Empty;								//[ラベル]を格納する用
	
	private char[]				delimit = new char[]{' ', '\t'};
	

	public ScriptCtrl ()
	{
	}

	public void Init()
	{
		addFunc("if",			new ScriptFunc(this.sfIf));
		addFunc("then",			new ScriptFunc(this.sfThen));
		addFunc("else",			new ScriptFunc(this.sfElse));
		addFunc("endif",		new ScriptFunc(this.sfEndif));
		addFunc("goto",			new ScriptFunc(this.sfGoto));
		addFunc("gosub",		new ScriptFunc(this.sfGosub));
		addFunc("return",		new ScriptFunc(this.sfReturn));
        addFunc("set",			new ScriptFunc(this.sfSet));
		addFunc("switch",		new ScriptFunc(this.sfSwitch));
		addFunc("endswitch",	new ScriptFunc(this.sfEndswitch));
		addFunc("case",			new ScriptFunc(this.sfCase));
		addFunc("endcase",		new ScriptFunc(this.sfEndcase));
		addFunc("exit",			new ScriptFunc(this.sfExit));
	}

	public void Clear()
	{
		scrData	 = new SortedList();
		((TOHOPOLY)gameMgr).valueTable	= new Hashtable();
		((TOHOPOLY)gameMgr).SubStack	= new Stack();
		((TOHOPOLY)gameMgr).SwitchStack	= new Stack();
		
		nowLabel = "main";
		addLabel = string.Empty;
		localLine=0;
		globalLine=0;
	}


    public bool isInScript()
    {
        return ( 0 <= globalLine && globalLine < scrData.Count );
    }

    public bool isJumpable(string lbl)
    {
        return scrData.ContainsKey( (lbl+"|000000").ToLower() );
    }
	
    
    // 文字列sのstart文字からend文字までの文字列を返す
    public string getParentheticstring( string s, char start, char end )
    {
        int iStart = s.IndexOf( start );
        int iEnd   = s.IndexOf( end );
        return( s.Substring( iStart+1, iEnd - (iStart+1) ) );
    }

	
    public void		Add( string s )
    {
        s = s.TrimStart(new char[]{});
		string[]	a = s.Split(delimit);
		switch( a[0].ToLower() )
		{
		case "include":
			break;
		case "label":
			nowLabel = a[1].ToLower();
			localLine=0;
			break;
		}
		
		addLabel = string.Empty;
        // Bracket text is appended to the key without advancing localLine. For example, after
        // main|000003, "[a] ..." gets main|000004a, which sorts after the next plain line
        // main|000004.
        if ( a[0].IndexOf('[') ==0)
        {
            addLabel = getParentheticstring( a[0], '[', ']' );
        }
		
		string	key	= nowLabel + "|" + localLine.ToString("D6") + addLabel;
		// The trailing space lets process match an argument-less command, so "endif" becomes
		// "endif ". A repeated key overwrites the earlier line.
		scrData[key] = s+" ";
		if( addLabel == string.Empty )
		{
		localLine++;
        }
    }
	
	// 数値判定
	public static bool IsNumeric( string stTarget )
	{
		double dNullable;
		return ( double.TryParse(
				stTarget,
				System.Globalization.NumberStyles.Any,
				null,
				out dNullable) );
	}
	
	// 数値を得る 数値以外の場合は変数を得る
	public string getValue( string ValueName )
	{
		// Returns a numeric literal as given; otherwise the variable's value under its lowercase
		// name; otherwise an empty string, which makes comparisons false.
		string	val = ValueName.Trim();
		string	Ret = string.Empty;
		if( IsNumeric(val) )
		{
            Ret = val;
		}
        else if( ((TOHOPOLY)gameMgr).valueTable.ContainsKey(val.ToLower()) )
		{
            Ret = (string)((TOHOPOLY)gameMgr).valueTable[val.ToLower()];
		}
		return( Ret );
	}
	
	// 変数に値をセット
	public void setValue( string ValueName, string Value )
	{
		string	val = ValueName.Trim();
        ((TOHOPOLY)gameMgr).valueTable[ val.ToLower() ] = Value;
	}

	/// <summary>
	/// Comparisons parse both sides as decimal numbers, so a value such as "1.5" compares as
	/// IsNumeric accepts it.
	/// </summary>
	public bool execEvaluation( string l, string r, eEquMode equ )
	{
		bool	bRet = false;
		// Only r is resolved here. Under LET the left side stays a name and receives r's value, so
		// "y = x" copies x into y, while a numeric left side stores nothing.
		r = getValue(r);			// 右辺は数値か変数
		
		// lかrが空文字なら処理しない
		if( l.Length>0 && r.Length>0 )
		{
			switch( equ )
			{
				case eEquMode.EQ:
					l = getValue(l);
					if( l.Length>0 && double.Parse(l) == double.Parse(r) )
						bRet = true;
					break;
				case eEquMode.NOT_EQ:
					l = getValue(l);
					if( l.Length>0 && double.Parse(l) != double.Parse(r) )
						bRet = true;
					break;
				case eEquMode.EQ_LARGE:
					l = getValue(l);
					if( l.Length>0 && double.Parse(l) >= double.Parse(r) )
						bRet = true;
					break;
				case eEquMode.EQ_SMALL:
					l = getValue(l);
					if( l.Length>0 && double.Parse(l) <= double.Parse(r) )
						bRet = true;
					break;
				case eEquMode.LET:
					if(!IsNumeric(l))	// 左辺は数値以外
					{
						setValue( l, r );
						bRet = true;
					}
					break;
				case eEquMode.SMALL:
					l = getValue(l);
					if( l.Length>0 && double.Parse(l) < double.Parse(r) )
						bRet = true;
					break;
				case eEquMode.LARGE:
					l = getValue(l);
					if( l.Length>0 && double.Parse(l) > double.Parse(r) )
						bRet = true;
					break;
				default:
					break;
			}
		}
		return( bRet );
	}

	
    //	数式処理
	public bool evalEquation( string equ )
	{
		// 置換できるものはしておく
		bool	bRet = true;
		// Two-character operators are replaced first so "==" is not split into two "=" tokens;
		// each becomes a spaced token from $00 to $05.
		string[]	tests = new string[]{"(", ")",  "==", "!=", "<=", ">="};
		for( int i=0 ; i<tests.Length ; i++)
			equ = equ.Replace(tests[i], " $"+i.ToString("D2")+" ");

		string[]	tests2 = new string[]{"=",  "<",  ">"};
		// The cases below expect $50 to $52, which holds when eEquMode.LET is 50.
		for( int i=0 ; i<tests2.Length ; i++)
			equ = equ.Replace(tests2[i], " $"+((int)eEquMode.LET+i).ToString("D2")+" ");

		
		string[]	ss = equ.Split(delimit);
		string		l = string.Empty;
		string		r = string.Empty;
		eEquMode	mode=eEquMode.START;
		for( int i=0 ; i<ss.Length ; i++)
		{
			if( ss[i].Length == 0) continue;
			switch( ss[i] )
			{
			case "$00":			// start
				mode = eEquMode.START;
				break;
			case "$01":			// end
				// Each closing parenthesis evaluates its group and ANDs the result in, so
				// "(a==1)(b>2)" is true only if both hold.
				bRet &= execEvaluation( l, r, mode );
				mode = eEquMode.END;
				break;
				
			case "$02":			// ==
				mode = eEquMode.EQ;
				break;
			case "$03":			// !=
				mode = eEquMode.NOT_EQ;
				break;
			case "$04":			// <=
				mode = eEquMode.EQ_SMALL;
				break;
			case "$05":			// >=
				mode = eEquMode.EQ_LARGE;
				break;
				
			case "$50":			// =
				mode = eEquMode.LET;
				break;
			case "$51":			// <
				mode = eEquMode.SMALL;
				break;
			case "$52":			// >
				mode = eEquMode.LARGE;
				break;
			default:
				// A word before any operator is l, and every later word overwrites r. In "x==1
				// then", r ends up as "then", whereas "(x==1) then" evaluates before "then"
				// arrives.
				if( mode == eEquMode.START )
					l = ss[i];
				else
					r = ss[i];
				break;
			}
		}
		if( mode != eEquMode.END )
			bRet &= execEvaluation( l, r, mode );
		return bRet;
	}

	public void addFunc( string funcName, ScriptFunc func)
	{
		// Names are lowercased to match the lowercased lines that process reads; registering a
		// name again replaces its handler.
		scrFunc[funcName.ToLower()] = func;
	}

	
    public bool process()
    {
        bool bRet = false;
        string a = (string)scrData.GetByIndex(globalLine);
        // The index advances before the handler runs, so goto can overwrite it, gosub saves the
        // following line, and skipping starts at the next line.
        globalLine ++;
        a = a.TrimStart( new char[]{} );
        a = a.ToLower();
        foreach( string key in scrFunc.Keys )
        {
			// The key plus a space must start the line, so "endif" never matches "if". A line
			// without a registered command does nothing and returns false.
			if( a.IndexOf(key+" ")== 0 )
			{
				// いまあるのを使ってみる
				Debug.Log( "SCR : " + a );
				ScriptFunc	func = (ScriptFunc)scrFunc[key];
				bRet = func( a.Substring(a.IndexOf(" ")+ 1) );
				break;
			}
		}
		return( bRet );
	}

	//	強制的に行へジャンプ
    public void GlobalJump( int line )
    {
        globalLine = line;
    }

	//	１行ずつスクリプトを実行
	public bool execute()
    {
        // Stops when a handler returns true, but the result is true only if lines remain, so exit
        // yields false.
        while( isInScript() )
        {
			// 会話フラグが立った
			if( process() ){
				break;
			}
        }
        return isInScript();
    }
	
	//	指定したラベル名へジャンプする
	public void Jump( string label )
	{
		sfGoto(label);
	}
	
	
	public void loadScenario( string fname )
	{
        TextAsset	ta	= Resources.Load("Script/" + fname ) as TextAsset;
        // Lines are added to those already loaded, continuing under the label set last.
        string[] arl = ta.text.Replace("\r\n", "\n").Split('\n');
		foreach( string a in arl)
			Add(a);
	}
    
    public void loadScenario( string aname, string fname)
    {
        byte[]      btxt = GZipStorage.UnPack( aname, fname );
        string      txt  = System.Text.Encoding.UTF8.GetString( btxt );
        string[] arl = txt.Replace("\r\n", "\n").Split('\n');
        foreach( string a in arl)
            Add(a);
    }

//----------------------------------------------
// SCRIPT COMMAND
//----------------------------------------------

	// If文 真偽判定
    private bool sfIf( string argv) {
		// 論理式を評価する
		if( !evalEquation( argv ) )
		{
			// else か  endif が見つかるまで実行しない
			skipParagraph("else");
		}
		return( false );
	}
	//	then文
	private bool sfThen( string argv) {
		// 何もしない
		return( false );
	}
	//	else文
	private bool sfElse( string argv) {
		// The true branch of an if runs into this line and skips the else body through endif; a
		// false condition has already skipped past it.
		skipParagraph("endif");
		return( false );
	}
	//	endif文
	private bool sfEndif( string argv) {
		// 何もしない
		return( false );
	}
	
	//	強制ジャンプ
    private bool sfGoto( string argv) {
        string label = argv.Trim() + "|000000";

        // An unknown label gives -1, which isInScript treats as outside the script, so execution
        // stops.
        globalLine = scrData.IndexOfKey( label.ToLower() );
		return( false );
	}
	
	//	gosub文
    private bool sfGosub( string argv) {
		((TOHOPOLY)gameMgr).SubStack.Push( globalLine );
        // The pushed index already points past the gosub line, so return resumes there.
        string label = argv.Trim() + "|000000";

        globalLine = scrData.IndexOfKey( label.ToLower() );
		return( false );
	}
	
	//	ジャンプ先から飛んだもとに戻る
    private bool sfReturn( string argv) {
        globalLine = (int)((TOHOPOLY)gameMgr).SubStack.Pop();
		return( false );
	}
	
	//	変数に値をセット
    private bool sfSet( string argv) {
		// val = value
		evalEquation(argv);
		return( false );
	}
	//	switch文
	private bool sfSwitch( string argv) {
		// 変数値を取得
		((TOHOPOLY)gameMgr).SwitchStack.Push( getValue(argv) );
		return( false );
	}
	//	Endswitch
	private bool sfEndswitch( string argv) {
		// スタックポップ
		((TOHOPOLY)gameMgr).SwitchStack.Pop();
		return( false );
	}
	//	Case
	private bool sfCase( string argv) {
		// 変数値と比較 違えばEndcaseまで飛ぶ
		argv = getValue(argv);
		// Compares as strings, so "1" and "1.0" differ here though if treats them as equal. Later
		// case lines are still tested after a match.
		string v = (string)((TOHOPOLY)gameMgr).SwitchStack.Peek();
		if( v != argv)
		{
			skipParagraph("endcase");
		}
		return( false );
	}
	//	Endcase
    private bool sfEndcase( string argv) {
		return( false );
	}
	//	Exit
	private bool sfExit( string argv) {
		globalLine = scrData.Count;
		return( true );
	}

	/// <summary>
	/// Skips lines until one starts with word. A nested if or switch is skipped whole so its own
	/// else/endif/endcase does not end the outer block. Matching is by prefix and, as in process(),
	/// ignores case.
	/// </summary>
	private void skipParagraph( string word )
	{
		while( isInScript() )
		{
			string a= (string)scrData.GetByIndex(globalLine);
			globalLine ++;
			a = a.TrimStart( new char[]{} ).ToLower();
			if( a.IndexOf(word)==0 )
				break;
			// else の場合は endif で止まる。
			if( a.IndexOf("endif")==0 && word=="else")
				break;
			// A nested block is skipped through its own end word, then scanning resumes. For
			// example, when looking for else over "if a", "endif", "else", the scan stops at else.
			if( a.IndexOf("if")==0 )			// ネストしてる
			{
				skipParagraph("endif");
			}
			if( a.IndexOf("switch")==0 )		// ネストしてる
			{
				skipParagraph("endswitch");
			}
		}
	}
	
	
}
