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
		Assert.Equal("text of a.txt", Encoding.UTF8.GetString(GZipStorage.UnPack(arch, "A.TXT")));
		Assert.Equal(new byte[1024], GZipStorage.UnPack(arch, "c.txt"));
	}
}
