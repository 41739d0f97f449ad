using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// A Button that ignores clicks while its UI has a panel animating in, and plays clipSound on
/// each click it takes (also when the button is locked by its own script, e.g. a calendar day).
/// </summary>
public class AdvancedButton : Button {
	public UI ui;
	public RefAudioClip clipSound;

	public override void OnPointerClick(PointerEventData eventData) {
		if (ui != null && ui.inAnim)
			return;
		if (IsActive() && IsInteractable() && Sounds.Instance != null)
			Sounds.Instance.PlaySound(clipSound);
		base.OnPointerClick(eventData);
	}
}
