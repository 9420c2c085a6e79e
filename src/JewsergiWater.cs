/*
 * Animates a liquid surface by rewriting a skinned mesh's shared vertices every frame. Start
 * caches the original vertices, normals and indices, the material colour, the parent
 * LiquidFoodGameObject and the toolGigu transform. Update turns the tool's movement speed and the
 * filling flags into a wave magnitude, lowers the surface while filling, rebuilds sine/cosine
 * waves and flat normals, and eases the colour toward lqdFgo.tgColor, writing it back to the
 * liquid instance. JewsergiJojulja toggles filling, and OnDestroy restores the mesh.
 */
using UnityEngine;

public class JewsergiWater : MonoBehaviour
{
    public Transform KeyTransform;

    public float WarmupTime = 1f;
    public float res;
    public float MaxWaveHeight = 1f;
    public float MaxTimeSpeed = 5f;

    Vector3[] verticesOrg;
    Vector3[] verticesBuffer;
    public Transform topBone;

    public float fill;
    private Vector3 orgP;
    private bool isFillStart;
    private float curHeight;
    private Material glassLiquidMat;
    private int waterColor;
    private Color currentColor;
    private Color colorTarget;
    float t;

    Mesh mesh;
    MeshFilter mf;
    int[] indices;
    Vector3[] normals;
    Vector3[] normalsOrg;

    float magTemp = 0;
    float mag;

    bool isFading;

    LiquidFoodGameObject lqdFgo;

    Transform panTransfrom;
    Vector3 panTempPos;

    public float targetY;
    public float orgY;

    void Start()
    {
        lqdFgo = this.transform.parent.GetComponent<LiquidFoodGameObject>();        

        // The shared mesh is edited in place, so every user of it sees the waves until OnDestroy
        // restores the arrays.
        mesh = GetComponent<SkinnedMeshRenderer>().sharedMesh;
        verticesOrg = mesh.vertices;
        verticesBuffer = mesh.vertices;
        normals = mesh.normals;
        normalsOrg = mesh.normals;
        indices = mesh.GetIndices(0);

        isFillStart = false;
        curHeight = 0f;
        isFillStart = false;

        glassLiquidMat = transform.GetComponent<Renderer>().material;
        waterColor = Shader.PropertyToID("_Color");
        currentColor = lqdFgo.Instance.GetColor();
        colorTarget = lqdFgo.Instance.GetColor();
        glassLiquidMat.SetColor(waterColor, currentColor);


        panTransfrom = Singleton<GiguJojulja>.Instance.toolGigu;
        panTempPos = panTransfrom.position;

        magTemp = 0f;

        orgY = transform.localPosition.y;
        targetY = 0f;
    }


    void FillUp(float top)
    {

    }


    void Update()
    {
        Vector3 panCurrentPos = panTransfrom.transform.position;
        float speed = (panCurrentPos - panTempPos).magnitude;


        if(speed > magTemp)
        {
            magTemp = speed;
        }

        // mag stays within [0, 0.001]; it eases toward 0.1 while liquidFilling is set, and toward
        // the decaying peak tool speed otherwise.
        mag = Mathf.Clamp(Mathf.Lerp(mag,
            (Singleton<JewsergiJojulja>.Instance.liquidFilling) ? .1f : magTemp,
            (Time.deltaTime)),
            0, .001f);

        if(isFillStart)
        {
            // While filling, the cap drops to 0.0008.
            mag = Mathf.Clamp(Mathf.Lerp(mag,
            (isFillStart) ? 1f : magTemp,
            (Time.deltaTime)),
            0, .0008f);
        }

        // Rises 0.01 per frame and reaches 1 after 100 frames; IsFilled is true from the first
        // step.
        if(isFillStart && curHeight < 1f)
        {
            curHeight += .01f;
            FillUp(curHeight);

        }

        // Falls 0.2 per second and stops once at or below -0.25, about 1.25 s after filling
        // starts.
        if(isFillStart && targetY > -.25f)
        {
            targetY -= Time.deltaTime * 0.2f;
        }

        Vector3 v = this.transform.localPosition;

        v.y = Mathf.Lerp(v.y, targetY, Time.deltaTime * 30f);

        var tvmult = 1f;

        t += Time.deltaTime * (MaxTimeSpeed * tvmult);

        var mvmult = 1f;
        float WaveAmp = MaxWaveHeight * mvmult;

        for (int i = 0; i < verticesOrg.Length; i++)
        {
            Vector3 v2 = verticesOrg[i];

            // The wave scale is MaxWaveHeight*mag*2000: at mag 0.001 and height 1, each term spans
            // ±2, so the two terms together span ±4; targetY also shifts the vertices.
            v2.y += Mathf.Sin(v2.x * res + t) * WaveAmp * (mag * 2000f);
            v2.y += Mathf.Cos(v2.z * res + t) * WaveAmp * (mag * 2000f);
            v2.y += targetY;

            verticesBuffer[i] = v2;
        }

        mesh.vertices = verticesBuffer;

        // calculate normals of triangles 
        for (int i = 0; i < indices.Length; i += 3)
        {
            // Each triangle writes its face normal onto its three vertices, so a vertex shared by
            // several triangles keeps the last one written.
            var ind0 = indices[i];
            var ind1 = indices[i + 1];
            var ind2 = indices[i + 2];
            
            Vector3 a = verticesBuffer[ind0];
            Vector3 side1 = verticesBuffer[ind1] - a;
            Vector3 side2 = verticesBuffer[ind2] - a;
            Vector3 faceNormal = Vector3.Cross(side1, side2).normalized;

            normals[ind0] = faceNormal;
            normals[ind1] = faceNormal;
            normals[ind2] = faceNormal;
        }
        mesh.normals = normals;

        colorTarget = new Color(
            lqdFgo.tgColor.r,
            lqdFgo.tgColor.g,
            lqdFgo.tgColor.b,
            lqdFgo.tgColor.a);
        currentColor = Color.Lerp(currentColor, colorTarget, 1f * Time.deltaTime);
        glassLiquidMat.SetColor(waterColor, currentColor);

        // Saved so the next frame can measure the tool's movement.
        panTempPos = panTransfrom.position;

        // The peak decays 5% per frame: 0.02 becomes about 0.012 after 10 frames.
        magTemp *= .95f;

        lqdFgo.Instance.SetColor(currentColor);
    }
    void OnDestroy()
    {
        mesh.vertices = verticesOrg;
        mesh.normals = normalsOrg;
    }

    public void SetFade()
    {
        isFading = true;
    }

    /// <summary>
    /// Sets only the target colour; Update blends toward it.
    /// </summary>
    public void UpdateColor(Color currentColor)
    {
        lqdFgo.tgColor = currentColor;
    }

    public Color GetColor()
    {
        return currentColor;
    }
  
    public void StartFilling()
    {
        this.GetComponent<Renderer>().enabled = true;
        isFillStart = true;
    }

    public void StopFilling()
    {
        isFillStart = false;
    }

    public void InitFilling()
    {
    }
    public bool IsFilled()
    {
        return curHeight > 0;
    }
}
