/*
 * Plays the game through the shared GameHost as a player would: each test presses buttons on the
 * virtual controllers and waits, frame by frame, for states it reads by reflection from the game's
 * static fields. Reads go through host.read or waitFor, so they happen on the game's thread
 * between frames. The static helpers at the end are meant to be called inside those lambdas. Every
 * test begins at the title, directly or through the helpers, and the longer tests return there in
 * a finally block.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using AvatarParty.Audio;
using AvatarParty.BoardSpace;
using AvatarParty.Game;
using AvatarParty.MainMenu;
using AvatarParty.Network;
using Xunit;
using static AvatarParty.Tests.GameHost;

namespace AvatarParty.Tests
{
    // One test per job of JOBS.md (1 to 9), played through the controller stand-in as a player plays them.
    public class JobTests
    {
        /// <summary>
        /// The one game of the test process, shared by every test class; its state carries over
        /// from test to test, which is why each test first brings it back to the title.
        /// </summary>
        readonly GameHost host = GameHost.instance;

        [Fact]
        public void startShowsTheTitleWithItsMusicAndWalkingAvatars()
        {
            host.toTitle();
            // Game.Instance is not public, so it is read by reflection on the game's thread to
            // reach the graphics device the game created.
            PresentationParameters screen = host.read(() => ((Microsoft.Xna.Framework.Game)typeof(Microsoft.Xna.Framework.Game)
                .GetProperty("Instance", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).GraphicsDevice.PresentationParameters);
            Assert.Equal((1280, 720), (screen.BackBufferWidth, screen.BackBufferHeight));
            Assert.Equal("music-titlescreen", host.read(() => GameHost.field<Cue>(typeof(MusicHandler), "backgroundSong")?.Name));

            // Each avatar on screen: where it walks, and how far through its run cycle.
            Func<double[]> avatars = () => GameHost.field<IList>(typeof(TitleScreen), "avatars").Cast<object>().Where(a => (bool)get(a, "doDraw"))
                .SelectMany(a => new double[] { (float)get(a, "Xposition"),
                    ((IEnumerable)get(get(a, "avatar"), "animationQueue")).Cast<IAvatarAnimation>().First().CurrentPosition.TotalSeconds }).ToArray();
            // The array holds two numbers per drawn avatar, its X position then its animation
            // time, so a length above zero means at least one avatar is on screen; up to 200
            // frames are allowed for the first to appear.
            Assert.True(host.waitFor(() => avatars().Length > 0, 200));
            double[] before = host.read(avatars);
            // Three frames later every number must have changed: with two avatars, before [x1, t1,
            // x2, t2] against after, all four pairs must differ, so each avatar both moved and
            // advanced its run cycle.
            host.frames(3);
            double[] after = host.read(avatars);
            // Values are compared by index, so the test expects the same avatars drawn in the same
            // order in both reads.
            for (int i = 0; i < before.Length; i++)
                Assert.NotEqual(before[i], after[i]);
        }

        [Fact]
        public void mainMenuMovesTheSelectionAndGoesBack()
        {
            host.toTitle();
            host.press(Buttons.Start);
            // Start on "Press START" opens the main menu, and the menu must also be interactive
            // before presses are made.
            Assert.True(host.waitFor(() => titleIs("MENU") && menuReady(TitleScreen.MENUMain), 100));
            Assert.Equal(new[] { "play", "how", "cred", "exit" }, host.read(() => Enumerable.Range(0, 4).Select(i => TitleScreen.menus[TitleScreen.MENUMain].itemIDAt(i)).ToArray()));
            // diceShown is the selected index plus one, so the first item, "play", shows 1.
            Assert.Equal(1, diceShown());
            host.press(Buttons.DPadDown);
            Assert.Equal(2, diceShown());
            // From index 1, two Ups go to 0 and then wrap to the last item, index 3, which shows
            // 4.
            host.press(Buttons.DPadUp);
            host.press(Buttons.DPadUp);
            Assert.Equal(4, diceShown());
            host.press(Buttons.B);
            Assert.True(host.waitFor(() => titleIs("PRESS_START"), 20));
        }

        [Fact]
        public void howToPlayAndCreditsShowTheirTextAndReturnToTheMenu()
        {
            host.toTitle();
            host.press(Buttons.Start);
            // Each tuple gives how many Downs reach the item, the start of the text it opens and
            // the button that closes it: one Down reaches "how", two reach "cred", and credits are
            // closed once with B and once with Start.
            foreach (var (downs, text, button) in new[] { (1, "Every turn, you are asked", Buttons.A), (2, "Design and Programming", Buttons.B), (2, "Design and Programming", Buttons.Start) })
            {
                Assert.True(host.waitFor(() => menuReady(TitleScreen.MENUMain), 100));
                // Downs are counted from the first item on every pass, so the test expects the
                // selection back on "play" when a message closes.
                for (int i = 0; i < downs; i++)
                    host.press(Buttons.DPadDown);
                host.press(Buttons.A);
                // Both texts are shown through the same message state, with the text held in the
                // onlineError field.
                Assert.True(host.waitFor(() => titleIs("CANT_GO_ONLINE_MESSAGE"), 20));
                Assert.StartsWith(text, host.read(() => GameHost.field<string>(typeof(TitleScreen), "onlineError")));
                host.press(button);
                Assert.True(host.waitFor(() => titleIs("MENU"), 20));
                // Closing the message clears onlineError to null.
                Assert.Null(host.read(() => GameHost.field<string>(typeof(TitleScreen), "onlineError")));
            }
        }

        [Fact]
        public void exitShowsTheQuitAdThenClosesTheProgram()
        {
            host.toTitle();
            host.press(Buttons.Start);
            Assert.True(host.waitFor(() => menuReady(TitleScreen.MENUMain), 100));
            // Up from "play" wraps to "exit".
            host.press(Buttons.DPadUp);
            // The probe counts exit requests instead of closing the game, so the count taken
            // before A tells a new request apart from earlier tests' ones.
            int exits = host.exitRequests;
            host.press(Buttons.A);
            Assert.True(host.waitFor(() => titleIs("QUIT_AD"), 20));
            // quitAdToShow picks which ad is shown; any of indices 0 to 2 is accepted.
            Assert.InRange(host.read(() => GameHost.field<int>(typeof(TitleScreen), "quitAdToShow")), 0, 2);
            // Ten frames without input must not close the program: the ad waits for a press.
            host.frames(10);
            Assert.Equal(exits, host.exitRequests);
            host.press(Buttons.A);
            Assert.True(host.waitFor(() => host.exitRequests > exits, 20));
            // The game keeps running after the counted request, so it is brought back to the title
            // for the tests that follow.
            host.toTitle();
        }

        [Fact]
        public void playShowsTheTrialPanelAndBGoesBack()
        {
            toTrialPanel();
            Assert.Equal(new[] { "trial", "buy" }, host.read(() => new[] { TitleScreen.menus[TitleScreen.MENUTrialMsg].itemIDAt(0), TitleScreen.menus[TitleScreen.MENUTrialMsg].itemIDAt(1) }));
            host.press(Buttons.B);
            // B leaves the panel, and the main menu must take input again.
            Assert.True(host.waitFor(() => titleIs("MENU") && menuReady(TitleScreen.MENUMain), 100));
        }

        [Fact]
        public void buyNowReportsTheErrorAndStaysInTrial()
        {
            toTrialPanel();
            // Down moves from "trial" to "buy".
            host.press(Buttons.DPadDown);
            TextWriter console = Console.Out;
            StringWriter guide = new StringWriter();
            Console.SetOut(guide);
            try
            {
                host.press(Buttons.A);
                // The purchaser reaches DONE and the panel is interactive again before the output
                // is checked.
                Assert.True(host.waitFor(() => state(typeof(AvatarParty.Misc.TrialPurchaser)) == "DONE" && menuReady(TitleScreen.MENUTrialMsg), 100));
            }
            finally
            {
                // Restored in finally, so a failed wait does not leave later tests writing into
                // this StringWriter.
                Console.SetOut(console);
            }
            Assert.Contains("\"Purchase Error\": You need to be signed in to purchase content.", guide.ToString());
            // The failed purchase leaves the title on the trial panel and the game still in trial
            // mode.
            Assert.Equal("SHOW_TRIAL", host.read(() => state(typeof(TitleScreen))));
            Assert.True(Guide.IsTrialMode);
        }

        [Fact]
        public void playerJoinTakesPlayersAndComputersIntoTheGame()
        {
            toJoinScreen();
            try
            {
                // Only controller one, which came through the menus, starts joined; joined reads
                // isJoined from each of the four slots.
                Assert.Equal(new[] { true, false, false, false }, joined());
                // A on controller two joins it, and B takes it out again.
                host.press(PlayerIndex.Two, Buttons.A);
                Assert.Equal(new[] { true, true, false, false }, joined());
                host.press(PlayerIndex.Two, Buttons.B);
                Assert.Equal(new[] { true, false, false, false }, joined());
                host.press(PlayerIndex.Two, Buttons.A);
                host.press(Buttons.Start);
                Assert.True(host.waitFor(() => state(typeof(PlayerSigninHandler)) == "COMPUTER_SELECT", 20));
                Assert.Equal(0, computers());
                // From 0, Left gives 2 and Right from 2 gives 0, so the count wraps both ways; one
                // more Right gives 1.
                host.press(Buttons.DPadLeft);
                Assert.Equal(2, computers());
                host.press(Buttons.DPadRight);
                Assert.Equal(0, computers());
                host.press(Buttons.DPadRight);
                Assert.Equal(1, computers());
                // The flow is already fading when read four frames after A, and reaches the game
                // within 100 frames.
                host.press(Buttons.A);
                Assert.Equal(GameFlowHandler.State.FADE_TO_GAME, host.read(() => GameFlowHandler.currentState));
                Assert.True(host.waitFor(() => GameFlowHandler.currentState == GameFlowHandler.State.IN_GAME, 100));
                Assert.Equal(new[] { "LOCAL Player 1", "LOCAL Player 2", "CPU Computer" },
                    host.read(() => PlayersData.players.Select(p => p.getPlayerType() + " " + p.getGamertag()).ToArray()));

                // Four players leave no room for a computer: START goes straight into the game, without the last one's computer.
                host.toTitle();
                toJoinScreen();
                // Controllers two to four join, filling every slot.
                foreach (PlayerIndex i in new[] { PlayerIndex.Two, PlayerIndex.Three, PlayerIndex.Four })
                    host.press(i, Buttons.A);
                host.press(Buttons.Start);
                Assert.True(host.waitFor(() => GameFlowHandler.currentState == GameFlowHandler.State.IN_GAME, 100));
                Assert.Equal(new[] { "LOCAL", "LOCAL", "LOCAL", "LOCAL" }, host.read(() => PlayersData.players.Select(p => p.getPlayerType().ToString()).ToArray()));
            }
            finally
            {
                // Back to the title even when an assertion fails mid-game, so the next test starts
                // from a known screen.
                host.toTitle();
            }
        }

        [Fact]
        public void offlineGameOnVolcanoTrenchPlaysToTheGameSummary()
        {
            startOfflineGame();
            try
            {
                IPlayerData me = host.read(() => PlayersData.players.First(p => p.getPlayerType() == PlayerType.LOCAL));
                Point start = host.read(() => BoardSpacesHashMap.getStartPoint());
                // The turn summary first shows each player's distance to the finish, which must
                // match the board's count from the start point.
                Assert.True(host.waitFor(() => state(typeof(TurnSummary)) == "DISPLAY_DISTANCE_TO_FIN", 400));
                Assert.Equal(host.read(() => BoardSpacesHashMap.getSpacesToFinish(start).ToString()), host.read(() => me.gameData.spacesToGoString));
                // The player is moved only once the turn order is on screen.
                Assert.True(host.waitFor(() => state(typeof(TurnSummary)) == "DISPLAY_TURN_ORDER", 400));

                // Player 1 two steps before the finish, to win with any roll; the computer plays from the start.
                host.run(() =>
                {
                    // Starting at the finish, each pass follows the space's backDirection one
                    // step; getNewPosition writes X and Y back through ref, so two passes end two
                    // spaces before the finish.
                    Point nearFinish = BoardSpacesHashMap.getFinishPoint();
                    for (int i = 0; i < 2; i++)
                        BoardSpacesHashMap.getNewPosition(BoardSpacesHashMap.getSpaceAt(nearFinish.X, nearFinish.Y).backDirection, ref nearFinish.X, ref nearFinish.Y);
                    me.gameData.spaceGridPt = nearFinish;
                });
                // The computer may take its turn first, so up to 5000 frames are allowed for
                // Player 1's turn intro.
                Assert.True(host.waitFor(() => boardIs("TURN_INTRO") && BoardGameLogic.getCurrentPlayer() == me, 5000));
                Point before = host.read(() => me.gameData.spaceGridPt);
                // The exact turn string, line break and padding included.
                Assert.Equal("Player 1's\n                         turn", host.read(() => GameHost.field<string>(typeof(YourTurnDisplayBox), "turnString")));
                Assert.True(host.waitFor(() => state(typeof(YourTurnDisplayBox)) == "WAIT_INPUT", 200));
                host.press(Buttons.A);
                Assert.True(host.waitFor(() => boardIs("TRIVIA_Q"), 200));
                // A answers the question with the answer on that button, and the answer is showing
                // at once.
                host.press(Buttons.A);
                Assert.Equal("SHOWING_ANSWER", host.read(() => state(typeof(TriviaQuestion))));
                // A correct answer earns two dice and a wrong one a single die; DiceRoll must then
                // hold that many.
                int dice = host.read(() => TriviaQuestion.isAnsweredCorrectly()) ? 2 : 1;
                Assert.True(host.waitFor(() => state(typeof(TriviaQuestion)) == "SHOWING_FOLLOWUP_DIALOG", 200));
                host.press(Buttons.A);
                Assert.True(host.waitFor(() => boardIs("DICE_ROLL"), 20));
                Assert.Equal(dice, host.read(() => GameHost.field<IList>(typeof(DiceRoll), "dice").Count));
                // One press of A for each die.
                for (int i = 0; i < dice; i++)
                    host.press(Buttons.A);
                // The move is done once the player's point differs from where the turn began.
                Assert.True(host.waitFor(() => me.gameData.spaceGridPt != before, 300));

                // From here the game plays on, with A pressed for the local player, until the end
                // overlay.
                play(() => boardIs("END_GAME_OVERLAY"));
                Assert.True(host.waitFor(() => boardIs("END_GAME_SUMMARY") && state(typeof(TurnSummary)) == "DISPLAY_GAME_END", 1000));
                Assert.Equal("Game summary", host.read(() => GameHost.field<string>(typeof(TurnSummary), "turnCounterString")));
                // sortedPlayers holds one entry per player with a player field, whose spacesToGo
                // gives each placing's distance.
                int[] placings = host.read(() => GameHost.field<IList>(typeof(TurnSummary), "sortedPlayers").Cast<object>()
                    .Select(s => ((IPlayerData)get(s, "player")).gameData.spacesToGo).ToArray());
                // The winner stands at the finish with 0 to go; the computer, which played from
                // the start point, does not.
                Assert.Equal(0, placings[0]);
                Assert.True(placings[1] > 0);
                Assert.True(host.waitFor(() => state(typeof(TurnSummary)) == "GAME_END_MSG", 1000));
                host.press(Buttons.A);
                // A on the end message takes the game back to the title.
                Assert.True(host.waitFor(() => GameFlowHandler.currentState == GameFlowHandler.State.MAIN_MENU && titleIs("PRESS_START"), 100));
            }
            finally
            {
                host.toTitle();
            }
        }

        [Fact]
        public void pauseContinuesOrExitsToTheTitle()
        {
            startOfflineGame();
            try
            {
                // The pause is ready when the paused button handler is set and the pause menu
                // takes input.
                Func<bool> pauseReady = () => BoardGameLogic.pausedButtonHandler != null && GameHost.menuReady(GameHost.field<MenuObject>(typeof(BoardGameLogic), "pauseMenu"));
                host.press(Buttons.Start);
                Assert.True(host.waitFor(pauseReady, 50));
                // A on the first item continues: the handler is cleared and the game stays in
                // play.
                host.press(Buttons.A);
                Assert.Null(host.read(() => BoardGameLogic.pausedButtonHandler));
                Assert.Equal(GameFlowHandler.State.IN_GAME, host.read(() => GameFlowHandler.currentState));
                host.press(Buttons.Start);
                Assert.True(host.waitFor(pauseReady, 50));
                // Down then A picks the second item, which leaves for "Press START".
                host.press(Buttons.DPadDown);
                host.press(Buttons.A);
                Assert.True(host.waitFor(() => GameFlowHandler.currentState == GameFlowHandler.State.MAIN_MENU && titleIs("PRESS_START"), 100));
            }
            finally
            {
                host.toTitle();
            }
        }

        /* The player's way through the menus */

        void toTrialPanel()
        {
            // Title, Start for the main menu, then A on "play" opens the trial panel.
            host.toTitle();
            host.press(Buttons.Start);
            Assert.True(host.waitFor(() => menuReady(TitleScreen.MENUMain), 100));
            host.press(Buttons.A);
            Assert.True(host.waitFor(() => titleIs("SHOW_TRIAL") && menuReady(TitleScreen.MENUTrialMsg), 100));
        }

        void toJoinScreen()
        {
            // A on the panel's first item, "trial", opens player join.
            toTrialPanel();
            host.press(Buttons.A);
            Assert.True(host.waitFor(() => GameFlowHandler.currentState == GameFlowHandler.State.PLAYER_JOIN && state(typeof(PlayerSigninHandler)) == "PLAYER_JOIN", 100));
        }

        // One player and one computer player, into the game.
        void startOfflineGame()
        {
            toJoinScreen();
            // START with controller one alone goes to computer select, and A accepts the count
            // shown there.
            host.press(Buttons.Start);
            host.press(Buttons.A);
            Assert.True(host.waitFor(() => GameFlowHandler.currentState == GameFlowHandler.State.IN_GAME, 100));
        }

        // Plays on, pressing A whenever the local player's turn waits for it, until the condition holds.
        void play(Func<bool> until)
        {
            // At most 2000 rounds, each of at least five frames, before the test gives up.
            for (int i = 0; i < 2000; i++)
            {
                if (host.read(until))
                    return;
                bool waiting = host.read(() =>
                {
                    IPlayerData p = BoardGameLogic.getCurrentPlayer();
                    // A is pressed only on the local player's turn, outside its end-of-turn
                    // summary, while the turn box, a question, an open dialog or a rolling die
                    // waits; otherwise five frames pass for the computer or for animations.
                    return p != null && p.getPlayerType() == PlayerType.LOCAL && !boardIs("END_TURN_SUMMARY") &&
                        (state(typeof(YourTurnDisplayBox)) == "WAIT_INPUT" || state(typeof(TriviaQuestion)) == "SHOWING_Q" ||
                         !UIDialogBox.isDone() || state(typeof(DiceRoll)) == "ROLLING");
                });
                if (waiting)
                    host.press(Buttons.A);
                else
                    host.frames(5);
            }
            Assert.Fail("The game never got there");
        }

        /* What the game shows (read on the game's thread) */

        static bool titleIs(string s) { return state(typeof(TitleScreen)) == s; }

        static bool boardIs(string s) { return state(typeof(BoardGameLogic)) == s; }

        /// <summary>
        /// Takes a menu's index in TitleScreen.menus, such as MENUMain.
        /// </summary>
        static bool menuReady(int menu)
        {
            return GameHost.menuReady(TitleScreen.menus[menu]);
        }

        // The number on the dice beside the main menu.
        int diceShown()
        {
            // selectedIndex is zero-based, so the first item shows 1.
            return host.read(() => (int)get(TitleScreen.menus[TitleScreen.MENUMain], "selectedIndex") + 1);
        }

        bool[] joined()
        {
            return host.read(() => GameHost.field<Array>(typeof(PlayerSigninHandler), "joinedGamers").Cast<object>().Select(g => (bool)get(g, "isJoined")).ToArray());
        }

        int computers()
        {
            // The count is kept as the text shown on screen, so it is parsed back to a number.
            return host.read(() => int.Parse(GameHost.field<string>(typeof(PlayerSigninHandler), "currentComPlayersString")));
        }

        static object get(object o, string name)
        {
            // Walks up the base types because GetField on a derived type does not return private
            // fields declared in a base class.
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f != null)
                    return f.GetValue(o);
            }
            // No type in the chain declares the field.
            throw new MissingFieldException(o.GetType().Name, name);
        }
    }
}
