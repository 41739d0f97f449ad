/*
 * Drives the 3D version of the river-linking puzzle on top of the shared Game base: it lays out a
 * grid of BtnSlot3D tiles, loads classic or colour levels from packed strings, checks links from
 * the start or source tiles, and runs the win, game-over, hint and tutorial flows. A level is
 * normally built in a set order. Reset returns every tile to the stock pool and restores the
 * camera rig and sliders. GenerateGame then rebuilds the grid, loads the level and collects the
 * bushes. After any change, CheckAllLinks recomputes connections, updates the target counter and
 * can trigger the delayed win screen. Daily mode shares the same code but switches UI, hint
 * bookkeeping and the day-by-day level navigation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class Game3D : Game
{
    [Header("Game3D")]
    public BtnSlot3D btnStart;
    /// <summary>
    /// Tiles of the current grid in row-major order, so index = row * width + column, matching
    /// slotID and GetSlot; emptied in Reset and refilled by CreateGrid.
    /// </summary>
    public List<BtnSlot3D> btns = new List<BtnSlot3D>();
    /// <summary>
    /// Source tiles of a colour level in file order; each tile's sourcesChecked list is kept the
    /// same length as this list by CheckAllLinks.
    /// </summary>
    public List<BtnSlot3D> btnSources = new List<BtnSlot3D>();
    public Camera cam3D;
    public Transform camPivot;
    public GameObject[] timerElements;
    public GameObject icn_videoHint;
    public Transform grid;
    public ParticleSystem goodJobFX;
    public ParticleSystem buissonFX;
    public GameObject squirrel;
    public Text[] txt_levelPause = new Text[2];
    public bool useSquirrel;
    public bool alreadyCheckAskFor;
    public CanvasGroup[] ui_timer; // 0 : portrait ; 1 : paysage
    public CanvasGroup ui_hint;
    public AdvancedButton btn_hint;

    [Header("EndGame")]
    public GameObject endGame;
    public Text txt_endGame;

    [Header("Daily UI")]
    public bool isDaily;
    public GameObject normalUI;
    public GameObject dailyUI;
    public Home home;
    public Text txt_timerDaily;
    public Text txt_levelDaily;
    public Text txt_targetDaily;
    public AdvancedButton btnLeft;
    public AdvancedButton btnRight;

    [Header("Rotate Cam")]
    public Slider sliderClassic;
    public CanvasGroup c_sliderClassic;
    public CheckOnSlider check_sliderClassic;
    public Slider sliderDaily;
    public CanvasGroup c_sliderDaily;
    public CheckOnSlider check_sliderDaily;
    public Transform baseGridParent;
    public Transform rotateParent;
    private Vector3 baseRotate;
    private Vector3 baseRotateGrid;
    private Vector3 basePoseGrid;

    [Header("Tuto")]
    public Transform tutoHand;
    private Transform handBaseParent;
    /// <summary>
    /// Indices into btns, one entry per tap the tutorial hand should guide, filled by StartTuto
    /// with repeats when a tile needs several turns.
    /// </summary>
    public static List<int> listTutoMoves = new List<int>();
    public static int maxNbTuto = 5;
    /// <summary>
    /// Tutorial level numbers; position i pairs with Prefs pref_tutoDone[i], and loops over this
    /// array run to maxNbTuto.
    /// </summary>
    public static int[] levelsTuto = new int[] { 1, 5, 12, 22, 28 };

    [HideInInspector]
    public List<BuissonCollider> buissons = new List<BuissonCollider>();
    [HideInInspector]
    public DateTime curDayLaunched = new DateTime();
    [HideInInspector]
    private bool btnNextAlreadyClicked = false;
    [HideInInspector]
    private bool isSwitchingWeekly = false;

    private void Awake()
    {
        // Publishes this instance through the base class statics so other code can reach the 3D
        // game via Game.game3D.
        is3dScene = true;
        game3D = this;

        SwitchPubType pubSwitch = FindObjectOfType<SwitchPubType>();
        // Win, game-over and extra-time panels come from the SwitchPubType in the scene, so one
        // must exist when this object wakes.
        goodJob = pubSwitch.GetPan(PanType.GoodJob);
        gameOver = pubSwitch.GetPan(PanType.GameOver);
        btn_UA = pubSwitch.GetPan(PanType.ExtraTime).GetComponent<AdvancedButton>();
        // The starting rotation and position of the rig and grid are captured once here, so Reset
        // can put them back after the player has rotated the view.
        baseRotate = rotateParent.localEulerAngles;
        baseRotateGrid = grid.localEulerAngles;
        basePoseGrid = grid.localPosition;
        handBaseParent = tutoHand.parent;
    }

    public static float timeAnimRivers = 0f;

    /// <summary>
    /// Slider callback that spins the board about its centre; the slider is only honoured when its
    /// CanvasGroup is fully opaque, otherwise it is snapped back to the last value its
    /// CheckOnSlider recorded.
    /// </summary>
    public void RotateGame(float value)
    {
        if ((isDaily && c_sliderDaily.alpha == 1) || (!isDaily && c_sliderClassic.alpha == 1))
        {
            // On the first rotation, the pivot is moved to the grid centre before the grid is
            // reparented under it. Cells sit at (column, 0, -row), so for a width of 5 the pivot x
            // is 5/2 - 0.5 = 2, the middle column. Reset reparents the grid back to
            // baseGridParent.
            if (grid.parent != rotateParent)
            {
                rotateParent.localPosition = new Vector3(gameSize.x / 2 - 0.5f, 0, -(gameSize.y / 2) + 0.5f);
                grid.SetParent(rotateParent);
            }

            // A slider value of 0..1 maps to a full turn in the negative direction, for example
            // 0.25 gives the base y angle minus 90 degrees.
            rotateParent.localEulerAngles = new Vector3(baseRotate.x, baseRotate.y + (-value) * 360f, baseRotate.z);
        }
        else if (isDaily && c_sliderDaily.alpha < 1) sliderDaily.value = check_sliderDaily.lastValue;
        else if (!isDaily && c_sliderClassic.alpha < 1) sliderClassic.value = check_sliderClassic.lastValue;
    }

    /// <summary>
    /// Switches music to the in-game track, runs the base entry, then shows only the UI set for the
    /// current mode and hides the daily teaser and both result panels.
    /// </summary>
    public override void GoInGame()
    {
        if (Sounds.Instance != null) Sounds.Instance.StopMusic(Music.Home, 0.5f);
        if (Sounds.Instance != null) Sounds.Instance.PlayMusic(Music.InGame, 0.0f, 0);

        base.GoInGame();

        normalUI.SetActive(isDaily ? false : true);
        dailyUI.SetActive(isDaily ? true : false);
        home.dailyChallenge.SetActive(false);
        goodJob.SetActive(false);
        gameOver.SetActive(false);

        if (isDaily) check_sliderDaily.Reset();
        else check_sliderClassic.Reset();
    }

    /// <summary>
    /// clickLocked stops Next while a win or tutorial animation runs. Calls made from the button
    /// are then accepted only once until delayShowGoodJob clears the flag. After the base advance,
    /// the level label, the pause labels and the daily date label are refreshed.
    /// </summary>
    public override void BtnNext(bool fromBtn = false)
    {
        if(clickLocked) return;

        if (fromBtn && btnNextAlreadyClicked) return;
        else btnNextAlreadyClicked = true;

        base.BtnNext(fromBtn);
        txt_levelIG.text = TextManager.translate["res_level"].Replace("%1s", currentLevel.ToString());
        // The level string with its placeholder and leading space stripped serves as the caption,
        // and the number goes in the second label, so the pause screen shows them as two pieces.
        txt_levelPause[0].text = TextManager.translate["res_level"].Replace(" %1s", string.Empty);
        txt_levelPause[1].text = currentLevel.ToString();
        string dateText = Calendar.GetStringDate(curDayLaunched, DayFormat.YearMonthDay).ToUpper();
        txt_levelPause[2].text = dateText;
        txt_levelDaily.text = dateText;

        // Daily mode shows only the date label in the pause panel, and classic mode shows only
        // caption and number.
        if (isDaily)
        {
            txt_levelPause[0].gameObject.SetActive(false);
            txt_levelPause[1].gameObject.SetActive(false);
            txt_levelPause[2].gameObject.SetActive(true);
        }
        else
        {
            txt_levelPause[0].gameObject.SetActive(true);
            txt_levelPause[1].gameObject.SetActive(true);
            txt_levelPause[2].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Clears per-level state before a new grid is built. It recomputes tutorial flags, stops the
    /// water loop, and detaches the tutorial hand. It rewires and zeroes the sliders, restores the
    /// camera rig, and returns every tile to slotsStock for reuse.
    /// </summary>
    public override void Reset()
    {
        if (ingame.activeSelf)
        {
            {
                // Both tutorial flags are cleared first. They are only set again below when a
                // classic level matches a tutorial level whose pref_tutoDone entry is still 0.
                Game.Instance.firstStepTuto = (Game.Instance.onTuto = false);
            }

            if (!isDaily)
            {
                for (int i = 0; i < maxNbTuto; i++)
                {
                    if (Game.Instance.currentLevel == levelsTuto[i] && Prefs.Instance.pref_tutoDone[i] == 0)
                    {
                        Game.Instance.firstStepTuto = (Game.Instance.onTuto = true);
                        break;
                    }
                }
            }
        }
        
        if (Sounds.Instance != null) Sounds.Instance.StopSoundLoop(SFX.Water, 0f);

        //If Tuto canceled
        tutoHand.SetParent(handBaseParent);
        tutoHand.gameObject.SetActive(false);
        buissons.Clear();

        clickLocked = false;
        sliderClassic.interactable = sliderDaily.interactable = !clickLocked;

        // The video icon stays hidden if this level's hint is already unlocked, since no video is
        // needed then; otherwise it follows ad availability.
        if (check_HintAlreadyAsked()) icn_videoHint.SetActive(false);
        else icn_videoHint.SetActive(VideoReward.Instance.IsReady());
        // Listeners are removed before the values are set to 0, so zeroing the sliders does not
        // call RotateGame, and the right slider is re-bound only after the rig is restored.
        sliderClassic.onValueChanged.RemoveAllListeners();
        sliderDaily.onValueChanged.RemoveAllListeners();
        sliderDaily.value = sliderClassic.value = 0;
        if (isDaily) check_sliderDaily.Reset();
        else check_sliderClassic.Reset();

        rotateParent.localEulerAngles = baseRotate;
        grid.SetParent(baseGridParent);
        grid.localPosition = basePoseGrid;
        grid.localEulerAngles = baseRotateGrid;

        if (isDaily)
        {
            sliderDaily.onValueChanged.AddListener(RotateGame);
            // The earliest playable day is the later of install date and release date, truncated
            // to midnight, so it can be compared with curDayLaunched by date alone.
            DateTime curDateRelease = Prefs.Instance.pref_installDate.val < Calendar.releaseDate ? Calendar.releaseDate : Prefs.Instance.pref_installDate.val;
            curDateRelease = new DateTime(curDateRelease.Year, curDateRelease.Month, curDateRelease.Day);
            // Arrow states follow from where curDayLaunched sits between the earliest day and
            // today. If it is both, neither arrow works. At the earliest day, only right works. At
            // today, only left works. In between, both work.
            if (curDayLaunched == curDateRelease && curDayLaunched == Calendar.today) btnRight.interactable = btnLeft.interactable = false;
            else if (curDayLaunched <= curDateRelease && curDayLaunched != Calendar.today)
            {
                btnLeft.interactable = false;
                btnRight.interactable = true;
            }
            else if (curDayLaunched >= Calendar.today && curDayLaunched != curDateRelease)
            {
                btnLeft.interactable = true;
                btnRight.interactable = false;
            }
            else btnRight.interactable = btnLeft.interactable = true;
        }
        else sliderClassic.onValueChanged.AddListener(RotateGame);

        // Tiles are parked under stock, and their type and link state are cleared before they go
        // into slotsStock, which CreateGrid takes from first.
        for (int i = 0; i < btns.Count; i++)
        {
            btns[i].transform.SetParent(stock);
            btns[i].type = SlotType.Empty;
            btns[i].SpType = SlotSpType.Empty;
            btns[i].linkedToStart = false;
            slotsStock.Add(btns[i].gameObject);
        }
        btnStart = null;

        // Target counts are zeroed because the level loaders increment NbTargets once per End
        // tile.
        NbTargets = minTargets = maxTargets = 0;

        alreadyUsedExtraTime = false;
        alreadyGJ = alreadyGO = false;
        if (goodJobFX.isPlaying) goodJobFX.Stop();

        btns.Clear();
        alreadyCheckAskFor = false;
    }

    /// <summary>
    /// Fills the grid row by row, taking pooled tiles before instantiating new ones. Each tile gets
    /// its position, scale, slotID and cleared source list. Pooled tiles left over are destroyed,
    /// and the camera is placed for the grid size.
    /// </summary>
    public override void CreateGrid()
    {
        for (int i = 0; i < gameSize.y; i++)
        {
            for (int j = 0; j < gameSize.x; j++)
            {
                GameObject slotToUse = null;

                if (slotsStock.Count > 0)
                {
                    slotToUse = slotsStock[0];
                    slotsStock.RemoveAt(0);
                }
                else slotToUse = Instantiate(prefab_slot, Vector3.zero, Quaternion.identity) as GameObject;

                slotToUse.transform.SetParent(grid);
                // Columns run along +x and rows along -z, so for a width of 5, row 2 column 3 sits
                // at (3, 0, -2) with slotID 2 * 5 + 3 = 13.
                slotToUse.transform.localPosition = new Vector3(j, 0f, -i);
                slotToUse.transform.localScale = Vector3.one;
                BtnSlot3D slot = slotToUse.GetComponent<BtnSlot3D>();
                slot.slotID = i * (int)gameSize.x + j;
                // CheckNeighbours runs as each tile is placed, so only tiles already added to the
                // grid come before it.
                slot.CheckNeighbours();
                slot.sourcesLinked.Clear();
                btns.Add(slot);
            }
        }

        if (slotsStock.Count > 0)
        {
            foreach (GameObject s in slotsStock) Destroy(s);
            slotsStock.Clear();
        }

        SetCamera();
    }

    /// <summary>
    /// Places the camera pivot above and in front of the grid, with a height and distance factor
    /// chosen per grid size; sizes without a case leave the factor at 0.
    /// </summary>
    public void SetCamera()
    {
        float camMult = 0f;
        switch (size)
        {
            case GameSize.Size03x03: camMult = 2.5f; break;
            case GameSize.Size04x04: camMult = 3f; break;
            case GameSize.Size05x05: camMult = 4.5f; break;
            case GameSize.Size06x06: camMult = 5f; break;
            case GameSize.Size07x07: camMult = 6.5f; break;
            case GameSize.Size08x08: camMult = 7f; break;
            case GameSize.Size09x09: camMult = 8.5f; break;
            case GameSize.Size10x10: camMult = 9f; break;
        }

        // Worked case for Size05x05 with a 5 by 5 gameSize and factor 4.5: x = 2.5 - 0.5 = 2, y =
        // 4.5 + 2.5 + 1 = 8, and z = -4.5 - 2.5 + 4.5 / 2.5 = -5.2, because odd heights divide by
        // 2.5 and even heights by 3.
        camPivot.localPosition = new Vector3(gameSize.x / 2 - 0.5f, camMult + gameSize.y / 2 + 1, -camMult - gameSize.y / 2 + camMult / (gameSize.y % 2 == 0 ? 3f : 2.5f));
    }

    /// <summary>
    /// Builds the current level. It sets tutorial locks and hint UI, and loads the level from
    /// levelsList if one is assigned. Otherwise it reads a text file under the project's Editor
    /// folder or asks LevelsGenerator for a random grid. Finally it registers the scene's bushes
    /// and hides the squirrel in one of them.
    /// </summary>
    public override void GenerateGame()
    {
        if (onTuto)
        {
            // During the tutorial, taps, rotation sliders and the hint are disabled until
            // StartTuto unlocks them.
            clickLocked = true;
            sliderClassic.interactable = sliderDaily.interactable = !clickLocked;
            btn_hint.interactable = false;
            ui_hint.alpha = 0f;
        }
        else
        {
            btn_hint.interactable = true;
            ui_hint.alpha = 1f;
        }

        if (levelsList != null) // Use a level from the list
        {
            // LoadLevelDatas fills levelContent and the size for currentLevel, so GetSize and
            // CreateGrid run after it and before the mode loader parses the tiles.
            LoadLevelDatas(currentLevel);
            gameSize = GetSize();
            CreateGrid();
            SetTimer(true);

            targetColorsReady = true;
            switch (gameMode)
            {
                case GameMode.Classic:
                    btnStart = null; // Pour être sur que c'est le bon btnStart
                    LoadClassicGame(levelContent);
                    break;
                case GameMode.Colors:
                    btnSources.Clear();
                    LoadColorGame(levelContent);
                    break;
            }
        }
        else // Generate a level by your own
        {
            CreateGrid();
            switch (gameMode)
            {
                case GameMode.Classic:
                    targetColorsReady = true;
                    btnStart = null; // Pour être sur que c'est le bon btnStart
                    if (!generateRandom)
                    {
                        // Path is built from folder, size, lower-case mode and suffixes. For
                        // example, a non-solution classic 5x5 level with loops reads
                        // /Editor/LevelsData/Levels/Size05x05/classicLoop.txt, and solution or
                        // tutorial runs read the Soluces folder instead.
                        string path = "/Editor/LevelsData/" + ((solution || onTuto) ? "Soluces" : "Levels") + "/" + size.ToString() + "/" + gameMode.ToString().ToLower() + (useLoop ? "Loop" : string.Empty) + (useMixColors ? "Mix" : string.Empty);
                        string data = System.IO.File.ReadAllText(Application.dataPath + path + ".txt");
                        if (!string.IsNullOrEmpty(data))
                        {
                            sizeData = data.Split("\n".ToCharArray());
                        }
                        if (data == null || (data != null && Game.Instance.currentLevel > sizeData.Length))
                        {
                            Debug.LogError("Level " + Game.Instance.currentLevel + " doesn't exist");
                        }
                        else
                        {
                            // Level numbers are 1-based lines of the file, so level 1 is
                            // sizeData[0].
                            Game.levelContent = sizeData[currentLevel - 1];
                            LoadClassicGame(levelContent);
                        }
                    }

                    if (generateRandom)
                    {
                        LevelsGenerator.Instance.GenerateClassicGame();
                    }
                    break;
                case GameMode.Colors:
                    btnSources.Clear();
                    // Colors difficulty
                    switch (size)
                    {
                        case GameSize.Size03x03:
                            minColors = 1;
                            maxColors = 2;
                            break;
                        case GameSize.Size04x04:
                            minColors = 1;
                            maxColors = 3;
                            break;
                        case GameSize.Size05x05:
                        case GameSize.Size06x06:
                        case GameSize.Size07x07:
                            minColors = 2;
                            maxColors = 3;
                            break;
                        case GameSize.Size08x08:
                            minColors = 2;
                            maxColors = 4;
                            break;
                        case GameSize.Size09x09:
                            minColors = 3;
                            maxColors = 4;
                            break;
                    }

                    if (!generateRandom)
                    {
                        string path = "/Editor/LevelsData/" + ((solution || onTuto) ? "Soluces" : "Levels") + "/" + size.ToString() + "/" + gameMode.ToString().ToLower() + (useLoop ? "Loop" : string.Empty) + (useMixColors ? "Mix" : string.Empty);
                        string data = System.IO.File.ReadAllText(Application.dataPath + path + ".txt");
                        if (!string.IsNullOrEmpty(data))
                        {
                            sizeData = data.Split("\n".ToCharArray());
                        }
                        if (data == null || (data != null && currentLevel > sizeData.Length))
                        {
                            Debug.LogError("Level " + currentLevel + " doesn't exist");
                        }
                        else
                        {
                            targetColorsReady = true;
                            levelContent = sizeData[currentLevel - 1];
                            LoadColorGame(levelContent);
                        }
                    }
                    if (generateRandom)
                    {
                        // Random colour grids start with targetColorsReady false, and loaded ones
                        // set it true before loading.
                        targetColorsReady = false;
                        LevelsGenerator.Instance.GenerateColorGame();
                    }
                    break;
            }
        }

        // One bush index is drawn at random. If squirrels are on, that bush holds a hidden
        // squirrel set half a unit below it. Every bush is added to buissons in the order
        // FindObjectsOfType returns them.
        BuissonCollider[] bSt = FindObjectsOfType<BuissonCollider>();
        int ran = UnityEngine.Random.Range(0, bSt.Length);
        for (int i = 0; i < bSt.Length; i++)
        {
            if (i == ran && useSquirrel)
            {
                bSt[i].containSquirrel = true;
                squirrel.transform.SetParent(bSt[i].transform);
                squirrel.transform.localPosition = Vector3.zero + new Vector3(0f, -0.5f, 0f);
                squirrel.transform.localScale = Vector3.one;
                squirrel.SetActive(false);
            }
            else bSt[i].containSquirrel = false;

            buissons.Add(bSt[i]);
        }
    }

    /// <summary>
    /// Shows the squirrel and sends it from bush from to another bush. It picks a random count
    /// below three times the grid width and walks the bushes, skipping those with the same pos as
    /// the start, until that count is reached.
    /// </summary>
    public void ClickSquirrel(int from)
    {
        squirrel.SetActive(true);
        int _ranDist = UnityEngine.Random.Range(0, ((int)gameSize.x * 3));
        Dir squirrelPosInit = buissons[from].pos;
        BuissonCollider target = null;
        int nb = 0;
        for (int i = 0; i < buissons.Count; i++)
        {
            if ((buissons[i].pos) != squirrelPosInit)
            {
                if (nb == _ranDist)
                {
                    target = buissons[i];
                    break;
                }
                else nb++;
            }
        }
        StartCoroutine(SquirrelMove(target));
    }
    /// <summary>
    /// Moves the squirrel a little each frame toward the target bush, flipped on x to face its
    /// horizontal direction, then hides it inside the target and marks that bush as holding it.
    /// </summary>
    private IEnumerator SquirrelMove(BuissonCollider target)
    {
        Vector3 targetPos = target.transform.position + new Vector3(0f, -0.5f, 0f);
        Vector3 _direction = (targetPos - squirrel.transform.position);
        squirrel.transform.LookAt(targetPos);
        squirrel.transform.localScale = new Vector3(((_direction.x < 0) ? -1 : 1), 1, 1);

        // baseDist is the width of the first row, from a wall of the first tile to a wall of the
        // last tile in that row. nbSlotsToCross is the trip length in those units.
        float baseDist = Vector3.Distance(btns[0].g_walls[1].transform.position, btns[((int)gameSize.x - 1)].g_walls[3].transform.position);
        float nbSlotsToCross = Vector3.Distance(squirrel.transform.position, (target.transform.position + new Vector3(0f, target.transform.GetChild(0).localPosition.y, 0f))) / baseDist;
        while (squirrel.transform.position != targetPos) 
        {
            // Speed is nbSlotsToCross / 0.5 per second, so it grows with the trip length, and long
            // and short hops take similar time.
            squirrel.transform.position = Vector3.MoveTowards(squirrel.transform.position, targetPos, ((nbSlotsToCross / 0.5f) * Time.deltaTime));
            yield return 0;
        }

        squirrel.transform.SetParent(target.transform);
        target.containSquirrel = true;
        squirrel.SetActive(false);
    }

    /// <summary>
    /// Parses a classic level. The string holds one underscore-separated token per tile in btns
    /// order. Character 0 is the type, 1 the special kind, and 2 the rotation. With loops,
    /// characters 4 to 14 hold four comma-separated next-slot IDs for top, left, bottom and right.
    /// </summary>
    public override void LoadClassicGame(string sLevel)
    {
        string[] datasLevel = sLevel.Split("_"[0]);
        for (int i = 0; i < datasLevel.Length; i++)
        {
            int _type = int.Parse(datasLevel[i].Substring(0, 1));
            int _special = int.Parse(datasLevel[i].Substring(1, 1));
            int _rotate = int.Parse(datasLevel[i].Substring(2, 1));

            if (useLoop)
            {
                string[] pathesID = datasLevel[i].Substring(4, 11).Split(","[0]);
                // A "-1" ID means no linked slot on that side; any other value is parsed as a slot
                // index.
                btns[i].pathesParams.top.nextSlotID = (pathesID[0] == "-1") ? -1 : int.Parse(pathesID[0]);
                btns[i].pathesParams.left.nextSlotID = (pathesID[1] == "-1") ? -1 : int.Parse(pathesID[1]);
                btns[i].pathesParams.bottom.nextSlotID = (pathesID[2] == "-1") ? -1 : int.Parse(pathesID[2]);
                btns[i].pathesParams.right.nextSlotID = (pathesID[3] == "-1") ? -1 : int.Parse(pathesID[3]);

                btns[i].SetBordures();
            }

            // The Start tile becomes btnStart, which CheckAllLinks needs as the root of the link
            // search; each End tile adds one target.
            if (_special == (int)SlotSpType.Start) btnStart = btns[i];
            else if (_special == (int)SlotSpType.End) NbTargets++;

            btns[i].type = (SlotType)_type;
            btns[i].SpType = (SlotSpType)_special;
            btns[i].Init(true, _rotate);
        }

        if (Game.Instance.useTimer)
        {
            // Timer budget is secondsPerTarget for each target plus one second per other tile, for
            // example 25 tiles with 3 targets and 5 seconds per target give 15 + 22 = 37.
            maxTimer = (secondsPerTarget * NbTargets) + (btns.Count - NbTargets);
            curTimer = 0;
        }

        CheckAllLinks();
    }

    /// <summary>
    /// Parses a colour level, with the same token layout as classic plus a colour digit at
    /// character 3, which moves the loop IDs to characters 5 to 15. Start tiles become sources with
    /// their colour converted for display.
    /// </summary>
    public override void LoadColorGame(string sLevel)
    {
        string[] datasLevel = sLevel.Split("_"[0]);
        for (int i = 0; i < datasLevel.Length; i++)
        {
            int _type = int.Parse(datasLevel[i].Substring(0, 1));
            int _special = int.Parse(datasLevel[i].Substring(1, 1));
            int _rotate = int.Parse(datasLevel[i].Substring(2, 1));
            int _color = int.Parse(datasLevel[i].Substring(3, 1));
            btns[i].mainColor = (SlotTargetColor)_color;
            if (_special == (int)SlotSpType.Start)
            {
                btns[i].sourceColor = btns[i].ConvertEnumToColor(btns[i].mainColor);
                btnSources.Add(btns[i]);
            }
            else if (_special == (int)SlotSpType.End) NbTargets++; // Numbers of targets

            if (useLoop)
            {
                string[] pathesID = datasLevel[i].Substring(5, 11).Split(","[0]);
                btns[i].pathesParams.top.nextSlotID = (pathesID[0] == "-1") ? -1 : int.Parse(pathesID[0]);
                btns[i].pathesParams.left.nextSlotID = (pathesID[1] == "-1") ? -1 : int.Parse(pathesID[1]);
                btns[i].pathesParams.bottom.nextSlotID = (pathesID[2] == "-1") ? -1 : int.Parse(pathesID[2]);
                btns[i].pathesParams.right.nextSlotID = (pathesID[3] == "-1") ? -1 : int.Parse(pathesID[3]);

                btns[i].SetBordures();
            }

            btns[i].type = (SlotType)_type;
            btns[i].SpType = (SlotSpType)_special;
            btns[i].Init(true, _rotate);
        }

        // Time
        if (Game.Instance.useTimer)
        {
            maxTimer = (secondsPerTarget * NbTargets) + (btns.Count - NbTargets);
            curTimer = 0;
        }

        // Colour targets are marked not ready before the first link check.
        targetColorsReady = false;
        CheckAllLinks();
    }

    /// <summary>
    /// Recomputes the whole board state. It clears link flags on every tile, and in colour mode
    /// also per-side colours and source lists. It propagates links from the start tile or from
    /// every source, and recolours unlinked tiles. It plays water for the river animation time,
    /// checks each End tile, and updates the target counter.
    /// </summary>
    public override void CheckAllLinks()
    {
        NbConnected = 0;
        // timeAnimRivers is zeroed here and only read after the propagation below, so any positive
        // value is set during those calls.
        timeAnimRivers = 0f;
        for (int i = 0; i < btns.Count; i++)
        {
            // Checked
            btns[i].alreadyChecked = false;
            btns[i].linkedToStart = false;
            btns[i].delayAnimRiver = 0f;
            if (gameMode == GameMode.Colors)
            {
                btns[i].nbColorChecked = 0;
                btns[i].colorChecked = false;

                btns[i].pathesParams.top.sourcesLinked.Clear();
                btns[i].pathesParams.top.pathColor = SlotTargetColor.None;
                btns[i].pathesParams.left.sourcesLinked.Clear();
                btns[i].pathesParams.left.pathColor = SlotTargetColor.None;
                btns[i].pathesParams.bottom.sourcesLinked.Clear();
                btns[i].pathesParams.bottom.pathColor = SlotTargetColor.None;
                btns[i].pathesParams.right.sourcesLinked.Clear();
                btns[i].pathesParams.right.pathColor = SlotTargetColor.None;
                btns[i].sourcesLinked.Clear();

                btns[i].sourcesChecked.Clear();
                // One flag per source, in btnSources order, so a tile can record which sources
                // have reached it.
                for (int j = 0; j < btnSources.Count; j++)
                {
                    btns[i].sourcesChecked.Add(false);
                }
            }
        }

        // Sets
        switch (gameMode)
        {
            case GameMode.Classic:
                // Classic mode follows links from the single start tile, so btnStart must have
                // been set by LoadClassicGame.
                btnStart.CheckLinked();
                btnStart.SetColor();
                break;
            case GameMode.Colors:
                for (int i = 0; i < btnSources.Count; i++)
                {
                    btnSources[i].SetStartColor();
                    // Each source counts itself as linked before its search starts.
                    btnSources[i].sourcesLinked.Add(btnSources[i]);
                    btnSources[i].CheckLinked();
                    btnSources[i].SetColor();
                }
                break;
        }
        for (int i = 0; i < btns.Count; i++)
        {
            if (!btns[i].linkedToStart)
            {
                btns[i].SetColor();
            }
        }

        // Sounds
        if (timeAnimRivers > 0f && ingame.activeSelf)
        {
            if (Sounds.Instance != null)
                Sounds.Instance.PlaySoundLoopFor(SFX.Water, 0f, 0f, timeAnimRivers, 0f);
        }

        // Targets check
        for (int i = 0; i < btns.Count; i++)
        {
            // NbConnected is reset to 0 above and shown after this loop, so any increase comes
            // from these target checks.
            if (btns[i].SpType == SlotSpType.End)
                btns[i].CheckTargetReady();
        }

        // Target remain text
        txt_targets.text = NbConnected + "/" + NbTargets;
        // Reaching every target starts the win flow, which CheckGoodJob ignores during the
        // tutorial's first step or after a win has started.
        if (NbConnected == NbTargets)
            CheckGoodJob();
        txt_targetDaily.text = txt_targets.text;

        // The tutorial starts from the first link check of a tutorial level; StartTuto clears
        // firstStepTuto before calling back here, so it runs once.
        if (firstStepTuto)
        {
            StartCoroutine(StartTuto());
        }
    }

    /// <summary>
    /// Builds the tutorial moves by comparing the rotation digit of each tile in the level line and
    /// in the solution line. Both lines are field 3 of the colon-separated line for currentLevel.
    /// It adjusts the tiles, queues the taps, puts the hand on the first tile to tap, and unlocks
    /// input.
    /// </summary>
    private IEnumerator StartTuto()
    {
        yield return new WaitForSeconds(1f);
        string[] allLevels = levelsList.text.Split("\n"[0]);
        string curLevelDatas = allLevels[currentLevel - 1];
        string[] _lDatas = curLevelDatas.Split(":"[0]);
        string lData = _lDatas[3];
        string[] curLevelDoneData = lData.Split("_"[0]);
        List<int> nbRotatesDone = new List<int>();
        for (int i = 0; i < curLevelDoneData.Length; i++)
        {
            nbRotatesDone.Add(int.Parse(curLevelDoneData[i].Substring(2, 1)));
        }

        string[] allSoluces = solucesList.text.Split("\n"[0]);
        string curSoluceDatas = allSoluces[currentLevel - 1];
        string[] _sDatas = curSoluceDatas.Split(":"[0]);
        string sData = _sDatas[3];
        string[] curSoluceDoneData = sData.Split("_"[0]);
        List<int> nbRotates = new List<int>();
        listTutoMoves.Clear();
        for (int i = 0; i < curSoluceDoneData.Length; i++)
        {
            int initRotate = int.Parse(curSoluceDoneData[i].Substring(2, 1));
            // The difference is brought to a non-negative count, for example level rotation 0 and
            // solution rotation 1 give -1, then -1 / 4 is 0 in integer division, so 4 is added and
            // the result is 3.
            int nbTotal = nbRotatesDone[i] - initRotate; // the last rotations
            if (nbTotal < 0) // We were on the end
            {
                nbTotal += (4 * (Mathf.Abs(Mathf.CeilToInt(nbTotal / 4)) + 1)); // Make it from top to positive
            }
            nbRotates.Add(nbTotal); // store it in a list
        }

        for (int i = 0; i < nbRotates.Count; i++)
        {
            // The count is passed to TurnReverse. For straight tiles it is then reduced mod 2,
            // because a straight piece repeats after two turns, so a count of 2 on a straight tile
            // queues no taps.
            int nbReverses = (4 - nbRotates[i]) % 4;
            btns[i].TurnReverse(nbReverses);
            if (btns[i].type == SlotType.Straight) nbReverses %= 2;
            if (nbReverses > 0) for (int j = 0; j < nbReverses; j++) listTutoMoves.Add(i);
        }

        yield return new WaitForSeconds(2f);

        if(listTutoMoves.Count > 0)
        {
            tutoHand.SetParent(btns[listTutoMoves[0]].transform);
            tutoHand.localPosition = Vector3.zero;
            tutoHand.localScale = Vector3.one;
            tutoHand.gameObject.SetActive(true);
        }

        // The flag is cleared before CheckAllLinks so the check does not start the tutorial again.
        firstStepTuto = false;
        clickLocked = false;
        sliderClassic.interactable = sliderDaily.interactable = !clickLocked;
        Game.game3D.CheckAllLinks();
    }

    /// <summary>
    /// In daily mode the hint state is stored per daily level ID. In classic mode only the last
    /// level that used a hint is stored, so an earlier level's hint is not remembered once another
    /// level uses one.
    /// </summary>
    public bool check_HintAlreadyAsked()
    {
        if (isDaily)
        {
            if (Prefs.Instance.pref_dailyHintAlreadyAsked[dailyLvlID()] == true)
                return true;
            else return false;
        }
        else
        {
            if (Prefs.Instance.pref_lastLevelWithHint.val == currentLevel)
                return true;
            else return false;
        }
    }
    /// <summary>
    /// Hint button. An already unlocked hint is shown at once, an available video is played and
    /// shows the solution when finished, and otherwise the puzzle panel replaces the game screen
    /// with the timer sound stopped.
    /// </summary>
    public void BtnSolution()
    {
        if(clickLocked) return;

        bool alreadyAsked = check_HintAlreadyAsked();

        if (alreadyAsked)
        {
            if (isDaily) CommonAnalytics.HintAlready(levelDailyInfo);
            else CommonAnalytics.HintAlready(levelInfo);
            SetSolution(true);
            return;
        }

        if (VideoReward.Instance.IsReady())
        {
            if (isDaily) CommonAnalytics.HintPlayVideo(levelDailyInfo);
            else CommonAnalytics.HintPlayVideo(levelInfo);
            isWatchingVideo = true;
            VideoReward.Instance.Show(VideoSolutionCallBack);
        }
        else
        {
            if (useTimer && Sounds.Instance != null) Sounds.Instance.StopSoundLoop(SFX.Timer);
            if (isDaily) PluginScript.Instance.track("HintPlayPuzzle/DailyChallenge/" + dailyLvlID().ToString("D4"));
            else PluginScript.Instance.track("HintPlayPuzzle/" + currentLevel.ToString("D4"));
            puzzle.SetActive(true);
            ingame.SetActive(false);
        }

        // The icon is refreshed after the choice to follow the current ad state.
        icn_videoHint.SetActive(VideoReward.Instance.IsReady());
    }

    /// <summary>
    /// Returns from the puzzle panel to the game and restarts the timer loop that BtnSolution
    /// stopped.
    /// </summary>
    public void Puzzle_ClickBack()
    {
        puzzle.SetActive(false);
        ingame.SetActive(true);
        if (useTimer && Sounds.Instance != null) Sounds.Instance.PlaySoundLoop(SFX.Timer);
    }

    /// <summary>
    /// Only a finished video shows the solution; failed and skipped results are just tracked. In
    /// all three cases isWatchingVideo is cleared afterwards.
    /// </summary>
    private void VideoSolutionCallBack(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Failed:
                if (isDaily) CommonAnalytics.TrackUnityAdsFailed("Hint/DailyChallenge/" + dailyLvlID().ToString("D4"));
                else CommonAnalytics.TrackUnityAdsFailed("Hint/" + currentLevel.ToString("D4"));
                break;
            case ShowResult.Skipped:
                if (isDaily) CommonAnalytics.TrackUnityAdsSkipped("Hint/DailyChallenge/" + dailyLvlID().ToString("D4"));
                else CommonAnalytics.TrackUnityAdsSkipped("Hint/" + currentLevel.ToString("D4"));
                break;
            case ShowResult.Finished:
                if (isDaily) CommonAnalytics.TrackUnityAdsReward("Hint/DailyChallenge/" + dailyLvlID().ToString("D4"));
                else CommonAnalytics.TrackUnityAdsReward("Hint/" + currentLevel.ToString("D4"));
                SetSolution(true);
                break;
        }
        isWatchingVideo = false;
    }

    public void CheckGoodJob()
    {
        if(firstStepTuto) return;
        if (alreadyGJ) return;
        if (useTimer && Sounds.Instance != null) Sounds.Instance.StopSoundLoop(SFX.Timer);

        alreadyGJ = true;
        StartCoroutine(delayShowGoodJob());
    }
    /// <summary>
    /// Locks input, then polls each frame until every End tile's river material reports
    /// _DissolveAmount of at least 1, so the win screen waits for the water to reach all targets.
    /// It waits 2 seconds when showing a solution or 0.5 otherwise before opening the win screen.
    /// </summary>
    private IEnumerator delayShowGoodJob()
    {
        clickLocked = true;
        sliderClassic.interactable = sliderDaily.interactable = !clickLocked;

        bool allFilled = false;
        while (!allFilled)
        {
            bool allOk = true;
            foreach (BtnSlot3D slot in btns)
            {
                if (slot.SpType == SlotSpType.End && slot.river.material.GetFloat("_DissolveAmount") < 1f)
                {
                    allOk = false;
                    break;
                }
            }

            allFilled = allOk;
            yield return 0;
        }

        if (solution) yield return new WaitForSeconds(2f);
        else yield return new WaitForSeconds(0.5f); // wait anim of content pop

        clickLocked = false;
        // Clearing the flag here lets the Next button on the coming win screen work once.
        btnNextAlreadyClicked = false;
        ingame.SetActive(false);
        GoodJob();
    }

    /// <summary>
    /// Records a win. It may first show an AskFor prompt, then stores progress, size, timer, loop
    /// and streak statistics, and shows the win panel, or the end screen after the last classic
    /// level.
    /// </summary>
    public override void GoodJob()
    {
        if (!alreadyCheckAskFor && currentLevel < nbMaxLevels)
        {
            alreadyCheckAskFor = true;
            // GoodJob passes itself as the callback and sets alreadyCheckAskFor first, so when the
            // prompt calls back the check is skipped and the rest runs once.
            if (AskFor.Instance.CheckNeedToShow(null, GoodJob)) return;
        }

        if (Sounds.Instance != null) Sounds.Instance.StopSoundLoop(SFX.Water);

        if (isDaily) Prefs.Instance.markDone(Game.Instance.dailyLvlID(), true);
        else
        {
            for (int i = 0; i < maxNbTuto; i++)
            {
                if (Game.Instance.currentLevel == levelsTuto[i] && Prefs.Instance.pref_tutoDone[i] == 0)
                {
                    Prefs.Instance.pref_tutoDone[i]++;
                    break;
                }
            }
            // Progress and the completed-level count only grow when the level is beyond the best
            // one reached, so replays do not count.
            if (currentLevel > Prefs.Instance.pref_levelsProgress.val)
            {
                Prefs.Instance.pref_levelsProgress.val = currentLevel;
                Prefs.Instance.pref_nbLvlsDone.val++;
            }
            for (int i = 0; i < maxNbTuto; i++)
            {
                if (Game.Instance.currentLevel == levelsTuto[i] && Prefs.Instance.pref_tutoDone[i] == 0)
                {
                    Prefs.Instance.pref_tutoDone[i]++;
                    break;
                }
            }
        }

        if (size == GameSize.Size07x07) Prefs.Instance.pref_nb7x7Done.val++;
        else if (size == GameSize.Size08x08) Prefs.Instance.pref_nb8x8Done.val++;
        else if (size == GameSize.Size09x09) Prefs.Instance.pref_nb9x9Done.val++;

        if (useTimer && !alreadyUsedExtraTime) Prefs.Instance.pref_nbFirstTimer.val++;

        if (useLoop)
        {
            int nbLoop = 0;
            for (int i = 0; i < btns.Count; i++)
            {
                // A tile counts as a loop tile if either of its two hole objects is active; one or
                // more such tiles add to the 1-loop count and two or more also to the 2-loop
                // count.
                if (btns[i].g_holes[0].activeSelf || btns[i].g_holes[1].activeSelf) nbLoop++;
            }

            if (nbLoop >= 1) Prefs.Instance.pref_nbLvlDoneWith1Loop.val++;
            if (nbLoop >= 2) Prefs.Instance.pref_nbLvlDoneWith2Loops.val++;
        }

        Prefs.Instance.pref_nbVictoriesInARow.val++;
        if (Prefs.Instance.pref_nbVictoriesInARow.val > Prefs.Instance.pref_maxNbVictoriesInARow.val) Prefs.Instance.pref_maxNbVictoriesInARow.val = Prefs.Instance.pref_nbVictoriesInARow.val;

        if (!isDaily)
        {
            if (currentLevel >= nbMaxLevels)
            {
                CommonAnalytics.TrackEndScreen();
                Prefs.Instance.pref_allLvlsDone.val++;
                endGame.SetActive(true);
                txt_endGame.text = TextManager.translate["res_endgames"].Replace("%1s", TextManager.translate["app_name"]);
            }
            else goodJob.SetActive(true);
            CommonAnalytics.TrackGoodJob(levelInfo);
        }
        else
        {
            goodJob.SetActive(true);
            CommonAnalytics.TrackGoodJob(levelDailyInfo);
        }

        if (Sounds.Instance != null) Sounds.Instance.PlaySound(SFX.GoodJob, 0.5f);
        goodJobFX.Play();
    }

    /// <summary>
    /// Handles running out of time once per level, guarded by alreadyGO. It stops the water and
    /// runs the base game over. It enables the extra-time button only if extra time was not used
    /// and a video is ready, plays the game-over sound otherwise, and resets the win streak.
    /// </summary>
    public override void GameOver()
    {
        if (alreadyGO) return;
        if (Sounds.Instance != null) Sounds.Instance.StopSoundLoop(SFX.Water);

        base.GameOver();

        if (alreadyUsedExtraTime)
        {
            if (Sounds.Instance != null) Sounds.Instance.PlaySound(SFX.GameOver);
            btn_UA.interactable = false;
        }
        else
        {
            if(VideoReward.Instance.IsReady())
            {
                btn_UA.interactable = true;
            }
            else
            {
                if (Sounds.Instance != null) Sounds.Instance.PlaySound(SFX.GameOver);
                btn_UA.interactable = false;
            }
        }
        
        if (isDaily) CommonAnalytics.TrackGameOver(levelDailyInfo);
        else CommonAnalytics.TrackGameOver(levelInfo);

        Prefs.Instance.pref_nbVictoriesInARow.val = 0;

        alreadyGO = true;
        // Input and sliders are unlocked so the game-over panel and a possible continue can be
        // used.
        clickLocked = false;
        sliderClassic.interactable = sliderDaily.interactable = !clickLocked;
    }

    public void Click_EndGame_Rate()
    {
        CommonAnalytics.TrackEndScreenRate();
        PluginScript.Instance.rate();
    }

    /// <summary>
    /// After the base timer update, an untimed game shows an infinity sign in both labels, in bold
    /// at up to size 55, with the timer groups hidden. Timed games use normal text at up to size 40
    /// with the groups visible.
    /// </summary>
    public override void SetTimer(bool init = false)
    {
        base.SetTimer(init);

        if (!useTimer)
        {
            txt_timerDaily.text = txt_timer.text = "∞";
            for (int i = 0; i < ui_timer.Length; i++) ui_timer[i].alpha = 0f;
        }
        else for (int i = 0; i < ui_timer.Length; i++) ui_timer[i].alpha = 1f;

        txt_timerDaily.fontStyle = txt_timer.fontStyle = useTimer ? FontStyle.Normal : FontStyle.Bold;
        txt_timerDaily.resizeTextMaxSize = txt_timer.resizeTextMaxSize = useTimer ? 40 : 55;
    }

    /// <summary>
    /// Row-major lookup, the inverse of slotID in CreateGrid: with width 5, (x 3, y 2) gives
    /// btns[13].
    /// </summary>
    private BtnSlot3D GetSlot(int x, int y)
    {
        return btns[y * (int)gameSize.x + x];
    }

    /// <summary>
    /// Moves the daily challenge one day forward or back, within the earliest playable day and
    /// today. It loads that day's level after a 0.5 second fade, and ignores taps while a switch is
    /// in progress.
    /// </summary>
    public void LoadWeekly(bool right)
    {
        DateTime curDateRelease = Prefs.Instance.pref_installDate.val < Calendar.releaseDate ? Calendar.releaseDate : Prefs.Instance.pref_installDate.val;
        curDateRelease = new DateTime(curDateRelease.Year, curDateRelease.Month, curDateRelease.Day);
        if (isSwitchingWeekly) return;
        if (right && curDayLaunched >= Calendar.today) return;
        if (!right && curDayLaunched <= curDateRelease) return;

        isSwitchingWeekly = true;
        curDayLaunched = right ? curDayLaunched.AddDays(+1) : curDayLaunched.AddDays(-1);
        // Level ID is derived from the new date through Calendar, so each day maps to its own
        // level.
        currentLevel = Calendar.GetLevelIdNeedToLoad(Game.game3D.curDayLaunched);
        StartCoroutine(SwitchLevel(0.5f));

        // The fade is set to 0.5 seconds in ping-pong mode, matching the delay before SwitchLevel
        // builds the new level.
        home.levelFade.delay = 0f;
        home.levelFade.time = 0.5f;
        home.levelFade.mode = AnimMode.PingPong;
        home.levelFade.LevelDisappear();
    }
    /// <summary>
    /// Builds the new level after the first delay and tracks it, then waits the same delay again
    /// before allowing another switch, so one switch takes twice the delay.
    /// </summary>
    private IEnumerator SwitchLevel(float delay)
    {
        yield return new WaitForSeconds(delay);
        NewGame(false);
        Game.Instance.NewLevelTrack();

        yield return new WaitForSeconds(delay);
        isSwitchingWeekly = false;
    }
}
