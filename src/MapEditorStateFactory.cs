// The map editor's modes, one instance each, so that MapEditorManager can tell a switch from a repeat.
public class MapEditorStateFactory : Singleton<MapEditorStateFactory> {
	public readonly MapEditorState IdleState = new MapEditorState ();
	public readonly MapEditorState TileState = new MapEditorTileState ();
	public readonly MapEditorInOutState InOutState = new MapEditorInOutState ();
	public readonly MapEditorState AreaState = new MapEditorPrototypeState (MapEditorPrototypeState.BuildAreas);
	public readonly MapEditorState PrepareState = new MapEditorPrototypeState (MapEditorPrototypeState.BuildPrepare);
	public readonly MapEditorState CustomerState = new MapEditorPrototypeState (MapEditorPrototypeState.BuildDinners);
	public readonly MapEditorState PlayState = new MapEditorPlayState ();
}
