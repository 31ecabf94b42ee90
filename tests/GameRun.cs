// Runs the start the way a user does: in this process (a fresh load of the game, so its statics
// start anew, frames stepped without waiting) or as a second process in real time.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class GameRun
{
	static readonly string Here = AppContext.BaseDirectory;

	// As in the start: an exception on a socket thread is printed and the game goes on.
	static GameRun()
	{
		System.Runtime.ExceptionServices.ExceptionHandling.SetUnhandledExceptionHandler(e => true);
	}

	class Fresh : AssemblyLoadContext
	{
		protected override Assembly Load(AssemblyName name)
		{
			string path = Path.Combine(Here, name.Name + ".dll");
			bool ours = name.Name == "Game" || name.Name == "UnityEngine" || name.Name == "Plugins" || name.Name == "Assembly-CSharp";
			return ours && File.Exists(path) ? LoadFromAssemblyPath(path) : null;
		}
	}

	public static string NewPrefs(string content = "")
	{
		string path = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N"));
		File.WriteAllText(path, content);
		return path;
	}

	// Plays the script in a fresh copy of the game and returns what it printed.
	public static string Play(string script, string prefs = null, params string[] args)
	{
		var all = new List<string> { "--prefs", prefs ?? NewPrefs() };
		all.AddRange(args);
		Assembly game = new Fresh().LoadFromAssemblyName(new AssemblyName("Game"));
		MethodInfo run = game.GetType("Program").GetMethod("Run");
		var output = new StringWriter();
		run.Invoke(null, new object[] { all.ToArray(), new StringReader(script), output, false });
		return output.ToString();
	}

	public static void Seen(string output, params string[] texts)
	{
		foreach (string text in texts) Assert.True(output.Contains(text), "expected \"" + text + "\" in:\n" + output);
	}

	// The text between the marker line and the next marker, so a test reads one screen at a time.
	public static string After(string output, string marker)
	{
		int i = output.IndexOf(marker, StringComparison.Ordinal);
		Assert.True(i >= 0, "no \"" + marker + "\" in:\n" + output);
		return output.Substring(i + marker.Length);
	}
}

// A start in a second process, fed line by line; what it prints is collected.
public sealed class Peer : IDisposable
{
	readonly Process m_process;
	readonly List<string> m_lines = new List<string>();
	public string Prefs;

	public Peer(string prefs = null, params string[] args) : this(args, prefs, null) { }

	// The start inside a network namespace (ip netns exec).
	public static Peer Inside(string netns, string prefs, params string[] args) { return new Peer(args, prefs, netns); }

	Peer(string[] args, string prefs, string netns)
	{
		Prefs = prefs ?? GameRun.NewPrefs();
		var info = new ProcessStartInfo(netns == null ? "dotnet" : "ip") { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
		if (netns != null) foreach (string a in new[] { "netns", "exec", netns, "dotnet" }) info.ArgumentList.Add(a);
		foreach (string a in Command(args)) info.ArgumentList.Add(a);
		m_process = Process.Start(info);
		m_process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (m_lines) m_lines.Add(e.Data); };
		m_process.BeginOutputReadLine();
	}

	IEnumerable<string> Command(string[] args)
	{
		yield return Path.Combine(AppContext.BaseDirectory, "Game.dll");
		yield return "--prefs";
		yield return Prefs;
		foreach (string a in args) yield return a;
	}

	public void Send(params string[] lines) { foreach (string l in lines) m_process.StandardInput.WriteLine(l); m_process.StandardInput.Flush(); }

	public string Output { get { lock (m_lines) return string.Join("\n", m_lines); } }
	public int Mark { get { lock (m_lines) return m_lines.Count; } }

	// Waits until a line printed after the mark contains the text.
	public string WaitFor(string text, double seconds = 20, int mark = 0)
	{
		var clock = Stopwatch.StartNew();
		while (clock.Elapsed.TotalSeconds < seconds)
		{
			lock (m_lines)
				for (int i = mark; i < m_lines.Count; i++) if (m_lines[i].Contains(text)) return m_lines[i];
			Thread.Sleep(50);
		}
		throw new Xunit.Sdk.XunitException("peer did not print \"" + text + "\" in " + seconds + " s:\n" + Output);
	}

	// What the next `screen` shows, without the level line.
	public string Screen()
	{
		int mark = Mark;
		Send("screen");
		WaitFor("level ", 10, mark);
		lock (m_lines)
		{
			var shown = new List<string>();
			for (int i = mark; i < m_lines.Count && !m_lines[i].StartsWith("level "); i++) shown.Add(m_lines[i]);
			return string.Join("\n", shown);
		}
	}

	// Sends the lines and waits until the peer has applied them all.
	public void Do(params string[] lines)
	{
		// An unknown command is answered once the ones before it are done.
		string token = "sync-" + Guid.NewGuid().ToString("N");
		int mark = Mark;
		Send(lines);
		Send(token);
		WaitFor(token, 60, mark);
	}

	public void Dispose()
	{
		try { if (!m_process.HasExited) { Send("quit"); if (!m_process.WaitForExit(5000)) m_process.Kill(true); } } catch (Exception) { }
		m_process.Dispose();
	}
}
