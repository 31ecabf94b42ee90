// Part of the engine stand-in (namespace UnityEngine): immediate-mode GUI. Each pass records what
// it draws; a click, a typed text or a slider value set by the start is taken by the control it
// lands on in the next pass.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum EventType { MouseDown = 0, MouseUp = 1, MouseDrag = 3, KeyDown = 4, KeyUp = 5, Repaint = 7, Layout = 8, Used = 12, keyDown = 4, keyUp = 5, repaint = 7 }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class Event
	{
		public EventType type;
		public KeyCode keyCode;
		public static Event current;
	}

	[Serializable]
	public class GUIStyle
	{
		public string name = string.Empty;
		public int fontSize;
		public GUIStyle() { }
		public GUIStyle(string name, int fontSize) { this.name = name; this.fontSize = fontSize; }
		public static implicit operator GUIStyle(string name)
		{
			GUIStyle s = GUI.skin.FindStyle(name);
			if (s == null) Debug.LogError("Unable to find style '" + name + "' in skin '" + GUI.skin.name + "'");
			return s ?? new GUIStyle(name, 0);
		}
	}

	public class GUISkin : Object
	{
		public GUIStyle box = new GUIStyle("box", 12);
		public GUIStyle button = new GUIStyle("button", 12);
		public GUIStyle label = new GUIStyle("label", 12);
		public GUIStyle textField = new GUIStyle("textfield", 12);
		public GUIStyle toggle = new GUIStyle("toggle", 12);
		public GUIStyle[] customStyles = new GUIStyle[0];
		public GUIStyle FindStyle(string styleName)
		{
			foreach (GUIStyle s in new[] { box, button, label, textField, toggle })
				if (string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase)) return s;
			foreach (GUIStyle s in customStyles)
				if (s != null && string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase)) return s;
			return null;
		}
	}

	public class GUIContent
	{
		public string text = string.Empty;
		public Texture image;
		public GUIContent() { }
		public GUIContent(string text) { this.text = text; }
		public GUIContent(Texture image) { this.image = image; }
		public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
	}

	// One control or drawing of a GUI pass, in screen coordinates.
	public class GuiRecord
	{
		public string kind, text, style, control;
		public Rect rect;
		public override string ToString()
		{
			return kind + " \"" + text + "\"" + (string.IsNullOrEmpty(style) ? "" : " style=" + style)
				+ (string.IsNullOrEmpty(control) ? "" : " name=" + control)
				+ string.Format(" at ({0:0},{1:0} {2:0}x{3:0})", rect.x, rect.y, rect.width, rect.height);
		}
	}

	public static class GUI
	{
		static GUISkin s_skin;
		static readonly GUISkin s_defaultSkin = new GUISkin { name = "default" };
		public static Color color = Color.white;
		public static bool enabled = true;
		public static Matrix4x4 matrix = Matrix4x4.identity;
		static MonoBehaviour s_current;
		static Vector2 s_offset;
		static readonly Stack<Vector2> s_offsets = new Stack<Vector2>();
		static string s_nextName;
		static string s_focused = string.Empty;

		// What the last pass drew, and what the start has set for the next pass.
		public static List<GuiRecord> LastPass = new List<GuiRecord>();
		static List<GuiRecord> s_pass = new List<GuiRecord>();
		static Vector2? s_click;
		static string s_typeTarget, s_typeText;
		static int s_slideIndex = -1;
		static float s_slideValue;

		public static GUISkin skin { get { return s_skin ?? s_defaultSkin; } set { s_skin = value; } }
		public static int depth
		{
			get { return s_current != null ? s_current.m_guiDepth : 0; }
			set { if (s_current != null) s_current.m_guiDepth = value; }
		}

		public static void Click(Vector2 point) { s_click = point; }
		public static void Type(string target, string text) { s_typeTarget = target; s_typeText = text; }
		public static void Slide(int index, float value) { s_slideIndex = index; s_slideValue = value; }

		internal static void Pass(List<MonoBehaviour> scripts)
		{
			KeyCode key = Input.KeyDownThisFrame();
			// Each drawing script's OnGUI runs once per frame with a single event: KeyDown if a
			// key went down this frame, Repaint otherwise. Unity calls OnGUI several times a
			// frame, for a Layout and a Repaint event and once per input event.
			Event.current = new Event { type = key != KeyCode.None ? EventType.KeyDown : EventType.Repaint, keyCode = key };
			s_pass = new List<GuiRecord>();
			// Higher depth first; a stable sort keeps the scene's order among equals.
			var drawing = scripts.Where(mb => Component.FindMethod(mb.GetType(), "OnGUI") != null).OrderByDescending(mb => mb.m_guiDepth).ToList();
			foreach (MonoBehaviour mb in drawing)
			{
				if (!mb.m_enabled || mb.m_destroyed || !mb.gameObject.activeInHierarchy) continue;
				s_current = mb;
				s_offset = Vector2.zero;
				s_offsets.Clear();
				matrix = Matrix4x4.identity;
				color = Color.white;
				mb.Message("OnGUI");
			}
			s_current = null;
			LastPass = s_pass;
			s_click = null;
			s_slideIndex = -1;
			s_typeTarget = null;
		}

		static GuiRecord Record(string kind, Rect r, string text, GUIStyle style)
		{
			// Only the scroll-view and area offset is added. GUI.matrix and GUI.color are never
			// applied, so a rect turned with RotateAroundPivot is recorded unrotated, whereas
			// Unity draws through the matrix.
			r.x += s_offset.x; r.y += s_offset.y;
			var rec = new GuiRecord { kind = kind, rect = r, text = text ?? string.Empty, style = style != null ? style.name : null, control = s_nextName };
			s_nextName = null;
			s_pass.Add(rec);
			return rec;
		}

		static bool Clicked(GuiRecord rec)
		{
			if (!s_click.HasValue || !enabled || !rec.rect.Contains(s_click.Value)) return false;
			s_click = null;
			return true;
		}

		public static bool Button(Rect position, string text) { return Button(position, new GUIContent(text), skin.button); }
		public static bool Button(Rect position, string text, GUIStyle style) { return Button(position, new GUIContent(text), style); }
		public static bool Button(Rect position, GUIContent content) { return Button(position, content, skin.button); }
		public static bool Button(Rect position, GUIContent content, GUIStyle style)
		{
			return Clicked(Record("Button", position, content.text, style));
		}
		public static bool Toggle(Rect position, bool value, string text) { return Toggle(position, value, text, skin.toggle); }
		public static bool Toggle(Rect position, bool value, string text, GUIStyle style)
		{
			GuiRecord rec = Record("Toggle", position, text + (value ? " [x]" : " [ ]"), style);
			return Clicked(rec) ? !value : value;
		}
		public static void Label(Rect position, string text) { Record("Label", position, text, skin.label); }
		public static void Label(Rect position, string text, GUIStyle style) { Record("Label", position, text, style); }
		public static void Label(Rect position, GUIContent content) { Record("Label", position, content.text, skin.label); }
		public static void Box(Rect position, string text) { Record("Box", position, text, skin.box); }
		public static void Box(Rect position, string text, GUIStyle style) { Record("Box", position, text, style); }
		public static void DrawTexture(Rect position, Texture image)
		{
			Record("Texture", position, image != null ? image.name : "(none)", null);
		}
		public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords)
		{
			Record("Texture", position, (image != null ? image.name : "(none)") + string.Format(" uv {0:0.##}x{1:0.##}", texCoords.width, texCoords.height), null);
		}

		public static string TextField(Rect position, string text) { return TextField(position, text, skin.textField); }
		/// <summary>
		/// maxLength is ignored here. Unity keeps the text to at most that many characters.
		/// </summary>
		public static string TextField(Rect position, string text, int maxLength) { return TextField(position, text, skin.textField); }
		public static string TextField(Rect position, string text, GUIStyle style)
		{
			string controlName = s_nextName;
			int index = s_pass.Count;
			if (s_typeTarget != null && (s_typeTarget == controlName || s_typeTarget == "#" + index))
			{
				text = s_typeText;
				s_typeTarget = null;
				s_focused = controlName ?? string.Empty;
			}
			Record("TextField", position, text, style);
			return text;
		}

		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
		{
			int index = s_pass.Count;
			if (index == s_slideIndex)
			{
				value = Mathf.Clamp(s_slideValue, Mathf.Min(leftValue, rightValue), Mathf.Max(leftValue, rightValue));
				s_slideIndex = -1;
			}
			Record("Slider", position, value.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + " of " + leftValue + ".." + rightValue, null);
			return value;
		}

		/// <summary>
		/// Controls inside are only shifted by the offset. No scrollbars are drawn, and nothing
		/// outside position is clipped or kept from clicks, whereas Unity clips both drawing and
		/// input to position.
		/// </summary>
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
		{
			float maxX = Mathf.Max(0f, viewRect.width - position.width), maxY = Mathf.Max(0f, viewRect.height - position.height);
			scrollPosition = new Vector2(Mathf.Clamp(scrollPosition.x, 0f, maxX), Mathf.Clamp(scrollPosition.y, 0f, maxY));
			s_offsets.Push(s_offset);
			s_offset = new Vector2(s_offset.x + position.x - scrollPosition.x, s_offset.y + position.y - scrollPosition.y);
			return scrollPosition;
		}
		public static void EndScrollView() { s_offset = s_offsets.Count > 0 ? s_offsets.Pop() : Vector2.zero; }

		public static void SetNextControlName(string name) { s_nextName = name; }
		/// <summary>
		/// Only the name is stored, and keyboardControl is left unchanged. In Unity, focusing a
		/// control sets keyboardControl to that control's id.
		/// </summary>
		public static void FocusControl(string name) { s_focused = name ?? string.Empty; }
		public static string GetNameOfFocusedControl() { return s_focused; }

		internal static void BeginArea(Rect r) { s_offsets.Push(s_offset); s_offset = new Vector2(s_offset.x + r.x, s_offset.y + r.y); GUILayoutUtility.s_cursor = 0f; GUILayoutUtility.s_width = r.width; }
		internal static void EndArea() { s_offset = s_offsets.Count > 0 ? s_offsets.Pop() : Vector2.zero; }
	}

	public static class GUILayout
	{
		public static void BeginArea(Rect screenRect) { GUI.BeginArea(screenRect); }
		public static void EndArea() { GUI.EndArea(); }
	}

	public static class GUILayoutUtility
	{
		internal static float s_cursor, s_width;
		// Rows are stacked down the area, each as high as its style's font asks for.
		public static Rect GetRect(GUIContent content, GUIStyle style)
		{
			float h = Mathf.Round((style != null && style.fontSize > 0 ? style.fontSize : 12) * 1.3f);
			var r = new Rect(0f, s_cursor, s_width, h);
			s_cursor += h;
			return r;
		}
	}

	public static class GUIUtility
	{
		public static int keyboardControl;
		static readonly Dictionary<KeyValuePair<Type, int>, object> s_states = new Dictionary<KeyValuePair<Type, int>, object>();
		public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
		{
			Vector3 p = new Vector3(pivotPoint.x, pivotPoint.y, 0f);
			GUI.matrix = Matrix4x4.TRS(p, Quaternion.Euler(0f, 0f, angle), Vector3.one) * Matrix4x4.TRS(-p, Quaternion.identity, Vector3.one) * GUI.matrix;
		}
		public static object GetStateObject(Type t, int controlID)
		{
			object o;
			var key = new KeyValuePair<Type, int>(t, controlID);
			if (!s_states.TryGetValue(key, out o)) s_states[key] = o = Activator.CreateInstance(t);
			return o;
		}
	}

	public class TextEditor
	{
		public int pos, selectPos;
		public string content = string.Empty;
		public void SelectAll() { pos = 0; selectPos = content.Length; }
		public void SelectNone() { selectPos = pos; }
	}
}
