/*
 * Where a plugin's code runs: in this C# code, or on the native side reached through a bridge.
 */
namespace Drarevex
{
    public enum EPluginLocation
    {
        CSharpCode,
        JavascriptCode
    }
}
