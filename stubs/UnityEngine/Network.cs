// Part of the engine stand-in (namespace UnityEngine): Unity 4's legacy network API over TCP. Sockets
// run on background threads; every engine call (messages, RPCs, instantiates) happens on the main
// thread in Receive(). Frames are length-prefixed binary messages; the server relays and buffers.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	/// <summary>
	/// Background socket threads put events on one concurrent queue, and Receive empties it on the
	/// main thread; each call handles at most the events queued when it starts, and it stops early
	/// once isMessageQueueRunning is false. s_session goes up on every connect, disconnect and
	/// failure, so events and writes from an older session are dropped. The server keeps Inst
	/// frames and buffered RPCs in s_buffer, along with the latest State frame of each view. A
	/// joining client gets all of these, in that order, right after its Welcome. Send syncs state
	/// at sendRate and sends a view's values only when their bytes differ from the last ones sent.
	/// </summary>
	public enum RPCMode { Server = 0, Others = 1, OthersBuffered = 5, All = 2, AllBuffered = 6 }
	public enum NetworkConnectionError { NoError = 0, RSAPublicKeyMismatch = 21, InvalidPassword = 23, ConnectionFailed = 15, TooManyConnectedPlayers = 18, ConnectionBanned = 22, AlreadyConnectedToServer = 16, AlreadyConnectedToAnotherServer = -1, CreateSocketOrThreadFailure = -2, IncorrectParameters = -3, EmptyConnectTarget = -4, InternalDirectConnectFailed = -5, NATTargetNotConnected = 69, NATTargetConnectionLost = 71, NATPunchthroughFailed = 73 }
	public enum NetworkDisconnection { LostConnection = 20, Disconnected = 19 }
	public enum NetworkPeerType { Disconnected = 0, Server = 1, Client = 2, Connecting = 3 }

	public struct NetworkPlayer
	{
		internal int m_index;
		internal NetworkPlayer(int index) { m_index = index; }
		public static bool operator ==(NetworkPlayer a, NetworkPlayer b) { return a.m_index == b.m_index; }
		public static bool operator !=(NetworkPlayer a, NetworkPlayer b) { return a.m_index != b.m_index; }
		public override bool Equals(object o) { return o is NetworkPlayer && ((NetworkPlayer)o).m_index == m_index; }
		public override int GetHashCode() { return m_index; }
		public override string ToString() { return m_index.ToString(); }
	}

	// Owner -1 is a scene view (owned by the server); its id is level * 100000 + order of creation.
	// A view not yet given an ID counts as a scene view.
	public struct NetworkViewID
	{
		internal int m_owner, m_id;
		internal NetworkViewID(int owner, int id) { m_owner = owner; m_id = id; }
		public static NetworkViewID unassigned { get { return new NetworkViewID(0, 0); } }
		public bool isMine { get { return m_owner == -1 || m_id == 0 ? Network.isServer || !Network.isClient : m_owner == Network.player.m_index; } }
		public NetworkPlayer owner { get { return new NetworkPlayer(m_owner == -1 ? 0 : m_owner); } }
		public static bool operator ==(NetworkViewID a, NetworkViewID b) { return a.m_owner == b.m_owner && a.m_id == b.m_id; }
		public static bool operator !=(NetworkViewID a, NetworkViewID b) { return !(a == b); }
		public override bool Equals(object o) { return o is NetworkViewID && (NetworkViewID)o == this; }
		public override int GetHashCode() { return m_owner * 100003 + m_id; }
		public override string ToString() { return "ViewID " + m_id + (m_owner == -1 ? " (scene)" : " owner " + m_owner); }
	}

	public struct NetworkMessageInfo
	{
		internal NetworkPlayer m_sender;
		internal double m_timestamp;
		internal NetworkView m_view;
		public NetworkPlayer sender { get { return m_sender; } }
		public double timestamp { get { return m_timestamp; } }
		public NetworkView networkView { get { return m_view; } }
	}

	public class BitStream
	{
		internal List<object> m_values = new List<object>();
		internal int m_read;
		internal bool m_writing;
		public bool isWriting { get { return m_writing; } }
		public bool isReading { get { return !m_writing; } }
		void Value<T>(ref T value)
		{
			if (m_writing) m_values.Add(value);
			else if (m_read < m_values.Count) value = (T)m_values[m_read++];
		}
		public void Serialize(ref bool value) { Value(ref value); }
		public void Serialize(ref int value) { Value(ref value); }
		public void Serialize(ref float value) { Value(ref value); }
		public void Serialize(ref Vector3 value) { Value(ref value); }
		public void Serialize(ref Quaternion value) { Value(ref value); }
		public void Serialize(ref NetworkViewID value) { Value(ref value); }
	}

	public class NetworkView : Behaviour
	{
		[NonSerialized] internal NetworkViewID m_viewID;
		[NonSerialized] internal int m_sceneOrder = Network.Created();
		public int group;
		public Component observed;
		public NetworkViewID viewID { get { return m_viewID; } set { m_viewID = value; } }
		public bool isMine { get { return m_viewID.isMine; } }
		public NetworkPlayer owner { get { return m_viewID.owner; } }

		public void RPC(string name, RPCMode mode, params object[] args) { Network.Call(this, name, mode, null, args); }
		public void RPC(string name, NetworkPlayer target, params object[] args) { Network.Call(this, name, null, target, args); }

		void Awake() { Network.Allocate(this); }
	}

	public static class Network
	{
		public static float sendRate = 15f;
		public static bool isMessageQueueRunning = true;
		public static int maxConnections;
		internal static int ServerPort;

		const byte Welcome = 1, Refuse = 2, Rpc = 3, Inst = 4, Kill = 5, State = 6, Remove = 7;
		const int NoGroup = int.MinValue;
		class Conn { public TcpClient tcp; public int session, player; }
		class Ev { public Conn c; public byte[] data; public int kind; } // kind: 0 frame, 1 closed, 2 accepted, 3 own disconnect
		class Entry { public byte[] frame; public int sender, group; public NetworkViewID[] ids; }
		class Held { public Conn c; public byte[] frame; public int group; }

		static readonly ConcurrentQueue<Ev> s_queue = new ConcurrentQueue<Ev>();
		static readonly Dictionary<NetworkViewID, NetworkView> s_views = new Dictionary<NetworkViewID, NetworkView>();
		static readonly List<Conn> s_clients = new List<Conn>();
		static readonly List<Entry> s_buffer = new List<Entry>();
		static readonly List<Held> s_held = new List<Held>();
		static readonly HashSet<int> s_muted = new HashSet<int>();
		static readonly Dictionary<NetworkViewID, byte[]> s_lastSent = new Dictionary<NetworkViewID, byte[]>(), s_lastState = new Dictionary<NetworkViewID, byte[]>();
		static NetworkPeerType s_peer;
		static int s_player = -1, s_lastPlayer, s_ownIds, s_sceneIds, s_sceneLevel = int.MinValue, s_loadFrame = -1;
		static volatile int s_session;
		static bool s_networkCopy;
		static float s_nextSend;
		static TcpListener s_listener;
		static Conn s_server;
		static string s_target;

		public static bool isServer { get { return s_peer == NetworkPeerType.Server; } }
		public static bool isClient { get { return s_peer == NetworkPeerType.Client; } }
		public static NetworkPeerType peerType { get { return s_peer; } }
		public static NetworkPlayer player { get { return new NetworkPlayer(s_player); } }
		public static NetworkPlayer[] connections
		{
			get
			{
				if (isClient) return new[] { new NetworkPlayer(0) };
				return isServer ? s_clients.ConvertAll(c => new NetworkPlayer(c.player)).ToArray() : new NetworkPlayer[0];
			}
		}

		/// <summary>
		/// useNat is ignored in this stub; Unity uses NAT punchthrough through its facilitator when
		/// it is true.
		/// </summary>
		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
		{
			if (s_peer != NetworkPeerType.Disconnected) return NetworkConnectionError.AlreadyConnectedToServer;
			TcpListener l = null;
			try { l = TcpListener.Create(listenPort); l.Start(); }
			catch (Exception e)
			{
				if (l != null) l.Stop();
				Engine.Print("cannot listen on port " + listenPort + ": " + e.Message);
				return NetworkConnectionError.CreateSocketOrThreadFailure;
			}
			s_listener = l;
			s_peer = NetworkPeerType.Server;
			s_player = 0;
			s_lastPlayer = 0;
			maxConnections = connections;
			ServerPort = listenPort;
			int session = ++s_session;
			Background(() =>
			{
				try
				{
					while (true)
					{
						var c = new Conn { tcp = l.AcceptTcpClient(), session = session };
						c.tcp.NoDelay = true;
						s_queue.Enqueue(new Ev { c = c, kind = 2 });
						Background(() => Read(c));
					}
				}
				catch (Exception) { }
			});
			Engine.Print("listening on port " + listenPort);
			Engine.Broadcast("OnServerInitialized");
			return NetworkConnectionError.NoError;
		}
		public static NetworkConnectionError InitializeServer(int connections, int listenPort) { return InitializeServer(connections, listenPort, false); }

		public static NetworkConnectionError Connect(string IP, int remotePort)
		{
			if (s_peer != NetworkPeerType.Disconnected) return NetworkConnectionError.AlreadyConnectedToServer;
			var c = new Conn { tcp = new TcpClient(), session = ++s_session, player = 0 };
			s_server = c;
			s_peer = NetworkPeerType.Connecting;
			s_target = IP + ":" + remotePort;
			Background(() =>
			{
				bool ok;
				try { ok = c.tcp.ConnectAsync(IP, remotePort).Wait(5000); c.tcp.NoDelay = true; }
				catch (Exception) { ok = false; }
				if (ok && c.session == s_session) Read(c);
				else { s_queue.Enqueue(new Ev { c = c, kind = 1 }); c.tcp.Close(); }
			});
			return NetworkConnectionError.NoError;
		}
		/// <summary>
		/// Only the first address is tried in this stub, and an empty array throws; Unity tries
		/// each address in turn.
		/// </summary>
		public static NetworkConnectionError Connect(string[] IPs, int remotePort) { return Connect(IPs[0], remotePort); }

		public static void Disconnect()
		{
			if (s_peer == NetworkPeerType.Disconnected) return;
			s_session++;
			if (s_listener != null) s_listener.Stop();
			foreach (Conn c in s_clients) Shut(c);
			if (s_peer == NetworkPeerType.Connecting) s_server.tcp.Close();
			else if (s_server != null) Shut(s_server);
			if (s_peer != NetworkPeerType.Connecting) s_queue.Enqueue(new Ev { kind = 3 });
			Reset();
		}
		/// <summary>
		/// The timeout is ignored in this stub, and the disconnect happens at once; Unity waits up
		/// to that many milliseconds for the disconnect notice to be delivered.
		/// </summary>
		public static void Disconnect(int timeout) { Disconnect(); }

		static void Reset()
		{
			s_listener = null;
			s_server = null;
			s_clients.Clear();
			s_buffer.Clear();
			s_held.Clear();
			s_lastSent.Clear();
			s_lastState.Clear();
			s_peer = NetworkPeerType.Disconnected;
			s_player = -1;
		}

		/// <summary>
		/// Always false in this stub; Unity checks whether the machine has a public IP address.
		/// </summary>
		public static bool HavePublicAddress() { return false; }

		// Messages of a disabled group are held and go out, in order, when it is enabled again.
		public static void SetSendingEnabled(int group, bool enabled)
		{
			if (!enabled) { s_muted.Add(group); return; }
			s_muted.Remove(group);
			foreach (Held h in s_held.FindAll(h => h.group == group)) { s_held.Remove(h); To(h.c, h.frame, group); }
		}

		public static void RemoveRPCs(NetworkPlayer playerID) { RemoveBuffered(playerID.m_index, -1, null); }
		public static void RemoveRPCs(NetworkPlayer playerID, int group) { RemoveBuffered(playerID.m_index, group, null); }
		public static void RemoveRPCs(NetworkViewID viewID) { RemoveBuffered(-1, -1, viewID); }

		static void RemoveBuffered(int sender, int group, NetworkViewID? id)
		{
			if (isServer)
				s_buffer.RemoveAll(e => id.HasValue ? Array.IndexOf(e.ids, id.Value) >= 0 : e.sender == sender && (group < 0 || e.group == group));
			else if (isClient)
				To(s_server, Frame(Remove, w => { w.Write(sender); w.Write(group); w.Write(id.HasValue); WriteId(w, id ?? default(NetworkViewID)); }), NoGroup);
		}

		public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group)
		{
			if (!isServer && !isClient) return Object.Clone(prefab, position, rotation, null);
			GameObject go = prefab as GameObject ?? (prefab is Component ? ((Component)prefab).gameObject : null);
			if (go == null || !Engine.s_prefabs.ContainsKey(go.name))
				throw new ArgumentException("Network.Instantiate: " + (go == null ? "null" : go.name) + " is not a registered prefab");
			NetworkViewID[] ids = Views(go).ConvertAll(v => new NetworkViewID(s_player, ++s_ownIds)).ToArray();
			byte[] f = Frame(Inst, w =>
			{
				w.Write(s_player); w.Write(group); w.Write(go.name);
				Put(w, position); Put(w, rotation);
				w.Write(ids.Length);
				foreach (NetworkViewID id in ids) WriteId(w, id);
			});
			if (isServer) { s_buffer.Add(new Entry { frame = f, sender = 0, group = group, ids = ids }); ToClients(f, group, 0); }
			else To(s_server, f, group);
			return Make(prefab, position, rotation, ids, s_player);
		}

		public static void Destroy(GameObject gameObject)
		{
			NetworkView v = gameObject ? gameObject.GetComponent<NetworkView>() : null;
			if (v == null) Object.Destroy(gameObject);
			else Destroy(v.viewID);
		}
		public static void Destroy(NetworkViewID viewID)
		{
			NetworkView v;
			int group = s_views.TryGetValue(viewID, out v) ? v.group : 0;
			if (v != null) Object.Destroy(v.gameObject);
			byte[] f = Frame(Kill, w => { w.Write(s_player); w.Write(group); WriteId(w, viewID); });
			if (isServer) { Dropped(viewID); ToClients(f, group, 0); }
			else if (isClient) To(s_server, f, group);
		}

		static void Dropped(NetworkViewID id)
		{
			s_buffer.RemoveAll(e => e.frame[0] == Inst && Array.IndexOf(e.ids, id) >= 0);
			s_lastState.Remove(id);
		}

		// Called when a NetworkView is made: views made while a level is built are numbered in
		// that order, restarting with each level load.
		internal static int Created()
		{
			if (!Engine.Loading || Engine.BuildingAssets || s_networkCopy) return 0;
			if (s_loadFrame != Time.frameCount || s_sceneLevel != Application.loadedLevel)
			{
				s_loadFrame = Time.frameCount;
				s_sceneLevel = Application.loadedLevel;
				s_sceneIds = 0;
			}
			return ++s_sceneIds;
		}

		internal static void Allocate(NetworkView view)
		{
			s_loadFrame = -1;
			if (view.m_viewID == NetworkViewID.unassigned)
			{
				if (s_sceneLevel != Application.loadedLevel) { s_sceneLevel = Application.loadedLevel; s_sceneIds = 0; }
				int n = view.m_sceneOrder > 0 ? view.m_sceneOrder : ++s_sceneIds;
				view.m_viewID = new NetworkViewID(-1, s_sceneLevel * 100000 + n);
			}
			s_views[view.m_viewID] = view;
		}

		internal static void Forget(Component c)
		{
			NetworkView v = c as NetworkView, known;
			if (ReferenceEquals(v, null) || !s_views.TryGetValue(v.m_viewID, out known) || !ReferenceEquals(known, v)) return;
			s_views.Remove(v.m_viewID);
			s_lastSent.Remove(v.m_viewID);
		}

		static List<NetworkView> Views(GameObject go)
		{
			var list = new List<NetworkView>();
			foreach (Component c in go.AllInHierarchy()) if (c is NetworkView) list.Add((NetworkView)c);
			return list;
		}

		// The local or remote copy of a Network.Instantiate: the views get their IDs before Awake.
		static Object Make(Object prefab, Vector3 position, Quaternion rotation, NetworkViewID[] ids, int owner)
		{
			GameObject made = null;
			Object result;
			s_networkCopy = true;
			try
			{
				result = Object.Clone(prefab, position, rotation, go =>
				{
					made = go;
					List<NetworkView> views = Views(go);
					for (int i = 0; i < views.Count && i < ids.Length; i++) { views[i].m_viewID = ids[i]; s_views[ids[i]] = views[i]; }
				});
			}
			finally { s_networkCopy = false; }
			List<NetworkView> vs = Views(made);
			var info = new NetworkMessageInfo { m_sender = new NetworkPlayer(owner), m_timestamp = Time.time, m_view = vs.Count > 0 ? vs[0] : null };
			foreach (Component c in made.AllInHierarchy())
				if (c is MonoBehaviour && !c.m_destroyed) c.Message("OnNetworkInstantiate", info);
			return result;
		}

		internal static void Call(NetworkView view, string name, RPCMode? mode, NetworkPlayer? target, object[] args)
		{
			args = args ?? new object[0];
			int group = view.group;
			byte[] f = Frame(Rpc, w =>
			{
				w.Write(s_player); w.Write(mode.HasValue ? (int)mode.Value : -1); w.Write(target.HasValue ? target.Value.m_index : -1); w.Write(group);
				WriteId(w, view.m_viewID); w.Write(name); w.Write(args.Length);
				foreach (object a in args) Put(w, a);
			});
			bool all = mode == RPCMode.All || mode == RPCMode.AllBuffered;
			if (!isServer && !isClient) { if (all) Invoke(view, name, args, player); return; }
			if (target.HasValue)
			{
				if (target.Value.m_index == s_player) Invoke(view, name, args, player);
				else To(isServer ? ClientOf(target.Value.m_index) : s_server, f, group);
				return;
			}
			if (mode == RPCMode.Server) { if (isServer) Invoke(view, name, args, player); else To(s_server, f, group); return; }
			if (isServer)
			{
				if (mode == RPCMode.AllBuffered || mode == RPCMode.OthersBuffered) s_buffer.Add(new Entry { frame = f, sender = 0, group = group, ids = new[] { view.m_viewID } });
				ToClients(f, group, 0);
			}
			else To(s_server, f, group);
			if (all) Invoke(view, name, args, player);
		}

		internal static void Invoke(NetworkView view, string name, object[] args, NetworkPlayer sender)
		{
			foreach (Component c in view.gameObject.m_components.ToArray())
			{
				var m = c.m_destroyed ? null : Component.FindMethod(c.GetType(), name, BindingFlags.Instance | BindingFlags.Static);
				if (m == null) continue;
				var ps = m.GetParameters();
				var full = new object[ps.Length];
				for (int i = 0; i < ps.Length; i++)
					full[i] = i < args.Length ? args[i] : new NetworkMessageInfo { m_sender = sender, m_timestamp = Time.time, m_view = view };
				try { m.Invoke(m.IsStatic ? null : c, full); }
				catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
				catch (Exception e) when (e is ArgumentException || e is TargetParameterCountException)
				{ Debug.LogError("RPC call failed because the function '" + name + "' in " + c.GetType().Name + " does not take the arguments sent"); }
				return;
			}
			Debug.LogError("RPC call failed because the function '" + name + "' does not exist in any script attached to " + view.gameObject.name);
		}

		static void Dispatch(NetworkViewID id, string name, object[] args, int sender)
		{
			NetworkView v;
			if (s_views.TryGetValue(id, out v)) Invoke(v, name, args, new NetworkPlayer(sender));
			else Debug.LogError("View " + id + " not found during lookup of RPC '" + name + "'. Strange behaviour may occur");
		}

		internal static void Receive()
		{
			Ev e;
			for (int n = s_queue.Count; n > 0 && isMessageQueueRunning && s_queue.TryDequeue(out e); n--)
			{
				try { Handle(e); }
				catch (Exception x) { Debug.LogException(x); }
			}
		}

		static void Handle(Ev e)
		{
			if (e.kind == 3) { Engine.Broadcast("OnDisconnectedFromServer", NetworkDisconnection.Disconnected); return; }
			if (e.c.session != s_session) { if (e.kind == 2) e.c.tcp.Close(); return; }
			if (e.kind == 2) { Accept(e.c); return; }
			if (e.kind == 1)
			{
				if (isServer && s_clients.Remove(e.c))
				{
					Engine.Print("player " + e.c.player + " left");
					Engine.Broadcast("OnPlayerDisconnected", new NetworkPlayer(e.c.player));
				}
				else if (e.c == s_server && s_peer == NetworkPeerType.Connecting) Fail(NetworkConnectionError.ConnectionFailed);
				else if (e.c == s_server)
				{
					s_session++;
					Reset();
					Engine.Print("disconnected from server");
					Engine.Broadcast("OnDisconnectedFromServer", NetworkDisconnection.LostConnection);
				}
				return;
			}
			if (isServer ? !s_clients.Contains(e.c) : e.c != s_server) return;
			var r = new BinaryReader(new MemoryStream(e.data));
			byte kind = r.ReadByte();
			if (s_peer == NetworkPeerType.Connecting)
			{
				if (kind == Refuse) { Fail((NetworkConnectionError)r.ReadInt32()); return; }
				if (kind != Welcome) return;
				s_player = r.ReadInt32();
				s_peer = NetworkPeerType.Client;
				Engine.Print("connected to " + s_target + " as player " + s_player);
				Engine.Broadcast("OnConnectedToServer");
				return;
			}
			int from = e.c.player;
			if (kind == Rpc)
			{
				int sender = r.ReadInt32(), mode = r.ReadInt32(), target = r.ReadInt32(), group = r.ReadInt32();
				NetworkViewID id = ReadId(r);
				string name = r.ReadString();
				var args = new object[r.ReadInt32()];
				for (int i = 0; i < args.Length; i++) args[i] = Get(r);
				if (isServer)
				{
					if (mode < 0 && target != 0) { To(ClientOf(target), e.data, group); return; }
					if (mode > 0)
					{
						ToClients(e.data, group, from);
						if (mode == (int)RPCMode.AllBuffered || mode == (int)RPCMode.OthersBuffered) s_buffer.Add(new Entry { frame = e.data, sender = sender, group = group, ids = new[] { id } });
					}
				}
				Dispatch(id, name, args, sender);
			}
			else if (kind == Inst)
			{
				int sender = r.ReadInt32(), group = r.ReadInt32();
				string prefab = r.ReadString();
				var position = (Vector3)Get(r);
				var rotation = (Quaternion)Get(r);
				var ids = new NetworkViewID[r.ReadInt32()];
				for (int i = 0; i < ids.Length; i++) ids[i] = ReadId(r);
				if (isServer) { s_buffer.Add(new Entry { frame = e.data, sender = sender, group = group, ids = ids }); ToClients(e.data, group, from); }
				GameObject go;
				if (Engine.s_prefabs.TryGetValue(prefab, out go)) Make(go, position, rotation, ids, sender);
				else Debug.LogError("Network.Instantiate of unknown prefab " + prefab);
			}
			else if (kind == Kill)
			{
				r.ReadInt32();
				int group = r.ReadInt32();
				NetworkViewID id = ReadId(r);
				if (isServer) { Dropped(id); ToClients(e.data, group, from); }
				NetworkView v;
				if (s_views.TryGetValue(id, out v)) Object.Destroy(v.gameObject);
			}
			else if (kind == State)
			{
				int sender = r.ReadInt32(), group = r.ReadInt32();
				NetworkViewID id = ReadId(r);
				var values = new List<object>();
				for (int n = r.ReadInt32(); n > 0; n--) values.Add(Get(r));
				if (isServer) { s_lastState[id] = e.data; ToClients(e.data, group, from); }
				NetworkView v;
				if (!s_views.TryGetValue(id, out v) || v.isMine || values.Count < 2) return;
				v.transform.position = (Vector3)values[0];
				v.transform.rotation = (Quaternion)values[1];
				Serialize(v, new BitStream { m_values = values, m_read = 2 }, sender);
			}
			else if (kind == Remove && isServer)
			{
				int sender = r.ReadInt32(), group = r.ReadInt32();
				bool byView = r.ReadBoolean();
				NetworkViewID id = ReadId(r);
				RemoveBuffered(sender, group, byView ? id : (NetworkViewID?)null);
			}
		}

		static void Accept(Conn c)
		{
			if (s_clients.Count >= maxConnections)
			{
				Write(c, Frame(Refuse, w => w.Write((int)NetworkConnectionError.TooManyConnectedPlayers)));
				Shut(c);
				return;
			}
			c.player = ++s_lastPlayer;
			s_clients.Add(c);
			Write(c, Frame(Welcome, w => w.Write(c.player)));
			Engine.Print("player " + c.player + " joined");
			foreach (Entry b in s_buffer) Write(c, b.frame);
			foreach (var pair in s_lastState) if (s_views.ContainsKey(pair.Key)) Write(c, pair.Value);
			s_lastSent.Clear(); // so the new player gets every view's state
			Engine.Broadcast("OnPlayerConnected", new NetworkPlayer(c.player));
		}

		static void Fail(NetworkConnectionError error)
		{
			s_session++;
			if (s_server != null) s_server.tcp.Close();
			Reset();
			Engine.Print("failed to connect: " + error);
			Engine.Broadcast("OnFailedToConnect", error);
		}

		// State sync: owned views send their transform and what their scripts serialize, when changed.
		internal static void Send()
		{
			try
			{
				if (!(isServer && s_clients.Count > 0) && !isClient) return;
				if (Time.time < s_nextSend) return;
				s_nextSend = Time.time + 1f / Mathf.Max(sendRate, 0.01f) - 0.001f;
				foreach (NetworkView v in new List<NetworkView>(s_views.Values))
				{
					if (v.m_destroyed || !v.m_enabled || !v.isMine || !v.gameObject.activeInHierarchy || s_muted.Contains(v.group)) continue;
					var stream = new BitStream { m_writing = true };
					// The transform is always sent here, whatever observed holds, and scripts are
					// serialized as well; in Unity, the observed component decides what a
					// NetworkView synchronizes.
					stream.m_values.Add(v.transform.position);
					stream.m_values.Add(v.transform.rotation);
					Serialize(v, stream, s_player);
					var m = new MemoryStream();
					var w = new BinaryWriter(m);
					w.Write(stream.m_values.Count);
					foreach (object o in stream.m_values) Put(w, o);
					byte[] values = m.ToArray(), last;
					if (s_lastSent.TryGetValue(v.m_viewID, out last) && ((ReadOnlySpan<byte>)last).SequenceEqual(values)) continue;
					s_lastSent[v.m_viewID] = values;
					byte[] f = Frame(State, fw => { fw.Write(s_player); fw.Write(v.group); WriteId(fw, v.m_viewID); fw.Write(values); });
					if (isServer) ToClients(f, v.group, 0);
					else To(s_server, f, v.group);
				}
			}
			catch (Exception e) { Debug.LogException(e); }
		}

		static void Serialize(NetworkView v, BitStream stream, int sender)
		{
			var info = new NetworkMessageInfo { m_sender = new NetworkPlayer(sender), m_timestamp = Time.time, m_view = v };
			foreach (Component c in v.gameObject.m_components.ToArray())
			{
				MethodInfo m = c.m_destroyed ? null : Component.FindMethod(c.GetType(), "OnSerializeNetworkView");
				if (m == null) continue;
				try { m.Invoke(c, new object[] { stream, info }); }
				catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}

		static Conn ClientOf(int player) { return s_clients.Find(c => c.player == player); }
		static void ToClients(byte[] f, int group, int except) { foreach (Conn c in s_clients.ToArray()) if (c.player != except) To(c, f, group); }
		static void To(Conn c, byte[] f, int group)
		{
			if (c == null || c.session != s_session) return;
			if (!s_muted.Contains(group)) Write(c, f);
			else if (f[0] != State) s_held.Add(new Held { c = c, frame = f, group = group }); // a later state replaces it
		}

		// A write to a closed socket closes it; its reader then reports the connection as lost.
		static void Write(Conn c, byte[] f)
		{
			try
			{
				var m = new MemoryStream();
				var w = new BinaryWriter(m);
				w.Write(f.Length);
				w.Write(f);
				c.tcp.GetStream().Write(m.GetBuffer(), 0, (int)m.Length);
			}
			catch (Exception) { c.tcp.Close(); }
		}

		// Ends sending but keeps reading until the other side closes, so nothing written is lost.
		static void Shut(Conn c)
		{
			try { c.tcp.Client.Shutdown(SocketShutdown.Send); }
			catch (Exception) { c.tcp.Close(); }
		}

		static void Read(Conn c)
		{
			try
			{
				var r = new BinaryReader(c.tcp.GetStream());
				while (true)
				{
					int n = r.ReadInt32();
					byte[] d = r.ReadBytes(n);
					if (d.Length < n || n == 0) break;
					s_queue.Enqueue(new Ev { c = c, data = d });
				}
			}
			catch (Exception) { }
			s_queue.Enqueue(new Ev { c = c, kind = 1 });
			c.tcp.Close();
		}

		static void Background(ThreadStart run) { new Thread(run) { IsBackground = true }.Start(); }

		static byte[] Frame(byte kind, Action<BinaryWriter> body)
		{
			var m = new MemoryStream();
			var w = new BinaryWriter(m);
			w.Write(kind);
			body(w);
			return m.ToArray();
		}

		static void WriteId(BinaryWriter w, NetworkViewID id) { w.Write(id.m_owner); w.Write(id.m_id); }
		static NetworkViewID ReadId(BinaryReader r) { int owner = r.ReadInt32(); return new NetworkViewID(owner, r.ReadInt32()); }

		// A value with its type tag: the RPC argument and BitStream types.
		static void Put(BinaryWriter w, object v)
		{
			// A NetworkPlayer argument falls through to the exception here, although Unity accepts
			// NetworkPlayer as an RPC parameter.
			if (v is string) { w.Write((byte)0); w.Write((string)v); }
			else if (v is int) { w.Write((byte)1); w.Write((int)v); }
			else if (v is float) { w.Write((byte)2); w.Write((float)v); }
			else if (v is bool) { w.Write((byte)3); w.Write((bool)v); }
			else if (v is Vector3) { var a = (Vector3)v; w.Write((byte)4); w.Write(a.x); w.Write(a.y); w.Write(a.z); }
			else if (v is Quaternion) { var q = (Quaternion)v; w.Write((byte)5); w.Write(q.x); w.Write(q.y); w.Write(q.z); w.Write(q.w); }
			else if (v is NetworkViewID) { w.Write((byte)6); WriteId(w, (NetworkViewID)v); }
			else throw new ArgumentException("cannot send a network value of type " + (v == null ? "null" : v.GetType().Name) + " (only string, int, float, bool, Vector3, Quaternion, NetworkViewID)");
		}

		static object Get(BinaryReader r)
		{
			switch (r.ReadByte())
			{
				case 0: return r.ReadString();
				case 1: return r.ReadInt32();
				case 2: return r.ReadSingle();
				case 3: return r.ReadBoolean();
				case 4: return new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
				case 5: return new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
				case 6: return ReadId(r);
				default: throw new InvalidDataException("bad value tag");
			}
		}
	}
}
