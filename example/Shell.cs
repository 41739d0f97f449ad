// The example's typed commands on the engine stand-in: frames, touches, a drag, slider values and a
// text picture of the screen. Execute answers with the command's output (what the game printed
// meanwhile included) and a line "ok", or "error: ..."; a mistake never throws out of it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Commands share no state across calls except Quit. Every object is looked up afresh through
/// Host.Objects.
/// </summary>
public class Shell
{
	/// <summary>Set by the quit command.</summary>
	public bool Quit { get; private set; }

	public string Execute(string line)
	{
		// The console is redirected into the command's own writer for the whole call. Text the
		// game prints while frames run therefore lands before the final status line, and finally
		// restores the previous writer even when Run throws.
		StringWriter output = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(output);
		string error;
		// A null line becomes an empty string and reports "empty command". Runs of spaces are
		// dropped, so "tap   Play" splits into two words.
		try { error = Run((line ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries), output); }
		catch (Exception e) { error = e.Message; }
		finally { Console.SetOut(console); }
		// A null from Run means success. For example, "wait x" gives "error: wait S (seconds)",
		// and an exception gives its message after "error: ".
		return output + (error == null ? "ok" : "error: " + error);
	}

	string Run(string[] w, TextWriter o)
	{
		if (w.Length == 0) return "empty command";
		// The second word is looked up as an object path for every command, though only tap,
		// press, release and slide use the result.
		GameObject target = w.Length > 1 ? Find(w[1]) : null;
		float a = 0f, b = 0f;
		switch (w[0])
		{
		case "wait":
			if (w.Length != 2 || !Num(w[1], out a)) return "wait S (seconds)";
			Host.Run(a);
			return null;
		case "tap":
		case "press":
		case "release":
			if (w.Length != 2) return w[0] + " NAME";
			if (target == null) return "no active object " + w[1];
			// tap sends down, up, then click. press sends only down and release only up, so press
			// followed by release gives down and up without the click.
			if (Covered(target)) return w[1] + " is covered by a panel";
			if (w[0] != "release") Host.PointerDown(target);
			if (w[0] != "press") Host.PointerUp(target);
			if (w[0] == "tap") Host.Click(target);
			return null;
		case "drag":
			if (w.Length != 3 || !Num(w[1], out a) || !Num(w[2], out b)) return "drag X Y (screen pixels)";
			// drag only moves the pointer and runs one frame; it sends no press or release.
			Host.MousePosition = new Vector3(a, b, 0f);
			Host.Frame();
			return null;
		case "slide":
			if (w.Length != 3 || !Num(w[2], out a)) return "slide NAME V";
			if (target == null) return "no active object " + w[1];
			Slider slider = target.GetComponent<Slider>();
			if (slider == null) return w[1] + " is not a slider";
			// Any number is accepted here and written straight to Slider.value.
			slider.value = a;
			return null;
		case "screen":
			Screen(o);
			return null;
		case "quit":
			Quit = true;
			return null;
		}
		return "unknown command " + w[0];
	}

	/// <summary>
	/// Parsed with the invariant culture, so "0.5" reads as one half whatever the machine's locale,
	/// while "0,5" fails.
	/// </summary>
	static bool Num(string s, out float v) => float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v);

	/// <summary>The first active object of that name, or whose parents bear the names of the path a/b/c.</summary>
	public static GameObject Find(string path)
	{
		// For "Pause/Resume", each active object named Resume is checked by walking up its
		// parents: the first parent must be named Pause, and once i drops below 0 every name has
		// matched. Parents above the path are not checked, and the first match in Host.Objects
		// order wins.
		string[] names = path.Split('/');
		foreach (GameObject go in Host.Objects)
		{
			if (!go.activeInHierarchy || go.name != names[names.Length - 1]) continue;
			Transform t = go.transform;
			int i = names.Length - 2;
			while (i >= 0 && (t = t.parent) != null && t.name == names[i]) i--;
			if (i < 0) return go;
		}
		return null;
	}

	static bool Under<T>(Transform t) where T : Component
	{
		// The walk starts at t itself, so a component on the object counts as well as one on any
		// ancestor.
		for (; t != null; t = t.parent) if (t.GetComponent<T>() != null) return true;
		return false;
	}

	/// <summary>
	/// A shown panel takes the touch: the board's tiles and bushes answer only under the in-game
	/// panel, unpaused; the home screen's buttons not while the rate/share prompt shows.
	/// </summary>
	static bool Covered(GameObject target)
	{
		// Tiles and bushes count as covered whenever the in-game panel is hidden or the game is
		// paused.
		if (Under<BtnSlot>(target.transform)) return !Game.Instance.ingame.activeInHierarchy || Game.GamePaused();
		Home home = UnityEngine.Object.FindObjectOfType<Home>();
		// Other objects are covered only while the ask panel shows and the object lies under the
		// home panel.
		if (home == null || !AskFor.Instance.askFor.activeInHierarchy) return false;
		for (Transform t = target.transform; t != null; t = t.parent) if (t.gameObject == home.home) return true;
		return false;
	}

	/// <summary>Panels, touchable objects, texts, calendar, widgets and the board, as text.</summary>
	static void Screen(TextWriter o)
	{
		List<GameObject> live = Host.Objects.Where(g => g.activeInHierarchy).ToList();
		// A panel is an active object whose parent is a root canvas and which has at least one
		// child. LevelFade, UICamera and EventSystem have no children, so they never appear.
		o.WriteLine(("panels: " + string.Join(" ", live.Where(g => g.transform.parent != null && g.transform.parent.parent == null
			&& g.transform.parent.GetComponent<Canvas>() != null && g.transform.childCount > 0).Select(g => g.name))).TrimEnd());
		List<string> touch = new List<string>();
		foreach (GameObject g in live)
		{
			// Tiles, day buttons and bushes are left out of the touch line because the board and
			// days lines show them. Covered objects are left out too.
			if (g.GetComponent<BtnSlot>() != null || g.GetComponent<CalendarDayButton>() != null || g.GetComponent<BuissonCollider>() != null || Covered(g)) continue;
			Selectable s = g.GetComponent<Selectable>();
			// Interactable sliders show their value to two decimals, for example
			// SliderClassic=0.50. Other selectables appear when interactable. Objects with no
			// selectable appear when they carry a pointer-down or pointer-click handler.
			if (s is Slider slider && s.IsInteractable()) touch.Add(g.name + "=" + slider.value.ToString("0.00", CultureInfo.InvariantCulture));
			else if (s != null ? s.IsInteractable() && !(s is Slider) : g.GetComponents<IPointerDownHandler>().Length + g.GetComponents<IPointerClickHandler>().Length > 0) touch.Add(g.name);
		}
		o.WriteLine(("touch: " + string.Join(" ", touch)).TrimEnd());
		foreach (GameObject g in live)
		{
			foreach (Text t in g.GetComponents<Text>())
				if (t.enabled && t.text.Length > 0 && !Under<CalendarDayButton>(g.transform)) o.WriteLine(g.name + ": " + t.text);
			if (g.GetComponent<Slider>() is Slider gauge && !gauge.IsInteractable()) o.WriteLine(g.name + ": " + gauge.value.ToString("0.00", CultureInfo.InvariantCulture));
		}
		List<string> days = live.Select(g => g.GetComponent<CalendarDayButton>()).Where(d => d != null).Select(Day).ToList();
		// Seven days to a row, with later rows indented under "days: ". 31 days give five rows,
		// the last holding three.
		for (int i = 0; i < days.Count; i += 7) o.WriteLine((i == 0 ? "days: " : "      ") + string.Join(" ", days.Skip(i).Take(7)));
		Widgets(o, live);
		Game game = Game.Instance;
		// The 3D board prints only while its grid is active and has tiles; the 2D board prints
		// whenever it has tiles.
		if (game is Game3D g3 && g3.grid.gameObject.activeInHierarchy && g3.btns.Count > 0) Board(o, g3.btns.Cast<BtnSlot>().ToList(), game);
		else if (game is Game2D g2 && g2.btns.Count > 0) Board(o, g2.btns.Cast<BtnSlot>().ToList(), game);
	}

	/// <summary>Day number and its state: + playable, * today, - not yet, x locked, v done.</summary>
	static string Day(CalendarDayButton d)
	{
		string s = d.btnImg.sprite == null ? "" : d.btnImg.sprite.name;
		// A shown Done image wins over the sprite name. Any other sprite name, day_on included,
		// gives '+'. For example, day 5 with the day_current sprite prints 05*.
		char mark = d.SpriteDone.activeSelf ? 'v' : s == "day_current" ? '*' : s == "day_off" ? '-' : s == "day_locked" ? 'x' : '+';
		return d.day.ToString("D2") + mark;
	}

	static void Widgets(TextWriter o, List<GameObject> live)
	{
		List<string> w = new List<string>();
		foreach (GameObject g in live)
		{
			// The depth is printed as a positive whole number: a bandeau at y -180.4 gives
			// "curtain down 180".
			if (g.GetComponent<Tirette>() is Tirette t && t.bandeau.localPosition.y < -1f) w.Add("curtain down " + (int)-t.bandeau.localPosition.y);
			if (g.GetComponent<DragPanneau>() is DragPanneau p && Math.Abs(p.cordes[0].sizeDelta.y - Scenes.RopeLength) > 1f) w.Add("sign pulled, rope " + (int)p.cordes[0].sizeDelta.y);
			if (g.GetComponent<BirdSpawner>() is BirdSpawner b && b.parent.childCount > 0) w.Add("birds " + b.parent.childCount);
			// The board counts as turned only while the grid sits under rotateParent with a
			// nonzero Y angle. The cast to int truncates, so 89.7 prints as 89.
			if (g.GetComponent<Game3D>() is Game3D g3 && g3.grid.parent == g3.rotateParent && g3.rotateParent.localEulerAngles.y != 0f) w.Add("board turned " + (int)g3.rotateParent.localEulerAngles.y + "°");
		}
		if (w.Count > 0) o.WriteLine("widgets: " + string.Join(", ", w));
	}

	/// <summary>
	/// Light and Heavy hold sixteen characters each, indexed by the Sides bitmask from 0 to 15.
	/// ColorLetters is indexed by the tile's main colour.
	/// </summary>
	const string Light = "·╵╴┘╷│┐┤╶└─┴┌├┬┼", Heavy = "·╹╸┛╻┃┓┫╺┗━┻┏┣┳╋", ColorLetters = " rbyvgow";

	/// <summary>One row a line, 4 characters a tile: open sides (heavy = water), mark, colour, hand or squirrel.</summary>
	static void Board(TextWriter o, List<BtnSlot> slots, Game game)
	{
		// The row width is the grid's X size. Width 5 with 25 tiles writes five rows, and a
		// shorter last row still flushes at the final tile.
		int w = (int)Game.gameSize.x;
		Game3D g3 = game as Game3D;
		// The squirrel is placed on the tile nearest to it by horizontal distance, ignoring
		// height.
		BtnSlot squirrelAt = g3 != null && g3.squirrel.activeInHierarchy
			? slots.OrderBy(s => Vector3.Distance(Flat(s.transform.position), Flat(g3.squirrel.transform.position))).First() : null;
		o.WriteLine("board (S source, T/t target reached/not, heavy = water, h hand, @ squirrel):");
		StringBuilder row = new StringBuilder();
		for (int i = 0; i < slots.Count; i++)
		{
			BtnSlot s = slots[i];
			bool water, reached;
			int sides;
			if (s is BtnSlot3D a)
			{
				sides = Sides(a.pathesParams.top.pathOpened, a.pathesParams.left.pathOpened, a.pathesParams.bottom.pathOpened, a.pathesParams.right.pathOpened);
				// A 3D tile counts as carrying water when its river material's _DissolveAmount is
				// at least 0.5.
				water = a.river != null && a.river.sharedMaterial != null && a.river.sharedMaterial.GetFloat("_DissolveAmount") >= 0.5f;
				GameObject shown = a.g_targets.FirstOrDefault(t => t.activeSelf);
				reached = shown != null && shown.transform.GetChild(0).localScale.x > 0.9f;
			}
			else
			{
				BtnSlot2D d = (BtnSlot2D)s;
				sides = Sides(d.pathesParams.top.pathOpened, d.pathesParams.left.pathOpened, d.pathesParams.bottom.pathOpened, d.pathesParams.right.pathOpened);
				water = s.linkedToStart;
				// For 2D tiles, water comes from linkedToStart. In colours mode a target counts as
				// reached when its ElemON image shows.
				reached = game.gameMode == GameMode.Colors ? d.pathElemON.gameObject.activeSelf : s.linkedToStart;
			}
			row.Append((water ? Heavy : Light)[sides]);
			row.Append(s.SpType == SlotSpType.Start ? 'S' : s.SpType == SlotSpType.End ? (reached ? 'T' : 't') : ' ');
			row.Append(game.gameMode == GameMode.Colors && s.SpType != SlotSpType.Empty ? ColorLetters[(int)s.mainColor] : ' ');
			bool hand = g3 != null && g3.tutoHand.gameObject.activeInHierarchy && g3.tutoHand.parent == s.transform;
			// Each tile takes four characters: sides, then mark, then colour, then hand or
			// squirrel. The hand wins when both share a tile.
			row.Append(hand ? 'h' : s == squirrelAt ? '@' : ' ');
			if ((i + 1) % w == 0 || i == slots.Count - 1)
			{
				// Trailing spaces are trimmed, so empty tiles at the end of a row leave no
				// padding.
				o.WriteLine(row.ToString().TrimEnd());
				row.Clear();
			}
		}
	}

	/// <summary>
	/// Top is bit 1, left 2, bottom 4 and right 8. For example, left and right open gives 2 | 8 =
	/// 10.
	/// </summary>
	static int Sides(bool top, bool left, bool bottom, bool right) => (top ? 1 : 0) | (left ? 2 : 0) | (bottom ? 4 : 0) | (right ? 8 : 0);

	/// <summary>
	/// Drops Y, so the squirrel's distance to a tile ignores height.
	/// </summary>
	static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0f, v.z);
}
