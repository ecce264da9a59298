// Stand-in for UnityEngine.UI: Image, Text, Button, ScrollRect and Scrollbar hold their state; nothing is drawn.
namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
        public enum Type { Simple, Sliced, Tiled, Filled }

        public Sprite sprite;
        public float fillAmount = 1f;
        public FillMethod fillMethod;
        public Type type;

        /// <summary>
        /// Empty here; Unity's Image resizes its RectTransform to the sprite's pixel size.
        /// </summary>
        public void SetNativeSize() { }
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
    }

    public class Button : Behaviour { }

    public class Scrollbar : Behaviour
    {
        float v;
        public float value { get { return v; } set { v = value < 0f ? 0f : value > 1f ? 1f : value; } }
    }

    public class ScrollRect : Behaviour
    {
        public Scrollbar horizontalScrollbar;
    }
}
