using System;
using UnityEngine.Advertisements;

// Stand-in for the rewarded-video ad service. No ad is shown here: a video is ready only when the
// host option says so (the example's --video), and then it counts as watched to the end.
public class VideoReward
{
	public static readonly VideoReward Instance = new VideoReward();

	/// <summary>Host option: a rewarded video is ready.</summary>
	public static bool ready;

	public bool IsReady() { return ready; }

	public void Show(Action<ShowResult> callback)
	{
		if (callback != null) callback(ready ? ShowResult.Finished : ShowResult.Failed);
	}
}
