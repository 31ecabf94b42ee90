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

	internal class Fresh : AssemblyLoadContext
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

	// Plays the script in a fresh copy of the game, frames stepped without waiting, and returns
	// what it printed.
	public static string Play(string script, string prefs = null, params string[] args)
	{
		var game = new Session(prefs, args);
		try { game.Do(script.Split('\n')); }
		finally { game.Dispose(); }
		return game.Output;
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

// A start in this process, in a fresh load of the game (its statics start anew), whose frames the
// test steps with a fixed delta; several sessions step together, so they can play over the network.
public sealed class Session : IDisposable
{
	const float Step = 1f / 60f;
	readonly Assembly m_engine;
	readonly object m_commands;
	readonly StringWriter m_output = new StringWriter();
	readonly MethodInfo m_apply, m_after, m_step;
	readonly PropertyInfo m_busy;
	readonly FieldInfo m_failed;
	public Session[] Others = new Session[0];

	public Session(string prefs = null, params string[] args)
	{
		var all = new List<string> { "--prefs", prefs ?? GameRun.NewPrefs() };
		all.AddRange(args);
		var fresh = new GameRun.Fresh();
		Assembly game = fresh.LoadFromAssemblyName(new AssemblyName("Game"));
		m_engine = fresh.LoadFromAssemblyName(new AssemblyName("UnityEngine"));
		m_commands = game.GetType("Program").GetMethod("Setup").Invoke(null, new object[] { all.ToArray(), m_output });
		Type commands = m_commands.GetType();
		m_apply = commands.GetMethod("Apply");
		m_after = commands.GetMethod("AfterFrame");
		m_busy = commands.GetProperty("Busy");
		m_failed = commands.GetField("Failed");
		m_step = m_engine.GetType("UnityEngine.Engine").GetMethod("Step");
	}

	public string Output { get { lock (m_output) return m_output.ToString(); } }
	bool Quit { get { return (bool)m_engine.GetType("UnityEngine.Engine").GetField("QuitRequested").GetValue(null); } }

	void Frame()
	{
		if (Quit) return;
		m_step.Invoke(null, new object[] { Step });
		m_after.Invoke(m_commands, new object[] { Step });
	}

	// Applies the lines one after the other, stepping this session and the others frame by frame.
	public void Do(params string[] lines)
	{
		foreach (string line in lines)
		{
			if (Quit) return;
			m_apply.Invoke(m_commands, new object[] { line });
			do
			{
				Frame();
				foreach (Session other in Others) other.Frame();
				if (Others.Length > 0) Thread.Sleep(4);
			}
			while ((bool)m_busy.GetValue(m_commands) && !Quit);
			object failed = m_failed.GetValue(m_commands);
			if (failed != null) throw new Xunit.Sdk.XunitException("failed: " + failed + "\n" + Output);
		}
	}

	// Steps until the text has been printed since the mark (a length of the output).
	public void WaitFor(string text, int mark = 0, double seconds = 20)
	{
		for (int frames = 0; !Output.Substring(mark).Contains(text); frames++)
		{
			if (frames > seconds * 60) throw new Xunit.Sdk.XunitException("\"" + text + "\" not printed in:\n" + Output);
			Do("wait 0.02");
		}
	}

	public string Screen()
	{
		int mark = Output.Length;
		Do("screen");
		string shown = Output.Substring(mark);
		return shown.Substring(0, shown.LastIndexOf("level "));
	}

	// The active objects of the scene whose name starts so, read between frames.
	List<object> Named(string prefix)
	{
		Type goType = m_engine.GetType("UnityEngine.GameObject");
		var found = (Array)m_engine.GetType("UnityEngine.Object").GetMethod("FindObjectsOfType", new[] { typeof(Type) }).Invoke(null, new object[] { goType });
		var list = new List<object>();
		foreach (object go in found)
			if (((string)goType.GetProperty("name").GetValue(go)).StartsWith(prefix)) list.Add(go);
		return list;
	}

	// Those objects as "name (x, y, z)".
	public List<string> Objects(string prefix)
	{
		Type goType = m_engine.GetType("UnityEngine.GameObject");
		var list = new List<string>();
		foreach (object go in Named(prefix))
		{
			object t = goType.GetProperty("transform").GetValue(go);
			list.Add(goType.GetProperty("name").GetValue(go) + " " + t.GetType().GetProperty("position").GetValue(t));
		}
		list.Sort(StringComparer.Ordinal);
		return list;
	}

	// The components of that type on those objects.
	public List<object> Components(string prefix, string component)
	{
		MethodInfo get = m_engine.GetType("UnityEngine.GameObject").GetMethod("GetComponent", new[] { typeof(string) });
		return Named(prefix).ConvertAll(go => get.Invoke(go, new object[] { component }));
	}

	// A field or property of a component of the object at that path (name/child/...), read between
	// frames, and first set to the value given.
	public object Value(string path, string component, string member, object set = null)
	{
		Type goType = m_engine.GetType("UnityEngine.GameObject");
		string[] parts = path.Split(new[] { '/' }, 2);
		object go = goType.GetMethod("Find").Invoke(null, new object[] { parts[0] });
		if (go == null) throw new Xunit.Sdk.XunitException("no object " + parts[0] + " in:\n" + string.Join("\n", Objects("")));
		if (parts.Length > 1)
		{
			object t = goType.GetProperty("transform").GetValue(go);
			t = t.GetType().GetMethod("Find").Invoke(t, new object[] { parts[1] });
			go = t.GetType().GetProperty("gameObject").GetValue(t);
		}
		object c = goType.GetMethod("GetComponent", new[] { typeof(string) }).Invoke(go, new object[] { component });
		const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		for (Type k = c.GetType(); k != null; k = k.BaseType)
		{
			FieldInfo f = k.GetField(member, all | BindingFlags.DeclaredOnly);
			if (f != null && set != null) f.SetValue(c, set);
			if (f != null) return f.GetValue(c);
			PropertyInfo p = k.GetProperty(member, all | BindingFlags.DeclaredOnly);
			if (p != null) return p.GetValue(c);
		}
		throw new Xunit.Sdk.XunitException("no " + member + " on " + component);
	}

	// Quits as the start does, closing its sockets.
	public void Dispose()
	{
		m_engine.GetType("UnityEngine.Engine").GetMethod("Broadcast").Invoke(null, new object[] { "OnApplicationQuit", null });
		m_engine.GetType("UnityEngine.Network").GetMethod("Disconnect", Type.EmptyTypes).Invoke(null, null);
	}

	// Sessions that step together.
	public static void Pair(params Session[] all)
	{
		foreach (Session s in all) s.Others = Array.FindAll(all, o => o != s);
	}
}
