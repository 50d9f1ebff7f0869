using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using AvatarParty.BoardSpace;
using AvatarParty.Game;
using AvatarParty.MainMenu;
using AvatarParty.Network;
using Xunit;

namespace AvatarParty.Tests
{
    // Volcano Trench's paths and what its spaces do. The board runs on the game's thread, frame by frame as
    // BoardGameLogic runs it during a move, while the game itself waits at the title.
    public class BoardTests
    {
        readonly GameHost host = GameHost.instance;
        /// <summary>
        /// A fixed 16 ms frame, so runs don't depend on wall-clock time.
        /// </summary>
        static readonly GameTime tick = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(16));

        // An offline game on Volcano Trench with computer players, set up as the join screen's start does.
        internal static IPlayerData[] newGame(int computers)
        {
            PlayersData.reset();
            for (int i = 0; i < computers; i++)
                PlayersData.add(new CPUPlayerData());
            OnlineMessageManager.reset(null);
            BoardRenderer.setMap(VolcanoTrench.createMap());
            BoardGameLogic.startNewGame();
            DiceRoll.abortDiceRoll();
            return PlayersData.players.ToArray();
        }

        // The player's turn from a space with a roll; returns once the move has begun.
        internal static void startTurn(IPlayerData player, int x, int y, int roll)
        {
            // The queue holds only this player, so the turn is theirs.
            BoardGameLogic.playersQueueReset();
            BoardGameLogic.playersAppendPlayer(player.getID());
            player.gameData.spaceGridPt = new Point(x, y);
            BoardRenderer.beginTurnAtSpace(player);
            BoardRenderer.startMove(roll);
        }

        // Runs the dialogs, the dice and the board a frame at a time until done holds (or 3000 frames pass).
        internal static bool runUntil(Func<bool> done)
        {
            // The cap of 3000 frames at 16 ms is 48 seconds of game time. Past the cap this
            // returns whether done holds then, and callers assert on that result.
            for (int frame = 0; frame < 3000 && !done(); frame++)
            {
                UIDialogBox.Update(tick);
                DiceRoll.Update(tick);
                BoardRenderer.Update(tick);
            }
            return done();
        }

        // The player's whole turn from a space with a roll, until the board ends it.
        internal static void move(IPlayerData player, int x, int y, int roll)
        {
            startTurn(player, x, y, roll);
            Assert.True(runUntil(BoardRenderer.isTurnEnded));
        }

        // Back to the title, with the game's players, dice and dialogs cleared.
        internal static void endGame()
        {
            // The clean-up runs on the game's thread; only then does the game go back to the
            // title.
            GameHost.instance.run(() =>
            {
                DiceRoll.abortDiceRoll();
                UIDialogBox.abortDialog();
                BoardGameLogic.playersQueueReset();
                PlayersData.reset();
            });
            GameHost.instance.toTitle();
        }

        [Fact]
        public void volcanoTrenchLeadsFromStartToFinish()
        {
            // Each test starts at the title, where the game waits while the board runs. The
            // finally block returns there even when an assertion fails.
            GameHost.instance.toTitle();
            try
            {
                host.run(() =>
                {
                    newGame(1);
                    Point start = BoardSpacesHashMap.getStartPoint(), finish = BoardSpacesHashMap.getFinishPoint();
                    Assert.Equal(new Point(11, 18), start);
                    Assert.Equal(new Point(32, 9), finish);

                    // Each space lies beyond the one before in its forward direction, and its back direction leads back.
                    Point at = start;
                    // The 100-step bound makes a loop in the path fail the test instead of hanging
                    // it.
                    for (int steps = 0; at != finish; steps++)
                    {
                        Assert.True(steps < 100, "the path never reaches the finish");
                        Point next = at, back;
                        BoardSpacesHashMap.getNewPosition(BoardSpacesHashMap.getSpaceAt(at.X, at.Y).forwardDirection, ref next.X, ref next.Y);
                        back = next;
                        BoardSpacesHashMap.getNewPosition(BoardSpacesHashMap.getSpaceAt(next.X, next.Y).backDirection, ref back.X, ref back.Y);
                        Assert.Equal(at, back);
                        at = next;
                    }

                    // Blank spaces and arrow sticks don't count, and the count follows the way the arrows point.
                    Assert.Equal(63, BoardSpacesHashMap.getSpacesToFinish(start));
                    Assert.Equal(1, BoardSpacesHashMap.getSpacesToFinish(new Point(30, 9)));
                    Assert.Equal(0, BoardSpacesHashMap.getSpacesToFinish(finish));
                    // Turning the arrow stick right sends the path through the loop, which adds 6
                    // spaces: 63 becomes 69. This changes the map, and each test's newGame builds
                    // a fresh one.
                    BoardSpacesHashMap.getSpaceAt(23, 18).forwardDirection = Direction.RIGHT;
                    Assert.Equal(69, BoardSpacesHashMap.getSpacesToFinish(start));
                });
            }
            finally
            {
                endGame();
            }
        }

        [Theory]
        [InlineData(11, 18, 1, 15, 20)]  // past the blank space onto forward 4, over the mystery dice
        [InlineData(15, 20, 2, 15, 20)]  // onto back 2
        [InlineData(14, 19, -5, 11, 18)] // a move back stops at the start
        public void landingMovesThePlayerAsTheSpaceSays(int fromX, int fromY, int roll, int toX, int toY)
        {
            GameHost.instance.toTitle();
            try
            {
                Point at = host.read(() =>
                {
                    IPlayerData player = newGame(1)[0];
                    move(player, fromX, fromY, roll);
                    return player.gameData.spaceGridPt;
                });
                Assert.Equal(new Point(toX, toY), at);
            }
            finally
            {
                endGame();
            }
        }

        // Lands on a dice space and returns the move it starts once the dice are rolled, as drawn ("-3": three back).
        static string moveAfterRollOn(IPlayerData player, int x, int y, int roll)
        {
            startTurn(player, x, y, roll);
            // Waits first for the roll to begin and then for it to finish. Waiting only for isDone
            // could return before the roll has started.
            Assert.True(runUntil(() => !DiceRoll.isDone()));
            Assert.True(runUntil(DiceRoll.isDone));
            // Read by field name, so renaming spacesToGoString in BoardRenderer breaks this test.
            return GameHost.field<string>(typeof(BoardRenderer), "spacesToGoString");
        }

        [Fact]
        public void diceSpacesMoveByWhatIsRolled()
        {
            GameHost.instance.toTitle();
            try
            {
                host.run(() =>
                {
                    IPlayerData player = newGame(1)[0];

                    // New dice: one more die, forwards.
                    string newDiceMove = moveAfterRollOn(player, 16, 20, 2);
                    Assert.Equal(DiceRoll.getSingleDiceValue(0), DiceRoll.getDiceTotal());
                    Assert.Equal(DiceRoll.getDiceTotal().ToString(), newDiceMove);

                    // Mystery dice: the number die's spaces, backwards when the direction die is odd.
                    bool wentBack = false, wentOn = false;
                    // The dice are random, so this tries up to 30 turns to see both a backward and
                    // a forward move.
                    for (int i = 0; i < 30 && !(wentBack && wentOn); i++)
                    {
                        string mysteryMove = moveAfterRollOn(player, 14, 19, 1);
                        bool back = DiceRoll.getSingleDiceValue(1) % 2 == 1;
                        Assert.Equal((back ? "-" : "") + DiceRoll.getSingleDiceValue(0), mysteryMove);
                        wentBack |= back;
                        wentOn |= !back;
                    }
                    Assert.True(wentBack && wentOn);
                });
            }
            finally
            {
                endGame();
            }
        }

        [Fact]
        public void arrowStickGoesOnForThreeOrLessElseTurns()
        {
            GameHost.instance.toTitle();
            try
            {
                IPlayerData player = host.read(() => newGame(1)[0]);
                WorldMapBoardSpace arrow = host.read(() => BoardSpacesHashMap.getSpaceAt(23, 18));
                HashSet<int> rolled = new HashSet<int>();
                // The arrow stick's own roll decides: 1 to 3 leaves the arrow, 4 to 6 turns it.
                // The turns repeat, up to 100 of them, until all six totals are seen, which the
                // final assert requires.
                for (int i = 0; i < 100 && rolled.Count < 6; i++)
                {
                    host.run(() =>
                    {
                        Direction before = arrow.forwardDirection;
                        move(player, 22, 18, 2);
                        rolled.Add(DiceRoll.getDiceTotal());
                        Assert.Equal(DiceRoll.getDiceTotal() <= 3, arrow.forwardDirection == before);
                        // Two spaces on: up the main path, or right into the loop.
                        Assert.Equal(arrow.forwardDirection == Direction.UP ? new Point(23, 16) : new Point(25, 18), player.gameData.spaceGridPt);
                    });
                }
                Assert.Equal(6, rolled.Count);
            }
            finally
            {
                endGame();
            }
        }

        [Fact]
        public void warpSwapsPlacesWithAnotherPlayer()
        {
            GameHost.instance.toTitle();
            try
            {
                host.run(() =>
                {
                    IPlayerData[] players = newGame(3);
                    Point[] others = { new Point(15, 20), new Point(23, 10) };
                    bool[] swapped = new bool[2];
                    // The warp's partner is random, so this repeats until each of the two others
                    // has been picked.
                    for (int i = 0; i < 30 && !(swapped[0] && swapped[1]); i++)
                    {
                        players[1].gameData.spaceGridPt = others[0];
                        players[2].gameData.spaceGridPt = others[1];
                        move(players[0], 21, 19, 1);
                        // Rolling 1 from (21,19) lands on the warp at (21,18). The value of with
                        // is the index into others, so players[1 + with] is the partner; the
                        // partner takes (21,18) and the other player stays. For example, with = 1
                        // sends players[2] to (21,18) and leaves players[1] at (15,20).
                        int with = Array.IndexOf(others, players[0].gameData.spaceGridPt);
                        Assert.True(with >= 0, "the warping player didn't move to another player's space");
                        Assert.Equal(new Point(21, 18), players[1 + with].gameData.spaceGridPt);
                        Assert.Equal(others[1 - with], players[2 - with].gameData.spaceGridPt);
                        swapped[with] = true;
                    }
                    Assert.True(swapped[0] && swapped[1]);
                });
            }
            finally
            {
                endGame();
            }
        }
    }
}
