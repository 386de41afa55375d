/*
 * General result codes carried in SDKError.err. A cancelled payment is reported as an invalid
 * operation, so Cancel shares that code.
 */
namespace Drarevex.PluginStructs
{
    public static class ERR
    {
        public const int Succeed = 0;
        public const int Cancel = (int)Enumerators.ErrorCode.InvalidOperation;
        public const int Pending = 5;
    }
}
