using System.Collections;
using UnityEngine;
using Xunit;

/// <summary>The sprite library: names, text tags, copies, textures, and what the board's cells and dialogs do with it.</summary>
public class SpriteTests : BoardBase
{
	[Fact]
	public void NameWithoutSuffixIsKept()
	{
		SpriteInfo si = new SpriteInfo();
		Assert.Equal("", si.getName());
		si.Name = "Btn_OK";
		Assert.Equal("Btn_OK", si.getName());
	}
}
