// Stands in for the Unity engine's legacy networking (5.x era), which is not here and is not
// rebuilt: one peer per process and no sockets. An RPC runs here when its mode takes in this peer;
// what goes to other peers is logged in Network.sent. Network.connections is settable, and
// MasterServer.hosts takes hosts of other machines: host hooks, not Unity's API.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum NetworkPeerType { Disconnected, Server, Client, Connecting }
	public enum RPCMode { Server, Others, OthersBuffered, All, AllBuffered }
	public enum NetworkConnectionError { NoError = 0, AlreadyConnectedToAnotherServer = -1 }

	public class BitStream { }
	public struct NetworkMessageInfo { }

	public struct NetworkPlayer
	{
		public string guid { get; private set; }
		public NetworkPlayer(string guid) { this.guid = guid; }
	}

	public class HostData
	{
		public string gameType;
		public string gameName;
		public string comment;
		public string guid;
	}

	//===========================================================
	// Network
	//===========================================================
	public static class Network
	{
		private static int s_runs = 0;
		private static string s_guid = "guid1";
		private static HashSet<int> s_sending_off = new HashSet<int>();
		private static List<KeyValuePair<int, string>> s_buffered = new List<KeyValuePair<int, string>>();

		public static NetworkPeerType peerType { get; private set; }
		public static NetworkPlayer player { get; private set; }
		public static bool isServer { get { return peerType == NetworkPeerType.Server; } }
		public static NetworkPlayer[] connections { get; set; } = new NetworkPlayer[0];
		public static bool isMessageQueueRunning { get; set; } = true;
		public static int levelPrefix { get; private set; }
		// What this peer sent to the others, in order: "<mode or guid> <name>(<args>)".
		public static List<string> sent { get; private set; } = new List<string>();
		// The buffered calls still kept, which a peer joining later would get.
		public static IEnumerable<string> buffered { get { return s_buffered.Select(b => b.Value); } }

		// A server. A peer keeps one guid for the run, fresh on each Player.Reset.
		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
		{
			if (peerType != NetworkPeerType.Disconnected) { return NetworkConnectionError.AlreadyConnectedToAnotherServer; }
			peerType = NetworkPeerType.Server;
			player = new NetworkPlayer(s_guid);
			Network.connections = new NetworkPlayer[0];
			return NetworkConnectionError.NoError;
		}

		// A client whose one connection is that host.
		public static NetworkConnectionError Connect(HostData host)
		{
			if (peerType != NetworkPeerType.Disconnected) { return NetworkConnectionError.AlreadyConnectedToAnotherServer; }
			peerType = NetworkPeerType.Client;
			player = new NetworkPlayer(s_guid);
			connections = new[] { new NetworkPlayer(host.guid) };
			return NetworkConnectionError.NoError;
		}

		// Sends OnDisconnectedFromServer to all objects.
		public static void Disconnect()
		{
			peerType = NetworkPeerType.Disconnected;
			player = new NetworkPlayer();
			connections = new NetworkPlayer[0];
			foreach (GameObject go in (GameObject[])Object.FindObjectsOfType(typeof(GameObject))) {
				go.SendMessage("OnDisconnectedFromServer", SendMessageOptions.DontRequireReceiver);
			}
		}

		public static bool HavePublicAddress() { return true; }

		public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group)
		{
			Object obj = Object.Instantiate(prefab, position, rotation);
			NetworkView view = ((GameObject)obj).GetComponent<NetworkView>();
			if (view) { view.group = group; }
			Send(group, "AllBuffered", "Instantiate", new object[] { prefab.name });
			return obj;
		}

		public static void RemoveRPCsInGroup(int group) { s_buffered.RemoveAll(b => b.Key == group); }
		public static void SetSendingEnabled(int group, bool enabled)
		{
			if (enabled) { s_sending_off.Remove(group); } else { s_sending_off.Add(group); }
		}
		public static void SetLevelPrefix(int prefix) { levelPrefix = prefix; }

		internal static void Send(int group, string target, string name, object[] args)
		{
			if (s_sending_off.Contains(group)) { return; }
			string text = target + " " + name + "(" + string.Join(", ", args.Select(a => Convert.ToString(a, CultureInfo.InvariantCulture))) + ")";
			sent.Add(text);
			if (target.EndsWith("Buffered")) { s_buffered.Add(new KeyValuePair<int, string>(group, text)); }
		}

		internal static void Reset()
		{
			s_guid = "guid" + (++s_runs);
			peerType = NetworkPeerType.Disconnected;
			player = new NetworkPlayer();
			connections = new NetworkPlayer[0];
			isMessageQueueRunning = true;
			levelPrefix = 0;
			sent = new List<string>();
			s_buffered.Clear();
			s_sending_off.Clear();
			MasterServer.Reset();
		}
	}

	//===========================================================
	// NetworkView : RPC runs the [RPC] method of that name on this object when the mode takes in
	// this peer (All, AllBuffered, or this peer's own player).
	//===========================================================
	public class NetworkView : Behaviour
	{
		public int group = 0;
		public Component observed = null;

		public void RPC(string name, RPCMode mode, params object[] args)
		{
			if (mode != RPCMode.Server || !Network.isServer) { Network.Send(group, mode.ToString(), name, args); }
			if (mode == RPCMode.All || mode == RPCMode.AllBuffered || (mode == RPCMode.Server && Network.isServer)) { Run(name, args); }
		}

		public void RPC(string name, NetworkPlayer target, params object[] args)
		{
			if (target.guid == Network.player.guid) { Run(name, args); } else { Network.Send(group, target.guid, name, args); }
		}

		private void Run(string name, object[] args)
		{
			foreach (Component c in gameObject.m_components.ToArray()) {
				if (!(c is MonoBehaviour)) { continue; }
				foreach (MethodInfo m in Player.Methods(c.GetType(), name)) {
					if (m.IsDefined(typeof(RPC)) && m.GetParameters().Length == args.Length) {
						Player.Invoke(c, m, args);
						return;
					}
				}
			}
			Debug.Log("RPC call failed because the function '" + name + "' does not exist");
		}
	}

	//===========================================================
	// MasterServer : one list of hosts; this peer's registered host is in it too.
	//===========================================================
	public static class MasterServer
	{
		private static HostData s_own = null;
		private static HostData[] s_polled = new HostData[0];

		public static List<HostData> hosts { get; private set; } = new List<HostData>();

		public static void RegisterHost(string gameTypeName, string gameName, string comment)
		{
			UnregisterHost();
			s_own = new HostData { gameType = gameTypeName, gameName = gameName, comment = comment, guid = Network.player.guid };
			hosts.Add(s_own);
		}
		public static void UnregisterHost()
		{
			hosts.Remove(s_own);
			s_own = null;
		}
		public static void RequestHostList(string gameTypeName) { s_polled = hosts.Where(h => h.gameType == gameTypeName).ToArray(); }
		public static HostData[] PollHostList() { return s_polled; }

		internal static void Reset()
		{
			s_own = null;
			s_polled = new HostData[0];
			hosts = new List<HostData>();
		}
	}
}
