/*
 * Checks the shared pieces directly, without playing: archive lookup, sprite definition parsing,
 * the script runner and the type binder.
 */
using System.Collections;
using System.IO;
using System.Text;
using Xunit;

/// <summary>The shared pieces: archives, the script runner, sprite definitions, type binding.</summary>
public class CommonTests : HostTest
{
	[Fact]
	public void ArchiveGivesNoOtherEntryForAMissingName()
	{
		Directory.CreateDirectory(Dir);
		ArrayList files = new ArrayList();
		foreach (string n in new[] { "a.txt", "b.txt" })
		{
			files.Add(Path.Combine(Dir, n));
			File.WriteAllText(Path.Combine(Dir, n), "text of " + n);
		}
		string arch = Path.Combine(Dir, "x.nzs");
		GZipStorage.Pack(arch, files);
		// Lookup ignores case, so A.TXT finds a.txt.
		Assert.Equal("text of a.txt", Encoding.UTF8.GetString(GZipStorage.UnPack(arch, "A.TXT")));
		// A name not in the archive gives 1024 zero bytes rather than the text of another entry.
		Assert.Equal(new byte[1024], GZipStorage.UnPack(arch, "c.txt"));
	}

	[Fact]
	public void EachSpriteDefinitionMakesItsOwnSprite()
	{
		Title();
		// Each #NAME starts a new sprite. Names are looked up in capitals, so one is found as ONE.
		H.Game.makeSprite(new UnityEngine.TextAsset(Encoding.UTF8.GetBytes("#NAME = one\n#WIDTH = 10\n#NAME = two\n#WIDTH = 20\n")));
		H.Frame();
		Assert.Equal(10, ((Sprite)H.Game.SM.spr["ONE"]).Info.Width);
		Assert.Equal(20, ((Sprite)H.Game.SM.spr["TWO"]).Info.Width);
	}

	[Fact]
	public void ScriptInCapitalsSkipsAFalseIfToItsEndif()
	{
		Start();
		ScriptCtrl s = new ScriptCtrl();
		s.gameMgr = H.Game;
		s.Init();
		s.Clear();
		// The keywords are in capitals and the body line is tab-indented. Since n is 1 the IF is
		// false and all lines up to ENDIF are skipped, so a is never set while b becomes the
		// string 1.
		foreach (string l in new[] { "SET n=1", "IF n == 2", "\tSET a=1", "ENDIF", "SET b=1", "EXIT" }) s.Add(l);
		s.execute();
		Assert.False(H.Game.valueTable.ContainsKey("a"));
		Assert.Equal("1", H.Game.valueTable["b"]);
	}

	[Fact]
	public void BinderFindsArrayTypes()
	{
		IgnoreVersionBinder b = new IgnoreVersionBinder();
		Assert.Equal(typeof(int[]), b.BindToType("mscorlib", "System.Int32[]"));
		Assert.Equal(typeof(int[,]), b.BindToType("mscorlib", "System.Int32[,]"));
		// Rank-2 arrays, and generic arguments whose own names carry an assembly and a version,
		// must resolve too.
		Assert.Equal(typeof(System.Collections.Generic.List<int[]>), b.BindToType("mscorlib", "System.Collections.Generic.List`1[[System.Int32[], mscorlib, Version=4.0.0.0]]"));
	}
}
