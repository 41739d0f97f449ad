// The example's scenes, built in code as the engine's scene files would hold them: objects,
// components, inspector values, prefabs under an inactive holder, blank placeholder art (named,
// no pixels) and buttons wired by persistent calls to the handler they call. Scene 0 is the
// splash, 1 the intro (a stand-in), 2 the main game, 3 the 2D board.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Scenes are built in code. Each builder starts with Canvas, because Btn, Slot3D and Curtain read
/// the static ui and click fields that Canvas resets. Objects created later in the same scene
/// therefore take whatever those fields hold at that moment.
/// </summary>
public static class Scenes
{
	/// <summary>The level files, copied beside the program by the build.</summary>
	public static readonly string DataPath = Path.Combine(AppContext.BaseDirectory, "data");

	/// <summary>Rope length of the hanging sign at rest.</summary>
	public const float RopeLength = 120f;

	/// <summary>
	/// These fields are shared by the helpers while one scene is built. Canvas sets ui to the UI
	/// component on the new canvas and clears click. MainGame sets click once its Sounds exist, so
	/// every button made after that in the same scene gets the click clip. Splash and Board2D never
	/// set click, so their buttons get none.
	/// </summary>
	static UI ui;
	static RefAudioClip click;

	public static void Register()
	{
		// Points Application.dataPath at the same folder that Data reads the level files from.
		Application.dataPath = DataPath;
		Host.RegisterScene(0, Splash);
		// Scene 1 is a single object carrying IntroStandIn, which asks for scene 2 to load
		// additively from its Update and then destroys its own object.
		Host.RegisterScene(1, () => new GameObject("Intro").AddComponent<IntroStandIn>());
		Host.RegisterScene(2, MainGame);
		Host.RegisterScene(3, Board2D);
	}

	// ---- one helper per kind of object ----

	static GameObject Go(string name, Transform parent, bool active = true, Vector3 pos = default)
	{
		// SetParent with false keeps the local transform instead of preserving the world position,
		// so pos is applied in the parent's space. A null parent leaves the object at the root.
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent, false);
		go.transform.localPosition = pos;
		go.SetActive(active);
		return go;
	}

	static RectTransform Rect(string name, Transform parent, bool active = true)
	{
		// The RectTransform is created with the object, so UI components added later find one; the
		// cast on the return relies on it.
		GameObject go = new GameObject(name, typeof(RectTransform));
		if (parent != null) go.transform.SetParent(parent, false);
		go.SetActive(active);
		return (RectTransform)go.transform;
	}

	/// <summary>
	/// Adds the component to the object that carries c, so any component can stand for its object
	/// when chaining helpers. For example, Add&lt;Pan&gt;(r) works on a RectTransform.
	/// </summary>
	static T Add<T>(Component c) where T : Component => c.gameObject.AddComponent<T>();

	static Text Txt(string name, Transform parent, string text = "")
	{
		Text t = Add<Text>(Rect(name, parent));
		t.text = text;
		return t;
	}

	static Image Img(string name, Transform parent, string sprite = null, bool active = true)
	{
		Image i = Add<Image>(Rect(name, parent, active));
		// With no sprite name the image keeps no sprite. Otherwise it gets a fresh blank 1x1
		// sprite bearing that name.
		if (sprite != null) i.sprite = Spr(sprite);
		return i;
	}

	static RectTransform Panel(string name, Transform parent, bool active, bool pan = false)
	{
		// Panel art is named from the lower-cased panel name: Panel("Home") gets sprite pan_home.
		// With pan set, the panel also gets a Pan whose one animation scales its own rect.
		RectTransform r = Img(name, parent, "pan_" + name.ToLower(), active).rectTransform;
		if (pan) Add<Pan>(r).anim = new[] { new Pan.Anim { target = r, mode = Pan.Transition.Scale } };
		return r;
	}

	/// <summary>A button named after its handler (and argument after ':'), unless a name is given.</summary>
	static AdvancedButton Btn(Transform parent, string name, UnityEngine.Object target, string method, params object[] args)
	{
		// Only the first argument goes into the name. For example, method ClickPlay with no
		// argument gives ClickPlay, LoadWeekly with true gives LoadWeekly:true, and
		// Click_Home_From_InGame with "Pause" gives Click_Home_From_InGame:Pause. A bool is
		// written in lower case here, where plain concatenation would give True. A name given by
		// the caller wins over all of this.
		name = name ?? method + (args.Length == 0 ? "" : ":" + (args[0] is bool b ? (b ? "true" : "false") : args[0]));
		AdvancedButton btn = Add<AdvancedButton>(Img(name, parent, "btn"));
		// Reads the statics at creation time, so the button takes the UI and click clip that the
		// current scene has set by now.
		btn.ui = ui;
		btn.clipSound = click;
		// With a null target no persistent call is wired here. RestorePurchases, Achievements,
		// Leaderboards and the day buttons are made this way; the day buttons add their own call
		// afterwards.
		if (target != null) btn.onClick.AddPersistentListener(target, method, args);
		return btn;
	}

	/// <summary>Camera rotate slider with its canvas group and visibility check.</summary>
	static Slider CamSlider(string name, Transform parent, out CanvasGroup group, out CheckOnSlider check)
	{
		// The canvas group and the check share the slider's object. Both are handed back through
		// out parameters, so MainGame can write them straight into its classic and daily slider
		// fields.
		Slider s = Add<Slider>(Rect(name, parent));
		group = Add<CanvasGroup>(s);
		check = Add<CheckOnSlider>(s);
		check.canvasGroup = group;
		check.slider = s;
		return s;
	}

	static MeshRenderer Mesh(string name, Transform parent, Material mat, bool active = true, Vector3 pos = default)
	{
		MeshRenderer m = Go(name, parent, active, pos).AddComponent<MeshRenderer>();
		m.sharedMaterial = mat;
		return m;
	}

	static ParticleSystem Fx(string name, Transform parent) => Go(name, parent).AddComponent<ParticleSystem>();

	static Sprite Spr(string name)
	{
		// Every sprite is a blank 1x1 texture covering its whole rect, with the pivot at the
		// bottom-left corner. Only the name tells sprites apart, and Shell's Day reads that name
		// back to tell calendar states apart.
		Sprite s = Sprite.Create(Tex(name, 1, 1), new UnityEngine.Rect(0f, 0f, 1f, 1f), Vector2.zero);
		s.name = name;
		return s;
	}

	static Texture2D Tex(string name, int w, int h) => new Texture2D(w, h) { name = name };

	static Material Mat(string name, Color c)
	{
		// The colour is written both to the main colour and to _Color_highlight, so both
		// properties start equal.
		Material m = new Material(Shader.Find("Standard")) { name = name };
		m.color = c;
		m.SetColor("_Color_highlight", c);
		return m;
	}

	/// <summary>A tween curve that goes to its end value and comes back to where it started.</summary>
	static AnimationCurve BackAndForth() => new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));

	/// <summary>
	/// 44100 samples, one channel, at 44100 Hz, not streamed, so every clip lasts exactly one
	/// second.
	/// </summary>
	static AudioClip Clip(string name) => AudioClip.Create(name, 44100, 1, 44100, false);

	/// <summary>
	/// Reads data/NAME.txt from DataPath synchronously. A missing file throws from
	/// File.ReadAllText, and the scene being built stops there.
	/// </summary>
	static TextAsset Data(string name) => new TextAsset(File.ReadAllText(Path.Combine(DataPath, name + ".txt"))) { name = name };

	/// <summary>
	/// The arguments map in order to the on, off, current and ever-locked colours.
	/// </summary>
	static BtnColorsState States(Color on, Color off, Color current, Color locked) =>
		new BtnColorsState { ColorOn = on, ColorOff = off, ColorCurrent = current, ColorEverLocked = locked };

	static Canvas Canvas(string name)
	{
		RectTransform r = Rect(name, null);
		// Scaled by 0.01 on every axis, so 100 canvas units span one world unit.
		r.localScale = new Vector3(0.01f, 0.01f, 0.01f);
		Canvas c = Add<Canvas>(r);
		ui = Add<UI>(r);
		// Cleared so buttons of the new scene never pick up the previous scene's click clip;
		// MainGame sets it again once its Sounds exist.
		click = null;
		// The canvas gets its own camera and EventSystem as children, so every scene built through
		// here has both without further setup.
		c.worldCamera = Go("UICamera", r).AddComponent<Camera>();
		Go("EventSystem", r).AddComponent<EventSystem>();
		return c;
	}

	// ---- scene 0: splash ----

	static void Splash()
	{
		Canvas canvas = Canvas("SplashCanvas");
		RectTransform splash = Rect("Splash", canvas.transform);
		MagmaLoading loading = Add<MagmaLoading>(canvas);
		loading.displayIntroSceneAfterXLaunch = 3;
		loading.back = Add<RawImage>(Rect("Back", splash));
		// A 1080 by 1920 portrait texture for the splash background.
		loading.back.texture = Tex("splash_back", 1080, 1920);
		loading.mainLogo = Img("Logo", splash, "logo");
		// The logo starts fully transparent: alpha is 0 while RGB stays white.
		loading.mainLogo.color = new Color(1f, 1f, 1f, 0f);
	}

	// ---- scene 2: the main game ----

	static void MainGame()
	{
		Canvas canvas = Canvas("Canvas");
		Transform cv = canvas.transform;
		// Managers sit at the root, outside the canvas. game.ui below reads the static set by
		// Canvas, and click is filled by the Sounds setup that follows.
		Transform managers = Go("Managers", null).transform;
		Sounds sounds = Go("Sounds", managers).AddComponent<Sounds>();
		// Six effect clips, sfx_turn through sfx_gameover, kept in this array order.
		sounds.sfxClips = new[] { "turn", "target", "water", "timer", "goodjob", "gameover" }.Select(n => Clip("sfx_" + n)).ToArray();
		sounds.musicClips = new[] { Clip("music_home"), Clip("music_ingame") };
		// One assignment feeds both Sounds and the static click field, so every Btn below gets
		// this clip.
		sounds.sfx_click = click = new RefAudioClip { clip = Clip("sfx_click") };
		sounds.sfx_locked = new RefAudioClip { clip = Clip("sfx_locked"), volume = 0.6f };
		Go("LevelsGenerator", managers).AddComponent<LevelsGenerator>();
		SwitchPubType pubs = Go("SwitchPubType", managers).AddComponent<SwitchPubType>();
		Home home = Go("HomeManager", managers).AddComponent<Home>();
		AskFor ask = Go("AskForManager", managers).AddComponent<AskFor>();
		CheckAmazon amazon = Go("CheckAmazon", managers).AddComponent<CheckAmazon>();
		Game3D game = Go("Game3D", managers).AddComponent<Game3D>();
		BirdSpawner birds = Go("BirdSpawner", managers).AddComponent<BirdSpawner>();
		game.ui = ui;
		game.home = home;

		// The 3D world: camera, grid, stock, tutorial hand, squirrel, effects, birds.
		Transform world = Go("World", null).transform;
		game.camPivot = Go("CamPivot", world).transform;
		// One camera serves both the game and the bird spawner. It is pitched 55 degrees down on X
		// under CamPivot, so rotating the pivot carries the camera with it.
		game.cam3D = birds.cam3D = Go("Camera3D", game.camPivot).AddComponent<Camera>();
		game.cam3D.transform.localEulerAngles = new Vector3(55f, 0f, 0f);
		game.baseGridParent = Go("BaseGridParent", world).transform;
		game.grid = Go("Grid", game.baseGridParent).transform;
		game.rotateParent = Go("RotateParent", world).transform;
		game.stock = Go("Stock", world, false).transform;
		// The tutorial hand starts inactive, 0.5 above the world origin, with a move target 0.3
		// up.
		TutoHandAnim hand = Go("TutoHand", world, false, new Vector3(0f, 0.5f, 0f)).AddComponent<TutoHandAnim>();
		hand.img = Add<SpriteRenderer>(hand);
		hand.img.sprite = Spr("hand");
		hand.targetAnimMove = new Vector3(0f, 0.3f, 0f);
		game.tutoHand = hand.transform;
		game.squirrel = Go("Squirrel", world, false);
		game.squirrel.AddComponent<SpriteRenderer>().sprite = Spr("squirrel");
		game.useSquirrel = true;
		game.goodJobFX = Fx("GoodJobFX", world);
		game.buissonFX = Fx("BuissonFX", world);
		birds.parent = Go("Birds", world).transform;
		birds.birdSprites = new[] { Spr("bird_0"), Spr("bird_1") };
		// Templates sit under an inactive root, so the bird and slot prefabs stay out of the
		// active hierarchy even though their own activeSelf is true.
		Transform prefabs = Go("Prefabs", null, false).transform;
		birds.prefab_bird = Go("Bird", prefabs);
		birds.prefab_bird.AddComponent<SpriteRenderer>().sprite = birds.birdSprites[0];
		game.prefab_slot = Slot3D(prefabs);
		// Both the level and solution lists come from text files in the data folder; the 2D board
		// reads the same two files.
		game.levelsList = Data("levels");
		game.solucesList = Data("soluces");

		// Behind the panels, the level fade.
		Image fade = Img("LevelFade", cv);
		fade.color = Color.black;
		home.levelFade = Add<LevelFade>(fade);

		// Home: buttons, hanging sign, pull cord and curtain.
		RectTransform homeP = Panel("Home", cv, true, true);
		RectTransform homeUI = Rect("HomeUI", homeP);
		// HomeUI spans anchors (0,0) to (1,0.9): the full width and the lower 90% of the home
		// panel.
		homeUI.anchorMin = Vector2.zero;
		homeUI.anchorMax = new Vector2(1f, 0.9f);
		AdvancedButton play = Btn(homeUI, null, home, "ClickPlay");
		BtnOnPress press = Add<BtnOnPress>(play);
		UITweenRotation bump = Add<UITweenRotation>(play);
		// The play button tilts to 8 degrees on Z and back over 0.3 s. The BackAndForth curve ends
		// at 0, so it settles where it started.
		bump.to = new Vector3(0f, 0f, 8f);
		bump.curve = BackAndForth();
		bump.time = 0.3f;
		press.autoBump = true;
		press.t_part = Fx("PlayFX", homeUI).transform;
		// The press event calls PlayAnim on the same BtnOnPress, which also holds the PlayFX
		// particle transform.
		press.OnPress.AddPersistentListener(press, "PlayAnim");
		AdvancedButton openCalendar = Btn(homeUI, null, home, "OpenCalendar");
		home.icnNew_dailyChallenge = Img("NewDaily", openCalendar.transform, "icn_new").gameObject;
		AdvancedButton goSettings = Btn(homeUI, null, home, "GoSettings");
		AdvancedButton homeGpgs = Btn(homeUI, null, home, "GoGPGS");
		Btn(homeUI, null, home, "GoQuit");
		Sign(homeUI, canvas);
		RectTransform curtain = Curtain(homeP, homeUI, canvas);
		// Shell's Covered compares objects with home.home to decide whether the rate prompt blocks
		// a touch.
		home.home = homeP.gameObject;

		RectTransform settings = Panel("Settings", cv, false, true);
		Txt("SettingsTitle", settings, "SETTINGS");
		Add<KillMeIfNecessary>(Btn(settings, null, home, "GoGPGS")).KillMeIfAmazon = true;
		// RestorePurchases gets no persistent call here; only the flag on its KillMeIfNecessary is
		// set.
		Add<KillMeIfNecessary>(Btn(settings, "RestorePurchases", null, null)).KillMeIfNoInApp = true;
		Image amazonLogo = Img("AmazonLogo", settings, "logo_amazon", false);
		Btn(settings, null, home, "GoHome");
		home.settings = settings.gameObject;

		RectTransform quit = Panel("Quit", cv, false, true);
		Txt("QuitText", quit, "Do you want to quit?");
		Btn(quit, null, home, "Quit_BackHome");
		home.quit = quit.gameObject;

		RectTransform gpgs = Panel("GPGS", cv, false, true);
		GameServices gs = Add<GameServices>(gpgs);
		gs.img_gs_bg = Img("GSBackground", gpgs);
		gs.img_gs = Img("GSIcon", gpgs);
		// The connect text lives inside the connect button, which calls ClickConnect on
		// GameServices.
		gs.txt_connect = Txt("ConnectText", Btn(gpgs, null, gs, "ClickConnect").transform);
		gs.btn_achiev = Btn(gpgs, "Achievements", null, null);
		gs.btn_leader = Btn(gpgs, "Leaderboards", null, null);
		// GameServices receives both buttons and their Image components; neither button has a
		// persistent call.
		gs.img_achiev = gs.btn_achiev.GetComponent<Image>();
		gs.img_leader = gs.btn_leader.GetComponent<Image>();
		// Two button-state sprites, on first and off second.
		gs.s_btnsState = new[] { Spr("gs_btn_on"), Spr("gs_btn_off") };
		gs.s_GC = Spr("gc");
		gs.s_GS_On = Spr("gs_on");
		gs.s_GS_Off = Spr("gs_off");
		gs.s_Achiev_On = Spr("achiev_on");
		gs.s_Achiev_Off = Spr("achiev_off");
		gs.s_Leader_On = Spr("leader_on");
		gs.s_Leader_Off = Spr("leader_off");
		Btn(gpgs, null, home, "GoSettings");
		home.gpgs = gpgs.gameObject;

		// The daily challenge calendar: month, arrows, 31 days.
		RectTransform daily = Panel("DailyChallenge", cv, false, true);
		Calendar calendar = Add<Calendar>(daily);
		calendar.txt_date = Txt("Month", daily);
		calendar.btnPrev = Btn(daily, null, calendar, "PreviousMonth");
		calendar.btnNext = Btn(daily, null, calendar, "NextMonth");
		RectTransform days = Rect("Days", daily);
		BtnSpritesState daySprites = new BtnSpritesState { SpriteOn = Spr("day_on"), SpriteOff = Spr("day_off"), SpriteCurrent = Spr("day_current"), SpriteEverLocked = Spr("day_locked") };
		// Days 1 to 31 are built in order, so calendar.days[0] is day 01 and days[30] is day 31.
		// All of them share the one BtnSpritesState instance.
		calendar.days = Enumerable.Range(1, 31).Select(d => Day(days, d, daySprites)).ToArray();
		Btn(daily, null, home, "GoHome");
		home.dailyChallenge = daily.gameObject;

		// In game: normal and daily UI, texts, timers, sliders, hint, pause.
		RectTransform ingame = Panel("InGame", cv, false);
		RectTransform normal = Rect("NormalUI", ingame);
		game.txt_levelIG = Txt("Level", normal);
		game.txt_targets = Txt("Targets", normal);
		RectTransform timerUI = Rect("TimerUI", normal);
		game.txt_timer = Txt("Timer", timerUI);
		// The out arguments write the canvas group and the check straight into the game's fields
		// for the classic slider.
		game.sliderClassic = CamSlider("SliderClassic", normal, out game.c_sliderClassic, out game.check_sliderClassic);
		RectTransform dailyUI = Rect("DailyUI", ingame);
		game.txt_levelDaily = Txt("DailyDate", dailyUI);
		game.txt_targetDaily = Txt("DailyTargets", dailyUI);
		RectTransform dailyTimerUI = Rect("DailyTimerUI", dailyUI);
		game.txt_timerDaily = Txt("DailyTimer", dailyTimerUI);
		// Both arrows call LoadWeekly. The left one passes false and is named LoadWeekly:false;
		// the right one passes true and is named LoadWeekly:true.
		game.btnLeft = Btn(dailyUI, null, game, "LoadWeekly", false);
		game.btnRight = Btn(dailyUI, null, game, "LoadWeekly", true);
		game.sliderDaily = CamSlider("SliderDaily", dailyUI, out game.c_sliderDaily, out game.check_sliderDaily);
		// In both arrays index 0 is the normal timer and index 1 the daily timer, so the two
		// arrays keep the same order.
		game.ui_timer = new[] { Add<CanvasGroup>(timerUI), Add<CanvasGroup>(dailyTimerUI) };
		game.timerElements = new[] { timerUI.gameObject, dailyTimerUI.gameObject };
		game.btn_hint = Btn(ingame, null, game, "BtnSolution");
		game.ui_hint = Add<CanvasGroup>(game.btn_hint);
		game.icn_videoHint = Img("VideoIcon", game.btn_hint.transform, "icn_video").gameObject;
		game.ingame = ingame.gameObject;
		game.normalUI = normal.gameObject;
		game.dailyUI = dailyUI.gameObject;

		RectTransform pause = Panel("Pause", cv, false);
		// The pause button sits on the in-game panel and calls SetActive(true) on the pause
		// panel's object directly; Resume calls SetActive(false). Both are named explicitly, since
		// the default names would be SetActive:true and SetActive:false.
		Btn(ingame, "OpenPause", pause.gameObject, "SetActive", true);
		game.txt_levelPause = new[] { Txt("PauseLevelWord", pause), Txt("PauseLevelNumber", pause), Txt("PauseDate", pause) };
		Btn(pause, "Resume", pause.gameObject, "SetActive", false);
		// The string argument Pause names the button Click_Home_From_InGame:Pause. The GoodJob,
		// GameOver and EndGame panels repeat the same handler with their own argument.
		Btn(pause, null, home, "Click_Home_From_InGame", "Pause");
		game.pause = pause.gameObject;

		RectTransform puzzle = Panel("Puzzle", cv, false);
		Txt("PuzzleText", puzzle, "No hint video is ready: try it on your own!");
		Btn(puzzle, null, game, "Puzzle_ClickBack");
		game.puzzle = puzzle.gameObject;

		// End-of-level panels, with ads and without (SwitchPubType picks).
		GameObject GoodJob(string name)
		{
			// Called once per panel set, and each call reassigns game.btn_next to the BtnNext of
			// the panel it just built.
			RectTransform p = Panel(name, cv, false);
			Txt("GoodJobTitle", p, "GOOD JOB!");
			game.btn_next = Btn(p, "BtnNext", game, "BtnNext", true).gameObject;
			Btn(p, null, home, "Click_Home_From_InGame", "GoodJob");
			return p.gameObject;
		}
		AdvancedButton GameOver(string name)
		{
			RectTransform p = Panel(name, cv, false);
			Txt("GameOverTitle", p, "GAME OVER");
			AdvancedButton extra = Btn(p, null, game, "Click_ExtraTime");
			Btn(p, null, home, "Click_Home_From_InGame", "GameOver");
			return extra;
		}
		// Both game-over panels are built before either good-job panel, so the canvas sibling
		// order is GameOver, GameOverNoAds, GoodJob, GoodJobNoAds.
		AdvancedButton extraTime = GameOver("GameOver"), extraTimeNoAds = GameOver("GameOverNoAds");
		// Each set holds the good-job panel, the game-over panel, and then its extra-time button.
		// The game-over panel is reached back through the button's parent.
		pubs.pans = new[] { GoodJob("GoodJob"), extraTime.transform.parent.gameObject, extraTime.gameObject };
		pubs.pansNoPubs = new[] { GoodJob("GoodJobNoAds"), extraTimeNoAds.transform.parent.gameObject, extraTimeNoAds.gameObject };
		// The game's own panels and extra-time button come from the set with ads.
		game.goodJob = pubs.pans[0];
		game.gameOver = pubs.pans[1];
		game.btn_UA = extraTime;

		RectTransform endGame = Panel("EndGame", cv, false);
		game.txt_endGame = Txt("EndGameText", endGame);
		Btn(endGame, null, game, "Click_EndGame_Rate");
		Btn(endGame, null, home, "Click_Home_From_InGame", "EndGame");
		game.endGame = endGame.gameObject;

		// Rate / share prompts: the buttons of each question in a group, rate groups in A, B, C order.
		RectTransform askP = Panel("AskFor", cv, false, true);
		ask.askFor = askP.gameObject;
		// Two stored preferences: ask4_nbCheck starts at 1 and ask4_firstAnswer at 0.
		ask.pref_nbCheck = new PlayerPreference { key = "ask4_nbCheck", defaultValue = 1 };
		ask.pref_firstAnswer = new PlayerPreference { key = "ask4_firstAnswer", defaultValue = 0 };
		ask.txt_desc = Txt("AskText", askP);
		GameObject Group(string name, params string[] methods)
		{
			// Each group starts inactive and holds one button per handler name, each named after
			// its handler.
			RectTransform g = Rect(name, askP, false);
			foreach (string m in methods) Btn(g, null, ask, m);
			return g.gameObject;
		}
		// Index 0, 1 and 2 are groups A, B and C. B and C both contain a ClickRate_Never button,
		// so that name occurs twice, and Shell's Find returns the first active one.
		ask.ask4RateBtns = new[] { Group("RateA", "ClickRateA_Yes", "ClickRateA_No"), Group("RateB", "ClickRateB_Yes", "ClickRateB_Later", "ClickRate_Never"), Group("RateC", "ClickRateC_SendFeedback", "ClickRateC_Later", "ClickRate_Never") };
		ask.ask4ShareBtn = Group("Share", "ClickShare_Yes", "ClickShare_No", "ClickShare_Later");

		// The Amazon build: no Google services, no curtain of other games, its own logo, moved layout.
		amazon.objectsNeedToDestroy.Add(homeGpgs.gameObject);
		amazon.objectsNeedToDisable.Add(curtain.gameObject);
		amazon.objectsNeedToEnable.Add(amazonLogo.gameObject);
		// Two move entries follow. GoSettings gets the new position (0, -200, 0), and the Settings
		// panel's Pan gets a Fade transition in place of Scale.
		amazon.objectNeedToMove.Add(new UiElement { name = "GoSettings", rectTransform = goSettings.GetComponent<RectTransform>(), affectPosition = true, newPosition = new Vector3(0f, -200f, 0f) });
		amazon.objectNeedToMove.Add(new UiElement { name = "Settings", pan = settings.GetComponent<Pan>(), affectTransition = true, newTransition = Pan.Transition.Fade });
	}

	static CalendarDayButton Day(Transform parent, int d, BtnSpritesState sprites)
	{
		// Day 5 is named Day-05. The button gets no call from Btn; its Click call on
		// CalendarDayButton is added right after.
		AdvancedButton btn = Btn(parent, "Day-" + d.ToString("D2"), null, null);
		CalendarDayButton day = Add<CalendarDayButton>(btn);
		btn.onClick.AddPersistentListener(day, "Click");
		UITweenScale pop = Add<UITweenScale>(btn);
		// The pop scales X and Y from 0.8 to 1 over 0.2 s while Z stays 1.
		pop.from = new Vector3(0.8f, 0.8f, 1f);
		pop.to = Vector3.one;
		pop.time = 0.2f;
		day.btnImg = btn.GetComponent<Image>();
		// The label shows the same two digits as the name, for example 05.
		day.txt_day = Txt("Num", btn.transform, d.ToString("D2"));
		day.txtOut = Add<Outline>(day.txt_day);
		day.SpriteDone = Img("Done", btn.transform, "day_done", false).gameObject;
		day.BtnSprites = sprites;
		Color grey = new Color(0.6f, 0.6f, 0.6f), gold = new Color(1f, 0.8f, 0.2f), dark = new Color(0.3f, 0.3f, 0.3f);
		// Each colour set lists on, off, current and locked. The button uses white, grey, gold and
		// dark; the text uses black, grey, white and dark.
		day.BtnColors = States(Color.white, grey, gold, dark);
		day.TxtColors = States(Color.black, grey, Color.white, dark);
		day.OutColors = States(Color.white, Color.white, Color.black, Color.black);
		return day;
	}

	/// <summary>The hanging sign with the game's title.</summary>
	static void Sign(Transform parent, Canvas canvas)
	{
		// Both ropes are 6 wide and RopeLength (120) tall, and the board hangs 120 below its
		// pivot. Shell reports the sign as pulled once the first rope's height differs from 120 by
		// more than 1.
		DragPanneau sign = Add<DragPanneau>(Rect("Panneau", parent));
		sign.canvas = canvas;
		sign.panneauHolder = Rect("PanneauHolder", sign.transform);
		sign.cordes = new[] { Rect("Rope1", sign.transform), Rect("Rope2", sign.transform) };
		foreach (RectTransform rope in sign.cordes) rope.sizeDelta = new Vector2(6f, RopeLength);
		sign.panneau = Img("PanneauBoard", Rect("PanneauPivot", sign.transform), "panneau").rectTransform;
		sign.panneau.localPosition = new Vector3(0f, -RopeLength, 0f);
		Txt("Title", sign.panneau, "RIVER PUZZLE");
	}

	/// <summary>The curtain of other games and the pull cord that lowers it.</summary>
	static RectTransform Curtain(Transform parent, RectTransform homeUI, Canvas canvas)
	{
		RectTransform root = Rect("Curtain", parent);
		RectTransform holder = Rect("BandeauHolder", root);
		// The holder is 1080 by 200 and the banner inside is 1080 by 250.
		holder.sizeDelta = new Vector2(1080f, 200f);
		RectTransform bandeau = Rect("Bandeau", holder);
		MoreGamesCurtain more = Add<MoreGamesCurtain>(bandeau);
		more.banner1 = Add<RawImage>(Rect("Banner1", bandeau));
		more.banner1.texture = Tex("banner_moregames", 1080, 300);
		more.banner1.rectTransform.sizeDelta = new Vector2(1080f, 250f);
		more.link = "https://more-games.example/river";
		AdvancedButton tryIt = Btn(bandeau, "TryIt", more, "ClickTryIt");
		// TryIt starts invisible at alpha 0 and carries a 0.3 s alpha tween.
		Add<CanvasGroup>(tryIt).alpha = 0f;
		Add<UITweenAlpha>(tryIt).time = 0.3f;
		RectTransform cord = Rect("Tirette", root);
		UITweenRotation wiggle = Add<UITweenRotation>(cord);
		// The cord wiggles to 4 degrees on Z and back over 0.6 s, on the same back-and-forth curve
		// as the play button.
		wiggle.to = new Vector3(0f, 0f, 4f);
		wiggle.curve = BackAndForth();
		wiggle.time = 0.6f;
		Tirette t = Add<Tirette>(cord);
		t.bandeau = bandeau;
		t.bandeauHolder = holder;
		t.btn_tryIt = tryIt;
		t.moreGamesCurtain = more;
		t.corde = Rect("Corde", cord);
		// The cord is 8 wide and 150 long, and its knob sits at -150, the cord's end. Shell
		// reports the curtain as down once the bandeau's local y falls below -1.
		t.corde.sizeDelta = new Vector2(8f, 150f);
		t.boutTirette = Img("BoutTirette", cord, "tirette").rectTransform;
		t.boutTirette.localPosition = new Vector3(0f, -150f, 0f);
		t.homeUI = homeUI;
		t.canvas = canvas;
		t.ui = ui;
		return root;
	}

	/// <summary>The 3D slot prefab: tap turns it (AdvancedButton -> Turn(false)).</summary>
	static GameObject Slot3D(Transform parent)
	{
		GameObject root = Go("Slot", parent);
		Transform t = root.transform;
		BtnSlot3D s = root.AddComponent<BtnSlot3D>();
		AdvancedButton tap = root.AddComponent<AdvancedButton>();
		tap.ui = ui;
		// Unlike Btn, this button has no Image and no click clip. Every tap passes false to Turn.
		tap.onClick.AddPersistentListener(s, "Turn", false);
		s.pathesParams = new PathesParams3D();
		s.colorLinked = new Color(0.25f, 0.6f, 1f);
		s.colorUnlinked = new Color(0.55f, 0.45f, 0.35f);
		s.slotColor = Color.white;
		s.timeAnim = 0.3f;
		s.sfx_rotate = new RefAudioClip { clip = Clip("sfx_rotate") };
		// Water uses the linked colour, so a river starts in the same blue that marks linked
		// tiles.
		s.waterMat = Mat("water", s.colorLinked);
		s.baseMat = Mat("target_base", Color.white);
		Color[] colors = { Color.white, new Color(0.9f, 0.2f, 0.2f), new Color(0.2f, 0.45f, 0.95f), new Color(1f, 0.85f, 0.1f), new Color(0.6f, 0.25f, 0.8f), new Color(0.25f, 0.75f, 0.3f), new Color(1f, 0.55f, 0.1f), Color.white };
		// There is one material per SlotTargetColor name, in declaration order, each coloured from
		// colors by the same index. colors has eight entries, so an enum with more than eight
		// names would make colors[i] throw.
		s.targetsMat = Enum.GetNames(typeof(SlotTargetColor)).Select((n, i) => Mat("target_" + n.ToLower(), colors[i])).ToArray();
		Material ground = Mat("ground", new Color(0.4f, 0.7f, 0.3f)), stone = Mat("stone", new Color(0.5f, 0.5f, 0.5f));
		s.g_terrains = Enumerable.Range(0, 4).Select(i => Mesh("Terrain" + i, t, ground).gameObject).ToArray();
		s.t_path = Go("Path", t).transform;
		string[] shapes = { "Straight", "Curve", "Cross", "End" };
		// g_types and rivers are built from the same shapes array, so index k names the same shape
		// in both: 0 Straight, 1 Curve, 2 Cross, 3 End.
		s.g_types = shapes.Select(n => Mesh(n, s.t_path, ground, false).gameObject).ToArray();
		s.rivers = shapes.Select(n => Mesh("River_" + n, s.t_path, s.waterMat, false).gameObject).ToArray();
		GameObject source = Go("Source", t, false), target = Go("Target", t, false);
		s.sourceRiver = Mesh("SourceRiver", source.transform, s.waterMat);
		// Each target is TargetA or TargetB, then Scaler, then Mesh. The chain climbs two parents
		// from the mesh to store the targets themselves. Shell reads each target's child 0, the
		// Scaler, and counts a target reached once its X scale passes 0.9.
		s.g_targets = new[] { "TargetA", "TargetB" }.Select(n => Mesh("Mesh", Go("Scaler", Go(n, target.transform).transform).transform, s.baseMat).transform.parent.parent.gameObject).ToArray();
		s.targetCircle = Mesh("TargetCircle", target.transform, s.baseMat);
		s.targetFX = new[] { Fx("TargetFX0", target.transform), Fx("TargetFX1", target.transform) };
		// The order is source, target, then border.
		s.g_SpTypes = new[] { source, target, Go("Border", t, false) };
		string[] sides = { "Top", "Left", "Bottom", "Right" };
		// Sides run Top, Left, Bottom, Right, half a unit out along Z or X. For example, Left sits
		// at (-0.5, 0, 0). Shell's Sides uses the same order for bits 1, 2, 4 and 8.
		Vector3[] at = { new Vector3(0f, 0f, 0.5f), new Vector3(-0.5f, 0f, 0f), new Vector3(0f, 0f, -0.5f), new Vector3(0.5f, 0f, 0f) };
		GameObject Border(string name, Vector3 pos)
		{
			// Each wall or hole is an inactive stone mesh with a Bush child that holds a
			// BuissonCollider, plus leaves 0.4 up. Walls and holes are two separate sets of four
			// at the same positions.
			GameObject side = Mesh(name, t, stone, false, pos).gameObject;
			GameObject bush = Go("Bush", side.transform);
			bush.AddComponent<BuissonCollider>();
			Mesh("Leaves", bush.transform, ground, true, new Vector3(0f, 0.4f, 0f));
			return side;
		}
		s.g_walls = sides.Select((n, i) => Border("Wall_" + n, at[i])).ToArray();
		s.g_holes = sides.Select((n, i) => Border("Hole_" + n, at[i])).ToArray();
		s.g_corners = new[] { "TopLeft", "LeftBottom", "BottomRight", "RightTop" }.Select(n => Mesh("Corner_" + n, t, stone, false).gameObject).ToArray();
		s.useDecos = true;
		// Five inactive decoration meshes, Deco0 to Deco4.
		s.g_decos = Enumerable.Range(0, 5).Select(i => Mesh("Deco" + i, t, ground, false).gameObject).ToArray();
		return root;
	}

	// ---- scene 3: the 2D board ----

	static void Board2D()
	{
		// No Sounds are made here, so click stays null and every button in this scene gets no
		// click clip.
		Transform cv = Canvas("Canvas").transform;
		Go("LevelsGenerator", null).AddComponent<LevelsGenerator>();
		Game2D game = Go("Game2D", null).AddComponent<Game2D>();
		game.ui = ui;
		RectTransform ingame = Panel("InGame", cv, true);
		game.ingame = ingame.gameObject;
		game.txt_levelIG = Txt("Level", ingame);
		game.txt_targets = Txt("Targets", ingame);
		// The gauge starts hidden and not interactable. Shell prints a non-interactable slider's
		// value as a text line instead of listing it as touchable.
		game.timerJauge = Add<Slider>(Rect("TimerGauge", ingame, false));
		game.timerJauge.interactable = false;
		game.btn_next = Btn(ingame, "BtnNext", game, "BtnNext", true).gameObject;
		RectTransform board = Rect("Board", ingame);
		// Nine lines, each with an EndSpacing child, so lines[i] and endSpacings[i] always share
		// an index.
		game.lines = new GameObject[9];
		game.endSpacings = new Transform[9];
		for (int i = 0; i < 9; i++)
		{
			RectTransform line = Rect("Line" + i, board);
			Add<LayoutElement>(line);
			game.lines[i] = line.gameObject;
			game.endSpacings[i] = Rect("EndSpacing" + i, line);
		}
		game.stock = Rect("Stock", cv, false);
		// Shape sprites follow SlotType declaration order, named shape_ plus the lower-cased type
		// name.
		Sprite[] shapes = Enum.GetNames(typeof(SlotType)).Select(n => Spr("shape_" + n.ToLower())).ToArray();
		// Both mark arrays hold none, source and target in that order. Their first entries are
		// separate sprites that share the name mark_none.
		Sprite[] marks = { Spr("mark_none"), Spr("mark_source"), Spr("mark_target") };
		Sprite[] colorMarks = { Spr("mark_none"), Spr("mark_source_color"), Spr("mark_target_color") };
		// 81 slots are made up front under the inactive stock and added to slotsStock.
		for (int i = 0; i < 81; i++) game.slotsStock.Add(Slot2D(game.stock, shapes, marks, colorMarks));
		game.levelsList = Data("levels");
		game.solucesList = Data("soluces");
	}

	static GameObject Slot2D(Transform stock, Sprite[] shapes, Sprite[] marks, Sprite[] colorMarks)
	{
		Image bg = Img("Slot", stock, "slot_bg");
		bg.rectTransform.sizeDelta = new Vector2(100f, 100f);
		BtnSlot2D s = Add<BtnSlot2D>(bg);
		// A plain Button, not AdvancedButton, calls OnClick on the slot, so no UI reference or
		// click clip is involved.
		Add<Button>(bg).onClick.AddPersistentListener(s, "OnClick");
		s.slot = bg;
		s.pathesParams = new PathesParams2D();
		s.rect = bg.rectTransform;
		s.colorLinked = new Color(0.25f, 0.6f, 1f);
		s.colorUnlinked = new Color(0.55f, 0.45f, 0.35f);
		s.slotColor = Color.white;
		s.sprites = shapes;
		s.SpSprites = marks;
		s.SpSpritesColors = colorMarks;
		s.path = Img("Path", bg.transform);
		s.tr = Add<UITweenRotation>(s.path);
		s.tr.time = 0.2f;
		// Four inactive path images in Top, Left, Bottom, Right order, with sprites path_top
		// through path_right.
		s.pathes = new[] { "Top", "Left", "Bottom", "Right" }.Select(n => Img("Path_" + n, s.path.transform, "path_" + n.ToLower(), false)).ToArray();
		s.pathElem = Img("Elem", bg.transform);
		s.pathElemON = Img("ElemON", bg.transform, "elem_on", false);
		// Two border rects, both starting inactive.
		s.bordures = new Transform[] { Rect("Border0", bg.transform, false), Rect("Border1", bg.transform, false) };
		return bg.gameObject;
	}
}

/// <summary>Stand-in for the intro scene (no script of this code belongs to it): goes on to the main game.</summary>
public class IntroStandIn : MonoBehaviour
{
	void Update()
	{
		// The request for scene 2 and the Destroy are made in the same Update.
		Application.LoadLevelAdditiveAsync(2);
		Destroy(gameObject);
	}
}
