/*
 * Empty marker component; SlideOn's upward raycast finds holders by it.
 */
using UnityEngine;

public class GlazingHolder : MonoBehaviour {


    void Start ()
    {
    }
    
    void Update () 
    {

    }
}
