/*
 * Makes a mesh ripple like liquid. Each frame every vertex is pushed along x from its original
 * position by sin(y*res+t)+cos(z*res+t) times MaxWaveHeight, and flat normals are rebuilt per
 * triangle. GlazingController switches MaxWaveHeight between 0 and OriginMaxWaveHeight.
 */
using UnityEngine;

public class GlazerLqd : MonoBehaviour {

    private Vector3[] verticesBuffer;
    private Vector3[] verticesOrg;
    private Mesh mesh;
    public float res;
    private float t;
    private int[] indices;
    private Vector3[] normals;
    public float MaxWaveHeight = 1f;
    public float OriginMaxWaveHeight = 1f;
    public float MaxTimeSpeed = 5f;

    void Start ()
    {
        // Edits the shared mesh, so every renderer using this asset ripples too.
        this.mesh = GetComponent<MeshFilter>().sharedMesh;
        verticesBuffer = mesh.vertices;
        verticesOrg = mesh.vertices;
        indices =  mesh.GetIndices (0);
        normals = mesh.normals;

        OriginMaxWaveHeight = MaxWaveHeight;
    }

    void Update ()
    {
        t += Time.deltaTime * MaxTimeSpeed;
        for(int i=0; i<verticesOrg.Length; i++)
        {
            Vector3 vertice = verticesOrg[i];
            // With MaxWaveHeight at 1 the x offset spans -2 to 2. At 0, the vertices return to
            // rest.
            vertice.x += Mathf.Sin(vertice.y * res + t) * 1 * MaxWaveHeight;
            vertice.x += Mathf.Cos(vertice.z * res + t) * 1 * MaxWaveHeight;
            verticesBuffer[i] = vertice;
        }
        mesh.vertices = verticesBuffer;

        for (int i = 0; i < indices.Length; i += 3)
        {
            int i0 = indices[i];
            int i1 = indices[i + 1];
            int i2 = indices[i + 2];
            Vector3 v = verticesBuffer[i0];
            Vector3 nv = Vector3.Cross((verticesBuffer[i1] - v), (verticesBuffer[i2] - v)).normalized;
            // A vertex shared by several triangles keeps the normal of the last triangle written.
            normals[i0] = nv;
            normals[i1] = nv;
            normals[i2] = nv;
        }

        mesh.normals = normals;
    }
}
