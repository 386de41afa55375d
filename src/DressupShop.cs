/*
 * Base for the shop panels. It holds the AvatarController they share and forwards ownership and
 * lock queries to it, so Controller must be set before any query.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 给另外两个商品栏提供公用的功能
/// </summary>
public class DressupShop : MonoBehaviour
{
    public AvatarController Controller
    {
        get; set;
    }

    protected virtual void OnDestroy()
    {
        Controller = null;
    }

    public bool IsOwned(int tableId, AvatarType type)
    {
        return Controller.IsOwned(tableId, type);
    }

    public bool IsLocked(int unlockChefLevel)
    {
        return Controller.IsLocked(unlockChefLevel);
    }
}
