using UnityEngine;

/// <summary>
/// GameManager with the online party state: the party this player made or joined.
/// </summary>
public class NetGameManager : GameManager {
	public PartyEntry EntriedParty;
	public bool filterNATHosts;

	/// <summary>
	/// Puts the name in the first free member slot of the party, once; nothing before a party is
	/// made or joined.
	/// </summary>
	[RPC]
	public void AddMember(string name)
	{
		if (EntriedParty == null || EntriedParty.isExist(name) >= 0) return;
		for (int i = 0; i < EntriedParty.Member.Length; i++)
		{
			if (EntriedParty.Member[i] == null || EntriedParty.Member[i] == string.Empty)
			{
				EntriedParty.Member[i] = name;
				return;
			}
		}
	}
}
