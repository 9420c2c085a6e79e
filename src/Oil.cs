/*
 * Ripples an oil surface with a fixed small amplitude. It works on a copy of the mesh and on a new
 * material instance, so the edits stay on this object. Each frame the phase speed eases toward 10
 * while the table holds any food and toward 1 otherwise. Every vertex then gets a fresh y from
 * sine and cosine of its x and z, and flat normals are rebuilt from the triangles.
 */
using UnityEngine;

public class Oil : MonoBehaviour
{
    public float res;
    MeshFilter mf;
    Mesh mesh;

    Vector3[] verticesOrg;
    Vector3[] verticesBuffer;
    int[] indices;
    Vector3[] normals;
    Material mat;
    Matrix4x4 l2w;
    float t;

    [Tooltip("How long to allow shader print() calls to be flushed for. " +
             "Defaults to 1 second to allow shader to warm-up. " +
             "Use 0 to disable flushing, or a positive number of seconds otherwise.")]
    public float WarmupTime = 1;

    public float MaxWaveHeight = 1f;
    public float MaxTimeSpeed = 5f;

    float startTime;

    EumsikGakChae coloringFoodInstance;

    Color colorTarget;
    Color color;
    float switchColorTime;
    Color lastColorTarget;

    private void Start()
    {
        mf = GetComponent<MeshFilter>();
        mesh = GetComponent<MeshFilter>().mesh.Clone();
        // Marks the copied mesh for frequent updates, since its vertices and normals are rewritten
        // every frame.
        mesh.MarkDynamic();
        indices = mesh.GetIndices(0);
        normals = mesh.normals;

        verticesOrg = mesh.vertices;
        verticesBuffer = mesh.vertices;

        mf.mesh = mesh;

        mat = new Material(GetComponent<Renderer>().material);
        GetComponent<Renderer>().material = mat;

        l2w = transform.localToWorldMatrix;
        t = 0;
        startTime = Time.time;
    }

    private void Update()
    {
        float target = Singleton<EumsikJojulja>.Instance.tableFood.Count > 0 ? 10f : 1f;
        float target2= Singleton<EumsikJojulja>.Instance.tableFood.Count > 0 ? 0.01f : 0.01f;
        // Eases at a rate of one per second, so a jump from 1 to 10 takes a few seconds to be
        // mostly reached.
        MaxTimeSpeed = Mathf.Lerp(MaxTimeSpeed, target, Time.deltaTime * 1f);
        MaxWaveHeight = Mathf.Lerp(MaxWaveHeight, target2, Time.deltaTime * 2.5f);

        float tt = 1f;

        // The phase advances in radians per second at MaxTimeSpeed; at 10 the waves cycle about
        // 1.6 times per second.
        t += Time.deltaTime * (MaxTimeSpeed * tt);
        float height = MaxWaveHeight * tt;

        for (int i = 0; i < verticesOrg.Length; i++)
        {
            Vector3 v = verticesOrg[i];
            // Replaces the original y instead of adding to it, so the surface lies at y 0 in local
            // space and moves within ±0.005.
            v.y = Mathf.Sin(v.x * res + t) * 0.0025f;
            v.y += Mathf.Cos(v.z * res + t) * 0.0025f;
            verticesBuffer[i] = v;
        }

        mesh.vertices = verticesBuffer;

        // Each vertex ends up with the normal of the last triangle that references it.
        for (int i = 0; i < indices.Length; i += 3)
        {
            int a = indices[i];
            int b = indices[i + 1];
            int c = indices[i + 2];

            Vector3 calNormals = Vector3.Cross(verticesBuffer[b] - verticesBuffer[a], verticesBuffer[c] - verticesBuffer[a]).normalized;
            normals[a] = calNormals;
            normals[b] = calNormals;
            normals[c] = calNormals;
        }

        mesh.normals = normals;
    }
}
