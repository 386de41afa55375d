/*
 * At Start, replaces the scene's lightmaps with one LightmapData per assigned texture, in array
 * order, setting only the color map; a null or empty array leaves them unchanged.
 */
using UnityEngine;

public class LightMapConfig : MonoBehaviour
{
    public Texture2D[] lightmaps;
	// Use this for initialization
	void Start ()
    {
        if (lightmaps != null && lightmaps.Length > 0)
        {
            LightmapData[] lightmapDatas = new LightmapData[lightmaps.Length];
            for (int i = 0; i < lightmaps.Length; i++)
            {
                lightmapDatas[i] = new LightmapData();
                lightmapDatas[i].lightmapColor = lightmaps[i];
            }
            LightmapSettings.lightmaps = lightmapDatas;
        }
	}
	
}
