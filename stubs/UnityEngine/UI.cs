// Stands in for the engine's UI (Unity): a text and an image, with the members the game sets.
namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }

    public class Image : Behaviour
    {
        public Color color;
    }
}
