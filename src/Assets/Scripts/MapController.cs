/*
 * Generates and holds the tile grid, and draws overlays on a world canvas sized to the map. Build
 * seeds each biom's base tile at random empty cells, then grows every placed tile outward one ring
 * per pass into empty four-neighbours using a weighted pick from its biom. It then swaps in spaced
 * advanced tiles and finally replaces biom edges with border tiles. Tiles are plain GameObjects
 * with a TileHandler under tilesParent, stored in tiles[x, y], where y is the world z. Biom
 * lookups go from a position to the tile's info and then by name through Bioms, so they need Build
 * to have filled tiles first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MapController : MonoBehaviour
{
    /// <summary>
    /// Parent for highlights and village borders; Awake sizes it to the map.
    /// </summary>
    public Canvas worldCanvas;
    public Transform tilesParent;
    /// <summary>
    /// Grid width and height; cells run from 0 to size.x - 1 and from 0 to size.y - 1.
    /// </summary>
    public Vector2Int size;
    /// <summary>
    /// Bioms contain a collection of tiles which are a possible tile for that biom.
    /// So tiles in the list of biom index 0 can only spawn in that biom.
    ///
    /// Except the first tile of bioms which are like the coast biom.
    /// Coast tiles can be found everywhere around the map but it's also an own biom.
    /// </summary>
    public Biom[] Bioms;
    /// <summary>
    /// Grid of spawned tile objects indexed [x, y]. During Build it is the snapshot each growth
    /// pass reads, while next receives the new tiles.
    /// </summary>
    [HideInInspector] public GameObject[,] tiles;

    [Space]
    [Header("UI")]
    [SerializeField]
    private GameObject Highlight = null;
    /// <summary>
    /// Highlight colours: positiv marks a free cell, negativ a cell held by another player's
    /// interactable.
    /// </summary>
    [SerializeField] private Color positiv = Color.blue, negativ = Color.red;
    [Space]
    [SerializeField]
    private GameObject borderPrefab = null;

    /// <summary>
    /// Highlight objects currently shown; DeleteHighlights empties it.
    /// </summary>
    private List<GameObject> Highlights = new List<GameObject>();

    /// <summary>
    /// Counts SpawnTile calls since Build reset it; the growth loop runs until it reaches
    /// totalTiles.
    /// </summary>
    private int currentTiles = 0;
    private int totalTiles;
    /// <summary>
    /// Working grid that SpawnTile writes to; during Build a non-null entry marks a cell as taken.
    /// </summary>
    private GameObject[,] next;

    private void Awake()
    {
        // Throws before anything is built when the seed counts of all bioms exceed the cell count,
        // since seed placement in Build keeps drawing until it finds an empty cell.
        if (!EnoughSize())
            throw new Exception("The size of the map is to small to fit the amount of bioms!");

        if (tilesParent == null)
            tilesParent = transform;

        // Sizes the world canvas to size.x by size.y canvas units.
        RectTransform rt = worldCanvas.GetComponent<RectTransform>();
        rt.sizeDelta = size;
    }

    public void Build()
    {
        // Clear destroys the old tile objects, and the arrays are then rebuilt from scratch.
        Clear();
        tiles = new GameObject[size.x, size.y];
        // Cloning a freshly created array gives an all-null grid of the same size.
        next = tiles.Clone()as GameObject[,];
        totalTiles = size.x * size.y;
        currentTiles = 0;

        //set base tiles on skelleton
        for (int i = 0; i < Bioms.Length; i++)
        {
            // Each biom places count seeds of its first tile, each at a cell not yet taken.
            for (int j = 0; j < Bioms[i].count; j++)
            {
                Vector2Int spawnPos = new Vector2Int(
                        UnityEngine.Random.Range(0, size.x),
                        UnityEngine.Random.Range(0, size.y));
                while (next[spawnPos.x, spawnPos.y] != null)
                {
                    spawnPos = new Vector2Int(
                        UnityEngine.Random.Range(0, size.x),
                        UnityEngine.Random.Range(0, size.y));
                }
                SpawnTile(Bioms[i].tiles[0], spawnPos);
            }
        }

        // Returns when tilesParent holds no children, such as when no biom placed a seed on a
        // first build; the growth loop below only ends once seeds have spread over every cell.
        if (tilesParent.childCount == 0)
        {
            return;
        }

        // Snapshot the seeds so the first pass spreads only from them.
        tiles = next.Clone() as GameObject[,];

        // Each pass spreads only from tiles in the snapshot. Tiles added during a pass go to next
        // and start spreading in the following pass, so every biom grows one cell outward per
        // pass.
        while (currentTiles < totalTiles)
        {
            for (int x = 0; x < size.x; x++)
            {
                for (int y = 0; y < size.y; y++)
                {
                    //building a chance system
                    if (tiles[x, y] != null)
                    {
                        // The biom is found from the tile's position, which reads the same
                        // snapshot cell back.
                        Biom Initbiom = getBiom(tiles[x, y]);
                        //calculate max propability number
                        int maxprop = 0;
                        // Sum of all weights in the biom.
                        for (int i = 0; i < Initbiom.tiles.Length; i++)
                        {
                            maxprop += Initbiom.tiles[i].prop;
                        }

                        //genarate a number between 0 and max propability
                        int propnum = UnityEngine.Random.Range(0, maxprop);

                        //get the tile that match the given number
                        int index = 0;
                        // Weighted pick: with props 5, 3 and 2, maxprop is 10. A propnum of 6
                        // fails the first tile (6 >= 5) and becomes 1, which selects the second
                        // tile since 1 < 3.
                        for (int i = 0; i < Initbiom.tiles.Length; i++)
                        {
                            if (propnum < Initbiom.tiles[i].prop)
                            {
                                index = i;
                                break;
                            }
                            else
                                propnum -= Initbiom.tiles[i].prop;
                        }
                        // One pick per source cell: every empty four-neighbour of (x, y) in this
                        // pass gets this same tile.
                        var res = Initbiom.tiles[index];


                        //some if's to get in the bounds of the 2d array
                        if (x < size.x - 1)
                        {
                            if (next[x + 1, y] == null)//do the same below
                            {
                                SpawnTile(res, new Vector2Int(x + 1, y));
                            }
                        }
                        if (x > 0)
                        {
                            if (next[x - 1, y] == null)
                            {
                                SpawnTile(res, new Vector2Int(x - 1, y));
                            }
                        }
                        if (y < size.y - 1)
                        {
                            if (next[x, y + 1] == null)
                            {
                                SpawnTile(res, new Vector2Int(x, y + 1));
                            }
                        }
                        if (y > 0)
                        {
                            if (next[x, y - 1] == null)
                            {
                                SpawnTile(res, new Vector2Int(x, y - 1));
                            }
                        }
                    }
                }
            }

            // Publishes this pass's additions so the next pass spreads from them.
            tiles = next.Clone() as GameObject[,];
        }

        //advanced tiles that are not for spawning in every biom
        foreach (Biom biom in Bioms)
        {
            foreach (Tile tile in biom.tiles)
            {
                // Only tiles flagged advanced are scattered here; the rest appear only through
                // seeding and growth.
                if (!tile.advanced)
                {
                    continue;
                }


                List<Vector2Int> spawnedIn = new List<Vector2Int>();
                //ammont of tiles to spawn from tile.countPerHoundred by getting the total ammount of tiles on the map
                int amount = (int)((tile.countPerHoundred / 100f) * size.x * size.y);
                for (int i = 0; i < amount; i++)
                {
                    Vector2Int position;
                    // Redraws until the cell keeps at least distance from every cell already
                    // accepted for this tile; cells of other advanced tiles are not considered.
                    do
                    {
                        position = new Vector2Int(
                            UnityEngine.Random.Range(0, size.x),
                            UnityEngine.Random.Range(0, size.y));
                    }
                    while (!KeepsDistance(position, spawnedIn, tile.distance));
                    // A drawn cell outside this biom uses up the attempt without placing anything,
                    // so fewer than amount tiles can result.
                    if (getBiom(position) != biom)
                        continue;
                    spawnedIn.Add(position);
                }

                foreach (Vector2Int pos in spawnedIn)
                {
                    // The grown tile object is destroyed and the advanced tile takes its place in
                    // tiles.
                    Destroy(tiles[pos.x, pos.y].gameObject);
                    tiles[pos.x, pos.y] = SpawnTile(tile, pos);
                }
            }
        }

        //building borders of the biom
        foreach (Biom biom in Bioms)
        {
            // Bioms without a border tile keep their edges as grown.
            if (biom.borderTile == null)
            {
                continue;
            }
            //save positions of borders first
            List<Vector2Int> borderPos = new List<Vector2Int>();

            // Positions are collected before any replacement, so every neighbour check for this
            // biom sees the grown tiles rather than freshly placed border tiles.
            for (int x = 0; x < size.x; x++)
            {
                for (int y = 0; y < size.y; y++)
                {
                    if (biom == getBiom(tiles[x, y]))
                    {
                        //checks if neighboor tile is not from this biom
                        bool notSameNeighboor = false;
                        // Checks all eight neighbours, skipping the cell itself and any outside
                        // the grid, so the map edge alone makes no border. The break ends the j
                        // loop, and the i condition ends the outer loop once a foreign neighbour
                        // is found.
                        for (int i = -1; i <= 1 && !notSameNeighboor; i++)
                        {
                            for (int j = -1; j <= 1; j++)
                            {
                                if (i == 0 && j == 0)
                                {
                                    continue;
                                }
                                Vector2Int neighboorPos = new Vector2Int(x + i, y + j);

                                if (neighboorPos.x >= 0 && neighboorPos.x <= size.x - 1 &&
                                        neighboorPos.y >= 0 && neighboorPos.y <= size.y - 1)
                                {

                                    if (biom != getBiom(tiles[neighboorPos.x, neighboorPos.y]))
                                    {
                                        notSameNeighboor = true;
                                        break;
                                    }
                                }
                            }
                        }

                        if (notSameNeighboor)
                        {
                            // The cell is stored from the tile's transform position, converted to
                            // grid coordinates.
                            borderPos.Add(GameManager.instance.ToVector2Int(tiles[x, y].transform.position));
                        }
                    }
                }
            }

            //conviert the collected border positions to border tiles
            foreach (Vector2Int pos in borderPos)
            {
                // Later bioms in the array see these border tiles in their own checks, since they
                // are already in tiles; getBiom on them returns whichever biom lists a tile of
                // that name, or null.
                Destroy(tiles[pos.x, pos.y].gameObject);

                tiles[pos.x, pos.y] = SpawnTile(biom.borderTile, pos);
            }
        }
    }

    /// <summary>
    /// This checks if the other positions have a minimum distance to the given position.
    /// </summary>
    private bool KeepsDistance(Vector2Int pos, List<Vector2Int> others, int distance)
    {
        // Straight-line distance: with distance 3, (2, 2) against (0, 0) is rejected because 2.83
        // < 3, while (3, 0) is accepted. An empty list always passes.
        foreach (Vector2Int p in others)
        {
            if (Vector2Int.Distance(pos, p) < distance)
                return false;
        }
        return true;
    }

    /// <summary>
    /// Swaps the tile at pos for its biom's first tile, the same tile used for seeding. pos must
    /// hold a tile whose name some biom lists.
    /// </summary>
    public void ReplaceToBase(Vector2Int pos)
    {
        Biom biom = getBiom(pos);
        Destroy(tiles[pos.x, pos.y].gameObject);
        tiles[pos.x, pos.y] = SpawnTile(biom.tiles[0], pos);
    }

    #region Utilitys
    public bool TileStandable(Vector2Int pos)
    {
        return getTile(pos).standable;
    }

    /// <summary>
    /// Reads the Tile data from the TileHandler on the grid object; pos must be inside the grid.
    /// </summary>
    public Tile getTile(Vector2Int pos)
    {
        return tiles[pos.x, pos.y].GetComponent<TileHandler>().tileInfo;
    }
    /// <summary>
    /// Resolves through the tile's name in Bioms, so it returns null for a tile that no biom lists.
    /// </summary>
    public Biom getBiom(Vector2Int pos)
    {
        return getBiom(tiles[pos.x, pos.y].GetComponent<TileHandler>().tileInfo);
    }
    /// <summary>
    /// Truncates the object's world x and z to a grid cell and looks up whatever tile is stored
    /// there now.
    /// </summary>
    public Biom getBiom(GameObject tile)
    {
        Vector2Int pos = new Vector2Int((int)tile.transform.position.x, (int)tile.transform.position.z);
        return getBiom(pos);
    }

    /// <summary>
    /// Highlights the cells returned by the unit's GetMoveablePos.
    /// </summary>
    public void SpawnHighlights(Unit unit)
    {
        SpawnHighlights(unit.GetMoveablePos());
    }

    public void SpawnHighlights(List<Vector2Int> positions)
    {
        foreach (Vector2Int pos in positions)
        {
            // Skips cells outside the grid and cells that already have a highlight, so overlapping
            // lists do not stack highlights.
            if (pos.x >= 0 && pos.x < size.x
                && pos.y >= 0 && pos.y < size.y)
            {
                if (!HighlightAtPos(pos))
                {
                    // A cell held by an interactable of the current player gets no highlight; one
                    // held by another player gets negativ, and an empty one gets positiv.
                    Interacable interactable = GameManager.instance.GetInteractable(pos);
                    Color color;
                    if (interactable == null)
                        color = positiv;
                    else if (interactable.player != GameManager.instance.currentPlayer)
                        color = negativ;
                    else
                        continue;

                    GameObject highlight = Instantiate(Highlight, worldCanvas.transform);
                    // The 0.5 offsets centre the highlight within its cell.
                    highlight.GetComponent<RectTransform>().anchoredPosition = new Vector2(pos.x + 0.5f, pos.y + 0.5f);
                    highlight.GetComponent<UnityEngine.UI.Image>().color = color;
                    Highlights.Add(highlight);
                }
            }
        }
    }
    /// <summary>
    /// Destroys every highlight made by the spawn calls and empties the list, so HighlightAtPos
    /// finds none afterwards.
    /// </summary>
    public void DeleteHighlights()
    {
        foreach (GameObject o in Highlights)
        {
            Destroy(o);
        }
        Highlights.Clear();
    }
    /// <summary>
    /// Truncates each highlight's world x and z to a cell and compares it with pos, scanning every
    /// shown highlight.
    /// </summary>
    private bool HighlightAtPos(Vector2Int pos)
    {
        for (int i = 0; i < Highlights.Count; i++)
        {
            Vector3 check = Highlights[i].transform.position;
            if (new Vector2Int((int)check.x, (int)check.z) == pos)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Outlines the square of cells within village.size of the village, drawing only on the ring
    /// where one offset equals ±size. For size 2 the ring has 16 cells: each of the 12 edge cells
    /// gets one piece on its outer side, and each of the 4 corners gets two, making 20 pieces.
    /// </summary>
    public void SpawnBorders(VillageController village)
    {
        for (int x = -village.size; x <= village.size; x++)
        {
            for (int y = -village.size; y <= village.size; y++)
            {
                // pos is a canvas coordinate: world x maps to x and world z maps to y.
                Vector3 pos = new Vector3(village.transform.position.x + x, village.transform.position.z + y);
                // localPos holds the offset from the village along world x and z.
                Vector3 localPos = new Vector3(pos.x, 0, pos.y) - village.transform.position;
                // Skips inner cells, where neither offset is ±size.
                if (Mathf.Pow(localPos.x, 2) != Mathf.Pow(village.size, 2) &&
                        Mathf.Pow(localPos.z, 2) != Mathf.Pow(village.size, 2))
                    continue;
                // Corner cell: two pieces, one on each outer side; the euler and offset chosen per
                // corner decide which sides.
                if (Mathf.Pow(localPos.x, 2) == Mathf.Pow(village.size, 2) &&
                        Mathf.Pow(localPos.z, 2) == Mathf.Pow(village.size, 2))
                {
                    Vector3[] euler = new Vector3[2];
                    Vector3[] offset = new Vector3[2];

                    if (localPos.x == village.size && localPos.z == village.size)
                    {
                        euler[0] = Vector3.zero;
                        euler[1] = new Vector3(0, 90, 0);

                        offset[0] = new Vector3(0, 0.5f, 0);
                        offset[1] = new Vector3(0.5f, 0, 0);
                    }
                    else if (localPos.x == -village.size && localPos.z == -village.size)
                    {
                        euler[0] = new Vector3(0, 90, 0);
                        euler[1] = Vector3.zero;

                        offset[0] = new Vector3(-0.5f, 0, 0);
                        offset[1] = new Vector3(0, -0.5f, 0);
                    }
                    else if (localPos.x == village.size && localPos.z == -village.size)
                    {
                        euler[0] = new Vector3(0, 90, 0);
                        euler[1] = Vector3.zero;

                        offset[0] = new Vector3(0.5f, 0, 0);
                        offset[1] = new Vector3(0, -0.5f, 0);
                    }
                    else if (localPos.x == -village.size && localPos.z == village.size)
                    {
                        euler[0] = Vector3.zero;
                        euler[1] = new Vector3(0, 90, 0);

                        offset[0] = new Vector3(0, 0.5f, 0);
                        offset[1] = new Vector3(-0.5f, 0, 0);
                    }

                    for (int i = 0; i < 2; i++)
                    {
                        GameObject o = Instantiate(borderPrefab, worldCanvas.transform);
                        // Each piece is centred on the cell by (0.5, 0.5), moved to the cell's
                        // side by offset, and shifted 0.01 along z off the canvas plane.
                        o.transform.localPosition = pos + new Vector3(0.5f, 0.5f, -0.01f) + offset[i];
                        o.transform.eulerAngles = euler[i];
                        o.name = "Village Border " + localPos.ToString();
                    }
                    continue;
                }

                // Edge cell: mod moves the single piece half a cell to the outer side, along y for
                // the top and bottom rows and along x for the left and right columns.
                Vector3 mod = Vector3.zero;
                if (Mathf.Pow(localPos.x, 2) != Mathf.Pow(village.size, 2))
                {
                    if (localPos.z == village.size)
                    {
                        mod.y = 0.5f;
                    }
                    else if (localPos.z == -village.size)
                    {
                        mod.y = -0.5f;
                    }
                }
                else if (Mathf.Pow(localPos.z, 2) != Mathf.Pow(village.size, 2))
                {
                    if (localPos.x == village.size)
                    {
                        mod.x = 0.5f;
                    }
                    else if (localPos.x == -village.size)
                    {
                        mod.x = -0.5f;
                    }
                }

                GameObject border = Instantiate(borderPrefab, worldCanvas.transform);
                border.transform.localPosition = pos + new Vector3(0.5f, 0.5f, -0.01f) + mod;
                // Pieces on a top or bottom side keep 0 rotation; side pieces are turned 90
                // degrees about y.
                if (mod == new Vector3(0, 0.5f, 0) || mod == new Vector3(0, -0.5f, 0))
                {
                    border.transform.eulerAngles = new Vector3(0, 0, 0);
                }
                else if (mod == new Vector3(0.5f, 0, 0) || mod == new Vector3(-0.5f, 0, 0))
                {
                    border.transform.eulerAngles = new Vector3(0, 90, 0);
                }
                border.name = "Village Border " + localPos.ToString();
            }
        }
    }

    /// <summary>
    /// Replaces the tile at pos and keeps the old rotation unless the new tile rotates randomly. It
    /// then makes the new tile the current player's focus, which unfocuses the previous focus
    /// through Player.focus.
    /// </summary>
    public TileHandler SwitchTile(Tile newTile, Vector2Int pos)
    {
        Vector3 originEuler = tiles[pos.x, pos.y].transform.eulerAngles;
        Destroy(tiles[pos.x, pos.y].gameObject);
        // SpawnTile also writes next and increments currentTiles, which only Build reads.
        tiles[pos.x, pos.y] = SpawnTile(newTile, pos);
        if (!newTile.randomRotation)
            tiles[pos.x, pos.y].transform.eulerAngles = originEuler;

        TileHandler tileHandler = tiles[pos.x, pos.y].GetComponent<TileHandler>();
        GameManager.instance.currentPlayer.focus = tileHandler;
        return tileHandler;
    }

    /// <summary>
    /// Uses the focused tile's position as the cell to switch; a null focus, or any focus that is
    /// not a TileHandler, throws.
    /// </summary>
    public void BuildOnFocus(Tile tile)
    {
        Interacable foc = GameManager.instance.currentPlayer.focus;
        if (foc is TileHandler)
        {
            GameManager.instance.map.SwitchTile(tile, GameManager.instance.ToVector2Int(foc.transform.position));
        }
        else
        {
            throw new Exception("To perform this action the focus of the current player has to be a gameobject of an TileHandler!");
        }
    }
    #endregion

    #region privateUtilitys

    /// <summary>
    /// returns the biom of the given tile or null if the tile is not from any biom.
    /// </summary>
    private Biom getBiom(Tile tile)
    {
        // Matches by name against every biom's tile list in array order, so a name listed in two
        // bioms resolves to the earlier biom.
        string n = tile.name;
        for (int i = 0; i < Bioms.Length; i++)
        {
            for (int j = 0; j < Bioms[i].tiles.Length; j++)
            {
                if (Bioms[i].tiles[j].name.Equals(n))
                {
                    return Bioms[i];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Creates a bare GameObject named after the tile under tilesParent, with a TileHandler holding
    /// the tile data, and records it in next. Callers outside the growth loop store the result in
    /// tiles themselves.
    /// </summary>
    private GameObject SpawnTile(Tile tile, Vector2Int pos)
    {
        GameObject tileObject = new GameObject("(Tile) " + tile.name);
        tileObject.transform.parent = tilesParent;

        tileObject.transform.localPosition = new Vector3(pos.x, 0, pos.y);
        tileObject.AddComponent<TileHandler>().tileInfo = tile;

        // Random quarter turn about y: 0, 90, 180 or 270 degrees.
        if (tile.randomRotation)
        {
            tileObject.transform.eulerAngles = new Vector3(
                tileObject.transform.eulerAngles.x,
                UnityEngine.Random.Range(0, 4) * 90,
                tileObject.transform.eulerAngles.z);
        }

        next[pos.x, pos.y] = tileObject;
        currentTiles++;

        return tileObject;
    }

    /// <summary>
    /// Destroys every child of tilesParent; Unity's Destroy takes effect at the end of the frame,
    /// so the children are still counted until then.
    /// </summary>
    private void Clear()
    {
        for (int i = 0; i < tilesParent.childCount; i++)
        {
            Transform child = tilesParent.GetChild(i);
            Destroy(child.gameObject);
        }
    }
    #endregion

    /// <summary>
    /// Example: seed counts 3 and 2 on a 2 by 2 map sum to 5, more than the 4 cells, so Awake
    /// throws.
    /// </summary>
    private bool EnoughSize()
    {
        int sum = 0;
        for (int i = 0; i < Bioms.Length; i++)
        {
            sum += Bioms[i].count;
        }
        return sum <= size.x * size.y;
    }
}
