using System.Collections.Generic;

/// <summary>
/// The game's texts by key (English); "%1s" marks where the code puts a value.
/// </summary>
public static class TextManager {
	public static readonly Dictionary<string, string> translate = new Dictionary<string, string> {
		{ "app_name", "River Puzzle" },
		{ "ask4rate_A", "Do you enjoy this game?" },
		{ "ask4rate_B", "Great! Would you rate it on the store?" },
		{ "ask4rate_C", "Sorry to hear that. Would you tell us what we could do better?" },
		{ "ask4share", "Enjoying the game? Share it with your friends!" },
		{ "feedbackFor", "Feedback for %1s" },
		{ "res_level", "Level %1s" },
		{ "res_good_job", "Good job!" },
		{ "res_gameover", "Game over" },
		{ "res_endgames", "Congratulations! You have finished every level of %1s!" },
		{ "res_google_connect", "Connect" },
		{ "res_google_disconnect", "Disconnect" },
	};
}
