// Stand-in for UnityEngine.LightmapData and LightmapSettings: the scene's lightmaps are kept as state; no lighting.
namespace UnityEngine
{
    public class LightmapData
    {
        public Texture2D lightmapColor { get; set; }
    }

    public static class LightmapSettings
    {
        public static LightmapData[] lightmaps { get; set; } = new LightmapData[0];
    }
}
