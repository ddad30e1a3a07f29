/*
 * Runs a sliding-road puzzle on a Unity UI grid. Each cell carries a road shape and a color group,
 * and a move shifts every cell of one color by one step in one of four directions. LevelData reads
 * and writes space-separated level lines, loaded through Resources and kept in a static cache
 * keyed by file name. When a level loads, its recorded moves are applied to scramble the board,
 * and playing the solution undoes them in reverse. SnapShot copies the grid into plain arrays for
 * validity checks and search, and Game is the content comparer for dictionaries keyed by
 * snapshots. After a drag, endDrag lays the cells out again and runs a flood-fill win check; a win
 * locks the cells and starts the walkers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class Game : MonoBehaviour, IEqualityComparer<Game.SnapShot>
{
    // background art
    public Image bg_img;
    public Sprite[] bg_sprites;

    // sound
    public RefAudioClip OnBeginDragSFX;
    public RefAudioClip OnEndDragSFX;

    public RefAudioClip OnGoodJobSFX;
    public RefAudioClip OnMoveHintSFX;
    
    // grid to use for the cells
    public RectTransform me;
    public RectTransform draganddropRoot;

    // win event
    public Button.ButtonClickedEvent onGoodJob;


    // prefab of a cell
    public Cell cellModel;

    // size of the grid
    public int sizeX;
    public int sizeY;

    // all cells
    public List<Cell> cells;

    // cached cells to acces by coordinates
    private Cell[,] cache;

    // number of colors already used
    private int countColors;

    // all wires by color
    private List<Cell>[] byColor;

    /// <summary>
    /// The events start with an empty delegate, so code can invoke them directly with no null check
    /// even when nothing is subscribed.
    /// </summary>
    public event Action onLevelLoaded = delegate { };
    public event Action onLevelPaused = delegate { };
    public event Action onLevelResumed = delegate { };
    public event Action onLevelCompleted = delegate { };
    /// <summary>
    /// Holds the time the level loaded, as Time.timeSinceLevelLoad. OnResume pushes it forward by
    /// the length of each pause, and endDrag measures elapsed play time from it.
    /// </summary>
    private float timer;


    // if we generate on start 
    public bool generate;


    /// <summary>
    /// The level read by the last LoadLevel. PlaySolution and AfterTuto replay its recorded moves.
    /// </summary>
    private LevelData currentLevel;


    /// <summary>
    /// The direction tables are shared by index: 0 is (-1,0), 1 is (1,0), 2 is (0,-1) and 3 is
    /// (0,1). Negating both components of a direction gives the move that undoes it.
    /// </summary>
    private static int[] dx = new int[] { -1, 1, 0, 0 };
    private static int[] dy = new int[] { 0, 0, -1, 1 };

    /// <summary>
    /// LoadLevel sets this only when the tutorial isn't forced off, so Restart keeps the previous
    /// value. It also offsets the background choice.
    /// </summary>
    public int Buddy;
    public Image[] spritesBuddy;

    public GameObject tuto;

    public class LevelData
    {
        public int sizeX;
        public int sizeY;
        /// <summary>
        /// The grid as stored in the file. LoadLevel builds the cells from it and then applies the
        /// recorded moves on top.
        /// </summary>
        public SnapShot s;
        public IList<int> solution_color;
        public IList<int> solution_direction;

        /// <summary>
        /// Maps a resource name to its raw lines. Each fromFile call parses the lines again, so
        /// every call returns new LevelData objects.
        /// </summary>
        private static Dictionary<string, string[]> cache;

        public LevelData() { }

        /// <summary>
        /// Captures the live grid of the game together with a recorded move list. SaveCurrentLevel
        /// uses this to append a level.
        /// </summary>
        public LevelData(Game g, IList<int> solution_color, IList<int> solution_direction)
        {
            sizeX = g.sizeX;
            sizeY = g.sizeY;
            s = new SnapShot(g);
            this.solution_color = solution_color;
            this.solution_direction = solution_direction;
        }

        /// <summary>
        /// Replays the moves from the stored snapshot. Each move must keep every cell of the moved
        /// color inside the grid and land it on an empty cell or a cell of the same color. A list
        /// with exactly one move is rejected. An empty list passes.
        /// </summary>
        public static bool isValid(LevelData l)
        {
            // the level is valid if we never try to play on a full cell
            SnapShot s = l.s;
            for (int i = 0; i < l.solution_color.Count; i++)
            {
                if (!s.possible(l.solution_color[i], dx[l.solution_direction[i]], dy[l.solution_direction[i]]))
                {
                    return false;
                }
                s = new SnapShot(s, l.solution_color[i], dx[l.solution_direction[i]], dy[l.solution_direction[i]]);
            }

            // Any list length other than 1 counts as valid, so a list with no moves is accepted.
            return l.solution_color.Count != 1; // and that it is not trivial
        }

        /// <summary>
        /// The line format is sizeX, sizeY, then for each cell a road value and a color, ordered
        /// x-major. After that comes a move count and that many color and direction pairs. A 2×1
        /// grid with k moves therefore has 2 + 4 + 1 + 2k numbers. The extra spaces that toLine
        /// writes are dropped by the trim and the empty-entry filter.
        /// </summary>
        public static LevelData fromLine(string l)
        {
            // convert the string of numbers to ints, ignoring empty entries
            List<int> values = new List<string>(l.Trim().Split(new char[] { ' ' })).FindAll(x => !string.IsNullOrEmpty(x)).ConvertAll<int>(int.Parse);
            LevelData ret = new LevelData();

            // the level always start with the dimensions
            int i = 0;
            ret.sizeX = values[i++];
            ret.sizeY = values[i++];

            // This constructor leaves both hash fields at zero and doesn't recompute them after
            // the arrays are filled below. Equality with this snapshot therefore still falls
            // through to the cell-by-cell check.
            ret.s = new SnapShot(ret.sizeX, ret.sizeY);
            // then we have for each cell the kind of road and the color
            for (int x = 0; x < ret.sizeX; x++)
            {
                for (int y = 0; y < ret.sizeY; y++)
                {
                    // Each cell takes two consecutive numbers, road first and then color, so i
                    // advances twice per cell.
                    ret.s.r[x, y] = (Cell.Road)values[i++];

                    ret.s.colors[x, y] = values[i++];
                }
            }

            // then the solution in order by color after by direction
            int countStates = values[i++];
            ret.solution_color = new List<int>();
            ret.solution_direction = new List<int>();
            for (int x = 0; x < countStates; x++)
            {
                ret.solution_color.Add(values[i++]);
                ret.solution_direction.Add(values[i++]);
            }
           
            return ret;
        }

        /// <summary>
        /// Writes numbers in the order fromLine reads them. The result starts and ends with a
        /// space, which fromLine's Trim and empty filter absorb.
        /// </summary>
        public static string toLine(LevelData ld)
        {
            List<int> values = new List<int>();
            values.Add(ld.sizeX);
            values.Add(ld.sizeY);
            for (int x = 0; x < ld.sizeX; x++)
            {
                for (int y = 0; y < ld.sizeY; y++)
                {
                    values.Add((int)ld.s.r[x, y]);
                    values.Add(ld.s.colors[x, y]);
                }
            }
            values.Add(ld.solution_color.Count);
            for (int x = 0; x < ld.solution_color.Count; x++)
            {
                values.Add(ld.solution_color[x]);
                values.Add(ld.solution_direction[x]);
            }

            string ret = " ";
            foreach (int i in values)
            {
                ret += i + " ";
            }

            return ret;
        }

        public static IList<LevelData> fromFile(string r)
        {
            // The cache is created on first use and is shared by every caller of fromFile and
            // toFile.
            if (cache == null)
            {
                cache = new Dictionary<string, string[]>();
            }

            string[] lines;
            if (cache.ContainsKey(r))
            {
                lines = cache[r];
            }
            else
            {

                TextAsset asset = Resources.Load<TextAsset>(r);
                // A missing asset gives an empty list and isn't cached, so a later call tries to
                // load it again. Indexing into that empty list, as LoadLevel does, throws.
                if (asset == null)
                {
                    return new List<LevelData>();
                }

                lines = asset.text.Split('\n');

                cache[r] = lines;
            }
            // Blank lines, such as the one after a trailing newline, are skipped before parsing.
            return (new List<string>(lines)).FindAll(x => x != string.Empty).ConvertAll<LevelData>(fromLine);
        }

        /// <summary>
        /// Updates the cache first so that later fromFile calls see the new lines without reloading
        /// the asset. It then writes the file under the project's Resources folder with a .txt
        /// extension.
        /// </summary>
        public static void toFile(string filename, LevelData[] levels)
        {
            if (cache == null) cache = new Dictionary<string, string[]>();

            string[] lines = Array.ConvertAll(levels, toLine);

            cache[filename] = lines;

            System.IO.File.WriteAllLines(Application.dataPath + "/Resources/" + filename + ".txt", lines);
        }
    }

    /// <summary>
    /// Reads every existing level in the file, appends the current grid, and rewrites the whole
    /// file.
    /// </summary>
    private void SaveCurrentLevel(string filename, IList<int> solution_color, IList<int> solution_direction)
    {
        List<LevelData> datas = new List<LevelData>(LevelData.fromFile(filename));
        datas.Add(new LevelData(this, solution_color, solution_direction));

        LevelData.toFile(filename, datas.ToArray());
    }

    // A snapshot of the actual state of the grid, as road and color for each cell.
    public partial struct SnapShot
    {
        /// <summary>
        /// The two running hashes come from recomputeHash. One is built from colors and the other
        /// from road shapes, and GetHashCode and Equals use both.
        /// </summary>
        public int hashCode;
        public int hashCode2;

        public Cell.Road[,] r;
        public int[,] colors;
        public int sizeX;
        public int sizeY;

        public SnapShot(int sizeX, int sizeY)
        {
            hashCode = 0;
            hashCode2 = 0;
            this.sizeX = sizeX;
            this.sizeY = sizeY;
            r = new Cell.Road[sizeX, sizeY];
            colors = new int[sizeX, sizeY];
        }

        /// <summary>
        /// Builds the state after shifting every cell of one color by (dx, dy). The caller must
        /// first check possible(color, dx, dy), because nothing here guards the bounds.
        /// </summary>
        public SnapShot(SnapShot s0, int color, int dx, int dy)
        {
            sizeX = s0.sizeX;
            sizeY = s0.sizeY;

            hashCode = 0;
            hashCode2 = 0;

            r = new Cell.Road[s0.sizeX, s0.sizeY];
            colors = new int[s0.sizeX, s0.sizeY];

            // empty everywhere
            for (int x = 0; x < sizeX; x++)
            {
                for (int y = 0; y < sizeY; y++)
                {
                    r[x, y] = Cell.Road.Empty;
                    colors[x, y] = -1;
                }
            }
            // fill all by a move in c direction
            for (int x = 0; x < sizeX; x++)
            {
                for (int y = 0; y < sizeY; y++)
                {
                    // The grid starts all empty, so a moved cell's old position stays empty unless
                    // another cell of the same color moves into it. Cells of other colors are
                    // copied in place. possible() guarantees no moved cell lands on one of them.
                    if (s0.colors[x, y] == color)
                    {
                        r[x + dx, y + dy] = s0.r[x, y];
                        colors[x + dx, y + dy] = s0.colors[x, y];
                    }
                    else if (s0.colors[x, y] != -1)
                    {
                        r[x, y] = s0.r[x, y];
                        colors[x, y] = s0.colors[x, y];
                    }
                }
            }

            recomputeHash();
        }

        public SnapShot(Game g)
        {
            hashCode = 0;
            hashCode2 = 0;
            sizeX = g.sizeX;
            sizeY = g.sizeY;
            r = new Cell.Road[g.sizeX, g.sizeY];
            colors = new int[g.sizeX, g.sizeY];
            for (int x = 0; x < g.sizeX; x++)
            {
                for (int y = 0; y < g.sizeY; y++)
                {
                    // Uses the game's indexer. It returns null for a removed empty cell or a cell
                    // that has moved away, and those positions become empty with color -1.
                    Cell c = g[x, y];
                    if (c == null)
                    {
                        r[x, y] = Cell.Road.Empty;
                        colors[x, y] = -1;
                    }
                    else
                    {
                        r[x, y] = c.r;
                        colors[x, y] = c.color;
                    }
                }
            }
            recomputeHash();
        }

        /// <summary>
        /// A move is allowed when every cell of the given color stays inside the grid and lands on
        /// an empty cell or a cell of the same color. A color with no cells always passes. Example:
        /// on a 3×1 grid, a color at x=2 can't move with dx=1, because x=3 is out of bounds.
        /// </summary>
        public bool possible(int color, int dx, int dy)
        {
            for (int x = 0; x < sizeX; x++)
            {
                for (int y = 0; y < sizeY; y++)
                {
                    if (colors[x, y] == color)
                    {
                        if (x + dx < 0 || x + dx >= sizeX || y + dy < 0 || y + dy >= sizeY)
                        {
                            return false;
                        }

                        if (colors[x + dx, y + dy] != -1 && colors[x + dx, y + dy] != color)
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Expands one breadth-first layer. For each state in current it tries every color and all
        /// four directions. States not yet in known are added to both known and the returned layer.
        /// Each entry records its parent state, the color and the direction, so a path can be
        /// rebuilt by following the parents. The dictionaries should be created with a Game
        /// comparer so that states compare by content.
        /// </summary>
        public static Dictionary<SnapShot, DicoPath> step(Dictionary<SnapShot, DicoPath> current, int nColors, Dictionary<SnapShot, DicoPath> known)
        {
            // check between the actual and all previous if one can reach a new state with only one color

            // return all next step
            Dictionary<SnapShot, DicoPath> ret = new Dictionary<SnapShot, DicoPath>();

            foreach (SnapShot s in current.Keys)
            {
                for (int c = 0; c < nColors; c++)
                {
                    for (int d = 0; d < dx.Length; d++)
                    {
                        if (s.possible(c, dx[d], dy[d]))
                        {
                            SnapShot s_next = new SnapShot(s, c, dx[d], dy[d]);
                            // known is shared across layers, so a state is kept only from the
                            // first layer that reaches it. That first layer is the shortest move
                            // count.
                            if (!known.ContainsKey(s_next))
                            {
                                DicoPath toAdd = new DicoPath(s, c, d);
                                known.Add(s_next, toAdd);
                                ret.Add(s_next, toAdd);
                            }
                        }
                    }
                }
            }
            return ret;
        }

        public struct DicoPath
        {
            public SnapShot papa;
            public int color;
            public int direction;

            public DicoPath(SnapShot p, int c, int d)
            {
                papa = p;
                color = c;
                direction = d;
            }
        }

        /// <summary>
        /// Adds every cell into the running values, which start at zero from the constructors.
        /// Example: a 2×1 grid with colors 0 and -1 gives 0, then 0×1927 + (-1)×97 = -97.
        /// Arithmetic wraps on overflow in the default unchecked context.
        /// </summary>
        private void recomputeHash()
        {
            for (int x = 0; x < sizeX; x++)
            {
                for (int y = 0; y < sizeY; y++)
                {
                    hashCode = hashCode * 1927 + colors[x, y] * 97;
                    hashCode2 = hashCode2 * 137 + (int)r[x, y];
                }
            }
        }
    }

    /// <summary>
    /// The hash comparison is a quick rejection. Matching hashes still need the full comparison of
    /// every cell. The grid size of a is used for both arrays, so both snapshots must have the same
    /// dimensions.
    /// </summary>
    public bool Equals(SnapShot a, SnapShot b)
    {
        if (a.hashCode != b.hashCode) return false;
        if (a.hashCode2 != b.hashCode2) return false;
        for (int x = 0; x < a.sizeX; x++)
        {
            for (int y = 0; y < a.sizeY; y++)
            {
                if (a.r[x, y] != b.r[x, y]) return false;
                if (a.colors[x, y] != b.colors[x, y]) return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Adds the two hashes, so equal snapshots always give equal codes, as dictionaries require.
    /// </summary>
    public int GetHashCode(SnapShot obj)
    {
        return obj.hashCode + obj.hashCode2;
    }

    // shortcut to access cached cells
    public Cell this[int x, int y]
    {
        get
        {
            // Out-of-range coordinates return null, and so do positions with no cell. Callers can
            // probe the neighbors of edge cells this way without bounds checks.
            if (x < 0 || y < 0 || x >= sizeX || y >= sizeY) return null;

            return cache[x, y];
        }
    }

    public void clearCells()
    {
        // The walker object of each cell is destroyed along with the cell itself.
        cells.ForEach(x => { Destroy(x.dudewalk.gameObject); Destroy(x.gameObject); });
        cells.Clear();
    }

    private void OnEnable()
    {
        if (generate)
        {
            StartCoroutine(multiGen());
        }
        else
        {
            // Levels are numbered 25 to a pack. For example, pack 2 and level 3 loads entry 53 of
            // the levels resource.
            LoadLevel("levels", Globals.I.current_level + Globals.I.current_pack * 25);
        }
    }

    public void Restart()
    {
        clearCells();
        // Passing forceNoTuto keeps the current Buddy and skips the tutorial, so the board always
        // comes back scrambled.
        LoadLevel("levels", Globals.I.current_level + Globals.I.current_pack * 25, true);
    }

    public void Next()
    {
        clearCells();
        LoadLevel("levels", Globals.I.current_level + Globals.I.current_pack * 25);
    }

    private System.Collections.IEnumerator multiGen()
    {
        // Keeps generation running while the application isn't focused.
        Application.runInBackground = true;
        while (true)
        {
            yield return new WaitForSeconds(1);

            // The integer Range excludes its upper bound, so n is 4 to 6 and the height is n+1 or
            // n+2.
            int n = UnityEngine.Random.Range(4, 7);
            clearCells();
            yield return new WaitForSeconds(1);
            Generate(n, n + UnityEngine.Random.Range(1, 3));
            yield return new WaitForSeconds(1);
        }
    }

    public void PlaySolution()
    {
        Restart();
        // Increments a global counter each time the solution is shown.
        Globals.I.a_quick.val++;
        StartCoroutine(CoPlaySolution(currentLevel.solution_color, currentLevel.solution_direction));
    }

    void LoadLevel(string filename, int level, bool forceNoTuto = false)
    {
        LevelData l = LevelData.fromFile(filename)[level];
        currentLevel = l;
        sizeX = l.sizeX;
        sizeY = l.sizeY;
        cells = new List<Cell>();
        cache = new Cell[sizeX, sizeY];
        for (int x = 0; x < sizeX; x++)
        {
            // Rows are created from the top down, so cells[0] is the top of column 0. That first
            // cell is the one used for picking the buddy and as the flood-fill start.
            for (int y = sizeY - 1; y >= 0; y--)
            {
                Cell c = mkcell(x, y);
                c.r = l.s.r[x, y];
                c.color = l.s.colors[x, y];
                cache[x, y] = c;
                c.culDeSac = false;
            }
        }

        if (!forceNoTuto)
        {
            Buddy = cells[0].dudewalk.PickBuddy();
        }

        // Example: with Buddy 1, level 4 and 3 sprites, the index is (1+4) % 3 = 2.
        bg_img.sprite = bg_sprites[(Buddy+level) % bg_sprites.Length];

        foreach (Cell c in cells)
        {
            c.dudewalk.init(Buddy);
        }

        // Empty cells are removed before colors are grouped and dead ends are marked, so that
        // neither step sees them.
        RemoveEmptyCells();
        computeByColor();

        // fill the culdesac
        for (int x = 0; x < sizeX; x++)
        {
            for (int y = sizeY - 1; y >= 0; y--)
            {
                if (cache[x, y] != null)
                {
                    // A cell whose link is missing after the empties are removed is marked as a
                    // dead end. floodfill later checks this flag.
                    if (cache[x, y].link1 == null || cache[x, y].link2 == null)
                    {
                        cache[x, y].culDeSac = true;
                    }
                }
            }
        }

        EndRoad();

        // The first level skips the scramble. The tutorial object is switched on 0.1 s later
        // through Invoke, which calls the method by its name string, so renaming starttuto breaks
        // this call.
        if (level == 0 && !forceNoTuto)
        {
            ui.animateFor(0.2f);
            Invoke("starttuto", 0.1f);

        }
        else
        {
            for (int i = 0; i < l.solution_color.Count; i++)
            {
                // Applies the recorded moves forward to scramble the board. CoPlaySolution undoes
                // them.
                moveColor(l.solution_color[i], dx[l.solution_direction[i]], dy[l.solution_direction[i]]);
            }
        }

        timer = Time.timeSinceLevelLoad;

        reposition();

        onLevelLoaded();
    }

    void starttuto()
    {
        tuto.SetActive(true);
    }

    /// <summary>
    /// countColors isn't reset here, so it keeps the largest value seen across loads. Example: cell
    /// colors {0,0,2} give countColors 3, and byColor[1] is an empty list.
    /// </summary>
    private void computeByColor()
    {
        // sort by color
        cells.ForEach(x => { countColors = Mathf.Max(countColors, x.color + 1); });
        byColor = new List<Cell>[countColors];
        for (int c = 0; c < countColors; c++)
        {
            byColor[c] = cells.FindAll(x => x.color == c);
        }
    }

    /// <summary>
    /// Empty cells are cleared from the cache and destroyed together with their walkers, so the
    /// indexer returns null at their positions.
    /// </summary>
    private void RemoveEmptyCells()
    {
        // remove cached empty cells to gain time
        List<Cell> empties = cells.FindAll(x => x.r == Cell.Road.Empty);
        empties.ForEach(x =>
        {
            cache[x.x, x.y] = null;
            Destroy(x.dudewalk.gameObject);
            Destroy(x.gameObject);
        });
        cells.RemoveAll(x => x.r == Cell.Road.Empty);
    }

    private void Generate(int sizeX, int sizeY)
    {
        this.sizeX = sizeX;
        this.sizeY = sizeY;
        cells = new List<Cell>();
        cache = new Cell[sizeX, sizeY];
        for (int x = 0; x < sizeX; x++)
        {
            for (int y = sizeY - 1; y >= 0; y--)
            {
                mkcell(x, y);
            }
        }
        // make a random road, restart as many as needed until it is long enough
        Cell start;
        // Every attempt first resets all cells. A road is accepted only when one was found and it
        // covers at least 15 cells.
        do
        {
            clear();
            start = makeRoad();
        } while (start == null || roadLength < 15);

        // The first piece gets color 0 and a random length from 1 to 3.
        makeColors(start, pieceLength(), 0);

        RemoveEmptyCells();
        computeByColor();
        EndRoad();


        // get number of steps
        List<int> solution_color = new List<int>();
        List<int> solution_direction = new List<int>();
   
        // Fills the two lists with the move sequence that is stored with the level.
        SnapShot.howLong(this, solution_color, solution_direction);

        // Generated levels are appended to the resource levels0, which is separate from the levels
        // resource that is played.
        SaveCurrentLevel("levels0", solution_color, solution_direction);

        reposition();
    }

    /// <summary>
    /// Counts the cells that report a road end. The first one found gets no walker, and every later
    /// one gets a walker.
    /// </summary>
    private void EndRoad()
    {
        int numDudes = 0;
        foreach (Cell c in cells)
        {
            if (c.EndRoad())
            {
                numDudes++;
                c.dude = (numDudes >= 2);
            }
            else
            {
                c.dude = false;
            }
        }
    }

    System.Collections.IEnumerator CoPlaySolution(IList<int> solution_color,IList<int> solution_direction)
    {
        lockCells(true);
        ui.animateFor(1.1f);
        yield return new WaitForSeconds(1);
        // Walks the recorded moves backwards with negated directions, undoing the scramble one
        // step at a time. The nested animation is pumped by hand so that each step finishes its
        // 0.5 s slide before the next begins. endDrag then runs the win check.
        for(int i=solution_color.Count - 1;i >= 0;i--)
        {
            moveColor(solution_color[i], -dx[solution_direction[i]], -dy[solution_direction[i]]);
            System.Collections.IEnumerator move = reposition(0.5f);
            while (move.MoveNext())
            {
                yield return move.Current;
            }
        }
        endDrag();
    }

    public void AfterTuto()
    {
        StartCoroutine(CoPlayAntiSolutionTuto(currentLevel.solution_color, currentLevel.solution_direction));
    }

    /// <summary>
    /// Plays the recorded moves forward with animation after the tutorial. This scrambles the board
    /// the way LoadLevel does for other levels, and the cells are unlocked when it ends.
    /// </summary>
    System.Collections.IEnumerator CoPlayAntiSolutionTuto(IList<int> solution_color, IList<int> solution_direction)
    {
        lockCells(true);
        ui.animateFor(1.1f);
        yield return new WaitForSeconds(1);
        for (int i = 0; i < solution_color.Count; i++)
        {
            moveColor(solution_color[i], dx[solution_direction[i]], dy[solution_direction[i]]);
            System.Collections.IEnumerator move = reposition(0.5f);
            while (move.MoveNext())
            {
                yield return move.Current;
            }
        }
        lockCells(false);
    }

    /// <summary>
    /// No bounds check is done, so callers must first check with canMoveColor. The cells keep their
    /// list order, and only their coordinates and the cache change.
    /// </summary>
    public void moveColor(int color, int dx, int dy)
    {
        List<Cell> cs = byColor[color];

        // All old positions are cleared before any new ones are written. Example: cells at (1,0)
        // and (2,0) moving by dx=1 in a single pass would put the first cell at (2,0) and then
        // clear (2,0) when handling the second cell, losing the first.
        foreach (Cell x in cs)
        {
            cache[x.x, x.y] = null;
        }

        foreach (Cell x in cs)
        {
            x.x += dx;
            x.y += dy;
            cache[x.x, x.y] = x;
        }
    }

    /// <summary>
    /// Resets shape, color and dead-end flag but keeps every cell object and its coordinates, so a
    /// new road can be tried on the same grid.
    /// </summary>
    private void clear()
    {
        foreach (Cell c in cells)
        {
            c.r = Cell.Road.Empty;
            c.color = -1;
            c.culDeSac = false;
        }
    }

    private int roadLength
    {
        get
        {
            int ret = 0;
            foreach (Cell x in cells)
            {
                ret += (x.r == Cell.Road.Empty ? 0 : 1);
            }
            return ret;
        }
    }

    /// <summary>
    /// The choices are weighted: length 1 with a chance of 1/6, length 2 with 2/6 and length 3 with
    /// 3/6.
    /// </summary>
    private int pieceLength()
    {
        int[] p = new int[] { 1, 2, 2, 3, 3, 3 };
        return p[UnityEngine.Random.Range(0, p.Length)];
    }

    /// <summary>
    /// Colors the road by walking from s. i counts the cells left in the current piece. When it
    /// reaches 0, a new length is drawn and the color number increases. It stops at a null link or
    /// at an already colored cell, and returns the last color it used.
    /// </summary>
    private int makeColors(Cell s, int i, int color)
    {
        if (s == null || s.color != -1) { return color; }

        if (i == 0)
        {
            i = pieceLength();
            
            color++;
        }

        s.color = color;
        Cell f1 = s.link1;
        Cell f2 = s.link2;
        // A cell with two uncolored neighbors, such as the start in the middle of the road, sends
        // one side first. The other side then starts a new piece with the next color.
        if (f1 != null && f2 != null && f1.color == -1 && f2.color == -1)
        {
            // go on
            color = makeColors(f1, i - 1, color);
            return makeColors(f2, pieceLength(), color + 1);
        }
        return makeColors(f1 != null && f1.color == -1 ? f1 : f2, i - 1, color);
    }


    /// <summary>
    /// Picks a random start cell and tries its road shapes one at a time. It must be possible to
    /// extend the road from both of the start's links. After each failure the whole grid is
    /// cleared, and null means no shape worked.
    /// </summary>
    private Cell makeRoad()
    {
        Cell s = cells[UnityEngine.Random.Range(0, cells.Count)];
        IEnumerator<Cell.Road> roads = Cell.ieRandRoads();
        while (roads.MoveNext())
        {
            s.r = roads.Current;
            if (makeRoad(s.link1, s) && makeRoad(s.link2, s))
            {
                return s;
            }

            clear();
        }
        return null;
    }

    /// <summary>
    /// A null link marks the parent as a dead end, and that still counts as success. A cell that
    /// already has a road succeeds only if it links back to the parent. Otherwise each shape is
    /// tried that links back to the parent, with the links read after the shape is set, and the
    /// search continues through both links. On failure the cell is reset to Empty.
    /// </summary>
    private bool makeRoad(Cell s, Cell parent)
    {
        if (s == null) { parent.culDeSac = true; return true; }
        if (s.r != Cell.Road.Empty)
        {
            return s.link1 == parent || s.link2 == parent;
        }
        IEnumerator<Cell.Road> roads = Cell.ieRandRoads();
        while (roads.MoveNext())
        {
            s.r = roads.Current;
            if ((s.link1 == parent || s.link2 == parent)
            && makeRoad(s.link1, s)
            && makeRoad(s.link2, s)
            )
            {
                return true;
            }
        }
        s.r = Cell.Road.Empty;
        return false;
    }

    public bool canMoveColor(int c, int dx, int dy)
    {
        // Asks every cell of the color through Cell.canMove. A color with no cells passes.
        return byColor[c].TrueForAll(x => x.canMove(dx, dy));
    }

    /// <summary>
    /// Returns the direction indices, into dx and dy, in which the color can move.
    /// </summary>
    private List<int> DirectionsPossibles(int c)
    {
        List<int> ret = new List<int>();
        for (int d = 0; d < dx.Length; d++)
        {
            if (canMoveColor(c, dx[d], dy[d]))
            {
                ret.Add(d);
            }
        }
        return ret;
    }

    /// <summary>
    /// Makes n attempts. Each picks a random color, skips it if the color can't move, and otherwise
    /// moves it in a random allowed direction. Every applied move is appended to colors and
    /// directions.
    /// </summary>
    public void Shuffle(int n, List<int> colors, List<int> directions)
    {
        int countShuffled = 0;
        for (int a = 0; a < n; a++)
        {
            int c = UnityEngine.Random.Range(0, countColors);

            List<int> allDirs = DirectionsPossibles(c);
            if (allDirs.Count == 0) continue;


            int d = allDirs[UnityEngine.Random.Range(0, allDirs.Count)];


            colors.Add(c);
            directions.Add(d);
            moveColor(c, dx[d], dy[d]);
            countShuffled++;
        }
    }



    /// <summary>
    /// Deepens the search one move at a time, with the state cache shared across depths. If a depth
    /// takes more than 2000 ms, max becomes i+2, so only one more depth runs, with endCut on.
    /// Example: with max 10, if depth 4 takes 2.5 s, max becomes 6, and depth 5 runs last. The
    /// newest non-null result is kept.
    /// </summary>
    private ShuffleResult SmartShuffle(int max)
    {
        Stack<int> solution_color = new Stack<int>();
        Stack<int> solution_direction = new Stack<int>();

        Dictionary<SnapShot, int> cache = new Dictionary<SnapShot,int>(this);
        ShuffleResult result = null;

        for (int i = 1; i < max; i++)
        {
            System.DateTime start = System.DateTime.Now;
            var temp = SmartShuffle(i == max - 1, i, solution_color, solution_direction, cache, 0, result==null ? 0 : result.p);
            if ((System.DateTime.Now - start).TotalMilliseconds > 2000)
            {
                max = i + 2;
            }
            if (temp != null)
            {
                result = temp;
            }
        }

        return result;
    }

    /// <summary>
    /// Depth-first search over every color and direction. It moves the live grid and undoes each
    /// move after trying it. cache holds the shallowest depth at which each state was reached, and
    /// a state already seen at a smaller depth is pruned.
    /// </summary>
    private ShuffleResult SmartShuffle(bool endCut, int max, Stack<int> solution_color, Stack<int> solution_direction, Dictionary<SnapShot,int> cache, int p, int best)
    {
        SnapShot snap = new SnapShot(this);

        if (cache.ContainsKey(snap) && cache[snap] < p)
        {
            return null;
        }
        cache[snap] = p;

        ShuffleResult ret = null;

        #region Shuffle
        if (p <= max)
        {
            for (int color = 0; color < countColors; color++)
            {
                solution_color.Push(color);

                for (int dd = 0; dd < dx.Length; dd++)
                {
                    if (canMoveColor(color, dx[dd], dy[dd]))
                    {
                        solution_direction.Push(dd);

                        moveColor(color, dx[dd], dy[dd]);

                        var temp = SmartShuffle(endCut, max, solution_color, solution_direction, cache, p + 1, best);
                        if (temp != null)
                        {
                            if (ret == null || ret.p < temp.p)
                            {
                                ret = temp;
                                if (ret.p > best)
                                {
                                    best = ret.p;
                                }
                                // With endCut, a result at full depth returns at once without
                                // undoing its moves. Each caller returns the same way, so the grid
                                // is left in the found state.
                                if (ret.p == max && endCut)
                                {
                                    return ret;
                                }
                            }
                        }
                        solution_direction.Pop();

                        moveColor(color, -dx[dd], -dy[dd]);

                    }
                }


                solution_color.Pop();

            }
        }
        #endregion

        // A branch with no deeper result records its own path only if it beats best. p-1 is the
        // number of moves made. Copying a Stack through its constructor reverses the order, so the
        // first move pushed ends up on top of the copy.
        if (ret == null && p > best)
        {
            ret = new ShuffleResult();
            ret.p = p - 1;
            ret.solution_color = new Stack<int>(solution_color);
            ret.solution_direction = new Stack<int>(solution_direction);
        }
        return ret;
    }

    private class ShuffleResult
    {
        /// <summary>
        /// The number of moves in the recorded path.
        /// </summary>
        public int p;
        public Stack<int> solution_color;
        public Stack<int> solution_direction;
    }

    /// <summary>
    /// Lays the cells out again whenever the grid rect changes size, for example after a screen or
    /// parent resize.
    /// </summary>
    void LateUpdate()
    {
        Vector2 size = me.rect.size;
        if (size != exSize)
        {
            exSize = size;
            reposition();
        }
    }

    private Cell mkcell(int x, int y)
    {
        // Each new cell is added to the list and the cache and starts empty with color -1. Callers
        // fill in its road and color afterwards.
        Cell cell = Instantiate(cellModel);
        cell.rectTransform.SetParent(me);
        cells.Add(cell);
        cell.transform.localScale = Vector3.one;
        cell.x = x;
        cell.y = y;
        cache[cell.x, cell.y] = cell;
        cell.color = 0;
        cell.draganddropRoot = draganddropRoot;
        cell.game = this;
        cell.color = -1;
        cell.r = Cell.Road.Empty;
        return cell;
    }


    public void OnPause()
    {
        startPause = UnityEngine.Time.time;
        onLevelPaused();
    }

    public void OnResume()
    {
        // Adds the paused time to the start mark. Example: loaded at 10, paused from 20 to 50,
        // finished at 80. The timer becomes 40, so 40 s of play count toward the 60 s fast-finish
        // check.
        timer += UnityEngine.Time.time - startPause;
        onLevelResumed();
    }

    public void endDrag()
    {
        reposition();
        if (goodjob)
        {
            foreach (Image i in spritesBuddy)
            {
                i.sprite = cells[0].dudewalk.animations[0];
            }

            SoundEventManager.I.PlayMulti(OnGoodJobSFX, 0);

            // A level finished within 60 s of play increments the fast counter.
            if (UnityEngine.Time.timeSinceLevelLoad - timer <= 60)
            {
                Globals.I.a_fast.val++;
            }


            lockCells(true);
            onLevelCompleted();
            foreach (Cell c in cells)
            {
                if (c.dude)
                {
                    // Each cell with a walker starts walking, and onGoodJob is passed along to be
                    // invoked from the walk.
                    c.dudewalk.walk(this, c, onGoodJob.Invoke, ui);
                }
            }
        }
    }

    public void lockCells(bool locked)
    {
        foreach (Cell c in cells)
        {
            // Turning off blocksRaycasts as well keeps the locked cells from receiving drag input.
            c.canvasGroup.interactable = !locked;
            c.canvasGroup.blocksRaycasts = !locked;
        }
    }

    /// <summary>
    /// The board is solved when a flood fill from cells[0] reaches every cell and every dead-end
    /// flag matches. cells must not be empty.
    /// </summary>
    public bool goodjob
    {
        get
        {
            List<Cell> all = new List<Cell>();
            if (!floodfill(all, cells[0]))
            {
                return false;
            }

            return all.Count == cells.Count;
        }
    }




    /// <summary>
    /// For each cell, counts each of its two links that is missing or not linked back. A closed
    /// loop where every link is mutual gives 0.
    /// </summary>
    private int number_cul_sac
    {
        get
        {
            int ret = 0;
            foreach (Cell c in cells)
            {
                Cell l1 = c.link1;
                Cell l2 = c.link2;
                if (l1 == null || !l1.islinkedTo(c))
                {
                    ret++;
                }
                if (l2 == null || !l2.islinkedTo(c))
                {
                    ret++;
                }
            }
            return ret;
        }
    }

    /// <summary>
    /// Follows only mutual links. The visited check stops the recursion on loops, and a cell that
    /// was already visited counts as a success. Because of short-circuiting, once a branch fails
    /// the rest of that branch is skipped. Each cell must be flagged as a dead end exactly when it
    /// has one mutual link.
    /// </summary>
    private bool floodfill(List<Cell> all, Cell s)
    {
        if (all.Contains(s)) return true;

        all.Add(s);
        Cell l1 = s.link1;
        Cell l2 = s.link2;

        int countLinked = 0;
        bool ret = true;
        if (l1 != null && l1.islinkedTo(s))
        {
            countLinked++;
            ret = ret && floodfill(all, l1);
        }

        if (l2 != null && l2.islinkedTo(s))
        {
            ret = ret && floodfill(all, l2);
            countLinked++;
        }

        return ret && s.culDeSac == (countLinked == 1);
    }

    private void makeSquare()
    {
        RectTransform t = me.parent.GetComponent<RectTransform>();

        // Because offsetMax mirrors offsetMin, adding offsetMin and subtracting offsetMax adds
        // back both insets. Repeated calls therefore start from the full parent size instead of
        // shrinking.
        Vector2 s = t.rect.size + t.offsetMin - t.offsetMax;

        float w0 = s.y / sizeY * sizeX;
        float h0 = s.x / sizeX * sizeY;


        float ox = 0;
        float oy = 0;
        // make the grid square 
        if (w0 < s.x)
        {
            ox = (s.x - w0) / 2;
        }
        else
        {
            oy = (s.y - h0) / 2;
        }

        t.offsetMin = new Vector2(ox, oy);
        t.offsetMax = -t.offsetMin;

    }

    private void reposition()
    {
        makeSquare();
        //make reorder here, to be sure it is clean, also for start/stop
        cells.Sort((Cell a, Cell b) => { return b.y - a.y; });
        foreach (Cell c in cells)
        {
            c.rectTransform.SetParent(draganddropRoot);
            c.rectTransform.SetParent(me);
            c.transform.localScale = Vector3.one;
        }


        Vector2 size = me.rect.size;
        // Example: a 600×600 grid of 5×5 gives 120-pixel cells, so cell (2,3) spans from (240,360)
        // to (360,480).
        Vector2 c0 = new Vector2(size.x / sizeX, size.y / sizeY);
        foreach (Cell c in cells)
        {
            c.rectTransform.offsetMin = new Vector2(c0.x * c.x, c0.y * c.y);
            c.rectTransform.offsetMax = c.rectTransform.offsetMin + c0;
        }
    }

    /// <summary>
    /// The last size seen by LateUpdate, used to detect resizes.
    /// </summary>
    private Vector2 exSize;
    float startPause;

    /// <summary>
    /// Same layout as reposition(), but cells slide toward their targets at the grid's diagonal
    /// length per second. Each yield waits one frame. When the time runs out, every cell snaps to
    /// its exact position.
    /// </summary>
    System.Collections.IEnumerator reposition(float time)
    {
        SoundEventManager.I.Play(OnMoveHintSFX, 0);

        ui.animateFor(time + 0.5f);

        makeSquare();
        //make reorder here, to be sure it is clean, also for start/stop
        cells.Sort((Cell a, Cell b) => { return b.y - a.y; });
        foreach (Cell c in cells)
        {
            c.rectTransform.SetParent(draganddropRoot);
            c.rectTransform.SetParent(me);
            c.transform.localScale = Vector3.one;
        }


        Vector2 size = me.rect.size;
        Vector2 c0 = new Vector2(size.x / sizeX, size.y / sizeY);

        float start = Time.time;
        while (Time.time - start < time)
        {
            yield return 1;
            foreach (Cell c in cells)
            {
                c.rectTransform.offsetMin = Vector2.MoveTowards(c.rectTransform.offsetMin, new Vector2(c0.x * c.x, c0.y * c.y), Time.deltaTime * size.magnitude);
                c.rectTransform.offsetMax = c.rectTransform.offsetMin + c0;
            }
        }
        foreach (Cell c in cells)
        {
            c.rectTransform.offsetMin = new Vector2(c0.x * c.x, c0.y * c.y);
            c.rectTransform.offsetMax = c.rectTransform.offsetMin + c0;
        }
    }

    public UI ui;
}
