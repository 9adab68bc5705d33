/*
 * Tests single components without loading a scene: mesh subdivision, inventory filtering, the
 * destination logger's city and port lists, and the pool manager's recycling and single-instance
 * rule.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The scripts that stand alone: mesh subdivision, inventories, the destination logger and the pools.
public class ScriptTests : GameTest
{
    /// <summary>
    /// start: false skips Game.Start, so each test builds only the objects it needs.
    /// </summary>
    public ScriptTests() : base(start: false) { }

    [Fact]
    public void SubdivideMakesFourTrianglesOfEachWithNewVerticesAtTheEdgeMidpoints()
    {
        var plane = new GameObject("plane");
        plane.AddComponent<MeshFilter>().mesh = new Mesh
        {
            vertices = new[] { new Vector3(0, 0, 0), new Vector3(2, 0, 0), new Vector3(0, 0, 2) },
            normals = new[] { Vector3.up, Vector3.up, Vector3.up },
            uv = new Vector2[3],
            triangles = new[] { 0, 1, 2 },
        };
        var subdivision = plane.AddComponent<MeshSubdivision>();
        subdivision.Subdivide(plane);

        var mesh = plane.GetComponent<MeshFilter>().mesh;
        // The midpoints are appended in edge order 0-1, 1-2, 2-0, giving (1, 0, 0), (1, 0, 1) and
        // (0, 0, 1).
        Assert.Equal(new[] { new Vector3(1, 0, 0), new Vector3(1, 0, 1), new Vector3(0, 0, 1) }, mesh.vertices.Skip(3));
        // Three corner triangles each keep one original vertex: (0, 3, 5), (3, 1, 4) and (4, 2,
        // 5). The fourth, (3, 4, 5), joins the midpoints.
        Assert.Equal(new[] { 0, 3, 5, 3, 1, 4, 4, 2, 5, 3, 4, 5 }, mesh.triangles);

        // An object without a MeshFilter gets an error in the log, and the call does not throw.
        subdivision.Subdivide(new GameObject("no mesh"));
        Assert.Contains("Error: MeshFilter not found on this GameObject.", Output);
    }

    [Fact]
    public void InventoryRefusesShipsAndStartDropsDestroyedItems()
    {
        var inventory = new GameObject("hold").AddComponent<Inventory>();
        Item Make(ItemType type) { var item = ScriptableObject.CreateInstance<Item>(); item.itemType = type; return item; }
        Item cargo = Make(ItemType.general), lost = Make(ItemType.weapon);
        // A ship-type item is refused with a warning, which leaves only the other two.
        inventory.Add(Make(ItemType.ship));
        inventory.Add(cargo);
        inventory.Add(lost);
        Assert.Contains("Warning: Cannot put ship in a regular inventory", Output);

        Object.Destroy(lost);
        // After one frame, the destroyed item is gone from contents.
        Host.RunFrames(1);
        Assert.Equal(new[] { cargo }, inventory.contents);
    }

    [Fact]
    public void LoggerListsCitiesAndPortsWhileTheyAreEnabled()
    {
        var logger = new GameObject("logger").AddComponent<DestinationLogger>();
        Destination Make(destinationTypes type)
        {
            var place = new GameObject(type.ToString());
            // The object is inactive while the Destination is added and typed, so the component
            // becomes active only after its type is set.
            place.SetActive(false);
            var destination = place.AddComponent<Destination>();
            Game.Set(destination, "destinationType", type);
            place.SetActive(true);
            return destination;
        }
        Destination city = Make(destinationTypes.city), port = Make(destinationTypes.port);
        // Ships appear in neither list.
        Make(destinationTypes.ship);
        Assert.Equal(new[] { city }, logger.CityList);
        Assert.Equal(new[] { port }, logger.PortList);

        // Deactivating the object and disabling the component both take a place off its list.
        city.gameObject.SetActive(false);
        port.enabled = false;
        Assert.Empty(logger.CityList);
        Assert.Empty(logger.PortList);
    }

    [Fact]
    public void PoolHandsItsObjectsOutInTurnWarnsOfAnUnknownTagAndStaysTheOnlyOne()
    {
        var managers = new GameObject("managers");
        // Kept inactive while pools is set, so the pool list is in place before the PoolManager's
        // Awake, which Unity holds back until the object is active.
        managers.SetActive(false);
        var pools = managers.AddComponent<PoolManager>();
        Game.Set(pools, "pools", new[] { new PoolManager.Pool { tag = "crate", prefab = new GameObject("crate"), size = 2 } });
        managers.SetActive(true);
        // One frame lets the pools fill.
        Host.RunFrames(1);

        GameObject first = pools.SpawnFromPool("crate", new Vector3(1, 2, 3)), second = pools.SpawnFromPool("crate");
        Assert.True(first.activeSelf);
        Assert.Equal(new Vector3(1, 2, 3), first.transform.position);
        Assert.NotSame(first, second);
        // With size 2, the third spawn hands back the first object.
        Assert.Same(first, pools.SpawnFromPool("crate"));

        Assert.Null(pools.SpawnFromPool("barrel"));
        Assert.Contains("Warning: Pool with tag: barrel doesn't exist.", Output);

        // Later PoolManager and PathFinder components leave Instance on the first of each;
        // PathFinder's Instance is checked without running a frame.
        new GameObject("second").AddComponent<PoolManager>();
        var finder = managers.AddComponent<PathFinder>();
        new GameObject("second").AddComponent<PathFinder>();
        Assert.Same(pools, PoolManager.Instance);
        Assert.Same(finder, PathFinder.Instance);
    }
}
