// Stand-in for XNA 4.0's Microsoft.Xna.Framework.Net: System Link and Xbox LIVE network sessions.
// LIVE's matchmaking service is not rebuilt: sessions live inside this process, and each NetworkSession
// object is one console's view of its session. Gamers, packets and events pass between those objects
// for real, and events fire from Update as in XNA. A trial game can't play over Xbox LIVE: PlayerMatch
// sessions refuse it. The tests deliver game invites through the internal DeliverInvite, which raises InviteAccepted.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework.GamerServices;

[assembly: InternalsVisibleTo("AvatarParty.Tests")]

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// XNA also has Local and Ranked session types, which this stub leaves out.
    /// </summary>
    public enum NetworkSessionType { SystemLink, PlayerMatch }

    /// <summary>
    /// Empty here and ignored by Create and Find, unlike XNA, whose session properties hold integer
    /// values that searches match on.
    /// </summary>
    public class NetworkSessionProperties
    {
    }

    public sealed class NetworkSession : IDisposable
    {
        static readonly object sync = new object();
        static readonly List<NetworkSession> hostedSessions = new List<NetworkSession>();
        static NetworkSession invitedSession;

        public static event EventHandler<InviteAcceptedEventArgs> InviteAccepted;

        readonly NetworkSessionType type;
        readonly int maxGamers;
        readonly NetworkSession host;
        readonly List<NetworkSession> members;
        readonly List<NetworkGamer> allGamers = new List<NetworkGamer>();
        readonly List<LocalNetworkGamer> localGamers = new List<LocalNetworkGamer>();
        readonly Queue<Action> pendingEvents = new Queue<Action>();
        byte nextGamerId;
        bool gameStarted;

        public event EventHandler<GamerLeftEventArgs> GamerLeft;
        public event EventHandler<GameStartedEventArgs> GameStarted;
        public event EventHandler<NetworkSessionEndedEventArgs> SessionEnded;

        NetworkSession(NetworkSession host, NetworkSessionType type, int maxGamers)
        {
            this.host = host ?? this;
            this.members = host == null ? new List<NetworkSession>() : host.members;
            this.type = type;
            this.maxGamers = maxGamers;
            AllGamers = new ReadOnlyCollection<NetworkGamer>(allGamers);
            LocalGamers = new ReadOnlyCollection<LocalNetworkGamer>(localGamers);
        }

        public ReadOnlyCollection<NetworkGamer> AllGamers { get; private set; }
        public ReadOnlyCollection<LocalNetworkGamer> LocalGamers { get; private set; }
        public bool IsHost { get { return host == this; } }
        public bool IsDisposed { get; private set; }
        /// <summary>
        /// Stored but never read here: when the host disposes, the session ends for all, where XNA
        /// with host migration allowed picks a new host.
        /// </summary>
        public bool AllowHostMigration { get; set; }
        /// <summary>
        /// Stored but never read here: a started game is never open to joiners, where XNA lets
        /// gamers join a game in progress when this is set.
        /// </summary>
        public bool AllowJoinInProgress { get; set; }

        public static NetworkSession Create(NetworkSessionType sessionType, int maxLocalGamers, int maxGamers)
        {
            return Create(sessionType, signedInGamers().Take(maxLocalGamers), maxGamers, 0, null);
        }

        /// <summary>
        /// privateGamerSlots and sessionProperties are ignored here, whereas XNA reserves the
        /// private slots for invited gamers.
        /// </summary>
        public static NetworkSession Create(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers, int maxGamers,
            int privateGamerSlots, NetworkSessionProperties sessionProperties)
        {
            checkLive(sessionType);
            lock (sync)
            {
                NetworkSession session = new NetworkSession(null, sessionType, maxGamers);
                session.addMember(localGamers.ToList());
                hostedSessions.Add(session);
                return session;
            }
        }

        public static AvailableNetworkSessionCollection Find(NetworkSessionType sessionType, int maxLocalGamers, NetworkSessionProperties searchProperties)
        {
            return Find(sessionType, signedInGamers().Take(maxLocalGamers), searchProperties);
        }

        public static AvailableNetworkSessionCollection Find(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers,
            NetworkSessionProperties searchProperties)
        {
            checkLive(sessionType);
            List<SignedInGamer> joiners = localGamers.ToList();
            lock (sync)
            {
                return new AvailableNetworkSessionCollection(hostedSessions
                    .Where(s => s.type == sessionType && s.isOpenTo(joiners.Count))
                    .Select(s => new AvailableNetworkSession(s, joiners)).ToList());
            }
        }

        public static NetworkSession Join(AvailableNetworkSession availableSession)
        {
            checkLive(availableSession.host.type);
            lock (sync)
            {
                NetworkSession host = availableSession.host;
                if (!host.isOpenTo(availableSession.joiners.Count))
                    throw new InvalidOperationException("The session is not available to join.");
                NetworkSession session = new NetworkSession(host, host.type, host.maxGamers);
                session.addMember(availableSession.joiners);
                return session;
            }
        }

        public static NetworkSession JoinInvited(IEnumerable<SignedInGamer> localGamers)
        {
            if (invitedSession == null)
                throw new InvalidOperationException("There is no game invite to accept.");
            return Join(new AvailableNetworkSession(invitedSession, localGamers.ToList()));
        }

        internal static void DeliverInvite(NetworkSession session, SignedInGamer invitee)
        {
            invitedSession = session.host;
            InviteAccepted?.Invoke(null, new InviteAcceptedEventArgs(invitee));
        }

        static void checkLive(NetworkSessionType sessionType)
        {
            if (sessionType == NetworkSessionType.PlayerMatch && Guide.IsTrialMode)
                throw new InvalidOperationException("A trial game can't play over Xbox LIVE.");
        }

        static IEnumerable<SignedInGamer> signedInGamers()
        {
            for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
                if (Gamer.SignedInGamers[i] != null)
                    yield return Gamer.SignedInGamers[i];
        }

        bool isOpenTo(int joiners)
        {
            return !IsDisposed && !gameStarted && gamerCount() + joiners <= maxGamers;
        }

        internal int gamerCount()
        {
            return members.Sum(m => m.localGamers.Count);
        }

        // Adds this console to the session: its gamers join every member's AllGamers, and it sees everyone already there.
        void addMember(List<SignedInGamer> gamers)
        {
            if (gamers.Count == 0)
                throw new InvalidOperationException("A session needs a signed in gamer.");
            foreach (NetworkSession member in members)
                foreach (NetworkGamer gamer in member.localGamers)
                    allGamers.Add(new NetworkGamer(gamer.Gamertag, gamer.Id));
            foreach (SignedInGamer signedInGamer in gamers)
            {
                LocalNetworkGamer gamer = new LocalNetworkGamer(this, signedInGamer, host.nextGamerId++);
                localGamers.Add(gamer);
                allGamers.Add(gamer);
                // Remote gamers are added to AllGamers without a GamerJoined event, which this
                // stub lacks and XNA raises.
                foreach (NetworkSession member in members)
                    member.queueEvent(() => member.allGamers.Add(new NetworkGamer(gamer.Gamertag, gamer.Id)));
            }
            members.Add(this);
        }

        void queueEvent(Action raise)
        {
            lock (pendingEvents)
                pendingEvents.Enqueue(raise);
        }

        /// <summary>
        /// Data reaches the other consoles' gamers at once, inside this call, whereas XNA sends
        /// packets only as the sessions update.
        /// </summary>
        internal void send(byte[] data, byte senderId)
        {
            lock (sync)
                foreach (NetworkSession member in members)
                    if (member != this)
                        foreach (LocalNetworkGamer gamer in member.localGamers)
                            gamer.receive(data, senderId);
        }

        public void StartGame()
        {
            lock (sync)
            {
                gameStarted = true;
                foreach (NetworkSession member in members)
                    member.queueEvent(() => member.GameStarted?.Invoke(member, new GameStartedEventArgs()));
            }
        }

        public void Update()
        {
            while (true)
            {
                Action raise;
                lock (pendingEvents)
                {
                    if (pendingEvents.Count == 0 || IsDisposed)
                        return;
                    raise = pendingEvents.Dequeue();
                }
                raise();
            }
        }

        // Leaving: the other members see this console's gamers leave, or, when the host leaves, the session ends for all.
        public void Dispose()
        {
            lock (sync)
            {
                if (IsDisposed)
                    return;
                IsDisposed = true;
                members.Remove(this);
                hostedSessions.Remove(this);
                foreach (NetworkSession member in members)
                {
                    if (IsHost)
                        member.queueEvent(() => member.SessionEnded?.Invoke(member, new NetworkSessionEndedEventArgs()));
                    else
                        foreach (LocalNetworkGamer leaver in localGamers)
                            member.queueEvent(() =>
                            {
                                NetworkGamer gamer = member.allGamers.First(g => g.Id == leaver.Id);
                                member.allGamers.Remove(gamer);
                                member.GamerLeft?.Invoke(member, new GamerLeftEventArgs(gamer));
                            });
                }
            }
        }

        internal NetworkGamer findGamer(byte id)
        {
            return allGamers.FirstOrDefault(g => g.Id == id);
        }
    }

    public class AvailableNetworkSession
    {
        internal readonly NetworkSession host;
        internal readonly List<SignedInGamer> joiners;

        internal AvailableNetworkSession(NetworkSession host, List<SignedInGamer> joiners)
        {
            this.host = host;
            this.joiners = joiners;
            HostGamertag = host.LocalGamers[0].Gamertag;
            CurrentGamerCount = host.gamerCount();
        }

        public string HostGamertag { get; private set; }
        public int CurrentGamerCount { get; private set; }
    }

    public class AvailableNetworkSessionCollection : ReadOnlyCollection<AvailableNetworkSession>, IDisposable
    {
        internal AvailableNetworkSessionCollection(IList<AvailableNetworkSession> sessions)
            : base(sessions)
        {
        }

        // Lets go of the found sessions.
        public void Dispose()
        {
            Items.Clear();
        }
    }

    public class InviteAcceptedEventArgs : EventArgs
    {
        public InviteAcceptedEventArgs(SignedInGamer gamer) { Gamer = gamer; }
        public SignedInGamer Gamer { get; private set; }
    }

    public class GamerLeftEventArgs : EventArgs
    {
        public GamerLeftEventArgs(NetworkGamer gamer) { Gamer = gamer; }
        public NetworkGamer Gamer { get; private set; }
    }

    public class GameStartedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// No EndReason here, unlike XNA's, which tells why the session ended.
    /// </summary>
    public class NetworkSessionEndedEventArgs : EventArgs
    {
    }
}
