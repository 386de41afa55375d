// Stand-in for UnityEngine.Timeline: src imports the namespace (Customer.cs) but uses none of its members,
// so it holds only the timeline asset type.
namespace UnityEngine.Timeline
{
    public class TimelineAsset : Object { }
}
