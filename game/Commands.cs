// The start's typed commands, one a line, applied between frames; see the README for the list.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// Lines go in through Apply, and the driver calls AfterFrame once per frame; Busy stays true while
/// a wait, an until or a frame countdown is pending, so the next line should be held back until it
/// turns false.
/// </summary>
public class Commands
{
	readonly TextWriter m_output;
	/// <summary>
	/// Lines reported through Saw, read only by a pending until; every access takes a lock on the
	/// list.
	/// </summary>
	readonly List<string> m_seen = new List<string>();
	/// <summary>
	/// Seconds left, used both by wait and as the time limit of until.
	/// </summary>
	float m_waitLeft;
	/// <summary>
	/// Non-null exactly while an until is pending.
	/// </summary>
	string m_untilText;
	/// <summary>
	/// Frames to let pass after an input so the GUI can react; clicks, types, slides and presses
	/// set it to 2.
	/// </summary>
	int m_framesLeft;
	/// <summary>
	/// Set to "until &lt;text&gt;" when an until runs out of time; nothing here clears it.
	/// </summary>
	public string Failed;

	public Commands(TextWriter output) { m_output = output; }

	public bool Busy { get { return m_waitLeft > 0f || m_untilText != null || m_framesLeft > 0; } }

	public void Saw(string line) { lock (m_seen) m_seen.Add(line); }

	void Print(string line) { lock (m_output) m_output.WriteLine(line); }

	/// <summary>
	/// The invariant culture makes "0.5" parse the same under any locale; bad text throws
	/// FormatException, which Apply reports.
	/// </summary>
	static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	/// <summary>
	/// The first word is the verb, the trimmed remainder is rest, and words is rest split on
	/// spaces; for example, "goto 1 2 3" gives the verb goto and the words 1, 2 and 3.
	/// </summary>
	public void Apply(string line)
	{
		line = line.Trim();
		if (line.Length == 0 || line.StartsWith("//")) return;
		int space = line.IndexOf(' ');
		string verb = space < 0 ? line : line.Substring(0, space);
		string rest = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
		string[] words = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		try
		{
			switch (verb)
			{
				case "screen": Screen(); break;
				case "click": Click(rest); break;
				case "type":
				{
					// The first word is the target and the remainder is typed verbatim, spaces
					// included: "type name Bob Smith" types "Bob Smith" into "name".
					int at = rest.IndexOf(' ');
					string target = at < 0 ? rest : rest.Substring(0, at);
					GUI.Type(target, at < 0 ? string.Empty : rest.Substring(at + 1));
					m_framesLeft = 2;
					break;
				}
				// Both "#3 0.5" and "3 0.5" address record 3.
				case "slide": GUI.Slide(int.Parse(words[0].TrimStart('#'), CultureInfo.InvariantCulture), Number(words[1])); m_framesLeft = 2; break;
				case "press": Input.Press(rest); m_framesLeft = 2; break;
				case "hold": Input.Hold(rest); break;
				case "release": Input.Release(rest); break;
				// The axis name may contain spaces and the value is the last word: "axis Mouse X
				// 0.5" sets "Mouse X" to 0.5. With no space, Substring gets -1 and throws an
				// ArgumentException subclass, which is reported.
				case "axis": Input.SetAxis(rest.Substring(0, rest.LastIndexOf(' ')), Number(words[words.Length - 1])); break;
				case "wait": m_waitLeft = Number(rest); break;
				case "until":
				{
					// The text is everything before the last space and the last word is the time
					// limit: "until Ready 10" waits up to 10 s for "Ready".
					int at = rest.LastIndexOf(' ');
					m_untilText = rest.Substring(0, at);
					m_waitLeft = Number(rest.Substring(at + 1));
					// Clearing the list means only lines seen after this command can satisfy it.
					lock (m_seen) m_seen.Clear();
					break;
				}
				case "where": Where(); break;
				case "goto": Player().transform.position = new Vector3(Number(words[0]), Number(words[1]), Number(words[2])); break;
				case "face": Face(Number(rest)); break;
				case "quit": Application.Quit(); break;
				default: Print("unknown command: " + verb); break;
			}
		}
		catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException || e is NullReferenceException)
		{
			Print("cannot " + line + ": " + e.Message);
		}
	}

	/// <summary>
	/// Decrements the frame countdown first. A pending until takes over the timer and returns
	/// early, so m_waitLeft is never decremented twice in one frame.
	/// </summary>
	public void AfterFrame(float step)
	{
		if (m_framesLeft > 0) m_framesLeft--;
		if (m_untilText != null)
		{
			// The text may appear either in the last GUI pass or in a line passed to Saw.
			bool seen = GUI.LastPass.Exists(r => r.text.Contains(m_untilText));
			lock (m_seen) seen |= m_seen.Exists(l => l.Contains(m_untilText));
			if (seen) { m_untilText = null; m_waitLeft = 0f; return; }
			m_waitLeft -= step;
			// On timeout the text is cleared and the timer is already at or below zero, so Busy
			// ends.
			if (m_waitLeft <= 0f)
			{
				Failed = "until " + m_untilText;
				Print("failed: \"" + m_untilText + "\" not seen in time");
				m_untilText = null;
			}
			return;
		}
		if (m_waitLeft > 0f) m_waitLeft -= step;
	}

	void Screen()
	{
		List<GuiRecord> pass = GUI.LastPass;
		// These indexes are the ones that "click #n" and "slide #n" use.
		for (int i = 0; i < pass.Count; i++) Print("#" + i + " " + pass[i]);
		foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(GUIElement)))
		{
			if (!((GUIElement)o).enabled) continue;
			GUITexture tex = o as GUITexture;
			if (tex != null && tex.pixelInset.width > 0f && tex.texture != null)
				Print("hud texture " + tex.texture.name + string.Format(CultureInfo.InvariantCulture, " at ({0:0},{1:0} {2:0}x{3:0}) alpha {4:0.##}", tex.pixelInset.x, tex.pixelInset.y, tex.pixelInset.width, tex.pixelInset.height, tex.color.a));
			GUIText text = o as GUIText;
			if (text != null && text.text.Length > 0) Print("hud text \"" + text.text + "\"");
		}
		Print("level " + Application.loadedLevel);
	}

	/// <summary>
	/// "#n" clicks record n of any kind, and an index out of range throws and is reported.
	/// Otherwise only Buttons and Toggles are tried, first by exact text, then ignoring case, then
	/// by substring: "click start" finds "Start" before a "Restart".
	/// </summary>
	void Click(string what)
	{
		List<GuiRecord> pass = GUI.LastPass;
		GuiRecord target = null;
		if (what.StartsWith("#")) target = pass[int.Parse(what.Substring(1), CultureInfo.InvariantCulture)];
		else
		{
			Predicate<GuiRecord> clickable = r => r.kind == "Button" || r.kind == "Toggle";
			target = pass.Find(r => clickable(r) && r.text == what)
				?? pass.Find(r => clickable(r) && string.Equals(r.text, what, StringComparison.OrdinalIgnoreCase))
				?? pass.Find(r => clickable(r) && r.text.IndexOf(what, StringComparison.OrdinalIgnoreCase) >= 0);
		}
		if (target == null) { Print("nothing to click: " + what); return; }
		GUI.Click(target.rect.center);
		m_framesLeft = 2;
	}

	static GameObject Player()
	{
		return GameObject.FindGameObjectWithTag("Player");
	}

	void Where()
	{
		GameObject player = Player();
		if (player == null) { Print("no player"); return; }
		// A missing Life or PlayerScript prints life 0 and key "no".
		Life life = player.GetComponent<Life>();
		PlayerScript script = player.GetComponent<PlayerScript>();
		Vector3 p = player.transform.position;
		Print(string.Format(CultureInfo.InvariantCulture, "at ({0:0.00}, {1:0.00}, {2:0.00}) heading {3:0} life {4:0.#} key {5}",
			p.x, p.y, p.z, player.transform.eulerAngles.y, life != null ? life.currentPV : 0f, script != null && script.GotKey() ? "yes" : "no"));
	}

	static void Face(float degrees)
	{
		// With no player this throws NullReferenceException, which Apply reports; both the camera
		// yaw and the root rotation are set.
		GameObject player = Player();
		vp_FPCamera cam = player.GetComponentInChildren<vp_FPCamera>();
		if (cam != null) cam.Yaw = degrees;
		player.transform.rotation = Quaternion.Euler(0f, degrees, 0f);
	}
}
