/*
 * Service kinds as the native plugin manager numbers them. SDK asks AndroidPluginManager by
 * ServiceProviderOrder, so each kind takes the same number.
 */
namespace Drarevex
{
    public enum EServiceType
    {
        kGeneral = (int)ServiceProviderOrder.GeneralService,
        kPay = (int)ServiceProviderOrder.PayChannelService,
        kOSUtil = (int)ServiceProviderOrder.OSService,
        kLogin = (int)ServiceProviderOrder.UserLoginService,
        kAds = (int)ServiceProviderOrder.AdsService,
        kDataStat = (int)ServiceProviderOrder.DataStatService,
        kLog = (int)ServiceProviderOrder.LogService
    }
}
