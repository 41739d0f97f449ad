/// <summary>
/// Global helpers (Nix.Text.Utils is a different class).
/// </summary>
public static class Utils {
	/// <summary>Shuffles the array in place (Fisher-Yates, UnityEngine.Random).</summary>
	public static void shuffle<T>(T[] array) {
		for (int i = array.Length - 1; i > 0; i--) {
			int k = UnityEngine.Random.Range(0, i + 1);
			T tmp = array[i];
			array[i] = array[k];
			array[k] = tmp;
		}
	}
}
