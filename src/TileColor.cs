/*
 * Maps a tile state to a translucent tint: red when blocked, otherwise white that loses 30/255 of
 * its green and blue for each state step.
 */
using UnityEngine;

public class TileColor {

	public static int ALPHA = 77;

	public static Color GetColor (TileState state) {
		Color cc = Color.white;
		if (state == TileState.Blocked) {
			cc = Color.red;
		} else {
			float num = (int)state * 30 / 255f;
			cc.g -= num;
			cc.b -= num;
		}
		cc.a = ALPHA / 255f;
		return cc;

	}
}
