/*
 * Moves one particle mesh down each frame by its parent GrParticleManager's falling speeds. Once
 * it drops below minimumHeight, it wraps back to its starting x and z at initialHeight. Its
 * renderer is hidden while the manager is not visible. The mesh and tilt come from the parent on
 * Start, so the object must be a child of a GrParticleManager.
 */
using UnityEngine;

public class GrParticleBox : MonoBehaviour

{
    private MeshFilter mMeshFilter;
    private GrParticleManager mManager;
    private Vector3 mInitialPosition;

    // Use this for initialization
    void Start()
    {
        mManager = transform.parent.GetComponent<GrParticleManager>();
        mMeshFilter = this.GetComponent<MeshFilter>() as MeshFilter;
        mMeshFilter.sharedMesh = mManager.GetPregeneratedMesh();

        mInitialPosition = transform.position;

        transform.Rotate(new Vector3(0, 0, mManager.inclination));
    }

    // Update is called once per frame
    void Update()
    {
        if (mManager.visible)
        {
            renderer.enabled = true;
            Vector3 pos = transform.position;

            // Subtracting moves the object left by fallingSpeedX and down by fallingSpeedY units
            // per second.
            pos -= Time.deltaTime * new Vector3(mManager.fallingSpeedX, mManager.fallingSpeedY, 0.0f);
            if (pos.y < mManager.minimumHeight)
            {
                pos = mInitialPosition;
                pos.y = mManager.initialHeight;
            }
            transform.position = pos;
        }
        else
        {
            renderer.enabled = false;
        }
    }
}
