/*
 * Ad result codes carried in SDKError.err; ironSource reports the same numbers as literals.
 */
namespace Drarevex.PluginStructs
{
    public static class SDKErrNo
    {
        public const int AdsTypeNotSupport = 7;
        public const int AdsProviderError = 8;
        public const int AdsNotLoaded = 14;
    }
}
