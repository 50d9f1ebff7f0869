/*
 * Turns packets from peers into typed message objects and holds them until game code asks for
 * them. receiveMessage reads a message ID, then the fields that parseMessage expects for that ID,
 * from the reader that OnlineMessageManager shares, and stores the result. findMessage hands back
 * and removes the oldest stored message with a requested ID. Each case must read fields in the
 * order the sender wrote them, since nothing in the packet marks field boundaries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace AvatarParty.Network
{
    //  Base class for any messages we should respond to
    public class MessageBase
    {
        public NetworkMessageID id;
    }



    //  Board's core message implementations
    public class MessagePlayerSpace : MessageBase
    {
        public byte playerId;
        /// <summary>
        /// Read as two Int32 values, X then Y, after the one-byte player ID.
        /// </summary>
        public Point spacePt;
    }

    public class MessageDiceValue : MessageBase
    {
        public byte diceValue;
    }

    public class MessageTurnOrder : MessageBase
    {
        /// <summary>
        /// Read as an Int32; at most four player bytes follow it on the wire.
        /// </summary>
        public int numPlayers;
        public byte player1st;
        public byte player2nd;
        public byte player3rd;
        public byte player4th;
    }

    public class MessageNewQuestion : MessageBase
    {
        public int questionIndex;

        public byte answerA;
        public byte answerB;
        public byte answerX;
        public byte answerY;
    }

    public class MessageQuestionAnswer : MessageBase
    {
        public bool isCorrect;
        public byte selectedAnswer;
    }

    public class MessageWarp : MessageBase
    {
        public byte playerOne;
        public byte playerTwo;
    }



    /// <summary>
    /// Parsed messages in arrival order, filled by OnlineMessageManager.Update and drained by
    /// findMessage; reset creates a fresh instance.
    /// </summary>
    public class IncomingMessages
    {
        private List<MessageBase> messages;

        public IncomingMessages()
        {
            messages = new List<MessageBase>();
        }

        private MessageBase parseMessage(NetworkMessageID messageId)
        {
            switch (messageId)
            {
                case NetworkMessageID.DISMISS_DIALOG:
                    // Carries no payload beyond its ID.
                    return new MessageBase();

                case NetworkMessageID.SET_PLAYER_ON_PT:
                    MessagePlayerSpace movement = new MessagePlayerSpace();
                    movement.playerId = OnlineMessageManager.readByte();

                    int x = OnlineMessageManager.readInt();
                    int y = OnlineMessageManager.readInt();
                    movement.spacePt = new Point(x, y);

                    return movement;

                case NetworkMessageID.NEW_TURN_ORDER:
                    MessageTurnOrder turns = new MessageTurnOrder();
                    turns.numPlayers = OnlineMessageManager.readInt();
                    // A count of 2 reads two bytes into player1st and player2nd and leaves the
                    // later fields 0; counts above 4 still read only four bytes, and 0 or less
                    // reads none.
                    if (turns.numPlayers >= 1)
                    {
                        turns.player1st = OnlineMessageManager.readByte();
                    }
                    if (turns.numPlayers >= 2)
                    {
                        turns.player2nd = OnlineMessageManager.readByte();
                    }
                    if (turns.numPlayers >= 3)
                    {
                        turns.player3rd = OnlineMessageManager.readByte();
                    }
                    if (turns.numPlayers >= 4)
                    {
                        turns.player4th = OnlineMessageManager.readByte();
                    }
                    return turns;

                case NetworkMessageID.NEW_QUESTION:
                    MessageNewQuestion question = new MessageNewQuestion();
                    question.questionIndex = OnlineMessageManager.readInt();
                    question.answerA = OnlineMessageManager.readByte();
                    question.answerB = OnlineMessageManager.readByte();
                    question.answerX = OnlineMessageManager.readByte();
                    question.answerY = OnlineMessageManager.readByte();
                    return question;

                case NetworkMessageID.QUESTION_ANSWER:
                    MessageQuestionAnswer qAnswer = new MessageQuestionAnswer();
                    qAnswer.isCorrect = OnlineMessageManager.readBool();
                    qAnswer.selectedAnswer = OnlineMessageManager.readByte();
                    return qAnswer;

                case NetworkMessageID.WARP:
                    MessageWarp warp = new MessageWarp();
                    warp.playerOne = OnlineMessageManager.readByte();
                    warp.playerTwo = OnlineMessageManager.readByte();
                    return warp;

                // All dice messages share one layout, a single byte value; only the ID tells them
                // apart.
                case NetworkMessageID.DICE_1:
                case NetworkMessageID.DICE_2:
                case NetworkMessageID.DICE_NEW:
                case NetworkMessageID.DICE_MYST_NUM:
                case NetworkMessageID.DICE_MYST_DIR:
                case NetworkMessageID.DICE_BOOMGATE:
                case NetworkMessageID.DICE_ARROW:
                    MessageDiceValue dice = new MessageDiceValue();
                    dice.diceValue = OnlineMessageManager.readByte();
                    return dice;

                default:
                    // No parser for this message type; it is dropped.
                    return null;
            }
        }

        /// <summary>
        /// Searches from the oldest message and removes the match, so two stored messages with one
        /// ID come back from two successive calls in arrival order; returns null when none is
        /// stored.
        /// </summary>
        public MessageBase findMessage(NetworkMessageID id)
        {
            for (int i = 0; i < messages.Count; ++i)
            {
                if (messages[i].id == id)
                {
                    MessageBase foundMsg = messages[i];
                    messages.RemoveAt(i);
                    return foundMsg;
                }
            }
            return null;
        }

        /// <summary>
        /// Reads one message from the start of the packet currently in the shared reader, so it is
        /// only valid after ReceiveData has loaded a packet.
        /// </summary>
        public void receiveMessage()
        {
            NetworkMessageID id;
            MessageBase msg;
            try
            {
                id = OnlineMessageManager.readMessageID();
                msg = parseMessage(id);
            }
            catch (EndOfStreamException)
            {
                // Packet shorter than its message type requires
                return;
            }
            if (msg == null)
            {
                return;
            }
            // Set here because parseMessage fills only the payload fields.
            msg.id = id;

            messages.Add(msg);
        }

    }
}
