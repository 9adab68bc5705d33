using System.Collections.Generic;
using UnityEngine;
using System;

public class ProceduralCity : MonoBehaviour
{
    // Mesh to raycast against for generation
    [SerializeField]
    private GameObject raycaster;
    // all of the structures in a city
    [SerializeField]
    private List<GameObject> structures;
    [SerializeField]
    private MeshSubdivision subdivision;
    // vertex positions
    private List<Vector3> vertexList;
    // terrain vertices
    private List<Vector3> raycastedVertices;
    private List<Vector3> waterVertices;
    // image for vignette
    [SerializeField]
    private Texture2D vignette;
    // size of the canvas grid
    private float gridSize;
    // the size between each vertice point
    private float difference;
    // the size of the sqaure face canvas
    private int canvasSize;


    [SerializeField, Range(0, 10)]
    private float perlinMult = 1;
    [SerializeField, Range(0, 10)]
    private float perlinMult2 = 1;
    [Header("Perlin Noise Function")]
    [SerializeField, Range(0, 1)]
    private float perlinModifier;
    [SerializeField, Range(-10, 10)]
    private float perlinAdd;
    [SerializeField, Range(-10, 10)]
    private float perlinAdd2;
    [SerializeField, Range(0.1f, 4)]
    private float vignetteDivider = 1;

    void Start()
    {
        // new generation
        structures = new List<GameObject>();
        // add all of the vertices to the list apply to list and cast rays down vertices
        CacheVertices();
        subdivision.Subdivide(raycaster);
        // uses ray to find terrain vertices
        CastRays();
        // checks how many are next to the neighbour
        CheckNeighbourVerts();
    }

    public void CacheVertices()
    {
        vertexList = new List<Vector3>();
        // set vertice list on starting
        raycaster.GetComponent<MeshFilter>().mesh.GetVertices(vertexList);


        // set world scale
        for (int i = 0; i < vertexList.Count; i++)
        {
            vertexList[i] = Vector3.Scale(vertexList[i], raycaster.transform.lossyScale);
            // set world positions
            vertexList[i] += raycaster.transform.position;
        }
        // MapVertices reads the first two entries to get the spacing, so the order after this
        // reversal matters.
        vertexList.Reverse();
        MapVertices();
    }
    //forward mapping function
    // maps points in input domain to the range in output codomain
    private float MapForImage(float s, float a1, float a2, float b1, float b2)
    {
        // Linear map, e.g. s = 2.5 in [0, 5] to [0, 256] gives 128. a2 must differ from a1.
        return b1 + (s - a1) * (b2 - b1) / (a2 - a1);
    }


    private void MapVertices()
    {
        // Assumes a square vertex grid, e.g. 121 vertices give an 11 by 11 canvas. At least two
        // vertices are needed for the spacing below.
        canvasSize = Mathf.RoundToInt(Mathf.Sqrt(vertexList.Count));
        print(canvasSize);
        difference = vertexList[1].x - vertexList[0].x;
        // Span from the first to the last column, e.g. spacing 0.5 with 11 columns gives 5.
        gridSize = difference * (canvasSize - 1);
    }

    public void CastRays()
    {
        raycastedVertices = new List<Vector3>();
        waterVertices = new List<Vector3>();
        for (int i = 0; i < vertexList.Count; i++)
        {
            //raycast down and set float val to the y
            RaycastHit hit;
            // A ray that misses is skipped, so raycastedVertices keeps the grid's index layout
            // only when every ray lands on layer 0.
            if(!Physics.Raycast(vertexList[i], Vector3.down, out hit, float.PositiveInfinity, ~0))
                continue;

            switch (hit.collider.gameObject.layer)
            {
                // Layer 0 is Default and layer 4 is Water in Unity's built-in layers.
                case 0:
                    raycastedVertices.Add(hit.point);
                    break;
                case 4:
                    waterVertices.Add(hit.point);
                    break;
                default:
                    Debug.LogWarning("The city you're trying to place overlaps another, or is built on nothing");
                    break;
            }

        }
    }

    private void CheckNeighbourVerts()
    {
        for (int i = 0; i < raycastedVertices.Count; i++)
        {
            print(AdjacentVertexCount(raycastedVertices[i]));
        }
    }

    public void GenerateStructures()
    {
        // Old structures are disabled, not destroyed, before the list is replaced.
        if(structures.Count != 0)
        {
            foreach (var structure in structures)
            {
                // loop through all structs and remove them
                structure.SetActive(false);
            }
            // reset structure list
            structures = new List<GameObject>();
        }
        // loops through the raycasted points
        for (int i = 0; i < raycastedVertices.Count; i++)
        {
            // add some slight randomness
            Vector3 structPos = raycastedVertices[i] + new Vector3(randomFloat(-0.01f, 0.01f), randomFloat(-0.01f, 0.01f), randomFloat(-0.01f, 0.01f));
            //calculate perlin noise
            float pNoise = Mathf.PerlinNoise((structPos.x - raycastedVertices[0].x + perlinAdd) * perlinMult, (structPos.z - raycastedVertices[0].z + perlinAdd2) * perlinMult2);
            // map value between 0 and 10 tp point on canvas
            int imageX = Mathf.RoundToInt(MapForImage(structPos.x, 0, gridSize, 0, vignette.width));
            int imageZ = Mathf.RoundToInt(MapForImage(structPos.z, 0, gridSize, 0, vignette.height));
            // grab the colour at viewpoint of canvas
            float pixel = vignette.GetPixel(imageX, imageZ).grayscale / vignetteDivider;

            // Noise is at most about 1, so a doubled pixel of 1.6 or more makes the difference
            // negative and no structure spawns there.
            if (pixel >= 0.8f)
            {
                // do some multiplication
                pixel *= 2;
            }
            // as you get closer to end i want the noise value to get close to 1 so that's spawns tons more
            if (pNoise - pixel < perlinModifier)
            {
                continue;
            }

            GameObject structure = PoolManager.Instance.SpawnFromPool("Structure_1", structPos, new Quaternion(0, randomFloat(0, 360), 0, 10));
            structures.Add(structure);
        }

    }

    //returns number of adjacent verticess from current for a point in list
    private int AdjacentVertexCount(Vector3 pos)
    {
        Vector3 check(int x)
        {
            if (x < 0 || x >= raycastedVertices.Count)
            {
                // Out of range gives Vector3.zero, which counts as a neighbour only if a vertex
                // sits exactly at the origin.
                return default;
            }
            return raycastedVertices[x];
        }
        if (!raycastedVertices.Contains(pos))
        {
            // Sentinel outside the real range of -2 to 4.
            return 404;
        }
        var ans = 0;
        // With duplicate points the last occurrence is used.
        var pointInList = raycastedVertices.LastIndexOf(pos);
        // Here index - 1 is the last entry of the previous row, which the checks below would
        // count, so one is taken off in advance.
        if (pointInList % canvasSize == 0)
        {
            //first column of the flat plane
            ans--;
        }
        // Likewise, index + 1 is the first entry of the next row.
        if ((pointInList + 1) % canvasSize == 0)
        {

            ans--;
        }
        if (raycastedVertices.Contains(check(pointInList + 1)))
        {
            ans++;
        }
        if (raycastedVertices.Contains(check(pointInList - 1)))
        {
            ans++;
        }
        if (raycastedVertices.Contains(check(pointInList + canvasSize)))
        {
            ans++;
        }
        if (raycastedVertices.Contains(check(pointInList - canvasSize)))
        {
            ans++;
        }
        if (ans == 1)
        {
            print(pointInList);
        }
        return ans;

    }

    private float randomFloat(float f1, float f2)
    {
        return UnityEngine.Random.Range(f1, f2);
    }

    private void OnDrawGizmos()
    {
        // raycastedVertices is only filled in Start.
        if (!Application.isPlaying)
            return;
        Gizmos.color = Color.magenta;
        for (int i = 0; i < raycastedVertices.Count; i++)
        {
            Vector3 pos = raycastedVertices[i];
            float pNoise = Mathf.PerlinNoise(
                            (pos.x - raycastedVertices[0].x+ perlinAdd) * perlinMult,
                (pos.z - raycastedVertices[0].z + perlinAdd2) * perlinMult2
            );

            int imageX = Mathf.RoundToInt(MapForImage(pos.x, 0, gridSize, 0, vignette.width));
            int imageZ = Mathf.RoundToInt(MapForImage(pos.z, 0, gridSize, 0, vignette.height));
            float pixel = vignette.GetPixel(imageX, imageZ).grayscale / vignetteDivider;

            if (pixel >= 0.8f)
            {
                pixel *= 2;
            }

            // This test must mirror the one in GenerateStructures. Green marks a point that would
            // spawn, ignoring the random jitter.
            if (pNoise - pixel >= perlinModifier)
            {
                Gizmos.color = Color.green;
                Gizmos.DrawSphere(pos, 0.045f);
                Gizmos.color = Color.magenta;
            }
            else
            {
                Gizmos.DrawSphere(pos, 0.04f);
            }
        }

        Gizmos.color = Color.cyan;
        foreach (var item in waterVertices)
        {
            Gizmos.DrawSphere(item, 0.04f);
        }

    }
}
