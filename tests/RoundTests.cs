// The round: level 1 built on every peer, the players spawned, moving and looking, the end of a
// round and the in-game menu, between a host and a client stepped together in this process.
using System;
using System.Text.RegularExpressions;
using Xunit;
using static GameRun;

public class RoundTests
{
	const string NoIntro = "playVideo=0\n";

	// A host and a client in level 1, after the lobby's countdown.
	public static Session[] Round(MasterServerRun master, int seed, string clientPrefs = NoIntro)
	{
		var host = new Session(NewPrefs(NoIntro), "--master", master.Address);
		var client = new Session(NewPrefs(clientPrefs), "--master", master.Address);
		Session.Pair(host, client);
		host.Do("wait 0.2", "click Jouer", "type txtfMapSeed " + seed, "click Source : LAN", "click Créer");
		client.Do("wait 0.2", "click Jouer", "until [INTERNET] 10",  "click [INTERNET]", "click [INTERNET]", "until Vous avez rejoint la partie 10");
		host.Do("until a rejoint la partie 10", "click Démarrer", "until level loaded: 1 10");
		client.WaitFor("level loaded: 1");
		client.Do("wait 1");
		return new[] { host, client };
	}

	static int Count(string text, string part) { return Regex.Matches(text, Regex.Escape(part)).Count; }

	[Fact]
	public void EveryPeerBuildsTheSameManorFromTheSeedAndTheHostSpawnsItsParts()
	{
		using (var master = new MasterServerRun())
		{
			Session[] one = Round(master, 4242);
			Session host = one[0], client = one[1];
			Assert.NotEmpty(host.Objects("Room"));
			Assert.Equal(host.Objects("Room"), client.Objects("Room"));
			Assert.Equal(host.Objects("Corridor"), client.Objects("Corridor"));
			int doors = Count(host.Output, "sound: DoorOpen");
			Assert.True(doors > 0);
			Assert.Equal(doors, Count(client.Output, "sound: DoorOpen"));
			foreach (string part in new[] { "Door(Clone)", "Key(Clone)", "Painting(Clone)", "Chair(Clone)" })
			{
				Assert.NotEmpty(client.Objects(part));
				Assert.Equal(host.Objects(part).Count, client.Objects(part).Count);
			}
			host.Dispose();
			client.Dispose();
			Session[] other = Round(master, 777);
			Assert.NotEqual(one[0].Objects("Room"), other[0].Objects("Room"));
		}
	}
}
