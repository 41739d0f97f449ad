/*
 * Holds one inspector-set group of overrides for the Amazon layout pass. Each affect flag chooses
 * whether the values after it are applied, and the onlySize and onlyOffset flags limit a change to
 * one axis.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

[Serializable]
public class UiElement {
	public string name;
	public LayoutElement layoutElement;
	public bool affectLayoutElement;
	public bool ignoreLayout;
	public float minWidth;
	public float minHeight;
	public float preferredWidth;
	public float preferredHeight;
	public float flexibleWidth;
	public float flexibleHeight;

	/// <summary>
	/// panIndex picks the entry in the panel's anim array that is reset while the panel is still
	/// inactive.
	/// </summary>
	public Pan pan;
	public int panIndex;
	public bool affectTransition;
	public Pan.Transition newTransition;

	public RectTransform rectTransform;
	public bool affectPosition;
	public Vector3 newPosition;
	public bool affectSize;
	public bool onlySizeX;
	public bool onlySizeY;
	public Vector2 newSize;
	public bool affectOffset;
	public bool onlyOffsetX;
	public bool onlyOffsetY;
	public Vector2 newOffsetMin;
	public Vector2 newOffsetMax;
	public bool affectAnchor;
	public Vector2 newAnchorMin;
	public Vector2 newAnchorMax;
	public bool affectPivot;
	public Vector2 newPivot;
	public bool affectRotation;
 	public Quaternion newRotation;
	public bool affectScale;
	public Vector3 newScale;

}
