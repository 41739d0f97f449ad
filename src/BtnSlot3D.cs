using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BtnSlot3D : BtnSlot
{
	[Header("3D")]
	public int typeID;
	public int SpTypeID;

	/// <summary>
	/// Rotated a quarter turn per Turn; its local Y angle, in steps of 90, is what curAngleY and
	/// SwitchAngleRiver read.
	/// </summary>
	public Transform t_path;

	/// <summary>
	/// When not empty, Init enables exactly one entry: index 0 or 1 on one colour of the
	/// checkerboard and 2 or 3 on the other, so four entries are needed.
	/// </summary>
	public GameObject[] g_terrains;
	/// <summary>
	/// Path models indexed by type: 0 Straight, 1 Curve, 2 Cross, 3 End; Init enables only the
	/// matching one.
	/// </summary>
	public GameObject[] g_types;
	/// <summary>
	/// Index 0 is shown on Start tiles and 1 on End tiles, both turned together with t_path; index
	/// 2 is shown by SetBordures when at least one side has a wall.
	/// </summary>
	public GameObject[] g_SpTypes;
	/// <summary>
	/// Init enables one random entry on End tiles; the MeshRenderer used as target is the first
	/// child of its first child, and that renderer's parent is what gets scaled.
	/// </summary>
	public GameObject[] g_targets;
	/// <summary>
	/// Indexed by side in the order 0 top, 1 left, 2 bottom, 3 right, the same order g_holes uses.
	/// </summary>
	public GameObject[] g_walls;
	public GameObject[] g_holes;
	/// <summary>
	/// Corner 0 sits between the top and left walls, 1 between left and bottom, 2 between bottom
	/// and right, 3 between right and top; SetBordures shows each only when both its walls are on.
	/// </summary>
	public GameObject[] g_corners;
	/// <summary>
	/// When false, Init destroys every deco object instead of picking some to show.
	/// </summary>
	public bool useDecos;
	public GameObject[] g_decos;
	public RefAudioClip sfx_rotate;

	/// <summary>
	/// Per-side state: neighbour id from CheckNeighbours, whether the path opens there, the sources
	/// flowing through it and the resulting pathColor. Turns rotate only pathOpened and path,
	/// because the neighbour ids belong to the grid position, not to the piece.
	/// </summary>
	public PathesParams3D pathesParams;

	/// <summary>
	/// Seconds for one quarter turn; AnimTurn advances lerp by deltaTime / timeAnim each frame.
	/// </summary>
	public float timeAnim = 1f;
	public AnimationCurve turnCurve = AnimationCurve.Linear(0f,0f,1f,1f);

	/// <summary>
	/// River meshes indexed like g_types; Init keeps river pointing at the active one, so every
	/// river shader call works on that mesh's material.
	/// </summary>
	public GameObject[] rivers;
	public MeshRenderer river;
	/// <summary>
	/// Water at a Start tile; Init colours it with mainColor in Colors mode and with colorLinked
	/// otherwise.
	/// </summary>
	public MeshRenderer sourceRiver;

	/// <summary>
	/// Sources whose flow reached this tile in Colors mode. CheckLinked uses its last entry to find
	/// which sourcesChecked flag guards the current flood.
	/// </summary>
	public List<BtnSlot3D> sourcesLinked = new List<BtnSlot3D>();

	public Material waterMat;
	public Material baseMat;
	/// <summary>
	/// Looked up by (int)mainColor in SetTargetColor, so it needs one material per SlotTargetColor
	/// value, in enum order.
	/// </summary>
	public Material[] targetsMat;
	/// <summary>
	/// Renderer of the target model chosen in Init; null on tiles that never took the End SpType
	/// branch, which CanPlayAnimScale checks.
	/// </summary>
	private MeshRenderer target;

	/// <summary>
	/// True while an AnimTurn coroutine runs. The tutorial ignores taps during it, and the river
	/// code uses it to predict the angle the path is heading to.
	/// </summary>
	private bool isAnimate = false;

	/// <summary>
	/// Mix seen by the last SetColor pass on an End tile in Colors mode; None after Init or when
	/// the tile loses its link.
	/// </summary>
	private SlotTargetColor lastColorChecked;

	/// <summary>
	/// Counts linked SetColor passes on an End tile in Colors mode since Init, compared with the
	/// number of open sides.
	/// </summary>
	public int nbColorChecked;

	/// <summary>
	/// Y angle of t_path after the last finished turn; during an animation t_path itself is between
	/// angles, so this is the stable value.
	/// </summary>
	private float curAngleY;

	/// <summary>
	/// Exclusive upper bound passed to Random.Range for the deco count.
	/// </summary>
	private int max_NbDecos = 3;

	[Header("Target Anim")]
	public MeshRenderer targetCircle;

	/// <summary>
	/// Scale of the target's parent while unsolved; the solved scale is Vector3.one.
	/// </summary>
	public Vector3 scaleMin = new Vector3(.2f, .2f , .2f);
	public float timeAnimScale = 1f;
	public AnimationCurve animScaleUpCurve = AnimationCurve.Linear(0f,0f,1f,1f);
	public AnimationCurve animScaleDownCurve = AnimationCurve.Linear(0f,0f,1f,1f);

	public ParticleSystem[] targetFX;

	/// <summary>
	/// Handle of the running AnimScale, kept so a new scale animation can stop the old one; the
	/// coroutine clears it when done.
	/// </summary>
	private IEnumerator animTarget;

	[Header("River Anim")]
	public Vector3 riverMin = new Vector3(0f, -1f, 0f);
	public Vector3 riverMax = new Vector3(0f, -.499f, 0f);
	/// <summary>
	/// Seconds AnimRiver waits before filling from empty. CheckLinked sets it on each newly reached
	/// neighbour as this tile's delay plus timeAnimRiverUp, so water appears to travel tile by
	/// tile.
	/// </summary>
	public float delayAnimRiver = 0f;
	public float timeAnimRiverUp = .25f;
	public float timeAnimRiverDown = 1f;
	public AnimationCurve animRiverCurveUp = AnimationCurve.Linear(0f, 0f, 1f, 1f);
	public AnimationCurve animRiverCurveDown = AnimationCurve.Linear(0f, 0f, 1f, 1f);

	public float timeAnimColor = 1f;
	public AnimationCurve animColorCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

	/// <summary>
	/// Handles of the running river coroutines; null means none is running, which SetColor checks
	/// before starting or replacing one.
	/// </summary>
	private IEnumerator animRiver;
	private IEnumerator animColor;

	/// <summary>
	/// Switches for animating the river level and colour; when false, CanPlayAnimRiver or
	/// CanPlayAnimRiverColor sets the level or colour at once.
	/// </summary>
	private bool riverMove = true;
	private bool riverColorLerp = true;

	/// <summary>
	/// -1 after Init, then 1 once the river was last filled and 0 once drained. CheckLinked uses 1
	/// to give downstream tiles no extra delay.
	/// </summary>
	private int lastGoUp = -1;

	/// <summary>
	/// Direction of the running or last requested river change: 1 up, 0 down, -1 none since Init.
	/// Lets SetColor and CanPlayAnimRiver skip a request that repeats the current direction.
	/// </summary>
	private int animateRiverForUp = -1;

	// The level AnimRiver fills to, set by CanPlayAnimRiver: 0.5 for a half-fed particular tile.
	private float toAnimRiver = 1f;

	/// <summary>
	/// Side through which flow entered this tile, written by the upstream tile in CheckLinked;
	/// SwitchAngleRiver turns it into the shader's _Angle so the fill starts from that side.
	/// </summary>
	public Dir connectFrom;

	private Color currentRiverColor = Color.black;
	/// <summary>
	/// Colour AnimRiverColor is fading to; Color.black means no fade is in flight, which SetColor
	/// and CheckTargetReady rely on.
	/// </summary>
	private Color targetRiverColoAnim = Color.black;

	/// <summary>
	/// Quarter turns still queued. waitTurns counts forward turns including the one being animated;
	/// waitTurnsReverse counts reverse turns left after the current one.
	/// </summary>
	private int waitTurnsReverse = 0;
	private int waitTurns = 0;

	/// <summary>
	/// Set by Init in Colors mode for tiles with an End SpType but a type other than End; such
	/// tiles may fill only half way and restart their river animation even in the same direction.
	/// </summary>
	public bool isParticular = false;

	/// <summary>
	/// Names the object from slotID with two digits (slot 7 becomes slot-07) and stores each side's
	/// neighbour id from Game.FindTargetID; SetBordures comes last because it reads those ids.
	/// </summary>
	public override void CheckNeighbours ()
	{
		name = "slot-" + slotID.ToString ("D2");

		pathesParams.top.nextSlotID = Game.FindTargetID (slotID, Dir.Top);
		pathesParams.left.nextSlotID = Game.FindTargetID (slotID, Dir.Left);
		pathesParams.bottom.nextSlotID = Game.FindTargetID (slotID, Dir.Bottom);
		pathesParams.right.nextSlotID = Game.FindTargetID (slotID, Dir.Right);

		SetBordures ();
	}

	/// <summary>
	/// For each side where LevelsGenerator.CheckCanConnect is false, shows a wall if there is no
	/// neighbour (nextSlotID is -1) and a hole if there is one; sides that can connect show
	/// neither. Walls are counted to decide g_SpTypes[2].
	/// </summary>
	public override void SetBordures ()
	{
		int nbBordures = 0;
		if(!LevelsGenerator.CheckCanConnect(slotID, Dir.Top, (int)Game.gameSize.x, (int)Game.gameSize.y))
		{
			if (pathesParams.top.nextSlotID == -1) {
				nbBordures++;
				g_walls [0].SetActive (true);
				g_holes [0].SetActive (false);
			} else {
				g_walls [0].SetActive (false);
				g_holes [0].SetActive (true);
			}
		}
		else
		{
			g_walls [0].SetActive (false);
			g_holes [0].SetActive (false);
		}

		if(!LevelsGenerator.CheckCanConnect(slotID, Dir.Left, (int)Game.gameSize.x, (int)Game.gameSize.y))
		{
			if (pathesParams.left.nextSlotID == -1) {
				nbBordures++;
				g_walls [1].SetActive (true);
				g_holes [1].SetActive (false);
			} else {
				g_walls [1].SetActive (false);
				g_holes [1].SetActive (true);
			}
		}
		else
		{
			g_walls [1].SetActive (false);
			g_holes [1].SetActive (false);
		}

		if(!LevelsGenerator.CheckCanConnect(slotID, Dir.Bottom, (int)Game.gameSize.x, (int)Game.gameSize.y))
		{
			if (pathesParams.bottom.nextSlotID == -1) {
				nbBordures++;
				g_walls [2].SetActive (true);
				g_holes [2].SetActive (false);
			} else {
				g_walls [2].SetActive (false);
				g_holes [2].SetActive (true);
			}
		}
		else
		{
			g_walls [2].SetActive (false);
			g_holes [2].SetActive (false);
		}

		if(!LevelsGenerator.CheckCanConnect(slotID, Dir.Right, (int)Game.gameSize.x, (int)Game.gameSize.y))
		{
			if (pathesParams.right.nextSlotID == -1) {
				nbBordures++;
				g_walls [3].SetActive (true);
				g_holes [3].SetActive (false);
			} else {
				g_walls [3].SetActive (false);
				g_holes [3].SetActive (true);
			}
		}
		else
		{
			g_walls [3].SetActive (false);
			g_holes [3].SetActive (false);
		}

		// A corner appears only where two adjacent walls meet, so this must run after all four
		// walls are set.
		if (g_walls [0].activeSelf && g_walls [1].activeSelf) {
			g_corners [0].SetActive (true);
		} else {
			g_corners [0].SetActive (false);
		}
		if (g_walls [1].activeSelf && g_walls [2].activeSelf) {
			g_corners [1].SetActive (true);
		} else {
			g_corners [1].SetActive (false);
		}
		if (g_walls [2].activeSelf && g_walls [3].activeSelf) {
			g_corners [2].SetActive (true);
		} else {
			g_corners [2].SetActive (false);
		}
		if (g_walls [3].activeSelf && g_walls [0].activeSelf) {
			g_corners [3].SetActive (true);
		} else {
			g_corners [3].SetActive (false);
		}

		if (nbBordures == 0) {
			g_SpTypes [2].SetActive (false);
		} else {
			g_SpTypes [2].SetActive (true);
		}
	}

	/// <summary>
	/// Resets the tile for a new level: terrain, counters, running coroutines, models, open sides,
	/// decos, river material and markers, then applies turns. With forceAngle false it applies 0 to
	/// 3 random turns; with it true it applies exactly turns quarter turns.
	/// </summary>
	public override void Init (bool forceAngle = false, int turns = 0)
	{
		if (g_terrains.Length > 0) {
			foreach (GameObject terrain in g_terrains) {
				terrain.SetActive (false);
			}

			// Picks a checkerboard colour from row and column parity. Row is
			// Ceil((slotID+1)/width), column is slotID mod width. With width 4: slot 0 is row 1,
			// column 0, so it takes entry 2 or 3; slot 1 is row 1, column 1 and takes 0 or 1; slot
			// 4 is row 2, column 0 and takes 0 or 1.
			int rdT = Random.Range (0, 2);
			if ((Mathf.Ceil ((slotID + 1) / Game.gameSize.x) % 2 == 0 && slotID % Game.gameSize.x % 2 == 0) || (Mathf.Ceil ((slotID + 1) / Game.gameSize.x) % 2 != 0 && slotID % Game.gameSize.x % 2 != 0)) {
				g_terrains [rdT].SetActive (true);
			} else {
				g_terrains [2 + rdT].SetActive (true);
			}			
		}

		// Init can run again on a tile that was played, so queued turns, river direction and
		// animation state are cleared before anything else is set.
		waitTurns = waitTurnsReverse = 0;

		animateRiverForUp = lastGoUp = -1;

		isAnimate = false;

		if (Game.Instance.gameMode == GameMode.Colors && SpType == SlotSpType.End && type != SlotType.End) {
			isParticular = true;
		} else {
			isParticular = false;
		}

		// Stops coroutines left from a previous level so they cannot keep writing into the freshly
		// set material or scale.
		if (animTarget != null) {
			StopCoroutine (animTarget);
			animTarget = null;
		}
		if (animRiver != null) {
			StopCoroutine (animRiver);
			animRiver = null;
		}
		if (animColor != null) {
			StopCoroutine (animColor);
			animColor = null;
		}
		targetRiverColoAnim = Color.black;

		lastColorChecked = SlotTargetColor.None;
		nbColorChecked = 0;

		// Base open sides at angle zero: Straight opens left and right, Curve left and bottom,
		// Cross left, bottom and right, End only left. The turns applied at the end of Init rotate
		// these.
		switch (type) {
			case SlotType.Straight:
				g_types[0].SetActive(true);
				g_types[1].SetActive(false);
				g_types[2].SetActive(false);
				g_types[3].SetActive(false);

				rivers[0].SetActive(true);
				rivers[1].SetActive(false);
				rivers[2].SetActive(false);
				rivers[3].SetActive(false);

				river = rivers[0].GetComponent<MeshRenderer>();

				pathesParams.top.pathOpened = false;
				pathesParams.left.pathOpened = true;
				pathesParams.bottom.pathOpened = false;
				pathesParams.right.pathOpened = true;
			break;
			case SlotType.Curve:
				g_types[0].SetActive(false);
				g_types[1].SetActive(true);
				g_types[2].SetActive(false);
				g_types[3].SetActive(false);

				rivers[0].SetActive(false);
				rivers[1].SetActive(true);
				rivers[2].SetActive(false);
				rivers[3].SetActive(false);

				river = rivers[1].GetComponent<MeshRenderer>();

				pathesParams.top.pathOpened = false;
				pathesParams.left.pathOpened = true;
				pathesParams.bottom.pathOpened = true;
				pathesParams.right.pathOpened = false;
			break;
			case SlotType.Cross:
				g_types[0].SetActive(false);
				g_types[1].SetActive(false);
				g_types[2].SetActive(true);
				g_types[3].SetActive(false);

				rivers[0].SetActive(false);
				rivers[1].SetActive(false);
				rivers[2].SetActive(true);
				rivers[3].SetActive(false);

				river = rivers[2].GetComponent<MeshRenderer>();

				pathesParams.top.pathOpened = false;
				pathesParams.left.pathOpened = true;
				pathesParams.bottom.pathOpened = true;
				pathesParams.right.pathOpened = true;
			break;
			case SlotType.End:
				g_types[0].SetActive(false);
				g_types[1].SetActive(false);
				g_types[2].SetActive(false);
				g_types[3].SetActive(true);

				rivers[0].SetActive(false);
				rivers[1].SetActive(false);
				rivers[2].SetActive(false);
				rivers[3].SetActive(true);

				river = rivers[3].GetComponent<MeshRenderer>();

				pathesParams.top.pathOpened = false;
				pathesParams.left.pathOpened = true;
				pathesParams.bottom.pathOpened = false;
				pathesParams.right.pathOpened = false;
			break;
		}

		if (useDecos) {
			foreach (GameObject deco in g_decos) {
				deco.SetActive (false);
			}

			// Random.Range with ints excludes the upper bound, so nbDecos is 0, 1 or 2, and that
			// many distinct decos are turned on.
			int nbDecos = Random.Range (0, max_NbDecos);
			// Picks distinct indices by redrawing until an unused one comes up, so g_decos needs
			// at least nbDecos entries, which is at most 2.
			Utils.shuffle (g_decos);
			List<int> allreadyRand = new List<int> ();
			if (nbDecos > 0) {
				for (int i = 0; i < nbDecos; i++) {
					int rd = Random.Range (0, g_decos.Length);
					while (allreadyRand.Contains (rd)) {
						rd = Random.Range (0, g_decos.Length);
					}
					g_decos [rd].SetActive (true);
					allreadyRand.Add (rd);
				}
			}
		} else if (g_decos.Length > 0 && g_decos[0] != null) {
			// Only reached with useDecos false; the null test on the first entry lets a later Init
			// skip entries Unity already reports as destroyed.
			foreach (GameObject deco in g_decos) {
				Destroy (deco);
			}
		}

		// Gives this tile its own copy of the river material so colour and dissolve values are per
		// tile; the " (Clone)" suffix marks the copy so later Init calls reuse it.
		if (river.material != null && !river.material.name.Contains ("Clone")) {
			Material tMat = river.material;
			river.material = new Material (tMat);
			river.material.name = tMat.name + " (Clone)";
		}
		river.material.SetColor ("_Color", colorLinked);

		// _DissolveAmount 1 is the filled level and 0 the empty one, as the goUp paths of
		// CanPlayAnimRiver use; a Start tile begins filled.
		if (SpType == SlotSpType.Start) {
			river.material.SetFloat ("_DissolveAmount", 1f);
		} else {
			river.material.SetFloat ("_DissolveAmount", 0f);
		}

		switch(SpType){
			case SlotSpType.Empty:
				g_SpTypes[0].SetActive(false);
				g_SpTypes[1].SetActive(false);
				break;
			case SlotSpType.Start:
				if (Game.Instance.gameMode == GameMode.Colors) {
					sourceRiver.material.SetColor ("_Color", ConvertEnumToColor (mainColor));
				} else {
					sourceRiver.material.SetColor ("_Color", colorLinked);
				}
				g_SpTypes[0].SetActive(true);
				g_SpTypes[1].SetActive(false);
				break;
			case SlotSpType.End:
				g_SpTypes[0].SetActive(false);
				g_SpTypes[1].SetActive(true);
				// Chooses one target model at random and keeps only it active.
				int rdT = Random.Range (0, g_targets.Length);
				target = g_targets [rdT].transform.GetChild (0).GetChild (0).GetComponent<MeshRenderer> ();
				for (int i = 0; i < g_targets.Length; i++) {
					g_targets [i].SetActive (i == rdT);
				}
				// Targets start at scaleMin and are grown by CheckTargetReady once solved.
				target.transform.parent.localScale = scaleMin;

				if (Game.Instance.gameMode == GameMode.Classic) {
					targetCircle.material = baseMat;
					target.material = baseMat;
				}
				break;
		}

		//ANGLE
		g_SpTypes [0].transform.localEulerAngles = g_SpTypes [1].transform.localEulerAngles = t_path.localEulerAngles = Vector3.zero;

		// All rotations start from zero so the final angle depends only on the turns applied next,
		// matching the base open sides set above.
		curAngleY = t_path.localEulerAngles.y;

		// Turn(true) rotates the side flags and t_path at once, with no animation, sound or link
		// check.
		if (!forceAngle) {
			int rdTurn = Random.Range (0, 4);
			if (rdTurn > 0) {
				for (int i = 0; i < rdTurn; i++) {
					Turn (true);
				}
			}
		} else {
			for (int i = 0; i < turns; i++) {
				Turn (true);
			}
		}
	}

	/// <summary>
	/// Queues one clockwise quarter turn. Player turns (init false) are blocked while
	/// Game.clickLocked is set; during the tutorial they are dropped while animating and accepted
	/// only on the slot at the head of Game3D.listTutoMoves.
	/// </summary>
	public override void Turn (bool init = false)
	{
		if (!init && Game.clickLocked) return;

		if (isAnimate && Game.Instance.onTuto) {
			return;
		}

		// Counted before the tutorial checks; the wrong-slot branch resets it to 0 and the init
		// branch takes it back.
		waitTurns++;

		if (!init && Game.Instance.onTuto && Game3D.listTutoMoves.Count > 0 && slotID != Game3D.listTutoMoves [0]) {
			waitTurns = 0;
			return;
		}

		// The right slot was turned: this tutorial step is consumed and the hand moves to the next
		// expected slot, or stays hidden when the list is empty.
		if (!init && Game.Instance.onTuto && Game3D.listTutoMoves.Count > 0 && slotID == Game3D.listTutoMoves [0]) {
			Game3D.listTutoMoves.RemoveAt (0);

			Game.game3D.tutoHand.gameObject.SetActive (false);
			if (Game3D.listTutoMoves.Count > 0) {
				Game.game3D.tutoHand.SetParent (Game.game3D.btns [Game3D.listTutoMoves [0]].transform);
				Game.game3D.tutoHand.localPosition = Vector3.zero;
				Game.game3D.tutoHand.localScale = Vector3.one;
				Game.game3D.tutoHand.gameObject.SetActive (true);
			}
		}

		// Init turns apply immediately and leave waitTurns as it was, since no animation will
		// consume them.
		if (init) {
			TakeNextConfig ();
			waitTurns--;

			//ANGLE
			t_path.localEulerAngles += new Vector3(0f, 90f, 0f);

			if (SpType == SlotSpType.Start) {
				g_SpTypes [0].transform.localEulerAngles = t_path.localEulerAngles;
			}
			if (SpType == SlotSpType.End) {
				g_SpTypes [1].transform.localEulerAngles = t_path.localEulerAngles;
			}

			curAngleY = t_path.localEulerAngles.y;
		} else {
			// Only the first queued turn starts AnimTurn; further taps just raise waitTurns and
			// AnimTurn chains them. The side flags keep their old state until each animation ends,
			// where TakeNextConfig runs. Two quick taps: waitTurns goes 1, 2; the first animation
			// ends, drops it to 1 and starts another; the second drops it to 0 and calls
			// CheckAllLinks.
			if (waitTurns == 1) {
				if (Sounds.Instance != null) {
					Sounds.Instance.PlaySound (SFX.Turn);
				}
				StartCoroutine (AnimTurn (t_path.localEulerAngles.y + 90f));
			}
		}
	}

	/// <summary>
	/// Turns back nbTurns quarter turns, counter-clockwise. Unlike a forward turn, the side flags
	/// move back at once, the remaining nbTurns - 1 wait in waitTurnsReverse, and AnimTurn plays
	/// each after a 0.5 s pause. Zero or negative counts do nothing.
	/// </summary>
	public void TurnReverse(int nbTurns)
	{
		if (nbTurns <= 0) {
			return;
		}

		waitTurnsReverse = nbTurns - 1;

		TakePrevConfig ();

		if (Sounds.Instance != null) {
			Sounds.Instance.PlaySound (SFX.Turn);
		}
		StartCoroutine (AnimTurn (t_path.localEulerAngles.y - 90f));
	}

	/// <summary>
	/// Rotates the open flags and path clockwise by one side: left to top, top to right, right to
	/// bottom, bottom to left. A Straight piece open left and right ends open top and bottom. The
	/// temporary copy is needed because writing in place would overwrite a side before it is read.
	/// </summary>
	void TakeNextConfig()
	{
		PathesParams3D tPathesParams = new PathesParams3D ();

		tPathesParams.top.pathOpened = pathesParams.left.pathOpened;
		tPathesParams.top.path = pathesParams.left.path;
		tPathesParams.right.pathOpened = pathesParams.top.pathOpened;
		tPathesParams.right.path = pathesParams.top.path;
		tPathesParams.bottom.pathOpened = pathesParams.right.pathOpened;
		tPathesParams.bottom.path = pathesParams.right.path;
		tPathesParams.left.pathOpened = pathesParams.bottom.pathOpened;
		tPathesParams.left.path = pathesParams.bottom.path;

		pathesParams.top.pathOpened = tPathesParams.top.pathOpened;
		pathesParams.top.path = tPathesParams.top.path;
		pathesParams.left.pathOpened = tPathesParams.left.pathOpened;
		pathesParams.left.path = tPathesParams.left.path;
		pathesParams.bottom.pathOpened = tPathesParams.bottom.pathOpened;
		pathesParams.bottom.path = tPathesParams.bottom.path;
		pathesParams.right.pathOpened = tPathesParams.right.pathOpened;
		pathesParams.right.path = tPathesParams.right.path;
	}

	/// <summary>
	/// Inverse of TakeNextConfig: right to top, bottom to right, left to bottom, top to left, so
	/// one call of each leaves the flags unchanged.
	/// </summary>
	void TakePrevConfig()
	{
		PathesParams3D tPathesParams = new PathesParams3D ();

		tPathesParams.top.pathOpened = pathesParams.right.pathOpened;
		tPathesParams.top.path = pathesParams.right.path;
		tPathesParams.right.pathOpened = pathesParams.bottom.pathOpened;
		tPathesParams.right.path = pathesParams.bottom.path;
		tPathesParams.bottom.pathOpened = pathesParams.left.pathOpened;
		tPathesParams.bottom.path = pathesParams.left.path;
		tPathesParams.left.pathOpened = pathesParams.top.pathOpened;
		tPathesParams.left.path = pathesParams.top.path;

		pathesParams.top.pathOpened = tPathesParams.top.pathOpened;
		pathesParams.top.path = tPathesParams.top.path;
		pathesParams.left.pathOpened = tPathesParams.left.pathOpened;
		pathesParams.left.path = tPathesParams.left.path;
		pathesParams.bottom.pathOpened = tPathesParams.bottom.pathOpened;
		pathesParams.bottom.path = tPathesParams.bottom.path;
		pathesParams.right.pathOpened = tPathesParams.right.pathOpened;
		pathesParams.right.path = tPathesParams.right.path;
	}

	/// <summary>
	/// Eases t_path from its current angle to targetAngle over timeAnim seconds through turnCurve,
	/// turning the Start or End marker with it, then runs whatever turns are still queued.
	/// </summary>
	IEnumerator AnimTurn(float targetAngle)
	{
		isAnimate = true;

		float lerp = 0f;

		Vector3 angleFrom = t_path.localEulerAngles;
		Vector3 angleTo = new Vector3 (0f,targetAngle,0f);

		while (lerp < 1f) {
			// Clamped so the last frame lands exactly on targetAngle.
			lerp += 1f / timeAnim * Time.deltaTime;
			lerp = Mathf.Clamp01 (lerp);

			t_path.localEulerAngles = angleFrom + (angleTo - angleFrom) * turnCurve.Evaluate (lerp);

			if (SpType == SlotSpType.Start) {
				g_SpTypes [0].transform.localEulerAngles = t_path.localEulerAngles;
			}
			if (SpType == SlotSpType.End) {
				g_SpTypes [1].transform.localEulerAngles = t_path.localEulerAngles;
			}
			yield return 0;
		}

		curAngleY = t_path.localEulerAngles.y;
		isAnimate = false;

		// A queued reverse turn rotates the flags back and starts another AnimTurn after a 0.5 s
		// pause.
		if (waitTurnsReverse > 0) {
			waitTurnsReverse--;
			yield return new WaitForSeconds (0.5f);

			TakePrevConfig ();
			if (Sounds.Instance != null) {
				Sounds.Instance.PlaySound (SFX.Turn);
			}
			StartCoroutine (AnimTurn (t_path.localEulerAngles.y - 90f));
		}

		// Forward turns commit their flag rotation only here, after the animation. CheckAllLinks
		// runs once, when the last queued forward turn finishes.
		if (waitTurns > 0) {
			waitTurns--;

			TakeNextConfig ();

			if (waitTurns > 0) {
				if (Sounds.Instance != null) {
					Sounds.Instance.PlaySound (SFX.Turn);
				}
				StartCoroutine (AnimTurn (t_path.localEulerAngles.y + 90f));
			} else if(waitTurns == 0) {
				Game.game3D.CheckAllLinks ();
			}
		}
	}

	/// <summary>
	/// Floods connection from this tile through every open side whose neighbour's facing side is
	/// also open, recursing into each such neighbour. In Classic mode each tile is visited once via
	/// alreadyChecked; in Colors mode once per source via the sourcesChecked flag of the last
	/// source in sourcesLinked. End-type tiles never pass flow on.
	/// </summary>
	public override void CheckLinked ()
	{
		bool checkedSourceAlready = false;

		if (Game.Instance.gameMode == GameMode.Colors) {
			// A tile with no source, or with no per-source flags, has nothing to spread in Colors
			// mode.
			if (sourcesLinked.Count == 0) {
				return;
			}

			if (sourcesChecked.Count == 0) {
				return;
			}

			checkedSourceAlready = sourcesChecked [Game.game3D.btnSources.IndexOf (sourcesLinked [sourcesLinked.Count - 1])];
		}

		if (type == SlotType.End || (Game.Instance.gameMode == GameMode.Classic && alreadyChecked) || checkedSourceAlready) {
			return;
		}

		// Marks the visit before recursing, so loops in the grid cannot recurse forever.
		switch (Game.Instance.gameMode) {
			case GameMode.Classic:
				alreadyChecked = true;
				break;
			case GameMode.Colors:
				sourcesChecked [Game.game3D.btnSources.IndexOf (sourcesLinked [sourcesLinked.Count - 1])] = true;
				break;
		}

		if (SpType == SlotSpType.Start) {
			linkedToStart = true;
		}

		//TOP
		if (pathesParams.top.nextSlotID >= 0 && pathesParams.top.nextSlotID < Game.game3D.btns.Count && pathesParams.top.pathOpened && Game.game3D.btns[pathesParams.top.nextSlotID].pathesParams.bottom.pathOpened) {
			switch (Game.Instance.gameMode)
			{
				case GameMode.Classic:
					// Counts a reached target each time a visited tile finds an End SpType
					// neighbour above it.
					if(Game.game3D.btns [pathesParams.top.nextSlotID].SpType == SlotSpType.End)
					{		
						Game.Instance.NbConnected++;
					}
					break;
				case GameMode.Colors:
					// Copies each source from this side onto the neighbour's facing side, skipping
					// duplicates.
					for (int i = 0; i < pathesParams.top.sourcesLinked.Count; i++) {
						if(!Game.game3D.btns[pathesParams.top.nextSlotID].pathesParams.bottom.sourcesLinked.Contains(pathesParams.top.sourcesLinked[i]))
						{
							Game.game3D.btns [pathesParams.top.nextSlotID].pathesParams.bottom.sourcesLinked.Add (pathesParams.top.sourcesLinked [i]);
						}

						// An Empty neighbour passes the sources straight on to its other open
						// sides, so they can flow further when it is checked.
						if (Game.game3D.btns [pathesParams.top.nextSlotID].SpType == SlotSpType.Empty) {
							if (Game.game3D.btns [pathesParams.top.nextSlotID].pathesParams.left.pathOpened && !Game.game3D.btns [pathesParams.top.nextSlotID].pathesParams.left.sourcesLinked.Contains (pathesParams.top.sourcesLinked [i])) {
								Game.game3D.btns [pathesParams.top.nextSlotID].pathesParams.left.sourcesLinked.Add (pathesParams.top.sourcesLinked [i]);
							}
							if (Game.game3D.btns [pathesParams.top.nextSlotID].pathesParams.right.pathOpened && !Game.game3D.btns [pathesParams.top.nextSlotID].pathesParams.right.sourcesLinked.Contains (pathesParams.top.sourcesLinked [i])) {
								Game.game3D.btns [pathesParams.top.nextSlotID].pathesParams.right.sourcesLinked.Add (pathesParams.top.sourcesLinked [i]);
							}
							if (Game.game3D.btns [pathesParams.top.nextSlotID].pathesParams.top.pathOpened && !Game.game3D.btns [pathesParams.top.nextSlotID].pathesParams.top.sourcesLinked.Contains (pathesParams.top.sourcesLinked [i])) {
								Game.game3D.btns [pathesParams.top.nextSlotID].pathesParams.top.sourcesLinked.Add (pathesParams.top.sourcesLinked [i]);
							}
						}

						// Tile-wide list, whose last entry CheckLinked reads when the neighbour is
						// visited.
						if (!Game.game3D.btns [pathesParams.top.nextSlotID].sourcesLinked.Contains (pathesParams.top.sourcesLinked [i])) {
							Game.game3D.btns [pathesParams.top.nextSlotID].sourcesLinked.Add (pathesParams.top.sourcesLinked [i]);
						}
					}
					alreadyChecked = true;
					break;
			}
			// Only a neighbour not yet visited takes this tile as its inflow side and gets its
			// fill delay: this tile's delay, plus timeAnimRiverUp unless this tile is a Start or
			// already filled. With the default 0.25 s, tiles two and three steps from a Start wait
			// 0.25 s and 0.5 s.
			if (!Game.game3D.btns [pathesParams.top.nextSlotID].alreadyChecked) {
				Game.game3D.btns [pathesParams.top.nextSlotID].connectFrom = Dir.Bottom;
				Game.game3D.btns [pathesParams.top.nextSlotID].delayAnimRiver = delayAnimRiver + (SpType == SlotSpType.Start || lastGoUp == 1 ? 0f : timeAnimRiverUp);
			}

			// Recurses before colouring, so tiles further down the chain run SetColor before this
			// neighbour does.
			Game.game3D.btns [pathesParams.top.nextSlotID].linkedToStart = true;
			Game.game3D.btns [pathesParams.top.nextSlotID].CheckLinked ();
			Game.game3D.btns [pathesParams.top.nextSlotID].SetColor ();
		}

		//LEFT
		if (pathesParams.left.nextSlotID >= 0 && pathesParams.left.nextSlotID < Game.game3D.btns.Count && pathesParams.left.pathOpened && Game.game3D.btns[pathesParams.left.nextSlotID].pathesParams.right.pathOpened) {
			switch (Game.Instance.gameMode)
			{
				case GameMode.Classic:
					if(Game.game3D.btns [pathesParams.left.nextSlotID].SpType == SlotSpType.End)
					{
						Game.Instance.NbConnected++;
					}
					break;
				case GameMode.Colors:
					for (int i = 0; i < pathesParams.left.sourcesLinked.Count; i++) {
						if(!Game.game3D.btns[pathesParams.left.nextSlotID].pathesParams.right.sourcesLinked.Contains(pathesParams.left.sourcesLinked[i]))
						{
							Game.game3D.btns [pathesParams.left.nextSlotID].pathesParams.right.sourcesLinked.Add (pathesParams.left.sourcesLinked [i]);
						}

						if (Game.game3D.btns [pathesParams.left.nextSlotID].SpType == SlotSpType.Empty) {
							if (Game.game3D.btns [pathesParams.left.nextSlotID].pathesParams.left.pathOpened && !Game.game3D.btns [pathesParams.left.nextSlotID].pathesParams.left.sourcesLinked.Contains (pathesParams.left.sourcesLinked [i])) {
								Game.game3D.btns [pathesParams.left.nextSlotID].pathesParams.left.sourcesLinked.Add (pathesParams.left.sourcesLinked [i]);
							}
							if (Game.game3D.btns [pathesParams.left.nextSlotID].pathesParams.bottom.pathOpened && !Game.game3D.btns [pathesParams.left.nextSlotID].pathesParams.bottom.sourcesLinked.Contains (pathesParams.left.sourcesLinked [i])) {
								Game.game3D.btns [pathesParams.left.nextSlotID].pathesParams.bottom.sourcesLinked.Add (pathesParams.left.sourcesLinked [i]);
							}
							if (Game.game3D.btns [pathesParams.left.nextSlotID].pathesParams.top.pathOpened && !Game.game3D.btns [pathesParams.left.nextSlotID].pathesParams.top.sourcesLinked.Contains (pathesParams.left.sourcesLinked [i])) {
								Game.game3D.btns [pathesParams.left.nextSlotID].pathesParams.top.sourcesLinked.Add (pathesParams.left.sourcesLinked [i]);
							}
						}

						if (!Game.game3D.btns [pathesParams.left.nextSlotID].sourcesLinked.Contains (pathesParams.left.sourcesLinked [i])) {
							Game.game3D.btns [pathesParams.left.nextSlotID].sourcesLinked.Add (pathesParams.left.sourcesLinked [i]);
						}
					}
					alreadyChecked = true;
					break;
			}
			if (!Game.game3D.btns [pathesParams.left.nextSlotID].alreadyChecked) {
				Game.game3D.btns [pathesParams.left.nextSlotID].connectFrom = Dir.Right;
				Game.game3D.btns [pathesParams.left.nextSlotID].delayAnimRiver = delayAnimRiver + (SpType == SlotSpType.Start || lastGoUp == 1 ? 0f : timeAnimRiverUp);
			}

			Game.game3D.btns [pathesParams.left.nextSlotID].linkedToStart = true;
			Game.game3D.btns [pathesParams.left.nextSlotID].CheckLinked ();
			Game.game3D.btns [pathesParams.left.nextSlotID].SetColor ();
		}

		//BOTTOM
		if (pathesParams.bottom.nextSlotID >= 0 && pathesParams.bottom.nextSlotID < Game.game3D.btns.Count && pathesParams.bottom.pathOpened && Game.game3D.btns[pathesParams.bottom.nextSlotID].pathesParams.top.pathOpened) {
			switch (Game.Instance.gameMode)
			{
				case GameMode.Classic:
					if(Game.game3D.btns [pathesParams.bottom.nextSlotID].SpType == SlotSpType.End)
					{
						Game.Instance.NbConnected++;
					}
					break;
				case GameMode.Colors:
					for (int i = 0; i < pathesParams.bottom.sourcesLinked.Count; i++) {
						if(!Game.game3D.btns[pathesParams.bottom.nextSlotID].pathesParams.top.sourcesLinked.Contains(pathesParams.bottom.sourcesLinked[i]))
						{
							Game.game3D.btns [pathesParams.bottom.nextSlotID].pathesParams.top.sourcesLinked.Add (pathesParams.bottom.sourcesLinked [i]);
						}

						if (Game.game3D.btns [pathesParams.bottom.nextSlotID].SpType == SlotSpType.Empty) {
							if (Game.game3D.btns [pathesParams.bottom.nextSlotID].pathesParams.left.pathOpened && !Game.game3D.btns [pathesParams.bottom.nextSlotID].pathesParams.left.sourcesLinked.Contains (pathesParams.bottom.sourcesLinked [i])) {
								Game.game3D.btns [pathesParams.bottom.nextSlotID].pathesParams.left.sourcesLinked.Add (pathesParams.bottom.sourcesLinked [i]);
							}
							if (Game.game3D.btns [pathesParams.bottom.nextSlotID].pathesParams.bottom.pathOpened && !Game.game3D.btns [pathesParams.bottom.nextSlotID].pathesParams.bottom.sourcesLinked.Contains (pathesParams.bottom.sourcesLinked [i])) {
								Game.game3D.btns [pathesParams.bottom.nextSlotID].pathesParams.bottom.sourcesLinked.Add (pathesParams.bottom.sourcesLinked [i]);
							}
							if (Game.game3D.btns [pathesParams.bottom.nextSlotID].pathesParams.right.pathOpened && !Game.game3D.btns [pathesParams.bottom.nextSlotID].pathesParams.right.sourcesLinked.Contains (pathesParams.bottom.sourcesLinked [i])) {
								Game.game3D.btns [pathesParams.bottom.nextSlotID].pathesParams.right.sourcesLinked.Add (pathesParams.bottom.sourcesLinked [i]);
							}
						}

						if (!Game.game3D.btns [pathesParams.bottom.nextSlotID].sourcesLinked.Contains (pathesParams.bottom.sourcesLinked [i])) {
							Game.game3D.btns [pathesParams.bottom.nextSlotID].sourcesLinked.Add (pathesParams.bottom.sourcesLinked [i]);
						}
					}
					alreadyChecked = true;
					break;
			}
			if (!Game.game3D.btns [pathesParams.bottom.nextSlotID].alreadyChecked) {
				Game.game3D.btns [pathesParams.bottom.nextSlotID].connectFrom = Dir.Top;
				Game.game3D.btns [pathesParams.bottom.nextSlotID].delayAnimRiver = delayAnimRiver + (SpType == SlotSpType.Start || lastGoUp == 1 ? 0f : timeAnimRiverUp);
			}

			Game.game3D.btns [pathesParams.bottom.nextSlotID].linkedToStart = true;
			Game.game3D.btns [pathesParams.bottom.nextSlotID].CheckLinked ();
			Game.game3D.btns [pathesParams.bottom.nextSlotID].SetColor ();
		}

		//RIGHT
		if (pathesParams.right.nextSlotID >= 0 && pathesParams.right.nextSlotID < Game.game3D.btns.Count && pathesParams.right.pathOpened && Game.game3D.btns[pathesParams.right.nextSlotID].pathesParams.left.pathOpened) {
			switch (Game.Instance.gameMode)
			{
				case GameMode.Classic:
					if(Game.game3D.btns [pathesParams.right.nextSlotID].SpType == SlotSpType.End)
					{
						Game.Instance.NbConnected++;
					}
					break;
				case GameMode.Colors:
					for (int i = 0; i < pathesParams.right.sourcesLinked.Count; i++) {
						if(!Game.game3D.btns[pathesParams.right.nextSlotID].pathesParams.left.sourcesLinked.Contains(pathesParams.right.sourcesLinked[i]))
						{
							Game.game3D.btns [pathesParams.right.nextSlotID].pathesParams.left.sourcesLinked.Add (pathesParams.right.sourcesLinked [i]);
						}

						if (Game.game3D.btns [pathesParams.right.nextSlotID].SpType == SlotSpType.Empty) {
							if (Game.game3D.btns [pathesParams.right.nextSlotID].pathesParams.top.pathOpened && !Game.game3D.btns [pathesParams.right.nextSlotID].pathesParams.top.sourcesLinked.Contains (pathesParams.right.sourcesLinked [i])) {
								Game.game3D.btns [pathesParams.right.nextSlotID].pathesParams.top.sourcesLinked.Add (pathesParams.right.sourcesLinked [i]);
							}
							if (Game.game3D.btns [pathesParams.right.nextSlotID].pathesParams.bottom.pathOpened && !Game.game3D.btns [pathesParams.right.nextSlotID].pathesParams.bottom.sourcesLinked.Contains (pathesParams.right.sourcesLinked [i])) {
								Game.game3D.btns [pathesParams.right.nextSlotID].pathesParams.bottom.sourcesLinked.Add (pathesParams.right.sourcesLinked [i]);
							}
							if (Game.game3D.btns [pathesParams.right.nextSlotID].pathesParams.right.pathOpened && !Game.game3D.btns [pathesParams.right.nextSlotID].pathesParams.right.sourcesLinked.Contains (pathesParams.right.sourcesLinked [i])) {
								Game.game3D.btns [pathesParams.right.nextSlotID].pathesParams.right.sourcesLinked.Add (pathesParams.right.sourcesLinked [i]);
							}
						}

						if (!Game.game3D.btns [pathesParams.right.nextSlotID].sourcesLinked.Contains (pathesParams.right.sourcesLinked [i])) {
							Game.game3D.btns [pathesParams.right.nextSlotID].sourcesLinked.Add (pathesParams.right.sourcesLinked [i]);
						}
					}
					alreadyChecked = true;
					break;
			}
			if (!Game.game3D.btns [pathesParams.right.nextSlotID].alreadyChecked) {
				Game.game3D.btns [pathesParams.right.nextSlotID].connectFrom = Dir.Left;
				Game.game3D.btns [pathesParams.right.nextSlotID].delayAnimRiver = delayAnimRiver + (SpType == SlotSpType.Start || lastGoUp == 1 ? 0f : timeAnimRiverUp);
			}

			Game.game3D.btns [pathesParams.right.nextSlotID].linkedToStart = true;
			Game.game3D.btns [pathesParams.right.nextSlotID].CheckLinked ();
			Game.game3D.btns [pathesParams.right.nextSlotID].SetColor ();
		}

		// Keeps in Game3D.timeAnimRivers the largest fill delay seen, the latest time any river in
		// the flood starts filling.
		float curTimeAnim = delayAnimRiver + (SpType == SlotSpType.Start || lastGoUp == 1 ? 0f : timeAnimRiverUp);
		if (curTimeAnim > Game3D.timeAnimRivers) {
			Game3D.timeAnimRivers = curTimeAnim;
		}
	}

	/// <summary>
	/// Mixes the sources on one side into a SlotTargetColor, stores it as that side's pathColor and
	/// returns it as a Color. One source gives its own colour; two or more mix by
	/// Game.Instance.typeColor: entries 0 and 1 give Violet, 1 and 2 Vert, 0 and 2 Orange, all
	/// three Blanc. A set that matches no rule falls back to the first source's colour, and no
	/// sources give None.
	/// </summary>
	public Color checkColorLinked2(Dir dir)
	{
		SlotTargetColor checkedColor = SlotTargetColor.None;

		List<BtnSlot3D> curList = null;
		switch (dir) {
		case Dir.Top:
			curList = pathesParams.top.sourcesLinked;
			break;
		case Dir.Left:
			curList = pathesParams.left.sourcesLinked;
			break;
		case Dir.Bottom:
			curList = pathesParams.bottom.sourcesLinked;
			break;
		case Dir.Right:
			curList = pathesParams.right.sourcesLinked;
			break;
		}
		if (curList.Count == 1) {
			checkedColor = ConvertColorToEnum (curList [0].sourceColor);
		} else if (curList.Count == 2) {
			List<Color> curColor = new List<Color> ();
			for (int i = 0; i < curList.Count; i++) {
				curColor.Add (curList [i].sourceColor);
			}
			if (curColor.Contains (Game.Instance.typeColor [0]) && curColor.Contains (Game.Instance.typeColor [1])) {
				checkedColor = SlotTargetColor.Violet;
			} else if (curColor.Contains (Game.Instance.typeColor [1]) && curColor.Contains (Game.Instance.typeColor [2])) {
				checkedColor = SlotTargetColor.Vert;
			} else if (curColor.Contains (Game.Instance.typeColor [0]) && curColor.Contains (Game.Instance.typeColor [2])) {
				checkedColor = SlotTargetColor.Orange;
			} else {
				checkedColor = ConvertColorToEnum (curList [0].sourceColor);
			}
		} else if (curList.Count >= 3) {
			List<Color> curColor = new List<Color> ();
			for (int i = 0; i < curList.Count; i++) {
				curColor.Add (curList [i].sourceColor);
			}
			if (curColor.Contains (Game.Instance.typeColor [0]) && curColor.Contains (Game.Instance.typeColor [1]) && curColor.Contains (Game.Instance.typeColor [2])) {
				checkedColor = SlotTargetColor.Blanc;
			} else if (curColor.Contains (Game.Instance.typeColor [0]) && curColor.Contains (Game.Instance.typeColor [1]) && !curColor.Contains (Game.Instance.typeColor[2])) {
				checkedColor = SlotTargetColor.Violet;
			} else if (curColor.Contains (Game.Instance.typeColor [1]) && curColor.Contains (Game.Instance.typeColor [2])  && !curColor.Contains (Game.Instance.typeColor[0])) {
				checkedColor = SlotTargetColor.Vert;
			} else if (curColor.Contains (Game.Instance.typeColor [0]) && curColor.Contains (Game.Instance.typeColor [2])  && !curColor.Contains (Game.Instance.typeColor[1])) {
				checkedColor = SlotTargetColor.Orange;
			} else {
				checkedColor = ConvertColorToEnum (curList [0].sourceColor);
			}
		} else {
			checkedColor = SlotTargetColor.None;
		}

		switch (dir) {
		case Dir.Top:
			pathesParams.top.pathColor = checkedColor;
			break;
		case Dir.Left:
			pathesParams.left.pathColor = checkedColor;
			break;
		case Dir.Bottom:
			pathesParams.bottom.pathColor = checkedColor;
			break;
		case Dir.Right:
			pathesParams.right.pathColor = checkedColor;
			break;
		}

		return ConvertEnumToColor (checkedColor);
	}

	/// <summary>
	/// On a Start tile, makes each open side carry this tile as a source with mainColor, and clears
	/// source and colour from closed sides. An open side that already lists this tile is left as it
	/// is.
	/// </summary>
	public void SetStartColor()
	{
		if (pathesParams.top.pathOpened && !pathesParams.top.sourcesLinked.Contains (this)) {
			pathesParams.top.sourcesLinked.Add (this);
			pathesParams.top.pathColor = mainColor;
		} else if (!pathesParams.top.pathOpened) {
			pathesParams.top.sourcesLinked.Clear ();
			pathesParams.top.pathColor = SlotTargetColor.None;
		}
		if (pathesParams.left.pathOpened && !pathesParams.left.sourcesLinked.Contains (this)) {
			pathesParams.left.sourcesLinked.Add (this);
			pathesParams.left.pathColor = mainColor;
		} else if (!pathesParams.left.pathOpened) {
			pathesParams.left.sourcesLinked.Clear ();
			pathesParams.left.pathColor = SlotTargetColor.None;
		}
		if (pathesParams.bottom.pathOpened && !pathesParams.bottom.sourcesLinked.Contains (this)) {
			pathesParams.bottom.sourcesLinked.Add (this);
			pathesParams.bottom.pathColor = mainColor;
		} else if (!pathesParams.bottom.pathOpened) {
			pathesParams.bottom.sourcesLinked.Clear ();
			pathesParams.bottom.pathColor = SlotTargetColor.None;
		}
		if (pathesParams.right.pathOpened && !pathesParams.right.sourcesLinked.Contains (this)) {
			pathesParams.right.sourcesLinked.Add (this);
			pathesParams.right.pathColor = mainColor;
		} else if (!pathesParams.right.pathOpened) {
			pathesParams.right.sourcesLinked.Clear ();
			pathesParams.right.pathColor = SlotTargetColor.None;
		}
	}

	/// <summary>
	/// With Game.Instance.generateRandom, derives the target's mainColor from the pathColor
	/// arriving on each open side's neighbour, ignoring None and repeats; otherwise mainColor is
	/// kept. Then targetColor and the target and circle materials follow mainColor.
	/// </summary>
	public void SetTargetColor()
	{
		if (Game.Instance.generateRandom) {
			List<SlotTargetColor> possibleColors = new List<SlotTargetColor> ();

			if (pathesParams.top.pathOpened && pathesParams.top.nextSlotID >= 0 && !possibleColors.Contains (Game.game3D.btns [pathesParams.top.nextSlotID].pathesParams.bottom.pathColor) && Game.game3D.btns [pathesParams.top.nextSlotID].pathesParams.bottom.pathColor != SlotTargetColor.None) {
				possibleColors.Add (Game.game3D.btns [pathesParams.top.nextSlotID].pathesParams.bottom.pathColor);
			}
			if (pathesParams.left.pathOpened && pathesParams.left.nextSlotID >= 0 && !possibleColors.Contains (Game.game3D.btns [pathesParams.left.nextSlotID].pathesParams.right.pathColor) && Game.game3D.btns [pathesParams.left.nextSlotID].pathesParams.right.pathColor != SlotTargetColor.None) {
				possibleColors.Add (Game.game3D.btns [pathesParams.left.nextSlotID].pathesParams.right.pathColor);
			}
			if (pathesParams.bottom.pathOpened && pathesParams.bottom.nextSlotID >= 0 && !possibleColors.Contains (Game.game3D.btns [pathesParams.bottom.nextSlotID].pathesParams.top.pathColor) && Game.game3D.btns [pathesParams.bottom.nextSlotID].pathesParams.top.pathColor != SlotTargetColor.None) {
				possibleColors.Add (Game.game3D.btns [pathesParams.bottom.nextSlotID].pathesParams.top.pathColor);
			}
			if (pathesParams.right.pathOpened && pathesParams.right.nextSlotID >= 0 && !possibleColors.Contains (Game.game3D.btns [pathesParams.right.nextSlotID].pathesParams.left.pathColor) && Game.game3D.btns [pathesParams.right.nextSlotID].pathesParams.left.pathColor != SlotTargetColor.None) {
				possibleColors.Add (Game.game3D.btns [pathesParams.right.nextSlotID].pathesParams.left.pathColor);
			}

			// Mix rules: Rouge with Bleu gives Violet, Bleu with Jaune Vert, Rouge with Jaune
			// Orange; a mix with its parts stays that mix; sets matching none of these give Blanc.
			// Example: Vert and Rouge match no rule and give Blanc. No colour at all gives None.
			if (possibleColors.Count == 1) {
				mainColor = possibleColors [0];
			} else if (possibleColors.Count == 2) {
				if (possibleColors.Contains (SlotTargetColor.Rouge) && possibleColors.Contains (SlotTargetColor.Bleu)) {
					mainColor = SlotTargetColor.Violet;
				} else if (possibleColors.Contains (SlotTargetColor.Bleu) && possibleColors.Contains (SlotTargetColor.Jaune)) {
					mainColor = SlotTargetColor.Vert;
				} else if (possibleColors.Contains (SlotTargetColor.Rouge) && possibleColors.Contains (SlotTargetColor.Jaune)) {
					mainColor = SlotTargetColor.Orange;
				} else {
					if (possibleColors.Contains (SlotTargetColor.Violet) && (possibleColors.Contains (SlotTargetColor.Rouge) || possibleColors.Contains (SlotTargetColor.Bleu))) {
						mainColor = SlotTargetColor.Violet;
					} else if (possibleColors.Contains (SlotTargetColor.Vert) && (possibleColors.Contains (SlotTargetColor.Bleu) || possibleColors.Contains (SlotTargetColor.Jaune))) {
						mainColor = SlotTargetColor.Vert;
					} else if (possibleColors.Contains (SlotTargetColor.Orange) && (possibleColors.Contains (SlotTargetColor.Rouge) || possibleColors.Contains (SlotTargetColor.Jaune))) {
						mainColor = SlotTargetColor.Orange;
					} else {
						mainColor = SlotTargetColor.Blanc;
					}
				}
			} else if (possibleColors.Count >= 3) {
				if (possibleColors.Contains (SlotTargetColor.Violet) && possibleColors.Contains (SlotTargetColor.Rouge) && possibleColors.Contains (SlotTargetColor.Bleu)) {
					mainColor = SlotTargetColor.Violet;
				} else if (possibleColors.Contains (SlotTargetColor.Vert) && possibleColors.Contains (SlotTargetColor.Bleu) && possibleColors.Contains (SlotTargetColor.Jaune)) {
					mainColor = SlotTargetColor.Vert;
				} else if (possibleColors.Contains (SlotTargetColor.Orange) && possibleColors.Contains (SlotTargetColor.Rouge) && possibleColors.Contains (SlotTargetColor.Jaune)) {
					mainColor = SlotTargetColor.Orange;
				} else {
					mainColor = SlotTargetColor.Blanc;
				}
			} else {
				mainColor = SlotTargetColor.None;
			}
		}
		targetColor = ConvertEnumToColor (mainColor);

		targetCircle.material = target.material = targetsMat [(int)mainColor];
	}

	/// <summary>
	/// Updates this tile's river after a link check. Classic mode fills it when linkedToStart and
	/// drains it otherwise; Colors mode also works out the mixed colour arriving and, on End tiles,
	/// whether the target is met.
	/// </summary>
	public override void SetColor()
	{
		switch (Game.Instance.gameMode) {
			case GameMode.Classic:
				if (linkedToStart) {
					// Start tiles, solution display and the first tutorial step snap to full with
					// no animation.
					if (SpType == SlotSpType.Start || Game.Instance.solution || Game.Instance.firstStepTuto) {
						river.material.SetFloat ("_DissolveAmount", 1f);
						lastGoUp = 1;
					} else {
						// A new fill starts when none is running, or replaces a running drain; a
						// running fill is left alone. CanPlayAnimRiver may refuse and set the
						// level at once instead.
						if (animRiver == null) {
							if (CanPlayAnimRiver (true)) {
								StartCoroutine (animRiver = AnimRiver (true));
							}
						} else if (animateRiverForUp != 1) {
							if (CanPlayAnimRiver (true)) {
								StopCoroutine (animRiver);
								animRiver = null;
								StartCoroutine (animRiver = AnimRiver (true));
							}
						}
					}
				} else {
					if (animRiver == null) {
						if (CanPlayAnimRiver (false)) {
							StartCoroutine (animRiver = AnimRiver (false));
						}
					} else if (animateRiverForUp != 0) {
						if (CanPlayAnimRiver (false)) {
							StopCoroutine (animRiver);
							animRiver = null;
							StartCoroutine (animRiver = AnimRiver (false));
						}
					}
				}
			break;
			case GameMode.Colors:
				// End tiles keep recomputing their target colour until Game.targetColorsReady is
				// set.
				if (SpType == SlotSpType.End && !Game.targetColorsReady) {
					SetTargetColor ();
				}

				if (linkedToStart) {
					SlotTargetColor tempSlotColor = SlotTargetColor.None;
					List<SlotTargetColor> curPossibleColors = new List<SlotTargetColor> ();

					// The call in each condition runs checkColorLinked2 for every open side with
					// sources, so each such side's pathColor is refreshed even when its colour is
					// already listed.
					if (pathesParams.top.pathOpened && pathesParams.top.sourcesLinked.Count > 0 && !curPossibleColors.Contains (ConvertColorToEnum (checkColorLinked2 (Dir.Top)))) {
						curPossibleColors.Add (ConvertColorToEnum (checkColorLinked2 (Dir.Top)));
					}
					if (pathesParams.left.pathOpened && pathesParams.left.sourcesLinked.Count > 0 && !curPossibleColors.Contains (ConvertColorToEnum (checkColorLinked2 (Dir.Left)))) {
						curPossibleColors.Add (ConvertColorToEnum (checkColorLinked2 (Dir.Left)));
					}
					if (pathesParams.bottom.pathOpened && pathesParams.bottom.sourcesLinked.Count > 0 && !curPossibleColors.Contains (ConvertColorToEnum (checkColorLinked2 (Dir.Bottom)))) {
						curPossibleColors.Add (ConvertColorToEnum (checkColorLinked2 (Dir.Bottom)));
					}
					if (pathesParams.right.pathOpened && pathesParams.right.sourcesLinked.Count > 0 && !curPossibleColors.Contains (ConvertColorToEnum (checkColorLinked2 (Dir.Right)))) {
						curPossibleColors.Add (ConvertColorToEnum (checkColorLinked2 (Dir.Right)));
					}

					// Same mix rules as SetTargetColor, applied to the colours arriving on this
					// tile's sides.
					if (curPossibleColors.Count == 1) {
						tempSlotColor = curPossibleColors [0];
					} else if (curPossibleColors.Count == 2) {
						if (curPossibleColors.Contains (SlotTargetColor.Rouge) && curPossibleColors.Contains (SlotTargetColor.Bleu)) {
							tempSlotColor = SlotTargetColor.Violet;
						} else if (curPossibleColors.Contains (SlotTargetColor.Bleu) && curPossibleColors.Contains (SlotTargetColor.Jaune)) {
							tempSlotColor = SlotTargetColor.Vert;
						} else if (curPossibleColors.Contains (SlotTargetColor.Rouge) && curPossibleColors.Contains (SlotTargetColor.Jaune)) {
							tempSlotColor = SlotTargetColor.Orange;
						} else {
							if (curPossibleColors.Contains (SlotTargetColor.Violet) && (curPossibleColors.Contains (SlotTargetColor.Rouge) || curPossibleColors.Contains (SlotTargetColor.Bleu))) {
								tempSlotColor = SlotTargetColor.Violet;
							} else if (curPossibleColors.Contains (SlotTargetColor.Vert) && (curPossibleColors.Contains (SlotTargetColor.Bleu) || curPossibleColors.Contains (SlotTargetColor.Jaune))) {
								tempSlotColor = SlotTargetColor.Vert;
							} else if (curPossibleColors.Contains (SlotTargetColor.Orange) && (curPossibleColors.Contains (SlotTargetColor.Rouge) || curPossibleColors.Contains (SlotTargetColor.Jaune))) {
								tempSlotColor = SlotTargetColor.Orange;
							} else {
								tempSlotColor = SlotTargetColor.Blanc;
							}
						}
					} else if (curPossibleColors.Count >= 3) {
						if (curPossibleColors.Contains (SlotTargetColor.Violet) && curPossibleColors.Contains (SlotTargetColor.Rouge) && curPossibleColors.Contains (SlotTargetColor.Bleu)) {
							tempSlotColor = SlotTargetColor.Violet;
						} else if (curPossibleColors.Contains (SlotTargetColor.Vert) && curPossibleColors.Contains (SlotTargetColor.Bleu) && curPossibleColors.Contains (SlotTargetColor.Jaune)) {
							tempSlotColor = SlotTargetColor.Vert;
						} else if (curPossibleColors.Contains (SlotTargetColor.Orange) && curPossibleColors.Contains (SlotTargetColor.Rouge) && curPossibleColors.Contains (SlotTargetColor.Jaune)) {
							tempSlotColor = SlotTargetColor.Orange;
						} else {
							tempSlotColor = SlotTargetColor.Blanc;
						}
					} else {
						tempSlotColor = SlotTargetColor.None;
					}

					Color checkedColor;

					// Snapped tiles show their own mainColor rather than the mix.
					if (SpType == SlotSpType.Start || Game.Instance.solution || Game.Instance.firstStepTuto) {
						river.material.SetFloat ("_DissolveAmount", 1f);
						lastGoUp = 1;

						river.material.SetColor ("_Color", ConvertEnumToColor (mainColor));

						checkedColor = river.material.GetColor ("_Color");
					} else {
						checkedColor = ConvertEnumToColor (tempSlotColor);

						// No colour arriving drains the river; isParticular forces a restart even
						// in the same direction, so the half or full level is recomputed.
						if (tempSlotColor == SlotTargetColor.None) {
							if (animRiver == null) {
								if (CanPlayAnimRiver (false)) {
									StartCoroutine (animRiver = AnimRiver (false));
								}
							} else if (animateRiverForUp != 0 || isParticular) {
								if (CanPlayAnimRiver (false)) {
									StopCoroutine (animRiver);
									animRiver = null;
									StartCoroutine (animRiver = AnimRiver (false));
								}
							}
						} else {
							// A colour arriving fills the river, then fades its colour; a running
							// fade is replaced only if it heads for a different colour.
							if (animRiver == null) {
								if (CanPlayAnimRiver (true)) {
									StartCoroutine (animRiver = AnimRiver (true));
								}
							} else if (animateRiverForUp != 1 || isParticular) {
								if (CanPlayAnimRiver (true)) {
									StopCoroutine (animRiver);
									animRiver = null;
									StartCoroutine (animRiver = AnimRiver (true));
								}
							}

							if (CanPlayAnimRiverColor (checkedColor)) {
								if (animColor != null && targetRiverColoAnim != checkedColor) {
									StopCoroutine (animColor);
									animColor = null;
								}
								if (animColor == null) {
									targetRiverColoAnim = checkedColor;
									StartCoroutine (animColor = AnimRiverColor (targetRiverColoAnim));
								}
							}
						}
					}

					// nbPath counts this End tile's open sides.
					if (SpType == SlotSpType.End) {
						nbPath = 0;

						if (pathesParams.top.pathOpened) {
							nbPath++;
						}
						if (pathesParams.left.pathOpened) {
							nbPath++;
						}
						if (pathesParams.bottom.pathOpened) {
							nbPath++;
						}
						if (pathesParams.right.pathOpened) {
							nbPath++;
						}

						nbColorChecked++;

						// Counts the target as solved once: the mix must equal targetColor and
						// every open side must carry a part of it. Example: target Violet with
						// sides Rouge and Bleu passes; a Jaune side would fail it.
						if (!colorChecked && checkedColor == targetColor) {
							int nbColoredPathes = 0;

							if (pathesParams.top.pathOpened && isPartOfTargetColor(pathesParams.top.pathColor)) {
								nbColoredPathes++;
							} if (pathesParams.left.pathOpened && isPartOfTargetColor(pathesParams.left.pathColor)) {
								nbColoredPathes++;
							} if (pathesParams.bottom.pathOpened && isPartOfTargetColor(pathesParams.bottom.pathColor)) {
								nbColoredPathes++;
							} if (pathesParams.right.pathOpened && isPartOfTargetColor(pathesParams.right.pathColor)) {
								nbColoredPathes++;
							}

							if (nbColoredPathes == nbPath) {
								Game.Instance.NbConnected++;
								colorChecked = true;
							}
						}

						// lastColorChecked records the mix on every pass where it changed once
						// nbColorChecked reaches nbPath, and on any pass while nbColorChecked is
						// still below nbPath.
						if (tempSlotColor != lastColorChecked && nbColorChecked >= nbPath) {
							List<SlotTargetColor> curColors = new List<SlotTargetColor> ();
							if (pathesParams.top.pathOpened && pathesParams.top.nextSlotID >= 0 && Game.game3D.btns [pathesParams.top.nextSlotID].pathesParams.bottom.pathOpened) {
								curColors.Add (pathesParams.top.pathColor);
							}
							if (pathesParams.left.pathOpened && pathesParams.left.nextSlotID >= 0 && Game.game3D.btns [pathesParams.left.nextSlotID].pathesParams.right.pathOpened) {
								curColors.Add (pathesParams.left.pathColor);
							}
							if (pathesParams.bottom.pathOpened && pathesParams.bottom.nextSlotID >= 0 && Game.game3D.btns [pathesParams.bottom.nextSlotID].pathesParams.top.pathOpened) {
								curColors.Add (pathesParams.bottom.pathColor);
							}
							if (pathesParams.right.pathOpened && pathesParams.right.nextSlotID >= 0 && Game.game3D.btns [pathesParams.right.nextSlotID].pathesParams.left.pathOpened) {
								curColors.Add (pathesParams.right.pathColor);
							}

							lastColorChecked = tempSlotColor;
						} else if (nbColorChecked < nbPath) {
							lastColorChecked = tempSlotColor;
						}
					}
				} else {
					// Unlinked tiles forget their last mix and drain.
					lastColorChecked = SlotTargetColor.None;
					if (animRiver == null) {
						if (CanPlayAnimRiver (false)) {
							StartCoroutine (animRiver = AnimRiver (false));
						}
					} else if (animateRiverForUp != 0 || isParticular) {
						if (CanPlayAnimRiver (false)) {
							StopCoroutine (animRiver);
							animRiver = null;
							StartCoroutine (animRiver = AnimRiver (false));
						}
					}
				}
			break;
		}
	}

	/// <summary>
	/// Grows the target of an End tile when solved and shrinks it otherwise. Classic needs only
	/// linkedToStart; Colors also needs the river colour to equal targetColor and every open side
	/// to carry part of mainColor.
	/// </summary>
	public void CheckTargetReady()
	{
		if (SpType != SlotSpType.End) {
			return;
		}

		bool toBig = false;
		switch (Game.Instance.gameMode) {
			case GameMode.Classic:
				toBig = linkedToStart;
				break;
			case GameMode.Colors:
				// While a colour fade runs, its destination counts instead of the half-faded
				// material colour; Color.black marks that no fade is running.
				bool checkcolor = (targetRiverColoAnim != Color.black ? targetRiverColoAnim == targetColor : river.material.GetColor ("_Color") == targetColor);
				bool checkRivers = false;

				int nbColoredPathes = 0;

				if (pathesParams.top.pathOpened && isPartOfTargetColor(pathesParams.top.pathColor)) {
					nbColoredPathes++;
				} if (pathesParams.left.pathOpened && isPartOfTargetColor(pathesParams.left.pathColor)) {
					nbColoredPathes++;
				} if (pathesParams.bottom.pathOpened && isPartOfTargetColor(pathesParams.bottom.pathColor)) {
					nbColoredPathes++;
				} if (pathesParams.right.pathOpened && isPartOfTargetColor(pathesParams.right.pathColor)) {
					nbColoredPathes++;
				}

				if (nbColoredPathes == nbPath) {
					checkRivers = true;
				}

				toBig = checkcolor && linkedToStart && checkRivers;
				break;
		}

		// The scale animation restarts only when the target is not already within 0.1 of the
		// wanted scale.
		if (CanPlayAnimScale (toBig)) {
			if (animTarget != null) {
				StopCoroutine (animTarget);
				animTarget = null;
			}
			StartCoroutine (animTarget = AnimScale (toBig));
		}
	}

	/// <summary>
	/// Tells whether a side colour fits this End tile's mainColor: a plain colour accepts only
	/// itself, Violet accepts Rouge, Bleu and Violet, Vert accepts Jaune, Bleu and Vert, Orange
	/// accepts Rouge, Jaune and Orange, Blanc accepts any colour but None, and None accepts
	/// nothing.
	/// </summary>
	bool isPartOfTargetColor(SlotTargetColor color)
	{
		switch (mainColor) {
			case SlotTargetColor.None:
				return false;
			case SlotTargetColor.Rouge:
				if (color != SlotTargetColor.Rouge) {
					return false;
				}
				return true;
			case SlotTargetColor.Bleu:
				if (color != SlotTargetColor.Bleu) {
					return false;
				}
				return true;
			case SlotTargetColor.Jaune:
				if (color != SlotTargetColor.Jaune) {
					return false;
				}
				return true;
			case SlotTargetColor.Violet:
				if (color != SlotTargetColor.Rouge && color != SlotTargetColor.Bleu && color != SlotTargetColor.Violet) {
					return false;
				}
				return true;
			case SlotTargetColor.Vert:
				if (color != SlotTargetColor.Jaune && color != SlotTargetColor.Bleu && color != SlotTargetColor.Vert) {
					return false;
				}
				return true;
			case SlotTargetColor.Orange:
				if (color != SlotTargetColor.Rouge && color != SlotTargetColor.Jaune && color != SlotTargetColor.Orange) {
					return false;
				}
				return true;
			case SlotTargetColor.Blanc:
				if (color == SlotTargetColor.None) {
					return false;
				}
				return true;
		}
		return false;
	}

	/// <summary>
	/// False when there is no target or its parent is already within 0.1 of the scale for goBig.
	/// </summary>
	bool CanPlayAnimScale(bool goBig = false)
	{
		if (target == null) {
			return false;
		}

		Vector3 fromScale = target.transform.parent.localScale;

		Vector3 toScale = (goBig ? Vector3.one : scaleMin);

		if (Vector3.Distance (fromScale, toScale) < 0.1f) {
			return false;
		}

		return true;
	}

	/// <summary>
	/// Decides whether AnimRiver should run; when it returns false it has already set
	/// _DissolveAmount to the end level and recorded the direction, so the caller just skips the
	/// coroutine. It also sets toAnimRiver, read by AnimRiver.
	/// </summary>
	bool CanPlayAnimRiver(bool goUp = false)
	{
		float curAnimState = river.material.GetFloat ("_DissolveAmount");
		float toAnimState = (goUp ? 1 : 0);
		bool res = false;

		// A particular tile fills only to 0.5 while any of its open sides has no colour yet, and
		// its shader angle is set here.
		if (goUp && isParticular) {
			if ((pathesParams.top.pathOpened && pathesParams.top.pathColor == SlotTargetColor.None) || (pathesParams.right.pathOpened && pathesParams.right.pathColor == SlotTargetColor.None) || (pathesParams.bottom.pathOpened && pathesParams.bottom.pathColor == SlotTargetColor.None) || (pathesParams.left.pathOpened && pathesParams.left.pathColor == SlotTargetColor.None)) {
				toAnimState = 0.5f;
			}

			// During a turn, curAngleY still holds the old angle, so the +90 (+270, a quarter back,
			// for a reverse turn, which leaves waitTurns at 0) predicts where the path will end up.
			float tAngle = (isAnimate ? curAngleY + (waitTurns > 0 ? 90f : 270f) : curAngleY);
			SwitchAngleRiver (curAnimState, tAngle);
		}
		toAnimRiver = toAnimState;

		// A request in the direction already running or reached is refused, except on particular
		// tiles whose end level may change.
		if (!isParticular && ((goUp && animateRiverForUp == 1) || (!goUp && animateRiverForUp == 0))) {
			res = false;
		} else if (riverMove) {
			if (river == null) {
				res = false;
			} else {
				res = true;
			}
		} else {
			res = false;
		}

		// Refused requests jump straight to the end level.
		if (!res) {
			animateRiverForUp = (goUp ? 1 : 0);
			lastGoUp = (goUp ? 1 : 0);

			if (river != null) {
				river.material.SetFloat ("_DissolveAmount", toAnimState);
			}
		}

		return res;
	}

	/// <summary>
	/// Here targetColor is the parameter, not the field. Returns true only when colour fading is on
	/// and the river's current _Color differs; otherwise it sets the colour at once.
	/// </summary>
	bool CanPlayAnimRiverColor(Color targetColor)
	{
		bool res = false;
		if (riverColorLerp) {
			if (river != null) {
				currentRiverColor = river.material.GetColor("_Color");
				if (targetColor != currentRiverColor) {
					res = true;
				} else {
					res = false;
				}
			} else {
				res = false;
			}
		} else {
			res = false;
		}

		if (!res) {
			if (river != null) {
				river.material.SetColor ("_Color", targetColor);
			}
		}

		return res;
	}

	/// <summary>
	/// Scales the target's parent from its current scale to Vector3.one or scaleMin over
	/// timeAnimScale seconds. Growing first waits until the river is full, then updates the
	/// mixed-colour counters in Prefs, plays the sound and starts the particles tinted with the
	/// highlight colour; shrinking stops them and Game.game3D.goodJobFX.
	/// </summary>
	IEnumerator AnimScale(bool goBig = false)
	{
		yield return new WaitForEndOfFrame ();

		Vector3 fromScale = target.transform.parent.localScale;

		Vector3 toScale = (goBig ? Vector3.one : scaleMin);

		if (goBig) {
			while(river.material.GetFloat("_DissolveAmount") < 1f)
			{
				yield return 0;
			}

			// Orange, Vert, Violet and Blanc count as mixed targets; Blanc is also counted in its
			// own three-colour counter.
			if (mainColor == SlotTargetColor.Orange || mainColor == SlotTargetColor.Vert || mainColor == SlotTargetColor.Violet || mainColor == SlotTargetColor.Blanc) {
				Prefs.Instance.pref_nbMixColorsForTarget.val++;
			}
			if (mainColor == SlotTargetColor.Blanc) {
				Prefs.Instance.pref_nbMix3ColorsForTarget.val++;
			}

			if (Sounds.Instance != null) {
				Sounds.Instance.PlaySound (SFX.Target);
			}

			ParticleSystem particCircle = targetFX [0];
			Color partCol = (Game.Instance.gameMode == GameMode.Classic ? baseMat.GetColor ("_Color_highlight") : target.material.GetColor ("_Color_highlight"));
			targetFX [1].startColor = partCol;
			particCircle.startColor = partCol;

			foreach (ParticleSystem partic in targetFX) {
				partic.Play ();
			}
		}
		else
		{
			if(Game.game3D.goodJobFX.isPlaying)
			{
				Game.game3D.goodJobFX.Stop ();
			}

			foreach (ParticleSystem partic in targetFX) {
				partic.Stop ();
			}
		}

		AnimationCurve curve = (goBig ? animScaleUpCurve : animScaleDownCurve);

		float lerp = 0f;
		while (lerp < 1f) {
			lerp += 1f / timeAnimScale * Time.deltaTime;

			target.transform.parent.localScale = fromScale + (toScale - fromScale) * curve.Evaluate(lerp);

			yield return 0;
		}

		animTarget = null;
	}

	/// <summary>
	/// Writes the shader _Angle as a fraction of a full turn: the inflow side gives Left 0, Bottom
	/// 0.25, Right 0.5, Top 0.75, and the river mesh's and the path's Y angles each add 0.25 per 90
	/// degrees, modulo 1. Example: inflow Top with river at 0 and path at 90 gives 0.75 + 0.25 = 1,
	/// written as 0. Angles that truncate to no multiple of 90 add nothing.
	/// </summary>
	void SwitchAngleRiver(float from, float t_pathAngleY)
	{
		float angle = 0f;
		switch (connectFrom) {
		case Dir.Top:
			angle = 0.75f;
			break;
		case Dir.Left:
			angle = 0f;
			break;
		case Dir.Bottom:
			angle = 0.25f;
			break;
		case Dir.Right:
			angle = 0.5f;
			break;
		}

		if ((int)river.transform.localEulerAngles.y%360 == 0) {
			angle = angle;
		} else if ((int)river.transform.localEulerAngles.y%360 == 90) {
			angle += 0.25f;
		} else if ((int)river.transform.localEulerAngles.y%360 == 180) {
			angle += 0.5f;
		} else if ((int)river.transform.localEulerAngles.y%360 == 270) {
			angle += 0.75f;
		}

		if ((int)t_pathAngleY%360 == 0) {
			angle = angle;
		} else if ((int)t_pathAngleY%360 == 90) {
			angle += 0.25f;
		} else if ((int)t_pathAngleY%360 == 180) {
			angle += 0.5f;
		} else if ((int)t_pathAngleY%360 == 270) {
			angle += 0.75f;
		}

		river.material.SetFloat ("_Angle", angle%1f);
	}

	/// <summary>
	/// Moves _DissolveAmount from its current value to toAnimRiver when filling or to 0 when
	/// draining, through the matching curve.
	/// </summary>
	IEnumerator AnimRiver(bool goUp = false)
	{
		float from = river.material.GetFloat ("_DissolveAmount");
		float to = (goUp ? toAnimRiver : 0);
		// Same angle prediction as in CanPlayAnimRiver, for a river that starts while a turn is
		// still animating.
		float t_pathAngleY = (isAnimate ? curAngleY + (waitTurns > 0 ? 90f : 270f) : curAngleY);

		animateRiverForUp = (goUp ? 1 : 0);

		if (goUp) {
			// Only a fill from empty waits delayAnimRiver, so a fill resuming after an interrupted
			// drain starts at once.
			if (from == 0) {
				yield return new WaitForSeconds (delayAnimRiver);
			}
			SwitchAngleRiver (from, t_pathAngleY);
		} else {
			float angle = 0f;
			switch(type)
			{
				case SlotType.Straight:
					angle = 0f;
					break;
				case SlotType.Curve:
					angle = 0f;
					break;
				case SlotType.Cross:
					angle = 0.75f;
					break;
				case SlotType.End:
					angle = 0.75f;
					break;
			}

			// The drain angle is reset from the type only when the river is at rest, so a drain
			// that cuts into a fill keeps the fill's angle.
			if (from == 0f || from == 1f) {
				river.material.SetFloat ("_Angle", angle % 1f);
			}
		}

		float lerp = 0f;
		AnimationCurve curve = (goUp ? animRiverCurveUp : animRiverCurveDown);

		float cur = from;

		float time = (goUp ? timeAnimRiverUp : timeAnimRiverDown);

		// A partial start shortens the time by the distance left. Example: going up from 0.6 with
		// timeAnimRiverUp 0.25 takes 0.25 × 0.4 = 0.1 s; going down from 0.6 with
		// timeAnimRiverDown 1 takes 0.6 s.
		if (from != 0 && from != 1) {
			float baseDist = 1f;
			float curDist = (goUp ? baseDist - from : from);
			time *= curDist;
		}

		while (lerp < 1f) {
			lerp += 1f / time * Time.deltaTime;

			cur = from + (to - from) * curve.Evaluate(lerp);

			river.material.SetFloat ("_DissolveAmount", cur);

			yield return 0;
		}

		// Clearing the handle tells SetColor no river animation is running.
		lastGoUp = (goUp ? 1 : 0);

		animRiver = null;
	}

	/// <summary>
	/// Fades the river _Color to targetColor over timeAnimColor seconds through animColorCurve,
	/// then resets targetRiverColoAnim to black and clears its handle so SetColor and
	/// CheckTargetReady see no fade in flight.
	/// </summary>
	IEnumerator AnimRiverColor(Color targetColor)
	{
		if (riverColorLerp) {
			Color from = river.material.GetColor ("_Color");
			Color to = targetColor;

			Color cur = from;

			float lerp = 0f;

			while (lerp < 1f) {
				lerp += 1f / timeAnimColor * Time.deltaTime;

				cur = from + (to - from) * animColorCurve.Evaluate(lerp);

				river.material.SetColor ("_Color", cur);

				yield return 0;
			}
		}

		targetRiverColoAnim = Color.black;

		animColor = null;
	}
}
