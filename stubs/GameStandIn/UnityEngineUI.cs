// Stand-in of the Unity UI classes that the mods call; it is not Unity. They hold what the HUD
// sets, and the host's `screen` reads it back.
namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public int sortingOrder { get; set; }
    }
}

namespace UnityEngine.UI
{
    public enum HorizontalWrapMode { Overflow }
    public enum VerticalWrapMode { Overflow }

    public sealed class CanvasScaler : Behaviour
    {
        public float scaleFactor { get; set; } = 1f;
    }

    public sealed class GraphicRaycaster : Behaviour { }

    public sealed class Text : Behaviour
    {
        public Font font { get; set; }
        public string text { get; set; } = "";
        public TextAnchor alignment { get; set; }
        public bool supportRichText { get; set; }
        public HorizontalWrapMode horizontalOverflow { get; set; }
        public VerticalWrapMode verticalOverflow { get; set; }
        public RectTransform rectTransform => (RectTransform)transform;

        // A UI element is laid out by a RectTransform, which takes the place of the plain one.
        internal override void OnAdded()
        {
            var old = gameObject.transform;
            var rect = new RectTransform { gameObject = gameObject, position = old.position };
            rect.SetParent(old.parent, false);
            gameObject.components[gameObject.components.IndexOf(old)] = rect;
            gameObject.transform = rect;
        }
    }

    public sealed class Outline : Behaviour
    {
        public Color effectColor { get; set; }
        public Vector2 effectDistance { get; set; }
    }
}
