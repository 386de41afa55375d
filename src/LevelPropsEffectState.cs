/*
 * Level state that plays the visual effect of each prop in use, then switches to the running
 * state. Each effect prefab loads asynchronously, and when its animation finishes it destroys
 * itself and calls OnEffectEnded.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelPropsEffectState : LevelState
{
    /// <summary>
    /// Initializes a new instance of the <see cref="LevelPropsEffectState"/> class.
    /// </summary>
    /// <param name="level">Level.</param>
    public LevelPropsEffectState(LevelManager level) : base(level)
    {
    }

    /// <summary>
    /// Raises the enter event.
    /// </summary>
    public override void OnEnter()
    {
        PlayEffect();
    }
    
    public void OnEffectEnded()
    {
        // This acts only while this object is still the level's current state. With several
        // effects running, the first to finish changes the state and the rest do nothing; three
        // dinner tip effects, for example, call this three times but cause one change.
        if (level != null && level.GetGameState() == this)
        {
            LevelManager.Instance.ChangeState(new LevelRunningState(LevelManager.Instance));
        }
    }

    private void PlayEffect()
    {
        BackgroundDataManager.LevelPropsInfo info = BackgroundDataManager.Instance.UseLevelPropsInfo();

        // play waiter effect
        if (info.UseMagicShoes)
        {
            ResourceManager.LoadLevelObject("Common/Effect/Prefabs/buff_move_effect", delegate (GameObject obj)
            {
                Waiter waiter = level.GetWaiter();
                WaiterRenderer renderer = waiter.renderer as WaiterRenderer;
                var controller = obj.GetComponent<LevelPropsEffect>();
                controller.Play(renderer.m_EffectObject.transform.position, renderer.SortedOrder + 1, () =>
                {
                    if (controller != null) controller.DestroySelf();
                    OnEffectEnded();
                });
            });
        }

        // play supercooker effect
        List<Content> supercooker = level.GetMap().FindSuperCookers();
        if (info.UseSuperCooker && supercooker.Count > 0)
        {
            ResourceManager.LoadLevelObject("Common/Effect/Prefabs/buff_notburn_effect", delegate (GameObject originObj)
            {
                for (int i = 0; i < supercooker.Count; i++)
                {
                    Content content = supercooker[i];
                    Vector3 postion = content.transform.position;
                    if (content.check != null) postion = content.check.transform.position;
                    // The position comes from the content's check object when one is present. The
                    // loaded object serves the last cooker and clones serve the others, so two
                    // cookers use one clone plus the original.
                    GameObject obj = (i == supercooker.Count - 1) ? originObj : GameObject.Instantiate(originObj);
                    var controller = obj.GetComponent<LevelPropsEffect>();
                    controller.Play(postion, 1900, () =>
                    {
                        if (controller != null) controller.DestroySelf();
                        OnEffectEnded();
                    });
                }
            });
        }

        // play add tip effect
        if (info.UseAddTip)
        {
            ResourceManager.LoadLevelObject("Common/Effect/Prefabs/buff_tip_effect", delegate (GameObject originObj)
            {
                List<DinnerData> dinners = level.GetMap().data.dinners;
                for(int i = 0; i < dinners.Count; i++)
                {
                    Tile2 tile = dinners[i].p;
                    // The position uses the tile with y raised by 2, and the sorting order adds 5
                    // to the order read from dinners[i].p.
                    tile.y += 2;
                    Vector3 postion = level.GetMap().GetPostionByTile(tile);
                    int sortingOrder = level.GetMap().GetOrderByTile(dinners[i].p) + 5;
                    GameObject obj = (i == dinners.Count - 1) ? originObj : GameObject.Instantiate(originObj);
                    var controller = obj.GetComponent<LevelPropsEffect>();
                    controller.Play(postion, sortingOrder, () =>
                    {
                        if (controller != null) controller.DestroySelf();
                        OnEffectEnded();
                    });
                }
            });
        }

        // With no effect to show, the state ends at once. The condition mirrors the three branches
        // above, including the case of no super cookers on the map.
        if(!info.UseMagicShoes && !(info.UseSuperCooker && supercooker.Count > 0) && !info.UseAddTip)
        {
            OnEffectEnded();
        }
    }
}
