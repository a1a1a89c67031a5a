/*
 * Builds Unity meshes in code. It can copy a mesh so that no triangles share vertices, build a
 * flat grid on the XZ plane centred at the origin (with shared or separate vertices), or build a
 * flat ring sector around the Y axis. The 65000 checks keep vertex counts within Unity's default
 * 16-bit index range. Only the sector recalculates bounds, normals and tangents.
 */
using System;
using UnityEngine;

public static class MeshUtils {

    /// <summary>
    /// Each triangle corner gets its own vertex, so the vertex count becomes the index count. For
    /// example, a cube with 24 vertices and 36 indices becomes 36 vertices. Only positions are
    /// copied.
    /// </summary>
    public static Mesh DetachMeshPolygons(Mesh src) {
        Vector3[] verticesOld = src.vertices;
        int[] trianglesOld = src.triangles;
        if (trianglesOld.Length > 65000) {
            throw new Exception(string.Format("Too much vertices to create: {0}", trianglesOld.Length));
        }
        Vector3[] vertices = new Vector3[trianglesOld.Length];
        int[] triangles = new int[trianglesOld.Length];
        for (int i = 0; i < trianglesOld.Length; i++) {
            vertices[i] = verticesOld[trianglesOld[i]];
            triangles[i] = i;
        }
        Mesh mesh = new Mesh();
        mesh.vertices = vertices;
        mesh.triangles = triangles;
        return mesh;
    }

    public static Mesh SquareMeshSmoothed(float size, int division) {
        return QuadMeshSmoothed(size, size, division, division);
    }

    public static Mesh QuadMeshSmoothed(float sizeX, float sizeZ, int divisionX, int divisionZ) {
        // Throws only when all four arguments are non-positive; one positive value passes the
        // check.
        if (sizeX <= 0 && sizeZ <= 0 && divisionX <= 0 && divisionZ <= 0) {
            throw new Exception();
        }

        // Vertices per axis are divisions plus one. For example, 2x2 divisions give 3x3 = 9
        // vertices and 24 indices.
        int divX = divisionX + 1;
        int divZ = divisionZ + 1;
        int vertexCount = divX * divZ;
        int trisCount = divisionX * divisionZ * 6;
        if (vertexCount > 65000) {
            throw new Exception(string.Format("Too much vertices to create: {0}", vertexCount));
        }
        Vector3[] vertices = new Vector3[vertexCount];
        int[] tris = new int[trisCount];
        float stepX = sizeX / divisionX;
        float stepZ = sizeZ / divisionZ;
        // Centres the grid. For example, sizeX 10 and divisionX 2 give stepX 5 and startX -5, so
        // the x coordinates are -5, 0 and 5.
        float startX = -stepX * divisionX / 2f;
        float startZ = -stepZ * divisionZ / 2f;
        for (int x = 0; x < divX; x++) {
            for (int z = 0; z < divZ; z++) {
                vertices[x * divZ + z] = new Vector3(startX + stepX * x, 0, startZ + stepZ * z);
                // Each vertex outside the first row and column closes the cell to its lower left.
                // The cell becomes two triangles, (t1,t2,t3) and (t2,t4,t3), which share the t2-t3
                // diagonal.
                if (x != 0 && z != 0) {
                    int t1 = (x - 1) * divZ + z - 1;
                    int t2 = (x - 1) * divZ + z;
                    int t3 = x * divZ + z - 1;
                    int t4 = x * divZ + z;
                    // The cell number (x-1)*divisionZ+(z-1) times six gives the cell's slot in
                    // tris, independent of loop order.
                    int trisIndex = 6 * ((x - 1) * divisionZ + z - 1);
                    tris[trisIndex] = t1;
                    tris[trisIndex + 1] = t2;
                    tris[trisIndex + 2] = t3;
                    tris[trisIndex + 3] = t2;
                    tris[trisIndex + 4] = t4;
                    tris[trisIndex + 5] = t3;
                }
            }
        }
        Mesh mesh = new Mesh();
        mesh.vertices = vertices;
        mesh.triangles = tris;
        return mesh;
    }

    public static Mesh SquareMeshSeparated(float size, int division) {
        return QuadMeshSeparated(size, size, division, division);
    }

    public static Mesh QuadMeshSeparated(float sizeX, float sizeZ, int divisionX, int divisionZ) {
        if (sizeX <= 0 && sizeZ <= 0 && divisionX <= 0 && divisionZ <= 0) {
            throw new Exception();
        }
        // Every cell uses six unshared vertices, so the limit applies to triCount. For example,
        // 10x10 cells give 600 vertices here versus 121 in the smoothed grid.
        int triCount = divisionX * divisionZ * 6;
        if (triCount > 65000) {
            throw new Exception(string.Format("Too much vertices to create: {0}", triCount));
        }
        Vector3[] verts = new Vector3[triCount];
        int[] tris = new int[triCount];
        float stepX = sizeX / divisionX;
        float stepZ = sizeZ / divisionZ;
        float startX = -stepX * divisionX / 2f;
        float startZ = -stepZ * divisionZ / 2f;
        int t = 0;
        for (int x = 0; x < divisionX; x++) {
            for (int z = 0; z < divisionZ; z++) {
                Vector3 vert1 = new Vector3(startX + stepX * x, 0, startZ + stepZ * z);
                Vector3 vert2 = new Vector3(startX + stepX * x, 0, startZ + stepZ * (z + 1));
                Vector3 vert3 = new Vector3(startX + stepX * (x + 1), 0, startZ + stepZ * z);
                Vector3 vert4 = new Vector3(startX + stepX * (x + 1), 0, startZ + stepZ * (z + 1));
                verts[t] = vert1;
                tris[t] = t;
                verts[t + 1] = vert2;
                tris[t + 1] = t + 1;
                verts[t + 2] = vert3;
                tris[t + 2] = t + 2;
                // Uses the same corner order and winding as the smoothed grid, so both face the
                // same way.
                verts[t + 3] = vert2;
                tris[t + 3] = t + 3;
                verts[t + 4] = vert4;
                tris[t + 4] = t + 4;
                verts[t + 5] = vert3;
                tris[t + 5] = t + 5;
                t += 6;
            }
        }
        Mesh mesh = new Mesh();
        mesh.vertices = verts;
        mesh.triangles = tris;
        return mesh;
    }

    public static Mesh CircleSectorMesh(int nearRaduis, int farRadius, int angle, int splitAngle) {
        // For example, angle 90 with splitAngle 40 gives 3 splits and 4 edge directions at -45,
        // -5, 35 and 45 degrees.
        int splits = Mathf.CeilToInt(angle / (float)splitAngle);
        int points = splits + 1;
        Vector3[] vertices = new Vector3[points * 2];
        int[] triangles = new int[splits * 6];
        for (int i = 0; i < points; i++) {
            // Min clamps the last direction to the sector edge when angle is not a multiple of
            // splitAngle (the 75 in the example above becomes 45).
            Quaternion r = Quaternion.Euler(0f, Mathf.Min(-angle / 2f + (float)splitAngle * (float)i, angle / 2f), 0f);
            Vector3 pos = r * Vector3.forward;
            // Even indices form the inner arc and odd indices the outer arc, along +Z rotated
            // about Y.
            vertices[2 * i] = pos * nearRaduis;
            vertices[2 * i + 1] = pos * farRadius;
            if (i != 0) {
                // Each pair of neighbouring directions forms a quad between the arcs, split into
                // two triangles.
                triangles[6 * (i - 1)] = 2 * (i - 1);
                triangles[6 * (i - 1) + 1] = 2 * (i - 1) + 1;
                triangles[6 * (i - 1) + 2] = 2 * i + 1;
                triangles[6 * (i - 1) + 3] = 2 * (i - 1);
                triangles[6 * (i - 1) + 4] = 2 * i + 1;
                triangles[6 * (i - 1) + 5] = 2 * i;
            }
        }
        Mesh mesh = new Mesh();
        mesh.vertices = vertices;
        mesh.triangles = triangles;
        mesh.RecalculateBounds();
        mesh.RecalculateNormals();
        mesh.RecalculateTangents();
        return mesh;
    }
}
