/*
 * Reads one controller's gamepad, plus the keyboard arrow keys for directions, and turns held
 * buttons into presses that last a single frame; a nested helper runs timed vibration. Update
 * reads padState once per frame, and the is...Pressed flags keep what was held in the previous
 * reading. A pressed query is true only when the input was up in the previous reading and down in
 * the current one. Update must therefore run once per frame before game code asks for presses, and
 * it also advances the rumble countdown.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using AvatarParty.Network;

namespace AvatarParty
{
    public class ButtonHandler
    {
        public const int MAX_LOCAL_PLAYERS = 4;

        /// <summary>
        /// Counts vibration down in Update calls. Pausing silences the motors but keeps the
        /// remaining count, so the next Update turns them back on.
        /// </summary>
        public class RumbleHandler
        {
            private PlayerIndex index;
            /// <summary>
            /// Remaining Update calls of vibration; 0 means no rumble is pending.
            /// </summary>
            private int framesToRumble;
            private float left;
            private float right;
            /// <summary>
            /// True while the motors run at the stored strengths, and false after pauseRumble.
            /// </summary>
            private bool isActive;

            public RumbleHandler(PlayerIndex index)
            {
                this.index = index;
            }

            /// <summary>
            /// Starts the motors at once. Update then counts the frames down to the stop.
            /// </summary>
            public void startRumble(int frames, float leftMotor, float rightMotor)
            {
                framesToRumble = frames;
                left = leftMotor;
                right = rightMotor;
                restartRumble();
            }

            public void pauseRumble()
            {
                if (!isActive)
                    return;

                isActive = false;
                GamePad.SetVibration(index, 0, 0);
            }

            private void restartRumble()
            {
                isActive = true;
                GamePad.SetVibration(index, left, right);
            }

            public void stopRumble()
            {
                framesToRumble = 0;
                GamePad.SetVibration(index, 0, 0);
            }

            public void Update(GameTime gameTime)
            {
                if (framesToRumble == 0)
                    return;

                // Restarts vibration after pauseRumble while frames remain.
                if (!isActive)
                    restartRumble();

                // With one frame left the motors are switched off and the count is cleared instead
                // of lowered. Example: startRumble(3, ...) lowers the count 3 to 2, then 2 to 1,
                // and stops on the third Update.
                if (framesToRumble == 1)
                    stopRumble();
                else
                    framesToRumble--;
            }
        }

        private PlayerIndex controller;
        private GamePadState padState;

        /// <summary>
        /// Each flag records whether its input was held in the padState that the previous Update
        /// compared against. The pressed queries test these flags.
        /// </summary>
        private bool isAPressed;
        private bool isBPressed;
        private bool isXPressed;
        private bool isYPressed;
        private bool isLeftStickPressed;
        private bool isLeftPressed;
        private bool isRightPressed;
        private bool isUpPressed;
        private bool isDownPressed;
        private bool isStartPressed;

        public RumbleHandler rumbler;

        /// <summary>
        /// A static switch shared by all handlers. While it is false, every pressed query throws
        /// instead of returning.
        /// </summary>
        public static bool stopAssertion = true;

        /// <summary>
        /// Reads the live state rather than a cached one, so it works without a handler.
        /// Guitar-type controllers and disconnected pads never count, and when pressStartToo is
        /// set, Start counts as A.
        /// </summary>
        public static bool isControllerPressedA(PlayerIndex index, bool pressStartToo)
        {
            GamePadType type = GamePad.GetCapabilities(index).GamePadType;
            if (type == GamePadType.Guitar || type == GamePadType.AlternateGuitar)
                return false;

            GamePadState state = GamePad.GetState(index);
            if (!state.IsConnected)
                return false;

            return state.IsButtonDown(Buttons.A) ||
                   (pressStartToo && state.IsButtonDown(Buttons.Start));
        }

        public ButtonHandler(PlayerIndex controllerIndex)
        {
            controller = controllerIndex;
            padState = GamePad.GetState(controllerIndex);

            rumbler = new RumbleHandler(controllerIndex);
        }

        public PlayerIndex getIndex()
        {
            return controller;
        }
        
        public bool getIsRTDown()
        {
            if (!padState.IsConnected)
                return false;

            return padState.IsButtonDown(Buttons.RightTrigger);
        }

        public bool getIsLTDown()
        {
            if (!padState.IsConnected)
                return false;

            return padState.IsButtonDown(Buttons.LeftTrigger);
        }

        /// <summary>
        /// padState only checks the connection here. The stick value comes from a fresh read with a
        /// circular dead zone, so it reflects the moment of the call.
        /// </summary>
        public Vector2 getLeftStick()
        {
            if (!padState.IsConnected)
                return new Vector2(0, 0);
            GamePadState state = GamePad.GetState(controller, GamePadDeadZone.Circular);
            return state.ThumbSticks.Left;
        }

        public Vector2 getRightStick()
        {
            if (!padState.IsConnected)
                return new Vector2(0, 0);
            GamePadState state = GamePad.GetState(controller, GamePadDeadZone.Circular);
            return state.ThumbSticks.Right;
        }

        /// <summary>
        /// The D-pad, or the stick tilted past 0.8, counts as held. Otherwise the keyboard arrow is
        /// read live, so the keyboard works even with the pad disconnected. Stick Y is positive
        /// upward, so up and down test opposite signs.
        /// </summary>
        public bool getIsLeftHeld()
        {
            if (padState.IsConnected)
            {
                float dir = padState.ThumbSticks.Left.X;
                if (padState.IsButtonDown(Buttons.DPadLeft) || dir < -0.8f)
                    return true;
            }

            return Keyboard.GetState().IsKeyDown(Keys.Left);
        }

        public bool getIsRightHeld()
        {
            if (padState.IsConnected)
            {
                float dir = padState.ThumbSticks.Left.X;
                if (padState.IsButtonDown(Buttons.DPadRight) || dir > 0.8f)
                    return true;
            }

            return Keyboard.GetState().IsKeyDown(Keys.Right);
        }

        public bool getIsUpHeld()
        {
            if (padState.IsConnected)
            {
                float dir = padState.ThumbSticks.Left.Y;
                if (padState.IsButtonDown(Buttons.DPadUp) || dir > 0.8f)
                    return true;
            }

            return Keyboard.GetState().IsKeyDown(Keys.Up);
        }

        public bool getIsDownHeld()
        {
            if (padState.IsConnected)
            {
                float dir = padState.ThumbSticks.Left.Y;
                if (padState.IsButtonDown(Buttons.DPadDown) || dir < -0.8f)
                    return true;
            }

            return Keyboard.GetState().IsKeyDown(Keys.Down);
        }

        public bool getIsAHeld()
        {
            if (!padState.IsConnected)
                return false;

            return padState.IsButtonDown(Buttons.A);
        }

        /// <summary>
        /// B and Back share one flag, so either button gives a single press.
        /// </summary>
        private bool getIsBOrBackHeld()
        {
            if (!padState.IsConnected)
                return false;

            return padState.IsButtonDown(Buttons.B) || padState.IsButtonDown(Buttons.Back);
        }

        private bool getIsXHeld()
        {
            if (!padState.IsConnected)
                return false;

            return padState.IsButtonDown(Buttons.X);
        }

        public bool getIsYHeld()
        {
            if (!padState.IsConnected)
                return false;

            return padState.IsButtonDown(Buttons.Y);
        }

        private bool getIsLeftStickHeld()
        {
            if (!padState.IsConnected)
                return false;

            return padState.IsButtonDown(Buttons.LeftStick);
        }

        private bool getIsStartHeld()
        {
            if (!padState.IsConnected)
                return false;

            return padState.IsButtonDown(Buttons.Start);
        }

        /* 
         * ALERT: these button presses are only tracked during the Update
         * ALERT: stage. If stopAssertion is off, calling them throws an
         * ALERT: exception on purpose.
         */
        public bool getIsAPressed()
        {
            if (!stopAssertion) throw new System.Exception
                ("Not calling getIsAPressed() during the Update stage");
            // Example: with A up in the previous reading and down in the current one, this returns
            // true for that frame. The next Update sets isAPressed, so holding A returns false
            // after that.
            return (!isAPressed) && getIsAHeld();
        }

        public bool getIsBOrBackPressed()
        {
            if (!stopAssertion) throw new Exception
                ("Not calling getIsBPressed() during the Update stage");
            return (!isBPressed) && getIsBOrBackHeld();
        }

        public bool getIsXPressed()
        {
            if (!stopAssertion) throw new System.Exception
                ("Not calling getIsXPressed() during the Update stage");
            return (!isXPressed) && getIsXHeld();
        }

        public bool getIsYPressed()
        {
            if (!stopAssertion) throw new System.Exception
                ("Not calling getIsYPressed() during the Update stage");
            return (!isYPressed) && getIsYHeld();
        }

        public bool getIsLeftStickPressed()
        {
            if (!stopAssertion) throw new System.Exception
                ("Not calling getIsYPressed() during the Update stage");
            return (!isLeftStickPressed) && getIsLeftStickHeld();
        }

        public bool getIsLeftPressed()
        {
            if (!stopAssertion) throw new System.Exception
                ("Not calling getIsLeftPressed() during the Update stage");
            return (!isLeftPressed) && getIsLeftHeld();
        }

        public bool getIsRightPressed()
        {
            if (!stopAssertion) throw new System.Exception
                ("Not calling getIsRightPressed() during the Update stage");
            return (!isRightPressed) && getIsRightHeld();
        }

        public bool getIsUpPressed()
        {
            if (!stopAssertion) throw new System.Exception
                ("Not calling getIsUpPressed() during the Update stage");
            return (!isUpPressed) && getIsUpHeld();
        }

        public bool getIsDownPressed()
        {
            if (!stopAssertion) throw new System.Exception
                ("Not calling getIsDownPressed() during the Update stage");
            return (!isDownPressed) && getIsDownHeld();
        }

        public bool getIsStartPressed()
        {
            if (!stopAssertion) throw new System.Exception
                ("Not calling getIsStartPressed() during the Update stage");
            return (!isStartPressed) && getIsStartHeld();
        }

        /// <summary>
        /// The flags are updated from the old padState before the new one is read. After this call
        /// they describe the previous reading, so the pressed queries see exactly one frame's
        /// change.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            if (isAPressed && !getIsAHeld())
            {
                isAPressed = false;
            }
            else if (!isAPressed && getIsAHeld())
            {
                isAPressed = true;
            }

            if (isBPressed && !getIsBOrBackHeld())
            {
                isBPressed = false;
            }
            else if (!isBPressed && getIsBOrBackHeld())
            {
                isBPressed = true;
            }

            if (isXPressed && !getIsXHeld())
            {
                isXPressed = false;
            }
            else if (!isXPressed && getIsXHeld())
            {
                isXPressed = true;
            }

            if (isYPressed && !getIsYHeld())
            {
                isYPressed = false;
            }
            else if (!isYPressed && getIsYHeld())
            {
                isYPressed = true;
            }

            if (isLeftStickPressed && !getIsLeftStickHeld())
            {
                isLeftStickPressed = false;
            }
            else if (!isLeftStickPressed && getIsLeftStickHeld())
            {
                isLeftStickPressed = true;
            }


            // The direction flags also pick up the live keyboard arrows through the held helpers.
            if (isLeftPressed && !getIsLeftHeld())
            {
                isLeftPressed = false;
            }
            else if (!isLeftPressed && getIsLeftHeld())
            {
                isLeftPressed = true;
            }

            if (isRightPressed && !getIsRightHeld())
            {
                isRightPressed = false;
            }
            else if (!isRightPressed && getIsRightHeld())
            {
                isRightPressed = true;
            }

            if (isUpPressed && !getIsUpHeld())
            {
                isUpPressed = false;
            }
            else if (!isUpPressed && getIsUpHeld())
            {
                isUpPressed = true;
            }

            if (isDownPressed && !getIsDownHeld())
            {
                isDownPressed = false;
            }
            else if (!isDownPressed && getIsDownHeld())
            {
                isDownPressed = true;
            }

            if (isStartPressed && !getIsStartHeld())
            {
                isStartPressed = false;
            }
            else if (!isStartPressed && getIsStartHeld())
            {
                isStartPressed = true;
            }

            // Read last, so the comparisons above used the reading from the previous frame.
            padState = GamePad.GetState(controller);
            rumbler.Update(gameTime);
        }

        /// <summary>
        /// Reflects the reading from the last Update, or from construction if Update has not run.
        /// </summary>
        public bool controllerIsConnected()
        {
            return padState.IsConnected;
        }
    }
}
