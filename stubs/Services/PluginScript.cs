// Stand-in for the publisher's plugin (game center, in-app purchases, event tracking, store
// rating). No service is here: there are no in-app purchases, tracking and rating print a line.
public class PluginScript
{
	public static readonly PluginScript Instance = new PluginScript();

	public bool gameCenter = true;
	public bool inAppAndroid;
	/// <summary>In-app purchases available; false, as there is no billing service.</summary>
	public bool inApp;

	public void track(string eventName) { System.Console.WriteLine("track: " + eventName); }

	public void rate() { System.Console.WriteLine("rate: store page"); }
}
