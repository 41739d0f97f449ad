// Stand-in for the publisher's plugin helper: the rate / share "never ask again" answers (kept in
// PlayerPrefs) and the Google Play Games login / logout, which here flip the AndroidPlugin flag.
public class PluginUtils
{
	public static readonly PluginUtils shared = new PluginUtils();

	public PrefBool ask4Rate_never = new PrefBool("ask4Rate_never");
	public PrefBool ask4Share_never = new PrefBool("ask4Share_never");

	public void PlayServicesLogin() { AndroidPlugin.GameServices.signIn(); }

	public void PlayServicesLogout() { AndroidPlugin.GameServices.signOut(); }
}
