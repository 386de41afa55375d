/*
 * Routes payment requests to the first IPayChannel plugin that IterateWithFilter yields under
 * PluginFilter. A payment, its consume and the product list it is priced from must stay on one
 * channel, so later channels are not asked; without a channel the requests do nothing.
 */
using Drarevex.PluginStructs;
using System.Collections.Generic;

namespace Drarevex
{
    public class GroupPayChannel : GroupServiceProvider, IPayChannel
    {
        public void Pay(PARAMPay payment, string context)
        {
            IPayChannel channel = FirstChannel();
            if (null != channel)
                channel.Pay(payment, context);
        }

        public void Restore(string context)
        {
            IPayChannel channel = FirstChannel();
            if (null != channel)
                channel.Restore(context);
        }

        public void Consume(PaymentInfo info, string context)
        {
            IPayChannel channel = FirstChannel();
            if (null != channel)
                channel.Consume(info, context);
        }

        public void RequestUnfinished(string context)
        {
            IPayChannel channel = FirstChannel();
            if (null != channel)
                channel.RequestUnfinished(context);
        }

        public void RequestProductList(List<ProductInfo> products, string context)
        {
            IPayChannel channel = FirstChannel();
            if (null != channel)
                channel.RequestProductList(products, context);
        }

        private IPayChannel FirstChannel()
        {
            IEnumerator<IPayChannel> enumerator = IterateWithFilter<IPayChannel>(PluginFilter);
            return enumerator.MoveNext() ? enumerator.Current : null;
        }
    }
}
