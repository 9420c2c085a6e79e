/*
 * Attaches this object to targetParent once a downward ray 0.01 long from its position hits a
 * chosen collider. init must run first: with no collider set, Update never matches. A given mesh
 * collider takes precedence, and the box collider is checked only when the mesh collider is null.
 */
using UnityEngine;

public class ColliderDetectionMixer : MonoBehaviour
{
    GameObject targetParent;
    MeshCollider meshCollider;
    BoxCollider boxCollider;
    bool tracking = true;

    public void init(GameObject tP, MeshCollider meshCollider = null, BoxCollider boxCollider = null)
    {
        targetParent = tP;
        this.meshCollider = meshCollider;
        this.boxCollider = boxCollider;
    }
    void Update()
    {
        if (tracking)
        {

            if (meshCollider != null)
            {
                RaycastHit hit;
                if (meshCollider.Raycast(new Ray(this.transform.position, Vector3.down), out hit, 0.01f))
                {
                    gameObject.transform.SetParent(targetParent.transform);
                    tracking = false;
                }
            }
            else
            {
                RaycastHit hit;
                if (boxCollider != null && boxCollider.Raycast(new Ray(this.transform.position, Vector3.down), out hit, 0.01f))
                {

                    // On the box path the result depends on the scene controller. With a
                    // MixerController it also disables EumsikKkulGi and EumsikMulchae; with a
                    // TulController it only removes the Rigidbody and reparents; with neither,
                    // tracking continues.
                    if (Singleton<MixerController>.Instance != null)
                    {
                        GetComponent<EumsikKkulGi>().enabled = false;
                        GetComponent<EumsikMulchae>().enabled = false;
                        Rigidbody rb = GetComponent<Rigidbody>();
                        Destroy(rb);
                        gameObject.transform.SetParent(targetParent.transform);
                        tracking = false;
                    }
                    else if (Singleton<TulController>.Instance != null)
                    {
                        Rigidbody rb = GetComponent<Rigidbody>();
                        Destroy(rb);
                        gameObject.transform.SetParent(targetParent.transform);
                        tracking = false;
                    }
                }
            }
        }
    }
}
