using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Path state for one side of a 2D slot: whether it is open, the neighbour it leads to, and which
/// sources feed it.
/// </summary>
[System.Serializable]
public class PathParam2D{
	public bool pathOpened;
	public int nextSlotID;
	public SlotTargetColor pathColor;
	public Image path;

	public List<BtnSlot2D> sourcesLinked = new List<BtnSlot2D>();
}

[System.Serializable]
public class PathesParams2D{

	public PathParam2D top = new PathParam2D();
	public PathParam2D left = new PathParam2D();
	public PathParam2D bottom = new PathParam2D();
	public PathParam2D right = new PathParam2D();
}
