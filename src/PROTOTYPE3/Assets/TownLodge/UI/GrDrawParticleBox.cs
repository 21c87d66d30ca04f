/*
 * Draws an editor gizmo outlining the parent GrParticleManager's particle area as a translucent
 * wire box, or nothing when there is no parent or no such component.
 */
using UnityEngine;

public class GrDrawParticleBox : MonoBehaviour
{
	public GrDrawParticleBox()
	{
	}

	private MeshFilter mMeshFilter;
	
	void Start()
	{
		mMeshFilter = GetComponent<MeshFilter>();
	}
	
	void Update()
	{
	}
	
	void OnDrawGizmos()
	{
		if (transform.parent)
		{
			Gizmos.color = new Color(0.2f, 0.3f, 3.0f, 0.35f);
			GrParticleManager particleManager = transform.parent.GetComponent<GrParticleManager>();
			if (particleManager)
			{
				// The box centre is raised by half of areaHeight along the object's up axis, so
				// its bottom face sits at the object's position.
				Gizmos.DrawWireCube(transform.position + transform.up * particleManager.areaHeight * 0.5f,
                                    new Vector3(particleManager.areaWidth, particleManager.areaHeight, particleManager.areaLength));	
			}
			
		}
	}
}
