using UnityEngine;

// Once enabled, spawns its prefab (a flash, a sheen, a fanfare) under itself after a delay.
public class SpawnDelayed : MonoBehaviour
{
    public GameObject prefab;
    public float delay;

    private float mTime;
    private GameObject mSpawned;

    private void Update()
    {
        if (mSpawned != null || prefab == null)
        {
            return;
        }
        mTime += Time.deltaTime;
        if (mTime >= delay)
        {
            mSpawned = Instantiate(prefab) as GameObject;
            mSpawned.transform.parent = transform;
            mSpawned.transform.localPosition = Vector3.zero;
        }
    }
}
