using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;

/// <summary>
/// A bush on a wall or hole of a board tile; pos is the side of that wall or hole (g_walls and
/// g_holes order: top, left, bottom, right). Tapping the bush that hides the squirrel makes it run
/// to another side.
/// </summary>
public class BuissonCollider : MonoBehaviour, IPointerClickHandler {
	public bool containSquirrel;
	public Dir pos;

	static readonly Dir[] sides = { Dir.Top, Dir.Left, Dir.Bottom, Dir.Right };

	void Awake() {
		// The side is the one of the wall or hole the bush sits on (it or one of its children).
		List<Transform> below = new List<Transform>();
		for (Transform t = transform; t != null; t = t.parent) {
			BtnSlot3D slot = t.GetComponent<BtnSlot3D>();
			if (slot != null) {
				foreach (GameObject[] borders in new[] { slot.g_walls, slot.g_holes })
					for (int i = 0; borders != null && i < borders.Length && i < sides.Length; i++)
						if (borders[i] != null && below.Contains(borders[i].transform))
							pos = sides[i];
				break;
			}
			below.Add(t);
		}
	}

	public void OnPointerClick(PointerEventData eventData) {
		Game3D game = Game.game3D;
		if (!containSquirrel || game == null || !game.buissons.Contains(this))
			return;
		containSquirrel = false;
		if (game.buissonFX != null) {
			game.buissonFX.transform.position = transform.position;
			game.buissonFX.Play();
		}
		game.ClickSquirrel(game.buissons.IndexOf(this));
	}
}
