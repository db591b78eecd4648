// Stand-in for the NGUI interface toolkit: the label, button, toggle and localization members that
// the scripts call. Localization reads the project's Localization.txt.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class UILabel : MonoBehaviour {
	public string text = string.Empty;
}

public class UIButton : MonoBehaviour {
}

public class UIToggle : MonoBehaviour {
	public bool value;
}

public static class Localization {
	static Dictionary<string, string> texts;

	// A "KEY,English" header, then one "KEY,text" line a key; a key the file lacks reads as itself.
	public static string Get (string key) {
		if (texts == null) {
			texts = new Dictionary<string, string>();
			foreach (string line in File.ReadLines(Path.Combine(AppContext.BaseDirectory, "Localization.txt")).Skip(1)) {
				int comma = line.IndexOf(',');
				if (comma > 0) texts[line.Substring(0, comma)] = line.Substring(comma + 1);
			}
		}
		return texts.TryGetValue(key, out string text) ? text : key;
	}
}
