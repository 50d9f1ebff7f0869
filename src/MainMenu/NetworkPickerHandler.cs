/*
 * Runs the online lobby screen. A background thread searches for open player-match sessions about
 * every four seconds and stores them in a shared list. Meanwhile player one scrolls that list,
 * joins a session or creates one, and waits in the joined session's gamer list until the host
 * starts the game. Update advances a small state machine and Draw renders whichever state is
 * current. Every find, create and join call runs inside createNetSessionLock. The polled list sits
 * behind sessionListLock, and the join result and error text are handed back under joinLock. reset
 * must be called first, because it stores the local gamers and starts the polling thread.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using System.Threading;
using System.Timers;
using AvatarParty.Network;
using AvatarParty.Game;

namespace AvatarParty.MainMenu
{
    public static class NetworkPickerHandler
    {
        /// <summary>
        /// FADE_IN also covers waiting for the first search result. TRYING_TO_JOIN waits for the
        /// join thread. IN_CHAT shows the joined session's gamers.
        /// </summary>
        enum State { FADE_IN, SHOW_SESSIONS, TRYING_TO_JOIN, JOIN_ERROR, IN_CHAT }

        const NetworkSessionType netSessionType = NetworkSessionType.PlayerMatch;
        const int maxGamers = 4;
        /// <summary>
        /// Number of rows visible at once. Longer lists scroll by moving sessionListOffset.
        /// </summary>
        const int sessionsPerPage = 9;

        static State currentState;

        static int animationFrame;

        /// <summary>
        /// Passed to every find, create and join call. The sign-out handler removes gamers from it.
        /// </summary>
        static List<SignedInGamer> localGamers;

        /// <summary>
        /// Pairs a found session with its ready-made "count / 4" label, so Draw does not build
        /// strings each frame.
        /// </summary>
        struct NetSessionInfo
        {
            public AvailableNetworkSession session;
            public string slotsUsed;
            public NetSessionInfo(AvailableNetworkSession session, string slotsUsed)
            {
                this.session = session;
                this.slotsUsed = slotsUsed;
            }
        };
        /// <summary>
        /// Null until the polling thread's first successful search after a reset or leave. That
        /// thread writes it and the UI thread reads it, both under sessionListLock.
        /// </summary>
        static List<NetSessionInfo> sessionList;
        static Object sessionListLock = new Object();
        static int sessionListOffset;
        static int selectedIndex;
        /// <summary>
        /// The selection is stored as the host gamertag. When a refresh reorders the list,
        /// updateGamertagIndex can then find the same session again.
        /// </summary>
        static string currentSelectedHostTag = null;

        /// <summary>
        /// Set by the join thread under joinLock. The UI thread attaches the event handlers once it
        /// sees the value.
        /// </summary>
        static NetworkSession joinedSession;

        enum JoinCommand { JOIN, CREATE, JOIN_INVITED }
        static Object joinLock = new Object();
        /// <summary>
        /// Becomes non-null when all join or create attempts fail. TRYING_TO_JOIN watches it to
        /// switch to JOIN_ERROR.
        /// </summary>
        static string joinError;
        struct JoinData
        {
            public JoinCommand cmd;
            public AvailableNetworkSession session;
        };
        static Object createNetSessionLock = new Object();

        static bool wasInvited = false;

        static Thread getSessionThread = null;
        /// <summary>
        /// Checked by the polling thread before each search and every half second while it sleeps.
        /// </summary>
        static bool killGetSessionThread = false;

        /// <summary>
        /// When an invite is pending, goes straight to joining it. Otherwise the screen restarts
        /// its fade with an empty list and starts the polling thread.
        /// </summary>
        public static void reset(List<SignedInGamer> gamers)
        {
            localGamers = gamers;
            SignedInGamer.SignedOut += new EventHandler<SignedOutEventArgs>(SignedInGamer_SignedOut);

            if (TitleScreen.networkInvite)
            {
                doJoin(JoinCommand.JOIN_INVITED);
                return;
            }

            currentState = State.FADE_IN;
            animationFrame = 0;

            lock (sessionListLock)
            {
                // Clearing the list keeps FADE_IN waiting until a fresh search has finished.
                sessionList = null;
            }

            killGetSessionThread = false;
            // A thread that is still alive and has not yet seen the kill flag is reused. Because
            // the flag was just cleared, it keeps polling.
            if (getSessionThread == null || !getSessionThread.IsAlive)
            {
                getSessionThread = new Thread(offthreadGetSessions);
                // A background thread does not keep the process alive on exit.
                getSessionThread.IsBackground = true;
                getSessionThread.Start();
            }
        }

        static void SignedInGamer_SignedOut(object sender, SignedOutEventArgs e)
        {
            localGamers.Remove(e.Gamer);
        }

        public static void Update(GameTime gameTime)
        {
            EarthSpin.Update();
            switch (currentState)
            {
                case State.FADE_IN:
                    ++animationFrame;
                    lock (sessionListLock)
                    {
                        // Pressing B or Back, or a kill flag that is already set, returns to
                        // player join.
                        if (killGetSessionThread || ControllerHandler.players[0].getIsBOrBackPressed())
                        {
                            killGetSessionThread = true;
                            GameFlowHandler.currentState = GameFlowHandler.State.PLAYER_JOIN;
                            // This break only leaves the switch case. The lock is released as the
                            // block exits.
                            break;
                        }
                        // Waits at least 120 updates and for a search result, then starts at the
                        // top of the list.
                        if (animationFrame > 120 && sessionList != null)
                        {
                            selectedIndex = 0;
                            sessionListOffset = 0;
                            setCurrentHostTag();
                            currentState = State.SHOW_SESSIONS;
                        }
                    }
                    break;
                case State.SHOW_SESSIONS:
                    if (ControllerHandler.players[0].getIsBOrBackPressed())
                    {
                        killGetSessionThread = true;
                        GameFlowHandler.currentState = GameFlowHandler.State.PLAYER_JOIN;
                        return;
                    }
                    if (ControllerHandler.players[0].getIsXPressed())
                    {
                        doJoin(JoinCommand.CREATE);
                        return;
                    }
                    lock (sessionListLock)
                    {
                        if (sessionList != null && sessionList.Count > 0)
                        {
                            // Re-syncs first, because the polling thread may have reordered or
                            // shrunk the list since the last frame.
                            updateGamertagIndex();
                            if (ControllerHandler.players[0].getIsDownPressed())
                            {
                                // Wraps around. For example, with 3 sessions, pressing down at
                                // index 2 goes to 0.
                                selectedIndex = (selectedIndex + 1) % sessionList.Count;
                                setCurrentHostTag();
                            }
                            else if (ControllerHandler.players[0].getIsUpPressed())
                            {
                                --selectedIndex;
                                if (selectedIndex < 0)
                                {
                                    selectedIndex = sessionList.Count - 1;
                                }
                                setCurrentHostTag();
                            }
                            else if (ControllerHandler.players[0].getIsAPressed())
                            {
                                // doJoin reads sessionList[selectedIndex] while this lock is still
                                // held, so the list cannot change in between.
                                doJoin(JoinCommand.JOIN);
                                return;
                            }
                        }
                    }
                    // Also runs when the list is empty or null. Monitor locks are reentrant, so
                    // the nested lock inside updateGamertagIndex is allowed.
                    updateGamertagIndex();
                    break;
                case State.TRYING_TO_JOIN:
                    ++animationFrame;
                    lock (joinLock)
                    {
                        // The join thread has finished successfully. The handlers are attached
                        // here so that they run on this thread during joinedSession.Update.
                        if (joinedSession != null)
                        {
                            joinedSession.SessionEnded += new EventHandler<NetworkSessionEndedEventArgs>(joinedSession_SessionEnded);
                            joinedSession.GameStarted += new EventHandler<GameStartedEventArgs>(joinedSession_GameStarted);
                            if (joinedSession.IsHost)
                            {
                                // A host session is set to allow host migration and to refuse
                                // joins after the game has started.
                                joinedSession.AllowHostMigration = true;
                                joinedSession.AllowJoinInProgress = false;
                            }

                            currentState = State.IN_CHAT;
                            animationFrame = 0;
                        }
                        else if (joinError != null)
                        {
                            currentState = State.JOIN_ERROR;
                            animationFrame = 0;
                        }
                    }
                    break;
                case State.JOIN_ERROR:
                    if (ControllerHandler.players[0].getIsBOrBackPressed() || ControllerHandler.players[0].getIsAPressed() ||
                        ControllerHandler.players[0].getIsStartPressed())
                    {
                        // Any of these buttons dismisses the error and goes back to the list, or
                        // resets the game when it was an invite.
                        leaveChat();
                    }
                    break;
                case State.IN_CHAT:
                    if (joinedSession != null)
                    {
                        // The session may already be disposed, for example by the SessionEnded
                        // handler. In that case this frame does nothing.
                        if (joinedSession.IsDisposed)
                        {
                            return;
                        }

                        ++animationFrame;
                        // Pumps the session. The SessionEnded and GameStarted handlers are raised
                        // from inside this call.
                        joinedSession.Update();

                        if (ControllerHandler.players[0].getIsBOrBackPressed())
                        {
                            leaveChat();
                        }
                        else if (ControllerHandler.players[0].getIsXPressed())
                        {
                            try
                            {
                                // Any exception from the invite overlay is swallowed, so the lobby
                                // keeps running.
                                Guide.ShowGameInvite(ControllerHandler.players[0].getIndex(), null);
                            }
                            catch (Exception) { }
                        }

                        // Only the host can start, and only with at least two gamers. StartGame
                        // leads to the GameStarted handler.
                        if (ControllerHandler.players[0].getIsStartPressed() && joinedSession != null && joinedSession.IsHost && joinedSession.AllGamers.Count >= 2)
                        {
                            joinedSession.StartGame();
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Finds the remembered host tag in the current list and then scrolls just enough to keep
        /// it on screen. For example, with offset 0 and selection 10, the offset becomes 10 - 9 + 1
        /// = 2, showing rows 2 to 10. If the tag is gone, the old index is kept and clamped to the
        /// list length.
        /// </summary>
        private static void updateGamertagIndex()
        {
            if (sessionList == null)
            {
                return;
            }
            lock (sessionListLock)
            {
                //convert from session tag index to selectedIndex
                for (int i = 0; i < sessionList.Count; ++i)
                {
                    if (sessionList[i].session.HostGamertag == currentSelectedHostTag)
                    {
                        selectedIndex = i;
                        break;
                    }
                }
                //convert from selectedIndex to offset
                if (selectedIndex < sessionListOffset)
                {
                    sessionListOffset = selectedIndex;
                }
                else if (selectedIndex >= sessionListOffset + sessionsPerPage)
                {
                    sessionListOffset = selectedIndex - sessionsPerPage + 1;
                }

                if (selectedIndex >= sessionList.Count)
                {
                    selectedIndex = Math.Max(sessionList.Count - 1, 0);
                }
            }
        }

        /// <summary>
        /// Remembers the host of the row at selectedIndex. Callers must already have a valid index
        /// for a non-empty list.
        /// </summary>
        private static void setCurrentHostTag()
        {
            if (sessionList == null || sessionList.Count == 0)
            {
                currentSelectedHostTag = null;
                return;
            }
            currentSelectedHostTag = sessionList[selectedIndex].session.HostGamertag;
        }

        /// <summary>
        /// Disposes any session under joinLock. An invite-started lobby resets the whole game.
        /// Otherwise it returns to FADE_IN, waiting for a fresh list.
        /// </summary>
        private static void leaveChat()
        {
            lock (joinLock)
            {
                if (joinedSession != null && joinedSession.IsDisposed == false)
                {
                    joinedSession.Dispose();
                }
                joinedSession = null;
            }

            if (TitleScreen.networkInvite)
            {
                Game1.softReset();
                return;
            }

            // Starting at 30 instead of 0 means the panel starts fading in after 20 frames instead
            // of 50.
            animationFrame = 30;
            lock (sessionListLock)
            {
                sessionList = null;
            }
            currentState = State.FADE_IN;
        }

        /// <summary>
        /// Raised during joinedSession.Update. It turns into an error message only while the chat
        /// screen is showing.
        /// </summary>
        private static void joinedSession_SessionEnded(object sender, NetworkSessionEndedEventArgs e)
        {
            lock (joinLock)
            {
                if (joinedSession != null && joinedSession.IsDisposed == false)
                {
                    joinedSession.Dispose();
                }
                joinedSession = null;
            }
            if (currentState == State.IN_CHAT)
            {
                currentState = State.JOIN_ERROR;
                joinError = "You were disconnected from this session.";
            }
        }

        /// <summary>
        /// Copies the session's players and resets message handling before leaving for the game. It
        /// then stops the polling thread.
        /// </summary>
        private static void joinedSession_GameStarted(object sender, GameStartedEventArgs e)
        {
            PlayersData.fillFromNetworkSession(joinedSession);
            OnlineMessageManager.reset(joinedSession);

            FadeToGameHandler.goToGame();
            killGetSessionThread = true;
        }

        public static void Draw(SpriteBatch sb)
        {
            EarthSpin.Draw(sb);
            switch (currentState)
            {
                case State.FADE_IN:
                    float alpha = 0f;
                    // The panel stays invisible until frame 50, then fades in. For example, frame
                    // 75 gives 0.5 and frame 100 or later gives 1.
                    if (animationFrame > 50)
                    {
                        alpha = (animationFrame - 50) * 0.02f;
                        if (alpha > 1f) { alpha = 1f; }
                    }
                    drawSessionBg(sb, alpha);
                    drawLoadingOrbs(sb);
                    break;
                case State.SHOW_SESSIONS:
                    drawSessionBg(sb, 1f);
                    lock (sessionListLock)
                    {
                        sb.DrawString(FontHandler.smallText, "(List refreshes automatically)", new Vector2(160f, 110f), new Color(230, 230, 240));
                        sb.DrawString(FontHandler.smallText, "Gamers inside", new Vector2(570f, 110f), new Color(230, 230, 240));
                        if (sessionList == null || sessionList.Count == 0)
                        {
                            sb.DrawString(FontHandler.smallText, "No open sessions", new Vector2(400f, 300f), Color.White);
                        }
                        else
                        {
                            //choice box
                            int selectedRow = selectedIndex - sessionListOffset;
                            // The highlight row is relative to the scroll position. For example,
                            // selection 10 with offset 2 gives row 8, so the box is drawn at y =
                            // 560.
                            UITextBox.Draw(sb, new Rectangle(160, 160 + 50 * selectedRow, 580, 40), new Color(0, 0, 0));
                            for (int i = 0; i < sessionsPerPage; ++i)
                            {
                                int j = i + sessionListOffset;
                                if (j >= sessionList.Count)
                                {
                                    break;
                                }
                                sb.DrawString(FontHandler.smallText, sessionList[j].session.HostGamertag, new Vector2(170f, 160 + i * 50), Color.White);
                                sb.DrawString(FontHandler.smallText, sessionList[j].slotsUsed, new Vector2(620f, 160 + i * 50), new Color(210, 210, 210));
                            }
                            // Shows an up arrow while scrolled down, otherwise a down arrow when
                            // more rows lie below. The two are never drawn together.
                            if (sessionListOffset > 0)
                            {
                                sb.Draw(WorldSpriteHashtable.GetSprite("selectarrow"), new Rectangle(770, 160, 30, 30), null, Color.White,
                                    -MathHelper.PiOver2, new Vector2(15, 15), SpriteEffects.None, 0f);
                            }
                            else if (sessionListOffset + sessionsPerPage < sessionList.Count)
                            {
                                sb.Draw(WorldSpriteHashtable.GetSprite("selectarrow"), new Rectangle(770, 590, 30, 30), null, Color.White,
                                    MathHelper.PiOver2, new Vector2(15, 15), SpriteEffects.None, 0f);
                            }
                        }
                    }
                    break;
                case State.TRYING_TO_JOIN:
                    drawSessionBg(sb, 1f);
                    drawLoadingOrbs(sb);
                    break;
                case State.JOIN_ERROR:
                    drawSessionBg(sb, 1f);
                    sb.DrawString(FontHandler.smallText, joinError, new Vector2(190f, 200f), Color.White);
                    break;
                case State.IN_CHAT:
                    // Cross-fades from the list panel to the chat panel at 0.03 per frame, for
                    // example 0.3 at frame 10, and is complete after about 34 frames.
                    float bgAlpha = animationFrame * 0.03f;
                    if (bgAlpha > 1f) { bgAlpha = 1f; }
                    drawSessionBg(sb, 1 - bgAlpha);
                    drawChatBg(sb, bgAlpha);
                    if (joinedSession != null && joinedSession.IsDisposed == false)
                    {
                        int i;
                        for (i = 0; i < joinedSession.AllGamers.Count; ++i)
                        {
                            NetworkGamer gamer = joinedSession.AllGamers[i];
                            sb.DrawString(FontHandler.smallText, gamer.Gamertag, new Vector2(300f, 150 + i * 50), Color.White);

                            bool talking = gamer.IsTalking;
                            Color talkingColor = talking ? new Color(220, 220, 255) : new Color(240, 240, 240);
                            Texture2D speakerTex = WorldSpriteHashtable.GetSprite(talking ? "onlinespeaker-on" : "onlinespeaker-off");
                            sb.Draw(speakerTex, new Rectangle(240, 150 + i * 50, 39, 40), talkingColor);
                        }
                        // After the loop, i equals the gamer count, so the hint appears when only
                        // one gamer or none is present.
                        if (i <= 1)
                        {
                            sb.DrawString(FontHandler.smallText, "You need at least 2 players to start the game.", new Vector2(250f, 500f),
                                new Color(250, 200, 200));
                        }
                        // Fills the remaining slots up to maxGamers with "(Empty)" rows.
                        while (i < maxGamers)
                        {
                            sb.DrawString(FontHandler.smallText, "(Empty)", new Vector2(300f, 150 + i * 50), new Color(200, 200, 200));
                            ++i;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Draws 8 orbs spaced 45 degrees apart on a 50-pixel circle around (640, 360). The whole
        /// ring turns 0.04 radians per frame.
        /// </summary>
        private static void drawLoadingOrbs(SpriteBatch sb)
        {
            Vector2 offset = new Vector2(50, 0);
            offset = Vector2.Transform(offset, Matrix.CreateRotationZ(animationFrame * 0.04f));
            Matrix mat = Matrix.CreateRotationZ(MathHelper.PiOver4);
            for (int i = 0; i < 8; ++i)
            {
                sb.Draw(WorldSpriteHashtable.GetSprite("loadingorb"), new Rectangle(640 + (int)offset.X, 360 + (int)offset.Y, 30, 30), null, Color.White,
                    0, new Vector2(15, 15), SpriteEffects.None, 0f);
                offset = Vector2.Transform(offset, mat);
            }
        }

        private static void drawSessionBg(SpriteBatch sb, float alpha)
        {
            UITextBox.Draw(sb, new Rectangle(150, 100, 700, 520), new Color(70, 70, 70) * alpha, new Color(0, 0, 0) * alpha);

            UITextBox.Draw(sb, new Rectangle(880, 100, 250, 520), new Color(40, 60, 40) * alpha, new Color(0, 20, 0) * alpha);

            sb.Draw(WorldSpriteHashtable.GetSprite("button-a"), new Rectangle(990, 150, 40, 40), Color.White * alpha);
            sb.DrawString(FontHandler.smallText, "Join Game", new Vector2(950f, 200f), Color.White * alpha);
            sb.Draw(WorldSpriteHashtable.GetSprite("button-x"), new Rectangle(990, 300, 40, 40), Color.White * alpha);
            sb.DrawString(FontHandler.smallText, "Create New Game", new Vector2(910f, 350f), Color.White * alpha);

            sb.Draw(WorldSpriteHashtable.GetSprite("button-b"), new Rectangle(990, 450, 40, 40), Color.White * alpha);
            sb.DrawString(FontHandler.smallText, "Back", new Vector2(980f, 500f), Color.White * alpha);
        }

        private static void drawChatBg(SpriteBatch sb, float alpha)
        {
            UITextBox.Draw(sb, new Rectangle(150, 100, 700, 520), new Color(100, 100, 20) * alpha, new Color(30, 30, 00) * alpha);

            UITextBox.Draw(sb, new Rectangle(880, 100, 250, 520), new Color(40, 60, 40) * alpha, new Color(0, 20, 0) * alpha);

            if (joinedSession.IsHost)
            {
                sb.DrawString(FontHandler.smallText, "You are the Host.", new Vector2(900f, 110f), Color.White * alpha);
                sb.Draw(WorldSpriteHashtable.GetSprite("button-start"), new Rectangle(980, 150, 55, 32), Color.White * alpha);
                sb.DrawString(FontHandler.smallText, "Start Game", new Vector2(940f, 190f), Color.White * alpha);
            }
            else
            {
                sb.DrawString(FontHandler.smallText, "The host will start\n   the game soon.", new Vector2(900f, 160f), Color.White * alpha);
            }
            sb.Draw(WorldSpriteHashtable.GetSprite("button-x"), new Rectangle(990, 300, 40, 40), Color.White * alpha);
            sb.DrawString(FontHandler.smallText, "Invite friends\n      to play", new Vector2(920f, 350f), Color.White * alpha);
            sb.Draw(WorldSpriteHashtable.GetSprite("button-b"), new Rectangle(990, 450, 40, 40), Color.White * alpha);
            sb.DrawString(FontHandler.smallText, "Back", new Vector2(980f, 500f), Color.White * alpha);
        }

        /// <summary>
        /// Switches to TRYING_TO_JOIN at once. Under joinLock it drops any old session and error,
        /// so that state never sees stale results. It then hands the command, plus the selected
        /// session for JOIN, to a new background thread.
        /// </summary>
        private static void doJoin(JoinCommand cmd)
        {
            currentState = State.TRYING_TO_JOIN;
            animationFrame = 0;
            lock (joinLock)
            {
                if (joinedSession != null && joinedSession.IsDisposed == false)
                {
                    joinedSession.Dispose();
                }
                joinedSession = null;
                joinError = null;
            }

            JoinData jd = new JoinData();
            jd.cmd = cmd;
            jd.session = null;
            if (cmd == JoinCommand.JOIN)
            {
                // The caller holds sessionListLock here, so selectedIndex still refers to the list
                // that was shown.
                jd.session = sessionList[selectedIndex].session;
            }

            wasInvited = cmd == JoinCommand.JOIN_INVITED;

            Thread t = new Thread(offthreadDoJoin);
            t.IsBackground = true;
            t.Start(jd);
        }

        /// <summary>
        /// Makes up to 3 immediate attempts for the given command. On success the session is
        /// published under joinLock and the thread ends. After the third failure an error message
        /// is published instead. The lock order is createNetSessionLock first, then joinLock.
        /// </summary>
        private static void offthreadDoJoin(Object obj)
        {
            JoinData jd = (JoinData)obj;
            int attempts = 0;

            switch (jd.cmd)
            {
                case JoinCommand.JOIN:
                    while (attempts < 3)
                    {
                        try
                        {
                            NetworkSession join;
                            lock (createNetSessionLock)
                            {
                                // Join runs under createNetSessionLock so that it cannot overlap a
                                // search from the polling thread.
                                join = NetworkSession.Join(jd.session);
                                lock (joinLock)
                                {
                                    joinedSession = join;
                                }
                            }
                            return;
                        }
                        catch (Exception)
                        {
                            ++attempts;
                            if (attempts >= 3)
                            {
                                lock (joinLock)
                                {
                                    joinError = "This session is not available to join anymore.";
                                }
                                return;
                            }
                        }
                    }
                    break;
                case JoinCommand.CREATE:
                    while (attempts < 3)
                    {
                        try
                        {
                            NetworkSession create;
                            lock (createNetSessionLock)
                            {
                                // Creates a session with all local gamers and room for maxGamers,
                                // with no private slots.
                                create = NetworkSession.Create(netSessionType, localGamers, maxGamers, 0, null);
                                lock (joinLock)
                                {
                                    joinedSession = create;
                                }
                            }
                            return;
                        }
                        catch (Exception)
                        {
                            ++attempts;
                            if (attempts >= 3)
                            {
                                lock (joinLock)
                                {
                                    joinError = "There was a problem trying to create a new game.\nPlease try again later. Sorry!";
                                }
                                return;
                            }
                        }
                    }
                    break;
                case JoinCommand.JOIN_INVITED:
                    while (attempts < 3)
                    {
                        try
                        {
                            NetworkSession joinInv;
                            lock (createNetSessionLock)
                            {
                                // Joins the session the local gamers were invited to. No session
                                // from the list is needed.
                                joinInv = NetworkSession.JoinInvited(localGamers);

                                lock (joinLock)
                                {
                                    joinedSession = joinInv;
                                }
                            }
                            return;
                        }
                        catch (Exception)
                        {
                            ++attempts;
                            if (attempts >= 3)
                            {
                                lock (joinLock)
                                {
                                    joinError = "The session you were invited to is no longer\navailable to join. Sorry!";
                                }
                                return;
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Loops until the kill flag is set. Searches only while no live session is joined, then
        /// waits 8 × 500 ms, checking the flag every half second.
        /// </summary>
        private static void offthreadGetSessions()
        {
            while (true)
            {
                if (killGetSessionThread)
                {
                    return;
                }

                if (joinedSession == null || joinedSession.IsDisposed)
                {
                    try
                    {
                        AvailableNetworkSessionCollection availableSessions;
                        // Held across the search and the list rebuild, so that no join or create
                        // can run at the same time.
                        lock (createNetSessionLock)
                        {
                            availableSessions = NetworkSession.Find(netSessionType, localGamers, null);
                            lock (sessionListLock)
                            {
                                if (sessionList == null)
                                {
                                    sessionList = new List<NetSessionInfo>();
                                }

                                // The list is cleared and refilled in place under sessionListLock.
                                // The UI thread therefore never sees a half-built list.
                                sessionList.Clear();
                                for (int i = 0; i < availableSessions.Count; ++i)
                                {
                                    sessionList.Add(new NetSessionInfo(availableSessions[i], availableSessions[i].CurrentGamerCount.ToString() + " / " + maxGamers.ToString()));
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                for (int i = 0; i < 8; ++i)
                {
                    if (killGetSessionThread)
                    {
                        return;
                    }
                    Thread.Sleep(500);
                }
            }
        }
    }
}
