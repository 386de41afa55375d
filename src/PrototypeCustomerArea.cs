/*
 * A customer-area prototype that stores its dropped tile in the dinner entry at m_Index, and
 * ignores an index that is out of range.
 */
using System;
using UnityEngine;

public class PrototypeCustomerArea : Prototype {

	public int m_Index;

	public override void OnTieChanged (Tile2 tile) {
		var datas = LevelManager.Instance.GetMap ().data.dinners;
		if (m_Index >= 0 && m_Index < datas.Count) {
			datas [m_Index].p = tile;
		}
	}
}
