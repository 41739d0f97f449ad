using UnityEngine;
using AndroidPlugin;

public class KillMeIfNecessary : MonoBehaviour
{
	public bool KillMeIfIOS = false;
	public bool KillMeIfAndroid = false;
	public bool KillMeIfWP8 = false;
	public bool KillMeIfWin8 = false;
	public bool KillMeIfMacOS = false;
	public bool KillMeIfAmazon = false;
	public bool KillMeIfWeb = false;
	public bool KillMeIfNoInApp = false;
	public bool KillMeIfNoTestMode = false;

	void Awake ()
	{
#if UNITY_ANDROID
		if (KillMeIfAndroid)
		{
			DestroyImmediate(gameObject);
			return;
		}
#endif

		if (KillMeIfAmazon && Core.IsAmazon())
		{
			DestroyImmediate(gameObject);
			return;
		}

		if (KillMeIfNoInApp && ! PluginScript.Instance.inApp)
		{
			DestroyImmediate(gameObject);
			return;
		}

        if (KillMeIfNoTestMode) {
            DestroyImmediate(gameObject);
			return;
        }
	}
}
