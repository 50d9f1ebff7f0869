/*
 * Keeps a shared list of players. fillFromNetworkSession rebuilds it with one entry per session
 * gamer. get and remove look players up by id, and Update advances each player's button handler.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;

namespace AvatarParty.Network
{
    public static class PlayersData
    {
        public static List<IPlayerData> players = new List<IPlayerData>();

        /// <summary>
        /// Linear scan that returns the first match, or null if none matches.
        /// </summary>
        public static IPlayerData get(byte playerId)
        {
            for (int i = 0; i < players.Count; i++)
                if (players[i].getID() == playerId)
                    return players[i];
            return null;
        }
        public static void add(IPlayerData player)
        {
            players.Add(player);
        }
        public static void remove(byte playerId)
        {
            for (int i = 0; i < players.Count; i++)
            {
                if (players[i].getID() == playerId)
                {
                    players.RemoveAt(i);
                }
            }
        }
        public static void reset()
        {
            players.Clear();
        }

        public static void fillFromNetworkSession(NetworkSession session)
        {
            // Clears old entries first, so repeated calls do not stack up.
            reset();
            foreach (NetworkGamer p in session.AllGamers)
            {
                // Local gamers are cast to LocalNetworkGamer for LocalPlayerData. All others
                // become RemotePlayerData, whose constructor starts an avatar download in the
                // background.
                if (p.IsLocal)
                {
                    LocalPlayerData d = new LocalPlayerData((LocalNetworkGamer)p);
                    add(d);
                }
                else
                {
                    RemotePlayerData r = new RemotePlayerData(p);
                    add(r);
                }
            }
        }

        public static void Update(GameTime gameTime)
        {
            for (int i = 0; i < players.Count; i++)
            {
                ButtonHandler bh = players[i].getButtons();
                // The null check is needed because remote players have no button handler.
                if (bh != null)
                    bh.Update(gameTime);
            }
        }
    }
}
