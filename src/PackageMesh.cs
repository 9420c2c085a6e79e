/*
 * Component that holds a public EumsikBoksa reference named packagePrint.
 */
using UnityEngine;

public class PackageMesh : MonoBehaviour
{
    public EumsikBoksa packagePrint;
}
