// Stand-in for UnityEngine.GUI (immediate-mode GUI): nothing is drawn and no key reaches the field,
// so a text field gives back the text it shows.
namespace UnityEngine
{
    public static class GUI
    {
        public static string TextField(Rect position, string text) { return text; }
    }
}
