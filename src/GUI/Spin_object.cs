using UnityEngine;


//spins gameobjects in the scene so i can make gi point stuff at it
public class SpinObject : MonoBehaviour
{
    /// <summary>
    /// Rotation rate in degrees per second on each axis. Scaling by deltaTime keeps it independent
    /// of frame rate.
    /// </summary>
    public Vector3 spin;

    void Update()
    {
        transform.Rotate(spin * Time.deltaTime);
    }

}
