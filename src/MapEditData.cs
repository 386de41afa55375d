/*
 * Plain data holders for the map editor's modes. A shared base holds a timer, the selected
 * content, the dragged item and a show-all flag. Each mode subclass adds its own lists of
 * prototypes, and some add index fields into those lists.
 */
using System.Collections.Generic;

public class MapEditData {
	public int timer = 0;
	public PrototypeContent selected;
	public MouseDragger dragged;
	public bool showAll = true;
}

public class AreaEditItem {
	public Prototype ptArea;
	public List<Prototype> ptServices = new List<Prototype> ();
	public bool isLocked = false;
}

public class AreaEditData : MapEditData {
	/// <summary>
	/// Both indices start at zero and nothing here checks them, so with an empty areas list they
	/// point past its end.
	/// </summary>
	public int areaIdx = 0;
	public int serviceIdx = 0;
	public List<AreaEditItem> areas = new List<AreaEditItem> ();
}

public class PrepareEditData : MapEditData {
	public Prototype prototype;
}

public class CustomerEditItem {
	public Prototype ptArea;
	public List<Prototype> ptServices = new List<Prototype> ();
}

public class CustomerEditData : MapEditData {
	public int areaIdx = 0;
	public int serviceIdx = 0;
	public List<CustomerEditItem> dinners = new List<CustomerEditItem> ();
}


public class StaticEditData : MapEditData {
	public int areaIdx = 0;

	public List<Prototype> ptAreas = new List<Prototype> ();
}
