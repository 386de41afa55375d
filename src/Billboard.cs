/*
 * Keeps the object turned toward a camera. Each frame its world rotation becomes the camera's
 * rotation combined with the local rotation it had at Start, using m_GameCamera or else
 * Camera.current.
 */
using UnityEngine;
public class Billboard : MonoBehaviour
{
    public Camera m_GameCamera;
    Quaternion direction = new Quaternion();
    void Start()
    {        
        direction.x = transform.localRotation.x;
        direction.y = transform.localRotation.y;
        direction.z = transform.localRotation.z;
        direction.w = transform.localRotation.w;
    }
    void Update()
    {
        Camera curCamera = null;
        if (m_GameCamera != null)
            curCamera = m_GameCamera;
        else
        {
            curCamera = Camera.current;
            // With no assigned camera and no current camera, the rotation is left as it is for
            // this frame.
            if (!curCamera)
                return;
        }
        transform.rotation = curCamera.transform.rotation * direction;


    }
}
