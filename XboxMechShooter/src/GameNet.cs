/*
 * Wraps a single XNA network session for two-player play, held in static fields shared by every
 * method. A host calls CreateSession, which stores the stage and item setting in session
 * properties. A client calls SearchSession, which builds a list of at most six found sessions, and
 * then JoinSession picks one by its index in that list. Both paths hook the same event handlers,
 * and Update must be called each frame to pump the session. Ready flags, game start and end, and
 * packet traffic all go through the current session, and several accessors dereference it without
 * a null check.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace XboxMechShooter
{
    public class GameNet
    {
        /// <summary>
        /// The one session this process is in, or null; LeaveSession disposes it and resets it to
        /// null.
        /// </summary>
        private static NetworkSession m_Session;
        /// <summary>
        /// Properties handed to the session most recently created here.
        /// </summary>
        private static NetworkSessionProperties m_Property;
        /// <summary>
        /// Raw search results, kept so JoinSession can join by index; they are disposed at the
        /// start of the next search.
        /// </summary>
        private static AvailableNetworkSessionCollection m_AvailableSessions;
        /// <summary>
        /// Summaries of the leading entries of m_AvailableSessions in the same order, so index i
        /// refers to the same session in both arrays.
        /// </summary>
        private static FindSession[] m_FindSession;

        // プロパティの値
        private enum EnumProperty
        {
            /// <summary>
            /// Slot numbers inside NetworkSessionProperties; SearchSession reads the same slots
            /// back, so host and client agree only while these values match.
            /// </summary>
            Stage = 0,
            ItemEnable 
        };

        /// <summary>
        /// The host gamertag, stage and item flag copied out of one search result for display.
        /// </summary>
        public struct FindSession
        {
            public String Gamertag;
            public int Stage;
            public bool ItemEnable;
        }
        // 初期化
        public static void Initialize()
        {
            // Drops the references without disposing anything they pointed to.
            m_Session = null;
            m_Property = null;
            m_AvailableSessions = null;
            m_FindSession = null;
        }

        // 更新
        public static void Update()
        {
            if (m_Session == null)
            {
                return;
            }
            // Session.Update pumps network traffic and raises the session events; without it, no
            // packets arrive and no handler runs.
            m_Session.Update();
        }

        // セッションを作成する
        public static bool CreateSession(bool islive, int stage, bool item)
        {
            // ゲーマーがサインインしているか確認する
            if (IsSignedIn() == false)
            {
                return false;
            }

            // 検索するセッションの条件を設定する
            m_Property = new NetworkSessionProperties();
            // The stage is stored as given, and the item flag as 1 or 0, because the property
            // slots hold integers.
            m_Property[(int)EnumProperty.Stage] = stage;
            if (item == true)
            {
                m_Property[(int)EnumProperty.ItemEnable] = 1;
            }
            else
            {
                m_Property[(int)EnumProperty.ItemEnable] = 0;
            }

            // セッションを作成する
            {
                NetworkSessionType type;
                // islive true requests a Live player match; false requests a local system-link
                // session.
                if (islive == true)
                {
                    type = NetworkSessionType.PlayerMatch;
                }
                else
                {
                    type = NetworkSessionType.SystemLink;
                }
                try
                {
                    SignedInGamer[] gamer = new SignedInGamer[1];
                    gamer[0] = Menu.GetSignInGamer();
                    // The session is created for one local gamer with room for 2 gamers and 0
                    // private slots; if Create throws, the method returns false and m_Session
                    // keeps its previous value.
                    m_Session = NetworkSession.Create(type, gamer, 2, 0, m_Property);
                }
                catch (Exception)
                {
                    return false;
                }
            }

            // 自動でホスト移行しないようにする
            m_Session.AllowHostMigration = false;
            // 途中参加不可にする
            m_Session.AllowJoinInProgress = false;

            // The same five handlers are hooked in JoinSession, so host and client react to the
            // same events.
            m_Session.GamerJoined += eventGamerJoined;
            m_Session.GamerLeft += eventGamerLeft;
            m_Session.GameStarted += eventGameStarted;
            m_Session.GameEnded += eventGameEnded;
            m_Session.SessionEnded += eventSessionEnded;

            return true;
        }

        // セッションを検索する
        public static bool SearchSession(bool islive)
        {
            // ゲーマーがサインインしているか確認する
            if (IsSignedIn() == false)
            {
                return false;
            }

            // 指定したタイプのセッションを検索する
            NetworkSessionType type;
            if (islive == true)
            {
                type = NetworkSessionType.PlayerMatch;
            }
            else
            {
                type = NetworkSessionType.SystemLink;
            }

            // 検索したセッションの参照メモリを開放しておく
            m_FindSession = null;
            // Old results are dropped before searching, so if Find throws, both lists stay null
            // and GetNumSession reports 0.
            if (m_AvailableSessions != null)
            {
                m_AvailableSessions.Dispose();
            }
            m_AvailableSessions = null;
            {
                try
                {
                    SignedInGamer[] gamer = new SignedInGamer[1];
                    gamer[0] = Menu.GetSignInGamer();
                    // Passing null search properties returns every session of the chosen type,
                    // whatever its stage or item setting.
                    m_AvailableSessions = NetworkSession.Find(type, gamer, null);
                }
                catch (Exception)
                {
                    return false;
                }
            }
            
            // 戦闘可能な数のリストを作成
            int i, num;
            num = m_AvailableSessions.Count;
            // The list is capped at six; for example, nine results give six entries, and the other
            // three stay in m_AvailableSessions but are never offered.
            if (num > 6)
            {
                num = 6;
            }
            m_FindSession = new FindSession[num];
            for (i = 0; i < m_FindSession.Length; i++)
            {
                NetworkSessionProperties prop;
                prop = m_AvailableSessions[i].SessionProperties;
                m_FindSession[i] = new FindSession();
                m_FindSession[i].Gamertag = m_AvailableSessions[i].HostGamertag;
                // The property indexer yields a nullable int, and the cast reads back the stage
                // the host stored.
                m_FindSession[i].Stage = (int)prop[(int)EnumProperty.Stage];
                // Any nonzero value counts as items enabled, matching the 1 or 0 written by
                // CreateSession.
                if (prop[(int)EnumProperty.ItemEnable] == 0)
                {
                    m_FindSession[i].ItemEnable = false;
                }
                else
                {
                    m_FindSession[i].ItemEnable = true;
                }
            }
            return true;
        }

        // セッション終了
        public static void LeaveSession()
        {
            if (m_Session != null)
            {
                // After disposal the field is nulled, so Update, IsSessionExist, RecvData and the
                // ready checks treat it as no session.
                m_Session.Dispose();
                m_Session = null;
            }
        }

        // 準備完了を設定する
        public static void SetReady()
        {
            if (m_Session == null)
            {
                return;
            }
            // Only the first local gamer is marked ready; IsReady becomes true once every gamer in
            // the session has done the same.
            m_Session.LocalGamers[0].IsReady = true;
        }

        // 全員準備がOKかを調べる
        public static bool IsReady()
        {
            if (m_Session == null)
            {
                return false;
            }
            return m_Session.IsEveryoneReady;
        }

        // ゲームスタート
        public static void StartGame()
        {
            m_Session.StartGame();
        }

        // ゲームエンド
        public static void EndGame()
        {
            m_Session.EndGame();
        }

        // 自分がホストか否か
        public static bool IsHost()
        {
            return m_Session.IsHost;
        }

        // セッションのステートを返す
        public static NetworkSessionState GetState()
        {
            return m_Session.SessionState;
        }

        // 検索したセッションの数を返す
        public static int GetNumSession()
        {
            // Returns zero before any search and after a failed one.
            if (m_AvailableSessions == null || m_FindSession == null)
            {
                return 0;
            }
            return m_FindSession.Length;
        }

        // 検索したセッションの情報を返す
        public static FindSession GetFindSession(int idx)
        {
            // idx must be below GetNumSession(); the array access here has no bounds check of its
            // own.
            return m_FindSession[idx];
        }

        // セッションに参加する
        public static bool JoinSession(int idx)
        {
            try
            {
                // idx indexes m_AvailableSessions directly, which matches GetFindSession's index
                // because both lists share order; a failure leaves m_Session unchanged and returns
                // false.
                m_Session = NetworkSession.Join(m_AvailableSessions[idx]);
            }
            catch (Exception)
            {
                return false;
            }

            m_Session.GamerJoined += eventGamerJoined;
            m_Session.GamerLeft += eventGamerLeft;
            m_Session.GameStarted += eventGameStarted;
            m_Session.GameEnded += eventGameEnded;
            m_Session.SessionEnded += eventSessionEnded;

            return true;
        }

        // デフォルトパッドのゲーマーがサインインしているか
        public static bool IsSignedIn()
        {
            int i;
            // Returns true only if some signed-in gamer's PlayerIndex, as an int, equals
            // Input.m_DefaultPad; null entries are skipped and an empty collection gives false.
            SignedInGamerCollection gamers = Gamer.SignedInGamers;
            if (gamers.Count < 1)
            {
                return false;
            }
            for (i = 0; i < gamers.Count; i++)
            {
                if (gamers[i] == null)
                {
                    continue;
                }
                if ((int)gamers[i].PlayerIndex == Input.m_DefaultPad)
                {
                    return true;
                }
            }
            return false;
        }

        // 接続人数を返す
        public static int GetNumGamers()
        {
            return m_Session.AllGamers.Count;
        }

        // ゲーマー情報を返す
        public static NetworkGamer GetGamer(int idx)
        {
            return m_Session.AllGamers[idx];
        }

        // セッションが存在するか否か
        public static bool IsSessionExist()
        {
            // Checks IsDisposed as well as null, so a disposed session that is still referenced
            // counts as absent.
            if (m_Session != null && m_Session.IsDisposed == false)
            {
                return true;
            }
            return false;
        }

        // データを送信する
        // リモートのゲーマー全員に送信
        public static void SendData(PacketWriter writer, SendDataOptions opt)
        {
            // Sends one copy per remote gamer, each addressed to that gamer through local gamer 0;
            // with no remote gamers, nothing is sent.
            foreach (NetworkGamer dest in m_Session.RemoteGamers)
            {
                m_Session.LocalGamers[0].SendData(writer, opt, dest);
            }
        }

        // データを受信する
        // ローカルゲーマーがいれば受け取る
        public static int RecvData(PacketReader reader)
        {
            NetworkGamer src;
            if (m_Session != null && m_Session.LocalGamers.Count > 0)
            {
                // Returns the byte count from ReceiveData and discards the sender; the result is 0
                // when there is no session or no local gamer.
                return m_Session.LocalGamers[0].ReceiveData(reader, out src);
            }
            return 0;
        }

        // ゲーマー登場イベント
        private static void eventGamerJoined(object sender, GamerJoinedEventArgs e)
        {
            // Only the host resets the menu's record and client colours when someone joins;
            // clients leave them alone.
            if (IsHost() == true)
            {
                Menu.ResetRecord();
                Menu.ResetClientColor();
            }
        }

        // ゲーマー退場イベント
        private static void eventGamerLeft(object sender, GamerLeftEventArgs e)
        {
            // 色や順番が戻っているはずなので、そのまま残された人に新しい色などを割り当て
            if (IsHost() == true)
            {
                Menu.ResetRecord();
                Menu.ResetClientColor();
            }
        }

        // ゲームスタートイベント
        private static void eventGameStarted(object sender, GameStartedEventArgs e)
        {

        }

        // ゲーム終了イベント
        private static void eventGameEnded(object sender, GameEndedEventArgs e)
        {

        }

        private static void eventSessionEnded(object sender, NetworkSessionEndedEventArgs e)
        {

        }

    } // class GameNet
}
