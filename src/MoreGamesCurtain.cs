using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The curtain the pull cord (Tirette) lowers: a banner of another game, as wide as laid out and
/// as high as its picture's proportions give; TryIt opens that game's page.
/// </summary>
public class MoreGamesCurtain : MonoBehaviour {
	public RawImage banner1;
	public string link;

	public void ClickTryIt() {
		Application.OpenURL(link);
	}

	public void InitBannersSizes() {
		Texture tex = banner1.texture;
		if (tex == null || tex.width == 0)
			return;
		Vector2 size = banner1.rectTransform.sizeDelta;
		banner1.rectTransform.sizeDelta = new Vector2(size.x, size.x * tex.height / tex.width);
	}
}
