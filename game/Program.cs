// The start: registers the level builders and the prefabs, builds level 0 and plays frames until
// the game quits or the typed commands end.
//   dotnet run --project game -- [--prefs FILE] [--master HOST:PORT] [--broadcast ADDRESS]
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		System.Runtime.ExceptionServices.ExceptionHandling.SetUnhandledExceptionHandler(e =>
		{
			UnityEngine.Debug.LogException(e);
			return true;
		});
		return Run(args, Console.In, Console.Out);
	}

	// Settings that point the game at this machine, from the command line.
	public static string MasterHost = "127.0.0.1";
	public static int MasterPort = 10002;
	public static string BroadcastAddress = "127.0.0.1";

	// Plays the game in real time, about 60 frames a second, with the commands read from input.
	public static int Run(string[] args, TextReader input, TextWriter output)
	{
		Commands commands = Setup(args, output);
		var lines = new Queue<string>();
		bool ended = false;
		var reader = new Thread(() =>
		{
			string l;
			while ((l = input.ReadLine()) != null) lock (lines) lines.Enqueue(l);
			lock (lines) ended = true;
		}) { IsBackground = true };
		reader.Start();

		const float step = 1f / 60f;
		var clock = Stopwatch.StartNew();
		double next = 0;
		while (!Engine.QuitRequested && commands.Failed == null)
		{
			if (!commands.Busy)
			{
				string line = null;
				bool done;
				lock (lines) { if (lines.Count > 0) line = lines.Dequeue(); done = ended && lines.Count == 0; }
				if (line != null) commands.Apply(line);
				else if (done) break;
			}
			Engine.Step(step);
			commands.AfterFrame(step);
			next += step;
			double wait = next - clock.Elapsed.TotalSeconds;
			if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
			else if (wait < -0.5) next = clock.Elapsed.TotalSeconds;
		}
		Engine.Broadcast("OnApplicationQuit");
		Network.Disconnect();
		output.Flush();
		return commands.Failed == null ? 0 : 1;
	}

	// Reads the settings, registers the levels and prefabs and loads level 0; the commands then
	// apply the typed lines between frames.
	public static Commands Setup(string[] args, TextWriter output)
	{
		string prefs = Path.Combine(Path.GetTempPath(), "game.prefs");
		for (int i = 0; i + 1 < args.Length; i++)
		{
			if (args[i] == "--prefs") prefs = args[++i];
			else if (args[i] == "--master")
			{
				string[] hostPort = args[++i].Split(':');
				MasterHost = hostPort[0];
				MasterPort = int.Parse(hostPort[1], CultureInfo.InvariantCulture);
			}
			else if (args[i] == "--broadcast") BroadcastAddress = args[++i];
		}
		string here = Path.GetDirectoryName(typeof(Program).Assembly.Location);
		var commands = new Commands(output);
		Engine.Output = line => { lock (output) output.WriteLine(line); commands.Saw(line); };
		PlayerPrefs.path = prefs;
		Application.streamingAssetsPath = Path.Combine(here, "StreamingAssets");
		foreach (string line in File.ReadAllLines(Path.Combine(here, "Layers.txt")))
		{
			int space = line.IndexOf(' ');
			LayerMask.layers[int.Parse(line.Substring(0, space), CultureInfo.InvariantCulture)] = line.Substring(space + 1);
		}

		Engine.RegisterLevel(0, MainMenu.Build);
		Engine.RegisterLevel(1, Manor.Build);
		foreach (GameObject prefab in Manor.NetworkPrefabs()) Engine.RegisterPrefab(prefab);
		foreach (GameObject prefab in Players.All()) Engine.RegisterPrefab(prefab);
		Application.LoadLevel(0);
		return commands;
	}
}
