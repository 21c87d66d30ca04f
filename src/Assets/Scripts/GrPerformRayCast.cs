using UnityEngine;

public class GrPerformRayCast : MonoBehaviour
{
    private Transform objectTransform;
    private RaycastHit rayCastInfo;
    // Use this for initialization
    void Awake()
    {
        objectTransform = transform;
    }
    // Update is called once per frame
    void Update()
    {
        rayCastInfo = new RaycastHit();
        // The ray has unlimited length and uses the default layers. The bool result is dropped, so
        // a miss shows up as a null collider in the stored hit.
        Physics.Raycast(objectTransform.position, objectTransform.forward, out rayCastInfo);
    }
    public RaycastHit getRayCastInfo()
    {
        return rayCastInfo;
    }
}
