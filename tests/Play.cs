// Test helper: loads a scene the way the player builds it and plays it with the player's commands.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
	/// <summary>Loads the scene with fresh, in-memory preferences (set before the load by prefs).</summary>
	public static void Load(string scene, int seed = 1, Action prefs = null)
	{
		UnityEngine.Random.seed = seed;
		PlayerPrefs.Open(null);
		prefs?.Invoke();
		Program.Load(scene);
	}

	public static string Do(params string[] command) => Program.Command(command);
	public static string Do(string line) => Program.Command(line.Split(' '));
	public static GameObject Find(string name) => Engine.FindAny(name);
	public static string Label(string name) => Find(name).GetComponent<UILabel>().text;
	public static T Field<T>(object target, string name) =>
		(T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);

	/// <summary>What the game printed while action ran.</summary>
	public static string Output(Action action)
	{
		TextWriter old = Console.Out;
		StringWriter sw = new StringWriter();
		Console.SetOut(sw);
		try { action(); }
		finally { Console.SetOut(old); }
		return sw.ToString();
	}
}
