using UnityEngine;

public enum PanType { GoodJob, GameOver, ExtraTime }

/// <summary>
/// Holds each end-of-level panel in two variants, indexed by PanType: with ads, and without ads,
/// the one used when a DisablePubs is in the scene.
/// </summary>
public class SwitchPubType : MonoBehaviour {
	public GameObject[] pans = new GameObject[3];
	public GameObject[] pansNoPubs = new GameObject[3];

	public GameObject GetPan(PanType type) {
		return (FindObjectOfType<DisablePubs>() != null ? pansNoPubs : pans)[(int)type];
	}
}
