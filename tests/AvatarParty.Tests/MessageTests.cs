using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using AvatarParty.Game;
using AvatarParty.Network;
using Xunit;

namespace AvatarParty.Tests
{
    public class MessageTests
    {
        readonly GameHost host = GameHost.instance;

        // Two consoles in one session of the Net stand-in: the game's OnlineMessageManager runs the host's side,
        // and the test sends the guest's packets. Use on the game's thread, inside host.run.
        class TwoConsoles
        {
            /// <summary>
            /// hostSession is handed to the game's manager; guestSession is the test's side, from
            /// which packets are sent.
            /// </summary>
            public readonly NetworkSession hostSession, guestSession;

            public TwoConsoles()
            {
                SignedInGamer hostGamer = SignedInGamer.SignIn(PlayerIndex.One, "RulesHost", true, true, true);
                SignedInGamer guestGamer = SignedInGamer.SignIn(PlayerIndex.Two, "RulesGuest", true, true, true);
                // A system-link session for up to four gamers, hosted by the first signed-in
                // gamer.
                hostSession = NetworkSession.Create(NetworkSessionType.SystemLink, new[] { hostGamer }, 4, 0, null);
                // The guest finds the host's session by its gamertag and joins it.
                guestSession = NetworkSession.Join(NetworkSession.Find(NetworkSessionType.SystemLink, new[] { guestGamer }, null)
                    .First(s => s.HostGamertag == "RulesHost"));
                // Points the manager at the host session; the first Update runs before any test
                // packet is sent.
                OnlineMessageManager.reset(hostSession);
                OnlineMessageManager.Update();
            }

            // One packet from the guest, received by the host as its game loop receives it.
            public void send(params object[] data)
            {
                PacketWriter writer = new PacketWriter();
                foreach (object item in data)
                {
                    // Each item is written by its runtime type: a message ID as an int, ints,
                    // bytes, and a bool for anything else, where the cast throws for any other
                    // type.
                    if (item is NetworkMessageID) writer.Write((int)item);
                    else if (item is int) writer.Write((int)item);
                    else if (item is byte) writer.Write((byte)item);
                    else writer.Write((bool)item);
                }
                // Reliable and in order, so packets reach the host in the order they are sent.
                guestSession.LocalGamers[0].SendData(writer, SendDataOptions.ReliableInOrder);
                // Update lets the host's manager read the packet now, as its game loop would.
                OnlineMessageManager.Update();
            }
        }

        // Runs the test on the game's thread with two consoles; then ends the session and signs the gamers out.
        void withConsoles(Action<TwoConsoles> test)
        {
            host.toTitle();
            // Stays null if building the consoles throws, so cleanup disposes only a session that
            // exists.
            TwoConsoles consoles = null;
            try
            {
                host.run(() =>
                {
                    consoles = new TwoConsoles();
                    test(consoles);
                });
            }
            finally
            {
                host.run(() =>
                {
                    if (consoles != null)
                        consoles.guestSession.Dispose();
                    OnlineMessageManager.reset(null);
                    SignedInGamer.SignOut(PlayerIndex.One);
                    SignedInGamer.SignOut(PlayerIndex.Two);
                    // A test may add a remote player to the lists, so both are reset.
                    BoardGameLogic.playersQueueReset();
                    PlayersData.reset();
                });
                host.toTitle();
            }
        }

        [Fact]
        public void eachMessageIsReadFromItsPacket()
        {
            withConsoles(consoles =>
            {
                // ID, player byte 3, then X 14 and Y 19 as ints, read back as a Point.
                consoles.send(NetworkMessageID.SET_PLAYER_ON_PT, (byte)3, 14, 19);
                // Three players, so three bytes follow; player4th is left 0.
                consoles.send(NetworkMessageID.NEW_TURN_ORDER, 3, (byte)7, (byte)5, (byte)6);
                // The question index as an int, then the four answer bytes.
                consoles.send(NetworkMessageID.NEW_QUESTION, 496, (byte)3, (byte)2, (byte)1, (byte)0);
                consoles.send(NetworkMessageID.QUESTION_ANSWER, true, (byte)2);
                consoles.send(NetworkMessageID.WARP, (byte)4, (byte)9);
                consoles.send(NetworkMessageID.DISMISS_DIALOG);
                // Each dice message carries its own ID value, so each can be told apart when
                // found.
                for (NetworkMessageID dice = NetworkMessageID.DICE_1; dice <= NetworkMessageID.DICE_ARROW; dice++)
                    consoles.send(dice, (byte)dice);
                // A second DICE_1 with 6 queues behind the first.
                consoles.send(NetworkMessageID.DICE_1, (byte)6);

                MessagePlayerSpace space = (MessagePlayerSpace)OnlineMessageManager.findMessage(NetworkMessageID.SET_PLAYER_ON_PT);
                Assert.Equal(3, space.playerId);
                Assert.Equal(new Point(14, 19), space.spacePt);
                MessageTurnOrder order = (MessageTurnOrder)OnlineMessageManager.findMessage(NetworkMessageID.NEW_TURN_ORDER);
                Assert.Equal(new[] { 3, 7, 5, 6, 0 }, new[] { order.numPlayers, order.player1st, order.player2nd, order.player3rd, order.player4th });
                MessageNewQuestion question = (MessageNewQuestion)OnlineMessageManager.findMessage(NetworkMessageID.NEW_QUESTION);
                Assert.Equal(new[] { 496, 3, 2, 1, 0 }, new[] { question.questionIndex, question.answerA, question.answerB, question.answerX, question.answerY });
                MessageQuestionAnswer answer = (MessageQuestionAnswer)OnlineMessageManager.findMessage(NetworkMessageID.QUESTION_ANSWER);
                Assert.True(answer.isCorrect);
                Assert.Equal(2, answer.selectedAnswer);
                MessageWarp warp = (MessageWarp)OnlineMessageManager.findMessage(NetworkMessageID.WARP);
                Assert.Equal(new byte[] { 4, 9 }, new[] { warp.playerOne, warp.playerTwo });
                Assert.NotNull(OnlineMessageManager.findMessage(NetworkMessageID.DISMISS_DIALOG));
                for (NetworkMessageID dice = NetworkMessageID.DICE_1; dice <= NetworkMessageID.DICE_ARROW; dice++)
                    Assert.Equal((int)dice, ((MessageDiceValue)OnlineMessageManager.findMessage(dice)).diceValue);
                // Messages of one kind are taken in the order they came, once each.
                Assert.Equal(6, ((MessageDiceValue)OnlineMessageManager.findMessage(NetworkMessageID.DICE_1)).diceValue);
                Assert.Null(OnlineMessageManager.findMessage(NetworkMessageID.DICE_1));
            });
        }

        [Fact]
        public void packetsTooShortOrUnknownAreDropped()
        {
            withConsoles(consoles =>
            {
                // Missing the Y int.
                consoles.send(NetworkMessageID.SET_PLAYER_ON_PT, (byte)3, 14);
                // Four players announced but only two bytes follow.
                consoles.send(NetworkMessageID.NEW_TURN_ORDER, 4, (byte)7, (byte)5);
                // An ID no message kind uses.
                consoles.send((NetworkMessageID)99, 5);
                // An empty packet, with no ID at all.
                consoles.send();
                // A valid packet after the bad ones is still read.
                consoles.send(NetworkMessageID.WARP, (byte)4, (byte)9);

                Assert.Null(OnlineMessageManager.findMessage(NetworkMessageID.SET_PLAYER_ON_PT));
                Assert.Null(OnlineMessageManager.findMessage(NetworkMessageID.NEW_TURN_ORDER));
                Assert.Null(OnlineMessageManager.findMessage((NetworkMessageID)99));
                Assert.NotNull(OnlineMessageManager.findMessage(NetworkMessageID.WARP));
            });
        }

        [Fact]
        public void messagesLeftFromAnOnlineGameAreDroppedForTheNextGame()
        {
            withConsoles(consoles =>
            {
                consoles.send(NetworkMessageID.NEW_TURN_ORDER, 1, (byte)1);
                // Reset with null drops the queued turn order.
                OnlineMessageManager.reset(null);
                Assert.Null(OnlineMessageManager.findMessage(NetworkMessageID.NEW_TURN_ORDER));
            });
        }

        [Fact]
        public void aRemotePlayersQuestionIsTakenOnlyWhenValid()
        {
            withConsoles(consoles =>
            {
                // The guest as the host session sees it, wrapped as a remote player.
                IPlayerData guest = new RemotePlayerData(consoles.hostSession.AllGamers.First(g => !g.IsLocal));
                PlayersData.add(guest);
                BoardGameLogic.playersQueueReset();
                // The guest is the only player queued, so its question has to come from the
                // network.
                BoardGameLogic.playersAppendPlayer(guest.getID());
                TriviaQuestion.reset();

                int last = QList.getQuestionCount() - 1;
                // Each row breaks one rule: index below 0, index past the last, or one of the four
                // answers outside 0 to 3, as 4 or as 255 in a byte.
                int[][] invalid = { new[] { -1, 0, 1, 2, 3 }, new[] { last + 1, 0, 1, 2, 3 }, new[] { 0, 4, 1, 2, 3 },
                                    new[] { 0, 0, 4, 2, 3 }, new[] { 0, 0, 1, 4, 3 }, new[] { 0, 0, 1, 2, 255 } };
                foreach (int[] q in invalid)
                {
                    consoles.send(NetworkMessageID.NEW_QUESTION, q[0], (byte)q[1], (byte)q[2], (byte)q[3], (byte)q[4]);
                    TriviaQuestion.setNewQuestion();
                    // The invalid question is not taken, and trivia keeps waiting for a network
                    // question.
                    Assert.Equal("WAIT_FOR_NETWORK_Q", GameHost.state(typeof(TriviaQuestion)));
                }

                // A valid question at the last index with answers 3, 2, 1, 0.
                consoles.send(NetworkMessageID.NEW_QUESTION, last, (byte)3, (byte)2, (byte)1, (byte)0);
                TriviaQuestion.setNewQuestion();
                Assert.Equal("SHOWING_Q", GameHost.state(typeof(TriviaQuestion)));
                Assert.Equal(last, GameHost.field<int>(typeof(TriviaQuestion), "currentQ"));
                // The index and answers are taken as sent.
                Assert.Equal(new[] { 3, 2, 1, 0 }, GameHost.field<int[]>(typeof(TriviaQuestion), "currentAnswers"));
            });
        }
    }
}
