/*
 * A reward effect that shows a signed number, shifts its particle renderer's sorting order, and
 * destroys its own object when OnShowEnd runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class CommonRewardController : MonoBehaviour {

    public Text m_Text;

    void Start () {
    }
	
	void Update () {
	
	}

    /// <summary>
    /// 设置排序
    /// </summary>
    /// <param name="order"></param>
    public void SetOrder(int order)
    {
        if (GetComponent<ParticleSystem>() != null)
        {
            // The order is added to the current sorting order, not assigned, so repeated calls
            // accumulate.
            GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder += order;
        }
    }

    /// <summary>
    /// 设置数值文本
    /// </summary>
    /// <param name="num"></param>
    public void SetNum(int num)
    {
        if (m_Text != null)
        {
            string str = num.ToString();
            // Only positive values get a plus sign, so 5 shows as "+5", while 0 and -3 show as "0"
            // and "-3".
            if (num > 0)
            {
                str = string.Format("+{0}", num);
            }
            m_Text.text = str;
        }
    }

    public void OnShowEnd()
    {
        Destroy(gameObject);
    }
}
