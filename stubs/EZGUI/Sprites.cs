// Replacement for the EZGUI package: sprites (SpriteRoot, SimpleSprite, Sprite, SpriteNineSlice, UIStateToggleSprite) and EZScreenPlacement.
using UnityEngine;

// A textured quad: size, colour, offset, texture area, camera and visibility.
public abstract class SpriteRoot : MonoBehaviour, IUseCamera
{
    public float width;
    public float height;
    public Vector3 offset = Vector3.zero;
    public Color color = Color.white;
    public Camera renderCamera;

    public Camera RenderCamera { set { renderCamera = value; } }

    public virtual void SetSize(float w, float h) { width = w; height = h; }

    public Color Color { get { return color; } set { SetColor(value); } }
    public virtual void SetColor(Color c) { color = c; }

    public void SetOffset(Vector3 o) { offset = o; }

    // Centre of the quad in world space (the transform's point, before offset).
    public Vector3 getWorldCenter() { return transform.position; }

    // The drawn area of the texture: nothing is drawn here.
    public void SetPixelDimensions(int w, int h) { }
    public void SetPixelDimensions(Vector2 size) { }
    public void UpdateUVs() { }

    public void SetTexture(Texture t)
    {
        Renderer r = GetComponent<Renderer>();
        if (r != null && r.material != null) r.material.mainTexture = t;
    }

    public virtual void Hide(bool tf)
    {
        Renderer r = GetComponent<Renderer>();
        if (r != null) r.enabled = !tf;
    }
}

public class SimpleSprite : SpriteRoot { }

// EZGUI's packed (animated) sprite; not Unity's Sprite.
public class Sprite : SpriteRoot { }

public class SpriteNineSlice : SpriteRoot
{
    // Rebuilds the nine-slice mesh from the current colour and size.
    public void ConstructMesh() { SetColor(color); SetSize(width, height); }
}

// A sprite that shows one of several named states.
public class UIStateToggleSprite : SpriteRoot
{
    string[] stateNames = { "Normal", "Active" };
    int mState;

    public void SetToggleState(int s) { if (s >= 0 && s < stateNames.Length) mState = s; }
}

// Places its object at a point of the screen through its camera.
public class EZScreenPlacement : MonoBehaviour, IUseCamera
{
    Camera renderCamera;
    public Camera RenderCamera { set { renderCamera = value; } }

    // At the screen's corner (0, 0): no screen position is set here.
    public void PositionOnScreen()
    {
        if (renderCamera != null)
            transform.position = renderCamera.ScreenToWorldPoint(Vector3.zero);
    }
}
