using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Random boards on the current game's slots (Game.game3D or Game.game2D): a random spanning
/// forest grown from the sources over every cell (at most three open sides a cell, so no Plus),
/// targets on its leaves (and, with mixed colours, on cells joining two trees of different
/// colours), each cell's shape and turn taken from its open sides, then scrambled with random turns.
/// </summary>
public class LevelsGenerator : MonoBehaviour
{
    private static LevelsGenerator _instance = null;

    public static LevelsGenerator Instance
    {
        get
        {
            if (_instance == null) _instance = FindObjectOfType<LevelsGenerator>();
            return _instance;
        }
    }

    // Open sides of each shape before any turn (bit per Dir); a turn moves side d to (d + 3) % 4.
    static readonly int[] baseSides = { 0, 1 << 1 | 1 << 3, 1 << 1 | 1 << 2, 1 << 1 | 1 << 2 | 1 << 3, 1 << 1 };
    static readonly SlotType[] shapes = { SlotType.End, SlotType.Straight, SlotType.Curve, SlotType.Cross };

    Game3D g3;
    Game2D g2;
    int n;
    int[] open;
    int[] owner;

    /// <summary>True when that side of the slot stays on the board.</summary>
    public static bool CheckCanConnect(int slotID, Dir dir, int width, int height)
    {
        switch (dir)
        {
            case Dir.Top: return slotID >= width;
            case Dir.Left: return slotID % width > 0;
            case Dir.Bottom: return slotID < width * (height - 1);
            default: return slotID % width < width - 1;
        }
    }

    public void GenerateClassicGame() { Generate(false); }

    public void GenerateColorGame() { Generate(true); }

    void Generate(bool colors)
    {
        Game game = Game.Instance;
        g3 = game as Game3D;
        g2 = game as Game2D;
        n = g3 != null ? g3.btns.Count : g2.btns.Count;
        int w = (int)Game.gameSize.x, h = (int)Game.gameSize.y;
        int nbTargets = (game.maxTargets > 0) ? Random.Range(game.minTargets, game.maxTargets + 1) : Random.Range(Mathf.RoundToInt(n * 0.24f), Mathf.RoundToInt(n * 0.34f) + 1);
        int nbSources = colors ? Mathf.Max(1, Random.Range(game.minColors, game.maxColors + 1)) : 1;
        bool mix = colors && game.useMixColors && nbSources > 1;

        int[] sp = new int[n];
        SlotTargetColor[] palette = { SlotTargetColor.Rouge, SlotTargetColor.Bleu, SlotTargetColor.Jaune };
        Utils.shuffle(palette);
        List<int> joins = new List<int>();
        for (int attempt = 0; ; attempt++)
        {
            if (game.useLoop && joins.Count == 0) joins = AddLoops(w, h);
            List<int> seeds = new List<int>();
            while (seeds.Count < nbSources)
            {
                int s = Random.Range(0, n);
                if (!seeds.Contains(s)) seeds.Add(s);
            }
            if (!Grow(seeds)) continue;
            // Accept a board once each source opens at least two sides (an End shape stops the
            // flood) and a loop level crosses the edge somewhere.
            bool ok = true;
            foreach (int s in seeds) if (colors && Bits(open[s]) < 2) ok = false;
            bool crosses = joins.Count == 0;
            foreach (int j in joins) if ((open[j / 4] >> (j % 4) & 1) == 1) crosses = true;
            if ((!ok || !crosses) && attempt < 100) continue;

            for (int i = 0; i < n; i++) sp[i] = 0;
            if (colors) foreach (int s in seeds) sp[s] = 1;
            else
            {
                List<int> starts = new List<int>();
                for (int i = 0; i < n; i++) if (Bits(open[i]) >= 2) starts.Add(i);
                sp[starts[Random.Range(0, starts.Count)]] = 1;
            }

            int nbMixed = 0;
            if (mix)
            {
                // A leaf next to a cell of another colour's tree opens towards it: both colours reach it.
                int wanted = Random.Range(1, 3);
                for (int t = Random.Range(0, n), c = 0; c < n && nbMixed < wanted; c++, t = (t + 1) % n)
                {
                    if (sp[t] != 0 || Bits(open[t]) != 1) continue;
                    for (int d = 0; d < 4; d++)
                    {
                        int j = Next(t, d);
                        if (j < 0 || (open[t] >> d & 1) == 1 || sp[j] == 2 || Bits(open[j]) >= 3 || palette[owner[j] % 3] == palette[owner[t] % 3]) continue;
                        open[t] |= 1 << d;
                        open[j] |= 1 << (d + 2) % 4;
                        sp[t] = 2;
                        nbMixed++;
                        break;
                    }
                }
            }

            List<int> leaves = new List<int>();
            for (int i = 0; i < n; i++) if (sp[i] == 0 && Bits(open[i]) == 1) leaves.Add(i);
            if (leaves.Count < nbTargets - nbMixed && attempt < 100) continue;
            for (int k = Mathf.Max(1, nbTargets - nbMixed); k > 0 && leaves.Count > 0; k--)
            {
                int l = Random.Range(0, leaves.Count);
                sp[leaves[l]] = 2;
                leaves.RemoveAt(l);
            }
            break;
        }

        // Shapes and solved turns; then the targets take the colours that reach them.
        game.NbTargets = 0;
        for (int i = 0; i < n; i++)
        {
            BtnSlot slot = Slot(i);
            int turns = 0;
            slot.type = ShapeOf(open[i], out turns);
            slot.SpType = (SlotSpType)sp[i];
            slot.mainColor = colors && sp[i] == 1 ? palette[owner[i] % 3] : SlotTargetColor.None;
            if (sp[i] == 1)
            {
                if (colors)
                {
                    slot.sourceColor = slot.ConvertEnumToColor(slot.mainColor);
                    if (g3 != null) g3.btnSources.Add((BtnSlot3D)slot); else g2.btnSources.Add((BtnSlot2D)slot);
                }
                else if (g3 != null) g3.btnStart = (BtnSlot3D)slot; else g2.btnStart = (BtnSlot2D)slot;
            }
            else if (sp[i] == 2) game.NbTargets++;
            slot.Init(true, turns);
        }
        if (colors)
        {
            for (int i = 0; i < n; i++)
            {
                if (sp[i] != 2) continue;
                for (int d = 0; d < 4; d++)
                    if ((open[i] >> d & 1) == 1) SetPathColor(Next(i, d), (d + 2) % 4, palette[owner[Next(i, d)] % 3]);
                if (g3 != null) ((BtnSlot3D)Slot(i)).SetTargetColor(); else ((BtnSlot2D)Slot(i)).SetTargetColor();
            }
            Game.targetColorsReady = true;
        }

        // Scrambled until some target has an open side nothing joins.
        bool solved = true;
        while (solved)
        {
            for (int i = 0; i < n; i++) for (int t = Random.Range(0, 4); t > 0; t--) Slot(i).Turn(true);
            for (int i = 0; i < n; i++)
                for (int d = 0; d < 4 && sp[i] == 2; d++)
                    if (IsOpen(i, d) && (Next(i, d) < 0 || !IsOpen(Next(i, d), (d + 2) % 4))) solved = false;
        }

        if (game.useTimer)
        {
            Game.maxTimer = game.secondsPerTarget * game.NbTargets + (n - game.NbTargets);
            Game.curTimer = 0f;
        }
        game.CheckAllLinks();
    }

    // Random spanning forest: each step joins a cell outside to a tree cell with fewer than three open sides.
    bool Grow(List<int> seeds)
    {
        open = new int[n];
        owner = new int[n];
        for (int i = 0; i < n; i++) owner[i] = -1;
        for (int k = 0; k < seeds.Count; k++) owner[seeds[k]] = k;
        List<int> cand = new List<int>();
        for (int count = seeds.Count; count < n; count++)
        {
            cand.Clear();
            for (int i = 0; i < n; i++)
                if (owner[i] >= 0 && Bits(open[i]) < 3)
                    for (int d = 0; d < 4; d++)
                        if (Next(i, d) >= 0 && owner[Next(i, d)] < 0) cand.Add(i * 4 + d);
            if (cand.Count == 0) return false;
            int c = cand[Random.Range(0, cand.Count)], a = c / 4, dir = c % 4, b = Next(a, dir);
            open[a] |= 1 << dir;
            open[b] |= 1 << (dir + 2) % 4;
            owner[b] = owner[a];
        }
        return true;
    }

    // Joins one to three pairs of border cells across the edge; returns them as cell * 4 + side.
    List<int> AddLoops(int w, int h)
    {
        List<int> joins = new List<int>();
        for (int k = Random.Range(1, 4); k > 0; k--)
        {
            bool vertical = Random.Range(0, 2) == 0;
            int a = vertical ? Random.Range(0, w) : Random.Range(0, h) * w;
            int b = vertical ? (h - 1) * w + a : a + w - 1;
            int d = vertical ? (int)Dir.Top : (int)Dir.Left;
            if (Next(a, d) >= 0) continue;
            SetNext(a, d, b);
            SetNext(b, (d + 2) % 4, a);
            Slot(a).SetBordures();
            Slot(b).SetBordures();
            joins.Add(a * 4 + d);
        }
        return joins;
    }

    static int Bits(int m)
    {
        int c = 0;
        for (; m != 0; m >>= 1) c += m & 1;
        return c;
    }

    static SlotType ShapeOf(int sides, out int turns)
    {
        foreach (SlotType t in shapes)
        {
            int s = baseSides[(int)t];
            for (turns = 0; turns < 4; turns++, s = ((s >> 1) | (s << 3)) & 15)
                if (s == sides) return t;
        }
        turns = 0;
        return SlotType.Empty;
    }

    BtnSlot Slot(int i)
    {
        return g3 != null ? (BtnSlot)g3.btns[i] : g2.btns[i];
    }

    static PathParam3D Side(PathesParams3D p, int d)
    {
        return d == 0 ? p.top : d == 1 ? p.left : d == 2 ? p.bottom : p.right;
    }

    static PathParam2D Side(PathesParams2D p, int d)
    {
        return d == 0 ? p.top : d == 1 ? p.left : d == 2 ? p.bottom : p.right;
    }

    int Next(int i, int d)
    {
        return g3 != null ? Side(g3.btns[i].pathesParams, d).nextSlotID : Side(g2.btns[i].pathesParams, d).nextSlotID;
    }

    void SetNext(int i, int d, int v)
    {
        if (g3 != null) Side(g3.btns[i].pathesParams, d).nextSlotID = v; else Side(g2.btns[i].pathesParams, d).nextSlotID = v;
    }

    bool IsOpen(int i, int d)
    {
        return g3 != null ? Side(g3.btns[i].pathesParams, d).pathOpened : Side(g2.btns[i].pathesParams, d).pathOpened;
    }

    void SetPathColor(int i, int d, SlotTargetColor c)
    {
        if (g3 != null) Side(g3.btns[i].pathesParams, d).pathColor = c; else Side(g2.btns[i].pathesParams, d).pathColor = c;
    }
}
