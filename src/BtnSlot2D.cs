/*
 * Implements a rotating pipe tile on a 2D UI grid, keeping per-side state in PathesParams2D. Init
 * opens the sides for the tile's shape in a base orientation that always includes the left side,
 * then applies random or given quarter turns. CheckNeighbours finds the neighbour index on each
 * side and adds border pieces where there is none. A click rotates the tile and asks Game.game2D
 * to recheck all links. CheckLinked then walks outward through pairs of facing open sides,
 * counting targets in Classic mode or carrying source lists in Colors mode. SetColor repaints each
 * visited tile and, for targets, tests whether the arriving colours match.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// One side of a tile. nextSlotID is the neighbour's index in Game.game2D.btns, or -1 where
/// SetBordures treats the side as a board edge. path is the image drawn for the side, or null.
/// pathColor is the colour last computed for the side. sourcesLinked lists the source tiles whose
/// flow has reached this side in Colors mode.
/// </summary>
[System.Serializable]
public class PathParam2D{
	public bool pathOpened;
	public int nextSlotID;
	public SlotTargetColor pathColor;
	public Image path;

	public List<BtnSlot2D> sourcesLinked = new List<BtnSlot2D>();
}

/// <summary>
/// The four sides of a tile. Turn moves only pathOpened and path between these slots; nextSlotID,
/// pathColor and sourcesLinked stay on their side, because they describe the neighbour and the flow
/// rather than the shape.
/// </summary>
[System.Serializable]
public class PathesParams2D{

	public PathParam2D top = new PathParam2D();
	public PathParam2D left = new PathParam2D();
	public PathParam2D bottom = new PathParam2D();
	public PathParam2D right = new PathParam2D();
}


/// <summary>
/// pathes holds the side images in the order top, left, bottom, right, as Init reads them.
/// SpSprites and SpSpritesColors are indexed by the SlotSpType value, and tr is the rotation tween
/// used for player turns.
/// </summary>
public class BtnSlot2D : BtnSlot
{
    [Header("2D")]
    public Sprite[] sprites;
    public Sprite[] SpSprites;
    public Sprite[] SpSpritesColors;
    public Image slot;
    public Image path;
    public Image[] pathes;
    public Image pathElem;
    public Image pathElemON;
    public Transform[] bordures;
    public PathesParams2D pathesParams;
    /// <summary>
    /// Lists every source tile whose flow has reached this tile on any side. CheckLinked uses its
    /// last entry to pick the sourcesChecked flag, so a newly arrived source lets the tile be
    /// walked again.
    /// </summary>
    public List<BtnSlot2D> sourcesLinked = new List<BtnSlot2D>();
    public UITweenRotation tr;
    public RectTransform rect;

    /// <summary>
    /// Checks the neighbours.
    /// </summary>
    public override void CheckNeighbours()
    {
        // Names the object after its index in two digits, so slot 7 becomes "slot-07". It then
        // stores each side's neighbour index, which SetBordures reads right after, so that order
        // is required.
        name = "slot-" + slotID.ToString("D2");
        pathesParams.top.nextSlotID = Game.FindTargetID(slotID, Dir.Top);
        pathesParams.left.nextSlotID = Game.FindTargetID(slotID, Dir.Left);
        pathesParams.bottom.nextSlotID = Game.FindTargetID(slotID, Dir.Bottom);
        pathesParams.right.nextSlotID = Game.FindTargetID(slotID, Dir.Right);
        SetBordures();
    }

    /// <summary>
    /// Each side without a neighbour takes the first inactive piece in bordures and turns it to
    /// face that side: top 0, left 90, bottom 180, right 270 degrees. A corner tile on the top and
    /// left edges therefore shows two pieces, at 0 and 90 degrees. A side gets no piece when none
    /// are left inactive.
    /// </summary>
    public override void SetBordures()
    {
        int nbBordures = 0;
        if(pathesParams.top.nextSlotID == -1)
        {
            nbBordures++;
            foreach(Transform t in bordures)
            {
                if(!t.gameObject.activeSelf)
                {
                    t.gameObject.SetActive(true);
                    t.eulerAngles = new Vector3(0, 0, 0);
                    break;
                }
            }
        }

        if(pathesParams.left.nextSlotID == -1)
        {
            nbBordures++;
            foreach(Transform t in bordures)
            {
                if(!t.gameObject.activeSelf)
                {
                    t.gameObject.SetActive(true);
                    t.eulerAngles = new Vector3(0, 0, 90);
                    break;
                }
            }
        }

        if(pathesParams.bottom.nextSlotID == -1)
        {
            nbBordures++;
            foreach(Transform t in bordures)
            {
                if(!t.gameObject.activeSelf)
                {
                    t.gameObject.SetActive(true);
                    t.eulerAngles = new Vector3(0, 0, 180);
                    break;
                }
            }
        }

        if(pathesParams.right.nextSlotID == -1)
        {
            nbBordures++;
            foreach(Transform t in bordures)
            {
                if(!t.gameObject.activeSelf)
                {
                    t.gameObject.SetActive(true);
                    t.eulerAngles = new Vector3(0, 0, 270);
                    break;
                }
            }
        }

        // nbBordures is the number of open board edges on this tile. With one edge, piece 1 is
        // turned off. With none, pieces 0 and 1 are both turned off, so pieces left on from an
        // earlier call are hidden.
        if(nbBordures == 1)
        {
            if(bordures[1].gameObject.activeSelf)
                bordures[1].gameObject.SetActive(false);
        }
        else if(nbBordures == 0)
        {
            if(bordures[0].gameObject.activeSelf || bordures[1].gameObject.activeSelf)
            {
                bordures[0].gameObject.SetActive(false);
                bordures[1].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Init slot parameters.
    /// </summary>
    public override void Init(bool forceAngle = false, int turns = 0)
    {
        // Shows the side images for the shape, each built with an opening on the left: End opens
        // left, Straight opens left and right, Curve opens left and bottom, and Cross opens left,
        // bottom and right. Types not listed here, and type values at or past the length of
        // sprites, keep their images as they already are.
        if((int)type < sprites.Length)
        {
            switch(type)
            {
                case SlotType.End :
                    pathes[0].gameObject.SetActive(false);
                    pathes[1].gameObject.SetActive(true);
                    pathes[2].gameObject.SetActive(false);
                    pathes[3].gameObject.SetActive(false);
                    break;
                case SlotType.Straight :
                    pathes[0].gameObject.SetActive(false);
                    pathes[1].gameObject.SetActive(true);
                    pathes[2].gameObject.SetActive(false);
                    pathes[3].gameObject.SetActive(true);
                    break;
                case SlotType.Curve :
                    pathes[0].gameObject.SetActive(false);
                    pathes[1].gameObject.SetActive(true);
                    pathes[2].gameObject.SetActive(true);
                    pathes[3].gameObject.SetActive(false);
                    break;
                case SlotType.Cross :
                    pathes[0].gameObject.SetActive(false);
                    pathes[1].gameObject.SetActive(true);
                    pathes[2].gameObject.SetActive(true);
                    pathes[3].gameObject.SetActive(true);
                    break;
            }
        }

        // Each side's image is taken only if it is active now, so a closed side holds null and
        // later painting skips it. Turn then moves these references along with the openings.
        pathesParams.top.path = (pathes[0].gameObject.activeSelf ? pathes[0] : null);
        pathesParams.left.path = (pathes[1].gameObject.activeSelf ? pathes[1] : null);
        pathesParams.bottom.path = (pathes[2].gameObject.activeSelf ? pathes[2] : null);
        pathesParams.right.path = (pathes[3].gameObject.activeSelf ? pathes[3] : null);

        slot.color = slotColor;
        // An Empty tile keeps its path image fully transparent, while every other type is made
        // fully opaque with its RGB kept.
        path.color = (type == SlotType.Empty) ? new Color(path.color.r, path.color.g, path.color.b, 0f) : new Color(path.color.r, path.color.g, path.color.b, 1f);

        // Classic mode takes the marker sprite from SpSprites and hides the lit overlay
        // pathElemON. Colors mode takes it from SpSpritesColors. Both index by the SlotSpType
        // value.
        if((int)SpType < SpSprites.Length)
        {
            switch(Game.Instance.gameMode)
            {
                case GameMode.Classic :
                    pathElem.sprite = SpSprites[(int)SpType];
                    pathElemON.gameObject.SetActive(false);
                    break;
                case GameMode.Colors :
                    pathElem.sprite = SpSpritesColors[(int)SpType];
                    break;
            }
        }
        // Start tiles are the roots of the link walk, so they are marked linkedToStart here, and
        // in Colors mode they show their sourceColor. In Colors mode, End tiles show targetColor
        // on both the marker and its overlay. An Empty special type hides the marker.
        switch(SpType)
        {
            case SlotSpType.Start :
                switch(Game.Instance.gameMode)
                {
                    case GameMode.Classic :
                        pathElem.color = new Color(pathElem.color.r, pathElem.color.g, pathElem.color.b, 1f);
                        break;
                    case GameMode.Colors :
                        pathElem.color = new Color(sourceColor.r, sourceColor.g, sourceColor.b, 1f);
                        break;
                }
                linkedToStart = true;
                break;
            case SlotSpType.End :
                switch(Game.Instance.gameMode)
                {
                    case GameMode.Classic :
                        pathElem.color = new Color(pathElem.color.r, pathElem.color.g, pathElem.color.b, 1f);
                        break;
                    case GameMode.Colors :
                        pathElemON.color = pathElem.color = new Color(targetColor.r, targetColor.g, targetColor.b, 1f);
                        break;
                }
                break;
            case SlotSpType.Empty :
                pathElem.color = new Color(pathElem.color.r, pathElem.color.g, pathElem.color.b, 0f);
                break;
        }

        // The image is reset to 0 degrees while the openings below are reset to the base shape, so
        // the quarter turns applied afterwards keep the picture and the data in step.
        path.rectTransform.eulerAngles = new Vector3(0, 0, 0);

        // The openings for each shape match the images chosen above; Plus is open on all four
        // sides and Empty is closed on all of them.
        switch(type)
        {
            case SlotType.Empty :
                pathesParams.top.pathOpened = false;
                pathesParams.left.pathOpened = false;
                pathesParams.bottom.pathOpened = false;
                pathesParams.right.pathOpened = false;
                break ;
            case SlotType.Straight :
                pathesParams.top.pathOpened = false;
                pathesParams.left.pathOpened = true;
                pathesParams.bottom.pathOpened = false;
                pathesParams.right.pathOpened = true;
                break;
            case SlotType.Cross :
                pathesParams.top.pathOpened = false;
                pathesParams.left.pathOpened = true;
                pathesParams.bottom.pathOpened = true;
                pathesParams.right.pathOpened = true;
                break;
            case SlotType.Plus :
                pathesParams.top.pathOpened = true;
                pathesParams.left.pathOpened = true;
                pathesParams.bottom.pathOpened = true;
                pathesParams.right.pathOpened = true;
                break;
            case SlotType.Curve :
                pathesParams.top.pathOpened = false;
                pathesParams.left.pathOpened = true;
                pathesParams.bottom.pathOpened = true;
                pathesParams.right.pathOpened = false;
                break;
            case SlotType.End :
                pathesParams.top.pathOpened = false;
                pathesParams.left.pathOpened = true;
                pathesParams.bottom.pathOpened = false;
                pathesParams.right.pathOpened = false;
                break;
        }

        // Random.Range with int bounds excludes the upper one, so a free tile gets 0 to 3 quarter
        // turns; with forceAngle, the caller's turns count is used instead. These turns pass true,
        // so the image jumps to its angle with no tween.
        if(!forceAngle)
        {
            int nbTurn = Random.Range(0, 4);
            if(nbTurn > 0)
            {
                for(int i = 0;i < nbTurn;i++)
                {
                    Turn(true);
                }
            }
        }
        else
        {
            for(int t = 0;t < turns;t++)
            {
                Turn(true);
            }
        }
    }

    /// <summary>
    /// Handles a player click on the tile.
    /// </summary>
    public void OnClick()
    {
        // Empty tiles cannot turn, and a click while the tween is still playing is ignored, so a
        // turn never starts from a half-rotated angle. After each turn, the links of the whole
        // board are rechecked through Game.game2D.
        if(type == SlotType.Empty || tr.isPlaying)
            return;

        Turn();
        Game.game2D.CheckAllLinks();
    }

    /// <summary>
    /// Rotates the tile a quarter turn clockwise, both in its data and on screen.
    /// </summary>
    public override void Turn(bool init = false)
    {
        if(type == SlotType.Empty)
            return;

        // Moves the side data clockwise: left goes to top, top to right, right to bottom and
        // bottom to left. The copy goes through newParams so no side is overwritten before it is
        // read. Example: an End tile open on the left is open on top after one turn and on the
        // right after two.
        PathesParams2D newParams = new PathesParams2D();

        newParams.top.pathOpened = pathesParams.left.pathOpened;
        newParams.top.path = pathesParams.left.path;
        newParams.right.pathOpened = pathesParams.top.pathOpened;
        newParams.right.path = pathesParams.top.path;
        newParams.bottom.pathOpened = pathesParams.right.pathOpened;
        newParams.bottom.path = pathesParams.right.path;
        newParams.left.pathOpened = pathesParams.bottom.pathOpened;
        newParams.left.path = pathesParams.bottom.path;

        pathesParams.top.pathOpened = newParams.top.pathOpened;
        pathesParams.top.path = newParams.top.path;
        pathesParams.left.pathOpened = newParams.left.pathOpened;
        pathesParams.left.path = newParams.left.path;
        pathesParams.bottom.pathOpened = newParams.bottom.pathOpened;
        pathesParams.bottom.path = newParams.bottom.path;
        pathesParams.right.pathOpened = newParams.right.pathOpened;
        pathesParams.right.path = newParams.right.path;

        if(init)
        {
            // Subtracting 90 degrees on z turns the image clockwise, matching the data rotation
            // above; an image at 0 reads back as 270.
            path.rectTransform.eulerAngles = path.rectTransform.eulerAngles - new Vector3(0f, 0f, 90f);
        }
        else
        {
            // The tween runs from the current z, reduced modulo 360, to 90 degrees lower, e.g.
            // from 270 to 180, so the animated turn matches the data change above.
            tr.from = new Vector3(0f, 0f, path.rectTransform.eulerAngles.z % 360f);
            tr.to = tr.from - new Vector3(0f, 0f, 90f);
            tr.Play();
        }
    }

    /// <summary>
    /// Checks the linked.
    /// </summary>
    public override void CheckLinked()
    {
        // In Colors mode a tile is walked only once it carries at least one source. The flag read
        // is the one for the last source added, found by that source's position in
        // Game.game2D.btnSources. Example: a tile already walked for source A is walked again when
        // source B is appended, because B's flag is still false.
        bool sourceChecked = false;
        if(Game.Instance.gameMode == GameMode.Colors)
        {
            if(sourcesLinked.Count == 0)
                return;
            if(sourcesChecked.Count == 0)
                return;
            sourceChecked = sourcesChecked[Game.game2D.btnSources.IndexOf(sourcesLinked[sourcesLinked.Count - 1])];
        }
        // The walk stops here for Empty tiles, for tiles already visited in Classic mode and for
        // tiles already walked for the current source. These flags are what end the recursion on
        // loops in the board.
        if(type == SlotType.Empty || alreadyChecked || sourceChecked)
            return ;

        // The visit flag is set before any neighbour is visited, so a neighbour that links back to
        // this tile returns at once.
        switch(Game.Instance.gameMode)
        {
            case GameMode.Classic :
                alreadyChecked = true;
                break;
            case GameMode.Colors :
                sourcesChecked[Game.game2D.btnSources.IndexOf(sourcesLinked[sourcesLinked.Count - 1])] = true;
                break;
        }

        // The bounds check skips sides marked -1 at the board edge. A link exists only when this
        // side and the neighbour's facing side are both open.
        if(pathesParams.top.nextSlotID >= 0 && pathesParams.top.nextSlotID < Game.game2D.btns.Count)
        {
            // Check if two path are culled on the top
            if(pathesParams.top.pathOpened && Game.game2D.btns[pathesParams.top.nextSlotID].pathesParams.bottom.pathOpened)
            {
                // Classic mode counts a target each time it finds a link into an End tile.
                switch(Game.Instance.gameMode)
                {
                    case GameMode.Classic :
                        if(Game.game2D.btns[pathesParams.top.nextSlotID].SpType == SlotSpType.End)
                        {
                            Game.Instance.NbConnected++;
                        }
                        break;
                    case GameMode.Colors :
                        // Colors mode copies each source on this side onto the neighbour's facing
                        // side and into its tile-wide list, skipping duplicates. A plain
                        // neighbour, whose SpType is Empty, also passes the sources to its other
                        // open sides so the flow carries through it. Start and end tiles keep the
                        // sources on the facing side only.
                        for(int i = 0;i < pathesParams.top.sourcesLinked.Count;i++)
                        {
                            if(!Game.game2D.btns[pathesParams.top.nextSlotID].pathesParams.bottom.sourcesLinked.Contains(pathesParams.top.sourcesLinked[i]))
                                Game.game2D.btns[pathesParams.top.nextSlotID].pathesParams.bottom.sourcesLinked.Add(pathesParams.top.sourcesLinked[i]);
                            if(Game.game2D.btns[pathesParams.top.nextSlotID].SpType == SlotSpType.Empty)
                            {
                                if(Game.game2D.btns[pathesParams.top.nextSlotID].pathesParams.left.pathOpened && !Game.game2D.btns[pathesParams.top.nextSlotID].pathesParams.left.sourcesLinked.Contains(pathesParams.top.sourcesLinked[i]))
                                    Game.game2D.btns[pathesParams.top.nextSlotID].pathesParams.left.sourcesLinked.Add(pathesParams.top.sourcesLinked[i]);
                                if(Game.game2D.btns[pathesParams.top.nextSlotID].pathesParams.right.pathOpened && !Game.game2D.btns[pathesParams.top.nextSlotID].pathesParams.right.sourcesLinked.Contains(pathesParams.top.sourcesLinked[i]))
                                    Game.game2D.btns[pathesParams.top.nextSlotID].pathesParams.right.sourcesLinked.Add(pathesParams.top.sourcesLinked[i]);
                                if(Game.game2D.btns[pathesParams.top.nextSlotID].pathesParams.top.pathOpened && !Game.game2D.btns[pathesParams.top.nextSlotID].pathesParams.top.sourcesLinked.Contains(pathesParams.top.sourcesLinked[i]))
                                    Game.game2D.btns[pathesParams.top.nextSlotID].pathesParams.top.sourcesLinked.Add(pathesParams.top.sourcesLinked[i]);
                            }
                            if(!Game.game2D.btns[pathesParams.top.nextSlotID].sourcesLinked.Contains(pathesParams.top.sourcesLinked[i]))
                                Game.game2D.btns[pathesParams.top.nextSlotID].sourcesLinked.Add(pathesParams.top.sourcesLinked[i]);
                        }
                        break;
                }

                // The neighbour is marked linked and walked in turn, so the recursion depth can
                // reach the number of connected tiles.
                Game.game2D.btns[pathesParams.top.nextSlotID].linkedToStart = true;
                Game.game2D.btns[pathesParams.top.nextSlotID].CheckLinked();
            }
            // The neighbour is repainted whether or not a link was found, so its colours follow
            // its current flags.
            Game.game2D.btns[pathesParams.top.nextSlotID].SetColor();
        }

        // Follows the same steps as the top side, with the neighbour's right side facing this
        // tile's left. A plain neighbour passes the sources on to its left, bottom and top sides.
        if(pathesParams.left.nextSlotID >= 0 && pathesParams.left.nextSlotID < Game.game2D.btns.Count)
        {
            // Check if two path are culled one left
            if(pathesParams.left.pathOpened && Game.game2D.btns[pathesParams.left.nextSlotID].pathesParams.right.pathOpened)
            {
                switch(Game.Instance.gameMode)
                {
                    case GameMode.Classic :
                        if(Game.game2D.btns[pathesParams.left.nextSlotID].SpType == SlotSpType.End)
                        {
                            Game.Instance.NbConnected++;
                        }
                        break;
                    case GameMode.Colors :
                        for(int i = 0;i < pathesParams.left.sourcesLinked.Count;i++)
                        {
                            if(!Game.game2D.btns[pathesParams.left.nextSlotID].pathesParams.right.sourcesLinked.Contains(pathesParams.left.sourcesLinked[i]))
                                Game.game2D.btns[pathesParams.left.nextSlotID].pathesParams.right.sourcesLinked.Add(pathesParams.left.sourcesLinked[i]);
                            if(Game.game2D.btns[pathesParams.left.nextSlotID].SpType == SlotSpType.Empty)
                            {
                                if(Game.game2D.btns[pathesParams.left.nextSlotID].pathesParams.left.pathOpened && !Game.game2D.btns[pathesParams.left.nextSlotID].pathesParams.left.sourcesLinked.Contains(pathesParams.left.sourcesLinked[i]))
                                    Game.game2D.btns[pathesParams.left.nextSlotID].pathesParams.left.sourcesLinked.Add(pathesParams.left.sourcesLinked[i]);
                                if(Game.game2D.btns[pathesParams.left.nextSlotID].pathesParams.bottom.pathOpened && !Game.game2D.btns[pathesParams.left.nextSlotID].pathesParams.bottom.sourcesLinked.Contains(pathesParams.left.sourcesLinked[i]))
                                    Game.game2D.btns[pathesParams.left.nextSlotID].pathesParams.bottom.sourcesLinked.Add(pathesParams.left.sourcesLinked[i]);
                                if(Game.game2D.btns[pathesParams.left.nextSlotID].pathesParams.top.pathOpened && !Game.game2D.btns[pathesParams.left.nextSlotID].pathesParams.top.sourcesLinked.Contains(pathesParams.left.sourcesLinked[i]))
                                    Game.game2D.btns[pathesParams.left.nextSlotID].pathesParams.top.sourcesLinked.Add(pathesParams.left.sourcesLinked[i]);
                            }
                            if(!Game.game2D.btns[pathesParams.left.nextSlotID].sourcesLinked.Contains(pathesParams.left.sourcesLinked[i]))
                                Game.game2D.btns[pathesParams.left.nextSlotID].sourcesLinked.Add(pathesParams.left.sourcesLinked[i]);
                        }
                        break;
                }

                Game.game2D.btns[pathesParams.left.nextSlotID].linkedToStart = true;
                Game.game2D.btns[pathesParams.left.nextSlotID].CheckLinked();
            }
            Game.game2D.btns[pathesParams.left.nextSlotID].SetColor();
        }

        // Follows the same steps for the bottom side, which faces the neighbour's top. A plain
        // neighbour passes the sources on to its left, bottom and right sides.
        if(pathesParams.bottom.nextSlotID >= 0 && pathesParams.bottom.nextSlotID < Game.game2D.btns.Count)
        {
            // Check if two path are culled one bottom
            if(pathesParams.bottom.pathOpened && Game.game2D.btns[pathesParams.bottom.nextSlotID].pathesParams.top.pathOpened)
            {
                switch(Game.Instance.gameMode)
                {
                    case GameMode.Classic :
                        if(Game.game2D.btns[pathesParams.bottom.nextSlotID].SpType == SlotSpType.End)
                        {
                            Game.Instance.NbConnected++;
                        }
                        break;
                    case GameMode.Colors :
                        for(int i = 0;i < pathesParams.bottom.sourcesLinked.Count;i++)
                        {
                            if(!Game.game2D.btns[pathesParams.bottom.nextSlotID].pathesParams.top.sourcesLinked.Contains(pathesParams.bottom.sourcesLinked[i]))
                                Game.game2D.btns[pathesParams.bottom.nextSlotID].pathesParams.top.sourcesLinked.Add(pathesParams.bottom.sourcesLinked[i]);
                            if(Game.game2D.btns[pathesParams.bottom.nextSlotID].SpType == SlotSpType.Empty)
                            {
                                if(Game.game2D.btns[pathesParams.bottom.nextSlotID].pathesParams.left.pathOpened && !Game.game2D.btns[pathesParams.bottom.nextSlotID].pathesParams.left.sourcesLinked.Contains(pathesParams.bottom.sourcesLinked[i]))
                                    Game.game2D.btns[pathesParams.bottom.nextSlotID].pathesParams.left.sourcesLinked.Add(pathesParams.bottom.sourcesLinked[i]);
                                if(Game.game2D.btns[pathesParams.bottom.nextSlotID].pathesParams.bottom.pathOpened && !Game.game2D.btns[pathesParams.bottom.nextSlotID].pathesParams.bottom.sourcesLinked.Contains(pathesParams.bottom.sourcesLinked[i]))
                                    Game.game2D.btns[pathesParams.bottom.nextSlotID].pathesParams.bottom.sourcesLinked.Add(pathesParams.bottom.sourcesLinked[i]);
                                if(Game.game2D.btns[pathesParams.bottom.nextSlotID].pathesParams.right.pathOpened && !Game.game2D.btns[pathesParams.bottom.nextSlotID].pathesParams.right.sourcesLinked.Contains(pathesParams.bottom.sourcesLinked[i]))
                                    Game.game2D.btns[pathesParams.bottom.nextSlotID].pathesParams.right.sourcesLinked.Add(pathesParams.bottom.sourcesLinked[i]);
                            }
                            if(!Game.game2D.btns[pathesParams.bottom.nextSlotID].sourcesLinked.Contains(pathesParams.bottom.sourcesLinked[i]))
                                Game.game2D.btns[pathesParams.bottom.nextSlotID].sourcesLinked.Add(pathesParams.bottom.sourcesLinked[i]);
                        }
                        break;
                }

                Game.game2D.btns[pathesParams.bottom.nextSlotID].linkedToStart = true;
                Game.game2D.btns[pathesParams.bottom.nextSlotID].CheckLinked();
            }
            Game.game2D.btns[pathesParams.bottom.nextSlotID].SetColor();
        }

        // Follows the same steps for the right side, which faces the neighbour's left. A plain
        // neighbour passes the sources on to its top, bottom and right sides.
        if(pathesParams.right.nextSlotID >= 0 && pathesParams.right.nextSlotID < Game.game2D.btns.Count)
        {
            // Check if two path are culled one right
            if(pathesParams.right.pathOpened && Game.game2D.btns[pathesParams.right.nextSlotID].pathesParams.left.pathOpened)
            {
                switch(Game.Instance.gameMode)
                {
                    case GameMode.Classic :
                        if(Game.game2D.btns[pathesParams.right.nextSlotID].SpType == SlotSpType.End)
                        {
                            Game.Instance.NbConnected++;
                        }
                        break;
                    case GameMode.Colors :
                        for(int i = 0;i < pathesParams.right.sourcesLinked.Count;i++)
                        {
                            if(!Game.game2D.btns[pathesParams.right.nextSlotID].pathesParams.left.sourcesLinked.Contains(pathesParams.right.sourcesLinked[i]))
                                Game.game2D.btns[pathesParams.right.nextSlotID].pathesParams.left.sourcesLinked.Add(pathesParams.right.sourcesLinked[i]);
                            if(Game.game2D.btns[pathesParams.right.nextSlotID].SpType == SlotSpType.Empty)
                            {
                                if(Game.game2D.btns[pathesParams.right.nextSlotID].pathesParams.top.pathOpened && !Game.game2D.btns[pathesParams.right.nextSlotID].pathesParams.top.sourcesLinked.Contains(pathesParams.right.sourcesLinked[i]))
                                    Game.game2D.btns[pathesParams.right.nextSlotID].pathesParams.top.sourcesLinked.Add(pathesParams.right.sourcesLinked[i]);
                                if(Game.game2D.btns[pathesParams.right.nextSlotID].pathesParams.bottom.pathOpened && !Game.game2D.btns[pathesParams.right.nextSlotID].pathesParams.bottom.sourcesLinked.Contains(pathesParams.right.sourcesLinked[i]))
                                    Game.game2D.btns[pathesParams.right.nextSlotID].pathesParams.bottom.sourcesLinked.Add(pathesParams.right.sourcesLinked[i]);
                                if(Game.game2D.btns[pathesParams.right.nextSlotID].pathesParams.right.pathOpened && !Game.game2D.btns[pathesParams.right.nextSlotID].pathesParams.right.sourcesLinked.Contains(pathesParams.right.sourcesLinked[i]))
                                    Game.game2D.btns[pathesParams.right.nextSlotID].pathesParams.right.sourcesLinked.Add(pathesParams.right.sourcesLinked[i]);
                            }
                            if(!Game.game2D.btns[pathesParams.right.nextSlotID].sourcesLinked.Contains(pathesParams.right.sourcesLinked[i]))
                                Game.game2D.btns[pathesParams.right.nextSlotID].sourcesLinked.Add(pathesParams.right.sourcesLinked[i]);
                        }
                        break;
                }

                Game.game2D.btns[pathesParams.right.nextSlotID].linkedToStart = true;
                Game.game2D.btns[pathesParams.right.nextSlotID].CheckLinked();
            }
            Game.game2D.btns[pathesParams.right.nextSlotID].SetColor();
        }

        // This check runs at the end of every call, nested ones included, so GoodJob fires as soon
        // as NbConnected reaches NbTargets, unless solution is set. Otherwise the counter shows
        // connected over total, e.g. "2/5", in black.
        if(!Game.Instance.solution && Game.Instance.NbConnected == Game.Instance.NbTargets)
        {
            Game.Instance.GoodJob();
        }
        else
        {
            Game.Instance.txt_targets.text = Game.Instance.NbConnected.ToString() + "/" + Game.Instance.NbTargets.ToString();
            Game.Instance.txt_targets.color = Color.black;
        }
    }

    /// <summary>
    /// Works out the colour carried by one side from the sources listed on it, stores it as that
    /// side's pathColor and returns the matching Color.
    /// </summary>
    public Color checkColorLinked2(Dir dir)
    {
        SlotTargetColor colorTaken = SlotTargetColor.None;
        List<BtnSlot2D> tabLinked = null;
        switch(dir)
        {
            case Dir.Top :
                tabLinked = pathesParams.top.sourcesLinked;
                break;
            case Dir.Left :
                tabLinked = pathesParams.left.sourcesLinked;
                break;
            case Dir.Bottom :
                tabLinked = pathesParams.bottom.sourcesLinked;
                break;
            case Dir.Right :
                tabLinked = pathesParams.right.sourcesLinked;
                break;
        }

        // One source gives its own colour. Two sources mix by the primaries present: Rouge with
        // Bleu gives Violet, Bleu with Jaune gives Vert and Rouge with Jaune gives Orange. Any
        // other pair, such as two red sources, keeps the first source's colour.
        if(tabLinked.Count == 1)
        {
            colorTaken = ConvertColorToEnum(tabLinked[0].sourceColor);
        }
        else if(tabLinked.Count == 2)
        {
            List<Color> c = new List<Color>();
            foreach(BtnSlot2D b in tabLinked)
            {
                c.Add(b.sourceColor);
            }
            if(c.Contains(Game.Instance.typeColor[0]) && c.Contains(Game.Instance.typeColor[1]))
            {// Le nouveau résultat de c est violet
                colorTaken = SlotTargetColor.Violet;
            }
            else if(c.Contains(Game.Instance.typeColor[1]) && c.Contains(Game.Instance.typeColor[2]))
            {// Le nouveau résultat de c est vert
                colorTaken = SlotTargetColor.Vert;
            }
            else if(c.Contains(Game.Instance.typeColor[0]) && c.Contains(Game.Instance.typeColor[2]))
            {// Le nouveau résultat de c est orange
                colorTaken = SlotTargetColor.Orange;
            }
            else
            {
                colorTaken = ConvertColorToEnum(tabLinked[0].sourceColor);
            }
        }
        else if(tabLinked.Count >= 3)
        {
            // Three or more sources give Blanc when all three primaries appear, and a secondary
            // when exactly those two primaries appear; otherwise they keep the first source's
            // colour. No sources gives None, which converts to colorUnlinked.
            List<Color> c = new List<Color>();

            foreach(BtnSlot2D b in tabLinked)
            {
                c.Add(b.sourceColor);
            }
            // Le nouveau résultat de c est blanc
            if(c.Contains(Game.Instance.typeColor[0]) && c.Contains(Game.Instance.typeColor[1]) && c.Contains(Game.Instance.typeColor[2]))
            {
                colorTaken = SlotTargetColor.Blanc;
            }

            // Le nouveau résultat de c est violet
            else if(c.Contains(Game.Instance.typeColor[0]) && c.Contains(Game.Instance.typeColor[1]) && !c.Contains(Game.Instance.typeColor[2]))
            {
                colorTaken = SlotTargetColor.Violet;
            }

            // Le nouveau résultat de c est vert
            else if(c.Contains(Game.Instance.typeColor[1]) && c.Contains(Game.Instance.typeColor[2]) && !c.Contains(Game.Instance.typeColor[0]))
            {
                colorTaken = SlotTargetColor.Vert;
            }

            // Le nouveau résultat de c est orange
            else if(c.Contains(Game.Instance.typeColor[0]) && c.Contains(Game.Instance.typeColor[2]) && !c.Contains(Game.Instance.typeColor[1]))
            {
                colorTaken = SlotTargetColor.Orange;
            }
            else
            {
                colorTaken = ConvertColorToEnum(tabLinked[0].sourceColor);
            }
        }
        else
        {
            colorTaken = SlotTargetColor.None;
        }

        switch(dir)
        {
            case Dir.Top :
                pathesParams.top.pathColor = colorTaken;
                break;
            case Dir.Left :
                pathesParams.left.pathColor = colorTaken;
                break;
            case Dir.Bottom :
                pathesParams.bottom.pathColor = colorTaken;
                break;
            case Dir.Right :
                pathesParams.right.pathColor = colorTaken;
                break;
        }
        return ConvertEnumToColor(colorTaken);
    }

    /// <summary>
    /// Seeds a source tile's own flow: each open side lists this tile and takes mainColor, and each
    /// closed side is emptied and set to None. An open side that already lists this tile is left
    /// unchanged, so repeated calls add no duplicates.
    /// </summary>
    public void SetStartColor()
    {
        if(pathesParams.top.pathOpened && !pathesParams.top.sourcesLinked.Contains(this))
        {
            pathesParams.top.sourcesLinked.Add(this);
            pathesParams.top.pathColor = mainColor;
        }
        else if(!pathesParams.top.pathOpened)
        {
            pathesParams.top.sourcesLinked.Clear();
            pathesParams.top.pathColor = SlotTargetColor.None;
        }

        if(pathesParams.left.pathOpened && !pathesParams.left.sourcesLinked.Contains(this))
        {
            pathesParams.left.sourcesLinked.Add(this);
            pathesParams.left.pathColor = mainColor;
        }
        else if(!pathesParams.left.pathOpened)
        {
            pathesParams.left.sourcesLinked.Clear();
            pathesParams.left.pathColor = SlotTargetColor.None;
        }

        if(pathesParams.bottom.pathOpened && !pathesParams.bottom.sourcesLinked.Contains(this))
        {
            pathesParams.bottom.sourcesLinked.Add(this);
            pathesParams.bottom.pathColor = mainColor;
        }
        else if(!pathesParams.bottom.pathOpened)
        {
            pathesParams.bottom.sourcesLinked.Clear();
            pathesParams.bottom.pathColor = SlotTargetColor.None;
        }

        if(pathesParams.right.pathOpened && !pathesParams.right.sourcesLinked.Contains(this))
        {
            pathesParams.right.sourcesLinked.Add(this);
            pathesParams.right.pathColor = mainColor;
        }
        else if(!pathesParams.right.pathOpened)
        {
            pathesParams.right.sourcesLinked.Clear();
            pathesParams.right.pathColor = SlotTargetColor.None;
        }
    }

    /// <summary>
    /// Derives the colour a target tile requires from what its neighbours currently send it, then
    /// paints its markers.
    /// </summary>
    public void SetTargetColor()
    {
        // Only random boards derive the target here; otherwise the existing mainColor is kept and
        // copied to the images at the end. The colours come from the neighbours' facing sides on
        // this tile's open sides, skipping None and duplicates.
        if(Game.Instance.generateRandom)
        {
            List<SlotTargetColor> tabColors = new List<SlotTargetColor>();
            if(pathesParams.top.pathOpened && pathesParams.top.nextSlotID >= 0 && !tabColors.Contains(Game.game2D.btns[pathesParams.top.nextSlotID].pathesParams.bottom.pathColor) && Game.game2D.btns[pathesParams.top.nextSlotID].pathesParams.bottom.pathColor != SlotTargetColor.None)
            {
                tabColors.Add(Game.game2D.btns[pathesParams.top.nextSlotID].pathesParams.bottom.pathColor);
            }
            if(pathesParams.left.pathOpened && pathesParams.left.nextSlotID >= 0 && !tabColors.Contains(Game.game2D.btns[pathesParams.left.nextSlotID].pathesParams.right.pathColor) && Game.game2D.btns[pathesParams.left.nextSlotID].pathesParams.right.pathColor != SlotTargetColor.None)
            {
                tabColors.Add(Game.game2D.btns[pathesParams.left.nextSlotID].pathesParams.right.pathColor);
            }
            if(pathesParams.bottom.pathOpened && pathesParams.bottom.nextSlotID >= 0 && !tabColors.Contains(Game.game2D.btns[pathesParams.bottom.nextSlotID].pathesParams.top.pathColor) && Game.game2D.btns[pathesParams.bottom.nextSlotID].pathesParams.top.pathColor != SlotTargetColor.None)
            {
                tabColors.Add(Game.game2D.btns[pathesParams.bottom.nextSlotID].pathesParams.top.pathColor);
            }
            if(pathesParams.right.pathOpened && pathesParams.right.nextSlotID >= 0 && !tabColors.Contains(Game.game2D.btns[pathesParams.right.nextSlotID].pathesParams.left.pathColor) && Game.game2D.btns[pathesParams.right.nextSlotID].pathesParams.left.pathColor != SlotTargetColor.None)
            {
                tabColors.Add(Game.game2D.btns[pathesParams.right.nextSlotID].pathesParams.left.pathColor);
            }

            // A single colour is used as it is. With two, a pair of primaries gives their mix, and
            // a secondary with one of its own primaries keeps the secondary; anything else gives
            // Blanc. Example: Violet with Rouge stays Violet, and Rouge with Vert gives Blanc.
            if(tabColors.Count == 1)
            {
                mainColor = tabColors[0];
            }
            else if(tabColors.Count == 2)
            {
                if(tabColors.Contains(SlotTargetColor.Rouge) && tabColors.Contains(SlotTargetColor.Bleu))
                {
                    mainColor = SlotTargetColor.Violet;
                }
                else if(tabColors.Contains(SlotTargetColor.Bleu) && tabColors.Contains(SlotTargetColor.Jaune))
                {
                    mainColor = SlotTargetColor.Vert;
                }
                else if(tabColors.Contains(SlotTargetColor.Rouge) && tabColors.Contains(SlotTargetColor.Jaune))
                {
                    mainColor = SlotTargetColor.Orange;
                }
                else
                {
                    if(tabColors.Contains(SlotTargetColor.Violet) && (tabColors.Contains(SlotTargetColor.Rouge) || tabColors.Contains(SlotTargetColor.Bleu)))
                    {
                        mainColor = SlotTargetColor.Violet;
                    }
                    else if(tabColors.Contains(SlotTargetColor.Vert) && (tabColors.Contains(SlotTargetColor.Bleu) || tabColors.Contains(SlotTargetColor.Jaune)))
                    {
                        mainColor = SlotTargetColor.Vert;
                    }
                    else if(tabColors.Contains(SlotTargetColor.Orange) && (tabColors.Contains(SlotTargetColor.Rouge) || tabColors.Contains(SlotTargetColor.Jaune)))
                    {
                        mainColor = SlotTargetColor.Orange;
                    }
                    else
                    {
                        mainColor = SlotTargetColor.Blanc;
                    }
                }
            }
            else if(tabColors.Count >= 3)
            {
                // With three or more, a secondary is kept only when both its primaries appear with
                // it; otherwise the result is Blanc, so Rouge, Bleu and Jaune give Blanc. No
                // colours gives None.
                if(tabColors.Contains(SlotTargetColor.Violet) && tabColors.Contains(SlotTargetColor.Rouge) && tabColors.Contains(SlotTargetColor.Bleu))
                {
                    mainColor = SlotTargetColor.Violet;
                }
                else if(tabColors.Contains(SlotTargetColor.Vert) && tabColors.Contains(SlotTargetColor.Bleu) && tabColors.Contains(SlotTargetColor.Jaune))
                {
                    mainColor = SlotTargetColor.Vert;
                }
                else if(tabColors.Contains(SlotTargetColor.Orange) && tabColors.Contains(SlotTargetColor.Rouge) && tabColors.Contains(SlotTargetColor.Jaune))
                {
                    mainColor = SlotTargetColor.Orange;
                }
                else
                {
                    mainColor = SlotTargetColor.Blanc;
                }
            }
            else
            {
                mainColor = SlotTargetColor.None;
            }
        }
        // targetColor and both marker images share the converted colour, so a None target paints
        // them in colorUnlinked.
        pathElemON.color = pathElem.color = targetColor = ConvertEnumToColor(mainColor);
    }

    /// <summary>
    /// Repaints the tile from its flags and side lists. In Colors mode it also judges whether a
    /// target's arriving colours meet its required colour, and counts the target at most once.
    /// </summary>
    public override void SetColor()
    {
        // Empty tiles keep their transparent look.
        if(type == SlotType.Empty)
            return;
        switch(Game.Instance.gameMode)
        {
            // Classic mode paints every side image in one colour chosen by linkedToStart, skipping
            // sides without an image.
            case GameMode.Classic :
                if(linkedToStart)
                {
                    if(pathesParams.top.path) pathesParams.top.path.color = colorLinked;
                    if(pathesParams.left.path) pathesParams.left.path.color = colorLinked;
                    if(pathesParams.bottom.path) pathesParams.bottom.path.color = colorLinked;
                    if(pathesParams.right.path) pathesParams.right.path.color = colorLinked;
                }
                else
                {
                    if(pathesParams.top.path) pathesParams.top.path.color = colorUnlinked;
                    if(pathesParams.left.path) pathesParams.left.path.color = colorUnlinked;
                    if(pathesParams.bottom.path) pathesParams.bottom.path.color = colorUnlinked;
                    if(pathesParams.right.path) pathesParams.right.path.color = colorUnlinked;
                }

                break ;
            case GameMode.Colors :
                {
                    // Until Game.targetColorsReady is set, a target recomputes its required colour
                    // from the current flow on each repaint.
                    if(SpType == SlotSpType.End && !Game.targetColorsReady)
                    {
                        SetTargetColor();
                    }
                    // On a linked tile, each open side that carries sources gets its mixed colour
                    // from checkColorLinked2, which also records the pathColor used by the target
                    // test below. Other sides that have an image fall back to colorUnlinked.
                    if(linkedToStart)
                    {
                        // Coloriage des chemins
                        if(pathesParams.top.pathOpened && pathesParams.top.sourcesLinked.Count > 0)
                        {
                            pathesParams.top.path.color = checkColorLinked2(Dir.Top);
                        }
                        else if(pathesParams.top.path)
                        {
                            pathesParams.top.path.color = colorUnlinked;
                        }
                        if(pathesParams.left.pathOpened && pathesParams.left.sourcesLinked.Count > 0)
                        {
                            pathesParams.left.path.color = checkColorLinked2(Dir.Left);
                        }
                        else if(pathesParams.left.path)
                        {
                            pathesParams.left.path.color = colorUnlinked;
                        }
                        if(pathesParams.bottom.pathOpened && pathesParams.bottom.sourcesLinked.Count > 0)
                        {
                            pathesParams.bottom.path.color = checkColorLinked2(Dir.Bottom);
                        }
                        else if(pathesParams.bottom.path)
                        {
                            pathesParams.bottom.path.color = colorUnlinked;
                        }
                        if(pathesParams.right.pathOpened && pathesParams.right.sourcesLinked.Count > 0)
                        {
                            pathesParams.right.path.color = checkColorLinked2(Dir.Right);
                        }
                        else if(pathesParams.right.path)
                        {
                            pathesParams.right.path.color = colorUnlinked;
                        }

                        // Coloriage du rond blanc de sortie
                        if(SpType == SlotSpType.End)
                        {
                            // colorChecked keeps a satisfied target from being counted again on
                            // later repaints.
                            if(!colorChecked)
                            {
                                pathElem.color = targetColor;

                                // nbPath counts the openings, while pathsColors gathers the
                                // colours of only those openings that meet an open facing side. A
                                // target is therefore judged only once all its openings are
                                // connected.
                                nbPath = 0;
                                if(pathesParams.top.pathOpened)
                                    nbPath++;
                                if(pathesParams.left.pathOpened)
                                    nbPath++;
                                if(pathesParams.bottom.pathOpened)
                                    nbPath++;
                                if(pathesParams.right.pathOpened)
                                    nbPath++;

                                List<SlotTargetColor> pathsColors = new List<SlotTargetColor>();
                                if(pathesParams.top.pathOpened && pathesParams.top.nextSlotID >= 0 && Game.game2D.btns[pathesParams.top.nextSlotID].pathesParams.bottom.pathOpened)
                                {
                                    pathsColors.Add(pathesParams.top.pathColor);
                                }
                                if(pathesParams.left.pathOpened && pathesParams.left.nextSlotID >= 0 && Game.game2D.btns[pathesParams.left.nextSlotID].pathesParams.right.pathOpened)
                                {
                                    pathsColors.Add(pathesParams.left.pathColor);
                                }
                                if(pathesParams.bottom.pathOpened && pathesParams.bottom.nextSlotID >= 0 && Game.game2D.btns[pathesParams.bottom.nextSlotID].pathesParams.top.pathOpened)
                                {
                                    pathsColors.Add(pathesParams.bottom.pathColor);
                                }
                                if(pathesParams.right.pathOpened && pathesParams.right.nextSlotID >= 0 && Game.game2D.btns[pathesParams.right.nextSlotID].pathesParams.left.pathOpened)
                                {
                                    pathsColors.Add(pathesParams.right.pathColor);
                                }

                                bool colorIsInTab = false;
                                // A target is judged only when no connected side is colourless.
                                // With one side, the colour must equal mainColor; with two or
                                // three, sides that all equal mainColor also match.
                                if(!pathsColors.Contains(SlotTargetColor.None)) // S'il manque une couleur on peut même pas tester de toutes façons
                                {
                                    if(pathsColors.Count == 1)
                                    {
                                        if(pathsColors[0] == mainColor)
                                            colorIsInTab = true;
                                    }
                                    else if(pathsColors.Count == 2)
                                    {
                                        if(mainColor == pathsColors[0] && mainColor == pathsColors[1])
                                            colorIsInTab = true;
                                        else if(pathsColors.Contains(mainColor) && pathsColors.Contains(SlotTargetColor.None))
                                            colorIsInTab = true;
                                        else if(mainColor == SlotTargetColor.Violet)
                                        {
                                            // With two sides, a secondary target accepts its two
                                            // primaries together, or any pair that holds that
                                            // secondary without the third primary. Blanc accepts a
                                            // secondary with its missing primary, or any Blanc.
                                            // Example: a Violet target with Rouge and Bleu
                                            // arriving matches.
                                            if((pathsColors.Contains(SlotTargetColor.Rouge) && pathsColors.Contains(SlotTargetColor.Bleu)) || (pathsColors.Contains(SlotTargetColor.Violet) && !pathsColors.Contains(SlotTargetColor.Jaune)))
                                                colorIsInTab = true;
                                        }
                                        else if(mainColor == SlotTargetColor.Vert)
                                        {
                                            if((pathsColors.Contains(SlotTargetColor.Jaune) && pathsColors.Contains(SlotTargetColor.Bleu)) || (pathsColors.Contains(SlotTargetColor.Vert) && !pathsColors.Contains(SlotTargetColor.Rouge)))
                                                colorIsInTab = true;
                                        }
                                        else if(mainColor == SlotTargetColor.Orange)
                                        {
                                            if((pathsColors.Contains(SlotTargetColor.Rouge) && pathsColors.Contains(SlotTargetColor.Jaune)) || (pathsColors.Contains(SlotTargetColor.Orange) && !pathsColors.Contains(SlotTargetColor.Bleu)))
                                                colorIsInTab = true;
                                        }
                                        else if(mainColor == SlotTargetColor.Blanc)
                                        {
                                            if((pathsColors.Contains(SlotTargetColor.Violet) && pathsColors.Contains(SlotTargetColor.Jaune)) || (pathsColors.Contains(SlotTargetColor.Vert) && pathsColors.Contains(SlotTargetColor.Rouge)) || (pathsColors.Contains(SlotTargetColor.Orange) && pathsColors.Contains(SlotTargetColor.Bleu)) || pathsColors.Contains(SlotTargetColor.Blanc))
                                                colorIsInTab = true;
                                        }
                                    }
                                    else if(pathsColors.Count == 3)
                                    {
                                        if(mainColor == pathsColors[0] && mainColor == pathsColors[1] && mainColor == pathsColors[2])
                                            colorIsInTab = true;
                                        else if(mainColor == SlotTargetColor.Violet)
                                        {
                                            // With three sides, a secondary target accepts any set
                                            // holding at least one of its own primaries and
                                            // neither the third primary nor Blanc. Blanc accepts
                                            // all three primaries, a secondary with its missing
                                            // primary, or any Blanc.
                                            if((pathsColors.Contains(SlotTargetColor.Rouge) || pathsColors.Contains(SlotTargetColor.Bleu)) && !pathsColors.Contains(SlotTargetColor.Jaune) && !pathsColors.Contains(SlotTargetColor.Blanc))
                                                colorIsInTab = true;
                                        }
                                        else if(mainColor == SlotTargetColor.Vert)
                                        {
                                            if((pathsColors.Contains(SlotTargetColor.Jaune) || pathsColors.Contains(SlotTargetColor.Bleu)) && !pathsColors.Contains(SlotTargetColor.Rouge) && !pathsColors.Contains(SlotTargetColor.Blanc))
                                                colorIsInTab = true;
                                        }
                                        else if(mainColor == SlotTargetColor.Orange)
                                        {
                                            if((pathsColors.Contains(SlotTargetColor.Rouge) || pathsColors.Contains(SlotTargetColor.Jaune)) && !pathsColors.Contains(SlotTargetColor.Bleu) && !pathsColors.Contains(SlotTargetColor.Blanc))
                                                colorIsInTab = true;
                                        }
                                        else if(mainColor == SlotTargetColor.Blanc)
                                        {
                                            if((pathsColors.Contains(SlotTargetColor.Rouge) && pathsColors.Contains(SlotTargetColor.Bleu) && pathsColors.Contains(SlotTargetColor.Jaune)) || (pathsColors.Contains(SlotTargetColor.Violet) && pathsColors.Contains(SlotTargetColor.Jaune)) || (pathsColors.Contains(SlotTargetColor.Vert) && pathsColors.Contains(SlotTargetColor.Rouge)) || (pathsColors.Contains(SlotTargetColor.Orange) && pathsColors.Contains(SlotTargetColor.Bleu)) || pathsColors.Contains(SlotTargetColor.Blanc))
                                                colorIsInTab = true;
                                        }
                                    }
                                }

                                // When fewer sides are connected than there are openings, the
                                // overlay stays off. A full match turns the overlay on, sets
                                // colorChecked and adds one to NbConnected, which is how a
                                // Colors-mode target is counted.
                                if(pathsColors.Count < nbPath)
                                {
                                    pathElemON.gameObject.SetActive(false);
                                }
                                else if(colorIsInTab)
                                {
                                    pathElemON.gameObject.SetActive(true);
                                    colorChecked = true;
                                    Game.Instance.NbConnected++;
                                }
                                else
                                {
                                    pathElemON.gameObject.SetActive(false);
                                }
                            }
                            else if(path.color != targetColor && !colorChecked)
                            {
                                pathElem.color = targetColor - new Color(0f, 0f, 0f, 0.25f);
                                pathElemON.gameObject.SetActive(false);
                            }
                        }
                        else
                        {
                            // Linked tiles that are not targets never show the lit overlay.
                            pathElemON.gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        // An unlinked tile shows colorUnlinked on every side image. A target's
                        // marker is dimmed by lowering its alpha by 0.25, e.g. from 1 to 0.75, and
                        // its overlay is hidden.
                        if(pathesParams.top.path) pathesParams.top.path.color = colorUnlinked;
                        if(pathesParams.left.path) pathesParams.left.path.color = colorUnlinked;
                        if(pathesParams.bottom.path) pathesParams.bottom.path.color = colorUnlinked;
                        if(pathesParams.right.path) pathesParams.right.path.color = colorUnlinked;

                        if(SpType == SlotSpType.End)
                        {
                            pathElem.color = targetColor - new Color(0f, 0f, 0f, 0.25f);
                            if(pathElemON.gameObject.activeSelf)
                                pathElemON.gameObject.SetActive(false);
                        }
                        else if(pathElemON.gameObject.activeSelf)
                        {
                            pathElemON.gameObject.SetActive(false);
                        }
                    }
                }
                break;
        }
    }
}
