/*
 * Checks turn rules against the game's static classes: dice rolls with and without rubber-banding,
 * trivia answers by button and by timeout, the per-turn shuffle of the turn order, and placings at
 * the finish. Most steps run inside host.run so they execute on the game thread. Private fields
 * and states are read by reflection through GameHost.field and GameHost.state. Each test builds a
 * game with BoardTests.newGame and tears it down with BoardTests.endGame in a finally block.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using AvatarParty.BoardSpace;
using AvatarParty.Game;
using AvatarParty.Misc;
using AvatarParty.Network;
using Xunit;

namespace AvatarParty.Tests
{
    // A turn's rules: the dice, the trivia question, the turn order and the final placings.
    public class TurnTests
    {
        readonly GameHost host = GameHost.instance;
        /// <summary>
        /// One 16 ms frame, about 60 per second, used to step DiceRoll and TriviaQuestion by hand.
        /// </summary>
        static readonly GameTime tick = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(16));

        /// <summary>
        /// Only the first row is rubber-banded: 8 behind, DICE_1 and rubber-banding on. Each other
        /// row differs from it by the dice type or by the flag, and the DICE_2 row is also only 7
        /// behind.
        /// </summary>
        [Theory]
        [InlineData(8, NetworkMessageID.DICE_1, true, true)]
        [InlineData(7, NetworkMessageID.DICE_2, true, false)]
        [InlineData(8, NetworkMessageID.DICE_NEW, true, false)]
        [InlineData(8, NetworkMessageID.DICE_1, false, false)]
        public void computerPlayersRollByThemselvesRubberBandedWhenFarBehind(int behind, NetworkMessageID dice, bool canRubberBand, bool banded)
        {
            host.toTitle();
            try
            {
                host.run(() =>
                {
                    IPlayerData[] players = BoardTests.newGame(2);
                    // Player 0 is behind player 1 by the given amount; for 8 behind that is 20
                    // against 12.
                    players[0].gameData.spacesToGo = 12 + behind;
                    players[1].gameData.spacesToGo = 12;
                    BoardGameLogic.playersQueueReset();
                    // Player 0 is the only one queued, so the roll being made is its own.
                    BoardGameLogic.playersAppendPlayer(players[0].getID());
                    DiceRoll.setCanRubberBand(canRubberBand);

                    bool anyLow = false;
                    // Unbanded, each die shows 3 or less half the time, so 40 dice with none low
                    // has odds of (1/2)^40. A banded die never shows 3 or less.
                    for (int roll = 0; roll < 20; roll++)
                    {
                        DiceRoll.clearDice();
                        DiceRoll.addDice(dice);
                        DiceRoll.addDice(dice);
                        int framesToFirst = 0;
                        // The 1000-frame cap turns a roll that never finishes into a failed assert
                        // instead of a hang.
                        for (int frame = 0; frame < 1000 && !DiceRoll.isDone(); frame++)
                        {
                            DiceRoll.Update(tick);
                            // Records the 1-based frame on which the first die's hasRolled turns
                            // true. At 16 ms a frame, 60 to 120 frames is about 0.96 to 1.92
                            // seconds.
                            if (framesToFirst == 0 && firstDiceRolled())
                                framesToFirst = frame + 1;
                        }
                        Assert.True(DiceRoll.isDone());
                        Assert.InRange(framesToFirst, 60, 120);          // each dice waits its own 60 to 120 frames

                        int first = DiceRoll.getSingleDiceValue(0), second = DiceRoll.getSingleDiceValue(1);
                        Assert.InRange(first, banded ? 4 : 1, 6);
                        Assert.InRange(second, banded ? 4 : 1, 6);
                        Assert.Equal(first + second, DiceRoll.getDiceTotal());
                        anyLow |= first <= 3 || second <= 3;
                    }
                    // Low dice must show up exactly when the roll is not banded.
                    Assert.Equal(!banded, anyLow);
                });
            }
            finally
            {
                BoardTests.endGame();
            }
        }

        /// <summary>
        /// Reads the public hasRolled field from the first entry of DiceRoll's private dice list.
        /// </summary>
        static bool firstDiceRolled()
        {
            object first = GameHost.field<IList>(typeof(DiceRoll), "dice")[0];
            return (bool)first.GetType().GetField("hasRolled").GetValue(first);
        }

        static string triviaState()
        {
            return GameHost.state(typeof(TriviaQuestion));
        }

        // Player one's turn, about to answer.
        static void localPlayersTurn()
        {
            // Starts a game with no players, then adds one local player on controller one as the
            // only one queued.
            BoardTests.newGame(0);
            IPlayerData player = new LocalPlayerData(PlayerIndex.One);
            PlayersData.add(player);
            BoardGameLogic.playersQueueReset();
            BoardGameLogic.playersAppendPlayer(player.getID());
        }

        [Fact]
        public void eachAnswerButtonPicksItsAnswer()
        {
            host.toTitle();
            try
            {
                // The game itself runs the question, as in a turn: it reads the controller and updates the question each frame.
                host.run(() =>
                {
                    localPlayersTurn();
                    TriviaQuestion.reset();
                    // Sets BoardGameLogic's private state by enum name, so the game's own frame
                    // loop drives the question from controller input.
                    FieldInfo state = typeof(BoardGameLogic).GetField("currentState", BindingFlags.NonPublic | BindingFlags.Static);
                    state.SetValue(null, Enum.Parse(state.FieldType, "TRIVIA_Q"));
                    GameFlowHandler.currentState = GameFlowHandler.State.IN_GAME;
                });
                Buttons[] buttons = { Buttons.A, Buttons.B, Buttons.X, Buttons.Y };
                for (int question = 0; question < 5; question++)
                {
                    int[] answers = host.read(() =>
                    {
                        TriviaQuestion.reset();
                        TriviaQuestion.setNewQuestion();
                        // A copy is kept because the next reset and new question refill this
                        // array. An entry of 0 marks the right answer.
                        return (int[])GameHost.field<int[]>(typeof(TriviaQuestion), "currentAnswers").Clone();
                    });
                    // Each button in turn, then the right one (the answer at 0).
                    int pressed = question < 4 ? question : Array.IndexOf(answers, 0);
                    // Questions 0 to 3 press A, B, X and Y in turn; question 4 presses the button
                    // whose entry is 0.
                    host.press(buttons[pressed]);

                    // Checked right after the press: one press is enough to show the answer.
                    Assert.Equal("SHOWING_ANSWER", host.read(triviaState));
                    Assert.Equal(pressed, host.read(() => GameHost.field<int>(typeof(TriviaQuestion), "selectedAnswer")));
                    Assert.Equal(answers[pressed] == 0, host.read(TriviaQuestion.isAnsweredCorrectly));
                }
            }
            finally
            {
                BoardTests.endGame();
            }
        }

        [Fact]
        public void tooLateIsAWrongAnswer()
        {
            host.toTitle();
            try
            {
                host.run(() =>
                {
                    localPlayersTurn();
                    TriviaQuestion.reset();
                    TriviaQuestion.setNewQuestion();
                    // Still showing after 11990 ms, but 16 ms more (12006 ms) runs the time out,
                    // and the timeout counts as a wrong answer.
                    TriviaQuestion.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(11990)));
                    Assert.Equal("SHOWING_Q", triviaState());
                    TriviaQuestion.Update(tick);
                    Assert.Equal("SHOWING_ANSWER", triviaState());
                    Assert.False(TriviaQuestion.isAnsweredCorrectly());
                });
            }
            finally
            {
                BoardTests.endGame();
            }
        }

        [Fact]
        public void everyTurnShufflesEachPlayerIntoTheOrderOnce()
        {
            host.toTitle();
            try
            {
                host.run(() =>
                {
                    byte[] ids = BoardTests.newGame(4).Select(p => p.getID()).ToArray();
                    HashSet<byte> firsts = new HashSet<byte>();
                    int turn = 1;
                    // Runs until each of the 4 players has been first at least once, capped at 100
                    // turns so the test cannot loop forever.
                    while (turn < 100 && firsts.Count < 4)
                    {
                        TurnSummary.resetAndIncrementTurn();
                        turn++;
                        Queue<byte> order = GameHost.field<Queue<byte>>(typeof(BoardGameLogic), "gamerTurnOrder");
                        // Sorting both sides checks that the order holds every player exactly
                        // once.
                        Assert.Equal(ids.OrderBy(id => id), order.OrderBy(id => id));
                        firsts.Add(order.Peek());
                    }
                    Assert.Equal(4, firsts.Count);
                    // turn starts at 1 and goes up by one with each call, so the counter string
                    // must name the same turn.
                    Assert.Equal(StaticUtilities.numberToOrdinal(turn) + " turn", GameHost.field<string>(typeof(TurnSummary), "turnCounterString"));
                });
            }
            finally
            {
                BoardTests.endGame();
            }
        }

        [Fact]
        public void finishingEndsTheGamePlacingPlayersBySpacesToGo()
        {
            host.toTitle();
            try
            {
                host.run(() =>
                {
                    IPlayerData[] players = BoardTests.newGame(3);
                    players[1].gameData.spaceGridPt = new Point(11, 18);
                    players[2].gameData.spaceGridPt = new Point(23, 14);
                    // Player 0 starts at (29, 9) with 6 to move and stops on the finish at (32, 9)
                    // with moves left over.
                    BoardTests.move(players[0], 29, 9, 6);  // the finish stops a roll with spaces to spare
                    Assert.Equal(new Point(32, 9), players[0].gameData.spaceGridPt);
                    Assert.True(BoardRenderer.isGameFinished());

                    IList placed = GameHost.field<IList>(typeof(TurnSummary), "sortedPlayers");
                    // Each placing entry keeps its player in a public field named "player".
                    IPlayerData[] placings = placed.Cast<object>().Select(p => (IPlayerData)p.GetType().GetField("player").GetValue(p)).ToArray();
                    Assert.Equal(new[] { players[0], players[2], players[1] }.Select(p => p.getID()), placings.Select(p => p.getID()));
                    // Fewer spaces to go places a player higher: player 2 at (23, 14) has 45 left
                    // and player 1 at (11, 18) has 63.
                    Assert.Equal(new[] { 0, 45, 63 }, placings.Select(p => p.gameData.spacesToGo));
                });
            }
            finally
            {
                BoardTests.endGame();
            }
        }
    }
}
