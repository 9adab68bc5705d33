/*
 * Builds the two scenes the tests play, Map and Town, entirely in code. Start registers one
 * builder per scene name and loads Map. Each builder creates GameObjects with Make, attaches
 * components with Add, and fills their serialized fields through Set, which refuses any field that
 * is neither public nor marked SerializeField. Buttons and panels are recorded in the static
 * Buttons and Panels tables as they are made, so a test can press a button by name and read a
 * panel's labels in creation order. Map wires each button to a lambda that calls the canvas, the
 * inventory manager or the mediator, and Town adds a walker, a procedural city and three buttons
 * of its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The host's part: the objects that the Map and Town scene files would hold, their serialized fields set as
// Unity's loader would, and the calls that the scenes wire to their buttons.
public static class Game
{
    /// <summary>
    /// Read only when BuildMap runs, where it becomes the SceneMediator's save path, so it must be
    /// changed before Map is loaded; the tests point it at a fresh temporary folder ending in '/'.
    /// </summary>
    public static string SaveFolder = AppContext.BaseDirectory;
    /// <summary>
    /// Keyed by button name, and Button overwrites an entry with the same name. BuildMap clears
    /// this table but BuildTown does not, so after a move to Town the Map entries stay beside
    /// Town's three. The tests compare Visible() lists with the order in which the buttons were
    /// registered.
    /// </summary>
    public static readonly Dictionary<string, (Button button, Action action)> Buttons = new();
    /// <summary>
    /// Each panel made by Panel maps to the labels that Text created directly under it, in creation
    /// order; that is why a test can read the place name as Texts("placeScreen")[0].
    /// </summary>
    public static readonly Dictionary<GameObject, List<TMP_Text>> Panels = new();
    public static TMP_Dropdown TradeDropdown;
    public static InventoryManager InventoryManager;
    public static Transform ShipsList, FerriesList;
    public static WorldPlayerController Walker;
    public static GameObject FirstPersonCam, Tree, Sign;
    public static Material WaterMaterial;
    public static ProceduralCity City;

    /// <summary>
    /// The builders must be registered before LoadScene asks for Map. One frame is then run, so
    /// callers start from a scene that has already been through a frame.
    /// </summary>
    public static void Start()
    {
        Host.RegisterScene("Map", BuildMap);
        Host.RegisterScene("Town", BuildTown);
        SceneManager.LoadScene("Map");
        Host.RunFrames(1);
    }

    /// <summary>
    /// Builds Map in this order: nav boxes, ground, the player with its camera rig, places and
    /// ships, the canvas screens and their buttons, then the managers and pools. The canvas gets
    /// its fields only after every Map button exists, because its button array is a snapshot of
    /// Buttons taken at that moment.
    /// </summary>
    static void BuildMap()
    {
        // Cleared here so that reloading Map does not keep entries pointing at the previous load's
        // objects.
        Buttons.Clear();
        Panels.Clear();
        // The walking test's note that the land ends at x = 0 fits reading these vectors as centre
        // and size. On that reading, land covers x -20..0 and z -20..20, the east sea x 0..20 and
        // z -20..30, and the north sea x -20..0 and z 20..30. Eastport (0, -8) and Northport (-10,
        // 20) each sit on a land-sea edge.
        Host.AddNavBox(new Vector3(-10, 0, 0), new Vector3(20, 0, 40), 1);  // land
        Host.AddNavBox(new Vector3(10, 0, 5), new Vector3(20, 0, 50), 8);   // the east sea
        Host.AddNavBox(new Vector3(-10, 0, 25), new Vector3(20, 0, 10), 8); // the north sea
        Add<DestinationLogger>(Make("DestinationLogger"));
        // Its top face is at y = 0 and spans x -20..20 and z -20..30, the same area as the three
        // nav boxes together.
        Add<BoxCollider>(Make("Ground"), "center", new Vector3(0, -0.5f, 5), "size", new Vector3(40, 1, 50));
        // Added with no fields; its player, buttons, texts and panels are filled in by the Set
        // call near the end of BuildMap, once those objects exist.
        var canvas = Add<MainCanvas>(Make("Canvas"));

        // the player, its inventory and the camera rig
        var playerObject = Make("Player", null, -8, 0, 0);
        var body = Make("PlayerObject", playerObject);
        var axis = Make("Axis", playerObject);
        // The same Rum asset goes into the list twice, and the trade test expects the two copies
        // to show as one row, "Rum x2".
        Item rum = MakeItem("Rum", 5, true);
        var inventory = Add<Inventory>(playerObject);
        inventory.contents.AddRange(new[] { rum, rum, MakeItem("Sword", 30, false, ItemType.weapon), MakeItem("Chart", 12, false) });
        var player = Add<MapPlayer>(playerObject, "identity", Entity.monke, "inventory", inventory, "playerObject", body);
        // This reads the NavMeshAgent without adding one, so an agent must already be on
        // playerObject after MapPlayer is added; otherwise the line throws a
        // NullReferenceException.
        playerObject.GetComponent<NavMeshAgent>().speed = 5;
        Add<MapPlayerController>(playerObject, "mainCanvas", canvas);

        // The pan target starts over the player at (-8, 0, 0). The main camera is its child, 30 up
        // and 18 back and aimed at it, so moving or turning the pan target carries the camera
        // along.
        var panTarget = Make("PanTarget", null, -8, 0, 0);
        var mainCamera = Make("Main Camera", panTarget, 0, 30, -18);
        mainCamera.tag = "MainCamera";
        mainCamera.transform.LookAt(panTarget.transform.position, Vector3.up);
        Add<Camera>(mainCamera);
        // Set to 67.5, which is 7.5 above the 60 the main camera shows at the start; with the main
        // camera at 80, the tests expect 87.5.
        var renderCam = Add<Camera>(Make("RenderCam", mainCamera), "fieldOfView", 67.5f);
        Add<MapCameraController>(mainCamera, "panTarget", panTarget, "axis", axis, "mainCanvas", canvas, "RenderCam", renderCam,
            "resetCurve", new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)), "speed", 10f, "panResetSpeed", 5f);

        // places and ships
        var city = Make("City", null, -12, 0, -6);
        Place(city, "Ardena", destinationTypes.city, "Town");
        // The names after the spawn offsets are the port's own merchant, two ferries and a foreign
        // ship. Eastport's spawns end up at world (-1.5, 0, -8) on land and (1.5, 0, -8) at sea,
        // the points the tests check after landing and after sailing out.
        MakePort("Eastport", 0, -8, new Vector3(-1.5f, 0, 0), new Vector3(1.5f, 0, 0), "Gull", "Dolphin", "Pelican", "Marlin");
        MakePort("Northport", -10, 20, new Vector3(0, 0, -1.5f), new Vector3(0, 0, 1.5f), "Heron", "Otter", "Seal", "Orca");
        // These two are built active and outside any port. Swallow at (1.5, 0, 5) lies just east
        // of the coast at x = 0, and Kraken has another owner; the tests use them for embarking
        // and for the name-only vessel screen.
        MakeShip("Swallow", Entity.monke, ShipClass.merchant, new Vector3(1.5f, 0, 5), true, MakeItem("Spice", 40, true));
        MakeShip("Kraken", Entity.murada, ShipClass.military, new Vector3(10, 0, 12), true, MakeItem("Powder", 25, true));

        // the screens of the canvas
        var canvasObject = canvas.gameObject;
        // Every Panel starts inactive. PlaceText is the first label under placeScreen, so it is
        // that panel's first text.
        var placeScreen = Panel("placeScreen", canvasObject);
        var placeText = Text("PlaceText", placeScreen);
        var shipsScreen = Panel("shipsScreen", placeScreen);
        // ShipsList and FerriesList become the spawn parents of the ship and ferry row pools set
        // up at the end of BuildMap.
        ShipsList = Make("ShipsList", shipsScreen).transform;
        var ferriesScreen = Panel("ferriesScreen", placeScreen);
        FerriesList = Make("FerriesList", ferriesScreen).transform;
        var shipInfoScreen = Panel("shipInfoScreen", placeScreen);
        var vesselScreen = Panel("vesselScreen", canvasObject);
        var shipText = Text("ShipText", vesselScreen);
        var inventoryScreen = Panel("inventoryScreen", canvasObject);
        var playerList = Make("PlayerList", inventoryScreen);
        var partnerList = Make("PartnerList", inventoryScreen);
        // Starts with only "Ground"; the trade test expects a "Ship" option while the player is at
        // their ship, and only "Ground" again after leaving it.
        TradeDropdown = Add<TMP_Dropdown>(Make("TradeDropdown", inventoryScreen));
        TradeDropdown.options.Add(new TMP_Dropdown.OptionData { text = "Ground" });
        TradeDropdown.captionText = Text("Caption", TradeDropdown.gameObject, "Ground");

        // PathFinder, ShipActionHandler, InventoryManager and, later, PoolManager all share this
        // one object.
        var managers = Make("Managers");
        Add<PathFinder>(managers);
        Add<ShipActionHandler>(managers);
        var inventoryManager = InventoryManager = Add<InventoryManager>(managers, "mainCanvas", canvas, "player", player, "tradeDropdown", TradeDropdown);
        // SaveFolder is read here, at build time.
        var mediator = Add<SceneMediator>(Make("SceneMediator"), "player", player, "path", SaveFolder);

        // The panel is activated before showInventory fills it. Both the ship-info screen and the
        // vessel screen open the inventory through this function.
        void OpenInventory()
        {
            inventoryScreen.SetActive(true);
            inventoryManager.showInventory();
        }
        // Hiding the other list first leaves exactly one of the ships and ferries lists active.
        void ShowList(GameObject shown, GameObject hidden)
        {
            hidden.SetActive(false);
            shown.SetActive(true);
        }
        // The registration order fixes the order of Game.Buttons, which the tests' Visible() lists
        // follow; at a port, for example, that is enter, ships, ferries, leave, ship_leave, save,
        // load.
        Button("enter", placeScreen, () => canvas.redirectEnterPlace());
        Button("land", placeScreen, () => canvas.portAction());
        Button("ships", placeScreen, () => { ShowList(shipsScreen, ferriesScreen); canvas.showShipsScreen(); });
        Button("ferries", placeScreen, () => { ShowList(ferriesScreen, shipsScreen); canvas.showFerriesScreen(); });
        Button("leave", placeScreen, () => canvas.leave());
        Button("sail", shipInfoScreen, () => canvas.portAction());
        Button("ships_inventory", shipInfoScreen, OpenInventory);
        Button("embark", vesselScreen, () => { vesselScreen.SetActive(false); canvas.embarkShip(); });
        Button("disembark", vesselScreen, () => { vesselScreen.SetActive(false); canvas.disembarkShip(); });
        Button("vessel_inventory", vesselScreen, OpenInventory);
        // outside vesselScreen: showVesselScreen reads its label before it activates the panel
        var shipLeave = Button("ship_leave", canvasObject, () => { vesselScreen.SetActive(false); canvas.hideVesselScreen(); });
        Text("Label", shipLeave.gameObject, "Leave");
        // Starts hidden; the tests expect it to appear once the player is aboard a ship.
        Button("map_ship", canvasObject, () => canvas.showVesselScreen()).gameObject.SetActive(false);
        Button("close", inventoryScreen, () => { inventoryScreen.SetActive(false); inventoryManager.OnInventoryClose(); });
        // NotePlayerData runs before SaveGame, in that order, with the same player.
        Button("save", canvasObject, () => { mediator.NotePlayerData(player); mediator.SaveGame(); });
        Button("load", canvasObject, () => mediator.LoadSave());

        // Turns (tag, component) pairs into DictionaryItems that hold each component's GameObject.
        DictionaryItem[] Entries(params (string tag, Component content)[] entries) =>
            entries.Select(e => new DictionaryItem { tag = e.tag, content = e.content.gameObject }).ToArray();
        // buttonArray is read from Buttons at this point, so it holds every Map button made above.
        // The Name, Class and Owner labels are created inside this call, in that order, and go
        // into shipInfoScreen's Panels list, which a test reads as ("Gull", "merchant", "monke").
        // panelArray names three screens and leaves out the inventory, ships and ferries screens.
        Set(canvas, "player", player,
            "buttonArray", Buttons.Select(b => new DictionaryItem { tag = b.Key, content = b.Value.button.gameObject }).ToArray(),
            "shipInfoTextArray", Entries(("name", Text("Name", shipInfoScreen)), ("class", Text("Class", shipInfoScreen)), ("owner", Text("Owner", shipInfoScreen))),
            "largeTextArray", Entries(("place", placeText), ("ship", shipText)),
            "panelArray", Entries(("placeScreen", placeScreen.transform), ("shipInfoScreen", shipInfoScreen.transform), ("vesselScreen", vesselScreen.transform)));

        // prefabs and the pools made from them
        var prefabs = Make("Prefabs", active: false);
        var itemRow = RowPrefab("InventoryItem", prefabs, false);
        // Ship rows are toggle-group rows. The port tests expect that selecting one ship row
        // deselects the other, and that pressing a selected row again deselects it.
        var shipRow = RowPrefab("ShipItem", prefabs, true);
        var structure = Make("Structure_1", prefabs);
        // Builds one pool entry; a null place leaves the pool without a spawn parent.
        PoolManager.Pool Pool(string tag, GameObject prefab, Transform place, int size) => new() { tag = tag, prefab = prefab, spawnPlace = place, size = size };
        // Both item pools use the same row template but spawn under the player's list and the
        // partner's list, 12 rows each. Ship rows and ferry rows get 6 each, and the 40 structures
        // have no spawn parent.
        Add<PoolManager>(managers, "pools", new[]
        {
            Pool("InventoryItem", itemRow, playerList.transform, 12), Pool("InventoryItemOpposing", itemRow, partnerList.transform, 12),
            Pool("ShipItem", shipRow, ShipsList, 6), Pool("FerryShipItem", shipRow, FerriesList, 6), Pool("Structure_1", structure, null, 40),
        });
    }

    /// <summary>
    /// Builds Town: a rigidbody walker with first- and third-person cameras, an upright tree, a
    /// sign, animated water, a procedural city over a 3 by 3 grid, and three world-canvas buttons.
    /// Unlike BuildMap, it clears neither Buttons nor Panels.
    /// </summary>
    static void BuildTown()
    {
        // Its top is at y = 0 over x -20..20 and z -20..20.
        Add<BoxCollider>(Make("Ground"), "center", new Vector3(0, -0.5f, 0), "size", new Vector3(40, 1, 40));
        var walker = Make("Walker", null, 0, 1.2f, 0);
        var rigidBody = Add<Rigidbody>(walker);
        Add<BoxCollider>(Make("Body", walker), "size", new Vector3(1, 2, 1));
        // Body spans local y -1..1, and the Feet trigger spans -1.15..-0.95, so the trigger
        // reaches 0.15 below the body's bottom. With the walker at y 1.2, the body starts 0.2
        // above the ground.
        Add<BoxCollider>(Make("Feet", walker, 0, -1.05f, 0), "size", new Vector3(0.8f, 0.2f, 0.8f), "isTrigger", true);
        // The first-person camera starts inactive. Both cameras carry the MainCamera tag, and the
        // controller's cam field is the third-person one.
        FirstPersonCam = Make("FirstPersonCam", walker, 0, 0.8f, 0, false);
        var thirdPersonCam = Make("ThirdPersonCam", null, 0, 4, -8);
        foreach (var cam in new[] { FirstPersonCam, thirdPersonCam })
        {
            cam.tag = "MainCamera";
            Add<Camera>(cam);
        }
        thirdPersonCam.transform.LookAt(walker.transform.position, Vector3.up);
        Walker = Add<WorldPlayerController>(walker, "firstPersonCam", FirstPersonCam, "thirdPersonCam", thirdPersonCam, "cam", thirdPersonCam.transform,
            "rigidBody", rigidBody, "movementSpeed", 5f, "maxForce", 1f, "jumpForce", 300f, "camSensitivity", 30f, "turnSmoothTime", 0.1f);

        var upright = Make("Upright", null, -8, 0, 12);
        Tree = Make("Tree", upright);
        Add<ObjectUpright>(upright, "sphere", Make("Sphere", null, -10, -5, 10).transform, "objectToRotate", Tree);
        Sign = Make("Sign", null, 3, 2, 5);
        Add<FaceCamera>(Sign);
        // Sign is not a panel, so this label is not recorded in Panels.
        Text("SignText", Sign, "Welcome");
        WaterMaterial = new Material("_MainTex", "_WaveTex");
        Add<waterAnimator>(Make("Water", null, 0, 0, -15), "waterMat", WaterMaterial, "moveSpeed", 0.5f);

        var city = Make("ProceduralCity", null, 30, 0, -2);
        // The grid sits 5 above the city, at world (30, 5, -2). GridMesh(3, 2) puts its 9 vertices
        // at local x and z values of 0, 2 and 4.
        var grid = Make("CityGrid", city, 0, 5, 0);
        Add<MeshFilter>(grid, "mesh", GridMesh(3, 2));
        // The land box spans local x -0.1..3.1 and z -0.5..4.5, and the water box spans x 3.1..4.9
        // and z -0.5..3.5; both have their tops at y 0. So grid points with x 0 or 2 are over
        // land, (4, 0) and (4, 2) are over water, and (4, 4) is over neither.
        Add<BoxCollider>(Make("CityLand", city), "center", new Vector3(1.5f, -0.5f, 2), "size", new Vector3(3.2f, 1, 5));
        var water = Make("CityWater", city);
        water.layer = 4;
        Add<BoxCollider>(water, "center", new Vector3(4, -0.5f, 1.5f), "size", new Vector3(1.8f, 1, 4)); // the grid's far corner is over nothing
        // Makes an 8 by 8 grey ramp. Each pixel's value is its largest axis distance from the
        // centre (3.5, 3.5), divided by 3.5, so border pixels get 1 and the four centre pixels get
        // 0.5 / 3.5 ≈ 0.14.
        var vignette = new Texture2D(8, 8);
        for (int x = 0; x < 8; x++)
            for (int y = 0; y < 8; y++)
            {
                float edge = Math.Max(Math.Abs(x - 3.5f), Math.Abs(y - 3.5f)) / 3.5f;
                vignette.SetPixel(x, y, new Color(edge, edge, edge));
            }
        City = Add<ProceduralCity>(city, "raycaster", grid, "subdivision", Add<MeshSubdivision>(city), "vignette", vignette,
            "perlinMult", 0.37f, "perlinMult2", 0.61f, "perlinAdd", 0.3f, "perlinAdd2", 0.7f, "vignetteDivider", 4f, "perlinModifier", 0.25f);

        // The Town buttons go into Game.Buttons beside any entries left from Map, under names that
        // Map does not use.
        var worldCanvas = Add<WorldCanvas>(Make("WorldCanvas"));
        Button("exit", worldCanvas.gameObject, () => worldCanvas.redirectExitPlace());
        Button("camera", worldCanvas.gameObject, () => Walker.ChangeCamMode());
        Button("generate", worldCanvas.gameObject, () => City.GenerateStructures());
    }

    // ---- what the scene files would hold ----
    static Item MakeItem(string name, int value, bool stackable, ItemType type = ItemType.general)
    {
        // Each call creates a new asset, so two calls with the same name give distinct items. The
        // asset name equals the item name, and the sprite is named after it with " icon" added.
        var item = ScriptableObject.CreateInstance<Item>();
        item.name = item.itemName = name;
        item.value = value;
        item.stackable = stackable;
        item.itemType = type;
        item.icon = new Sprite { name = name + " icon" };
        return item;
    }

    /// <summary>
    /// The box centre at y 0.5 puts the collider's bottom at the place's origin, and ships get a
    /// box 2 wide against 1 for other places. The label is made as a child of the place, which is
    /// not a panel, so it stays out of Panels.
    /// </summary>
    static Destination Place(GameObject place, string placeName, destinationTypes type, string scene = "")
    {
        Add<BoxCollider>(place, "center", new Vector3(0, 0.5f, 0), "size", new Vector3(type == destinationTypes.ship ? 2 : 1, 1, 1));
        return Add<Destination>(place, "placeName", placeName, "destinationType", type, "sceneName", scene, "nameText", Text("Label", place, placeName));
    }

    /// <summary>
    /// Builds a port at (x, 0, z) with land and sea spawns at the given offsets. Four inactive
    /// ships are made at the sea spawn, and all four go into the ships inventory while the ferries
    /// inventory starts empty. Even so, the tests expect the ferry list to show the two ferry-class
    /// ships and the ship list to show the other two.
    /// </summary>
    static void MakePort(string name, float x, float z, Vector3 land, Vector3 sea, string own, string ferry1, string ferry2, string foreign)
    {
        var port = Make("Port", null, x, 0, z);
        Place(port, name, destinationTypes.port, "Town");
        var ships = Add<Inventory>(Make("Ships", port), "inventoryType", InventoryType.ship);
        var ferries = Add<Inventory>(Make("Ferries", port), "inventoryType", InventoryType.ship);
        var landSpawn = Make("LandSpawn", port, land.x, 0, land.z);
        var seaSpawn = Make("SeaSpawn", port, sea.x, 0, sea.z);
        // Read after parenting, so this is the world point; for Eastport, (0, 0, -8) + (1.5, 0, 0)
        // = (1.5, 0, -8).
        Vector3 at = seaSpawn.transform.position;
        ships.shipContents.AddRange(new[]
        {
            MakeShip(own, Entity.monke, ShipClass.merchant, at, false, MakeItem("Grain", 8, true)),
            MakeShip(ferry1, Entity.state, ShipClass.ferry, at, false), MakeShip(ferry2, Entity.state, ShipClass.ferry, at, false),
            MakeShip(foreign, Entity.murada, ShipClass.independent, at, false),
        });
        // spawnPositions lists the land spawn before the sea spawn.
        Add<Port>(port, "shipInventory", ships, "ferryInventory", ferries, "spawnPositions", new[] { landSpawn.transform, seaSpawn.transform });
    }

    /// <summary>
    /// Place must run before the Ship is added, because shipCollider is the BoxCollider that Place
    /// attached. Each ship also gets its own ship-typed item worth 100 and a spawn point at local x
    /// -1.6, to its left. From (1.2, 0, 12) that point is (-0.4, 0, 12), on land, which is where
    /// the disembark test expects the player.
    /// </summary>
    static Ship MakeShip(string name, Entity owner, ShipClass shipClass, Vector3 at, bool active, params Item[] cargo)
    {
        var ship = Make(name, null, at.x, at.y, at.z, active);
        var destination = Place(ship, name, destinationTypes.ship);
        var inventory = Add<Inventory>(ship, "inventoryType", InventoryType.ship);
        inventory.contents.AddRange(cargo);
        var spawn = Make("Spawn", ship, -1.6f, 0, 0);
        return Add<Ship>(ship, "owner", owner, "shipClass", shipClass, "inventory", inventory, "item", MakeItem(name, 100, false, ItemType.ship),
            "shipDestination", destination, "shipCollider", ship.GetComponent<BoxCollider>(), "spawnPositions", new[] { spawn.transform });
    }

    /// <summary>
    /// Makes a row template with name, value and quantity labels, a button image on the row itself
    /// and an icon image on a child. Its parent is the inactive Prefabs object.
    /// </summary>
    static GameObject RowPrefab(string name, GameObject parent, bool toggleGroup)
    {
        var row = Make(name, parent);
        Add<InventoryItem>(row, "itemText", Text("Name", row), "valueText", Text("Value", row), "quantityText", Text("Quantity", row),
            "buttonImage", Add<Image>(row), "iconImage", Add<Image>(Make("Icon", row)), "isToggleGroup", toggleGroup,
            "selectedColour", new Color(1, 0.8f, 0.2f), "defaultColour", Color.white);
        return row;
    }

    /// <summary>
    /// Builds a count by count grid of vertices spaced spacing apart in x and z, with two triangles
    /// per cell and every normal pointing up. The last row and column add vertices but start no
    /// cell, so count 3 gives 9 vertices, 4 cells and 24 indices; for the cell at i = 0 the
    /// triangles are (0, 3, 1) and (1, 3, 4). UVs run 0..1 across the grid, and a count of 1 makes
    /// their divisor zero.
    /// </summary>
    static Mesh GridMesh(int count, float spacing)
    {
        var mesh = new Mesh();
        var vertices = new List<Vector3>();
        var triangles = new List<int>();
        for (int z = 0; z < count; z++)
            for (int x = 0; x < count; x++)
            {
                vertices.Add(new Vector3(x * spacing, 0, z * spacing));
                if (x == count - 1 || z == count - 1) continue;
                int i = z * count + x;
                triangles.AddRange(new[] { i, i + count, i + 1, i + 1, i + count, i + count + 1 });
            }
        mesh.vertices = vertices.ToArray();
        mesh.normals = vertices.Select(_ => Vector3.up).ToArray();
        mesh.uv = vertices.Select(v => new Vector2(v.x / spacing / (count - 1), v.z / spacing / (count - 1))).ToArray();
        mesh.triangles = triangles.ToArray();
        return mesh;
    }

    // ---- helpers: objects, serialized fields, UI ----
    static GameObject Make(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0, bool active = true)
    {
        // The parent is applied with worldPositionStays false before localPosition is set, so x, y
        // and z are relative to the parent when there is one and world coordinates otherwise.
        // Activity is set last, and a child of an inactive parent stays inactive in the hierarchy.
        var go = new GameObject(name);
        if (parent) go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = new Vector3(x, y, z);
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// Reuses a component of type T already on the object instead of adding a second one, then
    /// applies the name-value pairs; a second Add of the same type only sets fields.
    /// </summary>
    static T Add<T>(GameObject go, params object[] fields) where T : Component
    {
        var component = go.GetComponent<T>() ?? go.AddComponent<T>();
        Set(component, fields);
        return component;
    }

    // name, value, name, value...: a serialized field as Unity's loader sets it
    public static void Set(object target, params object[] fields)
    {
        // fields alternate name and value. A trailing name with no value throws
        // IndexOutOfRangeException, a non-string name throws InvalidCastException, and a value of
        // the wrong type makes SetValue throw ArgumentException. A field that is neither public
        // nor marked SerializeField is refused before it is written, but the pairs before it have
        // already been set.
        for (int i = 0; i < fields.Length; i += 2)
        {
            var field = Field(target, (string)fields[i]);
            if (!field.IsPublic && !field.IsDefined(typeof(SerializeField))) throw new FieldAccessException(field.Name + " is not serialized");
            field.SetValue(target, fields[i + 1]);
        }
    }

    /// <summary>
    /// Reads any instance field, private or not, with no serialization check; the tests use it to
    /// look inside components.
    /// </summary>
    public static object Get(object target, string name) => Field(target, name).GetValue(target);

    /// <summary>
    /// Walks from the object's own type up through its base types, one level at a time with
    /// DeclaredOnly. This finds private fields of base classes, and a field declared lower in the
    /// chain wins over one of the same name further up. A name found nowhere throws
    /// MissingFieldException.
    /// </summary>
    static FieldInfo Field(object target, string name)
    {
        for (var t = target.GetType(); t != null; t = t.BaseType)
            if (t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) is FieldInfo f) return f;
        throw new MissingFieldException(target.GetType().Name, name);
    }

    /// <summary>
    /// Panels start inactive and get an empty label list, which Text fills.
    /// </summary>
    static GameObject Panel(string name, GameObject parent)
    {
        var panel = Make(name, parent, active: false);
        Panels[panel] = new List<TMP_Text>();
        return panel;
    }

    /// <summary>
    /// Records the label only when its direct parent is a registered panel; labels on buttons,
    /// places or nested objects are not recorded.
    /// </summary>
    static TMP_Text Text(string name, GameObject parent, string text = "")
    {
        var label = Add<TMP_Text>(Make(name, parent), "text", text);
        if (Panels.TryGetValue(parent, out var texts)) texts.Add(label);
        return label;
    }

    /// <summary>
    /// A later button with the same name replaces the earlier entry in Buttons.
    /// </summary>
    static Button Button(string name, GameObject parent, Action action)
    {
        var button = Add<Button>(Make(name, parent));
        Buttons[name] = (button, action);
        return button;
    }
}
