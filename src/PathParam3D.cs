/*
 * Holds one path's serializable state: its renderer, open flag, linked button slots, next slot ID
 * and colour.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class PathParam3D
{
	public MeshRenderer path;
	public bool pathOpened;
	public List<BtnSlot3D> sourcesLinked = new List<BtnSlot3D>();
	public int nextSlotID;
	public SlotTargetColor pathColor;
}
