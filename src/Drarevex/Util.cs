/*
 * Decodes the flat field lists that the native plugin manager returns: fields joined by '|', read
 * back in order. For example "fb|login|1.0|ads|admob|2.1" gives six fields. A null or empty text
 * gives no fields.
 */
namespace Drarevex
{
    public static class Util
    {
        public const char kFieldSeparator = '|';

        public static string[] DecodeStructString(string str)
        {
            if (string.IsNullOrEmpty(str))
                return new string[0];
            return str.Split(kFieldSeparator);
        }
    }
}
