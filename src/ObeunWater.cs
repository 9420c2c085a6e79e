/*
 * Animates a liquid surface mesh every frame and keeps its colour and lifetime in step with the
 * parent liquid object. Update measures how far the tool transform moved since the last frame and
 * smooths that into a small wave amplitude. It then rebuilds every vertex from the original
 * positions with sine and cosine ripples plus a vertical offset, and recomputes per-triangle
 * normals. It also blends the material colour toward the parent's target colour, shifts it toward
 * the baked colour, and fades the alpha on request. Once alpha is nearly gone it asks the food
 * manager to destroy the parent object. Start must run first to cache the shared mesh and the
 * tool's starting position, and OnDestroy writes the original vertices and normals back.
 */
using UnityEngine;

public class ObeunWater : MonoBehaviour
{
    public float res;
    Vector3[] verticesOrg;
    Vector3[] verticesBuffer;

    public Transform topBone;
    public float fill;

    [Tooltip("How long to allow shader print() calls to be flushed for. " +
             "Defaults to 1 second to allow shader to warm-up. " +
             "Use 0 to disable flushing, or a positive number of seconds otherwise.")]
    public float WarmupTime = 1;

    public float MaxWaveHeight = 1f;
    public float MaxTimeSpeed = 5f;

    Vector3 orgP;
    bool isFillStart;

    float curHeight;
    Material glassLiquidMat;
    int waterColor;
    Color currentColor;
    Color colorTarget;
    float t;

    Mesh mesh;
    MeshFilter mf;
    int[] indices;
    Vector3[] normals;
    Vector3[] normalsOrg;

    /// <summary>
    /// Largest tool movement seen recently; each frame it is raised to the latest per-frame
    /// distance and decays by 5%.
    /// </summary>
    float magTemp;
    /// <summary>
    /// Smoothed wave amplitude, kept between 0 and 0.001 and scaled by 1000 when used, so at most
    /// one full MaxWaveHeight per ripple term.
    /// </summary>
    float mag;
    bool isFading;

    LiquidFoodGameObject lqdFgo;

    Transform panTransfrom;
    Vector3 panTempPos;

    public float targetY;
    public float orgY;

    private void Start()
    {
        lqdFgo = transform.parent.GetComponent<LiquidFoodGameObject>();

        // Edits the shared mesh in place, so every renderer using this mesh asset sees the waves;
        // OnDestroy puts the original data back.
        mesh = GetComponent<SkinnedMeshRenderer>().sharedMesh;
        verticesOrg = mesh.vertices;
        verticesBuffer = mesh.vertices;

        normals = mesh.normals;
        normalsOrg = mesh.normals;
        indices = mesh.GetIndices(0);

        isFillStart = false;
        curHeight = 0;
        isFillStart = false;

        glassLiquidMat = transform.GetComponent<Renderer>().material;
        waterColor = Shader.PropertyToID("_Color");
        currentColor = lqdFgo.Instance.GetColor();
        colorTarget = lqdFgo.Instance.GetColor();
        glassLiquidMat.SetColor(waterColor, currentColor);
        isFading = false;

        panTransfrom = Singleton<GiguJojulja>.Instance.toolGigu;
        panTempPos = panTransfrom.position;
        magTemp = 0;

        orgY = this.transform.localPosition.y;
        targetY = 0;

        // Widens the top bone by 1.3 on X and Z and leaves Y unchanged.
        topBone.localScale = new Vector3(1.3f, 1f, 1.3f);
    }

    private void FillUp(float top)
    {

    }

    private void Update()
    {
        Vector3 dir = panTransfrom.transform.position;
        float measure = (dir - panTempPos).magnitude;
        if (measure > magTemp)
        {
            magTemp = measure;
        }

        // The target is 0.1 while liquid is filling, so the clamp soon holds mag at its 0.001 cap;
        // otherwise it follows magTemp, which is itself a tiny per-frame distance.
        mag = Mathf.Clamp(Mathf.Lerp(mag, Singleton<ObeunJojulja>.Instance.liquidFilling? 0.1f : magTemp, Time.deltaTime), 0, 0.001f);
        
        if (isFillStart)
        {
            mag = Mathf.Clamp(Mathf.Lerp(mag, isFillStart ? 1f : magTemp, Time.deltaTime), 0, 0.0008f);
        }

        if (isFillStart && curHeight < 1f)
        {
            curHeight += 0.01f;
            FillUp(curHeight);
        }

        if (isFillStart && targetY > -0.25f)
        {
            targetY -= Time.deltaTime * 0.2f;
        }

        Vector3 cur = this.transform.localPosition;
        cur.y = Mathf.Lerp(cur.y, targetY, Time.deltaTime * 30);

        float waveScale = 1f;

        t += Time.deltaTime * (MaxTimeSpeed * waveScale);
        float height = MaxWaveHeight * waveScale;

        for (int i = 0; i < verticesOrg.Length; i++)
        {
            Vector3 v = verticesOrg[i];
            // Two ripples, one along x and one along z; for example mag 0.0005 and MaxWaveHeight 1
            // give each term a range of ±0.5.
            v.y += Mathf.Sin(v.x * res + t) * height * (this.mag *1000);
            v.y += Mathf.Cos(v.z * res + t) * height * (this.mag * 1000);

            v.y += targetY;
            verticesBuffer[i] = v;
        }
        
        mesh.vertices = verticesBuffer;
 
        // Flat shading: a vertex shared by several triangles keeps the normal of the last triangle
        // in the index list that uses it.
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

        // Multiplying alpha by 0.7 each frame brings it from 1 to about 0.03 in ten frames;
        // currentColor trails behind through its own lerp.
        if (isFading)
        {
            colorTarget.a *= 0.7f;
        }

        // RGB comes from the parent's target colour each frame, but alpha is carried over, so an
        // ongoing fade is not reset.
        colorTarget = new Color(lqdFgo.tgColor.r, lqdFgo.tgColor.g, lqdFgo.tgColor.b, colorTarget.a);

        CookEffectLqdColor();

        currentColor = Color.Lerp(currentColor, colorTarget, 1f * Time.deltaTime);
        glassLiquidMat.SetColor(waterColor, currentColor);

        panTempPos = panTransfrom.position;
        // The per-frame decay lets the wave settle after the tool stops moving.
        magTemp *= 0.95f;

        // Alpha only falls below this threshold while fading, which then removes the parent liquid
        // object.
        if (currentColor.a < 0.0001f)
        {
            Singleton<EumsikJojulja>.Instance.DestroyLiquidFoodGameObject(lqdFgo);
        }

        lqdFgo.Instance.LiquidColor = currentColor;

        // While the food has any bake amount, smoke is emitted on every fifth frame.
        if (lqdFgo.Instance.Baked > 0 && Time.frameCount % 5 == 0)
        {
            Singleton<ParticleHub>.Instance.FireEffect(ref Singleton<ParticleHub>.Instance.OvenFoodSmoke, lqdFgo.trans.position);
        }
    }

    void CookEffectLqdColor()
    {
        // Baked is the lerp fraction, and Color.Lerp clamps it to 0..1; 0.5 gives a colour halfway
        // to the baked colour, alpha included.
        Color tmp = colorTarget;
        tmp = Color.Lerp(tmp, lqdFgo.Instance.LiquidBakedColor, lqdFgo.Instance.Baked);
        colorTarget = tmp;
    }

    private void OnDestroy()
    {
        mesh.vertices = verticesOrg;
        mesh.normals = normalsOrg;
    }

    public void SetFade()
    {
        isFading = true;
    }

    /// <summary>
    /// Sets only the parent's target colour; the displayed colour eases toward it over the
    /// following frames.
    /// </summary>
    public void UpdateColor(Color currentColor)
    {
        lqdFgo.tgColor = currentColor;
    }

    public Color GetColor()
    {
        return currentColor;
    }

    public bool IsFilled()
    {
        return curHeight > 0;
    }
}
