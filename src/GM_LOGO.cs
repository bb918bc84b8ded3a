/*
 * Runs the startup sequence as a step machine driven by OnUpdate. It plays the logo movie, then
 * shows the warning image, fading it in over 1 s, holding it 1 s and fading it out over 1 s. It
 * then plays the opening movie and moves to the title menu, with timer marking when the current
 * step began. A missing movie skips its step, a mouse click ends the opening movie, and Escape in
 * debug mode ends the sequence from any step.
 */
using UnityEngine;

public class GM_LOGO : GameMode {
	float timer;
	eLOGO_STEP step;
	MovieTexture movTexture;

	public GM_LOGO()
	{

	}

	public override void OnStart()
	{
		step = eLOGO_STEP.lsDISP_LOGO;	
		timer = Time.time;
		getSpr( "LOGO").Info.Visible = false;
        movTexture = (MovieTexture)Resources.Load("Movie/sw_logo");
	    // Without the logo movie OnUpdate goes on to the warning at once.
	    if ( movTexture == null) { Debug.Log("movTexture is null"); return;}
	    gameMgr.setMovieTexture(movTexture);
	    movTexture.Play();
	    gameMgr.audio.Play();
	}

	public override void OnUpdate() {
        
		float t = Time.time;
		
		// Only the opening movie can be skipped by a click; the click is ignored during the logo
		// movie.
		if ( Input.GetMouseButton( 0) && step == eLOGO_STEP.lsWAIT_MOVIE)
		{
		    if ( movTexture != null) movTexture.Stop();
            gameMgr.audio.Stop();
		    step = eLOGO_STEP.lsQUIT_LOGO;
		    timer = Time.time;
		}
		if ( gameMgr.isDebugMode())
		{
		    if ( Input.GetKey( KeyCode.Escape))
		    {
    		    if ( movTexture != null) movTexture.Stop();
                gameMgr.audio.Stop();
                step = eLOGO_STEP.lsQUIT_LOGO;
		    }
		}
		switch( step)
		{
			case eLOGO_STEP.lsDISP_LOGO:	
				// ロゴムービ終了?
				if ( movTexture == null || !movTexture.isPlaying)
				{
					// 注意書き表示へ
					step = eLOGO_STEP.lsDISP_WARNING;
					// The warning image is loaded into the LOGO sprite, and the overall alpha
					// starts at 0 for the fade-in.
					gameMgr.ReloadTexture( "LOGO", "WARNING");
					getSpr( "LOGO").Texture = (Texture2D)gameMgr.SM.texCtrl.texlist[ "LOGO"];
					getSpr( "LOGO").Info.Visible = true;
					gameMgr.setAlpha( 0);
					timer = t;
				}
				break;

			case eLOGO_STEP.lsPLAY_MOVIE:
                movTexture = (MovieTexture)Resources.Load("Movie/opmv");
				// Without the opening movie lsWAIT_MOVIE goes on to the title at once.
				if ( movTexture != null)
				{
					gameMgr.setMovieTexture(movTexture);
					movTexture.Play();
					gameMgr.audio.Play();
				}
				step = eLOGO_STEP.lsWAIT_MOVIE;
				break;

			case eLOGO_STEP.lsWAIT_MOVIE:
				if( movTexture == null || !movTexture.isPlaying)
				{
					step = eLOGO_STEP.lsQUIT_LOGO;
					timer = t;
				}
				break;

			case eLOGO_STEP.lsDISP_WARNING:
				// Example: 0.25 s into this step, alpha is 0.25.
				if ( t-timer < 1.0f)
				{
					// 表示の視認性をあげるため1秒かけてフェードインする
					gameMgr.setAlpha( (t - timer)/1.0f);
				}else
				{
					gameMgr.setAlpha( 1);
					step = eLOGO_STEP.lsWAIT_WARNING;
					timer = t;
				}
				break;

			case eLOGO_STEP.lsWAIT_WARNING:
				// 視認するのに1秒の余裕をもたせる
				if ( t-timer > 1.0f)
				{
					step = eLOGO_STEP.lsERASE_WARNING;
					timer = t;
				}
				break;
			case eLOGO_STEP.lsERASE_WARNING:
				// 視認するのに1秒フェードアウトさせる
				if ( t-timer < 1.0f)
				{
					gameMgr.setAlpha( 1 - (t - timer)/1.0f);
				}else
				{
					gameMgr.setAlpha( 0);
					// The fade-out leaves alpha at 0, and the opening movie loads on the next
					// frame.
					step = eLOGO_STEP.lsPLAY_MOVIE;
					timer = t;
				}
				break;

        case eLOGO_STEP.lsQUIT_LOGO:
            // Restores alpha to 1, since the warning fade leaves it at 0, before the title menu
            // starts.
            gameMgr.setAlpha( 1);
            ChangeMode( eGAMEMODE.GM_TITLEMENU);
            break;
		}
	}
}
