// Stand-in for the Messenger event bus that the scripts talk through: a broadcast calls every
// listener added under its name, in the order added, and none once removed.
using System;
using System.Collections.Generic;

public static class Messenger {
	static readonly Dictionary<string, List<Delegate>> listeners = new Dictionary<string, List<Delegate>>();

	static List<Delegate> Listeners (string name) {
		if (!listeners.TryGetValue(name, out List<Delegate> list)) listeners[name] = list = new List<Delegate>();
		return list;
	}

	public static void AddListener (string name, Action listener) {
		Listeners(name).Add(listener);
	}

	public static void AddListener<T> (string name, Action<T> listener) {
		Listeners(name).Add(listener);
	}

	public static void RemoveListener (string name, Action listener) {
		Listeners(name).Remove(listener);
	}

	public static void RemoveListener<T> (string name, Action<T> listener) {
		Listeners(name).Remove(listener);
	}

	public static void Broadcast (string name) {
		foreach (Action listener in Listeners(name).ToArray()) listener();
	}

	public static void Broadcast<T> (string name, T arg) {
		foreach (Action<T> listener in Listeners(name).ToArray()) listener(arg);
	}
}
