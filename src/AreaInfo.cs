/*
 * Holds one map area's fields and provides a deep copy made by an in-memory XML round trip, plus a
 * value derived from income and a clamped level.
 */
using UnityEngine;
using System.IO;
using System.Xml.Serialization;

//========================================
// エリア情報
//========================================
public class AreaInfo
{
	public short		ID;
	public string		Name;
	public short		Landatr;
	public short		Owner;
	public short		Income;
	public short		Value;
	public short		Affiliation;
	public byte			Dir;
    public int          mapx;
    public int          mapy;
	public int			item;
	public bool		invisible;
	
	public AreaInfo()
	{
	}

	//================================
	// 深いコピーを返す
	//================================
	public AreaInfo DeepClone()
	{
	 	object	objClone;
	
	    using(MemoryStream memStream = new MemoryStream())
		{
			XmlSerializer	xs = new XmlSerializer( typeof(AreaInfo) );
			xs.Serialize(memStream, this);
			memStream.Position = 0;
			objClone = (xs.Deserialize(memStream) as AreaInfo);
		}
		return( objClone as AreaInfo );
	}

    /// <summary>
    /// Multiplies Income by a table factor picked by Value clamped to 0..6, then by 5. For example,
    /// Income 10 with Value 3 gives 10*3*5 = 150, and Value 9 uses the factor 8.
    /// </summary>
    public short NowValue()
    {
        float[] a = new float[7];
        a[0]=1; a[1]=1.5f; a[2]=2; a[3]=3; a[4]=4; a[5]=6; a[6]=8;
        int i = Value;
        if( Value <0    ) i = 0;
        if( Value >6    ) i = 6;
	    return (short)(Income * a[i] * 5);
    }
	
}
