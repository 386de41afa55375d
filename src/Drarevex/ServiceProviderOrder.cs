/*
 * The service kinds that SDK asks each plugin manager for, in the order it asks. The numbers are
 * the ones plugin settings list under "services".
 */
namespace Drarevex
{
    public enum ServiceProviderOrder
    {
        GeneralService = 0,
        PayChannelService = 1,
        OSService = 2,
        UserLoginService = 3,
        AdsService = 4,
        DataStatService = 5,
        LogService = 6
    }
}
