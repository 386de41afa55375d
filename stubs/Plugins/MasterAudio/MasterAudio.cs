// Stands in for Dark Tonic's Master Audio: the code only imports the namespace, so the main component is all there is.
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public class MasterAudio : MonoBehaviour { }
}
