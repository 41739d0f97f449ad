using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

/// <summary>
/// Base of Game2D and Game3D: the level being played, its settings read from the level lists, the
/// panels, the timer and the colours. A level line is "GameSize:mode:timer:tokens": mode is a Modes
/// name (classic, classicLoop, colors, colorsLoop, colorsMix, colorsLoopMix), timer is 1 for a timed
/// level and tokens are the '_'-separated slots LoadClassicGame / LoadColorGame parse.
/// </summary>
public class Game : MonoBehaviour
{
    public static Game2D game2D;
    public static Game3D game3D;
    public static Vector2 gameSize;
    public static bool clickLocked;
    public static float curTimer;
    public static float maxTimer;
    public static bool alreadyUsedExtraTime;
    public static bool targetColorsReady;
    public static string levelContent;

    private static Game _instance = null;

    public static Game Instance
    {
        get
        {
            if (_instance == null) _instance = FindObjectOfType<Game>();
            return _instance;
        }
    }

    /// <summary>Number of lines of the levels list; no limit without a list.</summary>
    public static int nbMaxLevels
    {
        get { return (Instance == null || Instance.levelsList == null) ? int.MaxValue : Instance.levelsList.text.TrimEnd('\r', '\n').Split('\n').Length; }
    }

    [Header("Game")]
    public GameMode gameMode;
    public GameSize size = GameSize.Size05x05;
    public bool useLoop;
    public bool useMixColors;
    public bool useTimer;
    public bool generateRandom;
    public bool solution;
    public bool onTuto;
    public bool firstStepTuto;
    public int currentLevel = 1;
    public bool is3dScene;
    public bool isWatchingVideo;
    public bool alreadyGJ;
    public bool alreadyGO;

    [Header("Targets")]
    public int NbTargets;
    public int NbConnected;
    public int minTargets;
    public int maxTargets;
    public int minColors = 2;
    public int maxColors = 3;
    public float secondsPerTarget = 10f;
    public float extraTime = 30f;

    [Header("Colors")]
    public Color[] typeColor = { new Color(0.9f, 0.2f, 0.2f), new Color(0.2f, 0.45f, 0.95f), new Color(1f, 0.85f, 0.1f) };
    public Color[] mix2Colors = { new Color(0.6f, 0.25f, 0.8f), new Color(0.25f, 0.75f, 0.3f), new Color(1f, 0.55f, 0.1f) };
    public Color mix3Colors = Color.white;

    [Header("UI")]
    public UI ui;
    public GameObject ingame;
    public GameObject pause;
    public GameObject goodJob;
    public GameObject gameOver;
    public GameObject puzzle;
    public GameObject btn_next;
    public AdvancedButton btn_UA;
    public Text txt_targets;
    public Text txt_levelIG;
    public Text txt_timer;

    [Header("Slots")]
    public Transform stock;
    public List<GameObject> slotsStock = new List<GameObject>();
    public GameObject prefab_slot;

    [Header("Levels")]
    public TextAsset levelsList;
    public TextAsset solucesList;
    public string[] sizeData;

    public string levelInfo { get { return currentLevel.ToString("D4"); } }
    public string levelDailyInfo { get { return "DailyChallenge/" + dailyLvlID().ToString("D4"); } }

    public static bool GamePaused()
    {
        return Instance.pause != null && Instance.pause.activeSelf;
    }

    /// <summary>Row-major id of the neighbour on that side, -1 off the board.</summary>
    public static int FindTargetID(int slotID, Dir dir)
    {
        int w = (int)gameSize.x, h = (int)gameSize.y, x = slotID % w, y = slotID / w;
        switch (dir)
        {
            case Dir.Top: return y > 0 ? slotID - w : -1;
            case Dir.Left: return x > 0 ? slotID - 1 : -1;
            case Dir.Bottom: return y < h - 1 ? slotID + w : -1;
            default: return x < w - 1 ? slotID + 1 : -1;
        }
    }

    public virtual void Start()
    {
        if (ui == null) ui = FindObjectOfType<UI>();
    }

    /// <summary>
    /// Builds level currentLevel. forTuto true only prepares it (behind the home screen, or with
    /// the tutorial flags the caller set); false also enters the game, the in-game panel shown
    /// first so that Reset sets the tutorial flags of that level.
    /// </summary>
    public void NewGame(bool forTuto)
    {
        if (!forTuto && ingame != null) ingame.SetActive(true);
        Reset();
        if (levelsList == null) onTuto = firstStepTuto = false;
        else LoadLevelDatas(currentLevel);
        gameSize = GetSize();
        GenerateGame();
        if (!forTuto) GoInGame();
    }

    /// <summary>Reads line level-1 of the solutions (solution or tutorial) or levels list.</summary>
    public void LoadLevelDatas(int level)
    {
        string[] lines = ((solution || onTuto) ? solucesList : levelsList).text.Split('\n');
        string[] datas = lines[level - 1].Trim().Split(':');
        size = (GameSize)Enum.Parse(typeof(GameSize), datas[0]);
        gameMode = datas[1].StartsWith("colors") ? GameMode.Colors : GameMode.Classic;
        useLoop = datas[1].Contains("Loop");
        useMixColors = datas[1].Contains("Mix");
        useTimer = datas[2] == "1";
        levelContent = datas[3];
    }

    public Vector2 GetSize()
    {
        return new Vector2((int)size, (int)size);
    }

    public virtual void Reset() { }
    public virtual void CreateGrid() { }
    public virtual void GenerateGame() { }
    public virtual void LoadClassicGame(string sLevel) { }
    public virtual void LoadColorGame(string sLevel) { }
    public virtual void CheckAllLinks() { }

    public virtual void GoInGame()
    {
        if (ingame != null) ingame.SetActive(true);
        if (pause != null) pause.SetActive(false);
        if (puzzle != null) puzzle.SetActive(false);
        SetLevelTexts();
        if (Sounds.Instance != null)
        {
            if (useTimer && !solution) Sounds.Instance.PlaySoundLoop(SFX.Timer);
            else Sounds.Instance.StopSoundLoop(SFX.Timer);
        }
    }

    void SetLevelTexts()
    {
        if (txt_levelIG != null) txt_levelIG.text = TextManager.translate["res_level"].Replace("%1s", currentLevel.ToString());
        if (game3D != this) return;
        game3D.txt_levelPause[0].text = TextManager.translate["res_level"].Replace(" %1s", string.Empty);
        game3D.txt_levelPause[1].text = currentLevel.ToString();
        game3D.txt_levelPause[2].text = game3D.txt_levelDaily.text = Calendar.GetStringDate(game3D.curDayLaunched, DayFormat.YearMonthDay).ToUpper();
        for (int i = 0; i < 3; i++) game3D.txt_levelPause[i].gameObject.SetActive(game3D.isDaily == (i == 2));
    }

    /// <summary>
    /// Next level: the following one of the list, or in the daily challenge the following day up
    /// to today (from today, back to the levels of the list).
    /// </summary>
    public virtual void BtnNext(bool fromBtn = false)
    {
        solution = false;
        if (game3D == this && game3D.isDaily)
        {
            if (game3D.curDayLaunched < Calendar.today)
            {
                game3D.curDayLaunched = game3D.curDayLaunched.AddDays(1);
                currentLevel = Calendar.GetLevelIdNeedToLoad(game3D.curDayLaunched);
            }
            else
            {
                game3D.isDaily = false;
                currentLevel = Mathf.Min(Prefs.Instance.pref_levelsProgress.val + 1, nbMaxLevels);
            }
        }
        else if (levelsList == null || currentLevel < nbMaxLevels) currentLevel++;

        NewGame(false);
        NewLevelTrack();
    }

    public virtual void GoodJob()
    {
        if (Sounds.Instance != null) Sounds.Instance.StopSoundLoop(SFX.Timer);
        ingame.SetActive(false);
        goodJob.SetActive(true);
    }

    public virtual void GameOver()
    {
        if (Sounds.Instance != null) Sounds.Instance.StopSoundLoop(SFX.Timer);
        ingame.SetActive(false);
        gameOver.SetActive(true);
    }

    /// <summary>The extra-time button of the game-over panel: a rewarded video, then more time.</summary>
    public void Click_ExtraTime()
    {
        isWatchingVideo = true;
        VideoReward.Instance.Show(ExtraTimeCallBack);
    }

    void ExtraTimeCallBack(ShowResult result)
    {
        isWatchingVideo = false;
        string placement = "ExtraTime/" + ((game3D != null && game3D.isDaily) ? levelDailyInfo : levelInfo);
        switch (result)
        {
            case ShowResult.Failed: CommonAnalytics.TrackUnityAdsFailed(placement); break;
            case ShowResult.Skipped: CommonAnalytics.TrackUnityAdsSkipped(placement); break;
            case ShowResult.Finished:
                CommonAnalytics.TrackUnityAdsReward(placement);
                alreadyUsedExtraTime = true;
                maxTimer += extraTime;
                alreadyGO = false;
                gameOver.SetActive(false);
                ingame.SetActive(true);
                if (Sounds.Instance != null) Sounds.Instance.PlaySoundLoop(SFX.Timer);
                break;
        }
    }

    public virtual void SetTimer(bool init = false)
    {
        if (init) curTimer = 0f;
        if (useTimer && txt_timer != null) txt_timer.text = TimeText(maxTimer - curTimer);
    }

    static string TimeText(float seconds)
    {
        int s = Mathf.CeilToInt(Mathf.Max(0f, seconds));
        return (s / 60) + ":" + (s % 60).ToString("00");
    }

    /// <summary>The 3D board's timer: counts while the level is played, shows the time left, game over at the limit.</summary>
    public virtual void LateUpdate()
    {
        if (!useTimer) return;
        if (ingame.activeSelf && !GamePaused() && !solution && !onTuto && !alreadyGJ && !alreadyGO && !isWatchingVideo && NbConnected < NbTargets)
        {
            curTimer = Mathf.Min(curTimer + Time.deltaTime, maxTimer);
            if (curTimer >= maxTimer) GameOver();
        }
        txt_timer.text = TimeText(maxTimer - curTimer);
        if (game3D != null) game3D.txt_timerDaily.text = txt_timer.text;
    }

    /// <summary>Marks the hint as used for this level and shows the level's solved layout.</summary>
    public void SetSolution(bool value)
    {
        if (value)
        {
            if (game3D != null && game3D.isDaily) Prefs.Instance.pref_dailyHintAlreadyAsked[dailyLvlID()] = true;
            else Prefs.Instance.pref_lastLevelWithHint.val = currentLevel;
        }
        solution = value;
        NewGame(false);
    }

    /// <summary>Id of the daily level played, the one the calendar's done marks use.</summary>
    public int dailyLvlID()
    {
        return game3D != null ? Calendar.GetLevelFromDate(game3D.curDayLaunched) : 0;
    }

    public void NewLevelTrack()
    {
        PluginScript.Instance.track("NewLevel/" + ((game3D != null && game3D.isDaily) ? levelDailyInfo : levelInfo));
    }
}
