// The multiplayer jobs between two starts on this machine, with the master-server stand-in.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;
using static GameRun;

public sealed class MasterServerRun : IDisposable
{
	readonly Process m_process;
	public readonly int Port;
	public readonly StringBuilder Log = new StringBuilder();

	public MasterServerRun()
	{
		// Binding port 0 lets the system choose a free loopback port. The probe is stopped at once
		// so that the master server can bind that port itself.
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		Port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		var info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
		info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "MasterServer.dll"));
		info.ArgumentList.Add("--port");
		info.ArgumentList.Add(Port.ToString());
		m_process = Process.Start(info);
		// Output lines arrive on another thread, so each append and each read of Log takes the
		// lock.
		m_process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (Log) Log.AppendLine(e.Data); };
		m_process.BeginOutputReadLine();
		WaitFor("listening");
	}

	public void WaitFor(string text)
	{
		// Polls every 50 ms for at most 200 rounds, about 10 s, and then fails with the whole log
		// so far.
		for (int i = 0; i < 200; i++) { lock (Log) if (Log.ToString().Contains(text)) return; Thread.Sleep(50); }
		throw new Xunit.Sdk.XunitException("master server did not print \"" + text + "\":\n" + Log);
	}

	public string Address { get { return "127.0.0.1:" + Port; } }

	// The in-process games that use it are quit with it, so the next test finds the ports free.
	public readonly System.Collections.Generic.List<Session> Sessions = new System.Collections.Generic.List<Session>();

	public void Dispose()
	{
		// Sessions are disposed before the server is killed. Kill(true) also ends any child
		// processes of the dotnet host.
		foreach (Session s in Sessions) s.Dispose();
		m_process.Kill(true);
		m_process.Dispose();
	}
}

public class NetworkTests
{
	const string NoIntro = "playVideo=0\n";

	static Peer Start(MasterServerRun master) { return new Peer(NewPrefs(NoIntro), "--master", master.Address); }

	// Five starts in this process, stepped together, quit with the master server.
	static Session[] Five(MasterServerRun master)
	{
		var all = new Session[5];
		// Each session gets its own new prefs file without the intro and the same master address.
		// They are added to master.Sessions, so disposing the master also quits them.
		for (int i = 0; i < all.Length; i++) all[i] = new Session(NewPrefs(NoIntro), "--master", master.Address);
		Session.Pair(all);
		master.Sessions.AddRange(all);
		return all;
	}

	// The host creates an internet game and the client joins it from the server room's list.
	static void HostAndJoin(Peer host, Peer client, MasterServerRun master)
	{
		// Clicking "Source : LAN" switches the game to internet: the master logs "registered:
		// Manor" and the client lists it as [INTERNET]. Two clicks on the entry join it, and the
		// host then listens on port 25001.
		host.Do("wait 0.2", "click Jouer", "type txtfGameName Manor", "click Source : LAN", "click Créer");
		host.WaitFor("listening on port 25001");
		master.WaitFor("registered: Manor");
		client.Do("wait 0.2", "click Jouer", "until [INTERNET] Manor 10", "click [INTERNET] Manor", "click [INTERNET] Manor");
		client.WaitFor("connected to 127.0.0.1:25001 as player 1");
		host.WaitFor("player 1 joined");
		client.Do("until Vous avez rejoint la partie 30");
		host.Do("until Player a rejoint la partie 10");
	}

	[Fact]
	public void HostCreatesAnInternetGameAndAClientJoinsFromTheList()
	{
		using (var master = new MasterServerRun())
		using (Peer host = Start(master), client = Start(master))
		{
			// Typing 12 into the max-players field shows 10 a moment later. With 4 typed instead,
			// one joined client reads "1 / 3": the host takes one of the four places.
			host.Do("wait 0.2", "click Jouer", "type txtfMaxPlayers 12", "wait 0.1");
			Seen(host.Screen(), "TextField \"10\" style=textfield name=txtfMaxPlayers");
			host.Do("type txtfMaxPlayers 4", "type txtfMapSeed 777");
			HostAndJoin(host, client, master);
			string lobby = host.Screen();
			Seen(lobby, "Label \"Manor\" style=bigText", "TextField \"777\" style=textfield name=txtfMapSeed", "Vous avez créé un serveur", "Player a rejoint la partie", "\"1 / 3\"");
			Seen(client.Screen(), "Seed : 777", "Texture \"Avatar0\"", "\"1 / 3\"");
		}
	}

	[Fact]
	public void LobbyChatNamesAvatarsReadinessSeedAndStartReachTheOtherPeer()
	{
		using (var master = new MasterServerRun())
		using (Peer host = Start(master), client = Start(master))
		{
			HostAndJoin(host, client, master);
			// The chat line, nickname, the click on #11 and readiness must all appear on the
			// host's lobby, and the seed and host nickname on the client's. After Démarrer both
			// peers play StartGame, show a countdown from 5, and load level 1 within 15 s.
			client.Do("type txtfChatSend hello host", "click Envoyer", "type txtfNickname Alice", "click #11", "click Prêt(e)");
			host.Do("until Alice 10", "type txtfMapSeed 4242", "type txtfNickname Bob", "wait 0.5");
			string hostLobby = host.Screen();
			Seen(hostLobby, "Player : hello host", "Label \"Alice\"", "Texture \"Avatar1\"", "Texture \"Ready\"");
			client.Do("until Seed : 4242 10", "until Bob 10");
			host.Do("click Démarrer");
			host.WaitFor("sound: StartGame");
			client.WaitFor("sound: StartGame");
			Seen(client.Screen(), "Label \"5\" style=title");
			host.WaitFor("level loaded: 1", 15);
			client.WaitFor("level loaded: 1", 15);
		}
	}

	[Fact]
	public void WithoutTheDebugModeTheHostMayStartOnlyWithFourPlayersInAllReady()
	{
		using (var master = new MasterServerRun())
		{
			Session[] all = Five(master);
			Session host = all[0];
			host.Do("wait 0.2", "click Jouer", "type txtfMaxPlayers 5", "click Source : LAN", "click Créer");
			// Turns the debug mode off by reflection, so that the four-ready rule applies: the
			// host plus three ready clients.
			host.Value("ObjectMainMenu", "games_room", "m_bDebugMode", false);
			string[] join = { "wait 0.2", "click Jouer", "until [INTERNET] 30", "click [INTERNET]", "click [INTERNET]", "until Vous avez rejoint la partie 30" };
			for (int i = 1; i < 4; i++) all[i].Do(join.Concat(new[] { "click Prêt(e)", "wait 0.5" }).ToArray());
			Assert.Contains("Button \"Démarrer\"", host.Screen());
			// Once a newcomer who is not ready leaves, the others are all ready again; one more
			// leaving leaves too few.
			all[4].Do(join);
			// Here the fifth player, who joined without clicking ready, leaves again.
			all[4].Do("click Retour", "wait 0.5");
			Assert.Contains("Button \"Démarrer\"", host.Screen());
			all[3].Do("click Retour", "wait 0.5");
			Assert.DoesNotContain("Démarrer", host.Screen());
		}
	}

	[Fact]
	public void ALeavingClientIsDroppedAndALeavingHostSendsTheClientBack()
	{
		using (var master = new MasterServerRun())
		using (Peer host = Start(master), client = Start(master))
		{
			HostAndJoin(host, client, master);
			// Leaving with Retour takes the host's count from "1 / 3" back to "0 / 3" and removes
			// the client's avatar. After the client rejoins, quitting the host sends it back to
			// the game list with a message.
			client.Do("click Retour");
			host.Do("until Player a quitté la partie 10", "wait 0.5");
			string lobby = host.Screen();
			Seen(lobby, "\"0 / 3\"");
			Assert.DoesNotContain("Avatar0", lobby);
			client.Do("until [INTERNET] Manor 10", "click [INTERNET] Manor", "click [INTERNET] Manor", "until Vous avez rejoint la partie 30");
			host.Send("quit");
			client.WaitFor("disconnected from server");
			client.Do("until Hôte déconnecté 10");
			Seen(client.Screen(), "Rejoindre une partie", "L'hôte de votre partie est parti.");
		}
	}

	[Fact]
	public void ServerRoomListsAnnouncedGamesDropsThemAndReportsAFailedJoin()
	{
		// The master address is on loopback and is never started here, so only datagrams sent to
		// UDP port 25002 fill the list. Language=1 makes the room English.
		using (var client = new Peer(NewPrefs(NoIntro + "Language=1\n"), "--master", "127.0.0.1:9"))
		using (var udp = new UdpClient())
		{
			client.Do("wait 0.2", "click Play", "wait 0.5");
			// Fields are joined by "--kulustkil-". The good packet gives the name Attic, "2 / 5"
			// and the host Carol. The bad packet, with "x" where a number stands and fewer fields,
			// must not be listed.
			byte[] bad = Encoding.ASCII.GetBytes("Broken--kulustkil-x--kulustkil-3");
			byte[] good = Encoding.ASCII.GetBytes("Attic--kulustkil-2--kulustkil-5--kulustkil-9--kulustkil-Carol");
			udp.Send(bad, bad.Length, "127.0.0.1", 25002);
			udp.Send(good, good.Length, "127.0.0.1", 25002);
			client.Do("until Attic 5");
			string room = client.Screen();
			Seen(room, "[ LOCAL ] Attic (Carol)\t\t2 / 5");
			Assert.DoesNotContain("Broken", room);
			// Nothing listens for Attic, so the join fails and an error dialog appears. The entry
			// is not announced again and must be gone 6 s after the dialog is closed.
			client.Do("click [ LOCAL ] Attic", "click [ LOCAL ] Attic");
			client.WaitFor("failed to connect: ");
			client.Do("until Can't connect to host. 10", "click OK", "wait 6");
			Assert.DoesNotContain("Attic", client.Screen());
			// Leaving the room and coming back stops and restarts the search while a receive waits.
			client.Do("click Back", "wait 0.5", "click Play", "wait 0.5", "click Back", "wait 0.5");
			Assert.DoesNotContain("exception", client.Output);
		}
	}

	[Fact]
	public void AFullServerRefusesOneMoreWithItsOwnMessage()
	{
		using (var master = new MasterServerRun())
		{
			Session[] all = Five(master);
			// The host keeps the default number of players. Clients 1 to 3 connect as players 1 to
			// 3, and the fourth is refused with TooManyConnectedPlayers and the "Serveur plein."
			// message.
			all[0].Do("wait 0.2", "click Jouer", "click Source : LAN", "click Créer");
			for (int i = 1; i < all.Length; i++)
			{
				all[i].Do("wait 0.2", "click Jouer", "until [INTERNET] 30", "wait 0.1");
				// The list scrolls over the internet game too: its height is one line of 40 + 5.
				object view = ((Array)all[i].Value("ObjectMainMenu", "games_room", "m_scrollViewGameServers")).GetValue(0);
				object rect = view.GetType().GetField("m_Rect").GetValue(view);
				Assert.Equal(45f, rect.GetType().GetProperty("yMax").GetValue(rect));
				all[i].Do("click [INTERNET]", "click [INTERNET]", "wait 1");
			}
			for (int i = 1; i < 4; i++) Seen(all[i].Output, "connected to 127.0.0.1:25001 as player " + i);
			Seen(all[4].Output, "failed to connect: TooManyConnectedPlayers");
			Seen(all[4].Screen(), "Serveur plein.");
		}
	}
}
