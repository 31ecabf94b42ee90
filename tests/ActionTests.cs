// The round's actions between the strangler (host) and youngs (clients) stepped together in this
// process: doors, items, strangling, life, the key and the escape, the cry and the footsteps, then
// the physics rules they rest on.
// The manor of seed 4242: the marble hall spans x 16..32, z 0..8 (walls beyond x 16 and x 32 for
// z < 4), the strangler starts at (18, 0, 5), the first young at (22, 0, 5), the second at
// (26, 0, 5); the hall's north door stands at (22, 0, 8), the exit at (24, 0, 0.5); vases lie at
// (23, 0, 5), (25, 0, 3) and (27, 0, 15), corridors (carpet) at (30, 0, 10), a room (wood) at (16, 0, 26).
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static GameRun;

public class ActionTests
{
	const int Seed = 4242;

	// The host and two youngs, the first playing Young1 and the second Young2 (avatar arrow clicked
	// once, twice).
	static Session[] Three(MasterServerRun master)
	{
		var s = Enumerable.Range(0, 3).Select(i => new Session(NewPrefs("playVideo=0\n"), "--master", master.Address)).ToArray();
		Session.Pair(s);
		master.Sessions.AddRange(s);
		s[0].Do("wait 0.2", "click Jouer", "type txtfMaxPlayers 3", "type txtfMapSeed " + Seed, "click Source : LAN", "click Créer");
		for (int i = 1; i < 3; i++)
		{
			s[i].Do("wait 0.2", "click Jouer", "until [INTERNET] 30", "click [INTERNET]", "click [INTERNET]", "until Vous avez rejoint la partie 30");
			string arrow = s[i].Screen().Split('\n').First(l => l.Contains("style=rightArrowSlection"));
			for (int n = 0; n < i; n++) s[i].Do("click " + arrow.Substring(0, arrow.IndexOf(' ')), "wait 0.1");
		}
		s[0].Do("wait 1", "click Démarrer", "until level loaded: 1 10");
		s[2].WaitFor("level loaded: 1");
		s[0].Do("wait 1");
		return s;
	}

	// Plays the body in a round of two or three peers; the master server quits them with it.
	static void Play(int peers, Action<Session[]> body)
	{
		using (var master = new MasterServerRun()) body(peers == 2 ? RoundTests.Round(master, Seed) : Three(master));
	}

	static int Count(string text, string part) { return Regex.Matches(text, Regex.Escape(part)).Count; }

	// What the session printed since the mark.
	static string Since(Session s, int mark) { return s.Output.Substring(mark); }

	// The local player's `where`: x, y, z, heading, life, and 1 if it holds the key.
	static float[] Where(Session s)
	{
		int mark = s.Output.Length;
		s.Do("where");
		Match m = Regex.Match(Since(s, mark), @"at \(([-\d.]+), ([-\d.]+), ([-\d.]+)\) heading ([-\d.]+) life ([-\d.]+) key (\w+)");
		Assert.True(m.Success, Since(s, mark));
		float[] w = Enumerable.Range(1, 5).Select(i => float.Parse(m.Groups[i].Value, CultureInfo.InvariantCulture)).ToArray();
		return w.Concat(new[] { m.Groups[6].Value == "yes" ? 1f : 0f }).ToArray();
	}

	// Where a compass arrow drawn on the screen points, clockwise from straight ahead.
	static float Arrow(string screen, string texture)
	{
		Match m = Regex.Match(screen, "Texture \"" + Regex.Escape(texture) + "\" at \\(([-\\d]+),([-\\d]+) (\\d+)x(\\d+)\\)");
		Assert.True(m.Success, "no " + texture + " in:\n" + screen);
		float[] r = Enumerable.Range(1, 4).Select(i => float.Parse(m.Groups[i].Value, CultureInfo.InvariantCulture)).ToArray();
		return (float)(Math.Atan2(r[0] + r[2] / 2 - 960, 540 - (r[1] + r[3] / 2)) * 180 / Math.PI + 360) % 360;
	}

	// The bearing of a point from where the player stands, clockwise from its heading.
	static float Bearing(float[] from, float x, float z)
	{
		return (float)((Math.Atan2(x - from[0], z - from[2]) * 180 / Math.PI - from[3] + 720) % 360);
	}

	static void Points(string screen, string texture, float[] from, float x, float z)
	{
		float off = Math.Abs(Arrow(screen, texture) - Bearing(from, x, z));
		Assert.True(Math.Min(off, 360 - off) < 6, texture + " points " + Arrow(screen, texture) + ", not " + Bearing(from, x, z));
	}

	// The name of the first scene object whose name starts so.
	static string Name(Session s, string prefix) { string o = s.Objects(prefix)[0]; return o.Substring(0, o.IndexOf(" (")); }

	// Sends a message to an object as the engine's animation events do.
	static void SendMessage(Session s, string path, string message)
	{
		object go = s.Value(path, "Transform", "gameObject");
		go.GetType().GetMethod("SendMessage", new[] { typeof(string) }).Invoke(go, new object[] { message });
	}

	// Whether the vp_Component of that object has the state on.
	static bool State(Session s, string path, string component, string state)
	{
		foreach (object st in (IEnumerable)s.Value(path, component, "States"))
			if ((string)st.GetType().GetField("Name").GetValue(st) == state) return (bool)st.GetType().GetField("Enabled").GetValue(st);
		return false;
	}

	// Steps frames until the condition holds, up to the seconds given.
	static bool Within(Session s, double seconds, Func<bool> condition)
	{
		for (int i = 0; i < seconds * 60; i++) { if (condition()) return true; s.Do("wait 0.01"); }
		return condition();
	}

	[Fact]
	public void ActionOpensAndClosesTheFacedDoorWithinReachOnBothPeersWithItsSound()
	{
		Play(2, s =>
		{
			Session host = s[0], young = s[1];
			int h = host.Output.Length, c = young.Output.Length;
			// The hall's north door is 2.95 away from the eyes here, beyond actionDistance; then it is behind.
			young.Do("goto 22 0 5", "face 0", "press Action", "wait 1", "goto 22 0 6.5", "face 180", "press Action", "wait 1");
			Assert.DoesNotContain("sound: Door", Since(young, c) + Since(host, h));
			// Built open, it closes with its sound 0.8 s later, then opens, on both peers.
			young.Do("face 0", "press Action", "wait 1");
			foreach (string seen in new[] { Since(young, c), Since(host, h) })
				Assert.Matches("sound: DoorClose[12] after 0.8 s", seen);
			young.Do("press Action", "wait 1");
			foreach (string seen in new[] { Since(young, c), Since(host, h) })
				Assert.Matches("sound: DoorClose[12] after 0.8 s\n(.*\n)*sound: DoorOpen[12]\n", seen);
			// Doors with no clips in their sound groups still close and open on the other peer.
			foreach (object door in host.Components("Door(Clone)", "Door"))
				foreach (object group in (Array)door.GetType().GetField("doorSounds").GetValue(door))
				{
					var sound = group.GetType().GetField("sound");
					sound.SetValue(group, Array.CreateInstance(sound.FieldType.GetElementType(), 0));
				}
			h = host.Output.Length;
			young.Do("press Action", "wait 1", "press Action", "wait 1");
			Assert.Matches("sound: DoorOpen[12] after 0.8 s\n(.*\n)*sound: DoorOpen[12]\n", Since(host, h));
		});
	}

	[Fact]
	public void HeldActionTakesItemsIntoTheHudUntilFullWhichSlowAndAreThrownFromTheShootPoint()
	{
		Play(2, s =>
		{
			Session host = s[0], young = s[1];
			young.Do("goto 20 0 5", "face 0");
			float free = Where(young)[2];
			young.Do("axis Vertical 1", "wait 1", "axis Vertical 0");
			free = Where(young)[2] - free;

			string[] vases = host.Objects("Vase(Clone)").ToArray();
			Assert.Equal(9, vases.Length);
			young.Do("hold Action", "goto 23 0 5", "wait 0.5");
			string screen = young.Screen();
			Assert.Contains("hud texture InventoryVase at (1500,100 150x150)", screen);
			Assert.Matches("hud text \"/\"\nhud text \"15\"\nhud text \"2\"", screen);
			Assert.Contains("Vase(Clone) (-1000.0, -1000.0, -1000.0)", host.Objects("Vase"));
			// Eight vases weigh 16 of 15: the inventory is full, its halo pulses and the ninth stays.
			int c = young.Output.Length;
			foreach (string vase in vases.Where(v => !v.Contains("(23.0, 0.1, 5.0)")))
			{
				string[] p = vase.Substring(vase.IndexOf(" (") + 2).TrimEnd(')').Split(',');
				young.Do("goto " + p[0] + " 0 " + p[2], "wait 0.2");
			}
			young.Do("release Action");
			Assert.Equal(7, Count(Since(young, c), "sound: ItemAdded"));
			foreach (Session peer in s) Assert.Equal(8, peer.Objects("Vase").Count(v => v.Contains("-1000")));
			screen = young.Screen();
			Assert.Contains("hud text \"16\"", screen);
			Assert.Contains("hud texture InventoryVase at (1622,53 75x75)", screen);
			Func<string> halo = () => { young.Do("wait 0.1"); return Regex.Match(young.Screen(), "InventoryHalo at .* alpha ([\\d.]+)").Groups[1].Value; };
			Assert.True(new[] { halo(), halo(), halo() }.Distinct().Count() > 1);

			// Eight items slow the walk by 8 %.
			young.Do("goto 20 0 5", "face 0");
			float slow = Where(young)[2];
			young.Do("axis Vertical 1", "wait 1", "axis Vertical 0");
			slow = Where(young)[2] - slow;
			Assert.InRange(slow / free, 0.88f, 0.96f);

			// Fire1 throws the newest from the shoot point (0.3 right, 0.8 ahead of the eyes) on both peers.
			young.Do("goto 26.3 0 4", "face 0", "wait 0.3", "press Fire1");
			foreach (Session peer in s) Assert.Contains(peer.Objects("Vase"), v => Regex.IsMatch(v, @"\(26\.6, 1\.[45], [56]\.\d\)"));
			young.Do("wait 2");
			string landed = host.Objects("Vase").Single(v => v.Contains("(26.6"));
			Assert.Equal(landed, young.Objects("Vase").Single(v => v.Contains("(26.6")));
			screen = young.Screen();
			Assert.Contains("hud text \"14\"", screen);
			Assert.Contains("InventoryHalo at (1500,100 150x150) alpha 0\n", screen);
			// Thrown while running ahead, it flies further.
			young.Do("goto 28.3 0 2", "face 0", "wait 0.3", "hold Run", "axis Vertical 1", "wait 0.3", "press Fire1");
			float from = Where(young)[2];
			young.Do("axis Vertical 0", "release Run", "wait 2");
			string ran = host.Objects("Vase").Single(v => v.Contains("(28.6"));
			float Z(string v) { return float.Parse(v.Split(',')[2].TrimEnd(')'), CultureInfo.InvariantCulture); }
			Assert.True(Z(ran) - from > Z(landed) - 4f + 0.3f, ran + " vs " + landed);
		});
	}

	[Fact]
	public void TheStranglerGrabsAYoungInFrontUnlessShieldedHoldsHimTillDeathThenStaysDizzy()
	{
		Play(2, s =>
		{
			Session host = s[0], young = s[1];
			string strangler = "Strangler(Clone)", victim = Name(young, "Young");
			// A door between them (the hall's north one) stops him.
			host.Do("goto 22 0 7", "face 0");
			young.Do("goto 22 0 8.9", "face 180", "wait 1");
			Assert.Equal(100f, Where(young)[4]);
			// The raised shield (on both peers) stops him too; lowered, he grabs the young 1.2 ahead.
			host.Do("goto 18 0 5", "face 0", "hold Defense", "wait 0.2");
			foreach (Session peer in s) Assert.Equal(true, peer.Value(strangler + "/Fist(Clone)", "BoxCollider", "enabled"));
			young.Do("goto 18 0 6.2", "wait 1");
			Assert.Equal(100f, Where(young)[4]);
			host.Do("release Defense", "wait 0.2");
			foreach (Session peer in s) Assert.Equal(false, peer.Value(strangler + "/Fist(Clone)", "BoxCollider", "enabled"));
			host.Do("wait 0.3");
			// Held 0.73 ahead, facing him, seeing through his DummyCamStrang, losing 100 in timeToDie 5 s.
			float[] held = Where(young);
			Assert.Equal(new[] { 18f, 0f, 5.73f, 180f }, held.Take(4));
			Assert.Contains("FPCamera (18.0, 1.7, 6.2)", young.Objects("FPCamera"));
			young.Do("wait 1");
			Assert.InRange(held[4] - Where(young)[4], 18f, 22f);
			young.Do("until sound: Death 5");
			// Released dead: the young's controller is Dead, his hold undone (camera, radius), the
			// strangler moves again but stays dizzy.
			Assert.True(State(young, victim, "vp_FPController", "Dead"));
			young.Do("wait 0.1");
			Assert.Equal(true, young.Value(victim + "/FPCamera", "vp_FPCamera", "enabled"));
			Assert.NotEqual(0.01f, young.Value(victim, "CharacterController", "radius"));
			host.Do("wait 0.1");
			Assert.InRange((float)host.Value(strangler, "StrangulationStrangler", "dizzy"), 4f, 5f);
			host.Do("axis Vertical 1", "wait 0.5", "axis Vertical 0");
			Assert.True(Where(host)[2] > 6f);
			young.Do("until EndStrangled 6");
			host.Do("until EndAllStrangled 1");
		});
	}

	[Fact]
	public void WallsFallsAndDeathsHurtTheStranglerHealsWhenStillAndUnshieldedAndBloodDrips()
	{
		Play(2, s =>
		{
			Session host = s[0], young = s[1];
			// Walking (4 m/s) into the hall's west wall does nothing; running (7 m/s) hurts by 8.
			int h = host.Output.Length;
			host.Do("goto 20 0 2", "face 270", "axis Vertical 1", "wait 1", "goto 20 0 2", "hold Run", "wait 1", "axis Vertical 0", "release Run");
			Assert.Equal(1, Count(Since(host, h), "sound: WallCrash"));
			Assert.Equal(122f, Where(host)[4]);
			// A 4 m fall hurts by 11.6.
			host.Do("goto 20 4 5", "wait 1.5");
			Assert.Equal(110.4f, Where(host)[4], 1);
			// Still and shielded he does not heal; unshielded, secondsBeforeHealing 5 later he does.
			host.Do("hold Defense", "wait 6");
			Assert.Equal(110.4f, Where(host)[4], 1);
			host.Do("release Defense", "wait 4.5");
			Assert.Equal(110.4f, Where(host)[4], 1);
			host.Do("wait 1.5");
			Assert.InRange(Where(host)[4], 112f, 117f);

			// Below half life (BloodLeak's threshold) a young drips blood every 10 s, seen on both peers.
			young.Do("goto 22 100 5", "wait 5");
			Assert.InRange(Where(young)[4], 1f, 49f);
			young.Do("wait 10");
			foreach (Session peer in s) Assert.Contains(peer.Objects("BloodStain"), o => o.EndsWith("(22.0, 0.0, 5.0)"));
			// A deadly fall: the death sound, the controller Dead, the end screen of a suicide.
			young.Do("goto 22 300 5", "until sound: Death 9", "wait 0.1");
			Assert.True(State(young, Name(young, "Young"), "vp_FPController", "Dead"));
			young.Do("until EndSuicide 6");
		});
	}

	[Fact]
	public void AThrownItemHurtsTheYoungItHitsFromTheFrontAndStunsTheStranglerFreeingHisVictim()
	{
		Play(3, s =>
		{
			Session host = s[0], a = s[1], b = s[2];
			a.Do("hold Action", "goto 23 0 5", "wait 0.2", "goto 25 0 3", "wait 0.2", "release Action", "face 90", "goto 22 0 4.7");
			// b faces a, 6 m east: the item hits his front, he loses Item.damage 20 on his own peer.
			b.Do("face 270", "goto 29 0 4.7", "wait 0.3");
			int c = b.Output.Length;
			a.Do("press Fire1");
			Func<Session, bool> front = peer => (bool)peer.Value("Young2(Clone)", "AnimationYoung", "FowardHit");
			Assert.True(Within(a, 1, () => front(b) || front(host)));
			Assert.Equal(80f, Where(b)[4]);
			Assert.Matches("sound: YoungHit[12]", Since(b, c));
			Assert.False((bool)b.Value("Young2(Clone)", "AnimationYoung", "BackHit"));

			// The strangler holds b; a's item hits the strangler's side: he loses 20 and is stunned,
			// and b is let go.
			b.Do("goto 18 0 6.2", "face 180", "wait 0.5");
			Assert.Equal(new[] { 18f, 0f, 5.73f }, Where(b).Take(3));
			float life = Where(host)[4];
			a.Do("goto 24 0 4.4", "face 270", "wait 0.2", "press Fire1", "wait 0.5");
			Assert.Equal(life - 20f, Where(host)[4]);
			float freed = Where(b)[4];
			host.Do("axis Vertical 1", "wait 1", "axis Vertical 0");
			Assert.Equal(freed, Where(b)[4]);
			Assert.Equal(5f, Where(host)[2]);
			b.Do("face 0", "axis Vertical 1", "wait 0.5", "axis Vertical 0");
			Assert.True(Where(b)[2] > 7f);
		});
	}

	[Fact]
	public void TheDeadStranglersKeyIsTakenPointedAtDroppedWhenHitAndOpensTheExitBackToTheLobby()
	{
		Play(3, s =>
		{
			Session host = s[0], a = s[1], b = s[2];
			Assert.Equal(1f, Where(host)[5]);
			Assert.Equal(3, host.Objects("Frontale").Count);
			// Killed (by the k key, as by objects): his lamp goes off everywhere, the youngs are told,
			// and the key drops where he stands.
			int[] marks = s.Select(x => x.Output.Length).ToArray();
			host.Do("goto 20 0 3", "wait 0.3", "hold k", "wait 0.05", "release k", "wait 0.5");
			for (int i = 0; i < 3; i++)
			{
				Assert.Contains("sound: KeyDrop", Since(s[i], marks[i]));
				Assert.Equal(2, s[i].Objects("Frontale").Count);
				Assert.Contains("Key(Clone) (20.0, 0.0, 3.0)", s[i].Objects("Key"));
			}
			Assert.Equal(1, Count(Since(host, marks[0]), "sound: Death"));
			Assert.Contains("Label \"Le strangler est mort\"", a.Screen()); // "Strangler is dead"
			b.Do("goto 30 0 6", "face 0", "wait 0.2");
			Points(b.Screen(), "KeyArrow", Where(b), 20, 3);
			// a takes it: the key in his HUD, his compass at the exit, b's at him.
			a.Do("face 0", "goto 20 0 2.6", "hold Action", "wait 0.3", "release Action", "goto 21 0 5", "wait 0.3");
			Assert.Equal(1f, Where(a)[5]);
			string screen = a.Screen();
			Assert.Contains("hud texture InventoryKey", screen);
			Points(screen, "ExitArrow", Where(a), 24, 0.5f);
			Points(b.Screen(), "KeyArrow", Where(b), 21, 5);
			// Hurt by a fall, a drops it where he lands; b's compass turns to the key.
			a.Do("goto 28 4 2", "wait 1.5", "goto 21 0 5", "wait 0.3");
			Assert.Equal(0f, Where(a)[5]);
			Assert.DoesNotContain("InventoryKey", a.Screen());
			Points(b.Screen(), "KeyArrow", Where(b), 28, 2);
			// b takes it into the exit: he escaped, a is left behind, the host lost, then the lobby.
			b.Do("face 0", "goto 28 0 1.6", "hold Action", "wait 0.3", "release Action", "goto 24 0 0.5");
			b.Do("until EndEscape 2");
			a.Do("until EndLeftBehind 1");
			host.Do("until EndKilledByVictims 1", "until level loaded: 0 7");
			for (int i = 1; i < 3; i++) s[i].WaitFor("level loaded: 0", marks[i], 2);
			Assert.Contains("Button \"Démarrer\"", host.Screen());
		});
	}

	[Fact]
	public void CryShoutsOnEveryPeerOncePerTimeBetweenTwoShoutsAndTheOthersSeeAFadingMarkTowardIt()
	{
		Play(2, s =>
		{
			Session host = s[0], young = s[1];
			int h = host.Output.Length, c = young.Output.Length;
			// timeBetweenTwoShouts is 5 s, counted from the spawn.
			young.Do("wait 5", "press Cry", "wait 2", "press Cry");
			foreach (string seen in new[] { Since(host, h), Since(young, c) }) Assert.Equal(1, Count(seen, "sound: Shout"));
			Assert.DoesNotContain("Hearing", young.Screen());
			// The strangler at (18, 0, 5) facing north hears it at his right; the mark is gone 5 s on.
			Points(host.Screen(), "HearingArrow(Clone)", Where(host), 22, 5);
			host.Do("wait 3.5");
			Assert.DoesNotContain("HearingArrow", host.Screen());
			young.Do("press Cry", "wait 0.5");
			foreach (string seen in new[] { Since(host, h), Since(young, c) }) Assert.Equal(2, Count(seen, "sound: Shout"));
		});
	}

	[Fact]
	public void FootstepEventsSoundTheFloorUnderThePlayerMarbleCarpetOrWood()
	{
		Play(2, s =>
		{
			Session young = s[1];
			string me = Name(young, "Young");
			foreach (string[] floor in new[] { new[] { "22 0 5", "Marble" }, new[] { "30 0 10", "Carpet" }, new[] { "16 0 26", "Wood" } })
			{
				young.Do("goto " + floor[0], "wait 0.2");
				int c = young.Output.Length;
				SendMessage(young, me, "walk");
				Assert.Equal(0.5f, young.Value(me, "AudioSource", "volume"));
				SendMessage(young, me, "run");
				SendMessage(young, me, "hit");
				young.Do("wait 0.1");
				Assert.Matches("^sound: Walk" + floor[1] + "\nsound: Run" + floor[1] + "\nsound: Punch[12]\n", Since(young, c));
			}
		});
	}

	// The physics rules the jobs rest on. Pinned above: rays leave out the colliders they start in
	// (the door seen from inside the young's own boxes, the strangler's ray) but hit a face they
	// start on (footsteps), the layer mask (strangling through the young's PlayerCollider box), a
	// body starting half in the floor stays (the dropped key), contact points (front hit). Here: a
	// trigger fires once per entry, and a thrown body stops on what it touches.
	[Fact]
	public void ATriggerTakesOncePerEntryAndAThrownBodyStopsOnTheWallThenTheFloor()
	{
		Play(2, s =>
		{
			Session host = s[0], young = s[1];
			int c = young.Output.Length;
			// Thrown point-blank at the hall's west wall with Action held, the vase stops on the wall,
			// drops to the floor inside the pick-up zone and stays there: it entered the zone in flight.
			young.Do("hold Action", "goto 25 0 3", "wait 0.2", "face 270", "goto 17.2 0 2", "wait 0.2", "press Fire1", "wait 1.5");
			Assert.Equal(1, Count(Since(young, c), "sound: ItemAdded"));
			Assert.Equal(1, Count(Since(young, c), "sound: VaseBreak"));
			foreach (Session peer in s) Assert.Contains(peer.Objects("Vase"), v => Regex.IsMatch(v, @"\(16\.[12], 0\.[12], 2\.3\)"));
			// Let go and held again, the zone begins to overlap it anew and takes it.
			young.Do("release Action", "wait 0.2", "hold Action", "wait 0.2");
			Assert.Equal(2, Count(Since(young, c), "sound: ItemAdded"));
			Assert.DoesNotContain(host.Objects("Vase"), v => v.Contains("(16."));
		});
	}
}
