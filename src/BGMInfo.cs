/*
 * Holds one background music entry; isExist treats any ID above zero as set.
 */
using UnityEngine;

public struct BGMInfo
{
    public int ID;
    public string bgmname;
    public float inTime;
    public float outTime;

    public bool isExist()
    {
        return ID > 0;
    }

}
