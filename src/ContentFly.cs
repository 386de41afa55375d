/*
 * Moves this object from one point to another over one second with iTween, after parenting the
 * given object under obj; on arrival it clears obj's children and destroys itself.
 */
using UnityEngine;

public class ContentFly : MonoBehaviour
{

    public GameObject obj;

    public void StartFly(Vector3 From, Vector3 To, GameObject sp)
    {
        Vector3[] array = { From, To };

        if (obj != null)
            sp.transform.SetParent(obj.gameObject.transform);

        gameObject.transform.position = From;
        iTween.MoveTo(gameObject, iTween.Hash("path", array, "time", 1, "oncomplete", "MoveEnd"));
    }


    void MoveEnd()
    {
        Debug.Log("move to end");
        if (obj != null)
            GameObjectVisitor.RemoveAllChildren(obj.gameObject);
        Destroy(gameObject);
    }
}
