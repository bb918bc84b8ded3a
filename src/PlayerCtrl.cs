/*
 * Declares an int pair and a player's record of board state, stats, flags and equipped items. The
 * record's deep copy is made by writing it to XML in memory and reading it back. The copy
 * therefore carries what XmlSerializer writes: the public fields, including the item array.
 */
using UnityEngine;
using System.IO;
using System.Xml.Serialization;

//======================================
//int型のペア
//======================================
public class Pair{
	public int Value1, Value2;
	public Pair()
	{
		Value1 = 0;
		// The parameterless default leaves Value2 at int.MaxValue, so no int value exceeds a fresh
		// pair's Value2.
		Value2 = int.MaxValue;
	}
	public Pair(int d, int c){
		this.Value1 = d;
		this.Value2 = c;
	}
}


//========================================
// プレイヤー情報
//========================================
[System.Serializable()]
public class PlayerInfo
{
	
	public short 	ID;  // IDは番号順
	public string		CharaName;
	public short 	MPower;
	public short 	Mana;  //最大４
	public byte 	User;
	public short 	X,Y;  //座標

	public short 	step;  //歩いた歩数
	public short 	IncomePoint;  //持ちエリア(場所のID１～うんちゃら)
	public short		degree;
	public float 	tmpTime;
	public bool 	alive;
	public short		Left;
	public short		DiceNum;  // サイコロの Max
	public float		IncomeRate;
	public float		PayRate;
	public float		BuyRate;
	public bool		Reflect;
	public bool		AutoDice;
	public short		BuyPower;
	public bool		ForceRest;
	public short		PayLimit;
	public bool		ForceWinkle;
	public int		ReservedDice = -1;
	public bool		InvisiArea;
	public bool		CancelAbility;
	public bool		InitMember;
	public bool		GoingToBealive = false;
	
	public short		Open;
	public short		StoryOpen;
	public short		StartX;
	public short		StartY;
	public int[]		item = new int[(int)eGB_Const.MAX_ITEM]; // 装備中のアイテム
	public int			prevX;
	public int			prevY;
	
	//-------
	
	public int		Rest;
	public int		DiceUseNum;
	public bool		ForcedStop;
	public bool		bPaid;		// さとりのコンボ
	
	//================================
	// コンストラクタ
	//================================
	public PlayerInfo()
	{
		// ID付与
		item = new int[(int)eGB_Const.MAX_ITEM];
		ID = 0;
		// IncomePoint starts at -1 rather than 0, outside the area IDs from 1 upward that the
		// field's comment gives.
		IncomePoint = -1;

	}
	//================================
	// 深いコピーを返す
	//================================
	public PlayerInfo DeepClone()
	{
	 	object	objClone;
	
	    using(MemoryStream memStream = new MemoryStream())
		{
			// XmlSerializer rebuilds the copy through the public parameterless constructor, so its
			// defaults are set first and then overwritten by the serialized values.
			XmlSerializer	xs = new XmlSerializer( typeof(PlayerInfo) );
			xs.Serialize(memStream, this);
			memStream.Position = 0;
			objClone = (xs.Deserialize(memStream) as PlayerInfo);
		}
		return( objClone as PlayerInfo );
	}

}
