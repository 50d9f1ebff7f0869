/*
 * Runs the summary screen shown between turns, and at the end of the game, as a state machine that
 * moves on by frame counts: each Update call advances the current state's counter and switches
 * state at fixed thresholds, and Draw renders whatever that state shows. On the host,
 * resetAndIncrementTurn shuffles the player IDs into a turn order and broadcasts it; other clients
 * pick the order up in checkNetworkTurnData, which every Update call runs. Both fill
 * BoardGameLogic's player queue in the same order. All state is static and shared, so
 * zeroTurnCounter goes at game start and resetAndIncrementTurn or setForEndGame goes before each
 * showing; Update and Draw then run every frame until isDone.
 */
namespace AvatarParty.Game
{
    using System;
    using AvatarParty.Avatars;
    using AvatarParty.Misc;
    using AvatarParty.Network;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.GamerServices;
    using AvatarParty.BoardSpace;
    using System.Collections.Generic;
    /// <summary>
    /// Static, so only one summary can run at a time; every entry point writes the same fields.
    /// </summary>
    public static class TurnSummary
    {
        /// <summary>
        /// Declaration order is not the run order. A normal turn goes INTRO, BOX_ON_SCREEN,
        /// DETERMINE_DISTANCE_TO_FIN, DISPLAY_DISTANCE_TO_FIN, GO_TO_TURN_ORDER,
        /// DISPLAY_TURN_ORDER, FINAL_DISPLAY, BOX_OFF_SCREEN, BEFORE_DONE, DONE. The end-game run
        /// branches at DETERMINE_DISTANCE_TO_FIN into DISPLAY_GAME_END and GAME_END_MSG and never
        /// reaches DONE.
        /// </summary>
        private enum State
        {
            INTRO,
            BOX_ON_SCREEN,
            DETERMINE_DISTANCE_TO_FIN,
            DISPLAY_DISTANCE_TO_FIN,
            GO_TO_TURN_ORDER,
            DISPLAY_TURN_ORDER,
            DISPLAY_GAME_END,
            GAME_END_MSG,
            FINAL_DISPLAY,
            BOX_OFF_SCREEN,
            BEFORE_DONE,
            DONE
        }

        /// <summary>
        /// Orders by spacesToGo in ascending order, so the player closest to the finish sorts
        /// first: 3 against 7 gives -4. The cast throws if it is compared with any other type.
        /// List.Sort is not stable, so tied players may come out in either order.
        /// </summary>
        private class SortedIPlayer : IComparable
        {
            public IPlayerData player;
            public int CompareTo(object obj)
            {
                IPlayerData otherPlayer = ((SortedIPlayer)obj).player;
                return player.gameData.spacesToGo - otherPlayer.gameData.spacesToGo;
            }
        }

        /// <summary>
        /// Filled only by setForEndGame and emptied by zeroTurnCounter; only the end-game states
        /// read it.
        /// </summary>
        private static List<SortedIPlayer> sortedPlayers = new List<SortedIPlayer>();
                                            

        //const stuff for rendering the list
        private static int AVATAR_TEXT_SPACING = 250;
        /// <summary>
        /// Horizontal gap between avatars in the 3D scene used by drawAvatars; AVATAR_TEXT_SPACING
        /// is the matching gap in screen pixels between the text columns drawn under them.
        /// </summary>
        private static float AVATAR_SPACING = 1.3f;

        /// <summary>
        /// Starts at 1 on the first turn, because resetAndIncrementTurn increments before use;
        /// determineDistanceToFinish reads it to skip leader and last-place reactions on turn 1.
        /// </summary>
        private static int turnCounter;
        /// <summary>
        /// Frames spent in the current state; almost every transition sets it back to 0, and Draw
        /// uses it to drive the box slides.
        /// </summary>
        private static int animationFrame;
        private static State currentState;

        //stuff for turn order
        private static int[] turnOrder;
        /// <summary>
        /// True at once on the host; clients set it only when the turn-order message arrives, and
        /// DISPLAY_TURN_ORDER cannot reveal anything until it is true.
        /// </summary>
        private static bool gotTurnOrder;
        /// <summary>
        /// Random indexes into PlayersData.players, re-rolled on odd frames, which fill the slots
        /// not yet revealed with flickering names.
        /// </summary>
        private static int[] turnOrderRoulette;
        /// <summary>
        /// How many turn-order slots have been revealed. Draw fills rows below players minus this
        /// count with roulette names, so the slots are revealed from the bottom up: the last place
        /// first and the first place last.
        /// </summary>
        private static int turnOrderLastRouletteIndex;

        //string for the big title
        private static string turnCounterString;

        private static bool isEndGame;

        /// <summary>
        /// Sets the counter back so that the next resetAndIncrementTurn is turn 1, and drops any
        /// end-game ranking left over from the last game.
        /// </summary>
        public static void zeroTurnCounter()
        {
            TurnSummary.turnCounter = 0;
            TurnSummary.sortedPlayers.Clear();
        }

        /// <summary>
        /// Sets up a normal turn summary. It must run before the first Update of that turn, because
        /// it resets the state, the frame count and the roulette arrays that Update and Draw index.
        /// </summary>
        public static void resetAndIncrementTurn()
        {
            TurnSummary.turnCounter++;
            TurnSummary.currentState = State.INTRO;
            TurnSummary.animationFrame = 0;
            TurnSummary.turnCounterString = StaticUtilities.numberToOrdinal(turnCounter) + " turn";
            TurnSummary.isEndGame = false;

            //if -I'm the host
            if (OnlineMessageManager.getIsHost())
            {
                //-then generate the turn order
                gotTurnOrder = true;
                // The queue is emptied first so that it holds only this turn's order once the loop
                // below appends to it.
                BoardGameLogic.playersQueueReset();
                // Gathers every player's ID, then shuffles the array in place to get a random
                // order.
                TurnSummary.turnOrder = new int[PlayersData.players.Count];
                for (int i = 0; i < TurnSummary.turnOrder.Length; i++)
                {
                    TurnSummary.turnOrder[i] = PlayersData.players[i].getID();
                }
                StaticUtilities.fisherYatesShuffle(ref TurnSummary.turnOrder);
                // The message holds the ID, then the count, then one byte per player in turn
                // order. Each ID is cast to byte before it is queued and sent.
                OnlineMessageManager.writeMessageID(NetworkMessageID.NEW_TURN_ORDER);
                OnlineMessageManager.writeData(TurnSummary.turnOrder.Length);
                for (int i = 0; i < TurnSummary.turnOrder.Length; i++)
                {
                    byte playerID = (byte)TurnSummary.turnOrder[i];
                    BoardGameLogic.playersAppendPlayer(playerID);
                    OnlineMessageManager.writeData(playerID);
                }
                OnlineMessageManager.sendDataOverNetwork(true);
            }
            else
            {
                // Clients keep no old order: DISPLAY_TURN_ORDER waits until checkNetworkTurnData
                // sees the host's message.
                gotTurnOrder = false;
            }
            // Sized to the player count because Draw walks it row by row, one row per player.
            TurnSummary.turnOrderRoulette = new int[PlayersData.players.Count];
            TurnSummary.turnOrderLastRouletteIndex = 0;

            DiceRoll.setCanRubberBand(true);
        }

        /// <summary>
        /// Sets up the final ranking screen in place of a normal turn. animationFrame starts at 20,
        /// so INTRO reaches its fade at 40 after 20 frames and the box at 110 after 90 frames,
        /// rather than after 40 and 110.
        /// </summary>
        public static void setForEndGame()
        {
            TurnSummary.turnCounterString = "Game summary";
            TurnSummary.currentState = State.INTRO;
            TurnSummary.animationFrame = 20;
            TurnSummary.isEndGame = true;

            //build the sorted IPlayer list
            TurnSummary.sortedPlayers.Clear();
            // Must run before the sort, because CompareTo reads the spacesToGo values it writes.
            // It also sets avatar reactions from the current turnCounter.
            determineDistanceToFinish();
            for (int i = 0; i < PlayersData.players.Count; i++)
            {
                SortedIPlayer sip = new SortedIPlayer();
                sip.player = PlayersData.players[i];
                TurnSummary.sortedPlayers.Add(sip);
            }
            // Ascending by spaces to go, so index 0 is the player nearest the finish.
            TurnSummary.sortedPlayers.Sort(); //this is optimized quicksort... http://msdn.microsoft.com/en-us/library/b0zbh7b6(v=VS.80).aspx
        }

        //this should only get called once per client, to keep from 
        //duplicating messages... yeah this could be more robust.
        private static void checkNetworkTurnData()
        {
            // Update calls this every frame, so it runs for the whole time the screen is up. When
            // the message is present it rebuilds the queue and the order from fields for up to
            // four players.
            MessageTurnOrder msg = (MessageTurnOrder)OnlineMessageManager.findMessage(NetworkMessageID.NEW_TURN_ORDER);
            if (msg != null)
            {

                // Lets DISPLAY_TURN_ORDER start its reveal sequence.
                gotTurnOrder = true;
                BoardGameLogic.playersQueueReset();
                TurnSummary.turnOrder = new int[msg.numPlayers];
                // Each check fills one more slot in order, so a count of 3 fills slots 0 to 2 and
                // appends three players.
                if (msg.numPlayers >= 1)
                {
                    TurnSummary.turnOrder[0] = msg.player1st;
                    BoardGameLogic.playersAppendPlayer(msg.player1st);
                }
                if (msg.numPlayers >= 2)
                {
                    TurnSummary.turnOrder[1] = msg.player2nd;
                    BoardGameLogic.playersAppendPlayer(msg.player2nd);
                }
                if (msg.numPlayers >= 3)
                {
                    TurnSummary.turnOrder[2] = msg.player3rd;
                    BoardGameLogic.playersAppendPlayer(msg.player3rd);
                }
                if (msg.numPlayers >= 4)
                {
                    TurnSummary.turnOrder[3] = msg.player4th;
                    BoardGameLogic.playersAppendPlayer(msg.player4th);
                }
            }
        }

        /// <summary>
        /// Only the normal turn path reaches DONE; the end-game screen leaves through softReset
        /// instead.
        /// </summary>
        public static bool isDone()
        {
            return TurnSummary.currentState == State.DONE;
        }

        /// <summary>
        /// sin(frame*pi/(2*total)) rises from 0 to 1 quickly at first and then slowly. At frame 15
        /// of 45 it is sin(pi/6) = 0.5, so Draw offsets by 1 - 0.5: the box sits 325 pixels low and
        /// the title 575 pixels left.
        /// </summary>
        private static float getBoxOnscreenOffset(int frame, int totalFrames)
        {
            //offset going from 0 to 1; meaning if you do 1 - this you get the amount
            //you NEED to move by. 
            return (float)Math.Sin(1f*frame*Math.PI/(2f*totalFrames));
        }

        /// <summary>
        /// 1 - cos(frame*pi/(2*total)) rises from 0 to 1 slowly at first and then quickly. At frame
        /// 20 of 40 it is about 0.293, which moves the box about 190 pixels down and the title
        /// about 336 pixels right.
        /// </summary>
        private static float getBoxOffscreenOffset(int frame, int totalFrames)
        {
            //offset going from 0 to 1; meaning you need to multiply offset by direction
            //you NEED to move by. 
            return (float)(-Math.Cos(1f*frame*Math.PI/(2f*totalFrames))) + 1;
        }

        //also determines which player is the front runner
        private static void determineDistanceToFinish()
        {
            // Recomputes each player's distance from their board grid point and caches it as a
            // string, so Draw does not convert it every frame.
            for (int i = 0; i < PlayersData.players.Count; i++)
            {
                PlayersData.players[i].gameData.spacesToGo = BoardSpacesHashMap.getSpacesToFinish(PlayersData.players[i].gameData.spaceGridPt);
                PlayersData.players[i].gameData.spacesToGoString = PlayersData.players[i].gameData.spacesToGo.ToString();
            }
            //also see who's winning
            int leaderIndex = -1;
            // Ties at an extreme set the index to -1, so a shared lead or shared last place gets
            // no reaction, unless a later player strictly beats that value. For example, spaces 5,
            // 9, 9, 3 give leader index 3 and last place -1. Because highestNumber starts at 0,
            // nobody counts as last when every player has 0 spaces left.
            int lastPlaceIndex = -1;
            int lowestNumber = int.MaxValue;
            int highestNumber = 0;
            for (int i = 0; i < PlayersData.players.Count; i++)
            {
                if (PlayersData.players[i].gameData.spacesToGo > highestNumber)
                {
                    lastPlaceIndex = i;
                    highestNumber = PlayersData.players[i].gameData.spacesToGo;
                }
                else if (PlayersData.players[i].gameData.spacesToGo == highestNumber)
                {
                    lastPlaceIndex = -1; //quick null check.
                }
                if (PlayersData.players[i].gameData.spacesToGo < lowestNumber)
                {
                    leaderIndex = i;
                    lowestNumber = PlayersData.players[i].gameData.spacesToGo;
                }
                else if (PlayersData.players[i].gameData.spacesToGo == lowestNumber)
                {
                    leaderIndex = -1; //quick null check.
                }
            }
            //on the first turn, no one is yet "winning" or "loosing" so they get settled in.
            for (int i = 0; i < PlayersData.players.Count; i++)
            {
                // The expression is cleared first, so that the laughing face from an earlier turn
                // does not stay on a player who is no longer leading.
                AvatarWrapper avatar = PlayersData.players[i].getAvatar();
                if (avatar != null)
                {
                    avatar.setFacialExpression(null);
                    // The guard keeps every avatar standing on turn 1. The end-game screen uses
                    // whatever turn number was reached last.
                    if (turnCounter > 1 && i == leaderIndex)
                    {
                        //otherwise, happy and walking is what leaderIndex gets
                        avatar.setAnimation(CustomAnimationsList.getWalkCycle());
                        AvatarExpression fe = new AvatarExpression();
                        fe.LeftEye = fe.RightEye = AvatarEye.Laughing;
                        fe.LeftEyebrow = fe.RightEyebrow = AvatarEyebrow.Neutral;
                        fe.Mouth = AvatarMouth.Laughing;
                        avatar.setFacialExpression(fe);
                    }
                    else if (turnCounter > 1 && i == lastPlaceIndex)
                    {
                        // The last-place player gets the laugh animation that matches the avatar's
                        // body type.
                        avatar.setAnimation(new AvatarAnimation(avatar.getGender() == AvatarBodyType.Male ? AvatarAnimationPreset.MaleLaugh : AvatarAnimationPreset.FemaleLaugh));
                    }
                    else
                    {
                        avatar.setAnimationStanding();
                    }
                }
            }
        }

        /// <summary>
        /// Call once per frame. The network check comes before the state switch, so a turn order
        /// that arrives during the intro is ready by the time the reveal starts.
        /// </summary>
        public static void Update(GameTime gameTime)
        {
            checkNetworkTurnData();
            switch (currentState)
            {
                // The screen fade starts at frame 40, and at frame 110 the box begins to slide in.
                // setForEndGame starts this count at 20.
                case State.INTRO:
                    //at least 40 to make sure the display has begun, also, move up the frame number to make sure we 
                    //dont appear too quickly.
                    TurnSummary.animationFrame++;
                    if (animationFrame == 40)
                    {
                        ScreenFade.reset(Color.Black, false, 40);
                    }
                    if (animationFrame == 110)
                    {
                        TurnSummary.animationFrame = 0;
                        TurnSummary.currentState = State.BOX_ON_SCREEN;
                    }
                    break;
                case State.BOX_ON_SCREEN:
                    TurnSummary.animationFrame++;
                    // Matches the 45 total frames Draw passes to getBoxOnscreenOffset, so the
                    // slide stops at offset 1, its resting place.
                    if (TurnSummary.animationFrame >= 45)
                    {
                        TurnSummary.animationFrame = 0;
                        TurnSummary.currentState = State.DETERMINE_DISTANCE_TO_FIN;
                    }
                    break;
                case State.DETERMINE_DISTANCE_TO_FIN:
                    TurnSummary.animationFrame++;
                    if (TurnSummary.animationFrame >= 10) //some dummy frames, to make sure this is displayed before
                    {
                        TurnSummary.animationFrame = 0;
                        // The end-game run skips the distance screen. setForEndGame has already
                        // computed the distances and the ranking.
                        if (TurnSummary.isEndGame)
                        {
                            TurnSummary.currentState = State.DISPLAY_GAME_END;
                        }
                        else
                        {
                            determineDistanceToFinish();
                            TurnSummary.currentState = State.DISPLAY_DISTANCE_TO_FIN;
                        }
                    }
                    break;
                case State.DISPLAY_DISTANCE_TO_FIN:
                    // Avatars animate only while this state or DISPLAY_GAME_END is running,
                    // because these are the only places here that update them. The distance screen
                    // stays up for 230 frames.
                    for (int i = 0; i < PlayersData.players.Count; i++)
                    {
                        if (PlayersData.players[i].getAvatar() != null)
                        {
                            PlayersData.players[i].getAvatar().Update(gameTime);
                        }
                    }
                    TurnSummary.animationFrame++;
                    if (TurnSummary.animationFrame >= 230)
                    {
                        TurnSummary.animationFrame = 0;
                        TurnSummary.currentState = State.GO_TO_TURN_ORDER;
                    }
                    break;
                case State.DISPLAY_GAME_END:
                    // Updates the avatars in ranking order, the same order drawAvatars uses on
                    // this screen. The ranking stays up for 250 frames before the Game Over
                    // message.
                    for (int i = 0; i < sortedPlayers.Count; i++)
                    {
                        if (sortedPlayers[i].player.getAvatar() != null)
                        {
                            sortedPlayers[i].player.getAvatar().Update(gameTime);
                        }
                    }
                    TurnSummary.animationFrame++;
                    if (TurnSummary.animationFrame >= 250)
                    {
                        TurnSummary.animationFrame = 0;
                        TurnSummary.currentState = State.GAME_END_MSG;
                    }
                    break;
                case State.GO_TO_TURN_ORDER:
                    // A 15-frame pause, then the drum roll starts as the turn-order roulette
                    // begins.
                    animationFrame++;
                    if (animationFrame >= 15)
                    {
                        animationFrame = 0;
                        TurnSummary.currentState = State.DISPLAY_TURN_ORDER;
                        DrumRollHandler.startDrumRoll();
                    }
                    break;
                case State.DISPLAY_TURN_ORDER:
                    TurnSummary.animationFrame++;
                    // New random names on every odd frame, so the roulette rows change every other
                    // frame.
                    if (TurnSummary.animationFrame % 2 == 1)
                    {
                        for (int i = 0; i < TurnSummary.turnOrderRoulette.Length; i++)
                        {
                            TurnSummary.turnOrderRoulette[i] = StaticUtilities.getRNG().Next(PlayersData.players.Count);
                        }
                    }
                    // The first reveal comes at frame 120, and only once the order is known. Each
                    // later reveal restarts at 95, so it takes 25 frames. With 4 players and the
                    // order already present, the cymbals land at frames 120, 145, 170 and 195, and
                    // the fourth moves on to FINAL_DISPLAY. If the order never arrives, the
                    // roulette keeps spinning in this state.
                    if (TurnSummary.animationFrame >= 120 && TurnSummary.gotTurnOrder)
                    {
                        DrumRollHandler.playCymbal();
                        //reset it. the delay for the following positions is shorter.
                        TurnSummary.animationFrame = 95;
                        TurnSummary.turnOrderLastRouletteIndex++;
                        if (TurnSummary.turnOrderLastRouletteIndex >= PlayersData.players.Count)
                        {
                            DrumRollHandler.stopDrumRoll();
                            TurnSummary.animationFrame = 0;
                            TurnSummary.currentState = State.FINAL_DISPLAY;
                        }
                    }
                    break;
                case State.FINAL_DISPLAY:
                    // The full turn order stays on screen for 120 frames.
                    TurnSummary.animationFrame++;
                    if (TurnSummary.animationFrame >= 120)
                    {
                        TurnSummary.animationFrame = 0;
                        TurnSummary.currentState = State.BOX_OFF_SCREEN;
                    }
                    break;
                case State.BOX_OFF_SCREEN:
                    // Matches the 40 total frames Draw passes to getBoxOffscreenOffset.
                    TurnSummary.animationFrame++;
                    //40 frames to go offscreen
                    if (TurnSummary.animationFrame >= 40)
                    {
                        // The fade starts as the box leaves, and BEFORE_DONE waits for it.
                        ScreenFade.reset(Color.Black, true, 30);
                        TurnSummary.animationFrame = 0;
                        TurnSummary.currentState = State.BEFORE_DONE;
                    }
                    break;
                case State.BEFORE_DONE:
                    // Draw shows only the background in this state.
                    TurnSummary.animationFrame++;
                    //50 frames of waiting, then done.
                    if (TurnSummary.animationFrame >= 50)
                    {
                        TurnSummary.animationFrame = 0;
                        TurnSummary.currentState = State.DONE;
                    }
                    break;
                // Only A on a local player's controller counts. The return skips the rest of the
                // loop once softReset has run.
                case State.GAME_END_MSG:
                    for (int i = 0; i < PlayersData.players.Count; i++)
                    {
                        if (PlayersData.players[i].getPlayerType() == PlayerType.LOCAL &&
                            PlayersData.players[i].getButtons() != null &&
                            PlayersData.players[i].getButtons().getIsAPressed())
                        {
                            //if we're here, the game is over. 
                            //returning to main menu.
                            AvatarParty.Game1.softReset();
                            return;
                        }
                    }
                    break;
            }
        }

        public static void Draw(SpriteBatch sb)
        {
            // The background is drawn in every state, including the ones that return early below.
            sb.Draw(WorldSpriteHashtable.GetSprite("summarybg"), new Rectangle(0, 0, Game1.screenWidth, Game1.screenHeight), Color.White);
            
            // INTRO and BEFORE_DONE show only the background, which hides the box before it slides
            // in and after it has left.
            if (TurnSummary.currentState == State.INTRO ||
                TurnSummary.currentState == State.BEFORE_DONE)
            {
                return;
            }

            // headerX moves only the title banner and headerY moves only the summary box, so the
            // banner slides sideways while the box slides up or down.
            int headerX = 150;
            int headerY = 155;
            float offsetAmt;
            if (TurnSummary.currentState == State.BOX_ON_SCREEN)
            {
                // At offset 0 the box starts 650 pixels below its place and the title 1150 pixels
                // to the left; both reach their resting place at offset 1.
                offsetAmt = getBoxOnscreenOffset(TurnSummary.animationFrame, 45);
                //*1, *1 is where we want to be. *0, *0 is where we start.
                headerY += (int)((1f - offsetAmt) * 650);
                headerX -= (int)((1f - offsetAmt) * 1150);
            }
            else if (TurnSummary.currentState == State.BOX_OFF_SCREEN)
            {
                // Leaving, both move away from their resting place: the box goes down and the
                // title goes right, by the offset times the same distances.
                offsetAmt = getBoxOffscreenOffset(TurnSummary.animationFrame, 40);
                headerY += (int)(offsetAmt * 650); //but since its reversed, the 650 and 1150 are switched,
                headerX += (int)(offsetAmt * 1150); //and the formula is different.
            }

            //draw the title
            sb.Draw(WorldSpriteHashtable.GetSprite("turnsummaryheader"), new Rectangle(headerX, 60, 980, 70), Color.White);
            //draw the shine, then the bottom text
            sb.DrawString(FontHandler.bigText, turnCounterString, new Vector2(headerX + 30, 59), Color.White * 0.7f); 
            // The dark copy sits one pixel below the pale copy, so only a thin light edge of the
            // pale one shows above the text.
            sb.DrawString(FontHandler.bigText, turnCounterString, new Vector2(headerX + 30, 60), new Color(0, 60, 100));
            
            //draw the turn summary box
            UITextBox.Draw(sb, new Rectangle(150, headerY, 980, 500), new Color(30, 25, 25), new Color(200, 200, 200));

            //then what's inside
            switch (currentState)
            {
                case State.DISPLAY_DISTANCE_TO_FIN:
                    drawAvatars(sb, false);
                    // The columns are centred on x = 640. With 4 players the start is 640 -
                    // 250*3/2 = 265, giving columns at 265, 515, 765 and 1015; integer division
                    // drops any half pixel.
                    int avatarTextX = 640 - ((AVATAR_TEXT_SPACING) * (PlayersData.players.Count - 1) / 2);
                    for (int i = 0; i < PlayersData.players.Count; i++)
                    {
                        // The number is centred on its column by measuring its width; the two-line
                        // label uses a fixed offset of 50 instead.
                        sb.DrawString(FontHandler.bigText, PlayersData.players[i].gameData.spacesToGoString, new Vector2(avatarTextX - FontHandler.bigText.MeasureString(PlayersData.players[i].gameData.spacesToGoString).X / 2, 170), new Color(240, 70, 70) );
                        sb.DrawString(FontHandler.smallText, "spaces to\n      go", new Vector2(avatarTextX - 50, 230), new Color(240, 70, 70));
                        avatarTextX += AVATAR_TEXT_SPACING;
                    }
                    break;
                // Columns follow the sorted order here, so the leader stands on the left, matching
                // drawAvatars with the sorted flag.
                case State.DISPLAY_GAME_END:
                    drawAvatars(sb, true);
                    avatarTextX = 640 - (AVATAR_TEXT_SPACING * (sortedPlayers.Count - 1) / 2);
                    int placing = 1;
                    for (int i = 0; i < sortedPlayers.Count; i++)
                    {
                        IPlayerData player = sortedPlayers[i].player;
                        // The placing starts at 1 but moves to 2 when the leader still has spaces
                        // to go, so 1st is shown only if someone finished. Equal distances share a
                        // placing, and the numbers never skip: spaces 0, 4, 4, 9 give 1, 2, 2, 3,
                        // and 4, 4, 9 give 2, 2, 3.
                        if (i == 0 && player.gameData.spacesToGo != 0)
                        {
                            placing++;
                        }
                        if (i > 0 && player.gameData.spacesToGo != sortedPlayers[i-1].player.gameData.spacesToGo)
                        {
                            placing++;
                        }
                        drawFinalPlacing(sb, player, avatarTextX, placing);
                        Vector2 playerNameLocation = new Vector2(avatarTextX - FontHandler.smallText.MeasureString(player.getGamertag()).X / 2, 225);
                        sb.DrawString(FontHandler.smallText, player.getGamertag(), playerNameLocation, new Color(240, 70, 70));
                        avatarTextX += AVATAR_TEXT_SPACING;
                    }
                    break;
                // Congratulates the first entry of the sorted list, the player with the fewest
                // spaces left; between tied players it is whichever one the sort put first.
                case State.GAME_END_MSG:
                    sb.DrawString(FontHandler.bigText, "Game Over", new Vector2(500, 190), Color.White);
                    if (sortedPlayers.Count > 0)
                    {
                        sb.DrawString(FontHandler.smallText, "Hey! Congratulations to:", new Vector2(500, 280), new Color(240, 70, 70));
                        sb.DrawString(FontHandler.smallText, sortedPlayers[0].player.getGamertag(), new Vector2(640 - FontHandler.smallText.MeasureString(sortedPlayers[0].player.getGamertag()).X / 2, 320), Color.Gold);
                    }
                    // The blank gap in the text leaves room for the A button sprite drawn at x =
                    // 500.
                    sb.DrawString(FontHandler.smallText, "Press       to return to the main menu", new Vector2(430, 410), new Color(240, 70, 70));
                    sb.Draw(WorldSpriteHashtable.GetSprite("button-a"), new Rectangle(500, 410, 40, 40), Color.White);
                    break;
                case State.DISPLAY_TURN_ORDER:
                // Both states share one layout. In FINAL_DISPLAY every row falls to the else
                // branch below and shows the real order.
                case State.FINAL_DISPLAY:
                    sb.DrawString(FontHandler.bigText, "The order of this turn is...", new Vector2(300, 170), new Color(240, 70, 70));
                    int players = PlayersData.players.Count;
                    // Labels are drawn for at most four slots.
                    if (players >= 1)
                    {
                        sb.DrawString(FontHandler.bigText, "1st:", new Vector2(400, 280), new Color(230, 0, 0));
                    }
                    if (players >= 2)
                    {
                        sb.DrawString(FontHandler.bigText, "2nd:", new Vector2(400, 350), new Color(230, 140, 0));
                    }
                    if (players >= 3)
                    {
                        sb.DrawString(FontHandler.bigText, "3rd:", new Vector2(400, 420), new Color(70, 160, 70));
                    }
                    if (players >= 4)
                    {
                        sb.DrawString(FontHandler.bigText, "4th:", new Vector2(400, 490), new Color(90, 90, 210));
                    }
                    for (int i = 0; i < PlayersData.players.Count; i++)
                    {
                        // While the roulette runs, the top rows show random names and the already
                        // revealed bottom rows show the real order. For example, with 4 players
                        // and one reveal done, rows 0 to 2 spin and row 3 is fixed.
                        if (TurnSummary.currentState == State.DISPLAY_TURN_ORDER &&
                            i < players - TurnSummary.turnOrderLastRouletteIndex)
                        {
                            sb.DrawString(FontHandler.smallText, PlayersData.players[TurnSummary.turnOrderRoulette[i]].getGamertag(), new Vector2(600, 300 + i * 70), new Color(210, 210, 210));
                        }
                        else
                        {
                            // turnOrder holds player IDs, not list positions, so the name is
                            // looked up by ID. This branch is reached only after gotTurnOrder is
                            // set, once the array has been filled.
                            sb.DrawString(FontHandler.smallText, PlayersData.get((byte)TurnSummary.turnOrder[i]).getGamertag(), new Vector2(600, 300 + i * 70), new Color(210, 210, 210));
                        }
                    }
                    break;
            }
        }

        //if its from the sorted list, we have to get the players from a different list, but the setup will remain the same.
        //its easiest if put into yet another function.
        private static void drawAvatars(SpriteBatch sb, bool fromSortedList)
        {
            // Every avatar gets the same world transform: turned half a circle about Y, lowered
            // 1.4 and pushed back 3.55. Each one gets its own camera, shifted sideways to x =
            // -distanceNow. With 4 players distanceNow runs -1.95, -0.65, 0.65, 1.95, so the first
            // avatar's camera is furthest right and that avatar appears leftmost, in line with the
            // text columns.
            int numPlayers = fromSortedList ? sortedPlayers.Count : PlayersData.players.Count;
            Matrix avatarWorld = Matrix.CreateRotationY((float)(Math.PI)) * Matrix.CreateTranslation(0f, -1.4f, -3.55f);
            float distanceNow = -AVATAR_SPACING * (numPlayers - 1) / 2f;

            for (int i = 0; i < numPlayers; i++)
            {
                AvatarWrapper avatar = fromSortedList ? sortedPlayers[i].player.getAvatar() : PlayersData.players[i].getAvatar();
                if (avatar != null)
                {
                    avatar.setWorld(avatarWorld);
                    avatar.setView(Matrix.CreateLookAt(new Vector3(-distanceNow, 0f, 1f), new Vector3(-distanceNow, 0f, 0f), Vector3.Up));
                    avatar.Draw(sb);
                }
                distanceNow += AVATAR_SPACING;
            }
        }

        /// <summary>
        /// The placing picks the label and its colour; 1st gets a smaller left shift of 30 than the
        /// others' 45. A placing outside 1 to 4 draws nothing.
        /// </summary>
        private static void drawFinalPlacing(SpriteBatch sb, IPlayerData player, int stringX, int placing)
        {
            switch (placing)
            {
                case 1:
                    sb.DrawString(FontHandler.bigText, "1st", new Vector2(stringX - 30, 165), Color.Gold);
                    break;
                case 2:
                    sb.DrawString(FontHandler.bigText, "2nd", new Vector2(stringX - 45, 165), Color.Silver);
                    break;
                case 3:
                    sb.DrawString(FontHandler.bigText, "3rd", new Vector2(stringX - 45, 165), new Color(190, 160, 113));
                    break;
                case 4:
                    sb.DrawString(FontHandler.bigText, "4th", new Vector2(stringX - 45, 165), new Color(90, 90, 210)); 
                    break;
            }
        }
    }
}
