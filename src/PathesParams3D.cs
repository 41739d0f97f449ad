/*
 * Groups four path states, one per side (top, left, bottom and right), each created when the
 * object is built.
 */
using UnityEngine;
using System;

[Serializable]
public class PathesParams3D
{
	public PathParam3D top = new PathParam3D();
	public PathParam3D left = new PathParam3D();
	public PathParam3D bottom = new PathParam3D();
	public PathParam3D right = new PathParam3D();
}
