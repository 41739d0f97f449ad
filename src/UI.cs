using UnityEngine;

/// <summary>
/// The canvas' state shared by the scripts: while a panel animates in (see Pan), touches and
/// panel changes are ignored.
/// </summary>
public class UI : MonoBehaviour {
	[HideInInspector]
	public int nbPansInAnim;

	public bool inAnim {
		get { return nbPansInAnim > 0; }
	}

	public bool otherPanInAnim {
		get { return nbPansInAnim > 0; }
	}
}
