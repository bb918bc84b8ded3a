using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A host of its own for each test, with a fresh persistent data folder.</summary>
public abstract class HostTest : IDisposable
{
	protected readonly string Dir = Path.Combine(Path.GetTempPath(), "tohopoly-test-" + Guid.NewGuid().ToString("N"));
	protected Host H;

	protected Host Start(string mode = "GM_LOGO")
	{
		H = new Host(mode, Dir);
		return H;
	}

	/// <summary>Starts at the title, past the logo.</summary>
	protected Host Title()
	{
		Start();
		H.Wait(6);
		Assert.Equal(eGAMEMODE.GM_TITLEMENU, H.Game.CurrentMode.thisMode);
		return H;
	}

	protected eGAMEMODE Mode { get { return H.Game.CurrentMode.thisMode; } }

	/// <summary>Debug mode: the game's own switch file in the data folder.</summary>
	protected void DebugMode()
	{
		Directory.CreateDirectory(Dir);
		File.WriteAllText(Path.Combine(Dir, "yuriyurarararayuruyuridaijiken.txt"), "");
	}

	/// <summary>Runs frames until the condition holds, at most `seconds` of game time.</summary>
	protected void WaitFor(Func<bool> done, float seconds = 60)
	{
		for (float t = 0; t < seconds && !done(); t += Host.Step) H.Frame();
		Assert.True(done());
	}

	public void Dispose()
	{
		try { Directory.Delete(Dir, true); } catch (IOException) {}
		// a script's exception is only logged by the engine: a test that leaves one fails
		if (H != null) Assert.Empty(UnityEngine.Engine.Errors);
	}
}
