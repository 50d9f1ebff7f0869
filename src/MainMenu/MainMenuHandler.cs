/*
 * Runs a two-player System Link lobby from player 0's controller: A joins the first session found,
 * Y hosts a new one and waits. Draw shows the prompt for the shared currentState. Both paths end
 * in debug_setMap, which loads the board, fills players from the shared session and switches
 * GameFlowHandler to IN_GAME.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AvatarParty.BoardSpace;
using AvatarParty.Game;
using AvatarParty.Network;
using Microsoft.Xna.Framework.Net;

namespace AvatarParty.MainMenu
{
    public static class MainMenuHandler
    {
        public static void Update(GameTime gameTime)
        {
            // Pumping the session every frame keeps its gamer list current, which the HOST_WAITING
            // check depends on.
            if (session != null)
                session.Update();

            switch (currentState)
            {
                case State.WAITING:
                    if (ControllerHandler.players[0].getIsAPressed())
                    {
                        // The using declaration disposes the found list when this block exits,
                        // after Join has used it.
                        using var availableSessions = NetworkSession.Find(NetworkSessionType.SystemLink, 1, null);
                        if (availableSessions.Count == 0)
                        {
                            // The state stays WAITING so the player can retry, and Draw shows the
                            // no-sessions message instead.
                            foundNone = true;
                            return;
                        }
                        session = NetworkSession.Join(availableSessions[0]);
                        OnlineMessageManager.reset(session);
                        debug_setMap();
                        return;
                    }
                    if (ControllerHandler.players[0].getIsYPressed())
                    {
                        // Allows one local gamer and two in total, so a single remote joiner fills
                        // it.
                        session = NetworkSession.Create(NetworkSessionType.SystemLink, 1, 2);
                        currentState = State.HOST_WAITING;
                        return;
                    }
                    break;
                case State.HOST_WAITING:
                    // A count above one means a remote player has joined the host.
                    if (session.AllGamers.Count > 1)
                    {
                        OnlineMessageManager.reset(session);
                        debug_setMap();
                    }
                    break;
            }
        }

        public static void Draw(SpriteBatch sb)
        {
            switch (currentState)
            {
                case State.WAITING:
                    if (foundNone)
                    {
                        FontHandler.bubbleText(sb, "No sessions", new Vector2(200), Color.Red);
                        return;
                    }
                    FontHandler.bubbleText(sb, "A - Join\nY - Create", new Vector2(200), Color.Green);
                    return;
                case State.HOST_WAITING:
                    FontHandler.bubbleText(sb, "Waiting...", new Vector2(200), Color.Red);
                    break;
            }
        }

        public static void debug_setMap()
        {
            BoardRenderer.setMap(SafariPark.createMap());
            // Reads the gamers from session, so a join or create must come first.
            PlayersData.fillFromNetworkSession(session);
            BoardGameLogic.startNewGame();
            GameFlowHandler.currentState = GameFlowHandler.State.IN_GAME;
        }

        /// <summary>
        /// Starts as WAITING, the enum's default value.
        /// </summary>
        private static State currentState;

        private enum State
        {
            WAITING, HOST_WAITING
        }

        private static NetworkSession session;

        private static bool foundNone;
    }
}
