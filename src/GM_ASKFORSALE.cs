using UnityEngine;
using TohoPolyEnum;

/// <summary>
/// Game mode whose constructor, start and update hooks are empty, so it adds nothing to GameMode.
/// </summary>
public class GM_ASKFORSALE : GameMode
{
	
	public GM_ASKFORSALE()
	{
	}
	
	public override void OnStart ()
	{
		
	}
	
	public override void OnUpdate ()
	{
		
	}
}
