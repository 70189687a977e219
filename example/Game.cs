// Does the Unity editor's part for Program: builds in code the scene and the assets that the scripts are wired to,
// wakes them as a scene load does, runs frames, takes the player's input and prints what the screen would show.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class Game
{
    public const string Legend = "Map: S/s settler, V/v village (upper case: Player 1, lower case: Player 2), * highlight, "
        + "+ selected tile, ! info sign; tiles: . grass, f forest, m lumber mill, h hills, , coast, _ village ground, ~ water.";

    /// <summary>Frames run after each input: enough for any move or tween to settle.</summary>
    const int settleFrames = 60;

    public readonly GameManager manager;
    public readonly MapController map;
    public readonly GlobalUIHandler ui;
    public readonly Tile grass, forest, mill, hills, coast, ground, water;
    public readonly Settler settler;
    readonly Dictionary<Tile, char> marks = new Dictionary<Tile, char>();

    /// <summary>
    /// Engine and GameManager.instance are static, so only one Game runs at a time: building
    /// another resets them and leaves the earlier Game's behaviours out of every later frame.
    /// </summary>
    public Game(int seed, int width = 12, int height = 8)
    {
        Engine.Reset();
        GameManager.instance = null;
        // Seeded before any behaviour exists, so every draw through UnityEngine.Random in this run
        // follows from seed.
        UnityEngine.Random.InitState(seed);
        // Everything below hangs under one of these two roots, so their active flags decide
        // whether AddComponent wakes a behaviour at once; with both off, no Awake runs until
        // scene.SetActive(true) at the end.
        GameObject scene = Make("Scene", null), prefabs = Make("Prefabs", null);
        scene.SetActive(false); // its fields are set before it wakes
        prefabs.SetActive(false); // assets stay asleep

        // tiles and bioms
        var square = new Mesh { vertices = new[] { new Vector3(-.5f, 0, -.5f), new Vector3(.5f, 0, -.5f), new Vector3(-.5f, 0, .5f), new Vector3(.5f, 0, .5f) } };
        // Both prefabs share one flat square, one unit wide in x and z, at height 0.
        GameObject land = Make("Land", prefabs, typeof(MeshFilter)), sea = Make("Sea", prefabs, typeof(MeshFilter), typeof(WaterSurface));
        land.GetComponent<MeshFilter>().sharedMesh = sea.GetComponent<MeshFilter>().sharedMesh = square;
        // The character is what Screen prints for the tile; water is the only tile made with
        // standable false.
        grass = NewTile("Grass", '.', land, true, 6);
        forest = NewTile("Forest", 'f', land, true, 2);
        mill = NewTile("Lumber Mill", 'm', land, true, 0);
        hills = NewTile("Hills", 'h', land, true, 0);
        coast = NewTile("Coast", ',', land, true, 0);
        ground = NewTile("Village Ground", '_', land, true, 0);
        water = NewTile("Water", '~', sea, false, 1);
        forest.IsRecource = true;
        forest.recourceIcon = new Sprite();
        // The mill is forest's only modification; every other tile keeps the empty array from
        // NewTile.
        forest.modifications = new[] { mill };
        mill.productionCost = 2;
        hills.advanced = true;
        hills.countPerHoundred = 3;
        hills.distance = 4;

        // units and villages
        var stats = ScriptableObject.CreateInstance<UnitStats>();
        stats.fpt = 2;
        // settler is the component on this sleeping prefab, not a unit on the map; it is what the
        // manager and the village's Settler button are given.
        GameObject settlerPrefab = Make("Settler", prefabs, typeof(Settler));
        settler = settlerPrefab.GetComponent<Settler>();
        settler.stats = stats;
        settler.cameraTarget = true;
        settler.movesPerTurn = 2;
        Make("Mesh", settlerPrefab, typeof(MeshRenderer)).GetComponent<MeshRenderer>().materials = new[] { new Material(), new Material() };
        // These buttons lie under the inactive Prefabs root, so Press never finds them, only
        // buttons of the same name on active copies made by Instantiate.
        Button settle = NewButton("Settle", Make("Canvas", settlerPrefab, typeof(RectTransform), typeof(Canvas)));
        settle.onClick.AddPersistentListener(settler, "OnAction", settle);
        settle.onClick.AddPersistentListener(settle.gameObject.AddComponent<TweanHandler>(), "InOut", .95f);

        GameObject villagePrefab = Make("Village", prefabs, typeof(VillageController));
        var village = villagePrefab.GetComponent<VillageController>();
        GameObject villageCanvas = Make("Canvas", villagePrefab, typeof(RectTransform), typeof(Canvas));
        GameObject general = Make("General", villageCanvas, typeof(RectTransform));
        for (int i = 0; i < 3; i++) Label("Label", general, "");
        Button buildBtn = NewButton("BuildBtn", villageCanvas);
        GameObject buildMenu = Make("BuildMenu", villageCanvas, typeof(RectTransform));
        // BuildBtn opens BuildMenu, whose Settler button passes the settler prefab to the
        // village's Spawn.
        buildBtn.onClick.AddPersistentListener(buildMenu, "SetActive", true);
        NewButton("Settler", buildMenu).onClick.AddPersistentListener(village, "Spawn", settler);
        // Wire fills private fields of the village script with parts of this prefab, so each name
        // must match a field exactly.
        Wire(village, "General", general.transform);
        Wire(village, "BuildBtn", buildBtn.transform);
        Wire(village, "BuildMenu", buildMenu.transform);

        var villageAsset = ScriptableObject.CreateInstance<Village>();
        villageAsset.prefab = villagePrefab;
        villageAsset.groundTile = ground;
        var landBiom = ScriptableObject.CreateInstance<Biom>();
        landBiom.name = "Land";
        landBiom.tiles = new[] { grass, forest, hills, coast, ground, mill };
        landBiom.borderTile = coast;
        landBiom.village = villageAsset;
        landBiom.count = 3;
        var seaBiom = ScriptableObject.CreateInstance<Biom>();
        seaBiom.name = "Sea";
        seaBiom.tiles = new[] { water };
        seaBiom.count = 2;

        // other prefabs
        GameObject infoSign = Make("InfoSign", prefabs, typeof(InfoSignHandler));
        var signHandler = infoSign.GetComponent<InfoSignHandler>();
        (signHandler.verticalSpeed, signHandler.verticalOffset, signHandler.rotationSpeed) = (1, .1f, .5f);
        Make("Icon", infoSign, typeof(SpriteRenderer));
        GameObject tileFrame = Make("TileFrame", prefabs);
        GameObject modification = Make("Modification", prefabs, typeof(RectTransform), typeof(Button));
        Make("Icon", modification, typeof(RectTransform), typeof(Image));
        GameObject highlight = Make("Highlight", prefabs, typeof(RectTransform), typeof(Image));
        GameObject border = Make("Border", prefabs, typeof(RectTransform), typeof(Image));
        GameObject arrow = Make("Arrow", prefabs, typeof(RectTransform), typeof(Image));

        // the scene
        manager = Make("Game Manager", scene, typeof(GameManager), typeof(InputHandler)).GetComponent<GameManager>();
        GameObject camera = Make("Main Camera", scene, typeof(Camera));
        camera.tag = "MainCamera";
        // For the default 12 by 8 map this gives (5.5, 10, 3.5); Click measures screen points from
        // wherever the camera stands at that moment.
        camera.transform.position = new Vector3((width - 1) / 2f, 10, (height - 1) / 2f);
        camera.transform.eulerAngles = new Vector3(90, 0, 0);
        var profile = ScriptableObject.CreateInstance<VolumeProfile>();
        profile.components.Add(ScriptableObject.CreateInstance<DepthOfField>());
        Make("Global Volume", scene, typeof(Volume), typeof(PostProcessHandler)).GetComponent<Volume>().profile = profile;

        GameObject mapObject = Make("Map", scene, typeof(MapController));
        map = mapObject.GetComponent<MapController>();
        map.size = new Vector2Int(width, height);
        map.Bioms = new[] { landBiom, seaBiom };
        map.tilesParent = Make("Tiles", mapObject).transform;
        map.worldCanvas = Make("World Canvas", mapObject, typeof(RectTransform), typeof(Canvas)).GetComponent<Canvas>();
        map.worldCanvas.transform.eulerAngles = new Vector3(90, 0, 0);
        Wire(map, "Highlight", highlight);
        Wire(map, "borderPrefab", border);

        GameObject uiObject = Make("UI", scene, typeof(RectTransform), typeof(Canvas), typeof(GlobalUIHandler));
        ui = uiObject.GetComponent<GlobalUIHandler>();
        Wire(ui, "turnInfo", Label("Turn", uiObject, ""));
        ui.pauseMenu = Make("Pause Menu", uiObject, typeof(RectTransform));
        // Each button has the name of the GlobalUIHandler method it calls, so press Continue runs
        // Continue.
        foreach (string action in new[] { "Continue", "Settings", "Exit" })
            NewButton(action, ui.pauseMenu).onClick.AddPersistentListener(ui, action);
        GameObject ask = Make("Ask Permission", uiObject, typeof(RectTransform), typeof(ReplaceMenuHandler));
        ui.AskPermissionMenu = ask.GetComponent<ReplaceMenuHandler>();
        ui.AskPermissionMenu.label = Label("Question", ask, "");
        NewButton("Yes", ask).onClick.AddPersistentListener(ui, "PermissionGranted");
        // No only deactivates the question menu and calls no script.
        NewButton("No", ask).onClick.AddPersistentListener(ask, "SetActive", false);
        ui.RecourceUI = Make("Recource UI", uiObject, typeof(RectTransform));
        Make("Buttons", ui.RecourceUI, typeof(RectTransform));

        GameObject research = Make("Research Menu", uiObject, typeof(RectTransform), typeof(ResearchMenu));
        research.GetComponent<ResearchMenu>().arrowPrefab = arrow;
        ui.ResearchMenu = research.transform;
        var nodes = new List<ResearchNodeHandler>();
        // Enum.GetValues lists the values in order, so the nodes stand at x 0, 200, 400 and 600
        // and each node's following holds the next: None, Agriculture, Mining, Sailing.
        foreach (Technologies technology in Enum.GetValues<Technologies>())
        {
            Button button = NewButton(technology.ToString(), research);
            button.transform.localPosition = new Vector3(nodes.Count * 200, 0, 0);
            Label("Label", button.gameObject, technology.ToString()); // as the node's OnValidate names it in the editor
            var node = button.gameObject.AddComponent<ResearchNodeHandler>();
            node.technology = technology;
            node.following = new List<ResearchNodeHandler>();
            if (nodes.Count > 0) nodes[nodes.Count - 1].following.Add(node);
            nodes.Add(node);
        }
        NewButton("Research", uiObject).onClick.AddPersistentListener(research, "SetActive", true);
        NewButton("Next Turn", uiObject).onClick.AddPersistentListener(manager, "NextTurn");
        // Hidden after their buttons are made; until something activates a menu, Press cannot find
        // its buttons and Screen lists none of them.
        foreach (GameObject menu in new[] { ui.pauseMenu, ask, ui.RecourceUI, research }) menu.SetActive(false);

        manager.playerNames = new[] { "Player 1", "Player 2" };
        manager.map = map;
        manager.GlobalUI = ui;
        (manager.InfoSign, manager.TileFrame, manager.ButtonPrefab, manager.Settler) = (infoSign, tileFrame, modification, settler);
        // Wakes the scene depth first, in the order the objects were made, with each object's
        // behaviours waking before its children's; so the Game Manager's behaviours wake before
        // Map's and UI's. The menus hidden above stay asleep until they are first shown.
        scene.SetActive(true);
    }

    /// <summary>
    /// With Time.deltaTime fixed at 0.02, these 60 frames advance tweens by 1.2 seconds.
    /// </summary>
    public void Frames()
    {
        for (int i = 0; i < settleFrames; i++) Engine.Frame();
    }

    /// <summary>Clicks the map tile at column x, row y with the mouse.</summary>
    public void Click(int x, int y)
    {
        // The tile goes through the manager to a world point and then to a screen point; in the
        // first frame InputHandler casts that point back down onto the map, and the click is
        // cleared at the end of that frame.
        Input.Click(Camera.main.WorldToScreenPoint(manager.ToVector3(new Vector2Int(x, y))));
        Frames();
    }

    /// <summary>Clicks the active button of that name; false when there is none.</summary>
    public bool Press(string name)
    {
        // Only buttons in active hierarchies are searched, in the order they were made, so with
        // two equal names, say Settle on two settlers, the older one is pressed.
        Button button = Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.name == name);
        if (button == null) return false;
        // Run logs an exception from a listener instead of throwing, so Press still returns true
        // and the frames still run.
        Engine.Run(button.onClick.Invoke);
        Frames();
        return true;
    }

    public void Key(string name)
    {
        // Input holds one button name for the next frame only; Program's help gives Cancel for
        // Esc.
        Input.PressButton(name);
        Frames();
    }

    public string Screen()
    {
        // The first line is the current player's name; the map follows with its top row first, so
        // a higher y prints higher.
        var screen = new StringBuilder(manager.currentPlayer.name + "\n");
        // Only direct children of the world canvas count as highlights, each turned back into a
        // tile position.
        var highlighted = map.worldCanvas.transform.Cast<Transform>().Where(t => t.name == "Highlight(Clone)").Select(t => manager.ToVector2Int(t.position)).ToList();
        for (int y = map.size.y - 1; y >= 0; y--)
        {
            // Row and column labels keep only the last digit: on a 12-wide map the header reads
            // 012345678901.
            screen.Append(y % 10).Append(' ');
            for (int x = 0; x < map.size.x; x++) screen.Append(Mark(new Vector2Int(x, y), highlighted));
            screen.AppendLine();
        }
        screen.Append("  ").AppendLine(string.Concat(Enumerable.Range(0, map.size.x).Select(x => x % 10)));
        screen.AppendLine("labels: " + string.Join(" | ", Object.FindObjectsOfType<TextMeshProUGUI>().Select(l => l.text)));
        return screen.AppendLine("buttons: " + string.Join(", ", Object.FindObjectsOfType<Button>().Select(b => b.name))).ToString();
    }

    /// <summary>
    /// Precedence: a unit, then any other interactable, then *, +, !, and last the tile's own
    /// character. The letter is the first of the object's name, so Settler(Clone), a copy of the
    /// Settler prefab, shows S when its player is the manager's first child and s otherwise.
    /// </summary>
    char Mark(Vector2Int pos, List<Vector2Int> highlighted)
    {
        Interacable standing = manager.GetUnit(pos);
        if (standing == null) standing = manager.GetInteractable(pos);
        if (standing != null)
            return standing.player.transform == manager.transform.GetChild(0) ? standing.name[0] : char.ToLower(standing.name[0]);
        Transform tile = map.tiles[pos.x, pos.y].transform;
        if (highlighted.Contains(pos)) return '*';
        if (tile.Find("TileFrame(Clone)") != null) return '+';
        if (tile.Find("InfoSign(Clone)") != null) return '!';
        // Throws KeyNotFoundException for any Tile asset that was not made by NewTile.
        return marks[map.getTile(pos)];
    }

    Tile NewTile(string name, char mark, GameObject prefab, bool standable, int prop)
    {
        var tile = ScriptableObject.CreateInstance<Tile>();
        (tile.name, tile.tilePrefab, tile.standable, tile.prop, tile.modifications) = (name, prefab, standable, prop, new Tile[0]);
        marks[tile] = mark;
        return tile;
    }

    /// <summary>
    /// A null parent leaves the object at the root. An added behaviour wakes at once when the
    /// parent chain is active, before any later component in the list exists.
    /// </summary>
    static GameObject Make(string name, GameObject parent, params Type[] components)
    {
        var gameObject = new GameObject(name);
        gameObject.transform.parent = parent?.transform;
        foreach (Type type in components) gameObject.AddComponent(type);
        return gameObject;
    }

    static Button NewButton(string name, GameObject parent) => Make(name, parent, typeof(RectTransform), typeof(Button)).GetComponent<Button>();

    static TextMeshProUGUI Label(string name, GameObject parent, string text)
    {
        var label = Make(name, parent, typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        label.text = text;
        return label;
    }

    // sets a private [SerializeField], as the editor does
    static void Wire(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
}
