/*
 * Animates a water mesh. Vertices at or above y = −0.1 count as the surface and are chosen once at
 * Start. Each physics step sets those vertices' heights from Perlin noise sampled at their world x
 * and z, then shifts the noise offsets so the waves drift.
 */
using System.Collections.Generic;
using UnityEngine;

public class WaterSurface : MonoBehaviour
{
    public float power = .2f;
    public float scale = 20;
    public float timeScale = 1;

    float xOffset;
    float zOffset;

    List<int> surfaceIndices = new List<int>();
    MeshFilter mf;
    // Start is called before the first frame update
    void Start()
    {
        mf = GetComponent<MeshFilter>();

        // Only the surface set is animated, so vertices below −0.1 never move.
        surfaceIndices = FindSurface(mf.mesh.vertices);

        MakeNoise();
    }

    void FixedUpdate()
    {
        MakeNoise();
        xOffset += Time.deltaTime*timeScale;
        // Both offsets grow at the same rate, so the pattern drifts diagonally, about timeScale
        // noise units per second.
        zOffset += Time.deltaTime*timeScale;
    }

    List<int> FindSurface(Vector3[] vertices)
    {
        List<int> surfaceIndices = new List<int>();
        for (int i = 0; i < vertices.Length; i++)
        {
            if (vertices[i].y > -0.1) surfaceIndices.Add(i);
        }

        return surfaceIndices;
    }

    void MakeNoise()
    {
        Vector3[] vertices = mf.mesh.vertices;

        for (int i = 0; i < surfaceIndices.Count; i++)
        {
            Vector3 pos = transform.TransformPoint(vertices[surfaceIndices[i]]);
            // The Perlin value is multiplied by power. Its result is roughly between 0 and 1, so
            // with power 0.2 the heights stay around 0 to 0.2.
            vertices[surfaceIndices[i]].y = CalculateHeight(pos.x, pos.z) * power;
        }

        mf.mesh.vertices = vertices;
    }

    float CalculateHeight(float x, float z)
    {
        // A larger scale samples the noise more densely, which gives shorter waves for the same
        // world distance.
        float xCoord = x * scale + xOffset;
        float zCoord = z * scale + zOffset;

        return Mathf.PerlinNoise(xCoord, zCoord);
    }
}
