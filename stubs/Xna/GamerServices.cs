// Stand-in for XNA Framework 3.1 gamer services (no registry serves XNA 3.1); no Xbox Live here.
// Guide.IsTrialMode answers the unpaid (trial) version unless a test's own call sets
// Guide.SimulateTrialMode to false. ShowSignIn signs in one local profile on PlayerIndex.One,
// not signed in to Live; the storage device selector completes at once.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
	public class GamerServicesComponent : GameComponent
	{
		public GamerServicesComponent(Game game) : base(game) { }
	}

	public class GamerCollection<T> : ReadOnlyCollection<T> where T : Gamer
	{
		public GamerCollection(IList<T> list) : base(list) { }
	}

	public class SignedInGamerCollection : GamerCollection<SignedInGamer>
	{
		internal SignedInGamerCollection(IList<SignedInGamer> list) : base(list) { }
	}

	public class Gamer
	{
		static List<SignedInGamer> m_SignedIn = new List<SignedInGamer>();
		static SignedInGamerCollection m_Collection = new SignedInGamerCollection(m_SignedIn);

		public string Gamertag { get; protected set; }
		public static SignedInGamerCollection SignedInGamers { get { return m_Collection; } }

		internal static void SignIn(SignedInGamer gamer) { m_SignedIn.Add(gamer); }
	}

	public class SignedInGamer : Gamer
	{
		internal SignedInGamer(string gamertag, PlayerIndex playerIndex) { Gamertag = gamertag; PlayerIndex = playerIndex; }

		public PlayerIndex PlayerIndex { get; private set; }
		public bool IsGuest { get { return false; } }
		public bool IsSignedInToLive { get { return false; } }
#pragma warning disable 67
		public static event EventHandler<SignedOutEventArgs> SignedOut;
#pragma warning restore 67
	}

	public class SignedOutEventArgs : EventArgs
	{
		public SignedOutEventArgs(SignedInGamer gamer) { Gamer = gamer; }
		public SignedInGamer Gamer { get; private set; }
	}

	public static class Guide
	{
		static bool m_SimulateTrialMode = true;

		public static bool SimulateTrialMode { get { return m_SimulateTrialMode; } set { m_SimulateTrialMode = value; } }
		public static bool IsTrialMode { get { return m_SimulateTrialMode; } }

		// The sign-in pane closes as soon as it has signed the local profile in.
		public static bool IsVisible { get { return false; } }

		public static void ShowSignIn(int paneCount, bool onlineOnly)
		{
			if (Gamer.SignedInGamers.Count == 0)
				Gamer.SignIn(new SignedInGamer(Environment.UserName, PlayerIndex.One));
		}

		public static IAsyncResult BeginShowStorageDeviceSelector(PlayerIndex player, AsyncCallback callback, object state)
		{
			DeviceSelection result = new DeviceSelection(state);
			if (callback != null) callback(result);
			return result;
		}

		public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
		{
			return StorageDevice.m_Device;
		}

		class DeviceSelection : IAsyncResult
		{
			internal DeviceSelection(object state) { AsyncState = state; }
			public object AsyncState { get; private set; }
			public WaitHandle AsyncWaitHandle { get { return new ManualResetEvent(true); } }
			public bool CompletedSynchronously { get { return true; } }
			public bool IsCompleted { get { return true; } }
		}
	}
}
