/*
 * Runs the 2D grid form of the puzzle: slot buttons taken from a shared pool are laid out row by
 * row under the row objects, given a layout from a listed level, a text file or the random
 * generator, and then re-linked from their start or source slots. GenerateGame builds the grid
 * with CreateGrid and fills it through LoadClassicGame or LoadColorGame, and each of these ends in
 * CheckAllLinks; Reset returns every slot to the pool and zeroes the counters before the next
 * grid. A slot's index in btns, its slotID and its token position in the level string are the same
 * number, so these three must stay in step. LateUpdate runs the countdown gauge and keeps the row
 * heights equal to the button height.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine.Advertisements;

public class Game2D : Game
{
    [Header("Game2D")]
    public GameObject[] lines;

    /// <summary>
    /// One spacer per row, moved back to the end of its row each time the grid is built.
    /// </summary>
    public Transform[] endSpacings;

    /// <summary>
    /// Start slot of a Classic level, found while parsing; it is null in Colors mode, where
    /// btnSources is used instead.
    /// </summary>
    public BtnSlot2D btnStart;

    public Slider timerJauge;

    /// <summary>
    /// LayoutElements of the rows, in the same order as lines; filled lazily on the first
    /// LateUpdate that needs them.
    /// </summary>
    List<LayoutElement> linesLE = new List<LayoutElement>();

    /// <summary>
    /// Slots of the current grid in row-major order, so btns[n] holds the slot whose slotID is n.
    /// </summary>
    public List<BtnSlot2D> btns = new List<BtnSlot2D>();

    /// <summary>
    /// Source slots of a Colors level, in the order they appear in the level string; sourcesChecked
    /// on every slot keeps one entry per item here, at the same index.
    /// </summary>
    public List<BtnSlot2D> btnSources = new List<BtnSlot2D>();

    void Awake ()
	{
		is3dScene = false;
		game2D = this;
	}

	override public void Start()
	{
		base.Start();

		NewGame(false);
	}

    public override void LateUpdate()
    {
        if (Game.GamePaused()) return;

        // The timer only runs while some targets are still unconnected, time remains and a
        // solution is not being shown; the gauge shows the fraction left, e.g. 20 s used of 80 s
        // gives 0.75.
        if (useTimer)
        {
            if (NbConnected < NbTargets && Game.curTimer < Game.maxTimer && !solution)
            {
                Game.curTimer += Time.deltaTime;
            }
            if (1f - Game.curTimer / Game.maxTimer > 0f)
            {
                timerJauge.value = 1f - Game.curTimer / Game.maxTimer;
            }
            else
            {
                // GameOver has already written this text, so returning here keeps GameOver from
                // running again every frame; it also skips the row-height sync below.
                if (txt_targets.text.Contains(TextManager.translate["res_gameover"].ToUpper())) return;

                timerJauge.value = 0f;

                GameOver();
            }
        }


        // Rows take the height of the start button, e.g. a 120-unit button makes every active row
        // 120 units high; once row 0 matches, the early return also skips the source-button block
        // below.
        if (btnStart != null && btnStart.rect != null)
        {
            if (linesLE.Count == 0) foreach (GameObject line in lines) linesLE.Add(line.GetComponent<LayoutElement>());

            if (linesLE[0].preferredHeight == btnStart.rect.sizeDelta.y)
            {
                return;
            }
            else
            {
                foreach (LayoutElement line in linesLE)
                {
                    if (line.gameObject.activeSelf)
                    {
                        if (line.preferredHeight != btnStart.rect.sizeDelta.y)
                        {
                            line.preferredHeight = btnStart.rect.sizeDelta.y;
                        }
                    }
                }
            }
        }
        // Same height sync for Colors mode, where the first source button sets the row height.
        if (btnSources.Count > 0 && btnSources[0].rect != null)
        {
            if (linesLE.Count == 0) foreach (GameObject line in lines) linesLE.Add(line.GetComponent<LayoutElement>());

            if (linesLE[0].preferredHeight == btnSources[0].rect.sizeDelta.y)
            {
                return;
            }
            else
            {
                foreach (LayoutElement line in linesLE)
                {
                    if (line.gameObject.activeSelf)
                    {
                        if (line.preferredHeight != btnSources[0].rect.sizeDelta.y)
                        {
                            line.preferredHeight = btnSources[0].rect.sizeDelta.y;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns every slot of the current grid to the pool in a blank state: no borders, empty
    /// types, white path, closed paths, and zero IDs and path count, so the next CreateGrid can
    /// reuse it.
    /// </summary>
    override public void Reset()
	{
        foreach (BtnSlot2D btn in btns)
        {
            btn.transform.SetParent(stock);

            if (btn.bordures[0].gameObject.activeSelf) btn.bordures[0].gameObject.SetActive(false);
            if (btn.bordures[1].gameObject.activeSelf) btn.bordures[1].gameObject.SetActive(false);

            btn.type = SlotType.Empty;
            btn.SpType = SlotSpType.Empty;

            btn.pathElem.color = Color.white;

            btn.linkedToStart = false;

            btn.pathesParams.left.pathOpened = btn.pathesParams.right.pathOpened = btn.pathesParams.top.pathOpened = btn.pathesParams.bottom.pathOpened = false;

            btn.slotID = btn.pathesParams.top.nextSlotID = btn.pathesParams.left.nextSlotID = btn.pathesParams.bottom.nextSlotID = btn.pathesParams.right.nextSlotID = btn.nbPath = 0;
            slotsStock.Add(btn.gameObject);
        }

        btnStart = null;

		// LoadClassicGame and LoadColorGame add to NbTargets rather than set it, so it must be
		// zeroed here before another level is loaded.
		NbTargets = minTargets = maxTargets = 0;

        Game.alreadyUsedExtraTime = false;

		txt_targets.color = Color.black;

        // Emptied last, because the loop above walks this list.
        btns.Clear();
	}

    /// <summary>
    /// Takes width × height slots from the front of slotsStock, so the pool must hold at least that
    /// many; IDs are row-major, e.g. in a 5-wide grid row 2, column 3 gets 2 × 5 + 3 = 13.
    /// </summary>
    override public void CreateGrid()
    {
        for (int i = 0; i < gameSize.y; i++)
        {
            for (int j = 0; j < gameSize.x; j++)
            {
                BtnSlot2D slot = slotsStock[0].GetComponent<BtnSlot2D>();

                slotsStock.RemoveAt(0);

                slot.slotID = i * (int)gameSize.x + j;
                slot.CheckNeighbours();

                // In Colors mode each reused slot has its linked sources and per-side path colours
                // cleared.
                if (gameMode == GameMode.Colors)
                {
                    slot.sourcesLinked.Clear();
                    slot.pathesParams.top.sourcesLinked.Clear();
                    slot.pathesParams.top.pathColor = SlotTargetColor.None;
                    slot.pathesParams.left.sourcesLinked.Clear();
                    slot.pathesParams.left.pathColor = SlotTargetColor.None;
                    slot.pathesParams.bottom.sourcesLinked.Clear();
                    slot.pathesParams.bottom.pathColor = SlotTargetColor.None;
                    slot.pathesParams.right.sourcesLinked.Clear();
                    slot.pathesParams.right.pathColor = SlotTargetColor.None;
                }

                btns.Add(slot);
                slot.transform.SetParent(lines[i].transform);
            }
            // Reparenting through stock and back puts the spacer after the slots just added, since
            // SetParent makes it the row's last child.
            endSpacings[i].SetParent(stock);
            endSpacings[i].SetParent(lines[i].transform);
        }
	}

	override public void GenerateGame ()
	{
        if (solution) btn_next.SetActive(true);
        else btn_next.SetActive(false);

        // Target bounds scale with the cell count, e.g. a 4×4 grid gives round(3.84) = 4 and
        // round(5.44) = 5; they are computed from gameSize as it stands before a listed level sets
        // its own size below.
        minTargets = Mathf.RoundToInt(gameSize.x * gameSize.y * 0.24f);
        maxTargets = Mathf.RoundToInt(gameSize.x * gameSize.y * 0.34f);

        // A listed level supplies its own data and size, so the grid is built only after GetSize.
        if (levelsList != null)
        {
            LoadLevelDatas(currentLevel);

            gameSize = GetSize();

            CreateGrid();

            SetTimer(true);

            Game.targetColorsReady = true;

            switch (gameMode)
            {
                case GameMode.Classic:
                    btnStart = null;

                    LoadClassicGame(Game.levelContent);
                    break;

                case GameMode.Colors:
                    btnSources.Clear();

                    LoadColorGame(Game.levelContent);
                    break;
            }
        }
        else
        {
            CreateGrid();

            switch (gameMode)
            {
                case GameMode.Classic:
                    Game.targetColorsReady = true;

                    btnStart = null;

                    #region Manual load

                    // Reads /Editor/LevelsData/<Soluces|Levels>/<size>/<mode>[Loop][Mix].txt under
                    // Application.dataPath; each line holds one level and currentLevel counts from
                    // 1, so level 3 is line index 2.
                    if (!generateRandom)
                    {
                        string file = "/Editor/LevelsData/" + (solution ? "Soluces" : "Levels") + "/" + size.ToString() + "/" + gameMode.ToString().ToLower() + (useLoop ? "Loop" : string.Empty) + (useMixColors ? "Mix" : string.Empty);

                        string Path = Application.dataPath + file + ".txt";

                        string readText = File.ReadAllText(Path);

                        if (!string.IsNullOrEmpty(readText))
                        {
                            sizeData = readText.Split("\n".ToCharArray());
                        }

                        // An empty file or a level number past the line count only logs an error
                        // and leaves the grid without a layout; a missing file makes
                        // File.ReadAllText throw instead.
                        if (string.IsNullOrEmpty(readText) || (readText != null && currentLevel > sizeData.Length))
                        {
                            Debug.LogError("Level " + currentLevel + " doesn't exist");
                        }
                        else
                        {
                            Game.levelContent = sizeData[currentLevel - 1];
                            LoadClassicGame(Game.levelContent);
                        }
                    }
                    #endregion

                    #region Random Generator
                    if (generateRandom)
                    {
                        LevelsGenerator.Instance.GenerateClassicGame();
                    }
                    #endregion
                    break;

                case GameMode.Colors:
                    btnSources.Clear();

                    // Number of colours allowed for each grid size, from 1–2 at 3×3 up to 3–4 at
                    // 9×9.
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
                            minColors = 2;
                            maxColors = 3;
                            break;

                        case GameSize.Size06x06:
                            minColors = 2;
                            maxColors = 3;
                            break;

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

                    #region Manual load
                    if (!generateRandom)
                    {
                        string file = "/Editor/LevelsData/" + (solution ? "Soluces" : "Levels") + "/" + size.ToString() + "/" + gameMode.ToString().ToLower() + (useLoop ? "Loop" : string.Empty) + (useMixColors ? "Mix" : string.Empty);

                        string Path = Application.dataPath + file + ".txt";

                        string readText = File.ReadAllText(Path);

                        if (!string.IsNullOrEmpty(readText))
                        {
                            sizeData = readText.Split("\n".ToCharArray());
                        }

                        if (string.IsNullOrEmpty(readText) || (readText != null && currentLevel > sizeData.Length))
                        {
                            Debug.LogError("Level " + currentLevel + " doesn't exist");
                        }
                        else
                        {
                            Game.targetColorsReady = true;

                            Game.levelContent = sizeData[currentLevel - 1];

                            LoadColorGame(Game.levelContent);
                        }
                    }
                    #endregion

                    #region Random Generator
                    if (generateRandom)
                    {
                        // The random generator starts with target colours marked not ready, unlike
                        // a file-loaded level.
                        Game.targetColorsReady = false;

                        LevelsGenerator.Instance.GenerateColorGame();
                    }
                    #endregion
                    break;
            }
        }

        // Rows are shown once the size is final: a listed level sets it in LoadLevelDatas above.
        for (int i = 0; i < lines.Length; i++)
        {
            if (i < gameSize.y) lines[i].SetActive(true);
            else lines[i].SetActive(false);
        }
    }

	/// <summary>
	/// Parses a Classic level: tokens are split on '_' and token i configures btns[i]; character 0
	/// is the type, 1 the special type and 2 the rotation index, e.g. "312" gives type 3, special
	/// type 1, rotation 2.
	/// </summary>
	override public void LoadClassicGame(string sLevel)
	{
		string[] datas = sLevel.Split("_".ToCharArray());
		
		for (int i = 0; i < datas.Length; i++)
		{
			int type = int.Parse(datas[i].Substring(0,1));
			int spType = int.Parse(datas[i].Substring(1,1));
			int rotID = int.Parse(datas[i].Substring(2,1));

            // With loops, characters 4 to 14 hold four comma-separated next-slot IDs in the order
            // top, left, bottom, right; the field is read as exactly 11 characters, which
            // "-1,-1,-1,-1" fills exactly.
            if (useLoop)
            {
                string[] loops = datas[i].Substring(4, 11).Split(",".ToCharArray());
                btns[i].pathesParams.top.nextSlotID = loops[0] == "-1" ? -1 : int.Parse(loops[0]);
                btns[i].pathesParams.left.nextSlotID = loops[1] == "-1" ? -1 : int.Parse(loops[1]);
                btns[i].pathesParams.bottom.nextSlotID = loops[2] == "-1" ? -1 : int.Parse(loops[2]);
                btns[i].pathesParams.right.nextSlotID = loops[3] == "-1" ? -1 : int.Parse(loops[3]);

                btns[i].SetBordures();
            }

            // If several tokens are marked Start, the last one becomes btnStart.
            if (spType == (int)SlotSpType.Start) btnStart = btns[i];
            else if (spType == (int)SlotSpType.End) NbTargets++;
                
			btns[i].type = (SlotType)type;
			btns[i].SpType = (SlotSpType)spType;
			
			// Type and special type are set before Init so the slot initialises with its final
			// kind and rotation.
			btns[i].Init(true, rotID);
		}

		if (useTimer)
		{
			// Time limit: secondsPerTarget for each target plus one second for every other slot,
			// e.g. 25 slots, 6 targets and 10 s per target give 60 + 19 = 79 s.
			maxTimer = secondsPerTarget * NbTargets + (btns.Count - NbTargets);
            Game.curTimer = 0f;
            timerJauge.value = 1f;
        }

		// Links are computed once after all slots are set, so the first frame already shows which
		// slots are connected.
		CheckAllLinks();
	}

	/// <summary>
	/// Parses a Colors level: the same token layout as Classic plus a colour index at character 3,
	/// so the loop field starts at character 5.
	/// </summary>
	override public void LoadColorGame(string sLevel)
	{
		string[] datas = sLevel.Split ("_".ToCharArray());

		for (int i = 0; i < datas.Length; i++) 
		{
			int type = int.Parse (datas [i].Substring (0, 1));
			int spType = int.Parse (datas [i].Substring (1, 1));
            int rotID = int.Parse(datas[i].Substring(2, 1));
            int colorID = int.Parse(datas[i].Substring(3, 1));

            // Logs the mode, size and counts when the level has more tokens than the grid has
            // slots; execution still goes on to the btns[i] access below.
            if (i >= btns.Count)
            {
                Debug.Log("GameMode = " + gameMode.ToString() + " | GameSize = " + Game.gameSize);

                Debug.LogError("ArgumentOutOfRange : i = " + i + " > btns.Count = " + btns.Count + " | curLevelData.Lenght = " + datas.Length + " | colorID = " + colorID);
            }

            btns[i].mainColor = (SlotTargetColor)colorID;

            // Start slots become sources: their colour comes from their colour index, and they are
            // appended to btnSources in slot order.
            if (spType == (int)SlotSpType.Start)
            {
                btns[i].sourceColor = btns[i].ConvertEnumToColor(btns[i].mainColor);
                btnSources.Add(btns[i]);
            }
            else if (spType == (int)SlotSpType.End)
                NbTargets++;

            if (useLoop)
            {
                string[] loops = datas[i].Substring(5, 11).Split(",".ToCharArray());
                btns[i].pathesParams.top.nextSlotID = loops[0] == "-1" ? -1 : int.Parse(loops[0]);
                btns[i].pathesParams.left.nextSlotID = loops[1] == "-1" ? -1 : int.Parse(loops[1]);
                btns[i].pathesParams.bottom.nextSlotID = loops[2] == "-1" ? -1 : int.Parse(loops[2]);
                btns[i].pathesParams.right.nextSlotID = loops[3] == "-1" ? -1 : int.Parse(loops[3]);

                btns[i].SetBordures();
            }

            btns[i].type = (SlotType)type;
            btns[i].SpType = (SlotSpType)spType;

            btns[i].Init(true, rotID);
        }

        if (useTimer)
        {
            maxTimer = secondsPerTarget * NbTargets + (btns.Count - NbTargets);
            Game.curTimer = 0f;
            timerJauge.value = 1f;
        }

        // Cleared after loading, whatever value the caller set before.
        Game.targetColorsReady = false;

        CheckAllLinks();
    }

    /// <summary>
    /// Recomputes every link from scratch: NbConnected restarts at zero, every slot's flags are
    /// reset, and links are then spread again from the start slot or from each source.
    /// </summary>
    override public void CheckAllLinks()
    {
        NbConnected = 0;
        for (int i = 0; i < btns.Count; i++)
        {
            btns[i].alreadyChecked = false;
            btns[i].linkedToStart = false;

            if (gameMode == GameMode.Colors)
            {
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

                // Rebuilds sourcesChecked with one false entry per source, in the same order as
                // btnSources.
                for (int j = 0; j < btnSources.Count; j++)
                {
                    btns[i].sourcesChecked.Add(false);
                }
            }

            btns[i].SetColor();
        }

        switch (gameMode)
        {
            case GameMode.Classic:
                // A Classic level must contain a Start slot, since btnStart is used here without a
                // null check.
                btnStart.CheckLinked();

                btnStart.SetColor();
                break;

            case GameMode.Colors:
                for (int i = 0; i < btnSources.Count; i++)
                {
                    btnSources[i].SetStartColor();

                    // Each source counts itself as linked before spreading, so its own slot
                    // carries its colour.
                    btnSources[i].sourcesLinked.Add(btnSources[i]);

                    btnSources[i].CheckLinked();

                    btnSources[i].SetColor();
                }
                break;
        }
    }

    /// <summary>
    /// Shown when the level is solved: the next button appears and the message turns green.
    /// </summary>
    override public void GoodJob()
    {
        btn_next.SetActive(true);

        txt_targets.text = TextManager.translate["res_good_job"].ToUpper();

        txt_targets.color = Color.green;
    }

    /// <summary>
    /// The translated, upper-cased text set here is what LateUpdate looks for to avoid calling
    /// GameOver twice.
    /// </summary>
    override public void GameOver()
    {
        txt_targets.text = TextManager.translate["res_gameover"].ToUpper(); ;

        txt_targets.color = Color.red;
    }

    /// <summary>
    /// The gauge is visible only when the timer is in use.
    /// </summary>
    public override void SetTimer(bool init = false)
    {
        base.SetTimer(init);
        timerJauge.gameObject.SetActive(useTimer);
    }
}
