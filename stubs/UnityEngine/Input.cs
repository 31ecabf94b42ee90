// Part of the engine stand-in (namespace UnityEngine): input state that the start sets from typed
// commands. Buttons, keys and mouse buttons share one table of names, lower case.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow, F1 = 282,
		RightShift = 303, LeftShift, RightControl, LeftControl,
		Mouse0 = 323, Mouse1, Mouse2
	}

	public static class Input
	{
		static readonly HashSet<string> s_held = new HashSet<string>();
		static readonly HashSet<string> s_down = new HashSet<string>();
		static readonly HashSet<string> s_up = new HashSet<string>();
		static readonly HashSet<string> s_releaseNext = new HashSet<string>();
		static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();

		// Host side: the start's press, hold, release and axis commands.
		public static void Press(string name) { Hold(name); s_releaseNext.Add(name.ToLowerInvariant()); }
		public static void Hold(string name)
		{
			string n = name.ToLowerInvariant();
			if (s_held.Add(n)) s_down.Add(n);
		}
		public static void Release(string name)
		{
			string n = name.ToLowerInvariant();
			if (s_held.Remove(n)) s_up.Add(n);
		}
		public static void SetAxis(string name, float value) { s_axes[name.ToLowerInvariant()] = value; }

		// Called at the end of each frame: down and up last one frame; a press lets go after it.
		internal static void EndFrame()
		{
			s_down.Clear();
			s_up.Clear();
			foreach (string n in s_releaseNext) Release(n);
			s_releaseNext.Clear();
		}

		internal static KeyCode KeyDownThisFrame()
		{
			foreach (string n in s_down)
			{
				KeyCode k;
				if (!n.StartsWith("mouse") && Enum.TryParse(n, true, out k)) return k;
			}
			return KeyCode.None;
		}

		static string Name(KeyCode key) { return key.ToString().ToLowerInvariant(); }

		public static bool GetButton(string name) { return s_held.Contains(name.ToLowerInvariant()); }
		public static bool GetButtonDown(string name) { return s_down.Contains(name.ToLowerInvariant()); }
		public static bool GetButtonUp(string name) { return s_up.Contains(name.ToLowerInvariant()); }
		public static bool GetKey(string name) { return GetButton(name); }
		public static bool GetKey(KeyCode key) { return s_held.Contains(Name(key)); }
		public static bool GetKeyDown(string name) { return GetButtonDown(name); }
		public static bool GetKeyDown(KeyCode key) { return s_down.Contains(Name(key)); }
		public static bool GetMouseButtonDown(int button) { return s_down.Contains("mouse" + button); }
		public static bool anyKey { get { return s_held.Count > 0; } }
		public static bool anyKeyDown { get { return s_down.Count > 0; } }

		// An axis set by the start keeps its value; a button axis reads 1 while held.
		public static float GetAxis(string name)
		{
			float v;
			if (s_axes.TryGetValue(name.ToLowerInvariant(), out v)) return v;
			return GetButton(name) ? 1f : 0f;
		}
	}
}
