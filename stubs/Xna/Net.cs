// Stand-in for XNA Framework 3.1 networking (no registry serves XNA 3.1).
// No network session can be made yet: Create and Find throw, as XNA does with no network.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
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

	public class GamerJoinedEventArgs : EventArgs { }
	public class GamerLeftEventArgs : EventArgs { }
	public class GameStartedEventArgs : EventArgs { }
	public class GameEndedEventArgs : EventArgs { }
	public class NetworkSessionEndedEventArgs : EventArgs { }

	public class NetworkSessionProperties
	{
		int?[] m_Values = new int?[8];
		public int? this[int index] { get { return m_Values[index]; } set { m_Values[index] = value; } }
	}

	public class NetworkGamer : Gamer
	{
		public bool IsReady { get; set; }
	}

	public class LocalNetworkGamer : NetworkGamer
	{
		public void SendData(PacketWriter data, SendDataOptions options, NetworkGamer recipient) { }
		public int ReceiveData(PacketReader data, out NetworkGamer sender) { sender = null; return 0; }
	}

	public class AvailableNetworkSession
	{
		public string HostGamertag { get; internal set; }
		public NetworkSessionProperties SessionProperties { get; internal set; }
	}

	public class AvailableNetworkSessionCollection : ReadOnlyCollection<AvailableNetworkSession>
	{
		internal AvailableNetworkSessionCollection(IList<AvailableNetworkSession> list) : base(list) { }
	}

	public class NetworkSession : IDisposable
	{
		public static NetworkSession Create(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers, int maxGamers, int privateGamerSlots, NetworkSessionProperties sessionProperties)
		{
			throw new NetworkNotAvailableException("No network is available.");
		}
		public static AvailableNetworkSessionCollection Find(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers, NetworkSessionProperties searchProperties)
		{
			throw new NetworkNotAvailableException("No network is available.");
		}
		public static NetworkSession Join(AvailableNetworkSession availableSession)
		{
			throw new NetworkNotAvailableException("No network is available.");
		}

#pragma warning disable 67
		public event EventHandler<GamerJoinedEventArgs> GamerJoined;
		public event EventHandler<GamerLeftEventArgs> GamerLeft;
		public event EventHandler<GameStartedEventArgs> GameStarted;
		public event EventHandler<GameEndedEventArgs> GameEnded;
		public event EventHandler<NetworkSessionEndedEventArgs> SessionEnded;
#pragma warning restore 67

		public GamerCollection<NetworkGamer> AllGamers { get; private set; }
		public GamerCollection<LocalNetworkGamer> LocalGamers { get; private set; }
		public GamerCollection<NetworkGamer> RemoteGamers { get; private set; }
		public bool AllowHostMigration { get; set; }
		public bool AllowJoinInProgress { get; set; }
		public bool IsDisposed { get; private set; }
		public bool IsHost { get; private set; }
		public bool IsEveryoneReady { get { return false; } }
		public NetworkSessionState SessionState { get; private set; }

		public void Update() { }
		public void StartGame() { }
		public void EndGame() { }
		public void Dispose() { IsDisposed = true; }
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
