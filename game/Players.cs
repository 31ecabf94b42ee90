// The player prefabs that client.SpawnPlayer instantiates: the strangler and five youngs (one per
// avatar, differing only in name and colour), built from the game's scripts with blank placeholder art.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The prefabs are built once inside Engine.Assets; a non-null s_strangler marks them done.
/// </summary>
public static class Players
{
	static Transform s_strangler;
	static Transform[] s_youngs;

	public static void Assign(client menuClient)
	{
		Prefabs();
		menuClient.m_strangler = s_strangler;
		menuClient.m_youngs = s_youngs;
	}

	// The prefabs, for the start to register by name for Network.Instantiate.
	public static List<GameObject> All()
	{
		Prefabs();
		// The strangler comes first, then Young1 to Young5 in order.
		var all = new List<GameObject> { s_strangler.gameObject };
		foreach (Transform young in s_youngs) all.Add(young.gameObject);
		return all;
	}

	static void Prefabs()
	{
		if (s_strangler != null) return;
		Engine.Assets(() =>
		{
			// Both stains are shared by every player prefab.
			Transform[] stains = new Transform[2];
			for (int i = 0; i < stains.Length; i++)
			{
				var stain = new GameObject("BloodStain" + i);
				stain.AddComponent<MeshRenderer>();
				stain.AddComponent<bloodstainScript>();
				stains[i] = stain.transform;
			}
			var fist = new GameObject("Fist");
			fist.AddComponent<FistScript>();
			// The fist model becomes the strangler's protection prefab.
			Manor.Box(fist, new Vector3(0.6f, 0.6f, 0.3f), Vector3.zero);
			s_strangler = Strangler(Player("Strangler", "Strangler", new Color(0.3f, 0.1f, 0.1f), stains), fist).transform;
			Color[] colours = { Color.red, Color.green, Color.blue, Color.yellow, Color.cyan };
			s_youngs = new Transform[colours.Length];
			// The number of youngs follows the colours array.
			for (int i = 0; i < colours.Length; i++) s_youngs[i] = Young(Player("Young" + (i + 1), "Young", colours[i], stains)).transform;
		});
	}

	/// <summary>
	/// The rig all players share; the tag decides the role and the name of tagged assets, and only
	/// the strangler heals.
	/// </summary>
	static GameObject Player(string name, string tag, Color colour, Transform[] stains)
	{
		bool strangler = tag == "Strangler";
		var root = new GameObject(name) { tag = tag };
		CharacterController controller = root.AddComponent<CharacterController>();
		controller.radius = 0.4f;
		controller.height = 1.8f;
		// A centre of 0.9 with a height of 1.8 puts the capsule's bottom at the root's y 0, on a
		// floor's top.
		controller.center = new Vector3(0f, 0.9f, 0f);
		root.AddComponent<NetworkView>();
		root.AddComponent<vp_FPController>();
		root.AddComponent<vp_FPInput>();
		root.AddComponent<vp_FPPlayerEventHandler>();
		// The body source plays death and wall-crash sounds; the voice source plays hits.
		AudioSource body = Art.Source(root), voice = Art.Source(root);
		Life life = root.AddComponent<Life>();
		life.modelTextureLifeBar = Art.Texture("LifeBar", 300, 30);
		life.modelGUITextureBackgroundLifeBar = Manor.Hud("LifeBarBackground", 320, 40);
		life.deathSource = body;
		life.deathSound = Art.Clip("Death", 2f);
		life.enableHealing = strangler;
		PlayerScript script = root.AddComponent<PlayerScript>();
		script.m_asVoice = voice;
		// The names follow the tag, for example "StranglerHit1" and "YoungHit2".
		script.m_hitSounds = new[] { Art.Clip(tag + "Hit1", 0.5f), Art.Clip(tag + "Hit2", 0.5f) };
		root.AddComponent<TriggerDisplay>();
		root.AddComponent<BloodLeak>().bloodStains = stains;
		WallCollision wall = root.AddComponent<WallCollision>();
		wall.m_audioSource = body;
		wall.m_WallSound = Art.Clip("WallCrash", 0.5f);
		root.AddComponent<KillPlayer>();
		root.AddComponent<Spectator>().enabled = false;
		string[] kinds = { "WalkCarpet", "RunCarpet", "WalkWood", "RunWood", "Hit", "WalkMarble", "RunMarble" };
		var sounds = new SoundEffect[kinds.Length];
		for (int i = 0; i < kinds.Length; i++)
			sounds[i] = new SoundEffect { soundName = kinds[i], sounds = i == 4 ? new[] { Art.Clip("Punch1", 0.3f), Art.Clip("Punch2", 0.3f) } : new[] { Art.Clip(kinds[i], 0.4f) } };
		root.AddComponent<SoundEffects>().Sounds = sounds;
		// Every player, the strangler too, is told where a young shouted.
		HearingCompass hearing = root.AddComponent<HearingCompass>();
		hearing.indicator = Art.Texture("HearingArrow", 64, 64);
		hearing.pictogramme = Art.Texture("HearingPicto", 48, 48);

		// 2.1 puts it above the 1.8-tall controller.
		GameObject pv = Manor.Child(root, "PV", new Vector3(0f, 2.1f, 0f));
		pv.AddComponent<TextMesh>();
		pv.AddComponent<PVTextUpdate>();
		// Eye height 1.7, tagged MainCamera, with a disabled reverse camera and a shoot point to
		// the right, below and in front.
		GameObject cam = Manor.Child(root, "FPCamera", new Vector3(0f, 1.7f, 0f), "MainCamera");
		cam.AddComponent<vp_FPCamera>();
		cam.AddComponent<Camera>();
		cam.AddComponent<CameraMotionBlur>();
		GameObject behind = Manor.Child(cam, "BehindCam", Vector3.zero);
		behind.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
		behind.AddComponent<Camera>().enabled = false;
		Manor.Child(cam, "ShootPoint", new Vector3(0.3f, -0.2f, 0.8f));
		Manor.Child(cam, "Hands", Vector3.zero).AddComponent<Animator>();
		GameObject graphics = Manor.Child(root, "Graphics", Vector3.zero);
		graphics.AddComponent<Animator>();
		// A new material for each player, carrying its colour.
		graphics.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = name, color = colour };
		// Wider than the character controller, so a thrown item meets it first.
		GameObject hitBox = Manor.Child(root, "Collider", Vector3.zero);
		hitBox.layer = Manor.Layer("PlayerCollider");
		hitBox.AddComponent<PlayerColliderScript>();
		Manor.Box(hitBox, new Vector3(1f, 2f, 1f), new Vector3(0f, 1f, 0f));
		// Tagged "FrontaleStrangler" or "FrontaleYoung", with its own NetworkView.
		GameObject lamp = Manor.Child(root, "Frontale", new Vector3(0f, 1.7f, 0.2f), "Frontale" + tag);
		lamp.AddComponent<Light>().type = LightType.Spot;
		Art.Source(lamp);
		lamp.AddComponent<NetworkView>();
		FlashLight flashLight = lamp.AddComponent<FlashLight>();
		flashLight.switchOnSound = Art.Clip("FlashlightOn", 0.2f);
		flashLight.switchOffSound = Art.Clip("FlashlightOff", 0.2f);
		return root;
	}

	static GameObject Strangler(GameObject root, GameObject fist)
	{
		root.AddComponent<StrangulationStrangler>();
		root.AddComponent<StranglerProtection>().prefabProtection = fist;
		root.AddComponent<AnimationStrangler>();
		// Depends on Player having made the "Collider" child; Find returns null if it is renamed.
		Manor.Child(root.transform.Find("Collider").gameObject, "HandsStrangulation", new Vector3(0f, 1.4f, 0.4f)).AddComponent<Animator>();
		root.AddComponent<AnimationHands>();
		// Where a strangled young's camera goes: in front of the strangler's face.
		Manor.Child(root, "DummyCamStrang", new Vector3(0f, 1.7f, 1.2f), "DummyCamStrang");
		return root;
	}

	static GameObject Young(GameObject root)
	{
		root.AddComponent<StrangulationYoung>().DeadColor = Color.gray;
		root.AddComponent<AnimationYoung>();
		// Found by name, so renaming FPCamera or ShootPoint in Player breaks this.
		Transform cam = root.transform.Find("FPCamera");
		Inventaire inventory = root.AddComponent<Inventaire>();
		inventory.shootPoint = cam.Find("ShootPoint");
		inventory.secondCircle = new OtherCircle();
		inventory.keyCircle = new KeyCircle { coordinates = new Vector2(1800f, 120f) };
		inventory.modelTextureBackground = Manor.Hud("InventoryCircle", 150, 150);
		inventory.modelTextureHalo = Manor.Hud("InventoryHalo", 150, 150);
		inventory.modelTextFrame = Manor.Hud("InventoryFrame", 120, 40);
		inventory.modelFrameHalo = Manor.Hud("InventoryFrameHalo", 120, 40);
		inventory.modelCountText = new GameObject("InventoryCount").AddComponent<GUIText>();
		inventory.ColorHalo = Color.white;
		inventory.ObjetAjouteSource = Art.Source(root, Art.Clip("ItemAdded", 0.3f));
		ItemPickUp pickUp = root.AddComponent<ItemPickUp>();
		pickUp.cameraRayCastSource = cam;
		// Layer masks built as 1 shifted by the layer index.
		pickUp.layerItem = 1 << Manor.Layer("Item");
		pickUp.layerDoor = 1 << Manor.Layer("Door");
		GameObject reach = Manor.Child(root, "PickUpZone", Vector3.zero);
		reach.layer = Manor.Layer("ItemPickupAOE");
		// A trigger 1.6×2×1.6, shifted half a unit forward.
		Manor.Box(reach, new Vector3(1.6f, 2f, 1.6f), new Vector3(0f, 1f, 0.5f), true);
		reach.AddComponent<CollisionPickUp>().m_inventory = inventory;
		CryOut cry = root.AddComponent<CryOut>();
		cry.audioSource = Art.Source(root, Art.Clip("Shout", 1.5f));
		cry.timeBetweenTwoShouts = 5f;
		ObjectiveCompass objective = root.AddComponent<ObjectiveCompass>();
		objective.indicatorDoor = Art.Texture("ExitArrow", 64, 64);
		objective.pictogrammeDoor = Art.Texture("ExitPicto", 48, 48);
		objective.indicatorKey = Art.Texture("KeyArrow", 64, 64);
		objective.pictogrammeKey = Art.Texture("KeyPicto", 48, 48);
		root.AddComponent<LookBehind>();
		return root;
	}
}
