/*
 * Holds four scenario names set by a private constructor; LoadScn is empty.
 */
using UnityEngine;

class TOHO_ADV
{
	private string[] SCN_NAME = new string[4];
	
	private TOHO_ADV ()
	{
		SCN_NAME[0] = "REIMU";
		SCN_NAME[1] = "SANAE";
		SCN_NAME[2] = "AYA";
		SCN_NAME[3] = "SAKUYA";
	}
	
	void LoadScn()
	{
	}
}
