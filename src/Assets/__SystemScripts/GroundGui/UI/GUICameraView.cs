/*
 * Holds references to the left, right and main cameras, plus a view size that defaults to 256 by
 * 256.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GUICameraView : MonoBehaviour
{
    public GameObject cameraLeft;
    public GameObject cameraRight;
    public GameObject mainCamera;
    public float width = 256;
    public float height = 256;

}
