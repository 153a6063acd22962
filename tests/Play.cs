// Test helper: loads a scene the way the player builds it and plays it with the player's commands.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
	/// <summary>The game server stand-in, started in-process on a free loopback port; GAME_SERVER points at it.</summary>
	public static readonly string Server;

	static Play()
	{
		System.Net.Sockets.TcpListener probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
		probe.Start();
		int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		GameServer.Start(port);
		Server = "http://127.0.0.1:" + port + "/";
		Environment.SetEnvironmentVariable("GAME_SERVER", Server);
	}

	/// <summary>Loads the scene with fresh, in-memory preferences (set before the load by prefs).</summary>
	public static void Load(string scene, int seed = 1, Action prefs = null)
	{
		UnityEngine.Random.seed = seed;
		// What a fresh start of the game has: static state left by an earlier test is put back.
		CharacterTrigger.countCollider = 0;
		Character.onRoof = 0;
		Character.expertMode = false;
		PlayerPrefs.Open(null);
		prefs?.Invoke();
		Program.Load(scene);
	}

	public static Character Runner => Find("Desher").GetComponent<Character>();
	/// <summary>Loads the run scene and starts the run with Space.</summary>
	public static Character Run(int seed = 1, Action prefs = null)
	{
		Load("run", seed, prefs);
		Do("key Space");
		return Runner;
	}
	/// <summary>Frames until the condition holds, at most max; whether it held.</summary>
	public static bool Until(Func<bool> condition, int max)
	{
		for (int i = 0; i < max; i++)
		{
			if (condition()) return true;
			Engine.Frame();
		}
		return condition();
	}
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
