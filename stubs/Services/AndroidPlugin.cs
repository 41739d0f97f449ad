// Stand-in for the Android native plugin (store detection and Google Play Games sign-in). There is
// no device or sign-in service here: the Amazon build is a host option and the signed-in state a
// flag.
namespace AndroidPlugin
{
	public static class Core
	{
		/// <summary>Host option (the example's --amazon): run as the Amazon build.</summary>
		public static bool amazonBuild;

		public static bool IsAmazon() { return amazonBuild; }
	}

	public static class GameServices
	{
		static bool signedIn;

		public static bool isSignedIn() { return signedIn; }

		/// <summary>Signs in at once and raises the sign-in success event.</summary>
		public static void signIn()
		{
			signedIn = true;
			CollectionEventManager.SignInSucceeded();
		}

		public static void signOut()
		{
			signedIn = false;
			CollectionEventManager.SignInCanceled();
		}
	}
}
