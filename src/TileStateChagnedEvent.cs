/*
 * An event that carries a changed tile item. Data sets the item and returns the same instance for
 * chaining.
 */
using UnityEngine;

public class TileStateChagnedEvent : Subject<TileStateChagnedEvent> {
	public TileStateItem item;

	public TileStateChagnedEvent Data (TileStateItem item) {
		this.item = item;
		return this;
	}
}
