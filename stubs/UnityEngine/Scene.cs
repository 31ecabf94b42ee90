// Part of the engine stand-in (namespace UnityEngine): scene parts with plain state: audio,
// animator, light, camera, renderers, textures and movies, HUD textures and texts, cloth, layers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length;
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, length = (float)lengthSamples / frequency };
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		[NonSerialized] float m_start = -1f, m_end = -1f;

		public bool isPlaying
		{
			get
			{
				if (m_start < 0f || !enabled || Time.time < m_start) return m_start >= 0f && Time.time < m_start;
				return loop || Time.time < m_end;
			}
		}
		public void Play() { PlayDelayed(0f); }
		public void PlayDelayed(float delay)
		{
			m_start = Time.time + delay;
			m_end = m_start + (clip != null ? clip.length : 0f);
			// Unlike Unity, which prints nothing, this stub logs a "sound: " line with the clip
			// name and any delay, and the tests read the sound order from these lines.
			Engine.Print("sound: " + (clip != null ? clip.name : "(none)") + (delay > 0f ? " after " + delay + " s" : ""));
		}
		public void PlayOneShot(AudioClip oneShot)
		{
			Engine.Print("sound: " + (oneShot != null ? oneShot.name : "(none)"));
		}
		/// <summary>
		/// The volume scale is dropped here, while Unity multiplies the one-shot's volume by it.
		/// </summary>
		public void PlayOneShot(AudioClip oneShot, float volumeScale) { PlayOneShot(oneShot); }
		public void Stop() { m_start = m_end = -1f; }
	}

	public class AudioListenerComponent : Behaviour { }

	public struct AnimatorStateInfo
	{
		public int nameHash;
		public float normalizedTime;
	}

	public class Animator : Behaviour
	{
		[NonSerialized] readonly Dictionary<string, object> m_params = new Dictionary<string, object>();
		[NonSerialized] readonly List<string> m_triggers = new List<string>();
		public void SetFloat(string name, float value) { m_params[name] = value; }
		public void SetBool(string name, bool value) { m_params[name] = value; }
		public void SetTrigger(string name) { m_triggers.Add(name); }
		public float GetFloat(string name) { object v; return m_params.TryGetValue(name, out v) && v is float ? (float)v : 0f; }
		public bool GetBool(string name) { object v; return m_params.TryGetValue(name, out v) && v is bool && (bool)v; }
		public IList<string> triggers { get { return m_triggers; } }
		/// <summary>
		/// This stub always returns a default state with hash 0 and normalized time 0 for any
		/// layer, while Unity reports the state the animator is actually in.
		/// </summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
	}

	public enum LightType { Spot, Directional, Point }

	public class Light : Behaviour
	{
		public float intensity = 1f;
		public float range = 10f;
		public Color color = Color.white;
		public Texture cookie;
		public LightType type = LightType.Point;
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float aspect { get { return (float)Screen.width / Screen.height; } }
		public static Camera main
		{
			get
			{
				foreach (Object o in FindObjectsOfType(typeof(Camera)))
				{
					Camera c = (Camera)o;
					if (c.enabled && c.gameObject.tag == "MainCamera") return c;
				}
				return null;
			}
		}
	}

	public class Shader : Object
	{
		/// <summary>
		/// This stub makes a new shader for any name, while Unity's Find gives null for a shader it
		/// cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public Shader shader;
		public Texture mainTexture;
		[NonSerialized] readonly Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();
		public Material() { }
		public Material(Material source) { color = source.color; shader = source.shader; mainTexture = source.mainTexture; }
		public void SetTexture(string propertyName, Texture texture) { m_textures[propertyName] = texture; if (propertyName == "_MainTex") mainTexture = texture; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		[NonSerialized] Material m_material;
		// Each renderer gets its own copy of the shared material on first use, as in the engine.
		public Material material
		{
			get
			{
				if (m_material == null) m_material = sharedMaterial != null ? new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" } : new Material { name = "Default-Diffuse (Instance)" };
				return m_material;
			}
			set { m_material = value; }
		}
		public Bounds bounds
		{
			get
			{
				MeshFilter f = GetComponent<MeshFilter>();
				Vector3 size = f != null && f.mesh != null ? f.mesh.size : Vector3.one;
				// Unity gives the world box around the rotated mesh, while this stub ignores
				// rotation: the mesh size (one unit without a mesh) times the lossy scale, centred
				// on the transform's position.
				return new Bounds(transform.position, Vector3.Scale(size, transform.lossyScale));
			}
		}
	}
	public class MeshRenderer : Renderer { }

	public class Mesh : Object { public Vector3 size = Vector3.one; }
	public class MeshFilter : Component { public Mesh mesh; }

	public class LightmapData { public Texture2D lightmapFar, lightmapNear; }

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}
	public class Texture2D : Texture
	{
		[NonSerialized] Color[] m_pixels;
		Texture2D() { }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public void SetPixels(Color[] colors) { m_pixels = colors; }
		public void Apply() { }
	}
	public class Texture3D : Texture { }

	public class MovieTexture : Texture
	{
		public float duration;
		public bool loop;
		[NonSerialized] float m_start = -1f;
		MovieTexture() { }
		public MovieTexture(string name, float duration) { this.name = name; this.duration = duration; width = 1920; height = 1080; }
		public bool isPlaying { get { return m_start >= 0f && (loop || Time.time < m_start + duration); } }
		public void Play() { if (!isPlaying) { m_start = Time.time; Engine.Print("movie: " + name); } }
		public void Stop() { m_start = -1f; }
		/// <summary>
		/// Unlike Unity, where Pause keeps the play position, this stub clears the start time as
		/// Stop does, so the next Play starts from the beginning.
		/// </summary>
		public void Pause() { m_start = -1f; }
	}

	public class GUIElement : Behaviour { }

	public class GUITexture : GUIElement
	{
		public Texture texture;
		public Rect pixelInset;
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
	}

	public class Font : Object { }

	public class GUIText : GUIElement
	{
		public string text = string.Empty;
		public Font font;
		public int fontSize;
		public TextAnchor anchor;
		public Vector2 pixelOffset;
		public Color color = Color.white;
		// About half a font size a character wide and one font size high.
		public Rect GetScreenRect()
		{
			float size = fontSize > 0 ? fontSize : 16;
			return new Rect(pixelOffset.x, pixelOffset.y, text.Length * size * 0.5f, size);
		}
	}

	public class TextMesh : Component
	{
		public string text = string.Empty;
	}

	public class InteractiveCloth : Component
	{
		public float pressure;
	}

	public struct LayerMask
	{
		int m_Mask;
		public int value { get { return m_Mask; } set { m_Mask = value; } }
		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { return new LayerMask { m_Mask = intVal }; }

		// The layer table of the project, set by the start.
		public static string[] layers = new string[32];
		public static int NameToLayer(string layerName)
		{
			for (int i = 0; i < layers.Length; i++) if (layers[i] == layerName) return i;
			return -1;
		}
	}

	public static class GeometryUtility
	{
		// Left, right, bottom, top, near and far planes of the camera's view, facing inwards.
		public static Plane[] CalculateFrustumPlanes(Camera camera)
		{
			Transform t = camera.transform;
			Vector3 pos = t.position, fwd = t.forward, up = t.up, right = t.right;
			float halfV = camera.fieldOfView * 0.5f * Mathf.Deg2Rad;
			float halfH = Mathf.Atan(Mathf.Tan(halfV) * camera.aspect);
			Vector3 leftN = Quaternion.AngleAxis(-(90f - halfH * Mathf.Rad2Deg), up) * -right;
			Vector3 rightN = Quaternion.AngleAxis(90f - halfH * Mathf.Rad2Deg, up) * right;
			Vector3 bottomN = Quaternion.AngleAxis(90f - halfV * Mathf.Rad2Deg, right) * -up;
			Vector3 topN = Quaternion.AngleAxis(-(90f - halfV * Mathf.Rad2Deg), right) * up;
			return new[]
			{
				new Plane(InwardOf(leftN, fwd), pos), new Plane(InwardOf(rightN, fwd), pos),
				new Plane(InwardOf(bottomN, fwd), pos), new Plane(InwardOf(topN, fwd), pos),
				new Plane(fwd, pos + fwd * camera.nearClipPlane), new Plane(-fwd, pos + fwd * camera.farClipPlane),
			};
		}
		static Vector3 InwardOf(Vector3 n, Vector3 fwd) { return Vector3.Dot(n, fwd) < 0f ? -n : n; }

		public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
		{
			foreach (Plane p in planes)
			{
				Vector3 n = p.normal, c = bounds.center, e = bounds.extents;
				float r = e.x * Mathf.Abs(n.x) + e.y * Mathf.Abs(n.y) + e.z * Mathf.Abs(n.z);
				if (p.GetDistanceToPoint(c) + r < 0f) return false;
			}
			return true;
		}
	}
}
