using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BoardRulesTests
{
	// Level line(s) as the inspector's levels list; the 3D game plays line 2 (line 1 is prepared behind home), the 2D game line 1.
	static Game Play(World w, int scene, string line)
	{
		w.Load(scene, () => Game.Instance.levelsList = new TextAsset(line + "\n" + line));
		return Level(line);
	}

	static Game Level(string line)
	{
		Game g = Game.Instance;
		g.levelsList = new TextAsset(line + "\n" + line);
		g.currentLevel = 2;
		g.NewGame(false);
		return g;
	}

	static string Linked(Game g) => string.Concat(Tiles(g).Select(s => s.linkedToStart ? "1" : "0"));

	static List<BtnSlot> Tiles(Game g) => g is Game3D a ? a.btns.Cast<BtnSlot>().ToList() : ((Game2D)g).btns.Cast<BtnSlot>().ToList();

	static string Open(BtnSlot s) => s is BtnSlot3D a ? Sides(a.pathesParams.top.pathOpened, a.pathesParams.left.pathOpened, a.pathesParams.bottom.pathOpened, a.pathesParams.right.pathOpened)
		: Sides(((BtnSlot2D)s).pathesParams.top.pathOpened, ((BtnSlot2D)s).pathesParams.left.pathOpened, ((BtnSlot2D)s).pathesParams.bottom.pathOpened, ((BtnSlot2D)s).pathesParams.right.pathOpened);

	static string Sides(bool t, bool l, bool b, bool r) => (t ? "T" : "") + (l ? "L" : "") + (b ? "B" : "") + (r ? "R" : "");

	[Theory]
	[InlineData(2)]
	[InlineData(3)]
	public void ClassicFloodFollowsFacingOpenSides(int scene)
	{
		using World w = new World();
		Game g = Play(w, scene, "Size03x03:classic:0:110_100_200_101_100_421_100_101_420");
		Assert.Equal("111001000", Linked(g));
		Assert.Equal(1, g.NbConnected);
		Assert.Equal("1/2", g.txt_targets.text);
		if (scene == 3) return;
		Level("Size03x03:classic:0:412_100_200_101_100_421_100_101_420");
		Assert.Equal("000000000", Linked(g));
		Assert.Equal("0/2", g.txt_targets.text);
	}

	[Theory]
	[InlineData(2, "4010_1112_4010_1101_2214_4020_4030_4030_4030", 1)]
	[InlineData(3, "4010_1112_4010_1101_2214_4020_4030_4030_4030", 1)]
	[InlineData(2, "4010_1112_4010_1103_3020_4205_4030_4030_4030", 1)]
	[InlineData(3, "4010_1112_4010_1103_3020_4205_4030_4030_4030", 1)]
	[InlineData(2, "4010_1111_4010_1103_2216_4020_4030_4030_4030", 1)]
	[InlineData(3, "4010_1111_4010_1103_2216_4020_4030_4030_4030", 1)]
	[InlineData(2, "4010_1111_4010_1102_3227_1103_4030_4030_4030", 1)]
	[InlineData(3, "4010_1111_4010_1102_3227_1103_4030_4030_4030", 1)]
	[InlineData(2, "4010_1111_4010_1103_2214_4020_4030_4030_4030", 0)]
	[InlineData(3, "4010_1111_4010_1103_2214_4020_4030_4030_4030", 0)]
	public void ColourTargetLightsOnlyWhenItsMixArrives(int scene, string tokens, int lit)
	{
		using World w = new World();
		Game g = Play(w, scene, "Size03x03:colorsMix:0:" + tokens);
		Assert.Equal(lit, g.NbConnected);
	}

	[Theory]
	[InlineData(2, "classicLoop:0:110/-1,02,03,01_401/-1,00,04,02_422/-1,01,05,00_403/00,-1,06,04_403/01,03,07,05_403/02,04,08,-1_403/03,-1,-1,07_403/04,06,-1,08_403/05,07,-1,-1")]
	[InlineData(3, "classicLoop:0:110/-1,02,03,01_401/-1,00,04,02_422/-1,01,05,00_403/00,-1,06,04_403/01,03,07,05_403/02,04,08,-1_403/03,-1,-1,07_403/04,06,-1,08_403/05,07,-1,-1")]
	[InlineData(2, "colorsLoop:0:1101/-1,02,03,01_4010/-1,00,04,02_4221/-1,01,05,00_4030/00,-1,06,04_4030/01,03,07,05_4030/02,04,08,-1_4030/03,-1,-1,07_4030/04,06,-1,08_4030/05,07,-1,-1")]
	public void LoopRiverCrossesTheEdgeOnlyThroughJoinedSides(int scene, string level)
	{
		using World w = new World();
		Game g = Play(w, scene, "Size03x03:" + level);
		Assert.Equal("101000000", Linked(g));
		Assert.Equal(1, g.NbConnected);
		if (g is not Game3D g3) return;
		Assert.Equal((2, 3, 0), (g3.btns[0].pathesParams.left.nextSlotID, g3.btns[0].pathesParams.bottom.nextSlotID, g3.btns[2].pathesParams.right.nextSlotID));
		Assert.Equal((true, false, true, true), (g3.btns[0].g_holes[1].activeSelf, g3.btns[0].g_walls[1].activeSelf, g3.btns[0].g_walls[0].activeSelf, g3.btns[2].g_holes[3].activeSelf));
	}

	[Fact]
	public void QuarterTurnsQueueAndLinksWaitForTheLastOne()
	{
		using World w = new World();
		Game g = Play(w, 2, "Size03x03:classic:0:110_100_423_403_403_403_403_403_403");
		BtnSlot3D t = ((Game3D)g).btns[2];
		for (int i = 0; i < 4; i++) w.Do("tap slot-02");
		Assert.Equal("B", Open(t));
		string seen = "";
		for (int i = 0; i < 4; i++) { Host.Run(i == 0 ? 0.4f : 0.3f); seen += Open(t) + g.txt_targets.text + " "; }
		Assert.Equal("L0/1 T0/1 R0/1 B0/1 ", seen);
		w.Do("tap slot-02");
		Host.Run(0.4f);
		Assert.Equal(("L", "1/1", true), (Open(t), g.txt_targets.text, t.linkedToStart));
		t.TurnReverse(2);
		Assert.Equal("B", Open(t));
		Host.Run(1.3f);
		Assert.Equal("R", Open(t));
	}

	[Fact]
	public void FlatTileIgnoresClicksWhileItTurns()
	{
		using World w = new World();
		Game g = Play(w, 3, "Size03x03:classic:0:110_100_423_403_403_403_403_403_403");
		BtnSlot t = Tiles(g)[2];
		w.Do("tap slot-02");
		w.Do("tap slot-02");
		Assert.Equal(("L", true), (Open(t), t.linkedToStart));
		Host.Run(0.3f);
		w.Do("tap slot-02");
		Assert.Equal(("T", false), (Open(t), t.linkedToStart));
	}
}
