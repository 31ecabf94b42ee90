// Stand-in for the FPS controller kit the player prefabs use (vp_FPController, vp_FPCamera,
// vp_FPInput, vp_FPPlayerEventHandler, vp_State): states by name, movement of the character
// controller by the input axes, and mouse look. The values a component is set up with are its
// Default state: switching a state off applies them again (the states carry no values of their own).
using System.Collections.Generic;
using UnityEngine;

public class vp_State
{
	public string Name;
	public bool Enabled;
	public vp_State(string name, bool enabled) { Name = name; Enabled = enabled; }
}

public class vp_Component : MonoBehaviour
{
	public List<vp_State> States = new List<vp_State>();
	protected vp_Component(params string[] names)
	{
		States.Add(new vp_State("Default", true));
		foreach (string n in names) States.Add(new vp_State(n, false));
	}

	public void SetState(string state, bool enabled = true, bool recursive = false, bool includeDisabled = false)
	{
		vp_State s = States.Find(x => x.Name == state);
		if (s == null) States.Add(s = new vp_State(state, enabled));
		s.Enabled = enabled;
		if (!enabled) ApplyDefault();
	}
	protected virtual void ApplyDefault() { }
	public bool StateEnabled(string state) { vp_State s = States.Find(x => x.Name == state); return s != null && s.Enabled; }
}

public class vp_Message<V>
{
	public System.Action<V> Listeners;
	public void Send(V value) { if (Listeners != null) Listeners(value); }
}

/// <summary>
/// Only HeadImpact is carried here, whereas the kit's event handler declares many player events.
/// </summary>
public class vp_FPPlayerEventHandler : MonoBehaviour
{
	public vp_Message<float> HeadImpact = new vp_Message<float>();
}

public class vp_FPInput : MonoBehaviour
{
	public bool ForceCursor;

	void Update()
	{
		vp_FPController controller = GetComponent<vp_FPController>();
		if (controller != null)
		{
			controller.InputMove = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));
			controller.SetState("Run", Input.GetButton("Run"));
		}
		vp_FPCamera cam = GetComponentInChildren<vp_FPCamera>();
		if (cam != null) cam.InputLook = new Vector2(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y"));
	}
}

/// <summary>
/// Moves only by walking, running and falling, with no jump or crouch, both of which the kit's
/// controller has.
/// </summary>
[RequireComponent(typeof(CharacterController))]
public class vp_FPController : vp_Component
{
	public float MotorSpeed = 4f;
	public float RunMultiplier = 1.75f;
	public float PhysicsWallBounce;
	public Vector2 InputMove;
	float m_slow, m_fall;
	bool m_grounded = true;
	Vector3 m_velocity;

	public vp_FPController() : base("Run", "Freeze", "CustomFreeze", "Dead", "Stunned", "Protection") { }

	public Vector3 Velocity { get { return m_velocity; } }
	public Vector3 SmoothPosition { get { return transform.position; } }
	public void PercentageSlow(float percentage) { m_slow = Mathf.Clamp01(percentage); }

	bool Frozen { get { return StateEnabled("Freeze") || StateEnabled("CustomFreeze") || StateEnabled("Dead") || StateEnabled("Stunned"); } }

	void FixedUpdate()
	{
		CharacterController cc = GetComponent<CharacterController>();
		if (cc == null || !cc.enabled) { m_velocity = Vector3.zero; return; }
		Vector3 wish = Vector3.zero;
		if (!Frozen)
		{
			wish = transform.right * InputMove.x + transform.forward * InputMove.y;
			wish.y = 0f;
			if (wish.sqrMagnitude > 1f) wish = wish.normalized;
			wish *= MotorSpeed * (StateEnabled("Run") ? RunMultiplier : 1f) * (1f - m_slow);
		}
		m_fall = m_grounded ? -0.1f : m_fall + Physics.gravity.y * Time.deltaTime;
		Vector3 before = transform.position;
		Vector3 motion = new Vector3(wish.x, m_fall, wish.z) * Time.deltaTime;
		CollisionFlags flags = cc.Move(motion);
		Vector3 moved = transform.position - before;
		m_velocity = moved / Time.deltaTime;
		if ((flags & CollisionFlags.Sides) != 0)
		{
			// The share of the move that went into the wall, from the axes it stopped: a head-on hit
			// keeps only the wall's bounce, a grazing one keeps nearly all the force.
			Vector2 want = new Vector2(motion.x, motion.z);
			Vector2 into = new Vector2(Mathf.Abs(moved.x - motion.x) > 1e-4f ? motion.x : 0f, Mathf.Abs(moved.z - motion.z) > 1e-4f ? motion.z : 0f);
			float share = want.magnitude > 0f ? Mathf.Clamp01(into.magnitude / want.magnitude) : 0f;
			m_velocity = wish;
			SendMessage("CheckWallCollisions", 1f - (1f - PhysicsWallBounce) * share, SendMessageOptions.DontRequireReceiver);
			m_velocity = moved / Time.deltaTime;
		}
		bool landed = (flags & CollisionFlags.Below) != 0;
		if (landed && !m_grounded) SendMessage("CheckJumpReception", SendMessageOptions.DontRequireReceiver);
		m_grounded = landed;
		if (landed) m_fall = 0f;
	}
}

/// <summary>
/// Only turns with the mouse, keeping pitch within 80 degrees up or down; the kit's camera also has
/// bob, shake and springs.
/// </summary>
public class vp_FPCamera : vp_Component
{
	public Vector2 MouseSensitivity = new Vector2(5f, 5f);
	public float Pitch;
	public float Yaw;
	public Vector2 InputLook;
	Vector2 m_defaultSensitivity;

	public vp_FPCamera() : base("Freeze", "Strangling", "Stunned", "Protection", "LookBehind", "Dead") { }

	void Awake() { m_defaultSensitivity = MouseSensitivity; }
	protected override void ApplyDefault() { MouseSensitivity = m_defaultSensitivity; }

	void Start() { if (transform.parent != null) Yaw = transform.parent.eulerAngles.y; }

	void Update()
	{
		if (!StateEnabled("Freeze") && !StateEnabled("Dead") && !StateEnabled("Strangling"))
		{
			Yaw += InputLook.x * MouseSensitivity.x;
			Pitch = Mathf.Clamp(Pitch + InputLook.y * MouseSensitivity.y, -80f, 80f);
		}
		InputLook = Vector2.zero;
		if (transform.parent != null) transform.parent.rotation = Quaternion.Euler(0f, Yaw, 0f);
		transform.localRotation = Quaternion.Euler(-Pitch, 0f, 0f);
	}
}
