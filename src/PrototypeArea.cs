/*
 * An area prototype that, when dropped, moves the area entry at m_Index to the new tile.
 */
using System;
using UnityEngine;

public class PrototypeArea : Prototype {

	public int m_Index;

	public override void OnTieChanged (Tile2 tile) {
		var datas = LevelManager.Instance.GetMap ().data.areas;
		if (m_Index >= 0 && m_Index < datas.Count) {
			Vector2 vSub = Vector2.zero;
			// The offset gains the tile difference in pixels, so p times the tile size plus o is
			// unchanged. For example, moving from x 2 to 3 with width 32 adds -32 to o.x.
			Tile2 subtiles = datas [m_Index].p - tile;
			vSub.x = subtiles.x * LevelManager.Instance.m_Map.data.tileWidth;
			vSub.y = subtiles.y * LevelManager.Instance.m_Map.data.tileHeight;

			datas [m_Index].p = tile;
			datas [m_Index].o += vSub;
		}
	}
}
