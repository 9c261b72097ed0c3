/*
 * Wraps a single storyline key string set at construction.
 */
using System;

[System.Serializable]
public class PrunedStorylineKey {
	private string storylineKey = "";
	public PrunedStorylineKey(string key) {
		storylineKey = key;
	}
}
