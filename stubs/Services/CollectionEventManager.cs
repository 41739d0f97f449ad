using System;

// Stand-in for the plugin's event hub: the Google Play Games sign-in events, raised by the
// AndroidPlugin stand-in when the signed-in state changes.
public static class CollectionEventManager
{
	public static event Action eventGameServices_onSignInSucceeded;
	public static event Action eventGameServices_onSignInCanceled;
	public static event Action eventGameServices_onSignInFailed;

	public static void SignInSucceeded() { if (eventGameServices_onSignInSucceeded != null) eventGameServices_onSignInSucceeded(); }
	public static void SignInCanceled() { if (eventGameServices_onSignInCanceled != null) eventGameServices_onSignInCanceled(); }
}
