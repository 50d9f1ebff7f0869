/*
 * Runs one trivia question for the current player as a state machine that Update advances and Draw
 * renders. reset must come first, because it allocates the answer order and the asked-question
 * flags. Update then waits until setNewQuestion can pick a question: a local or CPU player picks
 * one and sends it over the network, and a remote player takes one from a received message. While
 * the question shows, a 12-second timer runs and the answer comes from buttons, a network message
 * or a CPU roll. setAnsweredCorrect plays sound and animation, and after the reveal a dialog
 * states the dice outcome before isDone turns true.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using AvatarParty.Network;
using AvatarParty.Misc;
using AvatarParty.Avatars;
using AvatarParty.Audio;

namespace AvatarParty.Game
{
    public static class TriviaQuestion
    {
        /// <summary>
        /// Answer time in milliseconds, which is also the full circle for the pie countdown.
        /// </summary>
        private const int QUESTION_TIME_MS = 12000;
        /// <summary>
        /// Frames of pulsing on the correct answer box. SHOWING_ANSWER waits 10 frames beyond this
        /// before the dialog appears.
        /// </summary>
        private const int REVEAL_ANIM_LENGTH = 70;

        private enum State
        {
            WAIT_FOR_NETWORK_Q,
            SHOWING_Q,
            SHOWING_ANSWER,
            SHOWING_FOLLOWUP_DIALOG,
            DONE
        }

        private static State currentState;
        /// <summary>
        /// Question number that QList.getIndexForQuestion turns into the position of its text.
        /// </summary>
        private static int currentQ;
        /// <summary>
        /// On-screen slot of the chosen answer, 0 to 3 for A, B, X and Y; it is -1 until a choice
        /// is made.
        /// </summary>
        private static int selectedAnswer;
        private static bool isCorrect;
        private static int animationFrame;
        private static float timeRemaining;
        /// <summary>
        /// Maps each on-screen slot to an answer of the question. The value 0 marks the correct
        /// answer, which is what handleLocalInput and setAnsweredCorrect test for.
        /// </summary>
        private static int[] currentAnswers = null;

        // makes sure that once a question was asked, it will not be asked again
        // until every question has been given
        private static bool[] givenQuestions = null;

        /// <summary>
        /// used to get a random question from the bank of questions
        /// </summary>
        private static int getRandomQuestion()
        {
            // A non-negative debug question skips the random choice and the asked flags.
            int debugQuestion = QList.getDebugQuestion();
            if (debugQuestion >= 0)
            {
                return debugQuestion;
            }

            // This local hides the static currentQ. If the pick was already asked, the scan moves
            // forward with wraparound to the next question that has not been asked.
            int currentQ = StaticUtilities.getRNG().Next(QList.getQuestionCount());
            if (givenQuestions != null && givenQuestions[currentQ])
            {
                int prevQ = currentQ;
                do
                {
                    currentQ = (currentQ + 1) % QList.getQuestionCount();
                } while (currentQ != prevQ && givenQuestions[currentQ]);

                // covers the unlikely, but still possible case where every question has been asked
                // in this case, just "reset" the givenQuestions array
                if (currentQ == prevQ)
                {
                    for (int i = 0; i < givenQuestions.Length; i++)
                        givenQuestions[i] = false;
                }
            }
            // When every flag was set, the original pick comes back after the flags are cleared.
            // setNewQuestion marks the returned question as asked.
            return currentQ;
        }
 
        public static void reset()
        {
            // The order and the flags are created only once, so the flags carry over across later
            // resets. The order keeps its last arrangement until it is shuffled again.
            if (currentAnswers == null)
            {
                currentAnswers = new int[QList.ANSWERS_PER_Q];
                for (int i = 0; i < currentAnswers.Length; i++)
                    currentAnswers[i] = i;
            }
            if (givenQuestions == null)
                givenQuestions = new bool[QList.getQuestionCount()];

            selectedAnswer = -1;
            animationFrame = 0;
            // Starting in WAIT_FOR_NETWORK_Q makes the next Update try setNewQuestion.
            currentState = State.WAIT_FOR_NETWORK_Q;
            isCorrect = false;
        }
        
        public static bool isDone()
        {
            return currentState == State.DONE;
        }
        
        public static bool isAnsweredCorrectly()
        {
            return isCorrect;
        }
        
        public static void setNewQuestion()
        {
            // Acts only while waiting, so each question is chosen once.
            if (currentState != State.WAIT_FOR_NETWORK_Q)
			{
                return;
			}
            
            // if there's no player, then we have to wait for network
            IPlayerData player = BoardGameLogic.getCurrentPlayer();
            if (player == null)
                return;

            switch (player.getPlayerType())
            {
                case PlayerType.LOCAL:
                case PlayerType.CPU:
                    timeRemaining = QUESTION_TIME_MS;
                    currentState = State.SHOWING_Q;
                    currentQ = getRandomQuestion();
                    // Shuffling moves the correct answer to a random slot. The message carries the
                    // question number and then one byte per slot in A, B, X, Y order.
                    StaticUtilities.fisherYatesShuffle(ref currentAnswers);

                    // send it over the network
                    OnlineMessageManager.writeMessageID(NetworkMessageID.NEW_QUESTION);
                    OnlineMessageManager.writeData(currentQ);
                    for (int i = 0; i < currentAnswers.Length; i++)
                        OnlineMessageManager.writeData((byte)currentAnswers[i]);
                    OnlineMessageManager.sendDataOverNetwork(true);
                break;
                case PlayerType.REMOTE:
                    MessageNewQuestion message = 
                        (MessageNewQuestion)OnlineMessageManager.findMessage(NetworkMessageID.NEW_QUESTION);
                    if (message == null)
                        return;

                    // Every field is range-checked before use. An invalid message leaves the state
                    // waiting.
                    if (message.questionIndex < 0 || message.questionIndex >= QList.getQuestionCount() ||
                        !isValidAnswerIndex(message.answerA) || !isValidAnswerIndex(message.answerB) ||
                        !isValidAnswerIndex(message.answerX) || !isValidAnswerIndex(message.answerY))
                        return;

                    timeRemaining = QUESTION_TIME_MS;
                    currentState = State.SHOWING_Q;
                    currentQ = message.questionIndex;
                    currentAnswers[0] = message.answerA;
                    currentAnswers[1] = message.answerB;
                    currentAnswers[2] = message.answerX;
                    currentAnswers[3] = message.answerY;
                break;
            }

            if (givenQuestions != null)
                givenQuestions[currentQ] = true;
        }

        /// <summary>
        /// Valid values index currentAnswers, from 0 to its length minus one.
        /// </summary>
        private static bool isValidAnswerIndex(int answer)
        {
            return answer >= 0 && answer < currentAnswers.Length;
        }

        private static void handleLocalInput(IPlayerData playerData)
        {
            if (timeRemaining <= 0)
            {
                // A timeout counts as wrong and leaves selectedAnswer at -1, which the byte cast
                // below sends as 255.
                setAnsweredCorrect(false, playerData.getAvatar());
            }
            else
            {
                ButtonHandler buttons = playerData.getButtons();

                // ignore the paused player if we have one
                if (BoardGameLogic.pausedButtonHandler == buttons)
                    return;

                // Buttons map to slots A 0, B 1, X 2 and Y 3, matching the layout in Draw. The
                // first pressed button in that order wins.
                if (buttons.getIsAPressed())
                {
                    selectedAnswer = 0;
                }
                else if (buttons.getIsBOrBackPressed())
                {
                    selectedAnswer = 1;
                }
                else if (buttons.getIsXPressed())
                {
                    selectedAnswer = 2;
                }
                else if (buttons.getIsYPressed())
                {
                    selectedAnswer = 3;
                }

                // didn't get a valid key, so wait until the next cycle
                if (selectedAnswer == -1)
                    return;

                // The answer is correct exactly when the chosen slot holds answer 0.
                if (currentAnswers[selectedAnswer] == 0)
                {
                    setAnsweredCorrect(true, playerData.getAvatar());
                }
                else
                {
                    setAnsweredCorrect(false, playerData.getAvatar());
                }
            }

            // Reached only after an answer is set, and the state has left SHOWING_Q by then, so
            // the result is sent once.
            OnlineMessageManager.writeMessageID(NetworkMessageID.QUESTION_ANSWER);
            OnlineMessageManager.writeData(isCorrect);
            OnlineMessageManager.writeData((byte)selectedAnswer);
            OnlineMessageManager.sendDataOverNetwork(true);
        }

        private static void handleNetworkInput(IPlayerData playerData)
        {
            MessageQuestionAnswer message =
                    (MessageQuestionAnswer)OnlineMessageManager.findMessage(NetworkMessageID.QUESTION_ANSWER);
            if (message == null)
                return;

            // The remote side's result is used as sent, not rechecked against currentAnswers.
            selectedAnswer = message.selectedAnswer;
            setAnsweredCorrect(message.isCorrect, playerData.getAvatar());
        }
        
        private static void setAnsweredCorrect(bool correct, AvatarWrapper playerAvatar)
        {
            isCorrect = correct;
            // Leaving SHOWING_Q stops any further input handling.
            currentState = State.SHOWING_ANSWER;
            if (correct)
            {
                MusicHandler.playSoundEffect("avatarcorrect");

                //find the correct one just for visual
                for (int i = 0; i < currentAnswers.Length; i++)
                {
                    // For a CPU player this replaces the wrong slot it drew with the correct one.
                    if (currentAnswers[i] == 0)
                        selectedAnswer = i;
                }
            }
            else
            {
                MusicHandler.playSoundEffect("galratecbuzzer");
            }

            if (playerAvatar != null)
            {
                playerAvatar.setFacialExpression(null);

                AvatarAnimationPreset animation = AvatarAnimationPreset.Clap;
                if (!correct)
                {
                    // A wrong answer plays the cry that matches the avatar's body type. Either
                    // animation is followed by a return to standing.
                    animation = playerAvatar.getGender() == AvatarBodyType.Male ? 
                        AvatarAnimationPreset.MaleCry : AvatarAnimationPreset.FemaleCry;
                }

                playerAvatar.setAnimation(new AvatarAnimation(animation));
                playerAvatar.queueAnimationStanding();
            }
        }

        public static void Update(GameTime gameTime)
        {
            switch (currentState)
            {
                case State.WAIT_FOR_NETWORK_Q:
                    setNewQuestion();
                break;
                case State.SHOWING_Q:
                    timeRemaining -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                    if (timeRemaining < 0)
                        timeRemaining = 0;

                    // Example: 6000 ms left gives (6000 / 12000) * 360 = 180 degrees. The clamp
                    // above keeps the angle at 0 or more.
                    UIPieCountdown.changePieAngle((int)((timeRemaining / QUESTION_TIME_MS) * 360));

                    IPlayerData playerData = BoardGameLogic.getCurrentPlayer();
                    if (playerData == null)
                        return; // Update() will crash if there's no player... 

                    switch (playerData.getPlayerType())
                    {
                        case PlayerType.LOCAL:
                            handleLocalInput(playerData);
                        break;
                        case PlayerType.REMOTE:
                            handleNetworkInput(playerData);
                        break;
                        case PlayerType.CPU:
                            // The CPU answers once 65% of the time remains, which is 7800 ms, 4.2
                            // seconds in.
                            if (timeRemaining <= QUESTION_TIME_MS * 0.65f)
                            {
                                // there's a 50% chance of the CPU getting this correct
                                bool isCorrect = StaticUtilities.getRNG().Next(10) < 5;
                                // Always draws a wrong slot to mark. When the roll is correct,
                                // setAnsweredCorrect replaces it with the correct slot.
                                do
                                {
                                    selectedAnswer = StaticUtilities.getRNG().Next(QList.ANSWERS_PER_Q);
                                }
                                while (currentAnswers[selectedAnswer] == 0);

                                setAnsweredCorrect(isCorrect, playerData.getAvatar());
                            }
                        break; 
                    }
                break;
                case State.SHOWING_ANSWER:
                    animationFrame++;
                    // Waits 80 frames after the answer: the 70-frame reveal plus a 10-frame hold.
                    if (animationFrame >= REVEAL_ANIM_LENGTH + 10)
                    {
                        currentState = State.SHOWING_FOLLOWUP_DIALOG;
                        UIDialogBox.reset();
                        if (isCorrect)
                        {
                            UIDialogBox.addString("Well done! You get to roll two dice on this turn.");
                        }
                        else
                        {
                            UIDialogBox.addString("Since you answered incorrectly, you can only roll one dice\n" +
                                                  "on this turn.");
                        }
                    }
                break;
                case State.SHOWING_FOLLOWUP_DIALOG:
                    // isDone reports DONE once the dialog closes.
                    if (UIDialogBox.isDone())
                        currentState = State.DONE;
                break;
            }
        }

        public static void drawAnswerString(SpriteBatch sb, int answerIndex, Vector2 centerPt)
        {
            int questionIndex = QList.getIndexForQuestion(TriviaQuestion.currentQ);
            // Answer texts follow the question text in QList.questions, so the slot's answer value
            // plus one is the offset. Example: question text at 10 and slot value 0 give string
            // 11, the correct answer.
            int strIndex = questionIndex + currentAnswers[answerIndex] + 1;
            Vector2 strSize = FontHandler.smallText.MeasureString(QList.questions[strIndex]);
            sb.DrawString(FontHandler.smallText, QList.questions[strIndex],
                    new Vector2(centerPt.X - (strSize.X / 2), centerPt.Y),
                    Color.White);
        }

        private static Color answerBackground(int answerIndex)
        {
            // Only the correct slot changes colour, and only after the question stops showing.
            if (currentState == State.SHOWING_Q || currentAnswers[answerIndex] != 0)
                return new Color(90, 90, 70);

            // if the correct answer, pulse the colour towards the correct
            // answer colour until the reveal animation ends
            if (animationFrame >= REVEAL_ANIM_LENGTH)
                return new Color(140, 210, 140);

            // A cosine pulse from 0 to 1 and back every 28 frames, giving 2.5 pulses over 70
            // frames and ending at full green. Example: frame 7 gives 0.5 and frame 14 gives 1.
            float prop = ((float)-Math.Cos(animationFrame * MathHelper.Pi * 5 / (REVEAL_ANIM_LENGTH)) * 0.5f) + 0.5f;
            return StaticUtilities.colourInterpolation(new Color(90, 90, 70), new Color(140, 210, 140), prop);
        }

        public static void Draw(SpriteBatch sb)
        {
            // Nothing is drawn until a question has been set.
            if (currentState == State.WAIT_FOR_NETWORK_Q)
                return;

            // Background image
            sb.Draw(WorldSpriteHashtable.GetSprite("triviabackdrop"),
                    new Rectangle(0, 0, Game1.screenWidth, 437), Color.Black);

            // Question rectangle top
            UITextBox.Draw(sb, new Rectangle(150, 60, 980, 110), new Color(70, 110, 70));
            sb.DrawString(FontHandler.smallText, QList.questions[QList.getIndexForQuestion(currentQ)],
                        new Vector2(155, 65), Color.White);

            // Answer strings
            // Y
            UITextBox.Draw(sb, new Rectangle(415, 180, 450, 40), answerBackground(3));
            
            // X
            UITextBox.Draw(sb, new Rectangle(150, 235, 450, 40), answerBackground(2));
            
            // B
            UITextBox.Draw(sb, new Rectangle(680, 235, 450, 40), answerBackground(1));
            
            // A
            UITextBox.Draw(sb, new Rectangle(415, 290, 450, 40), answerBackground(0));

            // Buttons - once the answer is revealed, a correctly answered
            // button is replaced by a green tick
            if (currentState != State.SHOWING_Q && selectedAnswer == 3 && isCorrect)
                sb.Draw(WorldSpriteHashtable.GetSprite("greentick"),
                    new Rectangle(385, 170, 60, 60), new Color(20, 200, 20));
            else 
                sb.Draw(WorldSpriteHashtable.GetSprite("button-y"),
                    new Rectangle(395, 180, 40, 40), Color.White);

            if (currentState != State.SHOWING_Q && selectedAnswer == 2 && isCorrect)
                sb.Draw(WorldSpriteHashtable.GetSprite("greentick"),
                    new Rectangle(120, 225, 60, 60), new Color(20, 200, 20));
            else
                sb.Draw(WorldSpriteHashtable.GetSprite("button-x"),
                    new Rectangle(130, 235, 40, 40), Color.White);

            if (currentState != State.SHOWING_Q && selectedAnswer == 1 && isCorrect)
                sb.Draw(WorldSpriteHashtable.GetSprite("greentick"),
                    new Rectangle(650, 225, 60, 60), new Color(20, 200, 20));
            else
                sb.Draw(WorldSpriteHashtable.GetSprite("button-b"),
                    new Rectangle(660, 235, 40, 40), Color.White);

            if (currentState != State.SHOWING_Q && selectedAnswer == 0 && isCorrect)
                sb.Draw(WorldSpriteHashtable.GetSprite("greentick"),
                    new Rectangle(385, 280, 60, 60), new Color(20, 200, 20));
            else
                sb.Draw(WorldSpriteHashtable.GetSprite("button-a"),
                   new Rectangle(395, 290, 40, 40), Color.White);

            // Answers
            drawAnswerString(sb, 3, new Vector2(640, 180));
            drawAnswerString(sb, 2, new Vector2(375, 235));
            drawAnswerString(sb, 1, new Vector2(905, 235));
            drawAnswerString(sb, 0, new Vector2(640, 290));

            // Pie countdown
            if (currentState == State.SHOWING_Q)
            {
                UIPieCountdown.Draw(sb, new Rectangle(600, 220, 70, 70));
            }
            else if (!isCorrect)
            {
                // Only show the red X mark if the question is incorrect
                Rectangle rect = new Rectangle();
                // After a timeout selectedAnswer is -1, so no case matches and the red X goes into
                // an empty rectangle.
                switch (selectedAnswer)
                {
                    case 0: rect = new Rectangle(610, 280, 60, 60); break;
                    case 1: rect = new Rectangle(875, 225, 60, 60); break;
                    case 2: rect = new Rectangle(345, 225, 60, 60); break;
                    case 3: rect = new Rectangle(610, 170, 60, 60); break;
                }

                sb.Draw(WorldSpriteHashtable.GetSprite("redx"), rect, Color.Red);
            }
        }
    }
}
