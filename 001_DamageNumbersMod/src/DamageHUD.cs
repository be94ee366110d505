/*
 * Creates and owns one screen-space overlay Canvas holding a single rich-text label for the damage
 * HUD, kept across scene loads. Build must run first; until then the visibility, text, scale and
 * rect accessors do nothing or return false or null. ApplyScale reads DNSettings.HudScale, so
 * Build calls it once and it can be called again after the setting changes.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Manages the Canvas + Text UI creation and visibility for the Big Damage HUD.
/// </summary>
internal static class DamageHUD
{
    static Text _uiTxt;
    static CanvasScaler _canvasScaler;

    public static bool IsInitialized() => _uiTxt != null;
    public static bool IsVisible() => _uiTxt?.enabled ?? false;

    public static void SetVisible(bool isVisible)
    {
        if (_uiTxt != null) _uiTxt.enabled = isVisible;
    }

    public static void SetText(string text)
    {
        if (_uiTxt != null) _uiTxt.text = text;
    }

    /// <summary>Builds the Canvas + Text UI hierarchy programmatically.</summary>
    public static void Build()
    {
        // Guards against building a second canvas; the non-null label is also what IsInitialized
        // reports.
        if (_uiTxt != null) return;

        var goCanvas = new GameObject("DN_Canvas");
        Object.DontDestroyOnLoad(goCanvas);

        var canvas = goCanvas.AddComponent<Canvas>();
        canvas.renderMode = RenderMode.ScreenSpaceOverlay;
        // Sorting order 400 draws this canvas above overlay canvases that have a lower order.
        canvas.sortingOrder = 400;

        _canvasScaler = goCanvas.AddComponent<CanvasScaler>();
        ApplyScale();

        goCanvas.AddComponent<GraphicRaycaster>();

        var goText = new GameObject("DamageLabel");
        goText.transform.SetParent(canvas.transform, false);

        _uiTxt = goText.AddComponent<Text>();
        _uiTxt.font = Resources.GetBuiltinResource<Font>("Arial.ttf");
        _uiTxt.alignment = TextAnchor.LowerLeft;
        _uiTxt.supportRichText = true;
        _uiTxt.horizontalOverflow = HorizontalWrapMode.Overflow;
        _uiTxt.verticalOverflow = VerticalWrapMode.Overflow;

        var rect = _uiTxt.rectTransform;
        rect.anchorMax = new Vector2(0.5f, 1f);
        rect.anchorMin = new Vector2(0.5f, 1f);
        rect.pivot = new Vector2(0.5f, 1f);
        // Anchor and pivot are both at top-centre, so this offset is measured from the top middle
        // of the screen.
        rect.anchoredPosition = new Vector2(DamageNumbersConfig.DefaultHudPositionX, DamageNumbersConfig.DefaultHudPositionY);

        var outline = goText.AddComponent<Outline>();
        outline.effectColor = new Color(0f, 0f, 0f, 1f);
        outline.effectDistance = new Vector2(1f, -1f);

        // The label starts hidden; callers show it through SetVisible.
        _uiTxt.enabled = false;
    }

    public static void ApplyScale()
    {
        if (_canvasScaler != null)
        {
            _canvasScaler.scaleFactor = DNSettings.HudScale;
        }
    }

    public static RectTransform GetRectTransform()
    {
        return _uiTxt?.rectTransform;
    }
}
