// LAN games between two hosts: two network namespaces joined by a veth pair, made by the test.
using System;
using System.Diagnostics;
using Xunit;
using static GameRun;

public sealed class TwoHosts : IDisposable
{
	public readonly string A, B;
	public const string AddressA = "10.77.0.1", Broadcast = "10.77.0.255";

	/// <summary>
	/// Runs one iproute2 command to its end and throws with its error text when the exit code is
	/// non-zero; stderr is read before WaitForExit, so a full pipe cannot block the child.
	/// </summary>
	static void Ip(string args)
	{
		using (Process p = Process.Start(new ProcessStartInfo("ip", args) { UseShellExecute = false, RedirectStandardError = true }))
		{
			string error = p.StandardError.ReadToEnd();
			p.WaitForExit();
			if (p.ExitCode != 0) throw new InvalidOperationException("ip " + args + ": " + error);
		}
	}

	public TwoHosts()
	{
		// The process id modulo 10000 keeps the veth names as short as "va1234", within the Linux
		// interface name length, and lets separate test runs build their own namespaces side by
		// side.
		string id = (Environment.ProcessId % 10000).ToString();
		A = "gameA" + id; B = "gameB" + id;
		Ip("netns add " + A);
		Ip("netns add " + B);
		// The veth pair is made in the current namespace and each end is then moved into its own
		// namespace. Both ends share the /24 and its broadcast address, so the host's broadcasts
		// reach B.
		Ip("link add va" + id + " type veth peer name vb" + id);
		Ip("link set va" + id + " netns " + A);
		Ip("link set vb" + id + " netns " + B);
		Ip("-n " + A + " addr add " + AddressA + "/24 brd " + Broadcast + " dev va" + id);
		Ip("-n " + B + " addr add 10.77.0.2/24 brd " + Broadcast + " dev vb" + id);
		foreach (string ns in new[] { A, B }) { Ip("-n " + ns + " link set lo up"); }
		Ip("-n " + A + " link set va" + id + " up");
		Ip("-n " + B + " link set vb" + id + " up");
	}

	public void Dispose()
	{
		// Deleting a namespace also removes the veth end inside it, and with it the peer. A
		// failure on A is swallowed, so B is still deleted.
		foreach (string ns in new[] { A, B }) try { Ip("netns del " + ns); } catch (InvalidOperationException) { }
	}
}

public class LanTests
{
	[Fact]
	public void ALanGameIsAnnouncedListedJoinedAndDroppedWhenItsHostGoes()
	{
		// The client finds the game only through the host's broadcast on the veth subnet, so it is
		// listed as a [ LOCAL ] entry. Two clicks on that entry join it. Once the host quits and
		// its broadcasts stop, the entry must be gone from the list within 7 s.
		using (var hosts = new TwoHosts())
		using (Peer host = Peer.Inside(hosts.A, NewPrefs("playVideo=0\n"), "--broadcast", TwoHosts.Broadcast, "--master", "127.0.0.1:9"),
			client = Peer.Inside(hosts.B, NewPrefs("playVideo=0\n"), "--master", "127.0.0.1:9"))
		{
			host.Do("wait 0.2", "click Jouer", "type txtfGameName Cellar", "click Créer");
			host.WaitFor("listening on port 25001");
			client.Do("wait 0.2", "click Jouer", "until [ LOCAL ] Cellar 10");
			Seen(client.Screen(), "[ LOCAL ] Cellar (Player)\t\t0 / 3");
			client.Do("click [ LOCAL ] Cellar", "click [ LOCAL ] Cellar");
			client.WaitFor("connected to " + TwoHosts.AddressA + ":25001 as player 1");
			host.Do("until Player a rejoint la partie 10", "wait 1.5");
			client.Do("click Retour", "until Cellar 10");
			Seen(client.Screen(), "[ LOCAL ] Cellar (Player)");
			host.Send("quit");
			client.Do("wait 7");
			Assert.DoesNotContain("Cellar", client.Screen());
		}
	}
}
