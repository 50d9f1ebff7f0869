/*
 * Runs the dice-roll phase of a turn as a per-frame state machine. clearDice starts a roll with a
 * drum roll, an empty dice list and a CPU delay, and must come before addDice fills the list.
 * Update then flickers every unsettled die through random faces and settles them according to
 * whether the current player is local, remote or CPU, sending or receiving each value over the
 * network. When no die is left unsettled, results stay on screen for 65 frames before isDone
 * reports true. Draw centers the dice horizontally with a gray shadow face under each.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AvatarParty.Misc;
using AvatarParty.Network;

namespace AvatarParty.Game
{
    public static class DiceRoll
    {
        /// <summary>
        /// ROLLING lasts while any die is unsettled, DISPLAY for a fixed number of frames after
        /// that, and DONE when idle or aborted.
        /// </summary>
        private enum State
        {
            DONE,
            ROLLING,
            DISPLAY
        }

        /// <summary>
        /// Being a struct, each die is copied out of the list, edited and written back in Update.
        /// </summary>
        private struct RollingDice
        {
            /// <summary>
            /// Also the network message ID its value is sent and received under, and it picks the
            /// texture set in getDiceTexForValue.
            /// </summary>
            public NetworkMessageID diceType;
            /// <summary>
            /// Zero means the die has not shown a face yet, and Draw skips such dice.
            /// </summary>
            public byte value;
            public bool hasRolled;
        }

        // Two dice are centered at 595, spaced apart 230 pixels.
        private static int DICE_SPACING = 230;

        private static State currentState = State.DONE;
        // Frames that the current dice has been in its current state.
        private static int transitionFrame = 0;
        // Frame that the cpu wait for a roll on.
        private static int cpuWaitFrame = 0;
        /// <summary>
        /// Null until the first clearDice, so addDice or getDiceTotal called earlier throws.
        /// </summary>
        private static List<RollingDice> dice;

        private static bool canRubberBand = false;

        public static void clearDice()
        {
            DrumRollHandler.startDrumRoll();
            currentState = State.ROLLING;
            dice = new List<RollingDice>();

            transitionFrame = 0;
            // Next(60, 120) gives a CPU delay of 60 to 119 frames before its first die settles.
            cpuWaitFrame = StaticUtilities.getRNG().Next(60, 120);
        }

        public static void addDice(NetworkMessageID dicePacketName)
        {
            RollingDice newDice = new RollingDice();
            newDice.diceType = dicePacketName;
            newDice.value = 0;
            newDice.hasRolled = false;
            dice.Add(newDice);
        }
        
        public static bool isDone()
        {
            return currentState == State.DONE;
        }

        /// <summary>
        /// Leaves the dice list untouched; Draw stops showing it because the state is DONE.
        /// </summary>
        public static void abortDiceRoll()
        {
            DrumRollHandler.stopDrumRoll();
            currentState = State.DONE;
        }

        public static int getSingleDiceValue(int diceIndex)
        {
            return dice[diceIndex].value;
        }

        /// <summary>
        /// Sums the current faces. For example, 3 and 5 give 8. Called during ROLLING, it includes
        /// values that are still flickering.
        /// </summary>
        public static int getDiceTotal()
        {
            int total = 0;
            for (int i = 0; i < dice.Count; i++)
            {
                total += getSingleDiceValue(i);
            }
            return total;
        }

        // Returns -1 when there is no unrolled dice remaining.
        private static int getFirstUnrolledDice()
        {
            for (int i = 0; i < dice.Count; i++)
            {
                if (dice[i].hasRolled == false)
                {
                    return i;
                }
            }
            // Dice settle in list order for local and CPU players, so this index is the only one
            // they may settle.
            return -1;
        }

        public static void Update(GameTime gameTime)
        {
            switch (currentState)
            {
                case State.ROLLING:
                    // Taken before the loop, so after the last die settles, the switch to DISPLAY
                    // happens on the following Update. Local and CPU players can settle at most
                    // one die per frame.
                    int unrolled = getFirstUnrolledDice();
                    // Handle dice rolling over time.
                    IPlayerData currentPlayer = BoardGameLogic.getCurrentPlayer();
                    
                    transitionFrame++;
                    // Toggles between 0 and 1, so unsettled faces change every second frame.
                    transitionFrame %= 2;

                    for (int i = 0; i < dice.Count; i++)
                    {
                        RollingDice currentDice = dice[i];
                        if (currentDice.hasRolled == false)
                        {
                            if (transitionFrame == 1)
                            {
                                // 1-6
                                currentDice.value = (byte) (StaticUtilities.getRNG().Next(6) + 1);
                            }
                            // Used as a switch between local roll, cpu roll, and network roll
                            if (currentPlayer != null)
                            {
                                switch (currentPlayer.getPlayerType())
                                {
                                    case PlayerType.LOCAL:
                                        if (unrolled == i && // Is the first unrolled dice for this player.
                                            BoardGameLogic.pausedButtonHandler != currentPlayer.getButtons() && // Not during pause
                                            currentPlayer.getButtons().getIsAPressed()) // Spin dice
                                        {
                                            currentDice.hasRolled = true;
                                            // Rubber-banding may replace the value before it is
                                            // sent, so peers receive the final face.
                                            rubberBandDice(currentPlayer, ref currentDice);
                                            DrumRollHandler.playCymbal();

                                            // The message ID followed by the value byte is what
                                            // the REMOTE branch on other machines looks up through
                                            // findMessage.
                                            OnlineMessageManager.writeMessageID(currentDice.diceType);
                                            OnlineMessageManager.writeData(currentDice.value);
                                            OnlineMessageManager.sendDataOverNetwork(true);
                                        }
                                        break;
                                    case PlayerType.REMOTE:
                                        // A null result means the value has not arrived yet, and
                                        // the die keeps flickering. A remote die can settle in any
                                        // order, whenever its message is found.
                                        MessageDiceValue network = (MessageDiceValue)OnlineMessageManager.findMessage(currentDice.diceType);
                                        if (network != null)
                                        {
                                            currentDice.value = network.diceValue;
                                            currentDice.hasRolled = true;
                                            DrumRollHandler.playCymbal();
                                        }
                                        break;
                                    // The countdown only decreases for the first unsettled die,
                                    // once per frame, and is re-randomized after each CPU die
                                    // settles.
                                    case PlayerType.CPU:
                                        // Wait a random amount of time before rolling each dice.
                                        if(unrolled == i && --cpuWaitFrame <= 0)
                                        {
                                            currentDice.hasRolled = true;
                                            rubberBandDice(currentPlayer, ref currentDice);
                                            cpuWaitFrame = StaticUtilities.getRNG().Next(60, 120);
                                            DrumRollHandler.playCymbal();
                                        }
                                        break;
                                    default:
                                        break;
                                }
                            }
                            // Writes the edited copy back; without this, the new value and
                            // hasRolled would be lost.
                            dice[i] = currentDice;
                        }
                    }
                    if (unrolled == -1)
                    {
                        DrumRollHandler.stopDrumRoll();
                        currentState = State.DISPLAY;
                        transitionFrame = 0;
                    }
                    break;
                case State.DISPLAY:
                    transitionFrame++;
                    // About 65 frames of result display before DONE.
                    if (transitionFrame >= 65)
                    {
                        currentState = State.DONE;
                    }
                    break;
            }
        }

        public static void Draw(SpriteBatch sb)
        {
            if (currentState == State.DONE)
                return;

            IPlayerData currentPlayer = BoardGameLogic.getCurrentPlayer();
            int unrolledDice = -1;
            // The A-button prompt is only wanted for a local player, so other players leave the
            // index at -1.
            if (currentPlayer != null && currentPlayer.getPlayerType() == PlayerType.LOCAL)
            {
                unrolledDice = getFirstUnrolledDice();
            }

            int baseDrawPos = 595;

            // Left edge of the first die. For 2 dice this is 595 - 230/2 = 480, and the next die
            // is at 710, which keeps the pair around 595. For 3 dice it is 365.
            int startDraw = baseDrawPos - (DICE_SPACING * (dice.Count - 1)) / 2;

            for (int i = 0; i < dice.Count; i++)
            {
                if (dice[i].value != 0)
                {
                    drawDice(sb, dice[i].value, dice[i].diceType, new Point(startDraw, 100));
                    // The A prompt appears only under the first unsettled die, and only after that
                    // die has shown a face.
                    if (unrolledDice == i)
                    {
                        // Pressable button
                        sb.Draw(WorldSpriteHashtable.GetSprite("button-a"), new Rectangle(startDraw + 25, 100 + 55 + 62, 40, 40), Color.White);
                    }
                }
                startDraw += DICE_SPACING;
            }
        }

        public static void setCanRubberBand(bool rubberband)
        {
            DiceRoll.canRubberBand = rubberband;
        }

        /// <summary>
        /// Only acts on DICE_1 or DICE_2 when enabled. A player 8 or more spaces behind the leader,
        /// whose spacesToGo is the lowest, gets a reroll of 4 to 6. For example, 20 to go against a
        /// leader's 10 gives a difference of 10 and a strong roll.
        /// </summary>
        private static void rubberBandDice(IPlayerData currentPlayer, ref RollingDice currentDice)
        {
            if (!canRubberBand || // No rubber for better than average dice
                (currentDice.diceType != NetworkMessageID.DICE_1 && currentDice.diceType != NetworkMessageID.DICE_2))
            {
                return;
            }

            int spacesToGo = currentPlayer.gameData.spacesToGo;
            // Don't count dice if already at the end
            if (spacesToGo <= 0)
            {
                return;
            }

            int lowest = int.MaxValue;
            // The current player is in the list, so the lowest is never above their own count and
            // the difference is at least 0.
            for(int i = 0; i < PlayersData.players.Count; i++)
            {
                if (PlayersData.players[i].gameData.spacesToGo < lowest)
                {
                    lowest = PlayersData.players[i].gameData.spacesToGo;
                }
            }

            int diff = spacesToGo - lowest;
            if (diff >= 8)
            {
                currentDice.value = (byte) StaticUtilities.getRNG().Next(4, 7);
            }
        }

        public static void drawDice(SpriteBatch sb, byte value, NetworkMessageID diceType, Point drawPt)
        {
            sb.Draw(getDiceTexForValue(value, diceType), new Rectangle(drawPt.X, drawPt.Y, 90, 90), Color.White);

            // The face drawn squashed in gray beneath the die, chosen per value by this table.
            // Unexpected values fall back to 1.
            byte shadowDice;
            switch (value)
            {
                case 1:
                    shadowDice = 4;
                    break;
                case 2:
                    shadowDice = 3;
                    break;
                case 3:
                    shadowDice = 1;
                    break;
                case 4:
                    shadowDice = 6;
                    break;
                case 5:
                    shadowDice = 2;
                    break;
                case 6:
                    shadowDice = 5;
                    break;
                default:
                    shadowDice = 1;
                    break;
            }

            // The shadow strip is 90 by 30, placed directly below the 90-pixel die.
            sb.Draw(getDiceTexForValue(shadowDice, diceType), new Rectangle(drawPt.X, drawPt.Y + 90, 90, 30), Color.Gray);
        }

        private static Texture2D getDiceTexForValue(byte value, NetworkMessageID diceType)
        {
            if (diceType == NetworkMessageID.DICE_MYST_DIR)
            {
                // Even values show forward and odd values show back, so faces 1 to 6 split three
                // each way.
                if (value % 2 == 0)
                {
                    return WorldSpriteHashtable.GetSprite("dice-fwd");
                }
                else
                {
                    return WorldSpriteHashtable.GetSprite("dice-back");
                }
            }

            switch (value)
            {
                case 1:
                    return WorldSpriteHashtable.GetSprite("dice-1");
                case 2:
                    return WorldSpriteHashtable.GetSprite("dice-2");
                case 3:
                    return WorldSpriteHashtable.GetSprite("dice-3");
                case 4:
                    return WorldSpriteHashtable.GetSprite("dice-4");
                case 5:
                    return WorldSpriteHashtable.GetSprite("dice-5");
                case 6:
                    return WorldSpriteHashtable.GetSprite("dice-6");
                default:
                    // Any value outside 1 to 6, such as 0, yields no texture. Draw never passes 0.
                    return null;
            }
        }
    }
}
