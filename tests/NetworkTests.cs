using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Xunit;

namespace XboxMechShooter.Tests
{
    // Job 9: the game hosts a System Link session; the other side is a second session in this process
    // that joins through the stand-in's loopback and speaks Battle's packets.
    public class NetworkTests
    {
        /// <summary>
        /// Kept across calls to Peer, one per host frame.
        /// </summary>
        NetworkSession m_Peer;
        int m_Games;
        int m_PlayingFrames;
        List<int> m_PacketTypes = new List<int>();
        List<Vector3> m_StateVectors = new List<Vector3>();
        int m_FirePackets;

        // Called on each "!" frame of the host's pad script.
        void Peer()
        {
            // Searches each frame until the host's session shows up. The joining frame does
            // nothing else.
            if (m_Peer == null)
            {
                AvailableNetworkSessionCollection found = NetworkSession.Find(NetworkSessionType.SystemLink, new[] { Gamer.SignedInGamers[0] }, null);
                if (found.Count > 0)
                    m_Peer = NetworkSession.Join(found[0]);
                return;
            }
            // Once disposed at the second battle, later "!" frames are ignored.
            if (m_Peer.IsDisposed)
                return;
            m_Peer.Update();
            LocalNetworkGamer me = m_Peer.LocalGamers[0];
            PacketReader reader = new PacketReader(256);
            NetworkGamer sender;
            // Drains every waiting packet. Fields must be read in the host's order, or every read
            // after them is misaligned.
            while (me.ReceiveData(reader, out sender) > 0)
            {
                int type = reader.ReadInt32();
                m_PacketTypes.Add(type);
                if (type != 1)
                    continue;
                // Player state: battle time, position, dir, motion, frame, life, body rotation, 4 bytes, then the fire data.
                reader.ReadInt32();
                m_StateVectors.Add(reader.ReadVector3());
                reader.ReadSingle(); reader.ReadInt32(); reader.ReadSingle(); reader.ReadInt32(); reader.ReadSingle(); reader.ReadInt32();
                // Zero means no fire data follows.
                if (reader.ReadInt32() == 0)
                    continue;
                m_FirePackets++;
                m_StateVectors.Add(reader.ReadVector3());
                reader.ReadVector3();
                m_StateVectors.Add(reader.ReadVector3());
            }

            // Sent every frame, before the state check, so the host keeps receiving in the lobby
            // as well.
            PacketWriter writer = new PacketWriter();
            writer.Write(0);    // my colour
            writer.Write(2);
            me.SendData(writer, SendDataOptions.None, m_Peer.RemoteGamers[0]);
            me.IsReady = true;

            if (m_Peer.SessionState != NetworkSessionState.Playing)
            {
                // Resets outside Playing, so the count restarts in each battle.
                m_PlayingFrames = 0;
                return;
            }
            // Post-increment, so this passes on the 101st playing frame only.
            if (m_PlayingFrames++ != 100)
                return;
            m_Games++;
            if (m_Games == 2)
            {
                m_Peer.Dispose();   // leaves in the middle of the second battle
                return;
            }
            // Player state (packet 1) of a robot that went down at battle time 5.
            writer.Write(1);
            writer.Write(100000);
            writer.Write(new Vector3(0, 0, 10));
            writer.Write(0.0f);
            writer.Write(-1);
            writer.Write(0.0f);
            writer.Write(-5);
            writer.Write(0.0f);
            // These four bytes fill the slot the reader reads as one Int32.
            writer.Write((byte)0);
            writer.Write((byte)0);
            writer.Write((byte)0);
            writer.Write((byte)0);
            // No fire data.
            writer.Write(0);
            me.SendData(writer, SendDataOptions.None, m_Peer.RemoteGamers[0]);
        }

        [Fact]
        public void HostAndPeerPlayAVsBattleOverSystemLinkAndALeaverEndsTheNext()
        {
            GameRun.NewStorage(null);
            // A fresh folder per run, like NewStorage.
            Environment.SetEnvironmentVariable("XNA_SYSTEMLINK_DIR", Path.Combine(Path.GetTempPath(), "MechTests", Guid.NewGuid().ToString("N")));
            // 20 "!" frames let the peer find, join and ready up. A starts the first battle with
            // RT held. The last "!" frames cover the second battle, which the peer leaves.
            string pad = "45:\nA\n90:\nDown\n5:\nA\n40:\nA\n40:\n" + GameRun.Frames("!", 20) + "A\n" + GameRun.Frames("! RT", 500) + "A\n" + GameRun.Frames("!", 200) + "A\n30:\n";
            string[] trace;
            try
            {
                trace = GameRun.Lines(GameRun.RunFull(pad, Peer));
            }
            finally
            {
                // Disposed in finally so a failing run leaves no open session for other tests.
                if (m_Peer != null)
                    m_Peer.Dispose();
            }
            string user = "\"" + Environment.UserName + "\"";

            int win = Array.FindIndex(trace, l => l.Contains("UI\\win"));
            Assert.True(win > 0);
            // Back in the lobby: both gamers, and the host (1P) has one win.
            Assert.Contains(trace.Skip(win), l => l.Contains("UI\\menu_1@546,288 UI\\menu_0@706,288 " + user + "@172,204 " + user + "@732,204"));
            Assert.Contains(0, m_PacketTypes);
            Assert.Contains(1, m_PacketTypes);
            // The host held RT: its shots leave from a real point in a real direction.
            Assert.True(m_FirePackets > 0);
            // The sum is finite only when all three parts are, so any NaN or infinity fails.
            Assert.All(m_StateVectors, v => Assert.True(float.IsFinite(v.X + v.Y + v.Z)));
            // The peer left the second battle: the network error screen, then A back to the VS menu.
            int error = Array.FindIndex(trace, win, l => l.Contains("UI\\menu_network_err"));
            Assert.True(error > win);
            Assert.Equal(2, m_Games);
            Assert.Contains("UI\\menu_create_session", trace.Last());
        }
    }
}
