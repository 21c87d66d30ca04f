/*
 * Keeps one spawner per scene, found or made on first use, whose inspector-set list pairs names
 * with button prefabs. Callers ask by name and get a fresh instance placed under the parent they
 * give, and spawnButton then digs out its UIButton.
 */
using UnityEngine;

// Spawns the gui's standard buttons by name from the button definitions set on it in the scene.
public class GuiButtonSpawner : MonoBehaviour
{
    [System.Serializable]
    public class ButtonDef
    {
        public string name;
        public GameObject prefab;
    }

    public ButtonDef[] buttonDefs = new ButtonDef[0];

    private static GuiButtonSpawner sInstance;

    public static GuiButtonSpawner instance
    {
        get
        {
            if (sInstance == null)
            {
                sInstance = FindObjectOfType(typeof(GuiButtonSpawner)) as GuiButtonSpawner;
            }
            if (sInstance == null)
            {
                // A spawner made here has no definitions, so every lookup by name on it warns and
                // returns null.
                sInstance = new GameObject("GuiButtonSpawner").AddComponent<GuiButtonSpawner>();
            }
            return sInstance;
        }
    }

    public GameObject spawn(string buttonDefName, Transform parent)
    {
        foreach (ButtonDef def in buttonDefs)
        {
            // Names match exactly, and the first definition with the name wins.
            if (def.name == buttonDefName)
            {
                return spawn(def, parent);
            }
        }
        Debug.LogWarning("GuiButtonSpawner: no button named " + buttonDefName);
        return null;
    }

    public GameObject spawn(ButtonDef buttonDef, Transform parent)
    {
        if (buttonDef.prefab == null)
        {
            return null;
        }
        GameObject button = Instantiate(buttonDef.prefab) as GameObject;
        button.transform.parent = parent;
        // Reparenting keeps the world placement, so the local position and rotation are reset to
        // sit the button on the parent's origin.
        button.transform.localPosition = Vector3.zero;
        button.transform.localRotation = Quaternion.identity;
        return button;
    }

    public UIButton spawnButton(string buttonDefName, Transform parent)
    {
        GameObject button = spawn(buttonDefName, parent);
        return (button != null) ? button.GetComponentInChildren<UIButton>() : null;
    }
}
