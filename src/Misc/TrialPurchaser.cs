using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;

namespace AvatarParty.Misc
{
    /// <summary>
    /// Walks the player through sign-in and LIVE checks, then opens the marketplace. Update is
    /// meant to be called every frame after Reset.
    /// </summary>
    public static class TrialPurchaser
    {
        private static String[] buttons = new String[]{"OK"};

        private enum State
        {
            CHECK_SIGN_IN,
            WAIT_SIGN_IN,
            CHECK_AGAIN,
            WAIT_FOR_GUIDE,
            DONE
        }

        /// <summary>
        /// Starts as DONE, so Update does nothing until Reset is called.
        /// </summary>
        private static State currentState = State.DONE;

        public static void Reset()
        {
            currentState = State.CHECK_SIGN_IN;
        }

        private static void showError(String error)
        {
            // The message box is asynchronous, so the state machine then waits for the Guide to
            // close. Index 0 makes "OK" the default button.
            Guide.BeginShowMessageBox("Purchase Error", error, buttons, 0, MessageBoxIcon.Error, null, null);
            currentState = State.WAIT_FOR_GUIDE;
        }

        /// <summary>
        /// Returns true after a purchase attempt and after any error alike, so it does not mean
        /// anything was bought.
        /// </summary>
        public static bool isDone()
        {
            return currentState == State.DONE;
        }

        /// <summary>
        /// Update to go through all of the checks.
        /// </summary>
        public static void Update()
        {
            switch (currentState)
            {
                case State.CHECK_SIGN_IN:
                    if (Gamer.SignedInGamers[ControllerHandler.players[0].getIndex()] == null)
                    {
                        /// This is called whenever you do one 
                        /// of many actions where you should be signed in.
                        /// The screen will show the sign in menu,
                        /// where you can use the guide button to create
                        /// a new profile if you're not already signed in.
                        try
                        {
                            // Shows one sign-in pane, limited to online profiles. If the Guide is
                            // already open, the exception leaves the state unchanged and the
                            // attempt repeats on the next Update.
                            Guide.ShowSignIn(1, true);
                            currentState = State.WAIT_SIGN_IN;
                        }
                        catch (GuideAlreadyVisibleException)
                        {
                            // It's possible the guide was brought up through
                            // another process. We just ignore these errors.
                        }
                    }
                    else
                    {
                        currentState = State.CHECK_AGAIN;
                    }
                    break;
                case State.WAIT_SIGN_IN:
                    if (Guide.IsVisible == false)
                    {
                        // Sign-in is checked again rather than assumed, since the player may have
                        // closed the Guide without signing in.
                        currentState = State.CHECK_AGAIN;
                    }
                    break;
                case State.CHECK_AGAIN:
                    PlayerIndex playerIndex = ControllerHandler.players[0].getIndex();
                    SignedInGamer signedInGamer = Gamer.SignedInGamers[playerIndex];

                    // Make sure we have a signed in gamer
                    if (signedInGamer == null)
                    {
                        showError("You need to be signed in to purchase content.");
                        break;
                    }

                    if (!signedInGamer.IsSignedInToLive)
                    {
                        showError("You are not connected to Xbox LIVE. Open the Guide to connect to Xbox LIVE in order to purchase content.");
                        break;
                    }

                    // Now make sure we're actually allowed to purchase.
                    if (!signedInGamer.Privileges.AllowPurchaseContent)
                    {
                        showError("Your gamertag is not allowed to purchase content.");
                        break;
                    }

                    // OK, we're good.
                    try
                    {
                        // As with sign-in, an open Guide leaves the state at CHECK_AGAIN, so the
                        // checks and the marketplace call run again on the next Update.
                        Guide.ShowMarketplace(playerIndex);
                        currentState = State.WAIT_FOR_GUIDE;
                    }
                    catch (GuideAlreadyVisibleException)
                    {
                        // It's possible the guide was brought up
                        // through another process. We just ignore
                        // these errors.
                    }

                    break;
                case State.WAIT_FOR_GUIDE:
                    if (Guide.IsVisible == false)
                    {
                        // Every path, success or error, finishes here once the Guide has closed.
                        currentState = State.DONE;
                    }
                    break;
            }
        }
    }
}
