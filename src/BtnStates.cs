using UnityEngine;
using System;

/// <summary>The sprite of each state of a calendar day button.</summary>
[Serializable]
public class BtnSpritesState {
	public Sprite SpriteOn;
	public Sprite SpriteOff;
	public Sprite SpriteCurrent;
	public Sprite SpriteEverLocked;
}

/// <summary>The colour of each state of a calendar day button (image, text or outline).</summary>
[Serializable]
public class BtnColorsState {
	public Color ColorOn;
	public Color ColorOff;
	public Color ColorCurrent;
	public Color ColorEverLocked;
}
