/*
 * On Amazon builds, reshapes the scene once during Awake. It turns off the plugin's game-center
 * and Android in-app flags, and destroys, hides or shows the listed objects. It then applies each
 * UiElement's flagged overrides to its LayoutElement, RectTransform and panel. On any other store
 * it changes nothing, and the lists are filled in the inspector.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class CheckAmazon : MonoBehaviour {

	public List<GameObject> objectsNeedToDestroy = new List<GameObject>();
	public List<GameObject> objectsNeedToDisable = new List<GameObject>();
	public List<GameObject> objectsNeedToEnable = new List<GameObject>();

	public List<UiElement> objectNeedToMove = new List<UiElement>();

	void Awake () {

		StartScript();
	}
	
	/// <summary>
	/// Starts the script.
	/// </summary>
	void StartScript(){
		
		// Running from Awake lets these changes land before other components run their Start
		// methods.
		if (isAmazon() == true)
		{
			if (PluginScript.Instance != null)
			{
				PluginScript.Instance.gameCenter = false;
				PluginScript.Instance.inAppAndroid = false;
			}

			foreach (GameObject go in objectsNeedToDestroy)
			{
				Destroy(go);
			}
			
			foreach (GameObject go in objectsNeedToDisable)
			{
				// An object with a CanvasGroup is only made transparent, so it stays active and
				// keeps its place in any layout; others are deactivated.
				if (go.GetComponent<CanvasGroup>() != null)
				{
					go.GetComponent<CanvasGroup>().alpha = 0f;
				}
				else
				{
					go.SetActive(false);
				}
			}
			
			foreach (GameObject go in objectsNeedToEnable)
			{
				go.SetActive(true);
			}

			foreach (UiElement go in objectNeedToMove)
			{
				if (go.affectLayoutElement)
				{
					go.layoutElement.ignoreLayout = go.ignoreLayout;
					go.layoutElement.minWidth = go.minWidth;
					go.layoutElement.minHeight = go.minHeight;
					go.layoutElement.preferredWidth = go.preferredWidth;
					go.layoutElement.preferredHeight = go.preferredHeight;
					go.layoutElement.flexibleWidth = go.flexibleWidth;
					go.layoutElement.flexibleHeight = go.flexibleHeight;
				}

				if (go.affectPosition)
				{
					go.rectTransform.anchoredPosition = go.newPosition;
				}

				if (go.affectSize)
				{
					// With only onlySizeX set the current height is kept, with only onlySizeY the
					// current width is kept, and with both or neither the whole newSize is used;
					// newSize (200, 50) with onlySizeX turns a 120 by 80 rect into 200 by 80.
					go.rectTransform.sizeDelta = go.onlySizeX && !go.onlySizeY ? new Vector2(go.newSize.x, go.rectTransform.sizeDelta.y) : !go.onlySizeX && go.onlySizeY ? new Vector2(go.rectTransform.sizeDelta.x, go.newSize.y) : go.newSize;
				}

				if (go.affectOffset)
				{
					go.rectTransform.offsetMin = go.onlyOffsetX && !go.onlyOffsetY ? new Vector2(go.newOffsetMin.x, go.rectTransform.offsetMin.y) : !go.onlyOffsetX && go.onlyOffsetY ? new Vector2(go.rectTransform.offsetMin.x, go.newOffsetMin.y) : go.newOffsetMin;
					go.rectTransform.offsetMax = go.onlyOffsetX && !go.onlyOffsetY ? new Vector2(go.newOffsetMax.x, go.rectTransform.offsetMax.y) : !go.onlyOffsetX && go.onlyOffsetY ? new Vector2(go.rectTransform.offsetMax.x, - go.newOffsetMax.y) : new Vector2(go.newOffsetMax.x, - go.newOffsetMax.y);
				}

				if (go.affectAnchor)
				{
					go.rectTransform.anchorMin = go.newAnchorMin;
					go.rectTransform.anchorMax = go.newAnchorMax;
				}

				if (go.affectPivot)
				{
					go.rectTransform.pivot = go.newPivot;
				}

				if (go.affectRotation)
				{
					go.rectTransform.localRotation = go.newRotation;
				}

				if (go.affectScale)
				{
					go.rectTransform.localScale = go.newScale;
				}

				// Only panels that are still inactive get their animation entry at panIndex reset,
				// after an optional transition swap, and are marked ready to show.
				if (go.pan != null && go.pan.gameObject.activeSelf == false)
				{
					if (go.affectTransition)
					{
						go.pan.anim[go.panIndex].mode = go.newTransition;
					}
					go.pan.anim[go.panIndex].init();
					go.pan.SetReadyToShow();
				}
			}
		}
	}
	
	/// <summary>
	/// Determines whether this instance is amazon.
	/// </summary>
	/// <returns><c>true</c> if this instance is amazon; otherwise, <c>false</c>.</returns>
	public static bool isAmazon()
	{
		return AndroidPlugin.Core.IsAmazon();
	}

}
