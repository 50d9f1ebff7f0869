/*
 * Plays the game's online flow from start to end through the shared GameHost. Each test signs a
 * LIVE gamer in on controller one with the full version on, presses buttons from the title, and
 * waits for handler states that are read by reflection. The test process plays the other console
 * by creating or joining NetworkSessions with a gamer that is signed in only while its session is
 * made. The tests cover hosting a game with a remote player, joining a picked host while the list
 * changes, nagging a guest who isn't signed in, and accepting invites. Every test ends with
 * leave() in a finally block, so the next test starts at the title with no sessions left over.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using AvatarParty.Game;
using AvatarParty.MainMenu;
using AvatarParty.Network;
using Xunit;
using static AvatarParty.Tests.GameHost;

namespace AvatarParty.Tests
{
    // The online jobs (10, 11): the game is one console, the test plays the other one in the same process.
    public class OnlineJobTests
    {
        /// <summary>
        /// All tests drive the same game instance, so anything a test leaves behind carries into
        /// the next one.
        /// </summary>
        readonly GameHost host = GameHost.instance;

        /// <summary>
        /// Returns true only once the main menu is ready and its highlighted item is the given one,
        /// so a waitFor on it lets the next press land on that item.
        /// </summary>
        static bool menuOffers(string item)
        {
            MenuObject menu = TitleScreen.menus[TitleScreen.MENUMain];
            return menuReady(menu) && menu.getSelected() == item;
        }
        /// <summary>
        /// Reads NetworkPickerHandler's joinedSession field by reflection. It stays null until the
        /// game creates or joins a session, which is why callers use ?. on it.
        /// </summary>
        static NetworkSession lobby() { return GameHost.field<NetworkSession>(typeof(NetworkPickerHandler), "joinedSession"); }

        // The other console's gamer is signed in only while its session is made, so the game's join screen never sees it.
        static SignedInGamer otherGamer(string gamertag = "OtherConsole")
        {
            // Controller four keeps this gamer apart from controller one, the game's player, and
            // from controller two, the guest in the nag test.
            SignedInGamer gamer = SignedInGamer.SignIn(PlayerIndex.Four, gamertag, true, true, false);
            SignedInGamer.SignOut(PlayerIndex.Four);
            return gamer;
        }

        // From the title, with the full version on and a LIVE gamer on controller one; undone by leave().
        void signInFullVersion()
        {
            host.toTitle();
            host.run(() =>
            {
                // leave() sets this flag back to false. With it off, "online" is not the first
                // menu item, and an invite fails as the trial case of the invite test shows.
                Guide.FullVersionForTests = true;
                SignedInGamer.SignIn(PlayerIndex.One, "Player", true, true, false);
            });
        }

        /// <summary>
        /// Runs on the game thread and accepts a null session, so a test can call it even when it
        /// failed before its session existed. Returning to the title comes last, after the gamers
        /// and sessions are gone.
        /// </summary>
        void leave(NetworkSession other)
        {
            host.run(() =>
            {
                Guide.FullVersionForTests = false;
                SignedInGamer.SignOut(PlayerIndex.One);
                other?.Dispose();
                // Disposes the game's own session so it does not stay in the next test's session
                // list; the browser test expects exactly two entries.
                lobby()?.Dispose();
            });
            host.toTitle();
        }

        [Fact]
        public void onlineGameIsHostedPlayedAndEndsWhenTheOtherConsoleLeaves()
        {
            // Starts as null so the finally block can run before any join has happened.
            NetworkSession other = null;
            try
            {
                signInFullVersion();
                host.press(Buttons.Start);
                Assert.True(host.waitFor(() => menuOffers("online"), 100)); // "Online Game" comes first when not in trial
                host.press(Buttons.A);
                Assert.True(host.waitFor(() => GameFlowHandler.currentState == GameFlowHandler.State.PLAYER_JOIN, 100));
                host.press(Buttons.Start);                                // signed in and allowed online: no nag
                Assert.True(host.waitFor(() => state(typeof(NetworkPickerHandler)) == "SHOW_SESSIONS", 300));
                host.press(Buttons.X);                                    // create
                // Waiting on IsHost as well as IN_CHAT confirms that X created a session rather
                // than joined one.
                Assert.True(host.waitFor(() => state(typeof(NetworkPickerHandler)) == "IN_CHAT" && lobby().IsHost, 100));
                host.press(Buttons.Start);                                // alone in the lobby: no start
                // The state is read straight after the press because the game is expected to stay
                // in the picker.
                Assert.Equal(GameFlowHandler.State.NETWORK_PICKER, host.read(() => GameFlowHandler.currentState));

                other = host.read(() =>
                {
                    SignedInGamer gamer = otherGamer();
                    // The session is found and joined on the game thread. Last() picks the game's
                    // session over any others listed.
                    return NetworkSession.Join(NetworkSession.Find(NetworkSessionType.PlayerMatch, new[] { gamer }, null).Last()); // the newest: the game's
                });
                Assert.True(host.waitFor(() => lobby().AllGamers.Count == 2, 60));
                host.press(Buttons.Start);                                // the host starts the game
                Assert.True(host.waitFor(() => GameFlowHandler.currentState == GameFlowHandler.State.IN_GAME, 100));
                // The local player comes first and the joined console second.
                Assert.Equal(new[] { PlayerType.LOCAL, PlayerType.REMOTE },
                    host.read(() => PlayersData.players.ConvertAll(p => p.getPlayerType()).ToArray()));

                // The second integer read is asserted to be 2, the number of players in this game.
                PacketReader packet = new PacketReader();                 // the host's turn order reached the other console
                NetworkGamer sender = null;
                // The sender's gamertag "Player" shows the packet came from the game's own gamer
                // on controller one.
                host.run(() => other.LocalGamers[0].ReceiveData(packet, out sender));
                Assert.Equal("Player", sender.Gamertag);
                Assert.Equal(NetworkMessageID.NEW_TURN_ORDER, (NetworkMessageID)packet.ReadInt32());
                Assert.Equal(2, packet.ReadInt32());

                // Disposing the other console's session is what moves BoardGameLogic into
                // DISCONNECTED.
                host.run(() => other.Dispose());
                Assert.True(host.waitFor(() => state(typeof(BoardGameLogic)) == "DISCONNECTED", 60));
                // Peeks at the first string queued in UIDialogBox, which is the message shown to
                // the player.
                Assert.StartsWith("You have been disconnected",
                    host.read(() => GameHost.field<Queue<string>>(typeof(UIDialogBox), "stringsList").Peek()));
                host.press(Buttons.A);
                // A dismisses the dialog and goes back to the title's PRESS_START state.
                Assert.True(host.waitFor(() => GameFlowHandler.currentState == GameFlowHandler.State.MAIN_MENU && state(typeof(TitleScreen)) == "PRESS_START", 200));
            }
            finally
            {
                leave(other);
            }
        }

        // A refresh that moves the picked host up the list as A is pressed still joins that host; the host leaving
        // as START is pressed in its lobby shows the disconnection.
        [Fact]
        public void browserJoinsThePickedHostAndItsLobbyEndsWhenTheHostLeaves()
        {
            // "gone" is listed first and "picked" second; both are hosted by the other console
            // under different gamertags.
            NetworkSession gone = null, picked = null;
            try
            {
                signInFullVersion();
                host.run(() =>
                {
                    gone = NetworkSession.Create(NetworkSessionType.PlayerMatch, new[] { otherGamer() }, 4, 0, null);
                    picked = NetworkSession.Create(NetworkSessionType.PlayerMatch, new[] { otherGamer("Picked") }, 4, 0, null);
                });
                host.press(Buttons.Start);
                Assert.True(host.waitFor(() => menuOffers("online"), 100));
                host.press(Buttons.A);
                Assert.True(host.waitFor(() => GameFlowHandler.currentState == GameFlowHandler.State.PLAYER_JOIN, 100));
                host.press(Buttons.Start);
                Assert.True(host.waitFor(() => state(typeof(NetworkPickerHandler)) == "SHOW_SESSIONS", 300));
                // The list must show exactly these two sessions before the selection moves.
                Assert.Equal(2, host.read(() => field<IList>(typeof(NetworkPickerHandler), "sessionList").Count));
                // Moves the selection from the first entry to the second one, the picked host.
                host.press(Buttons.DPadDown);

                host.hold(Buttons.A);
                // On the frame that A reads as pressed, the first host leaves and its entry is
                // removed under the handler's own lock, as a refresh would do. The picked host
                // then sits at index 0 while the selection was on index 1.
                Assert.True(host.atFrame(() => ControllerHandler.players[0].getIsAPressed(), () =>
                {
                    gone.Dispose();
                    lock (field<object>(typeof(NetworkPickerHandler), "sessionListLock"))
                    {
                        IList sessionList = field<IList>(typeof(NetworkPickerHandler), "sessionList");
                        // The count check keeps this from removing a second entry if a real
                        // refresh already dropped the gone session.
                        if (sessionList.Count == 2)
                            sessionList.RemoveAt(0);                      // what the refresh finds now
                    }
                }));
                // Releases every button so A is not seen as held on later frames.
                host.hold(0);
                Assert.True(host.waitFor(() => state(typeof(NetworkPickerHandler)) == "IN_CHAT", 100));
                // The lobby holds the picked host and the game's player, not the gone host.
                Assert.Equal("Picked Player", host.read(() => string.Join(" ", lobby().AllGamers.Select(g => g.Gamertag))));

                host.hold(Buttons.Start);
                // The host leaves on the same frame that Start is read in its lobby, so starting
                // and the disconnection meet.
                Assert.True(host.atFrame(() => ControllerHandler.players[0].getIsStartPressed(), () => picked.Dispose()));
                host.hold(0);
                Assert.True(host.waitFor(() => state(typeof(NetworkPickerHandler)) == "JOIN_ERROR", 100));
                Assert.Equal("You were disconnected from this session.", host.read(() => field<string>(typeof(NetworkPickerHandler), "joinError")));
            }
            finally
            {
                // Disposes "gone" again in case the test failed before the A frame disposed it.
                host.run(() => gone?.Dispose());
                leave(picked);
            }
        }

        // Going online, a joined player who can't (here a guest, not signed in) is nagged; its B drops it out and the rest go on.
        [Fact]
        public void onlineJoinNagsAGuestUntilItDropsOut()
        {
            try
            {
                signInFullVersion();
                host.press(Buttons.Start);
                Assert.True(host.waitFor(() => menuOffers("online"), 100));
                host.press(Buttons.A);
                Assert.True(host.waitFor(() => GameFlowHandler.currentState == GameFlowHandler.State.PLAYER_JOIN, 100));
                // Controller two joins as a guest that has no signed-in gamer.
                host.press(PlayerIndex.Two, Buttons.A);
                host.press(Buttons.Start);
                // Read right after Start, with no wait: the nag is expected at once.
                Assert.Equal("SIGNIN_NAG", host.read(() => state(typeof(PlayerSigninHandler))));
                Assert.Equal("You must be signed in to play online sessions.", host.read(() => field<string>(typeof(PlayerSigninHandler), "onlineStragglerError")));
                // B on controller two drops only the guest, and the game goes on to the picker.
                host.press(PlayerIndex.Two, Buttons.B);
                Assert.True(host.waitFor(() => GameFlowHandler.currentState == GameFlowHandler.State.NETWORK_PICKER, 20));
            }
            finally
            {
                // No session was made here, so only the sign-in and the flag are undone.
                leave(null);
            }
        }

        // A trial game can't join an invite over LIVE: it gets the same error as for a session that is gone.
        [Theory]
        [InlineData("open")]
        [InlineData("gone")]
        [InlineData("trial")]
        public void acceptedInviteJoinsTheInvitingSessionOrSaysItIsGone(string invite)
        {
            NetworkSession inviter = null;
            try
            {
                signInFullVersion();
                host.run(() =>
                {
                    // The invite is delivered to the gamer on controller one before the game
                    // reaches the join flow.
                    inviter = NetworkSession.Create(NetworkSessionType.PlayerMatch, new[] { otherGamer() }, 4, 0, null);
                    NetworkSession.DeliverInvite(inviter, Gamer.SignedInGamers[PlayerIndex.One]);
                    // In the "gone" case the session ends before the invite is used, so the game
                    // has nothing to join.
                    if (invite == "gone")
                        inviter.Dispose();
                    // The "trial" case turns the full version off after signing in and keeps the
                    // session open.
                    Guide.FullVersionForTests = invite != "trial";
                });
                host.press(Buttons.Start);                                // title -> join flow
                Assert.True(host.waitFor(() => GameFlowHandler.currentState == GameFlowHandler.State.PLAYER_JOIN, 100));
                host.press(Buttons.Start);
                // The "gone" and "trial" cases expect the same JOIN_ERROR text.
                if (invite != "open")
                {
                    Assert.True(host.waitFor(() => state(typeof(NetworkPickerHandler)) == "JOIN_ERROR", 100));
                    Assert.StartsWith("The session you were invited to is no longer", host.read(() => GameHost.field<string>(typeof(NetworkPickerHandler), "joinError")));
                }
                else
                {
                    Assert.True(host.waitFor(() => state(typeof(NetworkPickerHandler)) == "IN_CHAT", 100));
                    // The game's player joined the inviting session: its host comes first, then
                    // the game's gamer.
                    Assert.Equal("OtherConsole Player", host.read(() => string.Join(" ", lobby().AllGamers.Select(g => g.Gamertag))));
                }
            }
            finally
            {
                leave(inviter);
            }
        }
    }
}
