/*
 * Parses dash-separated config strings from guide step tables into small value objects. Short or
 * malformed input leaves the zero defaults instead of throwing.
 */
using UnityEngine;

public class CustomerConfig
{
    public int customerType = 0;
    public int posIndex = 0;
    public int foodId = 0;
    /// <summary>
    /// Expects "type-pos-food", e.g. "2-1-5" gives customerType 2, posIndex 1, foodId 5. Fewer than
    /// three parts leaves all fields 0, and extra parts are ignored. A non-numeric part becomes 0
    /// because TryParse writes 0 on failure.
    /// </summary>
    public static CustomerConfig Parse( string config)
    {
        CustomerConfig cc = new CustomerConfig();
        if (!string.IsNullOrEmpty(config))
        {
            string[] strs = config.Split('-');
            if (strs.Length >= 3)
            {
                int.TryParse(strs[0], out cc.customerType);
                int.TryParse(strs[1], out cc.posIndex);
                int.TryParse(strs[2], out cc.foodId);
            }
        }

        return cc;
    }
}

public class GuideMaskConfig
{
    public Vector2 center = Vector2.zero;
    /// <summary>
    /// Expects "x-y" integers, e.g. "120-300" gives center (120, 300). Fewer than two parts leaves
    /// Vector2.zero.
    /// </summary>
    public static GuideMaskConfig Parse(string config)
    {
        GuideMaskConfig cc = new GuideMaskConfig();
        if (!string.IsNullOrEmpty(config))
        {
            string[] strs = config.Split('-');
            if (strs.Length >= 2)
            {
                int x = 0;
                int y = 0;
                int.TryParse(strs[0], out x);
                int.TryParse(strs[1], out y);
                cc.center.x = x;
                cc.center.y = y;
            }
        }

        return cc;
    }
}
