/*
 * Runs the title screen as a state machine advanced once per Update: a one-update fade-in, a wait
 * for A that binds the first controller to player slot 0, then two MenuObject menus whose
 * selection hooks call back into changeState, goToJoin or canGoOnline. Draw layers the scrolling
 * skybox and walking avatars under whichever overlay the state needs: menus and logo, a message
 * box, the trial comparison or a quit advert. Choosing a game fades out and, once the shared frame
 * counter passes 50, hands over to player sign-in through GameFlowHandler. createTitleAvatars must
 * have run before the first Update, and reset starts each visit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using AvatarParty.Misc;
using AvatarParty.Network;
using AvatarParty.Audio;
using AvatarParty.Game;
using AvatarParty.Avatars;

namespace AvatarParty.MainMenu
{
    public static class TitleScreen
    {
        /// <summary>
        /// MENU and SHOW_TRIAL have no case in Update's switch; their menus' selection hooks drive
        /// the changes out of them.
        /// </summary>
        private enum State
        {
            FADE_IN,
            PRESS_START,
            MENU,
            CANT_GO_ONLINE,
            CANT_GO_ONLINE_MESSAGE,
            CREDITS,
            SHOW_TRIAL,
            FADE_TO_JOIN,
            QUIT_AD
        }

        private static State currentState;

        /// <summary>
        /// Update counter shared by every state: zeroed on entering PRESS_START and by goToJoin,
        /// and read by the join delay, the avatar release timer, the logo bob and the prompt pulse.
        /// </summary>
        private static int frame;

        /// <summary>
        /// Fill colour for every text box this screen draws.
        /// </summary>
        public static Color underlayColour = new Color(80, 80, 140);

        //Network invite support
        public static bool networkInvite = false;

        //Menu objects support
        public const int MENUMain = 0, MENUTrialMsg = 1;
        /// <summary>
        /// Indexed by MENUMain and MENUTrialMsg; rebuilt on each reset, so the main menu returns to
        /// its trial layout until its own Update sees the full version.
        /// </summary>
        public static MenuObject[] menus;

        //Quit ad support - show something different
        private static int quitAdToShow;

        //Connecting to game
        private static bool isJoinOnline;

        //Online message support - what to say when you can't go online
        private static string onlineError = null;

        //Title screen avatar support
        private static List<TitleScreenAvatar> avatars;
        /// <summary>
        /// Per-walker state: x and z are world positions, Yrotation the facing in radians, and
        /// doDraw stays false until the avatar is first released.
        /// </summary>
        private struct TitleScreenAvatar
        {
            public AvatarWrapper avatar;
            public float Xposition;
            public float Yrotation;
            public float Zposition;
            public float walkSpeed;
            public bool doDraw;
        }
        /// <summary>
        /// How many avatars have been released so far, counting up to avatars.Count.
        /// </summary>
        private static int lastAvatarIndex;
        /// <summary>
        /// Row used by the previous placement, so the next one can avoid it.
        /// </summary>
        private static int lastRow;


        /* Interface */
        public static void reset()
        {
            currentState = State.FADE_IN;
            frame = 0;

            menus = new MenuObject[2];
            menus[MENUMain] = new MenuObjMain();
            menus[MENUTrialMsg] = new MenuObjTrialMsg();

            ScreenFade.reset(Color.Black, false, 30);
        }

        public static void Update(GameTime gameTime)
        {
            // Counted before the switch, so a state that zeroes frame leaves it at 0 for the rest
            // of this update.
            frame++;

            switch (currentState)
            {
                // Lasts a single update: frame goes 0 to 1, PRESS_START zeroes it, and
                // updateAvatars then sees 0 % 50 == 0, so the first avatar walks on at once and
                // later ones follow at frames 50, 100 and so on.
                case State.FADE_IN:
                    changeState(State.PRESS_START);
                    frame = 0;
                    break;
                case State.PRESS_START:
                    // Scans pads One to Four in order; the inner break stops at the first pad with
                    // A pressed, so if several press together the lowest index wins.
                    for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
                        if (ButtonHandler.isControllerPressedA(i, true))
                        {
                            // Every later menu and message state reads input only from slot 0,
                            // which moveOnHere copies into each menu.
                            ControllerHandler.players[0] = new ButtonHandler(i);

                            // A pending network invite skips the menu and goes straight to the
                            // join fade with isJoinOnline set.
                            if (networkInvite)
                                goToJoin(true);
                            else
                                changeState(State.MENU);

                            break;
                        }

                    break;
                // Both entry states become CANT_GO_ONLINE_MESSAGE on the next update, so the
                // dismiss buttons are only polled from the update after the one that opened the
                // box.
                case State.CANT_GO_ONLINE:
                case State.CREDITS:
                    currentState = State.CANT_GO_ONLINE_MESSAGE;
                    break;
                case State.CANT_GO_ONLINE_MESSAGE:
                    // onlineError is shared by the online error, credits and how-to-play boxes, so
                    // it is cleared before returning to the main menu.
                    if (ControllerHandler.players[0].getIsAPressed() || ControllerHandler.players[0].getIsBOrBackPressed() || ControllerHandler.players[0].getIsStartPressed())
                    {
                        onlineError = null;
                        changeState(State.MENU);
                    }
                    break;
                // Any of the same three buttons on the quit advert asks the game to exit through
                // Game1.shouldExit.
                case State.QUIT_AD:
                    if (ControllerHandler.players[0].getIsAPressed() || ControllerHandler.players[0].getIsBOrBackPressed() || ControllerHandler.players[0].getIsStartPressed())
                        Game1.shouldExit = true;
                    break;
                case State.FADE_TO_JOIN:
                    // Waits until frame exceeds 50, i.e. 51 updates after goToJoin zeroed it,
                    // leaving time for the fade started there before sign-in takes over with the
                    // online/offline choice.
                    if (frame > 50)
                    {
                        PlayerSigninHandler.reset(isJoinOnline);
                        GameFlowHandler.currentState = GameFlowHandler.State.PLAYER_JOIN;
                    }
                    break;
            }

            // Every menu is updated in every state; hidden menus return early inside
            // MenuObject.Update, but MenuObjTrialMsg's override still polls its purchase flow.
            for (int i = 0; i < menus.Length; i++)
                menus[i].Update();

            // updateAvatars reads avatars without a null check, so createTitleAvatars has to have
            // run first; drawAvatars tolerates a null list.
            updateAvatars(gameTime);
        }

        public static void Draw(SpriteBatch sb)
        {
            // Background layers come first so every overlay below draws on top of the skybox and
            // avatars.
            SkyboxScrollHandler.Draw(sb);
            drawAvatars(sb);

            // The quit advert, the join fade and the message box each replace the menus and logo,
            // so they return before those are drawn.
            if (currentState == State.QUIT_AD)
            {
                drawQuitAd(sb);
                return;
            }
            else if (currentState == State.FADE_TO_JOIN)
                return;
            else if (currentState == State.CANT_GO_ONLINE || currentState == State.CANT_GO_ONLINE_MESSAGE || currentState == State.CREDITS)
            {
                // CANT_GO_ONLINE and CREDITS are included so the box already shows on the update
                // that entered them, before they become CANT_GO_ONLINE_MESSAGE.
                UITextBox.Draw(sb, new Rectangle(590, 155, 560, 400), underlayColour);

                if (onlineError != null)
                    sb.DrawString(FontHandler.smallText, onlineError, new Vector2(600, 165), Color.White);

                return;
            }

            // Menus are drawn before the SHOW_TRIAL check, so the trial menu at y 530 stays
            // visible just below the comparison box, which ends at y 520.
            for (int i = 0; i < menus.Length; i++)
                menus[i].Draw(sb);

            if (currentState == State.SHOW_TRIAL)
            {
                UITextBox.Draw(sb, new Rectangle(590, 80, 500, 440), underlayColour);
                drawTrialAd(sb);
                return;
            }


            // The logo bobs up to 7 pixels either side of y = 85; sin(frame / 30) repeats every
            // 2π·30 ≈ 188 updates.
            double bounceY = Math.Sin(frame / 30f) * 7;
            sb.Draw(WorldSpriteHashtable.GetSprite("logo"), new Rectangle(319, (int)(85 + bounceY), 640, 210), Color.White);

            sb.DrawString(FontHandler.smallText, "Twitter", new Vector2(510, 600), new Color(0, 80, 120));
            sb.DrawString(FontHandler.smallText, "@AlexSampleDev", new Vector2(610, 600), Color.Black);

            switch (currentState)
            {
                case State.PRESS_START:
                    // Text alpha pulses between 0.6 and 1.0 (0.8 ± 0.2), repeating every 2π·10 ≈
                    // 63 updates, three times faster than the logo bob.
                    float fadeProp = (float)Math.Sin(frame / 10f) * 0.2f + 0.8f;

                    UITextBox.Draw(sb, new Rectangle(420, 425, 440, 40), underlayColour);
                    sb.DrawString(FontHandler.smallText, "Press START on any controller", new Vector2(470, 425), Color.White * fadeProp);
                    sb.DrawString(FontHandler.smallText, "Created by Alex Sample", new Vector2(475, 560), Color.Black);

                    break;
            }
        }

        private static void drawTrialAd(SpriteBatch sb)
        {
            sb.DrawString(FontHandler.smallText, "Buy the full game and go online today!", new Vector2(600, 85), Color.White);

            Color trialTextColor = new Color(250, 180, 180);
            sb.DrawString(FontHandler.smallText, "Trial version:", new Vector2(600, 130), trialTextColor);
            sb.DrawString(FontHandler.smallText, "Offline only\nTime limited", new Vector2(650, 160), trialTextColor);

            // Two crosses and, below, five ticks, 35 pixels apart, line up with the two and five
            // lines of text drawn beside them.
            for (int i = 0; i < 2; i++)
                sb.Draw(WorldSpriteHashtable.GetSprite("redx"), new Rectangle(605, 165 + 35 * i, 25, 25), trialTextColor);

            Color fullTextColor = new Color(180, 250, 180);
            sb.DrawString(FontHandler.smallText, "Full version:", new Vector2(600, 260), fullTextColor);
            sb.DrawString(FontHandler.smallText, "4 Players Online\nVoice chat\nPlay as long as you want\nSend game invites to LIVE friends\nA pitiful cost of 80 MSP", new Vector2(650, 290), fullTextColor);

            for (int i = 0; i < 5; i++)
                sb.Draw(WorldSpriteHashtable.GetSprite("greentick"), new Rectangle(605, 295 + 35 * i, 25, 25), fullTextColor);
        }

        /* States */
        private static void changeState(State newState)
        {
            currentState = newState;

            // Only the states listed have entry actions; other states just change currentState.
            switch (newState)
            {
                case State.PRESS_START:
                    // Entering PRESS_START starts the title music and zeroes frame, restarting the
                    // prompt pulse and the 50-update avatar release rhythm.
                    MusicHandler.startBackgroundMusic("music-titlescreen");
                    frame = 0;
                    break;
                case State.MENU:
                    // Showing a menu resets its highlight to the first item and replays its
                    // roll-out animation.
                    menus[MENUMain].moveOnHere();
                    break;
                case State.SHOW_TRIAL:
                    menus[MENUTrialMsg].moveOnHere();
                    break;
                case State.QUIT_AD:
                    // Next(3) yields 0, 1 or 2 and drawQuitAd maps both 1 and 2 to the second
                    // advert, so that one is picked about two times in three.
                    quitAdToShow = StaticUtilities.getRNG().Next(3);
                    break;
            }
        }

        private static void drawQuitAd(SpriteBatch sb)
        {
            Texture2D boxArt = null;

            switch (quitAdToShow)
            {
                // Each case picks the box art and draws three grey paragraphs at y 120, 240 and
                // 360 plus a black buy line at y 550.
                case 0:
                    boxArt = WorldSpriteHashtable.GetSprite("brboxart");

                    sb.DrawString(   FontHandler.smallText,
                        " A hilarious turn-based RPG with bright hand-drawn \n" +
                        " sprites, an acclaimed soundtrack and trippy \n" +
                        " enemies!",
                        new Vector2(530, 120), Color.Black * 0.7f);

                    sb.DrawString(   FontHandler.smallText,
                        " When four young kids are sent to a different world in \n" +
                        " transformed bodies, help them fight off bosses \n" +
                        " and find their way home!",
                        new Vector2(530, 240), Color.Black * 0.7f);

                    sb.DrawString(   FontHandler.smallText,
                        " \"A strong theme and plenty of charm\" \n     RPGFan, score 82/100 \n" +
                        " \"You'll want to keep playing all week long\" \n     Official Xbox Magazine",
                        new Vector2(530, 360), Color.Black * 0.7f);

                    sb.DrawString(FontHandler.smallText, " Bonded Realities - buy for just 80 MSP \n Look under the \"Role Playing\" genre",
                        new Vector2(530, 550), Color.Black);

                    break;

                case 1:
                case 2:
                    boxArt = WorldSpriteHashtable.GetSprite("androcover2");

                    sb.DrawString(   FontHandler.smallText,
                        " A space adventure with a gameplay unlike anything \n" +
                        " you've ever seen before!",
                        new Vector2(530, 120), Color.Black * 0.7f);

                    sb.DrawString(   FontHandler.smallText,
                        " Avoid space menaces as you co-op with a partner to safely \n" +
                        " deliver Andromium in a hectic, difficult mission. \n" +
                        " All with varied, sometimes freaky levels!",
                        new Vector2(530, 240), Color.Black * 0.7f);

                    sb.DrawString(   FontHandler.smallText,
                        " \"I wouldn't be surprised if a larger studio tried \n" +
                        " to poach this idea for themselves\" \n     Indie Gamer Chick",
                        new Vector2(530, 360), Color.Black * 0.7f);

                    sb.DrawString(FontHandler.smallText, " Andromium - buy for just 80 MSP \n Look under the \"Action & Adventure\" genre",
                        new Vector2(530, 550), Color.Black);

                    break;
            }

            // The shadow is drawn first and is 15 pixels larger in each direction, so it shows
            // right of and below the box art laid over it.
            sb.Draw(WorldSpriteHashtable.GetSprite("boxartshadow"), new Rectangle(110, 140, 415, 495), Color.White);
            sb.Draw(boxArt, new Rectangle(110, 140, 400, 480), Color.White);
        }

        /* Menu options */
        private static bool canGoOnline()
        {
            // In trial, fills onlineError with the explanation, switches to the message box and
            // returns false; otherwise it returns true with no side effects.
            if (GameFlowHandler.inTrial())
            {
                onlineError = "Sorry, you can't play Online in the trial\n" +
                              "because trials aren't allowed onto Xbox LIVE.\n\n" +
                              "You can play the Offline mode to trial the\n" +
                              "game by yourself.\n\n" +
                              "Come on, the game costs almost nothing. 80\n" +
                              "Points. You can buy the game by choosing\n" +
                              "the \"Buy Now\" option on the main menu.";
                changeState(State.CANT_GO_ONLINE);
                return false;
            }
            
            return true;
        }

        /* Join game */
        private static void goToJoin(bool online)
        {
            // Stops the music and starts a fade to black; FADE_TO_JOIN then counts frame up from 0
            // to hold the title screen while the fade runs.
            MusicHandler.stopBackgroundSong(false);
            ScreenFade.reset(Color.Black, true, 40);

            isJoinOnline = online;
            frame = 0;

            // Assigned directly rather than through changeState, as FADE_TO_JOIN has no entry
            // actions there.
            currentState = State.FADE_TO_JOIN;
        }

        /* Title screen avatar functionality */
        private static void updateAvatars(GameTime gameTime)
        {
            // Releases one more parked avatar whenever frame is a multiple of 50, until
            // lastAvatarIndex reaches the list size; released avatars are recycled by the loop
            // below.
            if (frame % 50 == 0 && lastAvatarIndex < avatars.Count)
            {
                putAvatarOnScreen(lastAvatarIndex);
                lastAvatarIndex++;
            }

            for (int i = 0; i < avatars.Count; i++)
            {
                // TitleScreenAvatar is a struct, so the list hands back a copy; the edits are
                // stored again by the assignment a few lines down.
                TitleScreenAvatar av = avatars[i];
                av.avatar.Update(gameTime);

                // Parked avatars have walkSpeed 0 and stay put; released ones move 0.05 units per
                // update.
                av.Xposition += av.walkSpeed;
                av.avatar.setWorld(Matrix.CreateRotationY(avatars[i].Yrotation) * Matrix.CreateTranslation(new Vector3(avatars[i].Xposition, 0f, avatars[i].Zposition)));

                avatars[i] = av;

                // tan(π/4) is 1, so the limits are x = z and x = -z, the same lines
                // putAvatarOnScreen starts walkers on; one that passes the far line gets a fresh
                // row. Example: row 0 has z = 4, so it walks from -4 to 4, taking 160 updates at
                // 0.05.
                if ((av.Xposition > av.Zposition / Math.Tan(MathHelper.PiOver4) && av.walkSpeed > 0) ||
                    (av.Xposition < -av.Zposition / Math.Tan(MathHelper.PiOver4) && av.walkSpeed < 0))
                    putAvatarOnScreen(i);
            }

        }

        private static void drawAvatars(SpriteBatch sb)
        {
            // Returns quietly if createTitleAvatars has not built the list yet.
            if (avatars == null)
                return;

            for (int i = 0; i < avatars.Count; i++)
            {
                if (avatars[i].doDraw)
                    avatars[i].avatar.Draw(sb);
            }
        }

        public static void createTitleAvatars()
        {
            lastRow = -1;

            avatars = new List<TitleScreenAvatar>();
            lastAvatarIndex = 0;

            // Builds eight random avatars; all start parked and hidden, and updateAvatars releases
            // them one by one.
            for (int i = 0; i < 8; i++)
            {
                AvatarDescription desc = AvatarDescription.CreateRandom();
                AvatarRenderer rend = new AvatarRenderer(desc);
                AvatarWrapper wrap = new AvatarWrapper(rend, desc.BodyType);

                IAvatarAnimation anim = CustomAnimationsList.getRunCycle();
                // Starting each run cycle at a random tick within its length keeps the eight
                // avatars from stepping in unison.
                anim.CurrentPosition = new TimeSpan(StaticUtilities.getRNG().Next((int)anim.Length.Ticks));
                wrap.setAnimation(anim);

                TitleScreenAvatar av = new TitleScreenAvatar();
                av.avatar = wrap;
                // The camera sits at the origin at height 1.25 looking along +Z, which is why z
                // serves as depth in the placement maths.
                av.avatar.setView(Matrix.CreateLookAt(new Vector3(0, 1.25f, 0), new Vector3(0, 1.25f, 1), Vector3.Up));
                av.walkSpeed = 0;
                av.doDraw = false;

                avatars.Add(av);
            }
        }

        private static void putAvatarOnScreen(int index)
        {
            TitleScreenAvatar av = avatars[index];

            int row;
            //Don't have the same as last time
            do
            {
                // Redraws rows 0 to 4 until it differs from lastRow, so two consecutive placements
                // never share a row; lastRow is -1 at first, so the first draw always succeeds.
                row = StaticUtilities.getRNG().Next(5);
            } while (row == lastRow);

            av.doDraw = true;
            av.walkSpeed = -0.05f;
            av.Yrotation = MathHelper.PiOver2;
            // Rows sit 1.6 apart in depth: z = 4, 5.6, 7.2, 8.8 or 10.4.
            av.Zposition = 4f + 1.6f * row;
            // Starts on the line x = z that updateAvatars' exit test also uses; odd rows keep this
            // and walk from +z towards -z.
            av.Xposition = (float)(av.Zposition / Math.Tan(MathHelper.PiOver4));

            //Even - moving right. Odd - left
            if (row % 2 == 0)
            {
                // Even rows mirror speed, facing and start point, so they walk from -z towards +z.
                av.walkSpeed = -av.walkSpeed;
                av.Yrotation = -av.Yrotation;
                av.Xposition = -av.Xposition;
            }

            // Stores the edited copy back into the list and remembers the row for the next call.
            avatars[index] = av;
            lastRow = row;
        }

        /* Menu descriptions */
        #region Menu objects

        private class MenuObjMain : MenuObject
        {
            /// <summary>
            /// Starts true because the trial state cannot be known at construction; flipped once
            /// Update below sees the full version.
            /// </summary>
            private bool inTrial = true;

            public MenuObjMain()
                : base(new Point(500, 400), 300)
            {
                // Trial layout; Update replaces Play with Online Game and Offline Game once the
                // full version is detected.
                addLabel("play", "Play");
                addLabel("how", "How to Play");
                addLabel("cred", "Credits");
                addLabel("exit", "Exit");
            }
            
            protected override void onSelection(string selectedId)
            {
                // The beep plays for every choice; MenuObject.Update hides this menu after
                // onSelection returns.
                MusicHandler.playSoundEffect("textboxbeep");
                
                switch (selectedId)
                {
                    // online and offline only exist after the full-version swap; online can still
                    // be refused by canGoOnline, which then shows the message box.
                    case "online":
                        if (canGoOnline())
                            goToJoin(true);
                        break;
                    case "offline":
                        goToJoin(false);
                        break;
                    // In trial, Play opens the comparison screen with its Continue Trial / Buy Now
                    // menu.
                    case "play":
                        changeState(TitleScreen.State.SHOW_TRIAL);
                        break;
                    case "how":
                        // How to Play reuses onlineError and the CREDITS state to show its text in
                        // the shared message box.
                        onlineError = "Every turn, you are asked a trivia question.\n" +
                                      "If you get it right, you roll two dice, otherwise\n" +
                                      "you roll one die.\n\n" +
                                      "You then move ahead the number of spaces\n" +
                                      "that you rolled.\n\n" +
                                      "Whoever reaches the end goal first wins.";
                        changeState(TitleScreen.State.CREDITS);
                        break;
                    case "cred":
                        // Credits text goes through the same message box as How to Play.
                        onlineError = "Design and Programming:\n" +
                                      "Alex Sample\n\n" +
                                      "Music Licensors:\n" +
                                      "Jordan Doe\n" +
                                      "Casey Roe\n" +
                                      "Sample Publishing\n" +
                                      "Riley Moe (music.example)\n\n" +
                                      "Planet Earth Texture:\n" +
                                      "Taylor Poe";
                        changeState(TitleScreen.State.CREDITS);
                        break;
                    case "exit":
                        // Exit shows a quit advert; the exit itself happens in QUIT_AD's button
                        // check.
                        changeState(TitleScreen.State.QUIT_AD);
                        break;
                }
            }

            protected override bool onGoBack()
            {
                // Goes back to the press-A prompt; assigned directly, so the title music is not
                // restarted and frame keeps counting. Returning true lets MenuObject hide the
                // menu.
                currentState = TitleScreen.State.PRESS_START;
                return true;
            }
            
            protected override void onDisplay()
            {
            }

            protected override void onHoverChange(string selectedId)
            {
            }

            public override void Draw(SpriteBatch sb)
            {
                base.Draw(sb);

                // Passes the 1-based index of the highlighted item to both dice flanking the menu,
                // e.g. 3 for Credits in the trial layout.
                if (currentMenuState != MenuObject.State.OFFSCREEN)
                {
                    DiceRoll.drawDice(sb, (byte)(selectedIndex + 1), NetworkMessageID.DICE_1, new Point(350, 430));
                    DiceRoll.drawDice(sb, (byte)(selectedIndex + 1), NetworkMessageID.DICE_1, new Point(860, 430));
                }
            }

            public override void Update()
            {
                // Shared menu logic runs first; the trial check below runs even while the menu is
                // hidden.
                base.Update();

                //Detect going into trial to offline/online options (can't pre-determine whether in trial)
                if (inTrial && !GameFlowHandler.inTrial())
                {
                    // Online and Offline go in at positions 0 and 1, giving Online Game, Offline
                    // Game, How to Play, Credits, Exit.
                    removeLabel("play");
                    inTrial = false;
                    addLabel("online", "Online Game", 0);
                    addLabel("offline", "Offline Game", 1);

                    // If the menu is on screen the roll-out restarts, so the background grows to
                    // fit five items and the highlight returns to the top.
                    if (currentMenuState != MenuObject.State.OFFSCREEN)
                        moveOnHere();
                }
            }
        }

        private class MenuObjTrialMsg : MenuObject
        {
            /// <summary>
            /// Set while TrialPurchaser runs after Buy Now; the menu is hidden meanwhile, since
            /// MenuObject hid it after the selection.
            /// </summary>
            private bool inTrialPurchase;
            private bool inTrial = true;

            public MenuObjTrialMsg()
                : base(new Point(500, 530), 300)
            {
                addLabel("trial", "Continue Trial");
                addLabel("buy", "Buy Now");
            }

            protected override void onSelection(string selectedId)
            {
                MusicHandler.playSoundEffect("textboxbeep");

                switch (selectedId)
                {
                    case "trial":
                        // Continue Trial starts an offline join.
                        goToJoin(false);
                        break;
                    case "buy":
                        // Buy Now starts the purchase flow, which Update drives each frame until
                        // it reports done.
                        TrialPurchaser.Reset();
                        inTrialPurchase = true;
                        break;
                }
            }

            protected override bool onGoBack()
            {
                // Back returns to the main menu and shows it again.
                changeState(TitleScreen.State.MENU);
                return true;
            }

            protected override void onDisplay()
            {
            }

            protected override void onHoverChange(string selectedId)
            {
            }

            public override void Update()
            {
                base.Update();

                // Polled even while hidden, because the early return for OFFSCREEN is only inside
                // MenuObject.Update.
                if (inTrialPurchase)
                {
                    TrialPurchaser.Update();

                    if (TrialPurchaser.isDone())
                    {
                        inTrialPurchase = false;

                        // A purchase that leaves the game in trial shows this menu again; a
                        // successful one is handled by the check below.
                        if (GameFlowHandler.inTrial())
                            goBackHere();
                    }
                }

                //Detect going into trial to offline/online options (can't pre-determine whether in trial)
                if (inTrial && !GameFlowHandler.inTrial() && TitleScreen.currentState == TitleScreen.State.SHOW_TRIAL)
                {
                    // Once the full version is seen while the comparison screen is up, this menu
                    // is hidden and the main menu, now with Online and Offline, takes over.
                    inTrial = false;
                    // Hidden directly, as changeState(MENU) only shows the main menu.
                    currentMenuState = MenuObject.State.OFFSCREEN;
                    changeState(TitleScreen.State.MENU);
                }
            }
        }  
        #endregion


    }
}
