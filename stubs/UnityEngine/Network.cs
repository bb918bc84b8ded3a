// Stand-in of the Unity engine's networking and its master server, in this process: host entries
// are kept for real, this peer is the only one, and an RPC reaches the methods marked [RPC] on
// the sending object's components on the next frame, as a network message would. WWW: there is
// no network here; the only address the scripts post to is the licence server, and its
// stand-in always refuses.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Tests")]

namespace UnityEngine
{
	public enum NetworkConnectionError
	{
		NoError = 0, RSAPublicKeyMismatch = 21, CreateSocketOrThreadFailure = -1, AlreadyConnectedToAnotherServer = -5,
		ConnectionFailed = 15, TooManyConnectedPlayers = 18,
	}

	public enum ConnectionTesterStatus
	{
		Error = -2, Undetermined = -1, PublicIPIsConnectable = 2, PublicIPPortBlocked = 3, PublicIPNoServerStarted = 4,
		LimitedNATPunchthroughPortRestricted = 5, LimitedNATPunchthroughSymmetric = 6, NATpunchthroughFullCone = 7,
		NATpunchthroughAddressRestrictedCone = 8,
	}

	public enum NetworkPeerType { Disconnected = 0, Server = 1, Client = 2, Connecting = 3 }

	public enum RPCMode { Server = 0, Others = 1, All = 2, OthersBuffered = 5, AllBuffered = 6 }

	public struct NetworkPlayer
	{
		internal int index;
		public override string ToString() { return index.ToString(); }
	}

	public class HostData
	{
		public string gameType;
		public string gameName;
		public string comment;
		public int connectedPlayers;
		public int playerLimit;
		public bool useNat;
		public int port;
		internal bool ownedHere;
	}

	public static class Network
	{
		static HostData joined;

		public static NetworkPeerType peerType { get; private set; }
		public static bool isServer { get { return peerType == NetworkPeerType.Server; } }
		public static NetworkPlayer player { get { return new NetworkPlayer(); } }
		internal static int serverPlayers;
		internal static int serverPort;

		internal static void Reset()
		{
			peerType = NetworkPeerType.Disconnected;
			joined = null;
		}

		/// <summary>
		/// Both report a connectable public address at once in this stub, whereas Unity runs a test
		/// and reports Undetermined until it finishes.
		/// </summary>
		public static ConnectionTesterStatus TestConnection() { return ConnectionTesterStatus.PublicIPIsConnectable; }
		public static ConnectionTesterStatus TestConnectionNAT() { return ConnectionTesterStatus.PublicIPIsConnectable; }

		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
		{
			if (peerType != NetworkPeerType.Disconnected) return NetworkConnectionError.AlreadyConnectedToAnotherServer;
			peerType = NetworkPeerType.Server;
			serverPlayers = connections;
			serverPort = listenPort;
			return NetworkConnectionError.NoError;
		}

		/// <summary>
		/// The peer becomes a client at once in this stub, whereas Unity's Connect only starts
		/// connecting, and the peer type stays Connecting until the server answers.
		/// </summary>
		public static NetworkConnectionError Connect(HostData host)
		{
			if (peerType != NetworkPeerType.Disconnected) return NetworkConnectionError.AlreadyConnectedToAnotherServer;
			if (host.playerLimit > 0 && host.connectedPlayers >= host.playerLimit) return NetworkConnectionError.TooManyConnectedPlayers;
			host.connectedPlayers++;
			joined = host;
			peerType = NetworkPeerType.Client;
			return NetworkConnectionError.NoError;
		}

		public static void Disconnect()
		{
			if (joined != null) joined.connectedPlayers--;
			joined = null;
			peerType = NetworkPeerType.Disconnected;
		}
	}

	public static class MasterServer
	{
		static readonly List<HostData> registered = new List<HostData>();
		static readonly List<HostData> polled = new List<HostData>();

		public static string ipAddress = "127.0.0.1";
		public static int port = 23466;

		internal static void Reset()
		{
			registered.Clear();
			polled.Clear();
		}

		/// <summary>A table registered by another peer.</summary>
		internal static void Register(HostData host)
		{
			registered.Add(host);
		}

		public static void RegisterHost(string gameTypeName, string gameName, string comment)
		{
			HostData h = registered.Find(x => x.ownedHere);
			if (h == null)
			{
				h = new HostData();
				h.ownedHere = true;
				h.connectedPlayers = 1;
				registered.Add(h);
			}
			h.gameType = gameTypeName;
			h.gameName = gameName;
			h.comment = comment;
			h.playerLimit = Network.serverPlayers;
			h.port = Network.serverPort;
		}

		public static void UnregisterHost()
		{
			registered.RemoveAll(x => x.ownedHere);
		}

		public static void RequestHostList(string gameTypeName)
		{
			polled.Clear();
			polled.AddRange(registered.FindAll(x => x.gameType == gameTypeName));
		}

		public static HostData[] PollHostList()
		{
			return polled.ToArray();
		}
	}

	public class NetworkView : Behaviour
	{
		/// <summary>
		/// The mode is ignored in this stub: the sender's own methods marked [RPC] always run, even
		/// for Others, which in Unity excludes the sender.
		/// </summary>
		public void RPC(string name, RPCMode mode, params object[] args)
		{
			List<Component> targets = new List<Component>(gameObject.components);
			Engine.nextFrame.Add(() =>
			{
				foreach (Component c in targets)
				{
					MethodInfo m = c.GetType().GetMethod(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
					if (m != null && m.GetCustomAttribute<RPC>() != null) m.Invoke(c, args);
				}
			});
		}
	}

	public class WWWForm
	{
		internal readonly Dictionary<string, string> fields = new Dictionary<string, string>();
		public void AddField(string fieldName, string value) { fields[fieldName] = value; }
	}

	/// <summary>No network here: the request finishes with an empty answer and an error.</summary>
	public class WWW
	{
		public readonly string url;
		public WWW(string url, WWWForm form) { this.url = url; }
		public bool isDone { get { return true; } }
		public string text { get { return string.Empty; } }
		public string error { get { return "Connection refused"; } }
	}
}
