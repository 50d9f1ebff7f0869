// Stand-in for XNA 4.0's network gamers and packets (Microsoft.Xna.Framework.Net), for the in-process sessions
// of NetworkSession.cs: a packet sent reaches the local gamers of every other console in the session, in order.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public enum SendDataOptions { ReliableInOrder, InOrder }

    public class NetworkGamer : Gamer
    {
        internal NetworkGamer(string gamertag, byte id)
        {
            Gamertag = gamertag;
            Id = id;
        }

        public byte Id { get; private set; }
        public bool IsLocal { get { return this is LocalNetworkGamer; } }
        /// <summary>
        /// Always false in this stub, unlike XNA, where it is true while the gamer speaks into a
        /// headset.
        /// </summary>
        public bool IsTalking { get { return false; } }
    }

    public class LocalNetworkGamer : NetworkGamer
    {
        readonly NetworkSession session;
        readonly Queue<KeyValuePair<byte, byte[]>> inbox = new Queue<KeyValuePair<byte, byte[]>>();

        internal LocalNetworkGamer(NetworkSession session, SignedInGamer signedInGamer, byte id)
            : base(signedInGamer.Gamertag, id)
        {
            this.session = session;
            SignedInGamer = signedInGamer;
        }

        public SignedInGamer SignedInGamer { get; private set; }

        public bool IsDataAvailable
        {
            get { lock (inbox) return inbox.Count > 0; }
        }

        /// <summary>
        /// The options argument is ignored in this stub, unlike XNA, where it chooses reliability
        /// and ordering.
        /// </summary>
        public void SendData(PacketWriter data, SendDataOptions options)
        {
            MemoryStream stream = (MemoryStream)data.BaseStream;
            session.send(stream.ToArray(), Id);
            stream.SetLength(0);
        }

        public int ReceiveData(PacketReader data, out NetworkGamer sender)
        {
            KeyValuePair<byte, byte[]> packet;
            lock (inbox)
                packet = inbox.Dequeue();
            MemoryStream stream = (MemoryStream)data.BaseStream;
            stream.SetLength(0);
            stream.Write(packet.Value, 0, packet.Value.Length);
            stream.Position = 0;
            sender = session.findGamer(packet.Key);
            return packet.Value.Length;
        }

        internal void receive(byte[] data, byte senderId)
        {
            lock (inbox)
                inbox.Enqueue(new KeyValuePair<byte, byte[]>(senderId, data));
        }
    }

    public class PacketWriter : BinaryWriter
    {
        public PacketWriter()
            : base(new MemoryStream())
        {
        }
    }

    public class PacketReader : BinaryReader
    {
        public PacketReader()
            : base(new MemoryStream())
        {
        }
    }
}
