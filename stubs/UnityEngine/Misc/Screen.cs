// Stand-in for UnityEngine.Screen: a fixed 1136 x 640 landscape phone screen; the host may change the size.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; set; } = 1136;
        public static int height { get; set; } = 640;
        public static float dpi { get; set; } = 320f;
        public static bool fullScreen { get; set; } = true;
    }
}
