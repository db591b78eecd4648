// Stand-in for the online achievements service: it keeps and logs each unlocked achievement.
using System.Collections.Generic;
using UnityEngine;

public static class OnlineFeatures {
	public static readonly Dictionary<string, int> unlocked = new Dictionary<string, int>();

	public static void UnlockAchievement (string id, int value) {
		unlocked[id] = value;
		Debug.Log("Achievement " + id + ": " + value);
	}
}
