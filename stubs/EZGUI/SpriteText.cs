// Replacement for the EZGUI package: SpriteText, a text line with colour, size and localization.
using UnityEngine;

public class SpriteText : MonoBehaviour, IUseCamera
{
    public string text = "";
    Color color = Color.white;
    float characterSize = 1f;
    public float maxWidth;
    public string localizationKey = "";
    Camera renderCamera;

    public string Text
    {
        get { return text; }
        set { text = value ?? ""; }
    }

    public Color Color { get { return color; } set { SetColor(value); } }
    public void SetColor(Color c) { color = c; }

    public void SetCharacterSize(float size) { characterSize = size; }

    // Width of a string: characters times the character size.
    public float GetWidth(string s) { return string.IsNullOrEmpty(s) ? 0f : s.Length * characterSize; }

    public Camera RenderCamera { get { return renderCamera; } set { renderCamera = value; } }

    public void Hide(bool tf)
    {
        Renderer r = GetComponent<Renderer>();
        if (r != null) r.enabled = !tf;
    }

    // Localized texts take the UIManager's answer for their key, now and when the language changes.
    public void registerLocalized() { UIManager.instance.registerLocalized(this); }
    public void unregisterLocalized() { UIManager.instance.unregisterLocalized(this); }

    public void onLocalized()
    {
        if (!string.IsNullOrEmpty(localizationKey))
            Text = UIManager.instance.Localize(localizationKey);
    }

    void Start()
    {
        if (!string.IsNullOrEmpty(localizationKey)) { registerLocalized(); onLocalized(); }
    }

    void OnDestroy()
    {
        if (UIManager.exists) UIManager.instance.unregisterLocalized(this);
    }
}
