/*
 * Each frame until it succeeds, casts a downward ray 0.01 long against the tool layer. On a hit it
 * disables EumsikKkulGi and EumsikMulchae, removes the Rigidbody, parents itself to the hit
 * collider, drops its instance from table food and stops tracking.
 */
using UnityEngine;

public class ColliderDetection : MonoBehaviour
{
    GameObject targetParent;
    MeshCollider meshCollider;
    BoxCollider boxCollider;
    bool tracking = true;

    void Update ()
    {
        if (tracking)
        {

            RaycastHit hit;
            if (Physics.Raycast(new Ray(this.transform.position, Vector3.down), out hit, 0.01f, 1 << LayerMask.NameToLayer("tool")))
            {
                GetComponent<EumsikKkulGi>().enabled = false;
                GetComponent<EumsikMulchae>().enabled = false;
                Rigidbody rb = GetComponent<Rigidbody>();
                Destroy(rb);
                gameObject.transform.SetParent(hit.collider.transform);

                Singleton<EumsikJojulja>.Instance.RemoveFromTableFood(GetComponent<EumsikMulchae>().Instance);
                tracking = false;
            }
        }
    }
}
