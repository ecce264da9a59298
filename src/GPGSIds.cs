/*
 * Leaderboard id strings, one per leaderboard category, held as compile-time constants.
 */
using UnityEngine;

public static class GPGSIds {
	public const string leaderboard_kill = "LEADERBOARD_KILL_ID";
	public const string leaderboard_stage = "LEADERBOARD_STAGE_ID";
    public const string leaderboard_puzzle = "LEADERBOARD_PUZZLE_ID";
	public const string leaderboard_events = "LEADERBOARD_EVENTS_ID";
}
