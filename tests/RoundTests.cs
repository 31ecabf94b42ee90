// The round: level 1 built on every peer, the players spawned, moving and looking, the end of a
// round and the in-game menu, between a host and a client stepped together in this process.
using System;
using System.Text.RegularExpressions;
using Xunit;
using static GameRun;

/// <summary>
/// Holds the Round helper that RoundJobTests also calls, plus one test that compares the level a
/// seed builds on two peers.
/// </summary>
public class RoundTests
{
	/// <summary>
	/// Each line of a prefs string is one key=value pair ending in a newline, so callers can append
	/// lines such as "MotionBlur=1\n" to this default for the clients.
	/// </summary>
	const string NoIntro = "playVideo=0\n";

	// A host and a client in level 1, after the lobby's countdown.
	public static Session[] Round(MasterServerRun master, int seed, string clientPrefs = NoIntro, int clients = 1, params string[] inLobby)
	{
		// Index 0 is always the host and indexes 1 to clients are the clients in join order;
		// callers rely on this, for example five[4] is the fourth client.
		var all = new Session[clients + 1];
		// The host always gets NoIntro whatever clientPrefs says, so an extra pref reaches only
		// the clients; the motion blur test expects blur off on the host and on on the client.
		all[0] = new Session(NewPrefs(NoIntro), "--master", master.Address);
		for (int i = 1; i <= clients; i++) all[i] = new Session(NewPrefs(clientPrefs), "--master", master.Address);
		Session.Pair(all);
		master.Sessions.AddRange(all);
		Session host = all[0];
		// The player limit is typed as clients + 1, so a round with four clients creates a game
		// for 5, and the seed typed here decides the level every peer builds.
		host.Do("wait 0.2", "click Jouer", "type txtfMaxPlayers " + (clients + 1), "type txtfMapSeed " + seed, "click Source : LAN", "click Créer");
		for (int i = 1; i <= clients; i++)
		{
			// Clients join one at a time, each waiting up to 30 for the joined message before the
			// next one starts, so the host never starts with a client still connecting.
			all[i].Do("wait 0.2", "click Jouer", "until [INTERNET] 30", "click [INTERNET]", "click [INTERNET]", "until Vous avez rejoint la partie 30");
			// These are the lobby commands the caller passed in, such as "click #11"; with none
			// given the array is empty and nothing extra runs.
			all[i].Do(inLobby);
		}
		// The host starts only after every client has joined, and each peer must report level 1
		// before the sessions are returned.
		host.Do("wait 1", "click Démarrer", "until level loaded: 1 10");
		for (int i = 1; i <= clients; i++) all[i].WaitFor("level loaded: 1");
		host.Do("wait 1");
		return all;
	}

	/// <summary>
	/// Regex.Escape makes the text match literally, so "(Clone)" or "." are not read as pattern
	/// syntax; non-overlapping matches are counted, so two door sounds in the output give 2.
	/// </summary>
	static int Count(string text, string part) { return Regex.Matches(text, Regex.Escape(part)).Count; }

	[Fact]
	public void EveryPeerBuildsTheSameManorFromTheSeedAndTheHostSpawnsItsParts()
	{
		using (var master = new MasterServerRun())
		{
			Session[] one = Round(master, 4242);
			Session host = one[0], client = one[1];
			Assert.NotEmpty(host.Objects("Room"));
			// Assert.Equal compares the lists entry by entry, so the same seed must give the same
			// rooms in the same order on both peers.
			Assert.Equal(host.Objects("Room"), client.Objects("Room"));
			Assert.Equal(host.Objects("Corridor"), client.Objects("Corridor"));
			// Every door sound in the whole output is counted; it must be above zero and equal on
			// both peers.
			int doors = Count(host.Output, "sound: DoorOpen");
			Assert.True(doors > 0);
			Assert.Equal(doors, Count(client.Output, "sound: DoorOpen"));
			// These parts must reach the client at all and in the same number as on the host.
			foreach (string part in new[] { "Door(Clone)", "Key(Clone)", "Painting(Clone)", "Chair(Clone)" })
			{
				Assert.NotEmpty(client.Objects(part));
				Assert.Equal(host.Objects(part).Count, client.Objects(part).Count);
			}
			// The props that the host sizes take the drawn size, between 0.5 and 1.2, on each axis.
			int sized = 0;
			foreach (string part in new[] { "Painting(Clone)", "Chair(Clone)", "Chandelier(Clone)" })
				foreach (object t in host.Components(part, "Transform"))
				{
					// Components returns plain objects, so the Transform is read by reflection,
					// and transforms without a parent are skipped.
					if (t.GetType().GetProperty("parent").GetValue(t) == null) continue;
					object scale = t.GetType().GetField("localScale").GetValue(t);
					foreach (string axis in new[] { "x", "y", "z" })
						Assert.InRange((float)scale.GetType().GetField(axis).GetValue(scale), 0.5f, 1.2f);
					sized++;
				}
			// This keeps the check from passing when no parented prop was found at all.
			Assert.True(sized > 0);
			host.Dispose();
			client.Dispose();
			// A second round on the same master with seed 777 must list different rooms from seed
			// 4242.
			Session[] other = Round(master, 777);
			Assert.NotEqual(one[0].Objects("Room"), other[0].Objects("Room"));
		}
	}
}

public class RoundJobTests
{
	const string NoIntro = "playVideo=0\n";

	/// <summary>
	/// The output length is noted before "where" runs, so only the new reply is parsed. From "at
	/// (3.5, 0.0, -2.0) heading 90 life 100 key no" this returns x 3.5, y 0, z -2, heading 90 and
	/// key false; the life group is matched but not kept.
	/// </summary>
	static Vector Where(Session s)
	{
		int mark = s.Output.Length;
		s.Do("where");
		Match m = Regex.Match(s.Output.Substring(mark), @"at \(([-\d.]+), ([-\d.]+), ([-\d.]+)\) heading (\d+) life ([\d.]+) key (\w+)");
		Assert.True(m.Success, s.Output.Substring(mark));
		return new Vector(float.Parse(m.Groups[1].Value), float.Parse(m.Groups[2].Value), float.Parse(m.Groups[3].Value), int.Parse(m.Groups[4].Value), m.Groups[6].Value == "yes");
	}

	/// <summary>
	/// ToString prints only the coordinates, so tests that compare ToString results ignore heading
	/// and key.
	/// </summary>
	public struct Vector
	{
		public float x, y, z; public int heading; public bool key;
		public Vector(float x, float y, float z, int heading, bool key) { this.x = x; this.y = y; this.z = z; this.heading = heading; this.key = key; }
		public override string ToString() { return "(" + x + ", " + y + ", " + z + ")"; }
	}

	/// <summary>
	/// Takes the first listed object matching "Young" and keeps the text before its first space,
	/// which is the name the Value calls use.
	/// </summary>
	static string Young(Session s) { return s.Objects("Young")[0].Split(' ')[0]; }

	[Fact]
	public void EachPeerSpawnsItsOwnPlayerAtASpawnerAndTheOtherSeesItMove()
	{
		using (var master = new MasterServerRun())
		{
			// Only the client gets MotionBlur=1, and it clicks "#11" in the lobby before the host
			// starts.
			Session[] round = RoundTests.Round(master, 99, NoIntro + "MotionBlur=1\n", 1, "click #11");
			Session host = round[0], client = round[1];
			Assert.Equal("Young1(Clone)", Young(host));
			Assert.Equal("Young1(Clone)", Young(client));
			// The "Player" tag marks the peer's own character: the host's Strangler is "Player" on
			// the host but "Strangler" on the client.
			Assert.Equal("Player", host.Value("Strangler(Clone)", "Transform", "tag"));
			Assert.Equal("Strangler", client.Value("Strangler(Clone)", "Transform", "tag"));
			Assert.Equal("Player", client.Value("Young1(Clone)", "Transform", "tag"));
			// Motion blur follows each peer's own prefs, so it is off on the host and on on the
			// client.
			Assert.Equal(false, host.Value("Strangler(Clone)/FPCamera", "CameraMotionBlur", "enabled"));
			Assert.Equal(true, client.Value("Young1(Clone)/FPCamera", "CameraMotionBlur", "enabled"));
			Vector h = Where(host), c = Where(client);
			string spawners = string.Join("\n", host.Objects("Spawner"));
			// Spawners are listed with one decimal and a height of 0.0, so each player's x and z,
			// formatted the same way, must match one spawner.
			Assert.Contains("(" + h.x.ToString("0.0") + ", 0.0, " + h.z.ToString("0.0") + ")", spawners);
			Assert.Contains("(" + c.x.ToString("0.0") + ", 0.0, " + c.z.ToString("0.0") + ")", spawners);
			Assert.NotEqual(h.x, c.x);
			string before = host.Objects("Young1")[0];
			client.Do("axis Vertical 1", "wait 0.5");
			// While the client walks, the host must see the young's animation speed above 1.
			Assert.True((float)host.Value("Young1(Clone)", "AnimationYoung", "speed") > 1f);
			client.Do("axis Vertical 0");
			host.Do("wait 0.2");
			Assert.NotEqual(before, host.Objects("Young1")[0]);
			// Splitting the host's listing on ", " and trimming ')' keeps the z coordinate, so
			// "(3.0, 0.0, 5.2)" gives "5.2", which must equal the client's own z.
			Assert.Equal(Where(client).z.ToString("0.0"), host.Objects("Young1")[0].Split(", ")[2].TrimEnd(')'));
		}
	}

	[Fact]
	public void MoreThanFourPlayersMakeTheManorLarger()
	{
		using (var master = new MasterServerRun())
		{
			// Split('(')[2] keeps the text after the second '(' and the part before the first
			// comma is x, so "CorridorGround(Clone) (12.0, 0.0, 4.0)" gives 12.0. The result
			// starts at 0, so no grounds or only negative x gives 0.
			float Widest(Session s)
			{
				float widest = 0f;
				foreach (string o in s.Objects("CorridorGround")) widest = Math.Max(widest, float.Parse(o.Split('(')[2].Split(',')[0]));
				return widest;
			}
			Session[] two = RoundTests.Round(master, 5, NoIntro, 1);
			float small = Widest(two[0]);
			foreach (Session s in two) s.Dispose();
			// The seed stays 5 and only the player count changes, so the widest ground must reach
			// more than 4 past the two-player value.
			Session[] five = RoundTests.Round(master, 5, NoIntro, 4);
			Assert.True(Widest(five[0]) > small + 4f, Widest(five[0]) + " vs " + small);
			Assert.Equal(five[0].Objects("Room"), five[4].Objects("Room"));
		}
	}

	[Fact]
	public void AxesMoveMouseTurnsLookBehindLampCrosshairRoomsAndLifeText()
	{
		using (var master = new MasterServerRun())
		{
			Session[] round = RoundTests.Round(master, 31, NoIntro, 1, "click #11");
			Session host = round[0], client = round[1];
			Vector start = Where(client);
			client.Do("axis Vertical 1", "wait 0.5", "axis Vertical 0");
			Vector moved = Where(client);
			// Half a second of forward input must move z by 1.5 to 2.5.
			Assert.InRange(moved.z - start.z, 1.5f, 2.5f);
			client.Do("axis Mouse X 2", "wait 0.1", "axis Mouse X 0");
			Assert.InRange(Where(client).heading, 40, 80);
			// Reads the camera pitch before and after a short upward mouse move and returns the
			// change, so the same move can be measured again after looking behind.
			Func<float> lookUp = () =>
			{
				float pitch = Convert.ToSingle(client.Value("Young1(Clone)/FPCamera", "vp_FPCamera", "Pitch"));
				client.Do("axis Mouse Y 0.5", "wait 0.1", "axis Mouse Y 0");
				return Convert.ToSingle(client.Value("Young1(Clone)/FPCamera", "vp_FPCamera", "Pitch")) - pitch;
			};
			float up = lookUp();
			Assert.True(up > 0);
			client.Do("hold LookBehind", "wait 0.1");
			Assert.Equal(true, client.Value("Young1(Clone)/FPCamera/BehindCam", "Camera", "enabled"));
			Assert.Equal(false, client.Value("Young1(Clone)/FPCamera", "Camera", "enabled"));
			// While LookBehind is held, the behind camera replaces the main one and the ShootPoint
			// angles contain 180.
			Assert.Contains("180", client.Value("Young1(Clone)/FPCamera/ShootPoint", "Transform", "localEulerAngles").ToString());
			client.Do("release LookBehind", "wait 0.1");
			Assert.Equal(true, client.Value("Young1(Clone)/FPCamera", "Camera", "enabled"));
			Assert.DoesNotContain("180", client.Value("Young1(Clone)/FPCamera/ShootPoint", "Transform", "localEulerAngles").ToString());
			// With precision 1, both pitch changes are rounded to one decimal before they are
			// compared.
			Assert.Equal(up, lookUp(), 1);

			// The client's output length is noted first, so WaitFor matches only a flashlight
			// sound that comes after the host's press.
			int mark = client.Output.Length;
			host.Do("press ToggleFlashlight", "wait 0.3");
			Seen(host.Output, "sound: FlashlightOff");
			client.WaitFor("sound: FlashlightOff", mark);
			Assert.Equal(0f, client.Value("Strangler(Clone)/Frontale", "Light", "intensity"));
			Seen(client.Screen(), "Texture \"Crosshair\"");

			// far ends up as the last listed room, other than RoomGen ones, that the client
			// reports as not rendered.
			string far = null;
			foreach (string room in client.Objects("Room"))
				if (!room.StartsWith("RoomGen") && client.Value(room.Split(' ')[0], "roomDisplay", "rendered").Equals(false)) far = room;
			Assert.NotNull(far);
			// The coordinates follow the first '(', so "Hall (16.0, 0.0, 4.0)" gives "16.0",
			// "0.0", "4.0"; the client moves to that x and z at height 0.5.
			string[] at = far.Substring(far.IndexOf('(') + 1).TrimEnd(')').Split(", ");
			client.Do("goto " + at[0] + " 0.5 " + at[2], "wait 0.1");
			Assert.Equal(true, client.Value(far.Split(' ')[0], "roomDisplay", "rendered"));
			Assert.Equal("100", client.Value("Young1(Clone)/PV", "TextMesh", "text"));
			Assert.Equal("130", host.Value("Strangler(Clone)/PV", "TextMesh", "text"));
		}
	}

	[Fact]
	public void ADeathIsCountedTheLastStranglerStandingWinsAndBothGoBackToTheLobby()
	{
		using (var master = new MasterServerRun())
		{
			Session[] round = RoundTests.Round(master, 8);
			Session host = round[0], client = round[1];
			host.Do("wait 5");
			// Both marks are taken before the kill, so the sounds and level loads checked below
			// must come after it.
			int mark = host.Output.Length, clientMark = client.Output.Length;
			// Holding k kills the client's own character; its PV text must drop to "0".
			client.Do("hold k", "wait 0.1", "release k");
			Seen(client.Output.Substring(clientMark), "sound: Death");
			Assert.Equal("0", client.Value(Young(client) + "/PV", "TextMesh", "text"));
			host.WaitFor("sound: StranglerVictory", mark);
			Seen(host.Screen(), "Texture \"EndAllStrangled0\"");
			Seen(client.Screen(), "Texture \"EndKilledByWhatever0\"");
			Assert.Equal(1, host.Value("PlayersList", "PlayersList", "m_iDeadPlayers"));
			host.WaitFor("level loaded: 0", mark);
			client.WaitFor("level loaded: 0", clientMark);
			// After the end of the round both peers are back in the lobby, the master has
			// registered the game again, and the host can start a new round.
			host.Do("until Player a rejoint la partie 30");
			client.Do("until Vous avez rejoint la partie 30");
			master.WaitFor("registered: Panic Manor Game");
			mark = host.Output.Length;
			host.Do("wait 3.5", "click Démarrer");
			host.WaitFor("level loaded: 1", mark);
			client.WaitFor("level loaded: 1", clientMark + 1);
		}
	}

	[Fact]
	public void ADeadPlayerCyclesThroughTheSpectatorCameras()
	{
		using (var master = new MasterServerRun())
		{
			Session[] round = RoundTests.Round(master, 8);
			Session client = round[1];
			// Before death, pressing mouse0 enables no spectator camera.
			Assert.Equal(false, client.Value("SpectatorCam0", "Camera", "enabled"));
			client.Do("press mouse0", "wait 0.1");
			Assert.Equal(false, client.Value("SpectatorCam1", "Camera", "enabled"));
			client.Do("hold k", "wait 0.1", "release k", "wait 0.2");
			// After death SpectatorCam0 is on, and mouse0 moves the view to SpectatorCam1.
			Assert.Equal(true, client.Value("SpectatorCam0", "Camera", "enabled"));
			client.Do("press mouse0", "wait 0.1");
			Assert.Equal(false, client.Value("SpectatorCam0", "Camera", "enabled"));
			Assert.Equal(true, client.Value("SpectatorCam1", "Camera", "enabled"));
		}
	}

	[Fact]
	public void PauseOpensTheInGameMenuWhichFreezesResumesAsksBeforeQuittingAndGoesBackToMenu()
	{
		using (var master = new MasterServerRun())
		{
			Session[] round = RoundTests.Round(master, 8);
			Session client = round[1];
			// While the menu is up, forward input must leave the position unchanged. Pressing
			// Pause again or clicking Continuer must close the menu.
			client.Do("press Pause", "wait 0.1");
			string menu = client.Screen();
			Seen(menu, "Continuer", "Options", "Retour au menu", "Quitter");
			Vector before = Where(client);
			client.Do("axis Vertical 1", "wait 0.3", "axis Vertical 0");
			Assert.Equal(before.ToString(), Where(client).ToString());
			client.Do("press Pause", "wait 0.1");
			Assert.DoesNotContain("Continuer", client.Screen());
			client.Do("axis Vertical 1", "wait 0.3", "axis Vertical 0");
			Assert.NotEqual(before.ToString(), Where(client).ToString());
			client.Do("press Pause", "click Continuer", "wait 0.1");
			Assert.DoesNotContain("Continuer", client.Screen());
			client.Do("press Pause", "click Options");
			string options = client.Screen();
			Seen(options, "Jouabilité", "Vidéo", "Audio");
			// The in-game options show the three tabs but no Langues tab.
			Assert.DoesNotContain("Langues", options);
			client.Do("click Retour", "click Quitter");
			Seen(client.Screen(), "Voulez-vous quitter le jeu ?", "Oui", "Non");
			// Non dismisses the quit dialog, and Retour au menu must load level 0 and show the
			// main menu's Jouer button.
			client.Do("click Non", "click Retour au menu", "wait 0.3");
			Seen(client.Output, "level loaded: 0");
			Seen(client.Screen(), "Button \"Jouer\"");
		}
	}

	[Fact]
	public void CandlesFireLampTvsClockMirrorStainsAndBodiesChangeWithTime()
	{
		using (var master = new MasterServerRun())
		{
			// Seed 2: the hall spans x 16..32, z 0..8, its mirror on the north wall at x 24; a bedroom
			// with its dead body, a salon with its TV.
			Session[] round = RoundTests.Round(master, 2);
			Session host = round[0], client = round[1];
			// The four-argument Value call sets a field, here shortening the clock's delay to 1 so
			// that a chime falls within the 5-second wait.
			host.Value("Clock", "ClockScript", "delay", 1f);
			// These values are read before the wait. Lights and pressure are compared as values,
			// while the cookie and the texture must be different objects afterwards.
			object range = host.Value("Candle/Lightsource", "Light", "range"), fire = host.Value("Fireplace", "Light", "intensity");
			object cookie = host.Value("TV", "Light", "cookie"), screen = ((dynamic)host.Value("TV/TVScreen", "MeshRenderer", "material")).mainTexture;
			object pressure = host.Value("DeadBody", "InteractiveCloth", "pressure");
			int mark = host.Output.Length;
			client.Do("goto 22 100 5", "wait 5");
			Assert.NotEqual(range, host.Value("Candle/Lightsource", "Light", "range"));
			Assert.NotEqual(fire, host.Value("Fireplace", "Light", "intensity"));
			Assert.NotSame(cookie, host.Value("TV", "Light", "cookie"));
			Assert.NotSame(screen, ((dynamic)host.Value("TV/TVScreen", "MeshRenderer", "material")).mainTexture);
			Assert.True((float)host.Value("DeadBody", "InteractiveCloth", "pressure") < (float)pressure);
			Seen(host.Output.Substring(mark), "sound: ClockChime", "sound: LampBuzz");

			// Standing at the mirror's x, facing 0 turns the mirror camera on, and facing 180
			// turns it off.
			host.Do("goto 24 0 5", "face 0", "wait 0.1");
			Assert.Equal(true, host.Value("Mirror/MirrorCamera", "Camera", "enabled"));
			host.Do("face 180", "wait 0.1");
			Assert.Equal(false, host.Value("Mirror/MirrorCamera", "Camera", "enabled"));

			// Below half life since its fall, the young drips one stain once the wait is shortened.
			client.Value(Young(client), "BloodLeak", "timeBetween", 0.5f);
			client.Do("wait 0.1");
			// Putting the interval back to 10 right away leaves the single stain that
			// BloodStain[0] reads.
			client.Value(Young(client), "BloodLeak", "timeBetween", 10f);
			string stain = client.Objects("BloodStain")[0].Split(' ')[0];
			// With a timeout of 2, the stain's alpha must fall within 0.5 and the stain must be
			// gone after 2.5 in all.
			client.Value(stain, "bloodstainScript", "timeout", 2f);
			float alpha = ((dynamic)client.Value(stain, "MeshRenderer", "material")).color.a;
			client.Do("wait 0.5");
			Assert.True(((dynamic)client.Value(stain, "MeshRenderer", "material")).color.a < alpha);
			client.Do("wait 2");
			Assert.Empty(client.Objects(stain));
		}
	}
}
