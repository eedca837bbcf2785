// Stand-in for XNA Framework 3.1 networking (no registry serves XNA 3.1): System Link sessions between
// processes on this machine over loopback TCP sockets (127.0.0.1 only). No Xbox Live: Player Match, Ranked
// and Local sessions throw NetworkNotAvailableException.
// A host lists its session as a file in a folder that is a setting: the environment variable
// XNA_SYSTEMLINK_DIR (default <temp>/XnaSystemLink); Find reads that folder.
// Background threads only read sockets and queue what arrives (the host also answers a join there);
// Update() applies it and raises the events on the caller's thread. The host's own IsReady, StartGame
// and EndGame apply at once (their events wait for Update). Frames: type byte, int length, payload.
// The host is the hub: joiners talk to the host only, and it relays between them.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
	public enum NetworkSessionType { Local, SystemLink, PlayerMatch, Ranked }
	public enum NetworkSessionState { Lobby, Playing, Ended }
	public enum SendDataOptions { None, Reliable, InOrder, ReliableInOrder }

	public class NetworkNotAvailableException : Exception
	{
		public NetworkNotAvailableException(string message) : base(message) { }
	}

	public class NetworkException : Exception
	{
		public NetworkException(string message) : base(message) { }
		public NetworkException(string message, Exception inner) : base(message, inner) { }
	}

	/// <summary>
	/// These arguments carry nothing, unlike XNA, where the joined and left arguments name the
	/// gamer and the session-ended arguments give the reason the session ended.
	/// </summary>
	public class GamerJoinedEventArgs : EventArgs { }
	public class GamerLeftEventArgs : EventArgs { }
	public class GameStartedEventArgs : EventArgs { }
	public class GameEndedEventArgs : EventArgs { }
	public class NetworkSessionEndedEventArgs : EventArgs { }

	public class NetworkSessionProperties
	{
		int?[] m_Values = new int?[8];
		public int? this[int index] { get { return m_Values[index]; } set { m_Values[index] = value; } }
		internal const int Count = 8;
	}

	public class NetworkGamer : Gamer
	{
		internal NetworkSession m_Session;
		internal byte m_Id;
		internal bool m_Ready;

		internal NetworkGamer(NetworkSession session, byte id, string gamertag)
		{
			m_Session = session;
			m_Id = id;
			Gamertag = gamertag;
		}

		public bool IsReady { get { return m_Ready; } }
	}

	public class LocalNetworkGamer : NetworkGamer
	{
		internal Queue<Packet> m_Inbox = new Queue<Packet>();

		internal LocalNetworkGamer(NetworkSession session, byte id, string gamertag) : base(session, id, gamertag) { }

		// Seen locally at once and sent to the others.
		public new bool IsReady { get { return m_Ready; } set { m_Session.SetReady(this, value); } }

		// Every option travels reliably and in order over TCP. The writer is emptied, as XNA does.
		public void SendData(PacketWriter data, SendDataOptions options, NetworkGamer recipient)
		{
			data.Flush();
			MemoryStream stream = (MemoryStream)data.BaseStream;
			byte[] bytes = stream.ToArray();
			stream.SetLength(0);
			m_Session.SendData(this, bytes, recipient);
		}

		// Only packets that Update has already pumped are received.
		public int ReceiveData(PacketReader data, out NetworkGamer sender)
		{
			sender = null;
			if (m_Inbox.Count == 0)
				return 0;
			Packet packet = m_Inbox.Dequeue();
			MemoryStream stream = (MemoryStream)data.BaseStream;
			stream.SetLength(0);
			stream.Write(packet.Data, 0, packet.Data.Length);
			stream.Position = 0;
			sender = packet.Sender;
			return packet.Data.Length;
		}
	}

	class Packet
	{
		public NetworkGamer Sender;
		public byte[] Data;
	}

	public class AvailableNetworkSession
	{
		internal int m_Port;
		internal string m_JoinerGamertag;

		public string HostGamertag { get; internal set; }
		public NetworkSessionProperties SessionProperties { get; internal set; }
	}

	public class AvailableNetworkSessionCollection : ReadOnlyCollection<AvailableNetworkSession>, IDisposable
	{
		internal AvailableNetworkSessionCollection(IList<AvailableNetworkSession> list) : base(list) { }
		public void Dispose() { }
	}

	public class NetworkSession : IDisposable
	{
		// Frame types. Closed and Accepted never travel: the reader and accept threads queue them for Update.
		const byte Hello = 1, Welcome = 2, Refuse = 3, Joined = 4, Left = 5, Ready = 6, Start = 7, End = 8, Data = 9, Leave = 10, Closed = 11, Accepted = 12;
		const int TimeoutMs = 5000;
		static readonly byte[] Empty = new byte[0];

		// One connection: on the host, to a joiner; on a joiner, to the host.
		class Peer
		{
			public TcpClient Client;
			public NetworkStream Stream;
			public NetworkGamer Gamer;

			public Peer(TcpClient client)
			{
				client.NoDelay = true;
				client.SendTimeout = TimeoutMs;
				Client = client;
				Stream = client.GetStream();
			}

			// A failed send closes the socket, so its reader thread reports the peer as gone.
			public void Send(byte type, byte[] body)
			{
				byte[] frame = new byte[5 + body.Length];
				frame[0] = type;
				BitConverter.GetBytes(body.Length).CopyTo(frame, 1);
				body.CopyTo(frame, 5);
				lock (this)
				{
					try { Stream.Write(frame, 0, frame.Length); }
					catch (Exception) { Client.Close(); }
				}
			}
		}

		class Message
		{
			public Peer From;	// null: queued by this session itself
			public byte Type;
			public byte[] Body;

			public Message(Peer from, byte type, byte[] body) { From = from; Type = type; Body = body; }
		}

		// m_Sync guards the gamer lists, the peers and the session state against the accept thread.
		readonly object m_Sync = new object();
		readonly Queue<Message> m_Incoming = new Queue<Message>();
		List<NetworkGamer> m_All = new List<NetworkGamer>();
		List<NetworkGamer> m_Remote = new List<NetworkGamer>();
		List<LocalNetworkGamer> m_Local = new List<LocalNetworkGamer>();
		List<Peer> m_Peers = new List<Peer>();
		TcpListener m_Listener;
		string m_ListingPath;
		NetworkSessionProperties m_Properties;
		int m_MaxGamers;
		int m_NextId = 1;

		NetworkSession()
		{
			AllGamers = new GamerCollection<NetworkGamer>(m_All);
			RemoteGamers = new GamerCollection<NetworkGamer>(m_Remote);
			LocalGamers = new GamerCollection<LocalNetworkGamer>(m_Local);
		}

		/// <summary>
		/// privateGamerSlots is ignored, and only one local gamer joins (the first non-null one
		/// given, or else the first signed in), while XNA reserves the private slots for invited
		/// gamers and adds every local gamer passed in.
		/// </summary>
		public static NetworkSession Create(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers, int maxGamers, int privateGamerSlots, NetworkSessionProperties sessionProperties)
		{
			CheckType(sessionType);
			NetworkSession session = new NetworkSession();
			session.IsHost = true;
			session.m_MaxGamers = maxGamers;
			session.m_Properties = new NetworkSessionProperties();
			for (int i = 0; i < NetworkSessionProperties.Count; i++)
				session.m_Properties[i] = sessionProperties == null ? null : sessionProperties[i];
			LocalNetworkGamer host = new LocalNetworkGamer(session, 0, LocalGamertag(localGamers));
			session.AddGamer(host);
			session.Enqueue(new Message(null, Joined, new byte[] { host.m_Id }));

			session.m_Listener = new TcpListener(IPAddress.Loopback, 0);
			session.m_Listener.Start();
			int port = ((IPEndPoint)session.m_Listener.LocalEndpoint).Port;
			Directory.CreateDirectory(ListingFolder());
			session.m_ListingPath = Path.Combine(ListingFolder(), Environment.ProcessId + "-" + port + ".session");
			session.WriteListing();

			Thread thread = new Thread(session.AcceptLoop);
			thread.IsBackground = true;
			thread.Start();
			return session;
		}

		// Lists the System Link sessions on this machine that are in the lobby with an open slot.
		public static AvailableNetworkSessionCollection Find(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers, NetworkSessionProperties searchProperties)
		{
			// searchProperties is never read: every listed session in the lobby with a free slot
			// is returned whatever its properties, while XNA returns only the sessions whose
			// properties match each non-null search value.
			CheckType(sessionType);
			string joiner = LocalGamertag(localGamers);
			List<AvailableNetworkSession> found = new List<AvailableNetworkSession>();
			string folder = ListingFolder();
			string[] paths = Directory.Exists(folder) ? Directory.GetFiles(folder, "*.session") : new string[0];
			Array.Sort(paths, StringComparer.Ordinal);
			foreach (string path in paths)
			{
				try
				{
					Dictionary<string, string> values = new Dictionary<string, string>();
					foreach (string line in File.ReadAllLines(path))
					{
						int equals = line.IndexOf('=');
						if (equals > 0)
							values[line.Substring(0, equals)] = line.Substring(equals + 1);
					}
					if (!IsProcessAlive(int.Parse(values["pid"])))
					{
						File.Delete(path);
						continue;
					}
					if (values["state"] != NetworkSessionState.Lobby.ToString() || int.Parse(values["slots"]) <= 0)
						continue;
					AvailableNetworkSession available = new AvailableNetworkSession();
					available.m_Port = int.Parse(values["port"]);
					available.m_JoinerGamertag = joiner;
					available.HostGamertag = values["host"];
					available.SessionProperties = new NetworkSessionProperties();
					for (int i = 0; i < NetworkSessionProperties.Count; i++)
					{
						string value;
						if (values.TryGetValue("p" + i, out value) && value.Length > 0)
							available.SessionProperties[i] = int.Parse(value);
					}
					found.Add(available);
				}
				catch (Exception)
				{
					// A listing that is gone or unreadable is skipped.
				}
			}
			return new AvailableNetworkSessionCollection(found);
		}

		// Connects and waits for the host's answer, which its accept thread gives without Update.
		public static NetworkSession Join(AvailableNetworkSession availableSession)
		{
			if (availableSession == null)
				throw new ArgumentNullException("availableSession");
			TcpClient client = new TcpClient(AddressFamily.InterNetwork);
			Message answer;
			Peer host;
			try
			{
				if (!client.ConnectAsync(IPAddress.Loopback, availableSession.m_Port).Wait(TimeoutMs))
					throw new TimeoutException();
				host = new Peer(client);
				client.ReceiveTimeout = TimeoutMs;
				host.Send(Hello, Pack(w => w.Write(availableSession.m_JoinerGamertag)));
				answer = ReadFrame(host);
				client.ReceiveTimeout = 0;
			}
			catch (Exception e)
			{
				client.Close();
				throw new NetworkException("The session could not be reached.", e);
			}
			if (answer.Type != Welcome)
			{
				client.Close();
				throw new NetworkException("The session is full or no longer open.");
			}

			// Welcome: my id, state, then the gamers in the host's order (host first).
			NetworkSession session = new NetworkSession();
			BinaryReader body = new BinaryReader(new MemoryStream(answer.Body));
			byte myId = body.ReadByte();
			session.SessionState = (NetworkSessionState)body.ReadByte();
			int count = body.ReadByte();
			for (int i = 0; i < count; i++)
			{
				NetworkGamer gamer = new NetworkGamer(session, body.ReadByte(), body.ReadString());
				gamer.m_Ready = body.ReadBoolean();
				session.AddGamer(gamer);
			}
			session.AddGamer(new LocalNetworkGamer(session, myId, availableSession.m_JoinerGamertag));
			foreach (NetworkGamer gamer in session.m_All)
				session.Enqueue(new Message(null, Joined, new byte[] { gamer.m_Id }));
			host.Gamer = session.m_All[0];
			session.m_Peers.Add(host);
			session.StartReader(host);
			return session;
		}

		public event EventHandler<GamerJoinedEventArgs> GamerJoined;
		public event EventHandler<GamerLeftEventArgs> GamerLeft;
		public event EventHandler<GameStartedEventArgs> GameStarted;
		public event EventHandler<GameEndedEventArgs> GameEnded;
		public event EventHandler<NetworkSessionEndedEventArgs> SessionEnded;

		public GamerCollection<NetworkGamer> AllGamers { get; private set; }
		public GamerCollection<LocalNetworkGamer> LocalGamers { get; private set; }
		public GamerCollection<NetworkGamer> RemoteGamers { get; private set; }
		/// <summary>
		/// AllowHostMigration is only stored: when the host goes, a joiner's session ends even if
		/// it is true, while XNA can make another machine the host. AllowJoinInProgress is honoured
		/// in Admit.
		/// </summary>
		public bool AllowHostMigration { get; set; }
		public bool AllowJoinInProgress { get; set; }
		public bool IsDisposed { get; private set; }
		public bool IsHost { get; private set; }
		public NetworkSessionState SessionState { get; private set; }

		public bool IsEveryoneReady
		{
			get
			{
				foreach (NetworkGamer gamer in m_All)
					if (!gamer.m_Ready)
						return false;
				return m_All.Count > 0;
			}
		}

		// Applies what arrived and raises the events, on the caller's thread.
		public void Update()
		{
			while (!IsDisposed)
			{
				Message message;
				lock (m_Incoming)
				{
					if (m_Incoming.Count == 0)
						return;
					message = m_Incoming.Dequeue();
				}
				Apply(message);
			}
		}

		public void StartGame()
		{
			if (!IsHost)
				throw new InvalidOperationException("Only the host can start the game.");
			lock (m_Sync)
			{
				if (SessionState != NetworkSessionState.Lobby)
					throw new InvalidOperationException("The session is not in the lobby.");
				SessionState = NetworkSessionState.Playing;
				Broadcast(Start, Empty, null);
				WriteListing();
			}
			Enqueue(new Message(null, Start, Empty));
		}

		public void EndGame()
		{
			if (!IsHost)
				throw new InvalidOperationException("Only the host can end the game.");
			lock (m_Sync)
			{
				if (SessionState != NetworkSessionState.Playing)
					throw new InvalidOperationException("The game is not playing.");
				BackToLobby();
				Broadcast(End, Empty, null);
				WriteListing();
			}
			Enqueue(new Message(null, End, Empty));
		}

		// Leaves: tells the others, closes the sockets and removes the listing.
		public void Dispose()
		{
			lock (m_Sync)
			{
				if (IsDisposed)
					return;
				IsDisposed = true;
				foreach (Peer peer in m_Peers)
				{
					peer.Send(Leave, Empty);
					peer.Client.Close();
				}
				m_Peers.Clear();
				if (m_Listener != null)
					m_Listener.Stop();
				if (m_ListingPath != null)
				{
					try { File.Delete(m_ListingPath); }
					catch (Exception) { }
				}
			}
		}

		internal void SetReady(NetworkGamer gamer, bool ready)
		{
			lock (m_Sync)
			{
				gamer.m_Ready = ready;
				Broadcast(Ready, new byte[] { gamer.m_Id, (byte)(ready ? 1 : 0) }, null);
			}
		}

		// A joiner sends everything to the host with the recipient's id; the host sends with the sender's id.
		internal void SendData(LocalNetworkGamer sender, byte[] bytes, NetworkGamer recipient)
		{
			if (IsDisposed)
				throw new ObjectDisposedException("NetworkSession");
			if (recipient == null)
			{
				foreach (NetworkGamer gamer in m_Remote.ToArray())
					SendData(sender, bytes, gamer);
				return;
			}
			if (recipient is LocalNetworkGamer)
			{
				Enqueue(new Message(null, Data, Prefix(sender.m_Id, bytes)));
				return;
			}
			lock (m_Sync)
			{
				if (!IsHost)
					m_Peers[0].Send(Data, Prefix(recipient.m_Id, bytes));
				else
				{
					Peer peer = PeerOf(recipient);
					if (peer != null)
						peer.Send(Data, Prefix(sender.m_Id, bytes));
				}
			}
		}

		void Apply(Message message)
		{
			Peer from = message.From;
			BinaryReader body = new BinaryReader(new MemoryStream(message.Body ?? Empty));
			NetworkGamer gamer;
			switch (message.Type)
			{
				case Accepted:
					// Host: a joiner was let in by the accept thread.
					lock (m_Sync)
					{
						AddGamer(from.Gamer);
						Broadcast(Joined, Pack(w => { w.Write(from.Gamer.m_Id); w.Write(from.Gamer.Gamertag); }), from);
					}
					Raise(GamerJoined, new GamerJoinedEventArgs());
					break;
				case Joined:
					if (from == null)
					{
						// A gamer that was already there when this session was made.
						Raise(GamerJoined, new GamerJoinedEventArgs());
						break;
					}
					gamer = new NetworkGamer(this, body.ReadByte(), body.ReadString());
					lock (m_Sync)
						AddGamer(gamer);
					Raise(GamerJoined, new GamerJoinedEventArgs());
					break;
				case Left:
					gamer = FindGamer(body.ReadByte());
					if (gamer != null)
					{
						lock (m_Sync)
							RemoveGamer(gamer);
						Raise(GamerLeft, new GamerLeftEventArgs());
					}
					break;
				case Ready:
					gamer = IsHost ? from.Gamer : FindGamer(body.ReadByte());
					bool ready = message.Body[1] != 0;
					lock (m_Sync)
					{
						if (gamer != null)
							gamer.m_Ready = ready;
						if (IsHost)
							Broadcast(Ready, new byte[] { gamer.m_Id, (byte)(ready ? 1 : 0) }, from);
					}
					break;
				case Start:
					if (!IsHost)
					{
						lock (m_Sync)
							SessionState = NetworkSessionState.Playing;
					}
					Raise(GameStarted, new GameStartedEventArgs());
					break;
				case End:
					if (!IsHost)
					{
						lock (m_Sync)
							BackToLobby();
					}
					Raise(GameEnded, new GameEndedEventArgs());
					break;
				case Data:
					ApplyData(from, body.ReadByte(), message.Body);
					break;
				case Leave:
				case Closed:
					PeerGone(from);
					break;
			}
		}

		void ApplyData(Peer from, byte id, byte[] body)
		{
			byte[] bytes = new byte[body.Length - 1];
			Array.Copy(body, 1, bytes, 0, bytes.Length);
			if (from != null && IsHost)
			{
				// From a joiner: id is the recipient; relay it unless it is for this host.
				NetworkGamer recipient = FindGamer(id);
				if (recipient is LocalNetworkGamer)
					Deliver((LocalNetworkGamer)recipient, from.Gamer, bytes);
				else if (recipient != null)
				{
					lock (m_Sync)
					{
						Peer peer = PeerOf(recipient);
						if (peer != null)
							peer.Send(Data, Prefix(from.Gamer.m_Id, bytes));
					}
				}
				return;
			}
			// From the host, or to itself: id is the sender.
			Deliver(m_Local[0], FindGamer(id), bytes);
		}

		static void Deliver(LocalNetworkGamer recipient, NetworkGamer sender, byte[] bytes)
		{
			Packet packet = new Packet();
			packet.Sender = sender;
			packet.Data = bytes;
			recipient.m_Inbox.Enqueue(packet);
		}

		// A peer left or its socket closed. On a joiner, that is the host: the session has ended.
		void PeerGone(Peer peer)
		{
			List<NetworkGamer> gone = new List<NetworkGamer>();
			lock (m_Sync)
			{
				if (!m_Peers.Remove(peer))
					return;
				peer.Client.Close();
				if (IsHost)
				{
					gone.Add(peer.Gamer);
					Broadcast(Left, new byte[] { peer.Gamer.m_Id }, null);
				}
				else
				{
					gone.AddRange(m_Remote);
					SessionState = NetworkSessionState.Ended;
				}
				foreach (NetworkGamer gamer in gone)
					RemoveGamer(gamer);
				WriteListing();
			}
			foreach (NetworkGamer gamer in gone)
				Raise(GamerLeft, new GamerLeftEventArgs());
			if (!IsHost)
				Raise(SessionEnded, new NetworkSessionEndedEventArgs());
		}

		// Host: lets joiners in, from its own thread, while there is room.
		void AcceptLoop()
		{
			while (true)
			{
				TcpClient client;
				try { client = m_Listener.AcceptTcpClient(); }
				catch (Exception) { return; }
				try { Admit(client); }
				catch (Exception) { client.Close(); }
			}
		}

		void Admit(TcpClient client)
		{
			Peer peer = new Peer(client);
			client.ReceiveTimeout = TimeoutMs;
			Message hello = ReadFrame(peer);
			client.ReceiveTimeout = 0;
			if (hello.Type != Hello)
				throw new IOException("Not a join.");
			string gamertag = new BinaryReader(new MemoryStream(hello.Body)).ReadString();
			lock (m_Sync)
			{
				bool open = !IsDisposed && m_Peers.Count + 1 < m_MaxGamers && m_NextId < 256
					&& (SessionState == NetworkSessionState.Lobby || (SessionState == NetworkSessionState.Playing && AllowJoinInProgress));
				if (!open)
				{
					peer.Send(Refuse, Empty);
					client.Close();
					return;
				}
				peer.Gamer = new NetworkGamer(this, (byte)m_NextId++, gamertag);
				peer.Send(Welcome, Pack(w =>
				{
					w.Write(peer.Gamer.m_Id);
					w.Write((byte)SessionState);
					w.Write((byte)m_All.Count);
					foreach (NetworkGamer gamer in m_All)
					{
						w.Write(gamer.m_Id);
						w.Write(gamer.Gamertag);
						w.Write(gamer.m_Ready);
					}
				}));
				m_Peers.Add(peer);
				Enqueue(new Message(peer, Accepted, null));
				WriteListing();
			}
			StartReader(peer);
		}

		// Reads frames and queues them for Update; queues Closed when the socket ends.
		void StartReader(Peer peer)
		{
			Thread thread = new Thread(() =>
			{
				try
				{
					while (true)
						Enqueue(ReadFrame(peer));
				}
				catch (Exception)
				{
					Enqueue(new Message(peer, Closed, null));
				}
			});
			thread.IsBackground = true;
			thread.Start();
		}

		static Message ReadFrame(Peer peer)
		{
			byte[] head = new byte[5];
			peer.Stream.ReadExactly(head, 0, head.Length);
			int length = BitConverter.ToInt32(head, 1);
			if (length < 0 || length > (1 << 20))
				throw new IOException("Bad frame.");
			byte[] body = new byte[length];
			peer.Stream.ReadExactly(body, 0, length);
			return new Message(peer, head[0], body);
		}

		// Host: rewrites the listing that Find reads (under m_Sync).
		void WriteListing()
		{
			if (m_ListingPath == null || IsDisposed)
				return;
			StringBuilder text = new StringBuilder();
			text.Append("port=").Append(((IPEndPoint)m_Listener.LocalEndpoint).Port).Append('\n');
			text.Append("pid=").Append(Environment.ProcessId).Append('\n');
			text.Append("host=").Append(m_Local[0].Gamertag.Replace('\n', ' ')).Append('\n');
			text.Append("state=").Append(SessionState).Append('\n');
			text.Append("slots=").Append(m_MaxGamers - 1 - m_Peers.Count).Append('\n');
			for (int i = 0; i < NetworkSessionProperties.Count; i++)
				text.Append('p').Append(i).Append('=').Append(m_Properties[i]).Append('\n');
			try
			{
				string temp = m_ListingPath + ".tmp";
				File.WriteAllText(temp, text.ToString());
				File.Move(temp, m_ListingPath, true);
			}
			catch (Exception)
			{
				// The next change rewrites it.
			}
		}

		void Enqueue(Message message)
		{
			lock (m_Incoming)
				m_Incoming.Enqueue(message);
		}

		// Sends to every peer but one (under m_Sync).
		void Broadcast(byte type, byte[] body, Peer except)
		{
			foreach (Peer peer in m_Peers)
				if (peer != except)
					peer.Send(type, body);
		}

		void BackToLobby()
		{
			SessionState = NetworkSessionState.Lobby;
			foreach (NetworkGamer gamer in m_All)
				gamer.m_Ready = false;
		}

		void AddGamer(NetworkGamer gamer)
		{
			m_All.Add(gamer);
			if (gamer is LocalNetworkGamer)
				m_Local.Add((LocalNetworkGamer)gamer);
			else
				m_Remote.Add(gamer);
		}

		void RemoveGamer(NetworkGamer gamer)
		{
			m_All.Remove(gamer);
			m_Remote.Remove(gamer);
		}

		NetworkGamer FindGamer(byte id)
		{
			foreach (NetworkGamer gamer in m_All)
				if (gamer.m_Id == id)
					return gamer;
			return null;
		}

		Peer PeerOf(NetworkGamer gamer)
		{
			foreach (Peer peer in m_Peers)
				if (peer.Gamer == gamer)
					return peer;
			return null;
		}

		void Raise<T>(EventHandler<T> handler, T args) where T : EventArgs
		{
			if (handler != null && !IsDisposed)
				handler(this, args);
		}

		static byte[] Pack(Action<BinaryWriter> write)
		{
			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(stream);
			write(writer);
			writer.Flush();
			return stream.ToArray();
		}

		static byte[] Prefix(byte id, byte[] bytes)
		{
			byte[] body = new byte[bytes.Length + 1];
			body[0] = id;
			bytes.CopyTo(body, 1);
			return body;
		}

		static void CheckType(NetworkSessionType sessionType)
		{
			if (sessionType != NetworkSessionType.SystemLink)
				throw new NetworkNotAvailableException("Only System Link sessions are available: there is no Xbox Live here.");
		}

		static string LocalGamertag(IEnumerable<SignedInGamer> localGamers)
		{
			if (localGamers != null)
				foreach (SignedInGamer gamer in localGamers)
					if (gamer != null)
						return gamer.Gamertag;
			foreach (SignedInGamer gamer in Gamer.SignedInGamers)
				return gamer.Gamertag;
			throw new InvalidOperationException("No gamer is signed in.");
		}

		static string ListingFolder()
		{
			string folder = Environment.GetEnvironmentVariable("XNA_SYSTEMLINK_DIR");
			return string.IsNullOrEmpty(folder) ? Path.Combine(Path.GetTempPath(), "XnaSystemLink") : folder;
		}

		static bool IsProcessAlive(int id)
		{
			try
			{
				using (Process process = Process.GetProcessById(id))
					return !process.HasExited;
			}
			catch (ArgumentException)
			{
				return false;
			}
			catch (Exception)
			{
				return true;
			}
		}
	}

	public class PacketWriter : BinaryWriter
	{
		public PacketWriter() : base(new MemoryStream()) { }
		public void Write(Vector3 value) { Write(value.X); Write(value.Y); Write(value.Z); }
	}

	public class PacketReader : BinaryReader
	{
		public PacketReader(int capacity) : base(new MemoryStream(capacity)) { }
		public Vector3 ReadVector3() { return new Vector3(ReadSingle(), ReadSingle(), ReadSingle()); }
	}
}
