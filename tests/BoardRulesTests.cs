/*
 * Checks the game's board rules through a World that loads scene 2 (the 3D board) or scene 3 (the
 * flat board), with a single level line injected as the levels list. Play and Level set that list,
 * pick level 2 and start a new game. Linked, Tiles and Open read back which tiles are linked and
 * which sides are open. The tests tap, turn or run host time, then compare the board, the targets
 * text and the timer. The last test brute-forces tile turns with Mask, Rot and Solvable to prove
 * every generated board can be solved.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BoardRulesTests
{
	// The line is the levels list (set as the inspector would); level 2 is played, as level 1 is a tutorial on the 3D board.
	static Game Play(World w, int scene, string line)
	{
		// The callback handed to Load sets the list on the scene's Game; Level then sets it again
		// and starts the level itself.
		w.Load(scene, () => Game.Instance.levelsList = new TextAsset(line + "\n" + line));
		return Level(line);
	}

	static Game Level(string line)
	{
		Game g = Game.Instance;
		// Writing the line twice makes levels 1 and 2 identical, so currentLevel 2 plays the given
		// line.
		g.levelsList = new TextAsset(line + "\n" + line);
		g.currentLevel = 2;
		g.NewGame(false);
		return g;
	}

	/// <summary>
	/// One character per tile in btns order, "1" when the tile is linked; "010111000" on a 3x3
	/// board means tiles 1, 3, 4 and 5.
	/// </summary>
	static string Linked(Game g) => string.Concat(Tiles(g).Select(s => s.linkedToStart ? "1" : "0"));

	/// <summary>
	/// Reads btns through dynamic, so one helper serves either Game subclass, and casts each
	/// element to BtnSlot.
	/// </summary>
	static List<BtnSlot> Tiles(dynamic g) => Enumerable.Cast<BtnSlot>((IEnumerable<object>)g.btns).ToList();

	/// <summary>
	/// Gives the open sides as letters in the fixed order top, left, bottom, right; a tile open at
	/// top and right gives "TR", and a closed tile gives "".
	/// </summary>
	static string Open(dynamic s) => (s.pathesParams.top.pathOpened ? "T" : "") + (s.pathesParams.left.pathOpened ? "L" : "") + (s.pathesParams.bottom.pathOpened ? "B" : "") + (s.pathesParams.right.pathOpened ? "R" : "");

	[Theory]
	[InlineData(2)]
	[InlineData(3)]
	public void ClassicFloodFollowsFacingOpenSides(int scene)
	{
		// The source (4) reaches 1, 3 (a target) and 5, whose other open sides face closed sides of 0, 2 and 8; an End-shaped source floods nothing.
		using World w = new World();
		Game g = Play(w, scene, "Size03x03:classic:0:401_300_403_222_312_200_403_101_420");
		Assert.Equal("010111000", Linked(g));
		Assert.Equal(1, g.NbConnected);
		Assert.Equal("1/2", g.txt_targets.text);
		// The flat scene stops after the first board; only the 3D scene also checks the second
		// one.
		if (scene == 3) return;
		// Only tile 4's token differs from the first board, and with that change no tile is linked
		// and the count falls to 0/2.
		Level("Size03x03:classic:0:401_300_403_222_412_200_403_101_420");
		Assert.Equal("000000000", Linked(g));
		Assert.Equal("0/2", g.txt_targets.text);
	}

	// Violet from red and blue sides, green from blue and yellow on one side, orange, white from three; last, violet fed red and yellow.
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
		// Only the count of lit targets is compared, so each row either lights its single target
		// or leaves it dark.
		Assert.Equal(lit, g.NbConnected);
	}

	[Fact]
	public void ParticularTargetFedOnOneOpenSideFillsHalf()
	{
		// The violet target on a curve (4) gets blue from the top; its open left side stays uncoloured.
		using World w = new World();
		Game3D g = (Game3D)Play(w, 2, "Size03x03:colorsMix:0:4010_1112_4010_4030_2214_4020_4030_4030_4030");
		Host.Run(1f);
		Assert.Equal(0.5f, g.btns[4].river.material.GetFloat("_DissolveAmount"));
		// A cross at 0° turned back mid-check: the water angle set during the turn is the one a check at rest gives.
		Level("Size03x03:colorsMix:0:4010_1112_4010_4030_3204_4030_4030_4030_4030");
		BtnSlot3D t = g.btns[4];
		// The reverse turn starts and the check runs while it is still under way; the second
		// check, a second later, runs with the tile at rest.
		t.TurnReverse(1);
		g.CheckAllLinks();
		Host.Run(1f);
		float turning = t.river.material.GetFloat("_Angle");
		g.CheckAllLinks();
		Host.Run(1f);
		// The angle set mid-turn must equal the one set at rest, so the angle does not depend on
		// when the check runs.
		Assert.Equal(t.river.material.GetFloat("_Angle"), turning);
	}

	[Theory]
	[InlineData(2, "classicLoop:0:110/-1,02,03,01_401/-1,00,04,02_422/-1,01,05,00_403/00,-1,06,04_403/01,03,07,05_403/02,04,08,-1_403/03,-1,-1,07_403/04,06,-1,08_403/05,07,-1,-1")]
	[InlineData(3, "classicLoop:0:110/-1,02,03,01_401/-1,00,04,02_422/-1,01,05,00_403/00,-1,06,04_403/01,03,07,05_403/02,04,08,-1_403/03,-1,-1,07_403/04,06,-1,08_403/05,07,-1,-1")]
	[InlineData(2, "colorsLoop:0:1101/-1,02,03,01_4010/-1,00,04,02_4221/-1,01,05,00_4030/00,-1,06,04_4030/01,03,07,05_4030/02,04,08,-1_4030/03,-1,-1,07_4030/04,06,-1,08_4030/05,07,-1,-1")]
	public void LoopRiverCrossesTheEdgeOnlyThroughJoinedSides(int scene, string level)
	{
		using World w = new World();
		Game g = Play(w, scene, "Size03x03:" + level);
		// Tiles 0 and 2 sit at opposite ends of the top row yet both are linked, because the loop
		// tokens join tile 0's left side to tile 2's right side.
		Assert.Equal("101000000", Linked(g));
		Assert.Equal(1, g.NbConnected);
		if (g is not Game3D g3) return;
		// After the slash, each token lists the neighbour of its top, left, bottom and right
		// sides, with -1 for none; tile 0 has left 02 and bottom 03 and tile 2 has right 00, which
		// these values read back.
		Assert.Equal((2, 3, 0), (g3.btns[0].pathesParams.left.nextSlotID, g3.btns[0].pathesParams.bottom.nextSlotID, g3.btns[2].pathesParams.right.nextSlotID));
		Assert.Equal((true, false, true, true), (g3.btns[0].g_holes[1].activeSelf, g3.btns[0].g_walls[1].activeSelf, g3.btns[0].g_walls[0].activeSelf, g3.btns[2].g_holes[3].activeSelf));
	}

	[Fact]
	public void QuarterTurnsQueueAndLinksWaitForTheLastOne()
	{
		using World w = new World();
		Game g = Play(w, 2, "Size03x03:classic:0:110_100_423_403_403_403_403_403_403");
		BtnSlot3D t = ((Game3D)g).btns[2];
		// Four quick taps queue four quarter turns; right after them the open sides still read
		// "B", as at the start.
		for (int i = 0; i < 4; i++) w.Do("tap slot-02");
		Assert.Equal("B", Open(t));
		string seen = "";
		// The first wait is 0.4 s and the rest 0.3 s, so each step shows one more queued quarter
		// turn: L, T, R, then B again. The count stays 0/1 even while the tile passes L.
		for (int i = 0; i < 4; i++) { Host.Run(i == 0 ? 0.4f : 0.3f); seen += Open(t) + g.txt_targets.text + " "; }
		Assert.Equal("L0/1 T0/1 R0/1 B0/1 ", seen);
		w.Do("tap slot-02");
		Host.Run(0.4f);
		// A fifth tap leaves the tile at L, which does link it, so the earlier 0/1 at L came from
		// the link check waiting for the queue to end.
		Assert.Equal(("L", "1/1", true), (Open(t), g.txt_targets.text, t.linkedToStart));
		// The first reverse quarter turn shows at once, taking L back to B; the second appears
		// after waiting and ends at R.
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
		// Two taps with no wait between them give one quarter turn on the flat board, because the
		// second lands while the first is still turning.
		w.Do("tap slot-02");
		w.Do("tap slot-02");
		Assert.Equal(("L", true), (Open(t), t.linkedToStart));
		Host.Run(0.3f);
		// After 0.3 s the turn has ended, so this tap is taken and moves the tile on to T, which
		// unlinks it.
		w.Do("tap slot-02");
		Assert.Equal(("T", false), (Open(t), t.linkedToStart));
	}

	[Fact]
	public void LevelLineGivesSizeModeTimerAndTokens()
	{
		using World w = new World();
		w.Load(2);
		Game g = Game.Instance;
		string[] levels = g.levelsList.text.Split('\n'), soluces = g.solucesList.text.Split('\n');
		// FindIndex is 0-based, so n is the 1-based level number that LoadLevelDatas takes; this
		// uses the scene's own list, not an injected one.
		int n = System.Array.FindIndex(levels, l => l.StartsWith("Size04x04:colorsLoopMix:1:")) + 1;
		g.LoadLevelDatas(n);
		// The mode word colorsLoopMix turns on loop and mix as well as Colors mode, the 1 turns on
		// the timer, and the fourth field is kept whole as levelContent.
		Assert.Equal((GameSize.Size04x04, GameMode.Colors, true, true, true, levels[n - 1].Split(':')[3].Trim()), (g.size, g.gameMode, g.useLoop, g.useMixColors, g.useTimer, Game.levelContent));
		g.LoadLevelDatas(1);
		// Loading level 1 afterwards clears every flag, so none carries over from the previous
		// line.
		Assert.Equal((GameSize.Size03x03, GameMode.Classic, false, false, false), (g.size, g.gameMode, g.useLoop, g.useMixColors, g.useTimer));
		// With solution or onTuto set, the content comes from the same line number in the soluces
		// list, which differs from the levels line.
		g.solution = true;
		g.LoadLevelDatas(n);
		Assert.Equal(soluces[n - 1].Split(':')[3].Trim(), Game.levelContent);
		g.solution = false;
		g.onTuto = true;
		g.LoadLevelDatas(n);
		Assert.Equal(soluces[n - 1].Split(':')[3].Trim(), Game.levelContent);
		Assert.NotEqual(levels[n - 1], soluces[n - 1]);
	}

	[Fact]
	public void TimerCountsWhilePlayingAndEndsTheGameOnceAtTheLimit()
	{
		using World w = new World();
		VideoReward.ready = true;
		string line = "Size03x03:classic:1:110_100_423_403_403_403_403_403_403";
		w.Load(2, () => Game.Instance.levelsList = new TextAsset(line), 2f);
		// curTimer is still 0 after the scene has run its 2 s, before Level starts play.
		Assert.Equal(0f, Game.curTimer);
		Game g = Level(line);
		// The line's timer flag gives 18 s for this 3x3 board.
		Assert.Equal(18f, Game.maxTimer);
		w.Do("tap OpenPause");
		Host.Run(2f);
		w.Do("tap Resume");
		Host.Run(2f);
		// The 2 s spent paused are not counted, so only the 2 s after Resume show: 18 - 2 = 16
		// gives "0:16".
		Assert.InRange(Game.curTimer, 1.9f, 2.1f);
		Assert.Equal("0:16", g.txt_timer.text);
		string o = w.Do("wait 16.5") + w.Do("wait 1");
		// Splitting on the marker gives one more piece than there are occurrences, so Skip(1)
		// leaves exactly the count; the game over is tracked once even though play runs past the
		// limit.
		Assert.Single(o.Split("TrackGameOver").Skip(1));
		Assert.True(World.Shown("GameOver") && g.btn_UA.interactable);
		// With a video ready, extra time raises the limit by 30 s, from 18 to 48, and returns to
		// play.
		w.Do("tap Click_ExtraTime");
		Assert.True(World.Shown("InGame") && !World.Shown("GameOver"));
		Assert.Equal(48f, Game.maxTimer);
		// Waiting 31 s covers the 30 s added, so the game ends again, once, and btn_UA is then no
		// longer interactable.
		o = w.Do("wait 31");
		Assert.Single(o.Split("TrackGameOver").Skip(1));
		Assert.False(g.btn_UA.interactable);
	}

	[Fact]
	public void FlatTimerGaugeEmptiesToGameOver()
	{
		using World w = new World();
		Game2D g = (Game2D)Play(w, 3, "Size03x03:classic:1:110_100_423_403_403_403_403_403_403");
		Host.Run(6f);
		// The gauge shows the share of time left: after 6 of 18 s, 12 / 18 ≈ 0.67.
		Assert.InRange(g.timerJauge.value, 0.64f, 0.69f);
		Assert.True(g.timerJauge.gameObject.activeSelf);
		// Another 12.5 s passes the 18 s limit, so the gauge empties and the targets text reads
		// GAME OVER.
		Host.Run(12.5f);
		Assert.Equal((0f, "GAME OVER"), (g.timerJauge.value, g.txt_targets.text));
	}

	/// <summary>
	/// Open sides as bits (top 1, left 2, bottom 4, right 8), the same order Next and Rot use; a
	/// tile open at top and bottom gives 5.
	/// </summary>
	static int Mask(BtnSlot3D s) => (s.pathesParams.top.pathOpened ? 1 : 0) | (s.pathesParams.left.pathOpened ? 2 : 0) | (s.pathesParams.bottom.pathOpened ? 4 : 0) | (s.pathesParams.right.pathOpened ? 8 : 0);

	/// <summary>
	/// d picks top, left, bottom or right; nextSlotID is -1 where that side has no neighbour.
	/// </summary>
	static int Next(BtnSlot3D s, int d) => new[] { s.pathesParams.top, s.pathesParams.left, s.pathesParams.bottom, s.pathesParams.right }[d].nextSlotID;

	/// <summary>
	/// Applies t quarter turns to a mask; each turn moves left to top, bottom to left, right to
	/// bottom and top to right, so Rot(1, 1) is 8 and Rot(3, 1) is 9.
	/// </summary>
	static int Rot(int m, int t) => t == 0 ? m : Rot(((m >> 1) | (m << 3)) & 15, t - 1);

	// Some turns of each tile (t[k] quarter turns) for which every open side meets an open side, and the board's own check then connects every target.
	static bool Solvable(Game3D g, int[] t, int i)
	{
		// Every tile has a turn count at this point: apply them all, let the game check links, and
		// accept only if every target is connected.
		if (i == t.Length)
		{
			for (int k = 0; k < t.Length; k++) for (int r = 0; r < t[k]; r++) g.btns[k].Turn(true);
			g.CheckAllLinks();
			bool ok = g.NbConnected == g.NbTargets;
			// Turns each tile on until its total is a multiple of 4, putting the board back as it
			// was before the next choice is tried.
			for (int k = 0; k < t.Length; k++) for (int r = t[k]; r % 4 != 0; r++) g.btns[k].Turn(true);
			return ok;
		}
		// m0 is the tile's mask as placed; t[i] from 0 to 3 is tried in order, and the recursion
		// chooses the later tiles.
		int m0 = Mask(g.btns[i]);
		for (t[i] = 0; t[i] < 4; t[i]++)
		{
			int m = Rot(m0, t[i]);
			// A turn is skipped when a smaller turn already gave the same mask (a straight at 2
			// turns equals 0). A side with no neighbour must be closed, and a side facing an
			// earlier tile must match that tile's opposite side, (d + 2) % 4, under its chosen
			// turns. Sides facing later tiles are checked when those tiles' turns are chosen.
			bool fits = Enumerable.Range(0, t[i]).All(s => Rot(m0, s) != m) && Enumerable.Range(0, 4).All(d => Next(g.btns[i], d) is int j
				&& (j < 0 ? (m >> d & 1) == 0 : j > i || (m >> d & 1) == (Rot(Mask(g.btns[j]), t[j]) >> (d + 2) % 4 & 1)));
			if (fits && Solvable(g, t, i + 1)) return true;
		}
		return false;
	}

	[Theory]
	[InlineData(GameMode.Classic, false, false)]
	[InlineData(GameMode.Classic, true, false)]
	[InlineData(GameMode.Colors, false, false)]
	[InlineData(GameMode.Colors, true, true)]
	public void GeneratorGivesSolvableBoardsWithinItsCounts(GameMode mode, bool loop, bool mix)
	{
		using World w = new World();
		// The callback clears the levels list and turns on random generation with the given mode,
		// loop and mix, so each NewGame below builds a random board.
		w.Load(2, () => { Game g = Game.Instance; g.levelsList = null; g.generateRandom = true; g.gameMode = mode; g.useLoop = loop; g.useMixColors = mix; });
		Game3D g = (Game3D)Game.Instance;
		for (int b = 0; b < 10; b++)
		{
			g.NewGame(false);
			List<BtnSlot3D> sources = g.btns.Where(s => s.SpType == SlotSpType.Start).ToList();
			// Every tile's type lies between Straight and End in SlotType order.
			Assert.All(g.btns, s => Assert.InRange((int)s.type, (int)SlotType.Straight, (int)SlotType.End));
			Assert.DoesNotContain(sources, s => s.type == SlotType.End);
			// Colours mode must have between minColors and maxColors sources; Classic mode has
			// exactly one.
			Assert.InRange(sources.Count, mode == GameMode.Colors ? g.minColors : 1, mode == GameMode.Colors ? g.maxColors : 1);
			Assert.Equal(g.NbTargets, g.btns.Count(s => s.SpType == SlotSpType.End));
			Assert.InRange(g.NbTargets, 6, 8); // 24% to 34% of the 5x5 cells
			if (mode == GameMode.Colors) Assert.DoesNotContain(g.btns, s => s.SpType == SlotSpType.End && s.mainColor == SlotTargetColor.None);
			// Holes appear on some tile exactly when loop is on.
			Assert.Equal(loop, g.btns.Any(s => s.g_holes.Any(h => h.activeSelf)));
			// A fresh board must not already light every target.
			Assert.True(g.NbConnected < g.NbTargets);
			// Starts the search with every turn count at 0; the board number in the message names
			// the board that failed.
			Assert.True(Solvable(g, new int[g.btns.Count], 0), "board " + b);
		}
	}
}
