// Part of the engine stand-in: Unity 4's legacy MasterServer API, talking to the stand-in program in stubs/MasterServer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class HostData
    {
        /// <summary>
        /// useNat and passwordProtected are never set by this class, so they read false; in Unity
        /// they tell whether the host uses NAT punchthrough and whether it has an incoming
        /// password.
        /// </summary>
        public bool useNat;
        public string gameType;
        public string gameName;
        public int connectedPlayers;
        public int playerLimit;
        public string[] ip;
        public int port;
        public bool passwordProtected;
        public string comment;
        /// <summary>
        /// The host list fills this with an empty string, whereas Unity gives the host's GUID,
        /// which is used to connect through NAT.
        /// </summary>
        public string guid;
    }

    /// <summary>
    /// Covers registering, unregistering and host lists; Unity's class also has ClearHostList,
    /// updateRate and dedicatedServer, which this one lacks.
    /// </summary>
    public sealed class MasterServer
    {
        public static string ipAddress = "127.0.0.1";
        public static int port = 23466;

        const int ConnectTimeoutMs = 3000;
        const int RetryDelayMs = 1000;
        static readonly object Sync = new object();
        static readonly UTF8Encoding Utf8 = new UTF8Encoding(false);

        // Registration state; the connection is made on a background task, written from the main thread.
        static bool wantRegistered, connecting;
        static string regType, regName, regComment;
        static int regGeneration, sentPlayers = -1, sentLimit = -1;
        static TcpClient regClient;
        static StreamWriter regWriter;
        static DateTime nextAttempt;

        static HostData[] hostList = new HostData[0];
        static int listGeneration;

        // Failures are logged once per kind until that kind succeeds again; logged from the main thread only.
        static readonly HashSet<string> failedKinds = new HashSet<string>();
        static readonly List<string> pendingLogs = new List<string>();

        public static void RegisterHost(string gameTypeName, string gameName, string comment)
        {
            if (!Network.isServer)
            {
                lock (Sync) Fail("notserver", "MasterServer.RegisterHost: not a server, nothing registered");
                FlushLogs();
                return;
            }
            lock (Sync)
            {
                failedKinds.Remove("notserver");
                wantRegistered = true;
                regType = gameTypeName;
                regName = gameName;
                regComment = comment;
                sentPlayers = sentLimit = -1;
                nextAttempt = DateTime.MinValue;
            }
            Tick();
        }

        public static void UnregisterHost()
        {
            lock (Sync)
            {
                wantRegistered = false;
                regGeneration++;
                CloseRegistration(true);
            }
        }

        public static void RequestHostList(string gameTypeName)
        {
            int generation;
            lock (Sync) generation = ++listGeneration;
            string host = ipAddress;
            int p = port;
            // The answer is only kept for PollHostList; no OnMasterServerEvent with
            // HostListReceived follows, as it does in Unity.
            Task.Run(() =>
            {
                var list = new List<HostData>();
                try
                {
                    using (var client = Connect(host, p))
                    using (var stream = client.GetStream())
                    using (var reader = new StreamReader(stream, Utf8))
                    using (var writer = new StreamWriter(stream, Utf8) { NewLine = "\n" })
                    {
                        client.ReceiveTimeout = ConnectTimeoutMs;
                        writer.Write("LIST\t" + Wire.Escape(gameTypeName) + "\n");
                        writer.Flush();
                        string[] head = (reader.ReadLine() ?? "").Split('\t');
                        if (head[0] != "GAMES" || head.Length != 2) throw new IOException("bad answer");
                        int n = int.Parse(head[1]);
                        for (int i = 0; i < n; i++)
                        {
                            string[] f = (reader.ReadLine() ?? "").Split('\t');
                            if (f[0] != "GAME" || f.Length != 8) throw new IOException("bad answer");
                            list.Add(new HostData
                            {
                                gameType = Wire.Unescape(f[1]), gameName = Wire.Unescape(f[2]), comment = Wire.Unescape(f[3]),
                                ip = new[] { f[4] }, port = int.Parse(f[5]), connectedPlayers = int.Parse(f[6]), playerLimit = int.Parse(f[7]),
                                guid = ""
                            });
                        }
                    }
                    lock (Sync) failedKinds.Remove("list");
                }
                catch (Exception e)
                {
                    list.Clear();
                    // A failed request empties the host list and is only logged, whereas Unity
                    // calls OnFailedToConnectToMasterServer on scripts.
                    lock (Sync) Fail("list", "MasterServer: host list request to " + host + ":" + p + " failed (" + Reason(e) + ")");
                }
                lock (Sync) { if (generation == listGeneration) hostList = list.ToArray(); }
            });
        }

        public static HostData[] PollHostList()
        {
            FlushLogs();
            lock (Sync)
            {
                var copy = new HostData[hostList.Length];
                for (int i = 0; i < copy.Length; i++)
                {
                    HostData h = hostList[i];
                    copy[i] = new HostData
                    {
                        useNat = h.useNat, gameType = h.gameType, gameName = h.gameName, connectedPlayers = h.connectedPlayers,
                        playerLimit = h.playerLimit, ip = (string[])h.ip.Clone(), port = h.port, passwordProtected = h.passwordProtected,
                        comment = h.comment, guid = h.guid
                    };
                }
                return copy;
            }
        }

        internal static void Tick()
        {
            bool isServer = Network.isServer;
            int players = (Network.connections == null ? 0 : Network.connections.Length) + 1;
            int limit = Network.maxConnections + 1;
            lock (Sync)
            {
                if (!wantRegistered) { }
                else if (!isServer) { wantRegistered = false; regGeneration++; CloseRegistration(true); }
                else if (regWriter != null)
                {
                    if (IsClosed(regClient))
                    {
                        CloseRegistration(false);
                        Fail("register", "MasterServer: lost the connection to " + ipAddress + ":" + port + ", will register again");
                    }
                    else if (players != sentPlayers || limit != sentLimit)
                    {
                        try
                        {
                            regWriter.Write("REGISTER\t" + Wire.Escape(regType) + "\t" + Wire.Escape(regName) + "\t" + Wire.Escape(regComment) + "\t"
                                + Network.ServerPort + "\t" + players + "\t" + limit + "\n");
                            regWriter.Flush();
                            sentPlayers = players;
                            sentLimit = limit;
                        }
                        catch (Exception e)
                        {
                            CloseRegistration(false);
                            // A failed registration is likewise only logged, not reported through
                            // OnFailedToConnectToMasterServer as in Unity.
                            Fail("register", "MasterServer: registration with " + ipAddress + ":" + port + " failed (" + Reason(e) + ")");
                        }
                    }
                }
                else if (!connecting && DateTime.UtcNow >= nextAttempt) StartConnect();
            }
            FlushLogs();
        }

        // Called under Sync.
        static void StartConnect()
        {
            connecting = true;
            int generation = regGeneration;
            string host = ipAddress;
            int p = port;
            Task.Run(() =>
            {
                TcpClient client = null;
                string error = null;
                try { client = Connect(host, p); }
                catch (Exception e) { error = Reason(e); }
                lock (Sync)
                {
                    connecting = false;
                    if (client != null && generation == regGeneration && wantRegistered)
                    {
                        // A new connection counts as registered without any event, where Unity
                        // sends OnMasterServerEvent with RegistrationSucceeded.
                        regClient = client;
                        regWriter = new StreamWriter(client.GetStream(), Utf8) { NewLine = "\n" };
                        sentPlayers = sentLimit = -1;
                        failedKinds.Remove("register");
                        return;
                    }
                    if (client != null) client.Close();
                    if (error != null)
                    {
                        nextAttempt = DateTime.UtcNow.AddMilliseconds(RetryDelayMs);
                        Fail("register", "MasterServer: cannot reach " + host + ":" + p + " to register (" + error + "), retrying");
                    }
                }
            });
        }

        // Called under Sync.
        static void CloseRegistration(bool sayUnregister)
        {
            if (regClient == null) return;
            try
            {
                if (sayUnregister) { regWriter.Write("UNREGISTER\n"); regWriter.Flush(); }
            }
            catch (Exception) { }
            try { regClient.Close(); } catch (Exception) { }
            regClient = null;
            regWriter = null;
            sentPlayers = sentLimit = -1;
        }

        // The master server sends nothing on a registration connection, so readable means closed.
        static bool IsClosed(TcpClient c)
        {
            try { return c.Client.Poll(0, SelectMode.SelectRead) && c.Available == 0; }
            catch (Exception) { return true; }
        }

        static TcpClient Connect(string host, int p)
        {
            var client = new TcpClient { NoDelay = true };
            try
            {
                if (!client.ConnectAsync(host, p).Wait(ConnectTimeoutMs)) throw new TimeoutException("connect timed out");
                return client;
            }
            catch (Exception)
            {
                client.Close();
                throw;
            }
        }

        // Called under Sync.
        static void Fail(string kind, string message)
        {
            if (failedKinds.Add(kind)) pendingLogs.Add(message);
        }

        static void FlushLogs()
        {
            string[] logs;
            lock (Sync)
            {
                if (pendingLogs.Count == 0) return;
                logs = pendingLogs.ToArray();
                pendingLogs.Clear();
            }
            foreach (string m in logs) Debug.Log(m);
        }

        static string Reason(Exception e)
        {
            if (e is AggregateException a && a.InnerException != null) e = a.InnerException;
            return e.Message;
        }
    }
}

