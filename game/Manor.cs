// Level 1, the generated manor, and the prefabs it uses, built from the game's scripts with blank
// placeholder art: a cell of the map is 4x4 world units and every floor's top is at y 0.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>
/// Prefabs is run once inside Engine.Assets and keeps the models in static fields. Every Build then
/// makes the level's scene objects anew and hands RoomGen copies of the room descriptions.
/// </summary>
public static class Manor
{
	/// <summary>
	/// Every object passed through Networked, in creation order.
	/// </summary>
	static readonly List<GameObject> s_networked = new List<GameObject>();
	/// <summary>
	/// A non-null s_door marks the prefabs as built.
	/// </summary>
	static GameObject s_door, s_ground, s_alt, s_placard;
	static RoomGen.Rooms s_hall, s_balRoom;
	static RoomGen.Rooms[] s_rooms;
	static RoomGen.Corridors[] s_corridors;
	/// <summary>
	/// Room copies these into its placement scripts, so they must be filled before any room is
	/// made.
	/// </summary>
	static Transform[] s_walls, s_grounds, s_ceilings, s_throwables;

	/// <summary>
	/// Looks a layer up by name.
	/// </summary>
	public static int Layer(string name) { return LayerMask.NameToLayer(name); }

	/// <summary>
	/// The position is relative to the parent.
	/// </summary>
	public static GameObject Child(GameObject parent, string name, Vector3 position, string tag = "Untagged")
	{
		var go = new GameObject(name) { tag = tag };
		go.transform.parent = parent.transform;
		go.transform.localPosition = position;
		return go;
	}

	public static BoxCollider Box(GameObject go, Vector3 size, Vector3 center, bool trigger = false)
	{
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = size;
		box.center = center;
		box.isTrigger = trigger;
		return box;
	}

	// A HUD model (made inside Engine.Assets): the scripts put copies of it on the screen.
	public static GUITexture Hud(string name, int width, int height)
	{
		GUITexture hud = new GameObject(name).AddComponent<GUITexture>();
		hud.texture = Art.Texture(name, width, height);
		return hud;
	}

	/// <summary>
	/// A box one unit thick centred half a unit down, so its top face is at y 0; a width of 4 spans
	/// -2 to 2.
	/// </summary>
	static GameObject Floor(string name, float width, float depth, string layer, string tag = "Untagged")
	{
		var go = new GameObject(name) { layer = Layer(layer), tag = tag };
		Box(go, new Vector3(width, 1f, depth), new Vector3(0f, -0.5f, 0f));
		return go;
	}

	/// <summary>
	/// Adds a NetworkView and records the object for registration.
	/// </summary>
	static GameObject Networked(GameObject go)
	{
		go.AddComponent<NetworkView>();
		s_networked.Add(go);
		return go;
	}

	static GameObject Prop(string name)
	{
		GameObject prop = Networked(new GameObject(name));
		prop.AddComponent<MeshRenderer>();
		return prop;
	}

	/// <summary>
	/// The name also builds the icon and sound names, for example "InventoryVase" and "VaseBreak".
	/// The collider is a cube with edge size.
	/// </summary>
	static Transform Throwable(string name, int weight, float size)
	{
		var go = new GameObject(name) { layer = Layer("Item") };
		go.AddComponent<Rigidbody>();
		Box(go, Vector3.one * size, Vector3.zero);
		Networked(go);
		Art.Source(go);
		Item item = go.AddComponent<Item>();
		item.weight = weight;
		item.modelTexture = Hud("Inventory" + name, 64, 64);
		item.m_sound = Art.Clip(name + "Break", 0.5f);
		return go.transform;
	}

	static Transform Book(string name)
	{
		// Lying on its side: AccordionBook lines the books up along x by their collider's size.y.
		GameObject book = Networked(new GameObject(name));
		book.transform.rotation = Quaternion.Euler(0f, 0f, 90f);
		Box(book, new Vector3(0.3f, 0.05f, 0.22f), Vector3.zero);
		return book.transform;
	}

	static Texture[] Frames(string name, int count)
	{
		var frames = new Texture[count];
		// Named name plus index, for example "TVNoise0" to "TVNoise2".
		for (int i = 0; i < count; i++) frames[i] = Art.Texture(name + i, 256, 256);
		return frames;
	}

	// Entrance has only a copy constructor; the engine fills serialized classes without calling one.
	static RoomGen.Entrance Door(int x, int y, bool vertical)
	{
		// No constructor or field initializer runs, so every field except Pos and Vertical keeps
		// its default.
		var e = (RoomGen.Entrance)RuntimeHelpers.GetUninitializedObject(typeof(RoomGen.Entrance));
		e.Pos = new Vector2(x, y);
		e.Vertical = vertical;
		return e;
	}

	/// <summary>
	/// Without a floor tag the room is wooden.
	/// </summary>
	static RoomGen.Rooms Room(string name, int width, int depth, params RoomGen.Entrance[] doors) { return Room(name, width, depth, null, doors); }

	// A room centred on its prefab's origin, with the anchors the placement scripts fill on the
	// server. A floor the footsteps tell apart (tagged Carpet or Marble) is a child, the room itself
	// being tagged for the occlusion; corridors are carpeted, other rooms wooden (untagged).
	static RoomGen.Rooms Room(string name, int width, int depth, string floor, params RoomGen.Entrance[] doors)
	{
		// With no floor tag the room object carries its own collider; otherwise a plain object
		// holds a tagged Floor child. Cells become units ×4, so a 3×2 room is 12×8.
		GameObject room = floor == null ? Floor(name, 4 * width, 4 * depth, "Room") : new GameObject(name) { layer = Layer("Room") };
		if (floor != null) Floor("Floor", 4 * width, 4 * depth, "Room", floor).transform.parent = room.transform;
		room.tag = "Occlusion";
		room.AddComponent<MeshRenderer>();
		room.AddComponent<roomDisplay>();
		// Half extents minus half a unit, so anchors sit just inside the walls: a 2×1 room has
		// half extents 4 and 2, which gives x 3.5 and z 1.5.
		float x = 2 * width - 0.5f, z = 2 * depth - 0.5f;
		GameObject props = Child(room, "Props", Vector3.zero);
		PlacementObjetDansPiece placement = props.AddComponent<PlacementObjetDansPiece>();
		placement.MuralObject = s_walls;
		placement.groundObject = s_grounds;
		placement.CeilingObject = s_ceilings;
		placement.throwableObject = s_throwables;
		// Props anchors: the west wall, the north-east floor corner, the ceiling centre and two
		// item spots.
		Child(props, "WallAnchor", new Vector3(-x, 1.5f, 0f), "Wall");
		Child(props, "FloorAnchor", new Vector3(x - 0.5f, 0f, z - 0.5f), "Floor");
		Child(props, "RoofAnchor", new Vector3(0f, 3f, 0f), "Roof");
		Child(props, "ItemAnchor", new Vector3(1f, 0.5f, -1f), "Dynamic_Object");
		Child(props, "ItemAnchor", new Vector3(-1f, 0.5f, 1f), "Dynamic_Object");
		GameObject decor = Child(room, "Decor", Vector3.zero);
		PlacementObjectScalableDansPiece scalable = decor.AddComponent<PlacementObjectScalableDansPiece>();
		// Only index 0 of each prop array is used for the scalable moulds.
		scalable.MuralMould = new[] { new Data { m_transform = s_walls[0], ApplyOnX = true, ApplyOnY = true, Scale_Min = 0.5f, Scale_Max = 1f } };
		scalable.groundMould = new[] { new Data { m_transform = s_grounds[0], ApplyOnY = true, Scale_Min = 0.8f, Scale_Max = 1.2f } };
		scalable.CeilingMould = new[] { new Data { m_transform = s_ceilings[0] } };
		// Decor anchors mirror the props: the east wall and the south-west floor corner.
		Child(decor, "WallAnchor", new Vector3(x, 1.5f, 0f), "Wall");
		Child(decor, "FloorAnchor", new Vector3(-x + 0.5f, 0f, -z + 0.5f), "Floor");
		Child(decor, "RoofAnchor", new Vector3(0f, 3f, z - 1f), "Roof");
		Child(room, "Furniture", new Vector3(-x + 0.5f, 0.5f, z - 0.5f), "ItemDisplay").AddComponent<MeshRenderer>();
		return new RoomGen.Rooms { Room = room, Size = new Vector2(width, depth), DoorPos = doors };
	}

	static RoomGen.Rooms Copy(RoomGen.Rooms r)
	{
		// The room object and size are shared, but each Entrance is cloned, so every Build gives
		// RoomGen its own door entries.
		return new RoomGen.Rooms { Room = r.Room, Size = r.Size, DoorPos = Array.ConvertAll(r.DoorPos, e => new RoomGen.Entrance(e)) };
	}

	static void Ambience(GameObject room, string kind, Vector3 at)
	{
		// An unknown kind leaves just an empty child.
		GameObject go = Child(room, kind, at);
		switch (kind)
		{
			case "Candle":
				go.AddComponent<CandleFlame>();
				Child(go, "Lightsource", new Vector3(0f, 0.2f, 0f)).AddComponent<Light>();
				break;
			case "Fireplace":
				go.AddComponent<Light>();
				go.AddComponent<fireplaceLightScript>();
				break;
			case "WallLamp":
				go.AddComponent<Animator>();
				Art.Source(go, Art.Clip("LampBuzz", 0.5f));
				WallLamp_Script lamp = go.AddComponent<WallLamp_Script>();
				lamp.lampshade = Child(go, "Lampshade", Vector3.zero).AddComponent<MeshRenderer>().transform;
				lamp.shaderOn = Shader.Find("LampOn");
				lamp.shaderOff = Shader.Find("LampOff");
				break;
			case "TV":
				go.AddComponent<Light>();
				go.AddComponent<TVCookieScript>().cookies = Frames("TVCookie", 3);
				GameObject screen = Child(go, "TVScreen", Vector3.zero);
				screen.AddComponent<MeshRenderer>();
				screen.AddComponent<ScreenNoiseScript>().screens = Frames("TVNoise", 3);
				break;
			case "Clock":
				go.AddComponent<ClockScript>().QuarterSound = Art.Source(go, Art.Clip("ClockChime", 4f));
				break;
			case "Mirror":
				go.AddComponent<MeshRenderer>();
				go.AddComponent<Mirror>();
				// The mirror's camera starts disabled.
				Child(go, "MirrorCamera", Vector3.zero).AddComponent<Camera>().enabled = false;
				break;
			case "DeadBody":
				go.AddComponent<InteractiveCloth>().pressure = 1f;
				go.AddComponent<DeadBodyScript>();
				break;
		}
	}

	static void Prefabs()
	{
		if (s_door != null) return;
		// The order matters: the props are made before any Room call, because Room reads them.
		Engine.Assets(() =>
		{
			s_door = Networked(new GameObject("Door") { layer = Layer("Door") });
			Box(s_door, new Vector3(1.2f, 2.2f, 0.1f), new Vector3(0f, 1.1f, 0f));
			s_door.AddComponent<Animator>();
			Art.Source(s_door);
			s_door.AddComponent<Door>().doorSounds = new[]
			{
				new doorSound { soundName = "Open", sound = new[] { Art.Clip("DoorOpen1"), Art.Clip("DoorOpen2") } },
				new doorSound { soundName = "Close", sound = new[] { Art.Clip("DoorClose1"), Art.Clip("DoorClose2") } },
			};
			s_ground = Floor("CorridorGround", 4f, 4f, "Corridor", "Carpet");
			s_alt = Floor("CorridorAlt", 4f, 4f, "Corridor", "Carpet");
			s_placard = new GameObject("Placard");

			// One piece for each way and door nibble pair up to a quarter turn: each side of a corridor
			// cell is open (way bit), a door (door bit) or closed, and MakeAllCorridors files the four
			// turns of each piece, so every score FindScore can give has one.
			var covered = new bool[256];
			var corridors = new List<RoomGen.Corridors>();
			// Each of the 81 values is four base-3 digits, one per side: 0 is closed, 1 is open
			// (way bit s) and 2 is a door (bit s+4). For example, 5 has digits 2, 1, 0, 0, which
			// gives door 16 and way 2, so key 18.
			for (int sides = 0; sides < 81; sides++)
			{
				int way = 0, door = 0;
				for (int s = 0, n = sides; s < 4; s++, n /= 3)
					if (n % 3 == 1) way |= 1 << s; else if (n % 3 == 2) door |= 16 << s;
				// Skipped when it is a turn of a piece already made.
				if (covered[way | door]) continue;
				corridors.Add(new RoomGen.Corridors { Corridor = Floor("Corridor" + (way | door), 4f, 4f, "Corridor", "Carpet"), WayNibble = way, DoorNibble = door });
				for (int turn = 0; turn < 4; turn++)
				{
					covered[way | door] = true;
					// Rotates left within each nibble: way 8 becomes 1, and door 128 becomes
					// (256|16)&240 = 16.
					way = ((way << 1) | (way >> 3)) & 15;
					door = ((door << 1) | (door >> 3)) & 240;
				}
			}
			s_corridors = corridors.ToArray();

			s_walls = new[] { Prop("Painting").transform };
			s_grounds = new[] { Prop("Chair").transform };
			s_ceilings = new[] { Prop("Chandelier").transform };
			s_throwables = new[] { Throwable("Vase", 2, 0.3f), Throwable("Candlestick", 1, 0.2f) };
			// The indexes are used below (3 Library, 1 Bedroom, 4 Salon), so reordering moves the
			// shelf, the body and the TV.
			s_rooms = new[]
			{
				Room("Study", 1, 1, Door(0, 0, false)),
				Room("Bedroom", 1, 2, Door(0, 0, true)),
				Room("Bathroom", 2, 1, Door(1, 0, false)),
				Room("Library", 2, 2, Door(0, 1, false), Door(1, 0, true)),
				Room("Salon", 3, 2, Door(1, 0, true), Door(2, 1, false)),
			};
			GameObject shelf = Child(s_rooms[3].Room, "Bookshelf", new Vector3(3f, 1f, 3.5f));
			AccordionBook books = shelf.AddComponent<AccordionBook>();
			books.Book = new[] { Book("BookRed"), Book("BookGreen"), Book("BookBlue") };
			books.BookNumber = 8;
			Ambience(s_rooms[1].Room, "DeadBody", new Vector3(0f, 0.3f, 1f));
			Ambience(s_rooms[4].Room, "TV", new Vector3(4f, 1f, 2f));

			// The hall, marble-floored, against the south edge, where the players start and the exit
			// is: PlaceHall spawns its two own doors 16 units either side of its centre and 10 units
			// south, out of this smaller hall.
			s_hall = Room("Hall", 4, 2, "Marble", Door(0, 1, false), Door(3, 1, false), Door(1, 1, true));
			GameObject hall = s_hall.Room;
			// Four spawners at x -6, -2, 2 and 6, one unit north of the centre.
			for (int i = 0; i < 4; i++) Child(hall, "Spawner" + i, new Vector3(-6f + 4f * i, 0f, 1f), "Spawner");
			// A trigger 6 wide, half a unit inside the south wall of this 16×8 hall.
			GameObject exit = Child(hall, "Exit", new Vector3(0f, 0f, -3.5f), "Exit");
			Box(exit, new Vector3(6f, 2f, 1f), new Vector3(0f, 1f, 0f), true);
			exit.AddComponent<NetworkView>();
			EndScreen end = exit.AddComponent<EndScreen>();
			end.m_StranglerVictorySound = Art.Clip("StranglerVictory", 4f);
			end.m_StranglerDefeatSound = Art.Clip("StranglerDefeat", 4f);
			end.m_YoungVictorySound = Art.Clip("YoungVictory", 4f);
			end.m_YoungDefeatSound = Art.Clip("YoungDefeat", 4f);
			end.m_soundSource = Art.Source(exit);
			end.m_texScreenStrangled = Frames("EndStrangled", 2);
			end.m_texScreenKilledByPeers = Frames("EndKilledByPeers", 2);
			end.m_texScreenSuicide = Frames("EndSuicide", 2);
			end.m_texScreenEscape = Frames("EndEscape", 2);
			end.m_texScreenLeftBehind = Frames("EndLeftBehind", 2);
			end.m_texScreenAllStrangled = Frames("EndAllStrangled", 2);
			end.m_texScreenKilledByVictims = Frames("EndKilledByVictims", 2);
			end.m_texScreenKilledByWhatever = Frames("EndKilledByWhatever", 2);
			Ambience(hall, "Candle", new Vector3(-7f, 1f, 3.5f));
			Ambience(hall, "Clock", new Vector3(7f, 1.5f, 3.5f));
			Ambience(hall, "Mirror", new Vector3(0f, 1.5f, 3.9f));

			// The ballroom, against the east edge, with the key's spawn point.
			s_balRoom = Room("BalRoom", 3, 3, Door(0, 1, false), Door(1, 0, true));
			// The key prefab is networked and reaches the level through KeySpawn's
			// LevelItemScript.
			GameObject key = Networked(new GameObject("Key") { tag = "Key", layer = Layer("Item") });
			key.AddComponent<Rigidbody>();
			Box(key, new Vector3(0.2f, 0.05f, 0.1f), Vector3.zero);
			Art.Source(key);
			KeyScript keyScript = key.AddComponent<KeyScript>();
			keyScript.pickUpSound = Art.Clip("KeyPickUp", 0.5f);
			keyScript.dropSound = Art.Clip("KeyDrop", 0.5f);
			keyScript.inventoryTexture = Hud("InventoryKey", 64, 64);
			Child(s_balRoom.Room, "KeySpawn", new Vector3(0f, 1f, 0f)).AddComponent<LevelItemScript>().objectPrefab = key.transform;
			Ambience(s_balRoom.Room, "Fireplace", new Vector3(0f, 0.5f, 5.5f));
			Ambience(s_balRoom.Room, "WallLamp", new Vector3(-5.5f, 2f, 0f));
		});
	}

	// The prefabs that Network.Instantiate makes, for the start to register by name.
	public static List<GameObject> NetworkPrefabs()
	{
		Prefabs();
		return s_networked;
	}

	/// <summary>
	/// Runs on every load: the prefabs are reused and the scene objects are new.
	/// </summary>
	public static void Build()
	{
		Prefabs();
		var players = new GameObject("PlayersList") { tag = "PlayersList" };
		players.AddComponent<NetworkView>();
		players.AddComponent<PlayersList>();
		for (int i = 0; i < 2; i++)
		{
			var spectator = new GameObject("SpectatorCam" + i) { tag = "SpectatorCam" };
			// Opposite corners: i 0 at (8, 12, 8) facing yaw 45, and i 1 at (40, 12, 40) facing
			// yaw 225, both pitched down 60.
			spectator.transform.position = new Vector3(8f + 32f * i, 12f, 8f + 32f * i);
			spectator.transform.rotation = Quaternion.Euler(60f, 45f + 180f * i, 0f);
			spectator.AddComponent<Camera>().enabled = false;
		}

		var menuObject = new GameObject("ObjectMenu");
		// Neither source gets a clip here.
		AudioSource sound = Art.Source(menuObject), music = Art.Source(menuObject);
		menuObject.AddComponent<NetworkView>();
		menu_script menu = menuObject.AddComponent<menu_script>();
		menu.isMainMenu = false;
		// A new skin on every build, unlike the main menu's cached one.
		menu.GUISkin_Button = Art.Skin("MenuSkin");
		menu.m_texInGameMenuBackground = Art.Texture("InGameMenuBackground", 1268, 1080);
		menu.m_textureContinue = Art.Texture("QuitBox", 508, 272);
		menu.soundSource = sound;
		menu.musicSource = music;
		menu.okSound = Art.Clip("ButtonOK", 0.3f);
		menu.returnSound = Art.Clip("ButtonReturn", 0.3f);
		new GameObject("Fade").AddComponent<FadeInOutCS>().m_texDefaultFadeOutTexture = Art.Texture("Fade", 1920, 1080);
		new GameObject("Crosshair").AddComponent<Crosshair>().crosshairImage = Art.Texture("Crosshair", 33, 33);
		new GameObject("lights").AddComponent<Light>().type = LightType.Directional;
		new GameObject("LightsSwitch").AddComponent<SwitchSceneLightsState>();

		// The look rigs that no player carries: an orbit camera, and a mouse look that a
		// look-at child turns off while aiming.
		var orbit = new GameObject("OrbitCamera");
		orbit.AddComponent<Camera>().enabled = false;
		MouseOrbitImproved orbitScript = orbit.AddComponent<MouseOrbitImproved>();
		var rig = new GameObject("LookRig");
		rig.AddComponent<MouseLook>();
		rig.AddComponent<DisableMouseLook>().gameobjectname2 = "LookRigCamera";
		GameObject look = Child(rig, "LookRigCamera", new Vector3(0f, 1.7f, 0f));
		look.AddComponent<MouseLook>();
		SmoothLookAt smooth = look.AddComponent<SmoothLookAt>();
		smooth.target = Child(rig, "LookTarget", new Vector3(0f, 1.7f, 2f)).transform;
		smooth.targetFront = Child(rig, "LookFront", new Vector3(0f, 1.7f, 5f)).transform;

		// Made last, so the rest of the level is awake when its Awake builds the map and spawns
		// the local player.
		var generator = new GameObject("RoomGen");
		// The orbit camera circles the generator object.
		orbitScript.target = generator.transform;
		RoomGen gen = generator.AddComponent<RoomGen>();
		gen.MapSize = 12;
		gen.MapSizeModifier = 2;
		gen.PlaceDoors = true;
		gen.DoorStateRandom = true;
		gen.Hall = Copy(s_hall);
		gen.BalRoom = Copy(s_balRoom);
		gen.RoomArray = Array.ConvertAll(s_rooms, Copy);
		// The corridor pieces are shared rather than copied.
		gen.CorridorArray = s_corridors;
		gen.CorridorGround = s_ground;
		gen.CorridorAlt = s_alt;
		gen.Placard = s_placard;
		gen.DoorObject = s_door;
	}
}
