/*
 * Keeps loaded customer renderers for reuse. Create returns a cached renderer with the same asset
 * path or loads a new one, and Recycle puts a renderer back hidden and marked Cached. Preload
 * loads each avatar and recycles it at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public class CustomerPool
{
    List<RoleRenderer> queue = new List<RoleRenderer>();
    public CustomerPool()
    {

    }

    public void Preload(Action onLoaded)
    {
        // Copies the table list because PreLoadAvatar uses it up with Pop.
        var avatars = new List<TableCustomerAvatar>(TableManager.GetCustomerAvatarList());
        PreLoadAvatar(avatars, onLoaded);
    }

    private void PreLoadAvatar(List<TableCustomerAvatar> avatars, Action onLoaded)
    {
        if (avatars == null || avatars.Count == 0)
        {
            if (onLoaded != null)
                onLoaded();
            return;
        }
        TableCustomerAvatar cfg = avatars.Pop();
        // Loads run one after another: each starts inside the previous callback, and onLoaded
        // fires after the last.
        Create(cfg, role =>
        {
            Recycle(role);
            PreLoadAvatar(avatars, onLoaded);
        });
    }

    public void Clean()
    {
        for (int i = 0; i < queue.Count; i ++)
        {
            if (queue[i] != null)
                queue[i].Release();
        }
        queue.Clear();
    }

    public void Create(TableCustomerAvatar avatar, Action<RoleRenderer> onLoaded)
    {
        RoleRenderer r = null;
        for (int i = 0; i < queue.Count; i ++)
        {
            if (avatar.assetsPah == queue[i].AssetPath)
            {
                if (queue[i].Cached)
                {
                    r = queue[i];
                    break;
                }
            }
        }
        if (r != null && r.Cached)
        {
            r.Show();
            r.Cached = false;
            onLoaded(r);
        }
        else
        {
            // A newly loaded renderer joins queue only when Recycle is called on it.
            ResourceManager.LoadCharacter(avatar.assetsPah, onLoaded);
        }
    }

    public void Recycle(RoleRenderer role)
    {
        if (role == null)
            return;
        // Find keeps a renderer that is recycled twice from being listed twice.
        var r = queue.Find(rr => rr == role);
        if (r == null)
        {
            queue.Add(role);
        }
        role.Cached = true;
        role.Reset();
        role.Hide();
    }
}
