using System;
using System.Collections;
using System.Linq;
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

	[Fact]
	public void TextTagsBreakColourAndSize()
	{
		TextDraw t = new TextDraw("Hi<BR>there<FONT COLOR=\"#FF8000\" SIZE=\"3\">big", new Font[] { new Font(), new Font(), new Font(), new Font() },
			eFONTSIZE.FS_NORMAL, 1, 1, 1, 1);
		MessageText br = (MessageText)t.msgs[1], font = (MessageText)t.msgs[2];
		Assert.Equal(1, br.attr & 1);
		Assert.Equal("there", br.letter);
		Assert.Equal(new[] { 1f, 128 / 255f, 0f }, new[] { font.color.r, font.color.g, font.color.b });
		Assert.Equal(3, font.attr >> 3 & 7);
		Assert.Equal("big", font.letter);
	}

	[Fact]
	public void DuplicateIsANewSprite()
	{
		GUISpriteManager sm = new GUISpriteManager();
		Sprite a = new Sprite();
		a.Info = new SpriteInfo();
		a.Info.Name = "A#M"; a.Info.Z = 5; a.Info.X = 7;
		sm.CreateSprite(a);
		Sprite b = sm.DuplicateSprite(a, "B#M");
		Assert.NotSame(a, b);
		Assert.Equal("A#M", a.Info.Name);
		Assert.Equal(7, b.Info.X);
		Assert.Equal(new object[] { a, b }, new ArrayList(sm.sprOrder.Values).ToArray());
	}

	[Fact]
	public void MissingTextureIsNull()
	{
		TextureCtrl tc = new TextureCtrl();
		Assert.Null(tc.Add("NoSuchImage"));
		Assert.NotNull(tc.Add("Owner"));
		tc.Reload("Owner", "NoSuchImage");
		Assert.Null(tc.texlist["Owner"]);
		// a sprite left without its image is skipped when drawn instead of throwing
		GUISpriteManager sm = new GUISpriteManager();
		sm.rateW = sm.rateH = 1;
		sm.ScreenRect = new Rect(0, 0, 1024, 576);
		foreach (eSpriteType type in new[] { eSpriteType.ST_PLANE, eSpriteType.ST_BUTTON })
		{
			Sprite s = new Sprite();
			s.Info = new SpriteInfo();
			s.Info.Name = type + "#M"; s.Info.Type = type; s.Info.Visible = true; s.Info.Width = s.Info.Height = 10;
			s.Texture = (Texture2D)tc.texlist["Owner"];
			sm.CreateSprite(s);
		}
		sm.DoGUI();
	}

	[Fact]
	public void ClosedDialogLeavesNoSprite()
	{
		Board();
		H.Click("Btn_Title");
		H.Wait(0.2f);
		H.Click("Btn_SAVE");
		Assert.Equal(eGAMEMODE.GM_SAVELOAD, Mode);
		H.Key("Escape");
		Assert.NotEqual(eGAMEMODE.GM_SAVELOAD, Mode);
		foreach (string name in H.Game.SM.spr.Keys) Assert.DoesNotContain("#GM_SAVELOAD", name);
	}

	[Fact]
	public void CellIsPickedWhereItsImageIsOpaque()
	{
		Board();
		// the cell nearest the screen's centre, away from the panels; the tile mask's upper rows are
		// opaque only right of the middle, its lower rows only left of it
		Sprite cell = Enumerable.Range(0, 54).Select(id => H.Find(Cell(id))).Where(c => c != null)
			.OrderBy(c => Math.Abs(c.Info.rx + c.Info.X + 128 - 512) + Math.Abs(c.Info.ry + c.Info.Y + 80 - 288)).First();
		foreach (int[] p in new[] { new[] { 190, 50 }, new[] { 65, 110 } })
		{
			Input.SetMousePosition((cell.Info.rx + cell.Info.X + p[0]) * H.Game.rateW, Screen.height - (cell.Info.ry + cell.Info.Y + p[1]) * H.Game.rateH);
			H.Frame();
			Assert.Same(cell, H.Game.nowSprite);
		}
	}
}
