// Part of the engine stand-in (namespace UnityEngine): the legacy network API. This first form
// keeps the disconnected state: no peer, views owned locally.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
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

	public struct NetworkViewID
	{
		internal int m_owner, m_id;
		internal NetworkViewID(int owner, int id) { m_owner = owner; m_id = id; }
		public static NetworkViewID unassigned { get { return new NetworkViewID(0, 0); } }
		public bool isMine { get { return m_owner == -1 ? Network.isServer || !Network.isClient : m_owner == Network.player.m_index; } }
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
		internal readonly List<object> m_values = new List<object>();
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
		static int s_sceneIds, s_ownIds;
		static readonly Dictionary<NetworkViewID, NetworkView> s_views = new Dictionary<NetworkViewID, NetworkView>();

		public static bool isServer { get { return false; } }
		public static bool isClient { get { return false; } }
		public static NetworkPeerType peerType { get { return NetworkPeerType.Disconnected; } }
		public static NetworkPlayer player { get { return new NetworkPlayer(-1); } }
		public static NetworkPlayer[] connections { get { return new NetworkPlayer[0]; } }

		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat) { return NetworkConnectionError.CreateSocketOrThreadFailure; }
		public static NetworkConnectionError InitializeServer(int connections, int listenPort) { return InitializeServer(connections, listenPort, false); }
		public static NetworkConnectionError Connect(string IP, int remotePort) { return NetworkConnectionError.ConnectionFailed; }
		public static NetworkConnectionError Connect(string[] IPs, int remotePort) { return Connect(IPs[0], remotePort); }
		public static void Disconnect() { }
		public static void Disconnect(int timeout) { }
		public static bool HavePublicAddress() { return false; }
		public static void SetSendingEnabled(int group, bool enabled) { }
		public static void RemoveRPCs(NetworkPlayer playerID) { }
		public static void RemoveRPCs(NetworkPlayer playerID, int group) { }
		public static void RemoveRPCs(NetworkViewID viewID) { }

		public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group)
		{
			return Object.Clone(prefab, position, rotation, null);
		}
		public static void Destroy(GameObject gameObject) { Object.Destroy(gameObject); }
		public static void Destroy(NetworkViewID viewID) { NetworkView v; if (s_views.TryGetValue(viewID, out v)) Object.Destroy(v.gameObject); }

		internal static void Allocate(NetworkView view)
		{
			if (view.m_viewID == NetworkViewID.unassigned) view.m_viewID = new NetworkViewID(-1, ++s_sceneIds);
			s_views[view.m_viewID] = view;
		}
		internal static void Forget(Component c) { NetworkView v = c as NetworkView; if (v != null) s_views.Remove(v.m_viewID); }

		internal static void Call(NetworkView view, string name, RPCMode? mode, NetworkPlayer? target, object[] args)
		{
			if (mode == RPCMode.All || mode == RPCMode.AllBuffered) Invoke(view, name, args, player);
		}

		internal static void Invoke(NetworkView view, string name, object[] args, NetworkPlayer sender)
		{
			foreach (Component c in view.gameObject.m_components.ToArray())
			{
				var m = Component.FindMethod(c.GetType(), name);
				if (m == null || c.m_destroyed) continue;
				var ps = m.GetParameters();
				var full = new object[ps.Length];
				for (int i = 0; i < ps.Length; i++)
					full[i] = i < args.Length ? args[i] : new NetworkMessageInfo { m_sender = sender, m_view = view };
				try { m.Invoke(m.IsStatic ? null : c, full); }
				catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException); }
				return;
			}
			Debug.LogError("RPC call failed because the function '" + name + "' does not exist in any script attached to " + view.gameObject.name);
		}

		internal static void Receive() { }
		internal static void Send() { }
	}
}
