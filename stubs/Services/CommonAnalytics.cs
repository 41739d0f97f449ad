// Stand-in for the analytics service: each event prints one line, "analytics: <Event> <info>".
public static class CommonAnalytics
{
	static void Log(string name, string info = null)
	{
		System.Console.WriteLine("analytics: " + name + (string.IsNullOrEmpty(info) ? string.Empty : " " + info));
	}

	public static void TrackHome() { Log("TrackHome"); }
	public static void TrackPlay() { Log("TrackPlay"); }
	public static void TrackHomeToQuit() { Log("TrackHomeToQuit"); }
	public static void TrackQuitNo() { Log("TrackQuitNo"); }
	public static void TrackPauseHome(string level) { Log("TrackPauseHome", level); }
	public static void TrackGoodJob(string level) { Log("TrackGoodJob", level); }
	public static void TrackGoodJobHome(string level) { Log("TrackGoodJobHome", level); }
	public static void TrackGameOver(string level) { Log("TrackGameOver", level); }
	public static void TrackGameOverHome(string level) { Log("TrackGameOverHome", level); }
	public static void TrackEndScreen() { Log("TrackEndScreen"); }
	public static void TrackEndScreenHome() { Log("TrackEndScreenHome"); }
	public static void TrackEndScreenRate() { Log("TrackEndScreenRate"); }
	public static void HintAlready(string level) { Log("HintAlready", level); }
	public static void HintPlayVideo(string level) { Log("HintPlayVideo", level); }
	public static void TrackUnityAdsFailed(string placement) { Log("TrackUnityAdsFailed", placement); }
	public static void TrackUnityAdsSkipped(string placement) { Log("TrackUnityAdsSkipped", placement); }
	public static void TrackUnityAdsReward(string placement) { Log("TrackUnityAdsReward", placement); }
	public static void ShowAsk4RateIngame() { Log("ShowAsk4RateIngame"); }
	public static void ShowAsk4ShareIngame() { Log("ShowAsk4ShareIngame"); }
	public static void ShowAsk4RateHome() { Log("ShowAsk4RateHome"); }
	public static void ShowAsk4ShareHome() { Log("ShowAsk4ShareHome"); }
}
