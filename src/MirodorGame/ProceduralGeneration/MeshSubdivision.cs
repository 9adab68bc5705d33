using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// This file handles the actual custom mesh subdivision
/// </summary>

public class MeshSubdivision : MonoBehaviour
{

    public int subdivisions = 1; // quantity of subdivisions

    public void Subdivide(GameObject obj)
    {
        MeshFilter filter = obj.GetComponent<MeshFilter>();
        if (filter == null)
        {
            Debug.LogError("MeshFilter not found on this GameObject.");
            return;
        }

        // Get the existing mesh
        Mesh originalMesh = filter.mesh;

        // Create a new subdivided mesh
        Mesh subdividedMesh = SubdivideMesh(originalMesh, subdivisions);

        // Assign the new mesh to the MeshFilter
        filter.mesh = subdividedMesh; // sets the origin mesh to the subdivided mesh
    }

    Mesh SubdivideMesh(Mesh originalMesh, int subdivisions)
    {
        Mesh currentMesh = originalMesh;  // original mesh

        // Subdivide the mesh multiple times based on the specified number of subdivisions
        for (int i = 0; i < subdivisions; i++)
        {
            currentMesh = SubdivideOnce(currentMesh);
        }

        return currentMesh;
    }

    Mesh SubdivideOnce(Mesh meshToSubdivide) // get mesh to divide
    {
        // Create a new mesh to hold the subdivided data
        Mesh newMesh = new Mesh();

        // Get the vertices, normals, and UVs from the old mesh
        Vector3[] oldVertices = meshToSubdivide.vertices; // store as var
        Vector3[] oldNormals = meshToSubdivide.normals;
        Vector2[] oldUVs = meshToSubdivide.uv;
        int[] oldTriangles = meshToSubdivide.triangles; // Each set of 3 numbers is a group of vertices for new triangle

        // Create new arrays for the new mesh
        int triangleCount = oldTriangles.Length / 3; // get triangle value
        Vector3[] newVertices = new Vector3[oldVertices.Length + triangleCount * 3]; // stores it as a vector 3
        Vector3[] newNormals = new Vector3[oldNormals.Length + triangleCount * 3];
        Vector2[] newUVs = new Vector2[oldUVs.Length + triangleCount * 3];
        int[] newTriangles = new int[oldTriangles.Length * 4];

        // Copy old vertex data to new arrays
        oldVertices.CopyTo(newVertices, 0);  // start index for the new arrays is 0
        oldNormals.CopyTo(newNormals, 0);
        oldUVs.CopyTo(newUVs, 0);

        int newVertexIndex = oldVertices.Length;

        // For each triangle, create new vertices at the midpoints of the edges
        for (int i = 0; i < triangleCount; i++)
        {
            // Get the three vertices of the original triangle
            int oldVertIndex1 = oldTriangles[i * 3];
            int oldVertIndex2 = oldTriangles[i * 3 + 1];
            int oldVertIndex3 = oldTriangles[i * 3 + 2];

            // Calculate the midpoints of the triangle edges
            Vector3 midPoint1 = (oldVertices[oldVertIndex1] + oldVertices[oldVertIndex2]) / 2f;
            Vector3 midPoint2 = (oldVertices[oldVertIndex2] + oldVertices[oldVertIndex3]) / 2f;
            Vector3 midPoint3 = (oldVertices[oldVertIndex1] + oldVertices[oldVertIndex3]) / 2f;

            // Keep adding vertices to the new mesh to update it
            // Add new vertices to the new mesh
            newVertices[newVertexIndex] = midPoint1;
            newNormals[newVertexIndex] = midPoint1.normalized; // Normalize for simplicity
            newUVs[newVertexIndex] = Vector2.zero; // Placeholder

            int newIndex1 = newVertexIndex;
            newVertexIndex++; // increments vertex index

            newVertices[newVertexIndex] = midPoint2;
            newNormals[newVertexIndex] = midPoint2.normalized;
            newUVs[newVertexIndex] = Vector2.zero; // Placeholder

            int newIndex2 = newVertexIndex;
            newVertexIndex++;

            newVertices[newVertexIndex] = midPoint3;
            newNormals[newVertexIndex] = midPoint3.normalized;
            newUVs[newVertexIndex] = Vector2.zero; // Placeholder

            int newIndex3 = newVertexIndex;
            newVertexIndex++;

            // Update triangle indices to form 4 new triangles from the original one
            // This will also help in updating ogrinal mesh for the newly added vertices above
            newTriangles[i * 12] = oldVertIndex1;
            newTriangles[i * 12 + 1] = newIndex1;
            newTriangles[i * 12 + 2] = newIndex3;

            newTriangles[i * 12 + 3] = newIndex1;
            newTriangles[i * 12 + 4] = oldVertIndex2;
            newTriangles[i * 12 + 5] = newIndex2;

            newTriangles[i * 12 + 6] = newIndex2;
            newTriangles[i * 12 + 7] = oldVertIndex3;
            newTriangles[i * 12 + 8] = newIndex3;

            newTriangles[i * 12 + 9] = newIndex1;
            newTriangles[i * 12 + 10] = newIndex2;
            newTriangles[i * 12 + 11] = newIndex3;
        }

        // Assign the new arrays to the new mesh
        newMesh.vertices = newVertices;
        newMesh.normals = newNormals;
        newMesh.uv = newUVs;
        newMesh.triangles = newTriangles; // tri's

        return newMesh;
    }
}
