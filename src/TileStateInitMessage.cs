/*
 * A message that carries an initial tile state. Data sets the state and returns the same instance
 * for chaining.
 */
using UnityEngine;

public class TileStateInitMessage : Subject<TileStateInitMessage> {
	public TileState state;
	public TileStateInitMessage Data (TileState state) {
		this.state = state;
		return this;
	}
}
