/*
 * Runs the lobby where controllers join before a board game, offline with computer opponents or
 * online after a sign-in check. reset clears the slots, joins the first player's controller and
 * subscribes to profile sign-in events; Update and Draw then step through fade-in, joining, and
 * either the computer-count picker or the online sign-in nag. Each joinedGamers slot matches a
 * PlayerIndex and holds a profile plus an avatar that a background thread fills in after download.
 * goToGame passes the joined players to the network picker, or to PlayersData and the fade into
 * the game.
 */
using System;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using AvatarParty;
using AvatarParty.Game;
using AvatarParty.Avatars;
using AvatarParty.Audio;
using AvatarParty.BoardSpace;
using AvatarParty.Misc;
using AvatarParty.Network;

namespace AvatarParty.MainMenu
{
    public static class PlayerSigninHandler
    {
        /// <summary>
        /// Distance in world units between neighbouring avatars; drawAvatars uses it to slide the
        /// camera per slot.
        /// </summary>
        private const float AVATAR_SPACING = 1.4f;

        private static State currentState;

        /// <summary>
        /// Indexed by the numeric PlayerIndex value, so slot 0 is controller One; the array length
        /// sets how many slots are drawn.
        /// </summary>
        private static JoinedGamer[] joinedGamers;

        private static bool isOnline;

        /// <summary>
        /// Counts Update calls to drive the sine bob of placeholder avatars.
        /// </summary>
        private static int placeholderFloatFrame;

        /// <summary>
        /// The selected count is cached as text so Draw does not format it each frame.
        /// </summary>
        private static string currentComPlayersString;
        private static int currentComPlayers;
        private static int minComPlayers;
        private static int maxComPlayers;

        /// <summary>
        /// Slot of the first joined player that failed the online check, and the message explaining
        /// why.
        /// </summary>
        private static int onlineStragglerIndex;
        private static string onlineStragglerError;

        public static void reset(bool online)
        {
            PlayerSigninHandler.joinedGamers = new JoinedGamer[ButtonHandler.MAX_LOCAL_PLAYERS];

            PlayerSigninHandler.currentState = State.FADE_IN;

            PlayerSigninHandler.placeholderFloatFrame = 0;

            PlayerSigninHandler.isOnline = online;

            // The controller that opened the lobby joins at once, and removeGamer never unjoins
            // that slot.
            PlayerSigninHandler.addGamer(ControllerHandler.players[0].getIndex());

            // Keeps slots in step with profiles that sign in or out while the lobby is open.
            SignedInGamer.SignedIn += SignedInGamer_SignedIn;
            SignedInGamer.SignedOut += SignedInGamer_SignedOut;
        }

        public static void Update(GameTime gameTime)
        {
            if (PlayerSigninHandler.isOnline)
                EarthSpin.Update();

            PlayerSigninHandler.placeholderFloatFrame++;

            for (int i = 0; i < joinedGamers.Length; i++)
            {
                // Avatars are only updated once their download has finished and the slot still has
                // a profile.
                if (joinedGamers[i].isJoined && joinedGamers[i].gamer != null && joinedGamers[i].avatar != null)
                    joinedGamers[i].avatar.Update(gameTime);
            }

            switch (currentState)
            {
                // Lasts one frame: starts the lobby music and fade-in, then moves straight to
                // joining.
                case State.FADE_IN:
                    MusicHandler.startBackgroundMusic("music-join");
                    ScreenFade.reset(Color.Black, false, 40);
                    currentState = State.PLAYER_JOIN;
                    break;

                case State.PLAYER_JOIN:
                    // Offline every controller may join; online the count is capped by canJoin.
                    if (PlayerSigninHandler.canJoin())
                    {
                        for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
                        {
                            if (ButtonHandler.isControllerPressedA(i, false))
                                PlayerSigninHandler.addGamer(i);
                        }
                    }

                    // B or Back on the first player's controller restarts the game, and on any
                    // other controller drops that player.
                    for (int i = 0; i < ControllerHandler.players.Length; i++)
                    {
                        if (ControllerHandler.players[i] != null && ControllerHandler.players[i].getIsBOrBackPressed())
                        {
                            if (i == 0)
                                Game1.softReset();
                            else
                                PlayerSigninHandler.removeGamer(ControllerHandler.players[i].getIndex());
                        }
                    }

                    if (ControllerHandler.players[0].getIsStartPressed())
                    {
                        if (isOnline)
                            PlayerSigninHandler.doOnlineNag();
                        else
                            PlayerSigninHandler.displayComSelector();
                    }
                    break;

                case State.COMPUTER_SELECT:

                    // The count wraps at both ends; with min 1 and max 3, Left from 1 gives 3 and
                    // Right from 3 gives 1.
                    if (ControllerHandler.players[0].getIsLeftPressed())
                    {
                        currentComPlayers--;
                        if (currentComPlayers < minComPlayers)
                            currentComPlayers = maxComPlayers;

                        currentComPlayersString = currentComPlayers.ToString();
                    }
                    else if (ControllerHandler.players[0].getIsRightPressed())
                    {
                        currentComPlayers++;
                        if (currentComPlayers > maxComPlayers)
                            currentComPlayers = minComPlayers;

                        currentComPlayersString = currentComPlayers.ToString();
                    }
                    else if (ControllerHandler.players[0].getIsBOrBackPressed())
                    {
                        PlayerSigninHandler.currentState = State.PLAYER_JOIN;
                    }
                    else if (ControllerHandler.players[0].getIsAPressed())
                    {
                        PlayerSigninHandler.goToGame();
                    }

                    break;

                // Rechecked each frame, so once the straggler signs in, doOnlineNag looks for the
                // next failing slot or goes on to the game.
                case State.SIGNIN_NAG:
                    if (canGoOnline(onlineStragglerIndex))
                    {
                        doOnlineNag();
                    }
                    else if (ControllerHandler.players[0].getIsBOrBackPressed())
                    {
                        currentState = State.PLAYER_JOIN;
                    }
                    else
                    {
                        // Finds the straggler's own controller so only that player can sign in or
                        // drop out from the nag.
                        ButtonHandler buttons = null;
                        PlayerIndex p = playerForArrayIndex(onlineStragglerIndex);
                        for (int i = 0; i < ControllerHandler.players.Length; i++)
                        {
                            if (ControllerHandler.players[i] != null && ControllerHandler.players[i].getIndex() == p)
                            {
                                buttons = ControllerHandler.players[i];
                                break;
                            }
                        }

                        if (buttons.getIsXPressed())
                        {
                            try
                            {
                                // Opens the system sign-in for one profile with online-only
                                // accounts; if the Guide is already showing, the press is ignored.
                                Guide.ShowSignIn(1, true);
                            }
                            catch (GuideAlreadyVisibleException)
                            {

                            }
                        }
                        else if (buttons.getIsBOrBackPressed())
                        {
                            // Dropping out clears the profile, and for anyone but the first player
                            // also frees the slot, so the next check passes that slot.
                            PlayerSigninHandler.removeGamer(p);
                        }
                    }

                    break;

                default: break;
            }
        }

        public static void Draw(SpriteBatch sb)
        {
            Color fontColor;

            // Online uses the spinning earth with white text, offline the sky with black text.
            if (PlayerSigninHandler.isOnline)
            {
                EarthSpin.Draw(sb);
                fontColor = Color.White;
            }
            else
            {
                SkyboxScrollHandler.Draw(sb);
                fontColor = Color.Black;
            }

            for (int i = 0; i < joinedGamers.Length; i++)
            {
                // Platforms sit 270 pixels apart, and the text and placeholders below use the same
                // 270 step per slot.
                sb.Draw(WorldSpriteHashtable.GetSprite("avatarsignin-platform"), new Rectangle(100 + i * 270, 450, 269, 117), Color.White * 0.9f);
            }

            PlayerSigninHandler.drawAvatars(sb);

            switch (currentState)
            {
                case State.PLAYER_JOIN:
                    for (int i = 0; i < joinedGamers.Length; i++)
                    {
                        if (!joinedGamers[i].isJoined)
                        {
                            // Shown for every empty slot once canJoin is false, which only happens
                            // online.
                            if (!PlayerSigninHandler.canJoin())
                            {
                                sb.DrawString(FontHandler.smallText, "No more room\n to join", new Vector2(160 + i * 270, 550), new Color(170, 20, 20));
                            }
                            else
                            {
                                sb.Draw(WorldSpriteHashtable.GetSprite("button-a"), new Rectangle(170 + i * 270, 550, 40, 40), Color.White);
                                sb.DrawString(FontHandler.smallText, "Join", new Vector2(220 + i * 270, 550), fontColor);
                            }
                        }
                        else
                        {
                            int measureLength;
                            // Half the text width is taken so the name is centred on x = 230 + i *
                            // 270.
                            if (joinedGamers[i].gamer == null)
                                measureLength = (int)FontHandler.smallText.MeasureString("(Guest)").X / 2;
                            else
                                measureLength = (int)FontHandler.smallText.MeasureString(joinedGamers[i].gamer.Gamertag).X / 2;

                            sb.DrawString(FontHandler.smallText, joinedGamers[i].gamer == null ? "(Guest)" : joinedGamers[i].gamer.Gamertag, new Vector2(230 + i * 270 - measureLength, 550), fontColor);
                            // Only the first player's slot offers Start; the others offer Drop
                            // Out.
                            if (i == arrayIndexForPlayer(ControllerHandler.players[0].getIndex()))
                            {
                                sb.Draw(WorldSpriteHashtable.GetSprite("button-start"), new Rectangle(150 + i * 270, 600, 55, 32), Color.White);
                                sb.DrawString(FontHandler.smallText, "Start", new Vector2(215 + i * 270, 600), fontColor);
                            }
                            else
                            {
                                sb.Draw(WorldSpriteHashtable.GetSprite("button-b"), new Rectangle(150 + i * 270, 600, 40, 40), Color.White);
                                sb.DrawString(FontHandler.smallText, "Drop Out", new Vector2(200 + i * 270, 600), fontColor);
                            }
                        }
                    }

                    break;

                case State.COMPUTER_SELECT:

                    UITextBox.Draw(sb, new Rectangle(380, 200, 520, 200), new Color(20, 30, 100));
                    sb.Draw(WorldSpriteHashtable.GetSprite("avatarsignin-comp"), new Rectangle(390, 220, 91, 128), Color.White);
                    sb.DrawString(FontHandler.smallText, "How many Computer Players?", new Vector2(510, 220), Color.White);
                    sb.Draw(WorldSpriteHashtable.GetSprite("selectarrow"), new Rectangle(550, 290, 30, 30), null, Color.White, 0f, Vector2.Zero, SpriteEffects.FlipHorizontally, 0f);
                    sb.Draw(WorldSpriteHashtable.GetSprite("selectarrow"), new Rectangle(700, 290, 30, 30), Color.White);

                    // Centred horizontally on x = 640 using the measured width of the number.
                    sb.DrawString(FontHandler.bigText, currentComPlayersString, new Vector2(640 - FontHandler.bigText.MeasureString(currentComPlayersString).X / 2, 270), Color.White);
                    sb.Draw(WorldSpriteHashtable.GetSprite("button-a"), new Rectangle(860, 360, 40, 40), Color.White);

                    break;

                case State.SIGNIN_NAG:

                    sb.Draw(WorldSpriteHashtable.GetSprite("avatarsignin-error"), new Rectangle(118, 55, 1044, 138), Color.White);
                    // Points the arrow at the straggler's slot.
                    sb.Draw(WorldSpriteHashtable.GetSprite("avatarsignin-errorarrow"), new Rectangle(188 + 260 * onlineStragglerIndex, 178, 104, 85), Color.White);

                    sb.DrawString(FontHandler.smallText, onlineStragglerError, new Vector2(138, 70), Color.Black);

                    sb.Draw(WorldSpriteHashtable.GetSprite("button-x"), new Rectangle(300, 135, 40, 40), Color.White);
                    sb.DrawString(FontHandler.smallText, "Sign In", new Vector2(350, 135), Color.Black);

                    sb.Draw(WorldSpriteHashtable.GetSprite("button-b"), new Rectangle(600, 135, 40, 40), Color.White);
                    // On the first player's slot B returns to the join screen, for others it drops
                    // that player, matching Update.
                    if (onlineStragglerIndex == arrayIndexForPlayer(ControllerHandler.players[0].getIndex()))
                    {
                        sb.DrawString(FontHandler.smallText, "Go Back", new Vector2(650, 135), Color.Black);
                    }
                    else
                    {
                        sb.DrawString(FontHandler.smallText, "Drop Out", new Vector2(650, 135), Color.Black);
                    }
                    break;

                default: break;
            }
        }

        private static void drawAvatars(SpriteBatch sb)
        {
            // Turns each avatar half a turn about Y to face the camera and moves it down and away.
            Matrix world = Matrix.CreateRotationY(MathHelper.Pi) * Matrix.CreateTranslation(0f, -0.8f, -3.55f);

            // Starts at minus half the row width so the row is centred; with four slots this gives
            // offsets -2.1, -0.7, 0.7 and 2.1.
            float offsetX = -(AVATAR_SPACING * (joinedGamers.Length - 1) / 2.0f);

            for (int i = 0; i < joinedGamers.Length; i++)
            {
                AvatarWrapper avatar = joinedGamers[i].avatar;
                if (joinedGamers[i].isJoined && avatar != null)
                {
                    avatar.setWorld(world);
                    // Each avatar stays at the origin and the camera moves to -offsetX instead, so
                    // the avatar appears shifted by offsetX on screen.
                    avatar.setView(Matrix.CreateLookAt(new Vector3(-offsetX, 0f, 1f), new Vector3(-offsetX, 0f, 0f), Vector3.Up));
                    avatar.Draw(sb);
                }
                else if (joinedGamers[i].isJoined && (avatar == null || joinedGamers[i].gamer == null))
                {
                    int posX = 160 + 270 * i;

                    sb.Draw(WorldSpriteHashtable.GetSprite("avatarsignin-placeholder"), new Rectangle(posX, 300 + (int)(Math.Sin(placeholderFloatFrame / 40f) * 10), 193, 137), Color.White * 0.9f);
                }

                offsetX += AVATAR_SPACING;
            }
        }

        private static void addGamer(PlayerIndex index)
        {
            // The slot is the PlayerIndex value, so each controller owns one fixed slot.
            int i = arrayIndexForPlayer(index);

            // A second press of A on a joined controller changes nothing.
            if (joinedGamers[i].isJoined)
                return;

            joinedGamers[i].isJoined = true;
            // The slot is marked joined first because setGamerInfo ignores unjoined slots; a null
            // profile makes this a guest.
            PlayerSigninHandler.setGamerInfo(i, Gamer.SignedInGamers[index]);

            // Finds the first empty ControllerHandler entry, but gives up if this controller
            // already has one, so no controller is registered twice.
            int slot = -1;
            for (int j = 0; j < ControllerHandler.players.Length; j++)
            {
                if (ControllerHandler.players[j] != null && ControllerHandler.players[j].getIndex() == index)
                {
                    slot = -1;
                    break;
                }

                if (slot == -1 && ControllerHandler.players[j] == null)
                    slot = j;
            }

            if (slot != -1)
                ControllerHandler.players[slot] = new ButtonHandler(index);
        }

        private static void removeGamer(PlayerIndex index)
        {
            int i = arrayIndexForPlayer(index);

            // Clears the profile and avatar; the first player's slot stays joined so the lobby
            // always has its host.
            PlayerSigninHandler.setGamerInfo(i, null);

            if (index != ControllerHandler.players[0].getIndex())
                joinedGamers[i].isJoined = false;
        }

        private static void setGamerInfo(int arrayIndex, SignedInGamer gamer)
        {
            // Sign-in events for controllers that have not joined are ignored here.
            if (!joinedGamers[arrayIndex].isJoined)
                return;

            joinedGamers[arrayIndex].gamer = gamer;
            // Clearing the avatar first makes the placeholder show until the new download
            // finishes.
            joinedGamers[arrayIndex].avatar = null;

            if (gamer == null)
                return;
            else
            {
                // The download runs off the game thread and, as a background thread, does not keep
                // the process alive on exit.
                Thread downloadThread = new Thread(downloadAvatar);
                downloadThread.IsBackground = true;
                downloadThread.Start(arrayIndex);
            }
        }

        private static int arrayIndexForPlayer(PlayerIndex index)
        {
            // PlayerIndex One to Four map to 0 to 3.
            return (int)index;
        }

        private static PlayerIndex playerForArrayIndex(int index)
        {
            return (PlayerIndex)index;
        }

        private static int getJoinedCount()
        {
            int ctr = 0;
            for (int i = 0; i < joinedGamers.Length; i++)
            {
                if (joinedGamers[i].isJoined)
                    ctr++;
            }

            return ctr;
        }

        private static bool canJoin()
        {
            // Online play is limited to three joined local players; offline only the slot count
            // limits joining.
            return (!isOnline || getJoinedCount() < 3);
        }

        private static void displayComSelector()
        {
            int playerCtr = getJoinedCount();
            // At least two players in total: one human needs at least one computer, while with two
            // or more the minimum is zero. With one joined the range is 1 to 3, with three it is 0
            // to 1.
            PlayerSigninHandler.minComPlayers = playerCtr > 1 ? 0 : 1;
            PlayerSigninHandler.maxComPlayers = 4 - playerCtr;

            // With a full lobby there is nothing to choose, so the game starts with no computer
            // players.
            if (maxComPlayers == 0)
            {
                PlayerSigninHandler.currentComPlayers = 0;
                PlayerSigninHandler.goToGame();
                return;
            }

            PlayerSigninHandler.currentComPlayers = PlayerSigninHandler.minComPlayers;
            PlayerSigninHandler.currentComPlayersString = PlayerSigninHandler.currentComPlayers.ToString();

            currentState = State.COMPUTER_SELECT;
        }

        private static void doOnlineNag()
        {
            // Stops at the first failing slot in order; slots that are not joined always pass.
            for (int i = 0; i < PlayerSigninHandler.joinedGamers.Length; i++)
            {
                if (!canGoOnline(i))
                {
                    setStragglerError(i);
                    PlayerSigninHandler.onlineStragglerIndex = i;

                    PlayerSigninHandler.currentState = State.SIGNIN_NAG;
                    return;
                }
            }

            PlayerSigninHandler.goToGame();
        }

        private static bool canGoOnline(int playerIndex)
        {
            // Guests fail, and signed-in profiles pass only if their privileges allow online
            // sessions.
            if (!joinedGamers[playerIndex].isJoined)
                return true;

            if (joinedGamers[playerIndex].gamer == null)
                return false;

            return joinedGamers[playerIndex].gamer.Privileges.AllowOnlineSessions;
        }

        private static void setStragglerError(int playerIndex)
        {
            if (joinedGamers[playerIndex].gamer == null)
            {
                PlayerSigninHandler.onlineStragglerError = "You must be signed in to play online sessions.";
                return;
            }
            if (!joinedGamers[playerIndex].gamer.Privileges.AllowOnlineSessions)
                PlayerSigninHandler.onlineStragglerError = "Your LIVE account is not allowed to play online.\nIt either isn't a LIVE Gold account, or it is restricted in some way.";
        }

        /// <summary>
        /// Online, only joined slots with a profile are handed on; doOnlineNag has already ensured
        /// every joined slot has one.
        /// </summary>
        private static void goToGame()
        {
            if (PlayerSigninHandler.isOnline)
            {
                System.Collections.Generic.List<SignedInGamer> gamers = new System.Collections.Generic.List<SignedInGamer>();
                for (int i = 0; i < PlayerSigninHandler.joinedGamers.Length; i++)
                {
                    if (PlayerSigninHandler.joinedGamers[i].isJoined && PlayerSigninHandler.joinedGamers[i].gamer != null)
                        gamers.Add(PlayerSigninHandler.joinedGamers[i].gamer);
                }

                NetworkPickerHandler.reset(gamers);
                GameFlowHandler.currentState = GameFlowHandler.State.NETWORK_PICKER;
            }
            else
            {
                PlayersData.reset();

                // Local players are added in slot order before any computer players.
                for (int i = 0; i < PlayerSigninHandler.joinedGamers.Length; i++)
                {
                    if (PlayerSigninHandler.joinedGamers[i].isJoined)
                        PlayersData.add(new LocalPlayerData(PlayerSigninHandler.playerForArrayIndex(i)));
                }

                for (int i = 0; i < PlayerSigninHandler.currentComPlayers; i++)
                {
                    PlayersData.add(new CPUPlayerData());
                }

                OnlineMessageManager.reset(null);

                FadeToGameHandler.goToGame();
            }

            // Leaves the lobby on the join screen for the next time it is shown.
            PlayerSigninHandler.currentState = State.PLAYER_JOIN;
        }

        private static void SignedInGamer_SignedOut(object sender, SignedOutEventArgs e)
        {
            PlayerSigninHandler.removeGamer(e.Gamer.PlayerIndex);
        }

        private static void SignedInGamer_SignedIn(object sender, SignedInEventArgs e)
        {
            // Reaches setGamerInfo, which refreshes the slot only if that controller already
            // joined.
            PlayerSigninHandler.setGamerInfo(arrayIndexForPlayer(e.Gamer.PlayerIndex), e.Gamer);
        }

        private static void downloadAvatar(object data)
        {
            try
            {
                // The slot index arrives boxed from Thread.Start.
                int index = (int)data;

                Gamer gamer = PlayerSigninHandler.joinedGamers[index].gamer;
                IAsyncResult result = AvatarDescription.BeginGetFromGamer(gamer, null, null);

                // Polls every 10 ms until the avatar description request completes, blocking only
                // this worker thread.
                while (!result.IsCompleted)
                {
                    Thread.Sleep(10);
                }

                AvatarDescription description = AvatarDescription.EndGetFromGamer(result);
                AvatarRenderer gamerAvatarRenderer = new AvatarRenderer(description);

                // The avatar is stored last, so Update and Draw see either null or a ready
                // wrapper.
                PlayerSigninHandler.joinedGamers[index].avatar = new AvatarWrapper(gamerAvatarRenderer, description.BodyType);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// A struct held in an array, so fields are changed through joinedGamers[i] directly;
        /// copying an element into a local and editing it would leave the slot unchanged.
        /// </summary>
        private struct JoinedGamer
        {
            public bool isJoined;
            public SignedInGamer gamer;
            public AvatarWrapper avatar;
        }

        private enum State
        {
            FADE_IN,
            PLAYER_JOIN,
            COMPUTER_SELECT,
            SIGNIN_NAG
        }
    }
}
