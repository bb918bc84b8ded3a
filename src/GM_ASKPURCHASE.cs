using UnityEngine;
using TohoPolyEnum;

/// <summary>
/// Game mode whose constructor, start and update hooks are empty, so it adds nothing to GameMode.
/// </summary>
public class GM_ASKPURCHASE : GameMode
{
	
	public GM_ASKPURCHASE()
	{
	}
	
	public override void OnStart ()
	{
		
	}
	
	public override void OnUpdate ()
	{
		
	}
}
