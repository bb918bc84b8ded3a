namespace TohoPolyEnum
{
	/// <summary>Who plays a seat (PlayerInfo.User).</summary>
	public enum ePLAYERTYPE
	{
		LOCALPLAYER = 0,
		COMPUTER1 = 1,
	}

	/// <summary>Directions of an area's Dir bits; UP is y+1, which is down on the screen.</summary>
	public enum eDir
	{
		DIR_LEFT = 1,
		DIR_UP = 2,
		DIR_RIGHT = 4,
		DIR_DOWN = 8,
	}

	/// <summary>GM_SYSDLG's return codes.</summary>
	public enum eParam
	{
		INT_LOAD = 1,
		INT_SAVE,
		INT_CONFIG,
		INT_EXPLAIN,
		INT_HALT,
		INT_HISTORY,
	}
}
