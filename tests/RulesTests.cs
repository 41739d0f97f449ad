/*
 * Exercises game rules end to end through a World harness that loads a scene by index, drives taps
 * and waits by name, and reads shared singletons such as Game, Calendar, Prefs and AskFor. Each
 * test builds its own World in a using block, so the state it sets up is disposed before the next
 * test runs. Assertions compare tuples, so several related values fail together in one message.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class RulesTests
{
	/// <summary>
	/// Builds the name of a calendar day button, zero-padded to two digits, so the 5th gives
	/// Day-05.
	/// </summary>
	static string Day(DateTime d) => "Day-" + d.Day.ToString("D2");

	/// <summary>
	/// Reads a day cell's sprite in the month on display; days is zero-based, so day 1 is index 0,
	/// and d must fall in that month.
	/// </summary>
	static string Sprite(DateTime d) => World.Find<Calendar>().days[d.Day - 1].btnImg.sprite.name;

	[Fact]
	public void DailyLevelIdsAreSequentialTheFirstYearThenAShuffleOf1To365()
	{
		DateTime release = Calendar.releaseDate;
		// Ids run sequentially through the first year: release gives 1, the next day 2, and one
		// year on gives 366.
		Assert.Equal((1, 2, 366), (Calendar.GetLevelIdNeedToLoad(release), Calendar.GetLevelIdNeedToLoad(release.AddDays(1)), Calendar.GetLevelIdNeedToLoad(release.AddYears(1))));
		int[] year = Enumerable.Range(0, 365).Select(i => Calendar.GetLevelIdNeedToLoad(new DateTime(2026, 1, 1).AddDays(i))).ToArray();
		// Sorting 365 consecutive days of a later year must give exactly 1 to 365, so that year is
		// a permutation with no gaps or repeats.
		Assert.Equal(Enumerable.Range(1, 365), year.OrderBy(i => i));
		using World w = new World();
		w.Load(2);
		foreach (DateTime d in new[] { new DateTime(2026, 5, 10), release.AddYears(1) })
		{
			Game.game3D.home.ClickDailyChallenge(d.Day, d.Month, d.Year);
			// Launching a daily sets the current level to that date's id, marks the game as daily
			// and records the date.
			Assert.Equal((Calendar.GetLevelIdNeedToLoad(d), true, d), (Game.Instance.currentLevel, Game.game3D.isDaily, Game.game3D.curDayLaunched));
			Assert.NotEmpty(Game.game3D.btns);
		}
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void CalendarPagesFromTheLaterOfReleaseAndInstallToToday(bool installedBeforeRelease)
	{
		// The first calendar page is the later of release and install, so one case installs long
		// before release and the other two months ago.
		DateTime today = Calendar.today, install = installedBeforeRelease ? new DateTime(2016, 3, 3) : today.AddMonths(-2);
		DateTime first = installedBeforeRelease ? Calendar.releaseDate : install;
		using World w = new World();
		w.Load(2, () => Prefs.Instance.pref_installDate.val = install);
		w.Do("tap OpenCalendar");
		w.Do("wait 1");
		Calendar c = World.Find<Calendar>();
		// The calendar opens on today's month, so Next is disabled, and a direct NextMonth call
		// must not move past it.
		Assert.False(c.btnNext.interactable);
		c.NextMonth();
		Assert.Equal((today.Year, today.Month), (Calendar.Year, Calendar.Month));
		Assert.Equal("day_current", Sprite(today));
		// Skipped on a month's last day, since tomorrow would be on another page.
		if (today.AddDays(1).Month == today.Month) Assert.Equal("day_off", Sprite(today.AddDays(1)));
		// Capped at 200 taps so a Prev button that never disables cannot loop forever; the direct
		// call after it must not page further back.
		for (int i = 0; i < 200 && c.btnPrev.interactable; i++) w.Do("tap PreviousMonth");
		c.PreviousMonth();
		Assert.Equal((first.Year, first.Month), (Calendar.Year, Calendar.Month));
		Assert.True(c.btnNext.interactable);
		Assert.Equal("day_on", Sprite(first));
		if (first.Day > 1) Assert.Equal("day_locked", Sprite(first.AddDays(-1)));
	}

	[Fact]
	public void DailyArrowsStopAtInstallDayAndToday()
	{
		DateTime today = Calendar.today;
		using World w = new World();
		// Installed yesterday, so only yesterday and today are playable.
		w.Load(2, () => Prefs.Instance.pref_installDate.val = DateTime.Now.AddDays(-1));
		w.Do("tap OpenCalendar");
		w.Do("wait 1");
		if (today.Day > 2) Assert.Equal(("day_locked", "day_on", "day_current"), (Sprite(today.AddDays(-2)), Sprite(today.AddDays(-1)), Sprite(today)));
		w.Do("tap " + Day(today));
		Game3D g = Game.game3D;
		// On today the right arrow is disabled and the left one enabled.
		Assert.Equal((today, false, true), (g.curDayLaunched, g.btnRight.interactable, g.btnLeft.interactable));
		// Stepping forward from today must not move the date, since the left tap then lands on
		// yesterday rather than today.
		g.LoadWeekly(true);
		w.Do("tap LoadWeekly:false");
		w.Do("wait 1.2");
		Assert.Equal((today.AddDays(-1), Calendar.GetLevelIdNeedToLoad(today.AddDays(-1)), true, false), (g.curDayLaunched, g.currentLevel, g.btnRight.interactable, g.btnLeft.interactable));
		// At the install day a further step back is refused.
		g.LoadWeekly(false);
		w.Do("wait 1.2");
		Assert.Equal(today.AddDays(-1), g.curDayLaunched);
	}

	[Fact]
	public void AskForRateAtOddTensShareAtEvenTensNeverSwitches()
	{
		using World w = new World();
		w.Load(2);
		AskFor a = AskFor.Instance;
		string Asks()
		{
			string s = "";
			// The loop has no increment, so it relies on CheckNeedToShow advancing pref_nbCheck;
			// every prompt shown is logged as the count plus r or s, then hidden.
			for (a.pref_nbCheck.val = 1; a.pref_nbCheck.val < 45;)
			{
				int n = a.pref_nbCheck.val;
				if (a.CheckNeedToShow()) { s += n + (a.type == AskType.Ask4Rate ? "r " : "s "); a.Hide(true); }
			}
			return s;
		}
		// Prompts fire every 10 checks: rate at odd tens, share at even tens.
		Assert.Equal("10r 20s 30r 40s ", Asks());
		PluginUtils.shared.ask4Rate_never.val = true;
		// Opting out of one kind hands every slot to the other; opting out of both shows nothing.
		Assert.Equal("10s 20s 30s 40s ", Asks());
		PluginUtils.shared.ask4Share_never.val = true;
		Assert.Equal("", Asks());
		PluginUtils.shared.ask4Rate_never.val = false;
		Assert.Equal("10r 20r 30r 40r ", Asks());
	}

	[Fact]
	public void AskForKeepsItsCallerWaitingUntilTheLastAnswer()
	{
		using World w = new World();
		// Seeding the counter at 10 before load makes the rate prompt appear at launch.
		w.Load(2, () => PlayerPrefs.SetInt("ask4_nbCheck", 10));
		Game3D g = Game.game3D;
		w.Do("tap ClickRateA_No");
		w.Do("wait 1");
		Assert.True(World.Shown("AskFor/RateC"));
		// The buttons list stays empty until the last prompt is answered.
		Assert.Empty(g.btns);
		w.Do("tap ClickRateC_Later");
		w.Do("wait 1");
		Assert.Equal((false, true, 0), (World.Shown("AskFor"), World.Shown("Home"), AskFor.Instance.pref_firstAnswer.val));
		Assert.NotEmpty(g.btns);
		AskFor.Instance.pref_nbCheck.val = 20;
		g.GoodJob();
		// The share prompt holds GoodJob back, and level progress is not yet advanced.
		Assert.Equal((true, false, 0), (World.Shown("AskFor/Share"), World.Shown("GoodJob"), Prefs.Instance.pref_levelsProgress.val));
		w.Do("wait 1");
		w.Do("tap ClickShare_Later");
		Assert.Equal((false, true, 1), (World.Shown("AskFor"), World.Shown("GoodJob"), Prefs.Instance.pref_levelsProgress.val));
	}

	[Fact]
	public void PrefsKeptAcrossTwoLaunches()
	{
		using World w = new World();
		w.Load(2);
		DateTime installed = Prefs.Instance.pref_installDate.val;
		Game3D g = Game.game3D;
		g.GoodJob();
		g.isDaily = true;
		g.curDayLaunched = Calendar.today;
		// Completes a normal level, then today's daily, so both are stored before relaunch.
		g.GoodJob();
		w.Relaunch();
		w.Load(2);
		g = Game.game3D;
		Assert.Equal((2, installed, 2), (Prefs.Instance.pref_nbLaunch.val, Prefs.Instance.pref_installDate.val, g.currentLevel));
		g.currentLevel = 1;
		g.NewGame(false);
		Assert.False(g.onTuto);
		w.Do("tap OpenPause");
		w.Do("tap Click_Home_From_InGame:Pause");
		w.Do("wait 1");
		w.Do("tap OpenCalendar");
		w.Do("wait 1");
		GameObject done = Shell.Find(Day(Calendar.today) + "/Done");
		Assert.True(done.activeSelf);
		// Unmarking the daily hides the marker without reopening the calendar.
		Prefs.Instance.markDone(Calendar.GetLevelFromDate(Calendar.today), false);
		Assert.False(done.activeSelf);
	}

	[Theory]
	[InlineData(0, "1.0")]
	[InlineData(1, "0.0")]
	[InlineData(2, "1.0")]
	[InlineData(1, "1.0", true)]
	public void TweensWaitTheirDelayThenRunOnceLoopOrPong(int effect, string afterOne, bool reverse = false)
	{
		using World w = new World();
		w.Load(3);
		GameObject go = new GameObject("Tweened", typeof(RectTransform), typeof(Image), typeof(CanvasGroup));
		go.transform.SetParent(World.Find<Canvas>().transform, false);
		// dynamic lets one loop set the same members on five unrelated tween types.
		dynamic[] tweens = { go.AddComponent<UITweenAlpha>(), go.AddComponent<UITweenColor>(), go.AddComponent<UITweenFill>(), go.AddComponent<UITweenRotation>(), go.AddComponent<UITweenScale>() };
		// Holds a from and a to value for each tween, in the same order as tweens.
		object[] ends = { 0f, 1f, Color.black, Color.white, 0f, 1f, Vector3.zero, new Vector3(0f, 0f, 90f), Vector3.zero, Vector3.one };
		int finished = 0;
		for (int i = 0; i < 5; i++)
		{
			dynamic t = tweens[i];
			(t.from, t.to, t.delay, t.time) = ((dynamic)ends[2 * i], (dynamic)ends[2 * i + 1], 0.5f, 0.5f);
			// Converts the int to each tween's own effect enum.
			t.effect = (dynamic)Enum.ToObject(t.effect.GetType(), effect);
			t.OnFinish = (Action)(() => finished++);
			if (reverse) t.PlayReverse();
			else t.Play();
		}
		string start = string.Join(" ", Enumerable.Repeat(reverse ? "1.0" : "0.0", 5));
		// Each channel is scaled to 0 to 1, rotation divided by 90, so every column reads as a
		// start or an end value.
		string At() => string.Join(" ", new[] { go.GetComponent<CanvasGroup>().alpha, go.GetComponent<Image>().color.r, go.GetComponent<Image>().fillAmount, go.transform.localEulerAngles.z / 90f, go.transform.localScale.x }.Select(v => v.ToString("0.0")));
		Host.Run(0.4f);
		// Still inside the 0.5 delay, so nothing has moved yet.
		Assert.Equal(start, At());
		Host.Run(0.8f);
		// OnFinish counts once per tween per cycle, and only effect 0 stops playing.
		Assert.Equal((string.Join(" ", Enumerable.Repeat(afterOne, 5)), 5, effect != 0), (At(), finished, tweens.Any(t => (bool)t.isPlaying)));
		// Tweens that stopped are reversed, while looping ones keep running.
		if (effect == 0) foreach (dynamic t in tweens) t.PlayReverse();
		Host.Run(1.1f);
		// A second cycle returns every tween to its start value and doubles the finish count.
		Assert.Equal((start, 10, effect != 0), (At(), finished, tweens.Any(t => (bool)t.isPlaying)));
	}
}
