/*
 * Shows a sprite from a bundle on the attached Image. The Image stays hidden until BundleManager
 * delivers the sprite, and the bundle is released through Remove when the component is destroyed.
 */
using Fenvitec;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class ImageLoader : MonoBehaviour
{
    public string groupName;
    public string bundleName;
    public string resName;

    public Image image;

    private void Start()
    {
        image = GetComponent<Image>();
        if (image == null)
        {
            return;
        }
        image.enabled = false;
        SingletonPersistent<BundleManager>.Instance.LoadSpriteAsync(bundleName, groupName, resName, delegate (Sprite obj)
        {
            // Unity's overloaded equality treats a destroyed component as null, so a callback that
            // arrives after destruction does nothing.
            if (this == null)
            {
                return;
            }
            if (obj == null)
            {
                Debug.LogError("Load Building Effect error. res = " + resName);
                return;
            }
            image.enabled = true;
            image.sprite = obj;
        });
    }

    private void OnDestroy()
    {
        SingletonPersistent<BundleManager>.Instance.Remove(bundleName, groupName, true);
    }
}
