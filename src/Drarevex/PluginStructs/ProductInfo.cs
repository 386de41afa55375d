/*
 * A store product. The game fills productId; the pay channel fills the rest. price is in cents and
 * localePrice is the price text in the store's currency.
 */
using System;

namespace Drarevex.PluginStructs
{
    [Serializable]
    public class ProductInfo
    {
        public string productId;
        public string localePrice;
        public string description;
        public string title;
        public int price;

        public override string ToString()
        {
            return string.Format("[ProductInfo id:{0} price:{1} localePrice:{2}]", productId, price, localePrice);
        }
    }
}
