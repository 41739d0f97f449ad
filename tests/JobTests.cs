/*
 * Plays the game the way a user would, through World. Load opens a scene by index, and Do sends
 * text commands such as tap, wait, press, drag, slide and screen, whose printed output is then
 * compared or parsed. Most tests first seed PlayerPrefs, since the game reads progress, tutorial
 * flags and prompt counters from them, and call Relaunch before loading again. Tokens reads a
 * level's tile tokens from the data files, Solve taps a board into its solved turns, and Board
 * parses the screen dump into each tile's open sides and mark. The generator test then solves that
 * parsed board by brute force.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>One test for each thing the game does, through the example's scenes, frames and touches.</summary>
public class JobTests
{
	/// <summary>
	/// Reads list.txt from the data folder, takes the level's line (levels are 1-based) and splits
	/// the line's fourth ':' field into tile tokens.
	/// </summary>
	static string[] Tokens(string list, int level) => File.ReadAllLines(Path.Combine(Scenes.DataPath, list + ".txt"))[level - 1].Split(':')[3].Split('_');

	/// <summary>
	/// Returns the text of the first host object with that name; First throws if there is none.
	/// </summary>
	static string Text(string name) => Host.Objects.First(g => g.name == name).GetComponent<Text>().text;

	/// <summary>Taps slots from..to-1 of the level into their solved turn: (solved - level) mod 4 taps each, while the board is in play.</summary>
	static void Solve(World w, int level, int from = 0, int to = 99)
	{
		// The taps for each tile are (end - start + 4) % 4 over character 2 of its two tokens:
		// from 1 to 3 takes 2 taps, from 3 to 0 takes 1. The + 4 keeps the remainder from going
		// negative.
		string[] start = Tokens("levels", level), end = Tokens("soluces", level);
		// Tapping stops once InGame is hidden, so a level won before the last tile gets no stray
		// taps; each tap waits 0.4 s so its turn ends before the next one.
		for (int i = from; i < Math.Min(to, start.Length); i++)
			for (int t = (end[i][2] - start[i][2] + 4) % 4; t > 0 && World.Shown("InGame"); t--) { w.Do($"tap slot-{i:D2}"); w.Do("wait 0.4"); }
	}

	/// <summary>
	/// Board keeps the screen text after the first "):" line, up to the "ok" line. It rounds each
	/// line's length up to a multiple of 4 and cuts the line into 4-character cells, glyph first
	/// and mark second, so an 18-character line makes 5 cells. A cell's side mask is its glyph's
	/// index here mod 16, so both rows of sixteen map to the same masks, and an unknown glyph gives
	/// -1.
	/// </summary>
	const string Glyphs = "·╵╴┘╷│┐┤╶└─┴┌├┬┼·╹╸┛╻┃┓┫╺┗━┻┏┣┳╋";

	/// <summary>The board on screen: each tile's open sides (bits top 1, left 2, bottom 4, right 8) and its mark.</summary>
	static List<(int sides, char mark)> Board(World w) => w.Do("screen").Split("):\n")[1].Split('\n').TakeWhile(l => l != "ok")
		.SelectMany(l => l.PadRight(99).Substring(0, l.Length + 3 & ~3).Chunk(4)).Select(c => (Glyphs.IndexOf(c[0]) % 16, c[1])).ToList();

	/// <summary>The sides after one clockwise quarter turn.</summary>
	static int Turn(int m) => (m & 2) >> 1 | (m & 1) << 3 | (m & 8) >> 1 | (m & 4) >> 1;

	static void Play(World w, int progress, params string[] prefs)
	{
		// Progress is stored before Load, so the level opened is the next one: progress 1 shows
		// Level 2 and 6 shows Level 7; each extra name, such as a tutorial flag, is stored as 1.
		PlayerPrefs.SetInt("levelsProgress", progress);
		foreach (string p in prefs) PlayerPrefs.SetInt(p, 1);
		w.Load(2, null, 2f);
		w.Do("tap ClickPlay");
		w.Do("wait 1");
	}

	[Fact]
	public void SplashFadesInCountsLaunchesAndLoadsHomeOrTheIntro()
	{
		using World w = new World();
		List<int> loaded = new List<int>();
		Action<int> record = loaded.Add;
		// Records every scene index the host builds; the handler is removed in finally so later
		// tests see no stray handler.
		Host.SceneBuilt += record;
		try
		{
			w.Load(0, null, 0.75f);
			// At 0.75 s the logo is mid-fade, with its alpha between 0.4 and 0.6.
			Assert.InRange(Shell.Find("Logo").GetComponent<Image>().color.a, 0.4f, 0.6f);
			w.Do("wait 1");
			Assert.Equal(1, PlayerPrefs.GetInt("MMUSIA_PreHomeCount"));
			Assert.True(World.Shown("Home"));
			w.Do("wait 2");
			Assert.Null(World.Find<MagmaLoading>());
			// On a first launch the scenes built are 0 and then 2.
			Assert.Equal(new[] { 0, 2 }, loaded);

			PlayerPrefs.SetInt("MMUSIA_PreHomeCount", 3);
			w.Relaunch();
			loaded.Clear();
			w.Load(0, null, 4f);
			// With the count at 3, the next launch also builds scene 1 between them and raises the
			// count to 4.
			Assert.Equal(new[] { 0, 1, 2 }, loaded);
			Assert.True(World.Shown("Home"));
			Assert.Equal(4, PlayerPrefs.GetInt("MMUSIA_PreHomeCount"));

			AndroidPlugin.Core.amazonBuild = true;
			w.Relaunch();
			loaded.Clear();
			w.Load(0, null, 4f);
			// With amazonBuild set, the next launch skips scene 1.
			Assert.Equal(new[] { 0, 2 }, loaded);
		}
		finally { Host.SceneBuilt -= record; }
	}

	[Fact]
	public void HomeCountsTheLaunchAndGoesToPlaySettingsQuitAndBack()
	{
		using World w = new World();
		PlayerPrefs.SetInt("levelsProgress", 6);
		w.Load(0, null, 4f);
		// Home stores installDate and counts the launch in nbLaunch on its first run.
		Assert.True(PlayerPrefs.HasKey("installDate"));
		Assert.Equal(1, PlayerPrefs.GetInt("nbLaunch"));
		w.Do("tap GoSettings");
		w.Do("tap Settings/GoHome");
		w.Do("wait 1");
		// The first GoHome tap comes right after GoSettings with no wait, and Settings is still
		// shown a second later, so that tap had no effect.
		Assert.True(World.Shown("Settings"));
		Assert.False(World.Shown("Home"));
		w.Do("tap Settings/GoHome");
		w.Do("wait 1");
		w.Do("tap GoQuit");
		w.Do("wait 1");
		Assert.True(World.Shown("Quit"));
		w.Do("tap Quit_BackHome");
		w.Do("wait 1");
		w.Do("tap ClickPlay");
		w.Do("wait 1");
		Assert.True(World.Shown("InGame"));
		Assert.Equal("Level 7", Text("Level"));
		w.Do("tap OpenPause");
		w.Do("tap Click_Home_From_InGame:Pause");
		w.Do("wait 1");
		Assert.True(World.Shown("Home"));
		Assert.False(World.Shown("InGame"));
	}

	[Fact]
	public void Board3DSolvedShowsAllTargetsGoodJobProgressAndNext()
	{
		using World w = new World();
		Play(w, 1);
		Assert.Equal("Level 2", Text("Level"));
		// m counts the tokens whose second character is 2, which is the count the Targets text
		// must reach once the board is solved.
		int m = Tokens("levels", 2).Count(t => t[1] == '2');
		Assert.NotEqual(m + "/" + m, Text("Targets"));
		Solve(w, 2);
		Assert.Equal(m + "/" + m, Text("Targets"));
		w.Do("wait 3");
		Assert.True(World.Shown("GoodJob"));
		// Once GoodJob shows, the shell returns an error for a tile tap, so the board no longer
		// takes input.
		Assert.StartsWith("error", w.Shell.Execute("tap slot-00"));
		// Winning level 2 stores progress 2.
		Assert.Equal(2, PlayerPrefs.GetInt("levelsProgress"));
		w.Do("tap BtnNext");
		w.Do("wait 1");
		Assert.True(World.Shown("InGame"));
		Assert.Equal("Level 3", Text("Level"));
	}

	[Fact]
	public void ColourTargetLightsOnlyWithItsMixAndLoopsShowHoles()
	{
		using World w = new World();
		Play(w, 27, "tutoDone_4");
		// Progress 27 opens level 28; solving only its first 11 tiles lights 3 of its 5 targets,
		// and the screen still shows a "tg" mark.
		Solve(w, 28, 0, 11);
		Assert.Equal("3/5", Text("Targets"));
		Assert.Contains("tg", w.Do("screen"));
		Solve(w, 28, 11);
		Assert.Equal("5/5", Text("Targets"));
		w.Do("wait 1.5");
		// The fully solved board shows "Tg" a moment later.
		Assert.Contains("Tg", w.Do("screen"));

		w.Relaunch();
		Play(w, 21, "tutoDone_3");
		// Level 22 is a loop board: tile 1 shows a hole on top where tile 0 shows a wall.
		Assert.True(World.Shown("slot-01/Hole_Top"));
		Assert.False(World.Shown("slot-01/Wall_Top"));
		Assert.True(World.Shown("slot-00/Wall_Top"));
		Solve(w, 22);
		w.Do("wait 3");
		Assert.True(World.Shown("GoodJob"));
	}

	[Fact]
	public void TimedLevelEndsInGameOverAndExtraTimeResumesIt()
	{
		using World w = new World();
		VideoReward.ready = true;
		Play(w, 35);
		// Level 36 starts at 0:51 and runs out within 52 s.
		Assert.Equal("0:51", Text("Timer"));
		w.Do("wait 52");
		Assert.True(World.Shown("GameOver"));
		w.Do("tap GameOver/Click_ExtraTime");
		w.Do("wait 0.1");
		Assert.True(World.Shown("InGame"));
		// Extra time restarts play at 0:30, and the clock counts down again.
		Assert.Equal("0:30", Text("Timer"));
		w.Do("wait 2");
		Assert.Equal("0:28", Text("Timer"));
	}

	[Fact]
	public void HintOpensThePuzzleScreenOrAfterAVideoShowsTheSolutionOnce()
	{
		using World w = new World();
		Play(w, 1);
		w.Do("tap BtnSolution");
		// With no video ready, the hint opens the Puzzle screen.
		Assert.True(World.Shown("Puzzle"));
		w.Do("tap Puzzle_ClickBack");
		Assert.True(World.Shown("InGame"));
		VideoReward.ready = true;
		w.Do("tap BtnSolution");
		w.Do("wait 5");
		Assert.True(World.Shown("GoodJob"));
		// After the video the solution plays out to GoodJob within 5 s, and level 2 is stored as
		// hinted.
		Assert.Equal(2, PlayerPrefs.GetInt("lastLevelWithHint"));

		VideoReward.ready = false;
		PlayerPrefs.SetInt("levelsProgress", 1);
		w.Relaunch();
		w.Load(2, null, 2f);
		w.Do("tap ClickPlay");
		w.Do("wait 1");
		// Back on level 2 with lastLevelWithHint still 2, the hint button shows no video icon and
		// gives the solution again without the Puzzle screen.
		Assert.False(World.Shown("BtnSolution/VideoIcon"));
		w.Do("tap BtnSolution");
		w.Do("wait 5");
		Assert.False(World.Shown("Puzzle"));
		Assert.True(World.Shown("GoodJob"));
	}

	[Fact]
	public void TutorialHandShowsTheOnlyTileThatTurnsAndWinningMarksItDone()
	{
		using World w = new World();
		w.Load(2, null, 2f);
		w.Do("tap ClickPlay");
		w.Do("wait 0.3");
		// The sides are recorded at the start of the tutorial board; tapping tile 4 this early
		// must leave them unchanged.
		var solved = Board(w).Select(t => t.sides).ToList();
		w.Do("tap slot-04");
		w.Do("wait 0.5");
		Assert.Equal(solved, Board(w).Select(t => t.sides));
		w.Do("wait 2.7");
		Assert.True(World.Shown("TutoHand"));
		Transform hand = World.Find<TutoHandAnim>().transform;
		string board = w.Do("screen").Split("board")[1];
		// A tap on a tile the hand does not point at changes nothing on screen.
		string other = hand.parent.name == "slot-00" ? "slot-01" : "slot-00";
		w.Do("tap " + other);
		w.Do("wait 0.5");
		Assert.Equal(board, w.Do("screen").Split("board")[1]);
		// Tapping the hand's tile, up to 20 times until the hand goes away, solves the tutorial.
		for (int i = 0; i < 20 && World.Shown("TutoHand"); i++)
		{
			w.Do("tap " + hand.parent.name);
			w.Do("wait 0.5");
		}
		w.Do("wait 3");
		Assert.True(World.Shown("GoodJob"));
		Assert.Equal(1, PlayerPrefs.GetInt("tutoDone_0"));
	}

	[Fact]
	public void DailyCalendarOpensADayLevelAndMarksItDoneOnAWin()
	{
		using World w = new World();
		// installDate is set to the 15th of last month, and day 20 of that month is the one opened
		// later.
		DateTime today = Calendar.today, month = today.AddMonths(-1), day = new DateTime(month.Year, month.Month, 20);
		PlayerPrefs.SetString("installDate", new DateTime(month.Year, month.Month, 15).ToString("o"));
		w.Load(2, null, 2f);
		CultureInfo culture = CultureInfo.CurrentCulture;
		// The calendar is drawn under the Thai culture, whose default calendar counts years
		// differently, and the day marks must still come out right; the old culture is restored in
		// finally.
		CultureInfo.CurrentCulture = new CultureInfo("th-TH");
		string days;
		try { w.Do("tap OpenCalendar"); w.Do("wait 1"); days = w.Do("screen"); }
		finally { CultureInfo.CurrentCulture = culture; }
		// The checks expect today marked *, earlier days of this month marked +, and tomorrow
		// marked -.
		Assert.Contains($"{today.Day:D2}*", days);
		if (today.Day > 1) Assert.Contains("01+", days);
		if (today.Day < DateTime.DaysInMonth(today.Year, today.Month)) Assert.Contains($"{today.Day + 1:D2}-", days);
		w.Do("tap PreviousMonth");
		days = w.Do("screen");
		// Last month shows day 14, before the install day, marked x, and day 15 marked +.
		Assert.Contains("14x", days);
		Assert.Contains("15+", days);
		w.Do("tap Day-20");
		w.Do("wait 1");
		Assert.True(World.Shown("DailyUI"));
		Assert.Equal(Calendar.GetStringDate(day, DayFormat.YearMonthDay).ToUpper(), Text("DailyDate"));
		// The day's level is solved through the same Solve helper, using the level that Calendar
		// maps the date to.
		Solve(w, Calendar.GetLevelIdNeedToLoad(day));
		w.Do("wait 3");
		w.Do("tap Click_Home_From_InGame:GoodJob");
		w.Do("wait 1");
		w.Do("tap OpenCalendar");
		w.Do("wait 1");
		// A won day is marked v when the calendar opens again.
		Assert.Contains("20v", w.Do("screen"));
	}

	[Fact]
	public void RateAndSharePromptsShowAtTheThresholdAndStoreEachAnswer()
	{
		using World w = new World();
		PlayerPrefs.SetInt("ask4_nbCheck", 10);
		w.Load(2, null, 1f);
		// With ask4_nbCheck at 10, the rate prompt covers Home, and ClickPlay cannot be tapped.
		Assert.True(World.Shown("AskFor/RateA"));
		Assert.StartsWith("error", w.Shell.Execute("tap ClickPlay"));
		Assert.Equal(TextManager.translate["ask4rate_A"], Text("AskText"));
		w.Do("tap ClickRateA_Yes");
		w.Do("wait 1");
		// Yes on the first prompt stores answer 1 and leads to RateB, whose yes stores
		// ask4Rate_never as 1.
		Assert.Equal(1, PlayerPrefs.GetInt("ask4_firstAnswer"));
		Assert.True(World.Shown("AskFor/RateB"));
		w.Do("tap ClickRateB_Yes");
		w.Do("wait 1");
		Assert.Equal(1, PlayerPrefs.GetInt("ask4Rate_never"));
		Assert.False(World.Shown("AskFor"));
		Assert.True(World.Shown("Home"));

		PlayerPrefs.SetInt("ask4_nbCheck", 10);
		PlayerPrefs.SetInt("ask4_firstAnswer", 2);
		PlayerPrefs.SetInt("ask4Rate_never", 0);
		w.Relaunch();
		w.Load(2, null, 1f);
		// A stored first answer of 2 leads to RateC; sending feedback opens a mailto address
		// carrying the escaped app name and also sets ask4Rate_never.
		Assert.True(World.Shown("AskFor/RateC"));
		string url = w.Do("tap ClickRateC_SendFeedback");
		Assert.Contains("OpenURL: mailto:", url);
		Assert.Contains(Uri.EscapeDataString(TextManager.translate["app_name"]), url);
		Assert.Equal(1, PlayerPrefs.GetInt("ask4Rate_never"));

		PlayerPrefs.SetInt("ask4_nbCheck", 20);
		w.Relaunch();
		w.Load(2, null, 1f);
		// At 20 checks the share prompt shows, and No stores ask4Share_never.
		Assert.True(World.Shown("AskFor/Share"));
		w.Do("tap ClickShare_No");
		Assert.Equal(1, PlayerPrefs.GetInt("ask4Share_never"));

		PlayerPrefs.SetInt("ask4_nbCheck", 9);
		PlayerPrefs.SetInt("ask4_firstAnswer", 0);
		PlayerPrefs.SetInt("ask4Rate_never", 0);
		w.Relaunch();
		// At 9 checks the prompt is expected after winning level 1, over GoodJob; ClickRateA_No
		// leads to RateC, whose never button stores ask4Rate_never.
		Play(w, 0, "tutoDone_0");
		Solve(w, 1);
		w.Do("wait 3");
		w.Do("tap ClickRateA_No");
		w.Do("wait 1");
		w.Do("tap RateC/ClickRate_Never");
		w.Do("wait 1");
		Assert.Equal(1, PlayerPrefs.GetInt("ask4Rate_never"));
		Assert.True(World.Shown("GoodJob"));
	}

	[Fact]
	public void ServicesPanelReadsConnectOrDisconnectAndFlips()
	{
		using World w = new World();
		w.Load(2, null, 1f);
		w.Do("tap GoGPGS");
		w.Do("wait 1");
		// The panel starts at DISCONNECT, and each ClickConnect flips the label.
		Assert.Equal("DISCONNECT", Text("ConnectText"));
		w.Do("tap ClickConnect");
		Assert.Equal("CONNECT", Text("ConnectText"));
		w.Do("tap ClickConnect");
		Assert.Equal("DISCONNECT", Text("ConnectText"));
	}

	[Fact]
	public void AmazonBuildDropsHidesShowsAndMovesItsObjects()
	{
		using World w = new World();
		AndroidPlugin.Core.amazonBuild = true;
		w.Load(2, null, 1f);
		// An Amazon build removes the services button, hides Curtain on Home and moves GoSettings
		// to (0, -200).
		Assert.Null(Shell.Find("HomeUI/GoGPGS"));
		Assert.False(World.Shown("Curtain"));
		Assert.Equal(new Vector2(0f, -200f), ((RectTransform)Shell.Find("GoSettings").transform).anchoredPosition);
		w.Do("tap GoSettings");
		w.Do("wait 1");
		Assert.True(World.Shown("AmazonLogo"));
		Assert.Null(Shell.Find("Settings/GoGPGS"));
		// Settings shows an Amazon logo and has neither the services button nor RestorePurchases.
		Assert.DoesNotContain(Host.Objects, g => g.name == "RestorePurchases");
	}

	[Fact]
	public void Board2DTurnsATileAndASolvedLevelShowsGoodJobAndNext()
	{
		using World w = new World();
		w.Load(3);
		string board = w.Do("screen").Split("board")[1];
		w.Do("tap slot-00");
		w.Do("wait 0.3");
		// One tap changes the board after 0.3 s; three more bring it back, four quarter turns in
		// all.
		Assert.NotEqual(board, w.Do("screen").Split("board")[1]);
		for (int i = 0; i < 3; i++) { w.Do("tap slot-00"); w.Do("wait 0.3"); }
		Assert.Equal(board, w.Do("screen").Split("board")[1]);
		Assert.False(World.Shown("BtnNext"));
		Solve(w, 1);
		// The flat board shows GOOD JOB! in its targets text and then offers BtnNext, which is
		// hidden again on level 2.
		Assert.Equal("GOOD JOB!", Text("Targets"));
		w.Do("tap BtnNext");
		w.Do("wait 0.5");
		Assert.Equal("Level 2", Text("Level"));
		Assert.False(World.Shown("BtnNext"));
	}

	[Fact]
	public void GeneratorMakesUnsolvedBoardsWithinItsCountsThatTurningCanSolve()
	{
		using World w = new World();
		// A fixed seed makes the generated boards the same on every run.
		UnityEngine.Random.InitState(7);
		foreach (var (mode, loop, mix) in new[] { (GameMode.Classic, false, false), (GameMode.Classic, true, false), (GameMode.Colors, false, false), (GameMode.Colors, true, true) })
		{
			w.Relaunch();
			w.Load(2, () => { Game3D g = World.Find<Game3D>(); g.levelsList = null; g.generateRandom = true; g.gameMode = mode; g.useLoop = loop; g.useMixColors = mix; });
			var b = Board(w);
			// The marks read S for a source and T or t for a target.
			int sources = b.Count(t => t.mark == 'S'), targets = b.Count(t => t.mark == 'T' || t.mark == 't');
			Assert.Equal(25, b.Count);
			Assert.InRange(sources, mode == GameMode.Colors ? 2 : 1, mode == GameMode.Colors ? 3 : 1);
			Assert.InRange(targets, 6, 8);
			// A 5x5 board has 25 tiles, and no tile is fully open or fully closed.
			Assert.DoesNotContain(b, t => t.sides == 15 || t.sides == 0);
			// (t.sides & t.sides - 1) is 0 only when at most one bit is set, so no source has a
			// single open side.
			Assert.DoesNotContain(b, t => t.mark == 'S' && (t.sides & t.sides - 1) == 0);
			// The fresh board does not show every target reached.
			Assert.NotEqual(targets + "/" + targets, Text("Targets"));
			if (loop) Assert.Contains(Host.Objects, g => g.name.StartsWith("Hole_") && g.activeInHierarchy);
		}

		w.Relaunch();
		w.Load(2, () => { Game3D g = World.Find<Game3D>(); g.levelsList = null; g.generateRandom = true; g.size = GameSize.Size03x03; });
		w.Do("tap ClickPlay");
		w.Do("wait 1");
		Assert.Equal("Level 1", Text("Level"));
		var b3 = Board(w);
		// Each of the 4^9 = 2^18 values of a gives every tile of the 3x3 board a turn count from
		// two bits, (a >> 2i) & 3; a = 6 turns tile 0 twice and tile 1 once.
		int turns = Enumerable.Range(0, 1 << 18).First(a =>
		{
			// Turn applies one clockwise quarter turn (left to top, top to right, right to bottom,
			// bottom to left), so mask 1 becomes 8 and 5 becomes 10.
			int[] s = b3.Select((t, i) => { int m = t.sides; for (int k = a >> 2 * i & 3; k > 0; k--) m = Turn(m); return m; }).ToArray();
			// The flood starts at the source; seen holds every tile reached so far.
			HashSet<int> seen = new HashSet<int> { b3.FindIndex(t => t.mark == 'S') };
			for (bool grew = true; grew;)
			{
				grew = false;
				// Up is i - 3 with bit 1, left is i - 1 off column 0 with bit 2, down is i + 3
				// with bit 4, and right is i + 1 off column 2 with bit 8. A move needs the
				// neighbour's opposite side open: d < 4 maps 1 to 4 and 2 to 8, otherwise d >> 2
				// maps 4 to 1 and 8 to 2. ToArray lets seen grow inside the loop, and passes
				// repeat until one adds nothing.
				foreach (int i in seen.ToArray())
					foreach (var (d, j) in new[] { (1, i - 3), (2, i % 3 > 0 ? i - 1 : -1), (4, i + 3), (8, i % 3 < 2 ? i + 1 : -1) })
						if (j >= 0 && j < 9 && (s[i] & d) != 0 && (s[j] & (d < 4 ? d << 2 : d >> 2)) != 0) grew |= seen.Add(j);
			}
			// The first a that reaches every target is kept; First throws if no value does.
			return b3.Select((t, i) => t.mark != 'T' && t.mark != 't' || seen.Contains(i)).All(x => x);
		});
		// Plays that choice tile by tile, 0.4 s per tap, which must win the generated level 1 and
		// lead on to level 2.
		for (int i = 0; i < 9; i++)
			for (int k = turns >> 2 * i & 3; k > 0; k--) { w.Do($"tap slot-{i:D2}"); w.Do("wait 0.4"); }
		w.Do("wait 3");
		Assert.True(World.Shown("GoodJob"));
		w.Do("tap BtnNext");
		w.Do("wait 1");
		Assert.Equal("Level 2", Text("Level"));
		w.Relaunch();
		w.Load(3, () => { Game2D g = World.Find<Game2D>(); g.levelsList = null; g.generateRandom = true; });
		// The flat scene's generator makes one source and 6 to 8 targets.
		Assert.Single(Board(w), t => t.mark == 'S');
		Assert.InRange(Board(w).Count(t => t.mark == 'T' || t.mark == 't'), 6, 8);
	}

	[Fact]
	public void HomeWidgetsFadeFlyDragDropAndBump()
	{
		using World w = new World();
		w.Load(2, null, 0f);
		// LevelFade starts opaque and is clear 2 s later.
		Assert.Equal(1f, Shell.Find("LevelFade").GetComponent<Image>().color.a);
		w.Do("wait 2");
		Assert.Equal(0f, Shell.Find("LevelFade").GetComponent<Image>().color.a);
		w.Do("drag 540 1700");
		w.Do("press Panneau");
		w.Do("drag 700 1500");
		// Pulling Panneau with the pointer shows the sign pulled, and the sign is gone a second
		// after release.
		Assert.Contains("sign pulled", w.Do("screen"));
		w.Do("release Panneau");
		w.Do("wait 1");
		Assert.DoesNotContain("sign pulled", w.Do("screen"));
		w.Do("drag 540 1700");
		w.Do("press Tirette");
		w.Do("drag 540 1300");
		w.Do("release Tirette");
		w.Do("wait 2");
		// Pulling Tirette down 400 pixels drops the curtain, and TryIt then opens an https
		// address.
		Assert.Contains("curtain down", w.Do("screen"));
		Assert.Contains("OpenURL: https://", w.Do("tap TryIt"));
		w.Do("tap GoSettings");
		w.Do("wait 1");
		w.Do("tap Settings/GoHome");
		w.Do("wait 1");
		// Back from Settings the Home layout is at rest, and a fresh press on Tirette starts from
		// no rotation.
		Assert.Equal(0f, Shell.Find("HomeUI").GetComponent<RectTransform>().offsetMax.y);
		w.Do("drag 540 1700");
		w.Do("press Tirette");
		Assert.Equal(Quaternion.identity, Shell.Find("Tirette").transform.localRotation);
		w.Do("drag 540 1300");
		w.Do("release Tirette");
		w.Do("wait 2");
		Assert.Contains("curtain down", w.Do("screen"));
		w.Do("press ClickPlay");
		w.Do("wait 0.1");
		// Pressing ClickPlay plays its particle effect and tilts the button between 1 and 8
		// degrees.
		Assert.True(Shell.Find("PlayFX").GetComponent<ParticleSystem>().isPlaying);
		Assert.InRange(Shell.Find("ClickPlay").transform.localEulerAngles.z, 1f, 8f);
		Transform birds = World.Find<BirdSpawner>().parent;
		List<Transform> flying = Enumerable.Range(0, birds.childCount).Select(birds.GetChild).ToList();
		// Waits up to 6 s, in 0.1 s steps, for a child not in the first list to appear under the
		// birds' parent, then checks that the newest child moves.
		for (int i = 0; i < 60 && Enumerable.Range(0, birds.childCount).All(k => flying.Contains(birds.GetChild(k))); i++) w.Do("wait 0.1");
		Transform bird = birds.GetChild(birds.childCount - 1);
		Vector3 at = bird.position;
		w.Do("wait 0.2");
		Assert.NotEqual(at, bird.position);
	}

	[Fact]
	public void BoardWidgetsHandSliderAndSquirrel()
	{
		using World w = new World();
		w.Load(2, null, 2f);
		w.Do("tap ClickPlay");
		w.Do("wait 4");
		Transform hand = World.Find<TutoHandAnim>().transform;
		// The tutorial hand is fully visible 4 s into the board, and it moves.
		Assert.Equal(1f, hand.GetComponent<SpriteRenderer>().color.a);
		float y = hand.localPosition.y;
		w.Do("wait 0.3");
		Assert.NotEqual(y, hand.localPosition.y);
		hand.gameObject.SetActive(false);
		// After the hand is turned off and on, its highest point over 2.5 s must lie between 0.25
		// and 0.31.
		hand.gameObject.SetActive(true);
		float top = 0f;
		for (int i = 0; i < 25; i++) { w.Do("wait 0.1"); top = Math.Max(top, hand.localPosition.y); }
		Assert.InRange(top, 0.25f, 0.31f);
		w.Do("press SliderClassic");
		w.Do("wait 1");
		w.Do("slide SliderClassic 0.25");
		w.Do("release SliderClassic");
		// Sliding SliderClassic to 0.25 is expected to turn the board by 270°.
		Assert.Contains("board turned 270°", w.Do("screen"));

		w.Relaunch();
		Play(w, 21, "tutoDone_3");
		// Level 22 shows four active bushes per tile of board width; tapping them in turn brings
		// out the squirrel, which is hidden again 3 s later.
		Assert.Equal(4 * (int)Game.gameSize.x, Host.Objects.Count(g => g.name == "Bush" && g.activeInHierarchy));
		Assert.False(World.Shown("Squirrel"));
		foreach (Transform bush in Host.Objects.Where(g => g.name == "Bush" && g.activeInHierarchy).Select(g => g.transform).TakeWhile(_ => !World.Shown("Squirrel")))
			w.Do($"tap {bush.parent.parent.name}/{bush.parent.name}/Bush");
		Assert.True(World.Shown("Squirrel"));
		w.Do("wait 3");
		Assert.False(World.Shown("Squirrel"));
	}

	[Fact]
	public void UtilitiesPadJoinCopyFilesAndMapDatesToLevels()
	{
		// Padding keeps longer numbers whole: 123 stays 123 when padded to two digits.
		Assert.Equal("07", Nix.Text.Utils.int2String00(7));
		Assert.Equal("123", Nix.Text.Utils.int2String00(123));
		Assert.Equal("042", Nix.Text.Utils.int2String000(42));
		Assert.Equal("0005", Nix.Text.Utils.int2String0000(5));
		Assert.Equal("a-b", Nix.Text.Utils.JoinStringArray(new[] { "a", "b" }, "-"));
		string file = Path.GetTempFileName();
		WorkAround.IO.File.WriteAllText(file, "river");
		Assert.Equal("river", WorkAround.IO.File.ReadAllText(file));
		WorkAround.IO.File.WriteAllBytes(file, new byte[] { 1, 2 });
		Assert.Equal(new byte[] { 1, 2 }, WorkAround.IO.File.ReadAllBytes(file));
		File.Delete(file);

		DateTime day = new DateTime(2026, 5, 10);
		Assert.Equal("2026", Calendar.GetStringDate(day, DayFormat.Year));
		Assert.Equal("May 2026", Calendar.GetStringDate(day, DayFormat.YearMonth));
		Assert.Equal("May 10 2026", Calendar.GetStringDate(day, DayFormat.YearMonthDay).Replace(",", ""));
		Assert.Equal(1, Calendar.GetLevelFromDate(new DateTime(2017, 1, 1)));
		Assert.Equal(2, Calendar.GetLevelFromDate(new DateTime(2017, 11, 11)));
		Assert.Equal(366, Calendar.GetLevelIdNeedToLoad(new DateTime(2018, 11, 10)));
		int id = Calendar.GetLevelIdNeedToLoad(day);
		// Any day the calendar maps to must give a level id from 1 to 365.
		Assert.InRange(id, 1, 365);

		using World w = new World();
		w.Load(2, null, 1f);
		// Opening a day challenge by day, month and year builds a board with one tile per token of
		// that day's level.
		World.Find<Home>().ClickDailyChallenge(10, 5, 2026);
		w.Do("wait 1");
		Assert.True(World.Shown("DailyUI"));
		Assert.Equal(Tokens("levels", id).Length, Board(w).Count);
	}
}
