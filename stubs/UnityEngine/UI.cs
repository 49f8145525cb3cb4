// Stand-in for Unity's UI components: they hold what the game sets, nothing is drawn.
namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
        public Color color;
    }

    public class Image : Component
    {
        public Color color;
    }

    public class Button : Component
    {
    }

    public class Toggle : Component
    {
        public bool isOn;
    }
}
