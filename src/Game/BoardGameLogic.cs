/*
 * Runs the board game as a frame-driven state machine: each Update advances the current State from
 * music start through a round summary, then for each player an intro, a trivia question, a dice
 * roll and the move, then a pause and a fade before the next player. Turn order is a queue of
 * player numbers whose head is the acting player; ending a turn dequeues it, so an empty queue
 * means the round is over and a new summary begins. Players that come back null are skipped,
 * spaces reported over the network are applied while waiting, a local player's Start opens a
 * shared pause menu, and a lost game switches to a disconnect dialog.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AvatarParty.Network;
using AvatarParty.Misc;
using AvatarParty.Audio;
using AvatarParty.BoardSpace;
using Microsoft.Xna.Framework.GamerServices;

namespace AvatarParty.Game
{
    public static class BoardGameLogic
    {
        /// <summary>
        /// Listed roughly in play order; DISCONNECTED is entered only through checkDisconnected.
        /// </summary>
        private enum State
        {
            START_MUSIC,
            END_TURN_SUMMARY,
            TURN_INTRO,
            TRIVIA_Q,
            DICE_ROLL,
            MOVING,
            PAUSED_TO_NEXT_PLAYER,
            FADEOUT_TO_NEXT_PLAYER,
            END_GAME_OVERLAY,
            END_GAME_SUMMARY,
            DISCONNECTED
        }

        private static State currentState;
        /// <summary>
        /// Frame counter for the timed states (PAUSED_TO_NEXT_PLAYER, FADEOUT_TO_NEXT_PLAYER,
        /// END_GAME_OVERLAY); it is zeroed on entry to each of them.
        /// </summary>
        private static int animationFrame;

        /// <summary>
        /// The menu counts as open exactly while BoardGameLogic.pausedButtonHandler is non-null,
        /// and both sides close it by clearing that field.
        /// </summary>
        private class PauseMenu : MenuObject
        {
            public PauseMenu()
                : base(new Point(500, 350), 300)
            {
                addLabel("cont", "Continue");
                addLabel("exit", "Exit");
            }

            /// <summary>
            /// Every choice clears pausedButtonHandler, and the next Update then sends the menu
            /// offscreen; "cont" needs nothing more, while "exit" also soft-resets the game.
            /// </summary>
            protected override void onSelection(string selectedId)
            {
                BoardGameLogic.pausedButtonHandler = null;
                MusicHandler.playSoundEffect("textboxbeep");
                
                switch (selectedId)
                {
                    case "exit":
                        Game1.softReset();
                        break;
                }
            }

            /// <summary>
            /// Going back closes the menu the same way, through the shared field.
            /// </summary>
            protected override bool onGoBack()
            {
                BoardGameLogic.pausedButtonHandler = null;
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

                // Catches closes made outside the menu, such as the end-game and disconnect states
                // clearing the field each frame.
                if (pausedButtonHandler == null)
                {
                    currentMenuState = State.OFFSCREEN;
                    return;
                }

                // Start closes the menu again, but only while it is shown and not already leaving.
                if (currentMenuState != State.OFFSCREEN && currentMenuState != State.MOVE_ON_SELECTED)
                {
                    if (buttonHandler.getIsStartPressed())
                    {
                        currentMenuState = State.OFFSCREEN;
                        BoardGameLogic.pausedButtonHandler = null;
                    }
                }
            }

            /// <summary>
            /// Only the controller that opened the menu drives it.
            /// </summary>
            public void setButtonHandler(ButtonHandler button)
            {
                buttonHandler = button;
            }
        }

        private static PauseMenu pauseMenu = new PauseMenu();
        /// <summary>
        /// Controller of the local player who opened the pause menu, or null when it is closed;
        /// while it is set, no other Start press opens the menu.
        /// </summary>
        public static ButtonHandler pausedButtonHandler = null;

        /// <summary>
        /// Player numbers still to play this round, in order.
        /// </summary>
        private static Queue<byte> gamerTurnOrder = new Queue<byte>();

        /// <summary>
        /// Returns null for an empty queue and also when PlayersData.get gives null for the head;
        /// startPlayerTurn and droppedOutPlayerCheck treat the latter as a player who has left.
        /// </summary>
        public static IPlayerData getCurrentPlayer()
        {
            if (gamerTurnOrder.Count == 0) { return null; }
            return PlayersData.get(gamerTurnOrder.Peek());
        }

        /// <summary>
        /// The queue is filled only through these two; this class itself only removes entries.
        /// </summary>
        public static void playersQueueReset() { gamerTurnOrder.Clear(); }
        public static void playersAppendPlayer(byte player) { gamerTurnOrder.Enqueue(player); }

        /// <summary>
        /// The turn counter is zeroed and then advanced once before START_MUSIC, whose first Update
        /// leads to the round summary.
        /// </summary>
        public static void startNewGame()
        {
            pausedButtonHandler = null;
            TurnSummary.zeroTurnCounter();
            TurnSummary.resetAndIncrementTurn();
            currentState = State.START_MUSIC;
            
            //set player on starting position
            for (int x = 0; x < PlayersData.players.Count; x++)
            {
                // Every player, local or not, starts on the board's start point.
                PlayersData.players[x].gameData.spaceGridPt = BoardSpacesHashMap.getStartPoint();
            }
        }

        /// <summary>
        /// Pops heads whose player is null until one is found. Example: queue [3, 1] with player 3
        /// null dequeues 3 and starts player 1; if the queue empties instead, the round ends
        /// straight into the summary.
        /// </summary>
        private static void startPlayerTurn()
        {
            IPlayerData currPlayer = getCurrentPlayer();

            //skip players that have dropped out
            while (currPlayer == null)
            {
                if (gamerTurnOrder.Count == 0)
                {
                    TurnSummary.resetAndIncrementTurn();
                    currentState = State.END_TURN_SUMMARY;
                    return;
                }

                gamerTurnOrder.Dequeue();
                currPlayer = getCurrentPlayer();
            }

            BoardRenderer.beginTurnAtSpace(currPlayer);
            YourTurnDisplayBox.reset();
            TriviaQuestion.reset();
            TriviaQuestion.setNewQuestion();

            currentState = State.TURN_INTRO;
            MusicHandler.playSoundEffect("newturn");

            ScreenFade.reset(Color.Black, false, 30);
        }

        /// <summary>
        /// Dequeues the head, ending its turn; only a local player broadcasts the space it finished
        /// on, which other machines apply in setPlayerOnPtNetwork.
        /// </summary>
        private static void endPlayerTurn()
        {
            if (gamerTurnOrder.Count == 0) { return; }
            byte currentPlayerNumber = gamerTurnOrder.Dequeue();
            IPlayerData currentPlayer = PlayersData.get(currentPlayerNumber);
            // From droppedOutPlayerCheck the head's player is null, so nothing is sent.
            if (currentPlayer != null && currentPlayer.getPlayerType() == PlayerType.LOCAL)
            {
                OnlineMessageManager.writeMessageID(NetworkMessageID.SET_PLAYER_ON_PT);
                OnlineMessageManager.writeData(currentPlayerNumber);    //player
                OnlineMessageManager.writeData(BoardRenderer.getCurrentSpace().X);    //x
                OnlineMessageManager.writeData(BoardRenderer.getCurrentSpace().Y);    //y
                OnlineMessageManager.sendDataOverNetwork(true);
            }
        }

        /// <summary>
        /// Drains every pending SET_PLAYER_ON_PT message; those naming a player that
        /// PlayersData.get returns null for are dropped.
        /// </summary>
        private static void setPlayerOnPtNetwork()
        {
            MessagePlayerSpace spaceMessage = (MessagePlayerSpace)OnlineMessageManager.findMessage(NetworkMessageID.SET_PLAYER_ON_PT);
            while (spaceMessage != null)
            {
                IPlayerData player = PlayersData.get(spaceMessage.playerId);
                if (player != null)
                {
                    player.gameData.spaceGridPt = spaceMessage.spacePt;
                }
                spaceMessage = (MessagePlayerSpace)OnlineMessageManager.findMessage(NetworkMessageID.SET_PLAYER_ON_PT);
            }
        }


        public static void Update(GameTime gameTime)
        {
            // These two update before the disconnect check so the disconnect dialog can still
            // advance and finish.
            UIDialogBox.Update(gameTime);
            DiceRoll.Update(gameTime);

            // On the frame the game is found invalid, the state logic is skipped entirely.
            if (checkDisconnected()) { return; }

            switch (currentState)
            {
                case State.START_MUSIC:

                    // Lasts a single frame.
                    MusicHandler.startBackgroundMusic("Tabuk");
                    currentState = State.END_TURN_SUMMARY;
                    break;
                case State.END_TURN_SUMMARY:
                    TurnSummary.Update(gameTime);
                    // Waiting states apply incoming space messages so remote positions stay
                    // current; MOVING does not.
                    setPlayerOnPtNetwork();
                    if (TurnSummary.isDone()) { startPlayerTurn(); }
                    break;
                case State.TURN_INTRO:
                    BoardRenderer.Update(gameTime);
                    YourTurnDisplayBox.Update(gameTime);
                    setPlayerOnPtNetwork();
                    // When the intro box finishes, the acting player's avatar, if it has one, is
                    // given a smiling expression before the question.
                    if (YourTurnDisplayBox.isDone())
                    {
                        IPlayerData player = getCurrentPlayer();
                        if (player != null && player.getAvatar() != null)
                        {
                            AvatarExpression expr = new AvatarExpression();
                            expr.LeftEye = expr.RightEye = AvatarEye.Content;
                            expr.LeftEyebrow = expr.RightEyebrow = AvatarEyebrow.Normal;
                            expr.Mouth = AvatarMouth.SmileTeeth;
                            player.getAvatar().setFacialExpression(expr);
                        }

                        currentState = State.TRIVIA_Q; 
                    }
                    droppedOutPlayerCheck();
                    break;
                case State.TRIVIA_Q:
                    BoardRenderer.Update(gameTime);
                    TriviaQuestion.Update(gameTime);
                    setPlayerOnPtNetwork();

                    if (TriviaQuestion.isDone())
                    {
                        DiceRoll.clearDice();
                        // One die always; a correct answer adds a second.
                        DiceRoll.addDice(NetworkMessageID.DICE_1);

                        if (TriviaQuestion.isAnsweredCorrectly())
                            DiceRoll.addDice(NetworkMessageID.DICE_2);

                        currentState = State.DICE_ROLL;
                    }
                    droppedOutPlayerCheck();
                    break;
                case State.DICE_ROLL:
                    BoardRenderer.Update(gameTime);
                    setPlayerOnPtNetwork();

                    if(DiceRoll.isDone())
                    {
                        BoardRenderer.startMove(DiceRoll.getDiceTotal());
                        currentState = State.MOVING;
                    }
                    droppedOutPlayerCheck();
                    break;
                case State.MOVING:
                    BoardRenderer.Update(gameTime);
                    if (BoardRenderer.isTurnEnded())
                    {
                        // The turn is ended before the finish check so the winning move's space is
                        // still broadcast.
                        endPlayerTurn();
                        animationFrame = 0;
                        if (BoardRenderer.isGameFinished())
                        {
                            MusicHandler.stopBackgroundSong(true);
                            MusicHandler.startBackgroundMusic("Victorious");
                            currentState = State.END_GAME_OVERLAY;
                        }
                        else { currentState = State.PAUSED_TO_NEXT_PLAYER; }
                    }
                    else
                    {
                        // Only checked while the move is under way; once the turn has ended it is
                        // closed anyway.
                        droppedOutPlayerCheck();
                    }
                    break;
                case State.PAUSED_TO_NEXT_PLAYER:
                    BoardRenderer.Update(gameTime);
                    animationFrame++;
                    
                    // Holds 55 frames on the board before fading out.
                    if (animationFrame >= 55) { fadeOutToNextPlayer(); }

                    break;
                case State.FADEOUT_TO_NEXT_PLAYER:
                    BoardRenderer.Update(gameTime);

                    animationFrame++;

                    // Waits 35 frames, long enough for the 30-frame fade; an empty queue means
                    // every player has gone, so a new round summary starts.
                    if (animationFrame >= 35)
                    {
                        if (gamerTurnOrder.Count == 0)  //start new turn
                        {
                            TurnSummary.resetAndIncrementTurn();
                            currentState = State.END_TURN_SUMMARY;
                        }
                        else { startPlayerTurn(); }
                    }

                    break;
                case State.END_GAME_OVERLAY:
                    // Any open pause menu is cleared here each frame. The banner shows up to frame
                    // 115, a 40-frame fade starts at 170 and the summary follows at 210.
                    pausedButtonHandler = null;
                    BoardRenderer.Update(gameTime);
                    animationFrame++;
                    if (animationFrame == 170)
                        ScreenFade.reset(Color.Black, true, 40);
                    if (animationFrame >= 210)
                        currentState = State.END_GAME_SUMMARY;
                    break;
                case State.END_GAME_SUMMARY:
                    pausedButtonHandler = null;
                    TurnSummary.Update(gameTime);
                    break;
                case State.DISCONNECTED:
                    pausedButtonHandler = null;
                    // Leaves once the dialog finishes or when the first controller presses A.
                    if (UIDialogBox.isDone() || ControllerHandler.players[0].getIsAPressed())
                    {
                        Game1.softReset();
                    }
                    break;
                default:
                    break;
            }

            // Each local player's Start is checked in list order, so if several press it in the
            // same frame, the last one checked owns the menu.
            if (pausedButtonHandler == null)
            {
                for (int x = 0; x < PlayersData.players.Count; x++)
                {
                    if (PlayersData.players[x].getPlayerType() == PlayerType.LOCAL)
                    {
                        ButtonHandler button = PlayersData.players[x].getButtons();

                        if (button != null)
                        {
                            if (button.getIsStartPressed())
                            {
                                pauseMenu.moveOnHere();
                                pauseMenu.setButtonHandler(button);
                                pausedButtonHandler = button;
                            }
                        }
                    }
                }
            }

            // Runs every frame so the menu can react to a close from any path.
            pauseMenu.Update();

        }

        public static void Draw(SpriteBatch sb)
        {
            // The board is hidden behind the full-screen summaries and the disconnect screen.
            if (currentState != State.END_GAME_SUMMARY && currentState != State.END_TURN_SUMMARY &&
                currentState != State.DISCONNECTED)
            {
                BoardRenderer.Draw(sb);
            }

            switch (currentState)
            {
                case State.END_TURN_SUMMARY:
                case State.END_GAME_SUMMARY:
                    TurnSummary.Draw(sb); break;
                case State.TURN_INTRO:
                    YourTurnDisplayBox.Draw(sb); break;
                case State.TRIVIA_Q:
                    TriviaQuestion.Draw(sb);
                    break;
                case State.END_GAME_OVERLAY:
                    drawFinishedOverlay(sb);
                    break;
                default:
                    break;
            }

            // Drawn last in every state, with the pause menu on top of everything.
            UIDialogBox.Draw(sb);
            DiceRoll.Draw(sb);
            pauseMenu.Draw(sb);
        }

        /// <summary>
        /// The banner slides in over 35 frames, holds until frame 80, slides out over 35 frames and
        /// is gone after 115. An offset of 0 places it at x = 390 + 870 = 1260 (off the right
        /// edge), and an offset of 1 at 390.
        /// </summary>
        private static void drawFinishedOverlay(SpriteBatch sb)
        {
            if (animationFrame <= 115)
            {
                int x = 390;

                if (animationFrame < 35) { x += 870 - (int)(YourTurnDisplayBox.getBoxOnscreenOffset(animationFrame, 35) * 870.0f); }
                else if (animationFrame > 80) {  x -= (int)(YourTurnDisplayBox.getBoxOffscreenOffset(animationFrame - 80, 35) * 870.0f); }
                sb.Draw(WorldSpriteHashtable.GetSprite("finished"), new Rectangle(x, 300, 501, 116), Color.White);
            }
        }

        /// <summary>
        /// Aborts any dice roll or dialog still running so it does not carry over to the next
        /// player.
        /// </summary>
        private static void fadeOutToNextPlayer()
        {
            currentState = State.FADEOUT_TO_NEXT_PLAYER;
            animationFrame = 0;
            ScreenFade.reset(Color.Black, true, 30);

            DiceRoll.abortDiceRoll();
            UIDialogBox.abortDialog();
        }

        private static void droppedOutPlayerCheck()
        {
            // The head's player has vanished mid-turn: dequeue it and fade on as if its turn had
            // ended.
            if (gamerTurnOrder.Count > 0 && getCurrentPlayer() == null)
            {
                endPlayerTurn();
                fadeOutToNextPlayer();
            }
        }

        private static bool checkDisconnected()
        {
            // Not checked once the game has ended or the dialog is already up, so a finished game
            // is not replaced by the disconnect screen.
            if (currentState == State.DISCONNECTED || 
                currentState == State.END_GAME_OVERLAY || currentState == State.END_GAME_SUMMARY)
                return false;

            if (OnlineMessageManager.isGameValid())
                return false;

            // Closes the pause menu and stops the dice before the disconnect message takes over.
            pausedButtonHandler = null;

            DiceRoll.abortDiceRoll();
            UIDialogBox.reset();
            UIDialogBox.addString("You have been disconnected from the game.\nPress A to return to the main menu.");
            currentState = State.DISCONNECTED;

            return true;
        }
    }
}
