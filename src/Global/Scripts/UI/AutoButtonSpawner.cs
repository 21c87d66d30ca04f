/*
 * Spawns a single button under its own transform through the shared GuiButtonSpawner, from either
 * a definition name or an inline definition, and caches the resulting UIButton. With autoSpawn
 * set, it spawns in Awake. getButtonRecursively finds a spawned button among spawners under an
 * object by identifier.
 */
using UnityEngine;

public class AutoButtonSpawner : MonoBehaviour
{
    public string					buttonDefName;
    public GuiButtonSpawner.ButtonDef	buttonDef;
    public bool						autoSpawn;
    public string					identifier = string.Empty;

    private UIButton				mSpawnedButton;
	
	public	UIButton	getButton()
	{
		return mSpawnedButton;
	}
	
	public	static	UIButton	getButtonRecursively(GameObject obj, string id)
	{
		// Searches obj and its children and returns the button of the first spawner whose
		// identifier matches; that button is null if the spawner has not spawned yet.
		AutoButtonSpawner[] spawners = obj.GetComponentsInChildren<AutoButtonSpawner>();
		if( spawners != null )
		{
			// for each spawner find the correct one based on the identifier.
			for(int i = 0; i < spawners.Length; i++ )
			{
				AutoButtonSpawner spawn = spawners[i];
				if( spawn.identifier == id )
				{
					return spawn.getButton();
				}
			}
		}
		return null;
	}
	
	public	UIButton	spawn()
	{
		return spawn( null );
	}
	
	public	UIButton	spawn( string buttonDefNameOverride )
	{
		// Spawning happens once: later calls, even with a different override, return the cached
		// button.
		if( mSpawnedButton != null )
		{
			return mSpawnedButton;
		}
		// A non-empty override replaces buttonDefName for good.
		if( !string.IsNullOrEmpty( buttonDefNameOverride ) )
		{
			buttonDefName = buttonDefNameOverride;
		}
        GameObject spawnedButtonObject = null;
		// The name takes precedence over the inline buttonDef; with neither, or if nothing is
		// spawned, null is returned.
		if( !string.IsNullOrEmpty( buttonDefName ) )
		{
			spawnedButtonObject = GuiButtonSpawner.instance.spawn( buttonDefName, transform );
		}
		else if( null != buttonDef )
		{
			spawnedButtonObject = GuiButtonSpawner.instance.spawn( buttonDef, transform );
		}

		if( null != spawnedButtonObject )
		{
			mSpawnedButton = spawnedButtonObject.GetComponentInChildren< UIButton >();
		}
		return mSpawnedButton;
	}
	
	
	void		Awake ()
	{
		if( autoSpawn )
		{
			spawn();
		}
	}
}
