/*
 * Each frame, turns the object to match Camera.main's orientation. When fixScreenSize is set, it
 * rescales from the scale captured in OnEnable by a factor that grows with camera distance.
 * OnDisable restores the captured scale.
 */
using UnityEngine;

public class FixScreenSizeBillBoard : MonoBehaviour
{

    public bool fixScreenSize = true;
    public float scaleAdjust = 1;
    Camera mainCamera;
    Vector3 localScale;

    void Awake()
    {
        mainCamera = Camera.main;
    }

    void OnEnable()
    {
        localScale = transform.localScale;
    }

    void OnDisable()
    {
        transform.localScale = localScale;
    }

    void Update()
    {
        if (mainCamera == null)
            return;
        transform.LookAt(transform.position + mainCamera.transform.rotation * Vector3.forward, mainCamera.transform.rotation * Vector3.up);
        if (fixScreenSize)
        {
            float mindisMultiply = 14f;
            float disToCamera = Vector3.Distance(transform.position, mainCamera.transform.position);
            // At 14 units multi is 14/8 = 1.75, and at 24 units it is (14 + 10*0.3)/8 = 2.125, so
            // scale rises by 0.3/8 per unit of distance.
            float multi = (mindisMultiply + (disToCamera - mindisMultiply) * 0.3f) / 8;
            transform.localScale = localScale * multi * scaleAdjust;
        }
    }
}
