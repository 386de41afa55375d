/*
 * Displays a VIP customer reward and grants it at the same time. Show sets the amount text, then
 * adds the amount to diamonds, coins or energy for props types 5, 6 and 7, or otherwise as a
 * stored prop, and finally loads the icon from the common atlas. If the props id has no table row,
 * nothing is granted and only the text is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class VipGoalReward : MonoBehaviour
{
    public Image m_Image;
    public Text m_Text;
	void Start()
    {
    }

    public void Hide()
    {
        if (gameObject != null)
        {
            gameObject.SetActive(false);
        }
    }

    public void Show(Props props, int mapId)
    {
        m_Text.text = string.Format("X{0}", props.amount);
        TableProps tableProps = TableManager.GetPropsByID(props.id);
        if (tableProps != null)
        {
            string tag = "vip_customer";
            if (tableProps.type == 5)
            {
                Singleton<DiamondManager>.Instance.AddDiamond(props.amount, tag);
            }
            else if (tableProps.type == 6)
            {
                Singleton<CoinManager>.Instance.AddCoin(props.amount, tag);
            }
            else if (tableProps.type == 7)
            {
                Singleton<EnergyManager>.Instance.AddEnergy(props.amount, tag);
            }
            else
            {
                // A type-3 prop from another map is swapped for a type-3 prop of the given map
                // when GetProps finds one, which changes both the granted id and the icon.
                if (tableProps.type == 3)
                {
                    if(tableProps.mapId != mapId)
                    {
                        var sameArea = TableManager.GetProps((obj) =>
                        {
                            return obj.mapId == mapId && obj.type == 3;
                        });
                        if (sameArea != null)
                        {
                            props.id = sameArea.id;
                            tableProps = sameArea;
                        }
                    }

                }
                SingletonPersistent<StorageManager>.Instance.GetStorage().currency.IncProps(props.id, props.amount, tag);
            }
            ResourceManager.LoadCommonAtlas((UnityEngine.U2D.SpriteAtlas atlas) =>
            {
                // tableProps is captured by the lambda, so the icon reflects any swap made above.
                m_Image.sprite = atlas.GetSprite(tableProps.icon);
            });
        }
    }
}
