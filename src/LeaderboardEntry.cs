/*
 * Holds one leaderboard row as a plain value: its rank, display name and score.
 */
using UnityEngine;

public struct LeaderboardEntry {

	public int entryRank;
	public string entryName;
	public int entryScore;

	public LeaderboardEntry(int _entryRank, string _entryName, int _entryScore) {
		entryRank = _entryRank;
		entryName = _entryName;
		entryScore = _entryScore;
	}
}
