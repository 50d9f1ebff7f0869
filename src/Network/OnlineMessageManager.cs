/*
 * Wraps one network session. Outgoing fields go into a shared packet writer and are sent from the
 * first local gamer; incoming packets from remote gamers go into an IncomingMessages bank that
 * game code polls with findMessage. reset must be called before use. Passing null sets up an
 * offline game in which writes and sends are skipped and getIsHost reports true. A gamer leaving
 * or the session ending calls shutDown.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;

namespace AvatarParty.Network
{
    public static class OnlineMessageManager
    {
        private static NetworkSession netSession;
        private static PacketReader packetReader;
        private static PacketWriter packetWriter;
        /// <summary>
        /// Set by reset and left alone by shutDown, which lets isGameValid tell an offline game
        /// from an online one whose session was closed.
        /// </summary>
        private static bool isOnlineSession;
        private static IncomingMessages messageBank;

        public static void reset(NetworkSession session)
        {
            if (netSession != null)
            {
                // Disposes any earlier session first; the message bank is also recreated, so
                // messages queued for the old session are lost.
                shutDown();
            }
            netSession = session;
            messageBank = new IncomingMessages();
            if (session == null)
            {
                isOnlineSession = false;
                return;
            }
            isOnlineSession = true;

            packetReader = new PacketReader();
            packetWriter = new PacketWriter();

            session.GamerLeft += new EventHandler<GamerLeftEventArgs>(session_GamerLeft);
            session.SessionEnded += new EventHandler<NetworkSessionEndedEventArgs>(session_SessionEnded);
        }

        private static void session_GamerLeft(object sender, GamerLeftEventArgs e)
        {
            PlayersData.remove(e.Gamer.Id);
            // In a two-player game, one player leaving brings the count to 1 and closes the
            // session.
            if (PlayersData.players.Count <= 1)
            {
                shutDown();
            }
        }

        private static void session_SessionEnded(object sender, NetworkSessionEndedEventArgs e)
        {
            shutDown();
        }

        public static void shutDown()
        {
            if (netSession == null)
            {
                return;
            }
            if (!netSession.IsDisposed)
            {
                netSession.Dispose();
            }
            netSession = null;
        }

        public static bool isGameValid()
        {
            // True for offline play; online, true only until shutDown clears the session.
            return !isOnlineSession || netSession != null;
        }


        public static void writeMessageID(NetworkMessageID aMessageId)
        {
            if (netSession != null)
            {
                // Written as an Int32 to match readMessageID; writes accumulate in call order, so
                // callers write the ID first and then the fields parseMessage reads for it.
                packetWriter.Write((int)aMessageId);
            }
        }

        public static void writeData(byte aByte)
        {
            if (netSession != null)
            {
                packetWriter.Write(aByte);
            }
        }

        public static void writeData(Int32 aInt)
        {
            if (netSession != null)
            {
                packetWriter.Write(aInt);
            }
        }

        public static void writeData(bool aBool)
        {
            if (netSession != null)
            {
                packetWriter.Write(aBool);
            }
        }

        //------------------------------------------
        // Reading methods

        public static NetworkMessageID readMessageID()
        {
            return (NetworkMessageID)packetReader.ReadInt32();
        }

        public static byte readByte()
        {
            return packetReader.ReadByte();
        }

        public static Int32 readInt()
        {
            return packetReader.ReadInt32();
        }

        public static bool readBool()
        {
            return packetReader.ReadBoolean();
        }

        //------------------------------------------


        public static void Update()
        {
            if (netSession == null)
            {
                return;
            }
            netSession.Update();

            // netSession.Update can raise GamerLeft or SessionEnded, whose handlers call shutDown
            // and clear netSession, so it is checked again.
            if (netSession == null)
            {
                return;
            }
            // Every local gamer's queue is drained, but only gamer 0's copy from a remote sender
            // is stored, so each remote packet enters the bank once.
            for (int i = 0; i < netSession.LocalGamers.Count; ++i)
            {
                LocalNetworkGamer localGamer = netSession.LocalGamers[i];
                while (localGamer.IsDataAvailable)
                {
                    NetworkGamer sender;

                    // Read a single packet from the network.
                    localGamer.ReceiveData(packetReader, out sender);
                    if (i == 0 && !sender.IsLocal)
                    {
                        // Save the message from the remote player.
                        messageBank.receiveMessage();
                    }
                }
            }
        }

        public static void sendDataOverNetwork(bool useReliableTCP)
        {
            if (netSession == null)
            {
                return;
            }

            // Send the packet over the network.
            SendDataOptions options = useReliableTCP ? SendDataOptions.ReliableInOrder : SendDataOptions.InOrder;
            // Sends the packet built by the preceding write calls from the first local gamer to
            // the whole session.
            netSession.LocalGamers[0].SendData(packetWriter, options);
        }

        public static bool getIsHost()
        {
            if (netSession == null)
            {
                return true;
            }
            return netSession.IsHost;
        }

        public static MessageBase findMessage(NetworkMessageID msgId)
        {
            if (messageBank == null)
            {
                return null;
            }
            return messageBank.findMessage(msgId);
        }
    }
}
