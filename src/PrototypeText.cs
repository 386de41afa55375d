using UnityEngine;
using UnityEngine.UI;

// The label of an editor prototype, shown on the tile canvas.
public class PrototypeText : MonoBehaviour {

	Text protoText;

	public Text ProtoText {
		get {
			if (protoText == null) {
				protoText = GetComponentInChildren<Text> ();
			}
			return protoText;
		}
	}
}
