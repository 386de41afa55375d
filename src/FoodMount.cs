/*
 * Holds at most one mounted food under this transform. AddFood shows a hidden object again if it
 * is the same food; otherwise it replaces it with a new Food whose scene-icon object is parented
 * here and tagged with MountedFood. HideFood only deactivates the object, while RemoveFood
 * destroys it.
 */
using UnityEngine;

/// 厨具上摆放食物的挂点
public class FoodMount : MonoBehaviour
{
    public MountedFood food;

    public void AddFood(int foodId)
    {
        // Same food id: the hidden object is reactivated instead of being rebuilt.
        if (food != null && food.food != null && food.food.data != null && food.food.data.id == foodId)
        {
            food.gameObject.SetActive(true);
            return;
        }
        RemoveFood();

        TableFood data = Singleton<MainDataManager>.Instance.CurrentMapTableMan.GetFoodByID(foodId);
        if (data == null)
        {
            // An unknown id leaves the mount empty, because RemoveFood has already run.
            return;
        }
        Food f = new Food() { data = data, IsOrder = false, Scorched = false };
        GameObject obj = f.GetFoodObj(false);
        obj.transform.SetParent(transform);
        obj.transform.Reset();
        food = obj.AddComponent<MountedFood>();
        food.food = f;
    }

    public bool HasFood()
    {
        return food != null && food.gameObject.activeSelf;
    }

    public void HideFood()
    {
        if (food != null)
        {
            food.gameObject.SetActive(false);
        }
    }

    public void RemoveFood()
    {
        if (food != null)
        {
            food.food.DestroySelf();
            food = null;
        }
    }
}
