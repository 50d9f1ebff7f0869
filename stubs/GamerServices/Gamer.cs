// Stand-in for XNA 4.0's gamer profiles (Gamer, SignedInGamer): Xbox LIVE sign-in is not rebuilt.
// Nobody signs in by themselves; the tests sign gamers in and out through the internal SignIn and SignOut,
// which raise SignedIn and SignedOut as a console would.
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    public abstract class Gamer
    {
        public static SignedInGamerCollection SignedInGamers { get; } = new SignedInGamerCollection();

        /// <summary>
        /// Gamer here carries only a gamertag, unlike XNA's Gamer, which also has DisplayName, Tag
        /// and more.
        /// </summary>
        public string Gamertag { get; protected set; }
    }

    public class SignedInGamerCollection
    {
        internal readonly SignedInGamer[] gamers = new SignedInGamer[4];

        /// <summary>
        /// This indexer is all the collection offers, unlike XNA's SignedInGamerCollection, which
        /// can also be enumerated and counted.
        /// </summary>
        public SignedInGamer this[PlayerIndex index]
        {
            get { return gamers[(int)index]; }
        }
    }

    public class GamerPrivileges
    {
        public bool AllowOnlineSessions { get; internal set; }
        public bool AllowPurchaseContent { get; internal set; }
    }

    public class SignedInGamer : Gamer
    {
        public static event EventHandler<SignedInEventArgs> SignedIn;
        public static event EventHandler<SignedOutEventArgs> SignedOut;

        public PlayerIndex PlayerIndex { get; private set; }
        public bool IsSignedInToLive { get; private set; }
        public GamerPrivileges Privileges { get; } = new GamerPrivileges();

        internal static SignedInGamer SignIn(PlayerIndex index, string gamertag, bool signedInToLive, bool allowOnlineSessions, bool allowPurchaseContent)
        {
            SignedInGamer gamer = new SignedInGamer();
            gamer.Gamertag = gamertag;
            gamer.PlayerIndex = index;
            gamer.IsSignedInToLive = signedInToLive;
            gamer.Privileges.AllowOnlineSessions = allowOnlineSessions;
            gamer.Privileges.AllowPurchaseContent = allowPurchaseContent;
            SignedInGamers.gamers[(int)index] = gamer;
            SignedIn?.Invoke(null, new SignedInEventArgs(gamer));
            return gamer;
        }

        internal static void SignOut(PlayerIndex index)
        {
            SignedInGamer gamer = SignedInGamers.gamers[(int)index];
            SignedInGamers.gamers[(int)index] = null;
            if (gamer != null)
                SignedOut?.Invoke(null, new SignedOutEventArgs(gamer));
        }
    }

    public class SignedInEventArgs : EventArgs
    {
        public SignedInEventArgs(SignedInGamer gamer) { Gamer = gamer; }
        public SignedInGamer Gamer { get; private set; }
    }

    public class SignedOutEventArgs : EventArgs
    {
        public SignedOutEventArgs(SignedInGamer gamer) { Gamer = gamer; }
        public SignedInGamer Gamer { get; private set; }
    }
}
